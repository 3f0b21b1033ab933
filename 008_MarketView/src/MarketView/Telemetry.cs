using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Records which features the user opens, in the application log.
    /// </summary>
    internal static class Telemetry
    {
        internal static void Track(string eventName) => Log.Info("Usage: {0}", eventName);
    }
}
