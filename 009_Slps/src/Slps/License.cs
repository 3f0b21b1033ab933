/*
 * Decides what the running product may do from the locally stored licenses. It picks one current
 * license, caches the result and answers expiry, trial, renewal and feature questions from it.
 * Feature checks combine the product's locally valid feature names, held in a case-insensitive
 * cache, with command-line enable and disable lists. When the "RnD" feature is licensed,
 * command-line parameters can override trial mode, expiry and expiration dates. Update and
 * ResetCurrentLicense drop the cached state so the next access chooses the license again. Activate
 * and InstallLicense both end by resetting, and Update raises LicenseChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Jalvavel.Agent;
using Jalvavel.Agent.Licensing;
using Utility;
using Utility.Helpers;
using Utility.Logging;

namespace Slps
{
    [Obfuscation(ApplyToMembers = true, StripAfterObfuscation = true, Exclude=false)]
    public static class License 
    {
        #region Declarations
        /// <summary>
        /// Filled once from the DisableFeature/DisableFeatures command-line parameters on the first
        /// IsFeatureDisabled call. It is never reloaded afterwards.
        /// </summary>
        private static HashSet<string> disabledFeatures;
        /// <summary>
        /// Filled once from EnableFeature/EnableFeatures. An entry here wins over any matching
        /// disable entry.
        /// </summary>
        private static HashSet<string> enabledFeatures;
        /// <summary>
        /// Parameter names that GetRnDParameter must ignore even when they are present on the
        /// command line.
        /// </summary>
        static List<string> excludedRnDParams = new List<string>();
        [Obfuscation(Exclude = false)]
        static ILicense currentLicense;
        [Obfuscation(Exclude = false)]
        static bool? _isExpired = null;
        #endregion

        #region Properties
        [Obfuscation(Exclude = false)]
        public static string ActivationKey
        {
            get
            {
                return CurrentLicense?.ActivationKey;
            }
        }

        [Obfuscation(Exclude=false)]
        public static int? DebugDaysUntilExpiration { get; set; }

        [Obfuscation(Exclude = false)]
        public static int DaysUntilExpiration
        {
            get
            {
                // Counts whole days from today to the expiration date. For example, an expiration
                // date of the 10th viewed on the 3rd gives 7, and a time of day on the expiration
                // date is truncated away. With no license the date is DateTime.MinValue, so the
                // result is a large negative number.
                return DebugDaysUntilExpiration ?? ExpirationDate.Subtract(DateTime.Today.Date).Days;
            }
        }

        [Obfuscation(Exclude = false)]
        public static DateTime ExpirationDate
        {
            get
            {
                // An RnD date override takes precedence over the license's ValidUntil.
                return GetRnDExpirationDate() ?? (CurrentLicense?.ValidUntil ?? DateTime.MinValue);
            }
        }

        public static string[] GetFeatures()
        {
            // Returns null when there is no current license.
            return CurrentLicense?.Advanced.AllFeatures().Keys.ToArray();
        }
        #endregion

        #region Public methods
        [Obfuscation(Exclude = false)]
        public static void ExcludeRnDParam(string param)
        {
            // Without the RnD feature, GetRnDParameter returns null anyway, so nothing is
            // recorded.
            if(!IsFeatureLicensed("RnD"))
            {
                return;
            }
            if(!excludedRnDParams.Contains(param))
            {
                excludedRnDParams.Add(param);
            }
        }

        [Obfuscation(Exclude = false)]
        public static T? GetRnDParameter<T>(string param) where T: struct
        {
            // Overrides apply only when the RnD feature is licensed and the parameter appears on
            // the command line. In every other case the result is null.
            if(IsFeatureLicensed("RnD") && CommandLine.HasParam(param))
            {
                if(excludedRnDParams.Contains(param))
                {
                    return null;
                }
                var p = CommandLine.GetParam(param);
                if(p.IsBlank())
                {
                    // A parameter given with no value yields default(T): false for bool, 0 for
                    // int.
                    return new T();
                }
                return p.To<T?>();
            }
            return null;
        }

        [Obfuscation(Exclude = false)]
        public static DateTime? GetRnDExpirationDate()
        {
            // An explicit date override wins. Otherwise ExpirationDays is read as an offset from
            // today; for example, -1 gives yesterday.
            var exp = GetRnDParameter<DateTime>("ExpirationDate");
            if(exp != null)
            {
                return exp;
            }
            var expDays = GetRnDParameter<int>("ExpirationDays");
            if(expDays == null)
            {
                return null;
            }
            exp = DateTime.Today.AddDays(expDays.Value);
            return exp;
        }

        static bool IsEvaluationLicense(ILicense license)
        {
            if(license == null)
            {
                return false;
            }
            return license.IsEvaluation;
        }

        static bool IsExpiredLicense(ILicense license)
        {
            // Compares against the current time, so a license that runs out at noon counts as
            // expired from noon onward.
            return license != null && license.ValidUntil < DateTime.Now;
        }

        static bool IsCommercialLicense(ILicense license)
        {
            if(license == null)
            {
                return false;
            }
            return license.IsEvaluation == false;
        }

        [Obfuscation(Exclude = false)]
        public static bool IsCommercial
        {
            get
            {
                // A TrialMode override of true makes the product non-commercial. Without an
                // override and without a license, the result is false.
                var trialMode = GetRnDParameter<bool>("TrialMode");
                if(trialMode != null)
                {
                    return !trialMode.Value;
                }
                return IsCommercialLicense(CurrentLicense);
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsEvaluation
        {
            get
            {
                var trialMode = GetRnDParameter<bool>("TrialMode");
                if(trialMode != null)
                {
                    return trialMode.Value;
                }
                return IsEvaluationLicense(CurrentLicense);
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsExpired
        {
            get
            {
                var isExpired = GetRnDParameter<bool>("IsExpired");
                if(isExpired != null)
                {
                    return true;
                }
                // The verdict is cached only once a license exists, so later calls reuse it until
                // a reset.
                if(CurrentLicense != null && _isExpired is null)
                {
                    _isExpired = IsExpiredLicense(CurrentLicense);
                }

                return _isExpired ?? false;
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsNoLicense
        {
            get
            {
                return CurrentLicense == null;
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsExpiredRegistrationLicense
        {
            get
            {
                try
                {
                    var expDays = GetRnDParameter<int>("ExpirationDays");
                    // A negative ExpirationDays override forces this true.
                    if (expDays != null && expDays.Value < 0)
                    {
                        return true;
                    }
                    if (CurrentLicense != null)
                    {
                        return CurrentLicense.IsEvaluation && CurrentLicense.ValidUntil < DateTime.Now;
                    }

                    // With no current license, any expired evaluation license still in the store
                    // counts.
                    var exp = SpAgent.Product.Licenses.All().Where(l => IsEvaluationLicense(l) && IsExpiredLicense(l))
                                    .OrderByDescending(l => l.ValidUntil).FirstOrDefault();

                    return (exp != null);
                }
                catch (Exception ex)
                {
                    // Store errors are logged and reported as false.
                    Log.Error(ex);
                    return false;
                }
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsProductVersionAllowed
        {
            get
            {
                return CheckIfProductVersionAllowed();
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool CheckIfProductVersionAllowed()
        {
            // Builds a name such as "ver\<allowed version>" in lower case. The two-argument
            // overload checks it straight against the product's valid features, without the cache
            // or the "z-dev\" variant.
            var target = $"ver\\{ProductInfo.TargetAllowedVersion}".ToLower();
            return IsFeatureLicensed(target, CurrentLicense);
        }

        [Obfuscation(Exclude = false)]
        public static bool IsRenewalRequired
        {
            get
            {
                // True only for a commercial subscription license that has expired.
                return IsCommercial && IsRenewable && IsExpired;
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsRenewable
        {
            get
            {
                return CurrentLicense?.Advanced.IsSubscription ?? false;
            }
        }

        [Obfuscation(Exclude = false)]
        public static bool IsValid
        {
            get
            {
                // Null or expired licenses are both invalid.
                return CurrentLicense != null && !IsExpired;
            }
        }

        [Obfuscation(Exclude = false)]
        public static string VPDeviceId { get; set; }
        #endregion

        [Obfuscation(Exclude = false)]
        public static string GetDeviceId()
        {
            try
            {
                // Without an activation key there is nothing to build a request from.
                if(ActivationKey.IsBlank())
                {
                    return string.Empty;
                }
                var request = SpAgent.Product.Activation.Advanced().CreateManualActivationRequest(ActivationKey);
                return GetDeviceIdFromActivationRequest(request);
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
        }

        [Obfuscation(Exclude=false)]
        public static string GetDeviceIdFromActivationRequest(string manualActivationRequest)
        {
            try
            {
                if(manualActivationRequest.IsBlank())
                {
                    return string.Empty;
                }

                var fullText = ExtractRequestContent(manualActivationRequest);
                // The device id is the text between a control character followed by "(" and the
                // first run of three NUL characters in the decoded request. If either marker is
                // missing, the result is empty.
                var deviceIdSeparator = Convert.ToChar(1) + "(";
                int deviceIdStartIndex = fullText.IndexOf(deviceIdSeparator);
                if(deviceIdStartIndex < 0)
                {
                    return string.Empty;
                }
                deviceIdStartIndex = deviceIdStartIndex + deviceIdSeparator.Length;
                fullText = fullText.Substring(deviceIdStartIndex);
                var endDeviceIdSeparator = "\0\0\0";
                var endDeviceIdIndex = fullText.IndexOf(endDeviceIdSeparator);
                if(endDeviceIdIndex < 0)
                {
                    return string.Empty;
                }
                return fullText.Substring(0, endDeviceIdIndex);
            }
            catch(Exception ex)
            {
                // Malformed requests, including those rejected by ExtractRequestContent, end up
                // here and return an empty string.
                Log.Error(ex);
                return string.Empty;
            }
        }

        [Obfuscation(Exclude=false)]
        public static string ExtractRequestContent(string activationRequest)
        {
            // Expects the trimmed text to start with the begin marker and to contain the end
            // marker. It removes both and Base64-decodes what is left as UTF-8. A missing end
            // marker gives an index of -1, and the Remove call then throws.
            activationRequest = activationRequest.Trim();
            const string begin = "--BEGIN-REQUEST--";
            activationRequest = activationRequest.Remove(0, begin.Length);
            const string end = "--END-REQUEST--";
            var endIndex = activationRequest.IndexOf(end);
            activationRequest = activationRequest.Remove(endIndex, end.Length);
            var arr = Convert.FromBase64String(activationRequest);
            return System.Text.Encoding.UTF8.GetString(arr);
        }

         #region Events

        [Obfuscation(Exclude = false)]
        public static event EventHandler LicenseChanged;
        #endregion

        #region Public methods

        [Obfuscation(Exclude = false)]
        public static bool IsFeatureLicensed(string featureName)
        {
            // A feature also counts when its "z-dev\" form is licensed. IsFeatureDisabled strips
            // that prefix, so the same command-line switches disable both forms.
            return IsFeatureLicensedInternal(featureName) || IsFeatureLicensedInternal(GetDevFeature(featureName));
        }

        static string GetDevFeature(string featureName)
        {
            return string.Concat("z-dev\\", featureName);
        }

        [Obfuscation(Exclude = false)]
        static bool IsFeatureLicensedInternal(string featureName)
        {
            if(IsFeatureDisabled(featureName))
            {
                return false;
            }
            // The lock keeps the cache from being filled and cleared at the same time.
            lock(featureCache)
            {
                CheckFeaturesCache();
                return featureCache.Contains(featureName);
            }
        }
        [Obfuscation(Exclude = false)]
        readonly static HashSet<string> featureCache = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        [Obfuscation(Exclude = false)]
        static void CheckFeaturesCache()
        {
            if(featureCache.Any())
            {
                return;
            }
            // EmptyIfNull keeps UnionWith from receiving null when the product or its features are
            // unavailable.
            featureCache.UnionWith(SpAgent.Product?.LocalFeatures?.Valid().EmptyIfNull());
        }

        [Obfuscation(Exclude = false)]
        public static bool IsFeaturePathLicensed(string featurePath)
        {
            if(CurrentLicense == null)
            {
                return false;
            }
            if(IsFeatureLicensed(featurePath))
            {
                return true;
            }
            if(IsFeatureDisabled(featurePath))
            {
                return false;
            }
            // A trailing backslash makes "a\b" match only features under "a\b\", not a sibling
            // such as "a\bc".
            featurePath = AddSlash(featurePath);
            var devFeaturePath = GetDevFeature(featurePath);

            var allFeatures = GetFeatures();
            // Any non-disabled feature below the path, in normal or "z-dev\" form, licenses the
            // whole path. The prefix match here is case-sensitive.
            return allFeatures.Any(f => f.StartsWith(featurePath) && !IsFeatureDisabled(f))
                 || allFeatures.Any(f => f.StartsWith(devFeaturePath) && !IsFeatureDisabled(f));
        }

        [Obfuscation(Exclude = false)]
        static string AddSlash(string featurePath)
        {
            if(featurePath.EndsWith("\\"))
            {
                return featurePath;
            }
            return featurePath + "\\";
        }

        [Obfuscation(Exclude = false)]
        public static bool IsFeatureValid(string featureName)
        {
            // Version rules have the form "ver\Min=M.m" or "ver\Max=M.m" and are compared with the
            // entry assembly's version. Any other "ver\" name is invalid.
            if(featureName.StartsWith("ver\\"))
            {
                var ver = Assembly.GetEntryAssembly().GetName().Version;
                if(ver == null)
                {
                    return false;
                }
                // Both "ver\Min=" and "ver\Max=" are 8 characters long, so the major number starts
                // at index 8 and runs to the first dot; the minor number follows the dot. For
                // "ver\Min=5.2", the dot is at 9, so major is "5" and minor starts at 10, giving
                // "2". Version 5.3 passes and 5.1 fails.
                int numIndex = 8;
                int numLength = featureName.IndexOf('.') - numIndex;
                int start = numIndex + numLength + 1;
                if(featureName.StartsWith("ver\\Min="))
                {
                    var min = featureName.Substring(numIndex, numLength);
                    // A leading "+" on the minimum, as in "ver\Min=+5.2", also requires the Plus
                    // feature. NumberStyles.Integer accepts the sign, so the major number is still
                    // 5.
                    var minPlus = min.StartsWith("+");
                    var plus = IsPlus();

                    var minMajor = min.ToInt(0, NumberStyles.Integer);
                    var minMinor = featureName.Substring(start).ToInt(0, NumberStyles.Integer);

                    return (ver.Major > minMajor || (ver.Major == minMajor && ver.Minor >= minMinor)) && (plus || minPlus == false);
                }
                else if(featureName.StartsWith("ver\\Max="))
                {
                    var maxMajor = featureName.Substring(numIndex, numLength).ToInt(0, NumberStyles.Integer);
                    var maxMinor = featureName.Substring(start).ToInt(0, NumberStyles.Integer);

                    return ver.Major < maxMajor || (ver.Major == maxMajor && ver.Minor <= maxMinor);
                }

                return false;
            }

            return IsFeatureLicensed(featureName);
        }

        [Obfuscation(Exclude = false)]
        public static bool IsPlus()
        {
            return IsFeatureValid("feature\\Plus");
        }

        [Obfuscation(Exclude = false)]
        public static bool IsEnterprise()
        {
            return IsFeatureValid("feature\\Enterprise");
        }

        [Obfuscation(Exclude = false)]
        public static bool? IsEnterpriseOrNull()
        {
            if(IsValid == false)
            {
                // Null signals that there is no valid license to judge by.
                return null;
            }
            return IsEnterprise();
        }

        [Obfuscation(Exclude = false)]
        public static bool HasAnnouncementsLicense()
        {
            return IsFeatureValid("Announcements");
        }

        [Obfuscation(Exclude = false)]
        public static void Update(bool notify = true)
        {
            Log.Trace("Updating license...");
            // The license is chosen again before the trial and activation dates are updated and
            // the cache is cleared. Listeners are told last, so they see the new state.
            currentLicense = GetMostRecentLicense();
            LicenseOperations.UpdateTrialExpirationDate();
            LicenseOperations.UpdateLastActivationDate(DateTime.Now);
            InvalidateFeaturesCache();
            if(notify)
            {
                OnLicenseChanged();
            }
        }

        [Obfuscation(Exclude = false)]
        public static void InvalidateFeaturesCache()
        {
            lock(featureCache)
            {
                featureCache.Clear();
            }
        }

        public static void ResetCurrentLicense()
        {
            // Only the cached values are cleared; the next CurrentLicense access chooses the
            // license again. Excluding these overrides stops TrialMode and ExpirationDays from
            // masking the newly obtained license.
            _isExpired = null;
            currentLicense = null;
            ExcludeRnDParam("TrialMode");
            ExcludeRnDParam("ExpirationDays");
        }

        public static void Activate()
        {
            try
            {
                if(ActivationKey.IsBlank())
                {
                    return;
                }
                Log.Info("Activating license...");
                // Blocks until the online activation finishes. Any failure, usually wrapped in an
                // AggregateException, is logged and not rethrown, and the license state is then
                // left unreset.
                SpAgent.Product.Activation.OnlineActivateAsync(ActivationKey).Wait();
                Log.Info("License activated");
                ResetCurrentLicense();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to activate license");
            }
        }

        public static ILicense InstallLicense(byte[] licenseData)
        {
            try
            {
                SpAgent.Product.Stores.Install(licenseData);
            }
            catch (Exception e)
            {
                Log.Error(e);
                // A failed install is logged and tried once more. A second failure propagates to
                // the caller.
                SpAgent.Product.Stores.Install(licenseData);
            }

            ResetCurrentLicense();
            return CurrentLicense;
        }

        internal static void RemoveLicensesExcept(string exceptProductKey)
        {
            // Deletes every valid license whose key is not the same as the given key. Clearing
            // currentLicense makes the next access reselect, which also resets _isExpired and the
            // feature cache.
            var toRemove = SpAgent.Product.Licenses.Valid().WhereNot(l => l.ActivationKey.IsSame(exceptProductKey)).ToList();
            toRemove.ForEach(l => SpAgent.Product.Stores.Delete(l.ActivationKey));
            currentLicense = null;
        }

        [Obfuscation(Exclude = false)]
        internal static DateTime GetLicenseExpirationDate()
        {
            return GetRnDExpirationDate() ?? (CurrentLicense?.ValidUntil ?? DateTime.MinValue);
        }

        #endregion

        #region Private methods

        [Obfuscation(Exclude = false)]
        static bool IsFeatureLicensed(string featureName, ILicense license)
        {
            if(IsFeatureDisabled(featureName))
            {
                return false;
            }
            // The license argument does not take part in the check.
            return SpAgent.Product.LocalFeatures.ValidContains(featureName);
        }

        [Obfuscation(Exclude = false)]
        static ILicense GetMostRecentLicense()
        {
            InvalidateFeaturesCache();
            _isExpired = null;
            var valid = SpAgent.Product.Licenses.Valid();
            var mostRecentExpirationDate = DateTime.MinValue;
            ILicense mostRecentLicense = null;
            // Going through licenses in ascending expiry order, the last one with a finite date
            // wins. Perpetual licenses with ValidUntil of DateTime.MaxValue are logged and
            // skipped.
            foreach(var license in valid.OrderBy(l => l.ValidUntil))
            {
                if(license.ValidUntil == DateTime.MaxValue)
                {// invalid license
                    Log.Error("Perpetual licenses are not allowed");
                }
                else if(license.ValidUntil > mostRecentExpirationDate)
                {
                    mostRecentExpirationDate = license.ValidUntil;
                    mostRecentLicense = license;
                }
            }
            // With no usable valid license, an expired commercial subscription is kept, so
            // IsRenewalRequired can still report it.
            return mostRecentLicense ?? GetMostRecentlyExpiredLicense();
        }

        [Obfuscation(Exclude = false)]
        static ILicense GetMostRecentlyExpiredLicense()
        {
            ILicense mostRecentlyExpiredLicense = null;
            var all = SpAgent.Product.Licenses.All().ToList();
            // Takes the first match in store order and stops there.
            for(int i = 0; i < all.Count && mostRecentlyExpiredLicense == null; ++i)
            {
                var license = all[i];
                if(license.IsEvaluation == false && license.Advanced.IsSubscription && IsExpiredLicense(license))
                {
                    mostRecentlyExpiredLicense = license;
                }
            }
            return mostRecentlyExpiredLicense;
        }

        [Obfuscation(Exclude = false)]
        static void OnLicenseChanged()
        {
            // The sender is the current license, which may be null.
            LicenseChanged?.Invoke(CurrentLicense, EventArgs.Empty);
        }

        [Obfuscation(Exclude = false)]
        static bool IsFeatureDisabled(string featureName)
        {
            if(featureName.StartsWith("z-dev\\", StringComparison.InvariantCultureIgnoreCase))
            {
                featureName = featureName.Substring("z-dev\\".Length);
            }

            if(disabledFeatures == null)
            {
                disabledFeatures = GetCommandLineFeatures("DisableFeature", "DisableFeatures");
            }

            if(enabledFeatures == null)
            {
                enabledFeatures = GetCommandLineFeatures("EnableFeature", "EnableFeatures");
            }

            if(enabledFeatures.Contains(featureName, StringComparer.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // A disable entry ending in a backslash disables every feature under that prefix, for
            // example "reports\" disables "reports\pdf".
            if(disabledFeatures.Where(f => f.EndsWith(@"\")).Any(df => featureName.StartsWith(df, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }

            return disabledFeatures.Contains(featureName, StringComparer.InvariantCultureIgnoreCase);
        }

        [Obfuscation(Exclude = false)]
        static HashSet<string> GetCommandLineFeatures(params string[] paramNames)
        {
            // Each parameter value may list several names separated by commas or semicolons. Empty
            // pieces are dropped.
            return new HashSet<string>(CommandLine.GetParams(paramNames).WhereAssigned()
                                                           .SelectMany(x => x.Split(new char[] { ',', ';' }).Where(s => s.HasValue())));
        }

        #endregion

         #region Properties

        [Obfuscation(Exclude = false)]
        static ILicense CurrentLicense
        {
             get
             {
                 // Chooses the license on first access. A null result is not cached, so the search
                 // runs again on each access until a license appears.
                 return currentLicense ?? (currentLicense = GetMostRecentLicense());
             }
         }

         #endregion
    }
}
