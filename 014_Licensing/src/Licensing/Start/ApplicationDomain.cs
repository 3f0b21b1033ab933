using System.Windows;
using Utility.Logging;

namespace Licensing
{
    /// <summary>
    /// Records an exception that the application's UI thread does not handle; it goes on to the
    /// crash reporter.
    /// </summary>
    internal static class ApplicationDomain
    {
        public static void AddUnhandledExceptionHandler()
        {
            Application.Current.DispatcherUnhandledException += (sender, e) => Log.Error(e.Exception, "Unhandled exception on the UI thread");
        }
    }
}
