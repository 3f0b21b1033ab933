using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Records what the user does, as a category and an action, in the application log.
    /// </summary>
    internal static class UsageTracker
    {
        internal static void TrackEvent(string category, string action) => Log.Info("Usage: {0} {1}", category, action);
    }
}
