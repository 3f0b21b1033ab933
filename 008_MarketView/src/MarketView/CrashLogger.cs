using System;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Logs a failure that the UI caught and turned into an empty result.
    /// </summary>
    internal static class CrashLogger
    {
        internal static void PostFatal(string message, Exception exception) => Log.Error(exception, message);
    }
}
