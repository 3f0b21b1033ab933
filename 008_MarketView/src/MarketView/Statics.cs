using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Diagnostic messages of the grid builders, written to the application log.
    /// </summary>
    internal static class Statics
    {
        internal static void LogMessage(string message) => Log.Diagnostics("{0}", message);
    }
}
