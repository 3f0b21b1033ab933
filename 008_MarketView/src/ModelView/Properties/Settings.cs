using System.Configuration;

namespace ModelView.Properties
{
    /// <summary>
    /// The user's saved settings (user.config); the splash reads the edition from here before the
    /// licence is read.
    /// </summary>
    public sealed partial class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsPlus
        {
            get => (bool)this[nameof(IsPlus)];
            set => this[nameof(IsPlus)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsEnterprise
        {
            get => (bool)this[nameof(IsEnterprise)];
            set => this[nameof(IsEnterprise)] = value;
        }

        /// <summary>
        /// The file dialogs' last folders, as "extension|folder" entries.
        /// </summary>
        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection LastSavedPlaces
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(LastSavedPlaces)];
            set => this[nameof(LastSavedPlaces)] = value;
        }

        /// <summary>
        /// The bar duration and range shared by all charts (GlobalDurationRange), by member name.
        /// </summary>
        [UserScopedSetting]
        public string GlobalBarDuration
        {
            get => (string)this[nameof(GlobalBarDuration)];
            set => this[nameof(GlobalBarDuration)] = value;
        }

        [UserScopedSetting]
        public string GlobalBarRange
        {
            get => (string)this[nameof(GlobalBarRange)];
            set => this[nameof(GlobalBarRange)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1970-01-01")]
        public System.DateTime GlobalCustomDateFrom
        {
            get => (System.DateTime)this[nameof(GlobalCustomDateFrom)];
            set => this[nameof(GlobalCustomDateFrom)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1970-01-01")]
        public System.DateTime GlobalCustomDateTo
        {
            get => (System.DateTime)this[nameof(GlobalCustomDateTo)];
            set => this[nameof(GlobalCustomDateTo)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool GlobalIsCustomDateToNow
        {
            get => (bool)this[nameof(GlobalIsCustomDateToNow)];
            set => this[nameof(GlobalIsCustomDateToNow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsMarketNameTrimmed
        {
            get => (bool)this[nameof(IsMarketNameTrimmed)];
            set => this[nameof(IsMarketNameTrimmed)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("20")]
        public int MarketNameSize
        {
            get => (int)this[nameof(MarketNameSize)];
            set => this[nameof(MarketNameSize)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HideUnlicensedMarket
        {
            get => (bool)this[nameof(HideUnlicensedMarket)];
            set => this[nameof(HideUnlicensedMarket)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool EnableThemes
        {
            get => (bool)this[nameof(EnableThemes)];
            set => this[nameof(EnableThemes)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NumberOfMonthsToShowExpiredFuturesFutures
        {
            get => (int)this[nameof(NumberOfMonthsToShowExpiredFuturesFutures)];
            set => this[nameof(NumberOfMonthsToShowExpiredFuturesFutures)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching
        {
            get => (int)this[nameof(FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching)];
            set => this[nameof(FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching)] = value;
        }

        /// <summary>
        /// The view (ViewKind: 1 chart, 2 grid) that opening a market shows.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int DefaultViewToOpen
        {
            get => (int)this[nameof(DefaultViewToOpen)];
            set => this[nameof(DefaultViewToOpen)] = value;
        }

        /// <summary>
        /// The page setup of printed views, one entry per view type and margin or orientation (PrintSettingsManager).
        /// </summary>
        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection PrintPageSettings
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(PrintPageSettings)];
            set => this[nameof(PrintPageSettings)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsMinMaxIVTrend
        {
            get => (bool)this[nameof(IsMinMaxIVTrend)];
            set => this[nameof(IsMinMaxIVTrend)] = value;
        }

        /// <summary>
        /// Whether tabs show the market name before the symbol.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowFullNameInTabs
        {
            get => (bool)this[nameof(ShowFullNameInTabs)];
            set => this[nameof(ShowFullNameInTabs)] = value;
        }

        /// <summary>
        /// The history grid's look-forward periods (future rows).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int GridLookForwardPeriods
        {
            get => (int)this[nameof(GridLookForwardPeriods)];
            set => this[nameof(GridLookForwardPeriods)] = value;
        }

        /// <summary>The recent document and market lists (RecentFilesStore, RecentMarketsStore).</summary>
        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection RecentIntelliScanFiles
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(RecentIntelliScanFiles)];
            set => this[nameof(RecentIntelliScanFiles)] = value;
        }

        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection RecentPortfolioFiles
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(RecentPortfolioFiles)];
            set => this[nameof(RecentPortfolioFiles)] = value;
        }

        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection RecentOpenedMarkets
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(RecentOpenedMarkets)];
            set => this[nameof(RecentOpenedMarkets)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public int RecentItemsToKeep
        {
            get => (int)this[nameof(RecentItemsToKeep)];
            set => this[nameof(RecentItemsToKeep)] = value;
        }

        /// <summary>
        /// The colour theme, one of ThemeHelper.AvailableThemes.
        /// </summary>
        [UserScopedSetting]
        public string ColorTheme
        {
            get => (string)this[nameof(ColorTheme)];
            set => this[nameof(ColorTheme)] = value;
        }

        /// <summary>
        /// The custom lines' colour per theme, comma-separated in the order of ThemeHelper.AvailableThemes.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("#FF000000,#FFFFFFFF")]
        public string CustomLineThemeColors
        {
            get => (string)this[nameof(CustomLineThemeColors)];
            set => this[nameof(CustomLineThemeColors)] = value;
        }

        /// <summary>
        /// The crosshair: colour per theme (comma-separated), thickness and line type (an index into ThemeHelper.CrosshairLineTypeValues).
        /// </summary>
        [UserScopedSetting]
        public string CrosshairThemeColors
        {
            get => (string)this[nameof(CrosshairThemeColors)];
            set => this[nameof(CrosshairThemeColors)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int CrosshairThickness
        {
            get => (int)this[nameof(CrosshairThickness)];
            set => this[nameof(CrosshairThickness)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int CrosshairLineType
        {
            get => (int)this[nameof(CrosshairLineType)];
            set => this[nameof(CrosshairLineType)] = value;
        }

        /// <summary>
        /// The main window: its layout, placement and panes (MainView, StartupSettingsSaver).
        /// </summary>
        [UserScopedSetting]
        public string ApplicationLayout
        {
            get => (string)this[nameof(ApplicationLayout)];
            set => this[nameof(ApplicationLayout)] = value;
        }

        [UserScopedSetting]
        public string MainWindowState
        {
            get => (string)this[nameof(MainWindowState)];
            set => this[nameof(MainWindowState)] = value;
        }

        [UserScopedSetting]
        public string MainWindowLocation
        {
            get => (string)this[nameof(MainWindowLocation)];
            set => this[nameof(MainWindowLocation)] = value;
        }

        [UserScopedSetting]
        public string MainWindowSize
        {
            get => (string)this[nameof(MainWindowSize)];
            set => this[nameof(MainWindowSize)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool MarketPanelIsPinned
        {
            get => (bool)this[nameof(MarketPanelIsPinned)];
            set => this[nameof(MarketPanelIsPinned)] = value;
        }

        [UserScopedSetting]
        public string MarketPanelVisibility
        {
            get => (string)this[nameof(MarketPanelVisibility)];
            set => this[nameof(MarketPanelVisibility)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IndicatorsPanelIsPinned
        {
            get => (bool)this[nameof(IndicatorsPanelIsPinned)];
            set => this[nameof(IndicatorsPanelIsPinned)] = value;
        }

        [UserScopedSetting]
        public string IndicatorsPanelVisibility
        {
            get => (string)this[nameof(IndicatorsPanelVisibility)];
            set => this[nameof(IndicatorsPanelVisibility)] = value;
        }

        [UserScopedSetting]
        public string QuickAccessToolbarLocation
        {
            get => (string)this[nameof(QuickAccessToolbarLocation)];
            set => this[nameof(QuickAccessToolbarLocation)] = value;
        }

        [UserScopedSetting]
        public string QuickAccessToolbarTools
        {
            get => (string)this[nameof(QuickAccessToolbarTools)];
            set => this[nameof(QuickAccessToolbarTools)] = value;
        }

        /// <summary>
        /// The documents opened at startup, as "type|path" entries (StartupItems), and whether a portfolio or an IntelliScan is among them.
        /// </summary>
        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection StartupFiles
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(StartupFiles)];
            set => this[nameof(StartupFiles)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool StartupPortfolio
        {
            get => (bool)this[nameof(StartupPortfolio)];
            set => this[nameof(StartupPortfolio)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool StartupIntelliScan
        {
            get => (bool)this[nameof(StartupIntelliScan)];
            set => this[nameof(StartupIntelliScan)] = value;
        }

        /// <summary>
        /// The registration reminder: the days it is shown for, and whether it shows in the main window's dialog.
        /// </summary>
        [UserScopedSetting]
        public string ActivationReminderDays
        {
            get => (string)this[nameof(ActivationReminderDays)];
            set => this[nameof(ActivationReminderDays)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UseNewRegistrationMessage
        {
            get => (bool)this[nameof(UseNewRegistrationMessage)];
            set => this[nameof(UseNewRegistrationMessage)] = value;
        }

        /// <summary>
        /// The last version the upgrade notice was dismissed for.
        /// </summary>
        [UserScopedSetting]
        public string LastUpgradeVersionChecked
        {
            get => (string)this[nameof(LastUpgradeVersionChecked)];
            set => this[nameof(LastUpgradeVersionChecked)] = value;
        }

        /// <summary>
        /// The chart's look-forward periods (future bars).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ChartLookForwardPeriods
        {
            get => (int)this[nameof(ChartLookForwardPeriods)];
            set => this[nameof(ChartLookForwardPeriods)] = value;
        }

        /// <summary>
        /// Chart display options that the main window's keys toggle.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowGridlines
        {
            get => (bool)this[nameof(ShowGridlines)];
            set => this[nameof(ShowGridlines)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowTooltips
        {
            get => (bool)this[nameof(ShowTooltips)];
            set => this[nameof(ShowTooltips)] = value;
        }

        /// <summary>
        /// How many contracts (futures) or shares a custom line's profit calculator counts.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int NumberOfProfitCalcContracts
        {
            get => (int)this[nameof(NumberOfProfitCalcContracts)];
            set => this[nameof(NumberOfProfitCalcContracts)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int NumberOfProfitCalcShares
        {
            get => (int)this[nameof(NumberOfProfitCalcShares)];
            set => this[nameof(NumberOfProfitCalcShares)] = value;
        }

        /// <summary>
        /// A new risk management tool's defaults: the position side and its reward and risk in
        /// average true ranges.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool RiskManagementIsShortPosition
        {
            get => (bool)this[nameof(RiskManagementIsShortPosition)];
            set => this[nameof(RiskManagementIsShortPosition)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public int RiskManagementNumerator
        {
            get => (int)this[nameof(RiskManagementNumerator)];
            set => this[nameof(RiskManagementNumerator)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int RiskManagementDenominator
        {
            get => (int)this[nameof(RiskManagementDenominator)];
            set => this[nameof(RiskManagementDenominator)] = value;
        }

        /// <summary>
        /// Evergreen mode: charts show EvergreenPrice in place of prices unless ShowPrices is on.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Evergreen
        {
            get => (bool)this[nameof(Evergreen)];
            set => this[nameof(Evergreen)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowPrices
        {
            get => (bool)this[nameof(ShowPrices)];
            set => this[nameof(ShowPrices)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string EvergreenPrice
        {
            get => (string)this[nameof(EvergreenPrice)];
            set => this[nameof(EvergreenPrice)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowEarnings
        {
            get => (bool)this[nameof(ShowEarnings)];
            set => this[nameof(ShowEarnings)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowAIEarningsIndex
        {
            get => (bool)this[nameof(ShowAIEarningsIndex)];
            set => this[nameof(ShowAIEarningsIndex)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowContracts
        {
            get => (bool)this[nameof(ShowContracts)];
            set => this[nameof(ShowContracts)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowVerticalCrosshair
        {
            get => (bool)this[nameof(ShowVerticalCrosshair)];
            set => this[nameof(ShowVerticalCrosshair)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowHorizontalCrosshair
        {
            get => (bool)this[nameof(ShowHorizontalCrosshair)];
            set => this[nameof(ShowHorizontalCrosshair)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CrossHairFollowsMouse
        {
            get => (bool)this[nameof(CrossHairFollowsMouse)];
            set => this[nameof(CrossHairFollowsMouse)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowDatesInPriceRegion
        {
            get => (bool)this[nameof(ShowDatesInPriceRegion)];
            set => this[nameof(ShowDatesInPriceRegion)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsAISentimentExpanded
        {
            get => (bool)this[nameof(IsAISentimentExpanded)];
            set => this[nameof(IsAISentimentExpanded)] = value;
        }

        /// <summary>
        /// Start-up options (SettingsViewModel).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowPredictedBarStops
        {
            get => (bool)this[nameof(ShowPredictedBarStops)];
            set => this[nameof(ShowPredictedBarStops)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HighlightPredictive
        {
            get => (bool)this[nameof(HighlightPredictive)];
            set => this[nameof(HighlightPredictive)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MultipleMonitors
        {
            get => (bool)this[nameof(MultipleMonitors)];
            set => this[nameof(MultipleMonitors)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ScaleGridPrinting
        {
            get => (bool)this[nameof(ScaleGridPrinting)];
            set => this[nameof(ScaleGridPrinting)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int FontSizeKind
        {
            get => (int)this[nameof(FontSizeKind)];
            set => this[nameof(FontSizeKind)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LegacyIntellisScanFilters
        {
            get => (bool)this[nameof(LegacyIntellisScanFilters)];
            set => this[nameof(LegacyIntellisScanFilters)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowMissedIndicatorWarning
        {
            get => (bool)this[nameof(ShowMissedIndicatorWarning)];
            set => this[nameof(ShowMissedIndicatorWarning)] = value;
        }

        /// <summary>
        /// The address that web searches for a market open, with {0} exchange symbol, {1} name, {2} exchange and {3} market name.
        /// </summary>
        [UserScopedSetting]
        public string WebSearchTemplate
        {
            get => (string)this[nameof(WebSearchTemplate)];
            set => this[nameof(WebSearchTemplate)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowFavoriteIndicatorsOnOpen
        {
            get => (bool)this[nameof(ShowFavoriteIndicatorsOnOpen)];
            set => this[nameof(ShowFavoriteIndicatorsOnOpen)] = value;
        }

        /// <summary>The abbreviations of the user's favourite indicators.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public System.Collections.Generic.List<string> FavoriteIndicators
        {
            get => (System.Collections.Generic.List<string>)this[nameof(FavoriteIndicators)];
            set => this[nameof(FavoriteIndicators)] = value;
        }

        /// <summary>The start page: the hashes of the stories read, whether it opens at start and the read-filter choice.</summary>
        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection ReadAnnouncements
        {
            get => (System.Collections.Specialized.StringCollection)this[nameof(ReadAnnouncements)];
            set => this[nameof(ReadAnnouncements)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowStartPage
        {
            get => (bool)this[nameof(ShowStartPage)];
            set => this[nameof(ShowStartPage)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AnnouncementReadOptionSelected
        {
            get => (string)this[nameof(AnnouncementReadOptionSelected)];
            set => this[nameof(AnnouncementReadOptionSelected)] = value;
        }

        /// <summary>The correlation window's placement (WindowPlacementHelper).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CorrelationWindow
        {
            get => (string)this[nameof(CorrelationWindow)];
            set => this[nameof(CorrelationWindow)] = value;
        }

        /// <summary>
        /// How many years of daily bars an offline download fetches; five, the span of daily bars
        /// that the bars cache keeps (BarsSchemaManager's purge date).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int OfflineYearsBackToDownload
        {
            get => (int)this[nameof(OfflineYearsBackToDownload)];
            set => this[nameof(OfflineYearsBackToDownload)] = value;
        }
    }
}
