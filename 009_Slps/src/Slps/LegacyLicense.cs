using System;
using System.Linq;
using System.Reflection;

using Microsoft.Licensing;

using Utility.Helpers;
using Utility.Logging;

namespace Slps
{
    /// <summary>
    /// Provide methods for access to legacy licenses
    /// </summary>
    public class LegacyLicense
    {
        [Obfuscation(Exclude = false)]
        private static readonly SLMRuntime slmRuntime = new SLMRuntime(ProductInfo.TargetPermutationId);

        /// <summary>
        /// Try get most recent active license. If not found then return empty string.
        /// </summary>
        /// <param name="deviceId">Output device id.</param>
        /// <returns>If found most recent active license then return its activation key.
        /// If not found then return empty string.</returns>
        public static string GetLegacyActiveLicense(out string deviceId)
        {
            // Set before any return so callers always receive a value, empty when no license is
            // found.
            deviceId = "";
            ILicense license = GetMostRecentLicense();
            if (license == null)
            {
                return string.Empty;
            }

            // Any missing store along this chain yields a null device id even though a key is
            // returned.
            deviceId = slmRuntime?.LicenseStores?.MachineStore?.StoreId;
            return license.ActivationKey;
        }

        /// <summary>
        /// Remove license by export activation key.
        /// </summary>
        /// <param name="licenseKey">Export license activation key.</param>
        public static void RemoveLicense(string licenseKey)
        {
            // Every license whose key matches is uninstalled; a key matching nothing removes
            // nothing.
            var licenses = Slm.Licenses.GetLicenses(ProductInfo.TargetProductName, ProductInfo.TargetProductVersion).Where(l => StringHelper.IsSame(l.ActivationKey, licenseKey)).ToList();
            licenses.ForEach(l =>
            {
                l.Uninstall();
            });
        }

        [Obfuscation(Exclude = false)]
        internal static SLMRuntime Slm { get { return slmRuntime; } }

        [Obfuscation(Exclude = false)]
        private static ILicense GetMostRecentLicense()
        {
            if (Slm == null)
            {
                return null;
            }

            var licenses = Slm.Licenses.GetLicenses(ProductInfo.TargetProductName, ProductInfo.TargetProductVersion);
            DateTime expirationDate = DateTime.MinValue;
            ILicense mostRecentLicense = null;
            // Ascending order by ExpireDate, so each later valid license replaces the one kept
            // before.
            foreach (var license in licenses.OrderBy(l => l.Limitations.ExpireDate))
            {
                if (license.State != LicenseState.StateValid)
                {
                    Log.Error($"License key is invalid. State: {license.State}. Expiration: {license.ActualExpirationDate}");
                    continue;
                }
                // Skipping perpetual licenses means only time-limited ones can be returned.
                if (license.ActualExpirationDate == DateTime.MaxValue)
                {
                    Log.Error($"Perpetual licenses are not allowed");
                    continue;
                }
                // Strict comparison keeps the earlier of two licenses with equal ExpireDate.
                if ((license.ActualExpirationDate == DateTime.MaxValue || license.Limitations.ExpireDate > expirationDate))
                {
                    expirationDate = license.Limitations.ExpireDate;
                    mostRecentLicense = license;
                }
            }

            return mostRecentLicense;
        }
    }
}
