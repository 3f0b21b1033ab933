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
    }
}
