using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// The market data side's resources at exit: the offline downloads stop and their settings are
    /// saved.
    /// </summary>
    internal static class MarketServices
    {
        internal static void ReleaseResources() => OfflineSettingsModel.Instance.Dispose();
    }
}
