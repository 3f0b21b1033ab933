using System.Windows;
using Slps;

namespace ModelView.Views
{
    /// <summary>
    /// What the main window does about the registration period: asks the licensing code for a
    /// licence, tells when the reminder may be skipped (only while a valid commercial licence is in
    /// place) and closes the program when the licence is not valid.
    /// </summary>
    public static class RegistrationPeriodGuard
    {
        /// <summary>
        /// Asks the licence service to activate and renew the licence; notify raises the licence's
        /// change event even when nothing changed.
        /// </summary>
        public static void RequestLicense(bool notify) => LicenseOperations.ActivateAndUpdate(notify);

        /// <summary>
        /// True when the registration reminder may be left out: only with licenceRequired and a
        /// valid commercial licence.
        /// </summary>
        public static bool CanSkipRegistration(bool licenceRequired) => licenceRequired && License.IsValid && License.IsCommercial;

        public static void CloseAtLicenseInvalid() => Application.Current?.Shutdown();
    }
}
