using System;
using Utility.Logging;

namespace Licensing
{
    /// <summary>
    /// Records an exception that no thread handles before the process ends.
    /// </summary>
    internal static class CrashReporter
    {
        public static void AddUnhandledExceptionHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                Log.Error(e.ExceptionObject as Exception, "Unhandled exception{0}", e.IsTerminating ? ", the application ends" : string.Empty);
                Log.Flush();
            };
        }
    }
}
