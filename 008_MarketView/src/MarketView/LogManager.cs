using System;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Reports exceptions that the UI caught to the application log.
    /// </summary>
    internal sealed class LogManager
    {
        internal static LogManager Instance { get; } = new LogManager();

        internal void LogError(Exception exception) => Log.Error(exception);

        /// <summary>
        /// An exception that was handled and only needs noting.
        /// </summary>
        internal static void ReportHandled(Exception exception, string message) => Log.Warning(exception, message);
    }
}
