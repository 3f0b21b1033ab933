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
    }
}
