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
    }
}
