using System;
using System.Linq;
using System.Windows;
using ModelView.Properties;

namespace ModelView.Models
{
    /// <summary>
    /// The application's shared state, created once by the start (ApplicationHost) and shut down
    /// when the application exits.
    /// </summary>
    public sealed partial class ApplicationContext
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
        public bool IsMarketNameTrimmed { get => Settings.Default.IsMarketNameTrimmed; set { Settings.Default.IsMarketNameTrimmed = value; NameFormatSettingsChanged?.Invoke(this, EventArgs.Empty); } }

        public int MarketNameSize { get => Settings.Default.MarketNameSize; set { Settings.Default.MarketNameSize = value; NameFormatSettingsChanged?.Invoke(this, EventArgs.Empty); } }

        /// <summary>Raised when the way market names are shown changes.</summary>
        public event EventHandler NameFormatSettingsChanged;

        /// <summary>Raised when the colour settings change (RaiseColorSettingsChanged).</summary>
        public event EventHandler ColorSettingsChanged;

        public void RaiseColorSettingsChanged() => ColorSettingsChanged?.Invoke(this, EventArgs.Empty);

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

        // The main window: placement and side panes (MainView, StartupSettingsSaver).
        public string MainWindowState { get => Settings.Default.MainWindowState; set => Settings.Default.MainWindowState = value; }

        public string MainWindowLocation { get => Settings.Default.MainWindowLocation; set => Settings.Default.MainWindowLocation = value; }

        public string MainWindowSize { get => Settings.Default.MainWindowSize; set => Settings.Default.MainWindowSize = value; }

        public bool MarketPanelIsPinned { get => Settings.Default.MarketPanelIsPinned; set => Settings.Default.MarketPanelIsPinned = value; }

        public Visibility MarketPanelVisibility { get => ParseVisibility(Settings.Default.MarketPanelVisibility); set => Settings.Default.MarketPanelVisibility = value.ToString(); }

        public bool IndicatorsPanelIsPinned { get => Settings.Default.IndicatorsPanelIsPinned; set => Settings.Default.IndicatorsPanelIsPinned = value; }

        public Visibility IndicatorsPanelVisibility { get => ParseVisibility(Settings.Default.IndicatorsPanelVisibility); set => Settings.Default.IndicatorsPanelVisibility = value.ToString(); }

        public string QuickAccessToolbarLocation { get => Settings.Default.QuickAccessToolbarLocation; set => Settings.Default.QuickAccessToolbarLocation = value; }

        public string QuickAccessToolbarTools { get => Settings.Default.QuickAccessToolbarTools; set => Settings.Default.QuickAccessToolbarTools = value; }

        /// <summary>
        /// A pane's saved visibility; none saved shows it.
        /// </summary>
        private static Visibility ParseVisibility(string value) => Enum.TryParse(value, out Visibility visibility) ? visibility : Visibility.Visible;

        /// <summary>
        /// The documents opened at startup.
        /// </summary>
        public StartupItems StartupItems { get; } = new StartupItems();

        // Chart display options, toggled by the main window's keys.
        public bool ShowGridlines { get => Settings.Default.ShowGridlines; set => Settings.Default.ShowGridlines = value; }

        public bool ShowTooltips { get => Settings.Default.ShowTooltips; set => Settings.Default.ShowTooltips = value; }

        public int NumberOfProfitCalcContracts { get => Settings.Default.NumberOfProfitCalcContracts; set => Settings.Default.NumberOfProfitCalcContracts = value; }

        public int NumberOfProfitCalcShares { get => Settings.Default.NumberOfProfitCalcShares; set => Settings.Default.NumberOfProfitCalcShares = value; }

        public bool RiskManagementIsShortPosition { get => Settings.Default.RiskManagementIsShortPosition; set => Settings.Default.RiskManagementIsShortPosition = value; }

        public int RiskManagementNumerator { get => Settings.Default.RiskManagementNumerator; set => Settings.Default.RiskManagementNumerator = value; }

        public int RiskManagementDenominator { get => Settings.Default.RiskManagementDenominator; set => Settings.Default.RiskManagementDenominator = value; }

        public bool Evergreen { get => Settings.Default.Evergreen; set => Settings.Default.Evergreen = value; }

        public bool ShowPrices { get => Settings.Default.ShowPrices; set => Settings.Default.ShowPrices = value; }

        public string EvergreenPrice { get => Settings.Default.EvergreenPrice; set => Settings.Default.EvergreenPrice = value; }

        public bool ShowEarnings { get => Settings.Default.ShowEarnings; set => Settings.Default.ShowEarnings = value; }

        public bool ShowAIEarningsIndex { get => Settings.Default.ShowAIEarningsIndex; set => Settings.Default.ShowAIEarningsIndex = value; }

        private readonly System.Collections.Generic.List<Shared.Region> validRegions = new System.Collections.Generic.List<Shared.Region>();

        /// <summary>
        /// The chart regions an indicator can be placed in (every region but None). Cleared, the
        /// list is filled again on the next read.
        /// </summary>
        public System.Collections.Generic.List<Shared.Region> ValidRegions
        {
            get
            {
                if (validRegions.Count == 0)
                    validRegions.AddRange(((Shared.Region[])Enum.GetValues(typeof(Shared.Region))).Where(r => r != Shared.Region.None));
                return validRegions;
            }
        }

        public bool ShowContracts
        {
            get => Settings.Default.ShowContracts;
            set
            {
                Settings.Default.ShowContracts = value;
                ShowContractChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ShowContractChanged;

        public bool ShowVerticalCrosshair { get => Settings.Default.ShowVerticalCrosshair; set => Settings.Default.ShowVerticalCrosshair = value; }

        public bool ShowHorizontalCrosshair { get => Settings.Default.ShowHorizontalCrosshair; set => Settings.Default.ShowHorizontalCrosshair = value; }

        /// <summary>
        /// Whether the crosshair moves with the mouse, or only while the left button is held.
        /// </summary>
        public bool CrossHairFollowsMouse { get => Settings.Default.CrossHairFollowsMouse; set => Settings.Default.CrossHairFollowsMouse = value; }

        /// <summary>
        /// Whether the price region shows the date axis even when regions are stacked under it.
        /// </summary>
        public bool ShowDatesInPriceRegion { get => Settings.Default.ShowDatesInPriceRegion; set => Settings.Default.ShowDatesInPriceRegion = value; }

        public bool IsAISentimentExpanded { get => Settings.Default.IsAISentimentExpanded; set => Settings.Default.IsAISentimentExpanded = value; }

        public bool IsAnnotationsLicensed => Slps.License.IsFeatureValid(@"feature\Annotations");

        public bool IsEarningsLicensed => Slps.License.IsFeatureValid(@"feature\Earnings");

        public bool IsSeasonalityLicensed => Slps.License.IsFeatureValid(@"feature\Seasonality");

        /// <summary>
        /// The neural index in two states (up, down) rather than three; the calculation reads it.
        /// </summary>
        public bool TwoStateNeuralIndex { get => !BusinessServer.CalculateIndicator.IsThreeStateNeuralX; set => BusinessServer.CalculateIndicator.IsThreeStateNeuralX = !value; }

        /// <summary>
        /// The IV trend shown with its minimum and maximum lines.
        /// </summary>
        public bool IsMinMaxIVTrend { get => Settings.Default.IsMinMaxIVTrend; set => Settings.Default.IsMinMaxIVTrend = value; }

        // Start-up options (SettingsViewModel).
        public bool ShowPredictedBarStops { get => Settings.Default.ShowPredictedBarStops; set => Settings.Default.ShowPredictedBarStops = value; }

        public bool HighlightPredictive { get => Settings.Default.HighlightPredictive; set => Settings.Default.HighlightPredictive = value; }

        public bool MultipleMonitors { get => Settings.Default.MultipleMonitors; set => Settings.Default.MultipleMonitors = value; }

        public bool ScaleGridPrinting { get => Settings.Default.ScaleGridPrinting; set => Settings.Default.ScaleGridPrinting = value; }

        public bool LegacyIntellisScanFilters { get => Settings.Default.LegacyIntellisScanFilters; set => Settings.Default.LegacyIntellisScanFilters = value; }

        public bool ShowMissedIndicatorWarning { get => Settings.Default.ShowMissedIndicatorWarning; set => Settings.Default.ShowMissedIndicatorWarning = value; }

        /// <summary>
        /// The font size as steps from the default size (DefaultFontSizeKind), within FontSizeKindMin
        /// and FontSizeKindMax; each step scales the fonts by an eighth.
        /// </summary>
        public int FontSizeKind { get => Settings.Default.FontSizeKind; set => Settings.Default.FontSizeKind = value; }

        public int DefaultFontSizeKind => 0;

        public int FontSizeKindMin => -2;

        public int FontSizeKindMax => 4;

        public double GetFontScale() => 1 + (FontSizeKind - DefaultFontSizeKind) / 8.0;

        /// <summary>
        /// The web search for a market: WebSearchTemplate filled with its exchange symbol, name,
        /// exchange and market name.
        /// </summary>
        public string WebSearchTemplate { get => Settings.Default.WebSearchTemplate; set => Settings.Default.WebSearchTemplate = value; }

        public static string ComposeWebSearchTerm(string template, string exchangeSymbol, string name, string exchangeName, string marketName) =>
            string.Format(template ?? string.Empty, exchangeSymbol, name, exchangeName, marketName);

        // The licence's editions and features.
        public bool IsZalveFenPlus => Slps.License.IsPlus();

        /// <summary>The advanced IntelliScan filters come with the Plus edition.</summary>
        public bool IsAdvancedFilterLicensed => Slps.License.IsPlus();

        public static bool IsMobileFeatureLicensed => Slps.License.IsFeatureValid("feature\\Mobile");

        /// <summary>
        /// How many times this session asked the user to register.
        /// </summary>
        public static int NumOfLicenseRequest { get; set; }

        /// <summary>The start page's editors: the licence's announcements feature.</summary>
        public bool UserCanEditAnnouncements => Slps.License.HasAnnouncementsLicense();

        /// <summary>The licensed product and its build definition, as the start page's links report them.</summary>
        public string ProductName => Slps.ProductInfo.TargetProductName;

        public string Definition => Slps.ProductInfo.TargetPermutationId;

        private bool slpLicenseSaved;

        /// <summary>
        /// Records the client's licence with the data service once a session, or again when forced;
        /// false when the service did not store it.
        /// </summary>
        public bool SaveSLPLicense(bool force)
        {
            if (slpLicenseSaved && !force)
                return true;
            return slpLicenseSaved = BusinessServer.BusinessMgr.Instance.SaveSLPLicense(new Shared.TODataService.ClientSLPLicenseDTO());
        }

        /// <summary>Saves the user's settings.</summary>
        public void SaveState() => MarketView.SettingsExtensions.SaveWithRetry(Settings.Default);

        /// <summary>Raised when settings that choose the market tree's contracts change, such as the rollover rules.</summary>
        public event EventHandler MarketViewCriteriaChanged;

        public void RaiseMarketViewCriteriaChanged() => MarketViewCriteriaChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>How many years of daily bars an offline download fetches.</summary>
        public int OfflineYearsBackToDownload { get => Settings.Default.OfflineYearsBackToDownload; set => Settings.Default.OfflineYearsBackToDownload = value; }

        /// <summary>The number of the current five-minute interval since year 1.</summary>
        public static int? FiveMinutesInterval => (int)(DateTime.Now.Ticks / TimeSpan.TicksPerMinute / 5);

        /// <summary>The standard template, which new views take their settings from.</summary>
        public EditSession DefaultEditSession => new EditSession(BusinessServer.DataMgr.StandardTemplate);
    }
}
