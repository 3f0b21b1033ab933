using ModelView.Properties;

namespace ModelView.Models
{
    /// <summary>
    /// The application's shared state, created once by the start (ApplicationHost) and shut down
    /// when the application exits.
    /// </summary>
    public sealed class ApplicationContext
    {
        private ApplicationContext()
        {
        }

        public static ApplicationContext Instance { get; } = new ApplicationContext();

        /// <summary>
        /// Set by Shutdown; long-running work checks it to stop early.
        /// </summary>
        public static bool IsShuttingDown { get; private set; }

        /// <summary>
        /// Marks the application as shutting down and saves the user's settings.
        /// </summary>
        public static void Shutdown()
        {
            IsShuttingDown = true;
            Settings.Default.Save();
        }

        /// <summary>
        /// The view that opening a market shows, as the user's settings choose.
        /// </summary>
        public static ViewModels.ViewKind GetDefaultView() => (ViewModels.ViewKind)Settings.Default.DefaultViewToOpen;

        // Market tree settings (user settings).
        public bool IsMarketNameTrimmed { get => Settings.Default.IsMarketNameTrimmed; set => Settings.Default.IsMarketNameTrimmed = value; }

        public int MarketNameSize { get => Settings.Default.MarketNameSize; set => Settings.Default.MarketNameSize = value; }

        public bool HideUnlicensedMarket { get => Settings.Default.HideUnlicensedMarket; set => Settings.Default.HideUnlicensedMarket = value; }

        public bool EnableThemes { get => Settings.Default.EnableThemes; set => Settings.Default.EnableThemes = value; }

        public int NumberOfMonthsToShowExpiredFuturesFutures { get => Settings.Default.NumberOfMonthsToShowExpiredFuturesFutures; set => Settings.Default.NumberOfMonthsToShowExpiredFuturesFutures = value; }

        public int FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching
        {
            get => Settings.Default.FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching;
            set => Settings.Default.FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching = value;
        }

        /// <summary>The licence's Experimental feature (as CalculateIndicator reads it).</summary>
        public bool Experimental => Slps.License.IsFeatureValid("Experimental");

        /// <summary>A risk-management edition user: the licence's RiskManagement feature.</summary>
        public bool IsRMEUser => Slps.License.IsFeatureValid(@"feature\RiskManagement");
    }
}
