using System;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Short forms for writing to the application log.
    /// </summary>
    internal static class LogHelper
    {
        internal static void Info(string message) => Log.Info(message);
        internal static void Error(Exception exception, string message) => Log.Error(exception, message);
        internal static void Exception(Exception exception) => Log.Error(exception);
    }
}
