namespace ModelView.ViewModels
{
    /// <summary>
    /// Values rise with severity, from None at 0 to Error at 3.
    /// </summary>
    public enum LicenseStatus
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>
    /// NoLicense is -1, so default(LicenseStatusCode) is LicenseActivated, not NoLicense.
    /// </summary>
    public enum LicenseStatusCode
    {
        NoLicense = -1,      // No license
        LicenseActivated = 0,// License is active
        LicenseExpiresSoon = 1,  // License will expire soon
        LicenseExpired = 2   // License expired
    }
}
