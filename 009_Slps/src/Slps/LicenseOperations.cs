/*
 * Manages the product license: activation against a web endpoint, with a fallback to online
 * activation, then renewal, removal, key checks and status reporting. Activate and
 * ActivateAndUpdate both snapshot the feature list, change the license through License, take a
 * second snapshot, log the difference and raise LicenseFeaturesChanged. The trial expiration date,
 * the last activation date and the stock club expiration date are stored encrypted under the
 * current user's registry key. Each is read once when the class is first used, decoded lazily into
 * a cached binary field, and rewritten by a Save method that resets that cache.
 */
using Microsoft.Win32;

using Shared;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

using Slps.Properties;

using Jalvavel.Agent;
using Jalvavel.Agent.Licensing;

using Utility;
using Utility.Helpers;
using Utility.Logging;

namespace Slps;

/// <summary>
///     LicenseOperations.
/// </summary>
[Obfuscation(ApplyToMembers = true, StripAfterObfuscation = true, Exclude = false)]
public static class LicenseOperations
{
    /// <summary>
    /// DeviceId, ClientId and Authority are read each time TryManualActivation runs, so they must
    /// be set before any activation; a null Authority produces a malformed URL, which ends up in
    /// the catch and a null result.
    /// </summary>
    public static string DeviceId { get; set; }
    public static string ClientId { get; set; }
    public static string Authority { get; set; }

    /// <summary>
    /// Feature snapshots taken before and after the latest activation or renewal; AddedFeatures and
    /// CompareFeatures both compare these two arrays.
    /// </summary>
    static string[] oldFeatures, newFeatures;

    /// <summary>
    /// Raised with a null sender after both snapshots are set, so handlers can read AddedFeatures.
    /// </summary>
    public static EventHandler LicenseFeaturesChanged;
    /// <summary>
    ///     Attempt a manual Activation. Content type is fixed at a single form.
    ///     </summary>
    public static ILicense TryManualActivation(string productKey, string previousDeviceId, ActivationStatusDelegate cStatusDelegate = null, bool renewal = false)
    {
        Log.Info("Trying manual activation...");
        try
        {
            // The request text is sent as a form field and is also the source of the SlpDeviceId
            // value below.
            var activationRequest = SpAgent.Product.Activation.Advanced().CreateManualActivationRequest(productKey);

            using (var webClient = new WebClient())
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

                var url = "https://" + Authority + "/Activation";

                var parameters = new NameValueCollection
                    {
                        { "ActivationRequest", activationRequest },
                        { "DeviceId", DeviceId },
                        { "ClientId", ClientId },
                        { "SlpDeviceId", License.GetDeviceIdFromActivationRequest(activationRequest) },
                        { "Renewal", renewal.ToString() },
                        { "Key", productKey },
                        { "PreviousDeviceId", previousDeviceId }
                    };

                // The server's response bytes are installed directly as the license; a null
                // response throws here and is caught below, so the caller still gets null.
                return License.InstallLicense(webClient.UploadValues(url, parameters) ?? throw new Exception("No license data returned"));
            }
        }
        catch (WebException e)
        {
            // For an HTTP error the status description is logged, and it is empty when no response
            // was received; callers treat the null return as "try another way".
            Log.Error(e, $"Manual activation failed. Response status: {(e.Response as HttpWebResponse)?.StatusDescription}");
            return null;
        }
        catch (Exception e)
        {
            Log.Error(e, "Manual activation failed");
            return null;
        }
    }

    /// <summary>
    /// A null oldFeatures counts as empty, so every new feature counts as added; a null newFeatures
    /// gives a null sequence rather than an empty one.
    /// </summary>
    public static IEnumerable<string> AddedFeatures => newFeatures?.Except(oldFeatures.EmptyIfNull());

    /// <summary>
    ///     Activates the license using the specified license key.
    ///     We request a one-time license for a specific machine.
    ///     The server will do this for us and return the license.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static void Activate(string productKey, ActivationStatusDelegate cStatusDelegate, ActivationCompleteDelegate completeDelegate, string previousDeviceId)
    {
        ILicense license = null;
        Exception activationException = null;

        try
        {
            // Snapshot taken on the calling thread, before the background work changes the
            // license.
            oldFeatures = License.GetFeatures();

            var task = Task.Factory.StartNew("SLPActivation", () =>
            {
                try
                {
                    license = TryManualActivation(productKey, previousDeviceId, cStatusDelegate);

                    // Only when the manual route returns null is online activation started; its
                    // failure reaches activationException through OnActivationComplete.
                    if (license == null)
                    {
                        SpAgent.Product.Activation.OnlineActivateAsync(productKey).ContinueWith(task => OnActivationComplete(task, productKey, out activationException));
                    }


                    // A product version that passes License.CheckIfProductVersionAllowed clears
                    // any recorded exception, so the outcome then depends only on that check and
                    // the unlimited test.
                    if (License.CheckIfProductVersionAllowed())
                    {
                        activationException = null;
                    }
                }
                catch (Exception ex)
                {
                    activationException = ex;
                    Log.Error(ex, "Error in activation client");
                    throw;
                }
            });

            task.ContinueWith("SLPActivation", o =>
            {
                try
                {
                    if (activationException != null)
                    {
                        Log.Info(activationException, "ActivationException occurred");
                    }

                    // Success needs all three: no recorded exception, an allowed product version,
                    // and a license that is not unlimited. For example, a license valid until
                    // DateTime.MaxValue fails with the status "Unlimited license is not allowed".
                    var success = activationException == null && License.CheckIfProductVersionAllowed();

                    var isUnlimited = IsUnlimited(license);

                    success = success && !isUnlimited;

                    // Status is null on success; an exception message takes precedence over the
                    // unlimited message.
                    var status = activationException?.Message ?? (isUnlimited ? "Unlimited license is not allowed" : null);

                    Log.Trace(string.Format("Status: {0} Success: {1}", status, success));

                    if (success)
                    {
                        Log.Info($"New license activated. ExpirationDate: {license?.ValidUntil}");

                        // Licenses for other keys are removed only after a successful activation,
                        // and failures there are only logged.
                        RemoveLicensesExcept(productKey);
                    }

                    // The caller is told the result before the new feature snapshot is taken; the
                    // event fires only afterwards.
                    completeDelegate(status, success);
                    
                    newFeatures = License.GetFeatures();

                    CompareFeatures(oldFeatures, newFeatures);
                    TriggerLicenseFeaturesChanged();

                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error finishing license installation");
                    throw;
                }
            }, TaskContinuationOptions.AttachedToParent);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error activating license");
            throw;
        }
    }

    /// <summary>
    ///     Handles completion of the online activation task.
    /// </summary>
    static void OnActivationComplete(Task task, string activationKey, out Exception activationException)
    {
        // The out parameter must be assigned on every path, so it starts as null; a faulted task
        // stores its AggregateException, which is logged and rethrown inside the continuation.
        activationException = null;

        if (task.IsFaulted)
        {
            activationException = task.Exception;

            Log.Error(activationException, "Error in activation client");

            throw activationException;
        }
    }

    static void TriggerLicenseFeaturesChanged() => LicenseFeaturesChanged?.Invoke(null, EventArgs.Empty);
    
    /// <summary>
    /// True only for a non-null license whose ValidUntil is present and equals DateTime.MaxValue.
    /// </summary>
    static bool IsUnlimited(ILicense license) => license?.ValidUntil is { } date && date == DateTime.MaxValue;

    /// <summary>
    ///     Removes the license.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static void RemoveLicense()
    {
        // Calls License directly, not the private wrapper, so a failure here propagates. It then
        // clears the stored trial date when no license remains and writes DateTime.MinValue as the
        // last activation date.
        License.RemoveLicensesExcept(string.Empty);
        SaveTrialExpirationInfo();
        SaveLastActivationDate(DateTime.MinValue);
    }

    private static int ActivationKeyRequiredLength => 29;

    /// <summary>
    ///     Validates the activation key.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static bool ValidateActivationKey(string activationKey)
    {
        try
        {
            // The checks short-circuit: a 28-character key fails the length test without reaching
            // IsWellFormedKey, and any exception, including one from a null key, yields false.
            return !activationKey.IsBlank() && activationKey.Length == ActivationKeyRequiredLength && SpAgent.Product.Activation.IsWellFormedKey(activationKey);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    ///     Gets the license information. Nice for debugging and troubleshooting
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static string GetLicenseInformation()
    {
        try
        {
            var sb = new StringBuilder();

            sb.AppendLine($"Valid: {License.IsValid}");
            sb.AppendLine($"Commercial: {License.IsCommercial}");
            sb.AppendLine($"Activation Key: {License.ActivationKey}");
            sb.AppendLine($"Renewable: {License.IsRenewable}");
            sb.AppendLine($"Expiration Date: {License.ExpirationDate}");
            sb.AppendLine($"Expired: {License.IsExpired}");
            sb.AppendLine($"Trial expiration date: {GetTrialExpirationDate()}");
            sb.AppendLine($"DeviceId: {License.GetDeviceId()}");
            
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Errors are returned as text, with the exception's string form appended, so this
            // method never throws to the caller.
            return "Failed to retrieve license information.\n{0}".FormatWith(ex);
        }
    }

    /// <summary>
    ///     Determines whether in trial period.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static bool IsInTrialPeriod()
    {
        // The DisableTrial command-line switch overrides every other check.
        if (CommandLine.HasParam("DisableTrial")) { return false; }

        if (License.IsNoLicense)
        {
            return false;
        }

        if (License.IsEvaluation)
        {
            // An evaluation license uses the cached license expiration date, refreshed by
            // UpdateTrialExpirationDate and ActivateAndUpdate; other licenses use the stored trial
            // date. Both compare whole days, so the final day still counts.
            return DateTime.Today <= licenseExpirationDate.Date;
        }

        return DateTime.Today <= GetTrialExpirationDate().Date;
    }

    /// <summary>
    ///     Registration period expiration date
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static DateTime RegistrationPeriodExpirationDate => GetTrialExpirationDate();

    /// <summary>
    ///     Determines whether renewal of the license is needed.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static bool IsRenewalNeeded()
    {
        if (License.IsNoLicense) { return false; }

        // A stored date that is missing or unreadable decodes to DateTime.MinValue, so renewal is
        // then always needed; with a 7-day interval, a last activation 8 days ago also returns
        // true.
        return DateTime.Now > GetNextActivationDate();
    }

    /// <summary>
    ///     Gets the next activation date.
    /// </summary>
    [Obfuscation(Exclude = false)]
    private static DateTime GetNextActivationDate()
    {
        return GetLastActivationDate().Add(GetActivationInterval());
    }

    /// <summary>
    ///     Gets the activation interval.
    /// </summary>
    public static TimeSpan GetActivationInterval()
    {
        // Zero is passed as the default. A zero result, or anything above 7 days, becomes 7 days;
        // for example "3.00:00:00" stays 3 days, while "10.00:00:00" becomes 7.
        var interval = CommandLine.GetParam("ActivationInterval").ParseAs(default(TimeSpan));

        if (interval == TimeSpan.Zero || interval > TimeSpan.FromDays(7))
        {
            interval = TimeSpan.FromDays(7);
        }
        return interval;

    }

    /// <summary>
    /// Version of encryption to support backward compatibility
    /// </summary>
    [Obfuscation(Exclude = false)]
    private static string EncryptionVersion => "1.0";

    /// <summary>
    /// Static initializers run in textual order when the class is first used, so the registry is
    /// read and the license expiration date fetched at that moment.
    /// </summary>
    [Obfuscation(Exclude = false)]
    static string trialExpirationInfo = GetTrialExpirationInfo();
    [Obfuscation(Exclude = false)]
    static string lastActivationInfo = GetLastActivationInfo();
    [Obfuscation(Exclude = false)]
    static string stockClubExpirationInfo = GetStockClubExpirationInfo();
    [Obfuscation(Exclude = false)]
    static DateTime licenseExpirationDate = License.GetLicenseExpirationDate();

    /// <summary>
    /// Caches of DateTime.ToBinary values; null means "decode the stored string again", which the
    /// Save methods trigger.
    /// </summary>
    [Obfuscation(Exclude = false)]
    static long? trialExpirationInfoBinary;
    [Obfuscation(Exclude = false)]
    static long? lastActivationDateBinary;
    [Obfuscation(Exclude = false)]
    static long? stockClubExpirationDateBinary;

    /// <summary>
    ///     Gets the trial expiration date.
    /// </summary>
    [Obfuscation(Exclude = false)]
    static DateTime GetTrialExpirationDate() => License.GetRnDExpirationDate() ?? DateTime.FromBinary(trialExpirationInfoBinary ?? (trialExpirationInfoBinary = DecryptDate(trialExpirationInfo, "")?.ToBinary() ?? DateTime.MinValue.ToBinary()) ?? DateTime.MinValue.ToBinary());

    /// <summary>
    ///     only get the date. no checks for license or Date minvalue
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static DateTime GetReportedTrialExpirationDate() => DateTime.FromBinary(trialExpirationInfoBinary ?? (trialExpirationInfoBinary = DecryptDate(trialExpirationInfo, "")?.ToBinary() ?? DateTime.MinValue.ToBinary()) ?? DateTime.MinValue.ToBinary());

    /// <summary>
    /// Falls back to DateTime.MinValue when nothing can be decoded, and caches that fallback too.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static DateTime GetLastActivationDate() => DateTime.FromBinary(lastActivationDateBinary ?? (lastActivationDateBinary = DecryptDate(lastActivationInfo, "")?.ToBinary() ?? DateTime.MinValue.ToBinary()) ?? DateTime.MinValue.ToBinary());

    [Obfuscation(Exclude = false)]
    public static DateTime? GetStockClubExpirationDate()
    {
        // Unlike the other dates, a missing or undecodable value returns null and is not cached,
        // so the next call tries again.
        if (stockClubExpirationDateBinary == null)
        {
            if (stockClubExpirationInfo == null) { return null; }
            var decryptDate = DecryptDate(stockClubExpirationInfo, "");

            if (decryptDate == null) { return null; }

            stockClubExpirationDateBinary = ((DateTime) decryptDate).ToBinary();

            return decryptDate;
        }

        return DateTime.FromBinary((long) stockClubExpirationDateBinary);
    }

    [Obfuscation(Exclude = false)]
    public static void UpdateTrialExpirationDate()
    {
        // The cached expiration date is refreshed first, because SaveTrialExpirationInfo and
        // IsInTrialPeriod rely on current License state.
        licenseExpirationDate = License.GetLicenseExpirationDate();
        SaveTrialExpirationInfo();
    }

    //This will update the last activation date upon successful activation
    [Obfuscation(Exclude = false)]
    public static void UpdateLastActivationDate(DateTime activationDate)
    {
        SaveLastActivationDate(activationDate);
    }

    [Obfuscation(Exclude = false)]
    public static void UpdateStockClubExpirationDate(DateTime? expirationDate)
    {
        SaveStockClubExpirationDate(expirationDate);
    }

    /// <summary>
    ///     Activates and updates.
    /// </summary>
    public static void ActivateAndUpdate(bool notify = true)
    {
        Log.Info("Activating and updating the license");

        oldFeatures = License.GetFeatures();

        var valid = License.IsValid;

        // Renewal first tries the manual route with the stored key and no previous device;
        // License.Activate runs only when a key exists and that attempt returns null.
        if (License.ActivationKey.HasValue() && TryManualActivation(License.ActivationKey, string.Empty, renewal: true) == null)
        {
            License.Activate();
        }

        // Notification is forced on when validity changed, for example when a license that was
        // valid is no longer valid after renewal.
        notify |= !(valid == License.IsValid);

        License.Update(notify);

        licenseExpirationDate = License.GetLicenseExpirationDate();

        newFeatures = License.GetFeatures();

        CompareFeatures(oldFeatures, newFeatures);

        Log.Info($"License renewed until {licenseExpirationDate}. Next check: {GetNextActivationDate()}");
        
        TriggerLicenseFeaturesChanged();
    }

    /// <summary>
    ///     Determines whether license is valid after the specified number of days.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public static bool ValidAfter(int noOfDays)
    {
        if (License.IsNoLicense) { return false; }

        // Inclusive: with 30 days left, ValidAfter(30) is true and ValidAfter(31) is false.
        return noOfDays <= License.DaysUntilExpiration;
    }

    #region Encryption/Decryption

    [Obfuscation(Exclude = false)]
    private static string EncryptDate(DateTime date, string format = "yyyyMMdd")
    {
        // With the default format a date becomes eight digits. The text is encoded as UTF-16,
        // encrypted, Base64-encoded and prefixed with EncryptionVersion.
        var input = date.ToString(format);

        return EncryptionVersion + Convert.ToBase64String(Crypto.Encrypt(Encoding.Unicode.GetBytes(input)));
    }

    [Obfuscation(Exclude = false)]
    private static DateTime? DecryptDate(string dateInfo, string format = "yyyyMMdd")
    {
        // Blank input returns null without logging; input without the version prefix goes to
        // TryOlderDecryption.
        if (dateInfo.IsBlank()) { return null; }

        // check encryption version
        if (!dateInfo.StartsWith(EncryptionVersion))
        {
            return TryOlderDecryption(dateInfo);
        }

        try
        {
            // strip encryption version
            dateInfo = dateInfo.Substring(EncryptionVersion.Length);

            // Reverses EncryptDate: Base64, decrypt, UTF-16, then an exact parse. Bad Base64 or a
            // failed decryption lands in the catch, and a parse mismatch returns null.
            return TryParseDate(Encoding.Unicode.GetString(Crypto.Decrypt(Convert.FromBase64String(dateInfo))), format, out var date) ? date : (DateTime?) null;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to retrieve trial period expiration date.");
            return null;
        }
    }

    [Obfuscation(Exclude = false)]
    private static DateTime? TryOlderDecryption(string dateInfo)
    {
        return null;
    }

    [Obfuscation(Exclude = false)]
    private static bool TryParseDate(string dateString, string format, out DateTime date)
    {
        // The invariant culture keeps parsing independent of the user's regional settings; the
        // string must match the format exactly.
        return DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }
    #endregion

    [Obfuscation(Exclude = false)]
    private static void RemoveLicensesExcept(string exceptProductKey)
    {
        try
        {
            Log.Info("Removing previous license");
            // Failures are only logged, so a successful activation is not reported as failed.
            License.RemoveLicensesExcept(exceptProductKey);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Error occurred removing license");
        }
    }

    [Obfuscation(Exclude = false)]
    private static void SaveTrialExpirationInfo()
    {
        // Resetting the cache makes the next read decode the new stored string.
        trialExpirationInfoBinary = null;

        // CreateSubKey opens the key or creates it if it does not exist, so writing never meets a
        // missing key.
        using (var key = Registry.CurrentUser.CreateSubKey(GetRegistryKeyName()))
        {
            const string name = "ProductInfo";

            // With no license the stored trial date is deleted. Only an evaluation license writes
            // a new one, and any other license leaves the existing value as it is.
            if (License.IsNoLicense && key.GetValue(name) != null)
            {
                key.DeleteValue(name);
            }
            if (License.IsEvaluation)
            {
                trialExpirationInfo = EncryptDate(License.ExpirationDate);
                key.SetValue(name, trialExpirationInfo);
            }
        }
    }

    [Obfuscation(Exclude = false)]
    private static void SaveLastActivationDate(DateTime activationDate)
    {
        lastActivationDateBinary = null;

        using (var key = Registry.CurrentUser.CreateSubKey(GetRegistryKeyName()))
        {
            const string name = "ProductInfo1";

            if (License.IsNoLicense && key.GetValue(name) != null)
            {
                key.DeleteValue(name);
            }
            
            // Stored with seconds so that the interval comparison in IsRenewalNeeded is precise to
            // the second.
            lastActivationInfo = EncryptDate(activationDate, "yyyyMMddHHmmss");

            key.SetValue(name, lastActivationInfo);
        }
    }


    [Obfuscation(Exclude = false)]
    private static void SaveStockClubExpirationDate(DateTime? expirationDate)
    {
        // Only the string is cleared here; stockClubExpirationDateBinary keeps any previously
        // decoded value.
        stockClubExpirationInfo = null;

        using (var key = Registry.CurrentUser.CreateSubKey(GetRegistryKeyName()))
        {
            const string name = "ProductInfo2";

            // A null date deletes the stored value and any other date replaces it, keeping
            // seconds.
            if (expirationDate == null)
            {
                if ( key.GetValue(name) != null)
                {
                    key.DeleteValue(name);
                }
            }
            else
            {
                stockClubExpirationInfo = EncryptDate((DateTime) expirationDate, "yyyyMMddHHmmss");

                key.SetValue(name, stockClubExpirationInfo);
            }

        }
    }


    [Obfuscation(Exclude = false)]
    private static string GetTrialExpirationInfo()
    {
        // OpenSubKey returns null when the key does not exist, so the null-conditional yields
        // null, and a value that is not a string also gives null.
        using (var key = Registry.CurrentUser.OpenSubKey(GetRegistryKeyName()))
        {
            return key?.GetValue("ProductInfo") as string;
        }
    }

    [Obfuscation(Exclude = false)]
    private static string GetLastActivationInfo()
    {
        using (var key = Registry.CurrentUser.OpenSubKey(GetRegistryKeyName()))
        {
            return key?.GetValue("ProductInfo1") as string;
        }
    }

    [Obfuscation(Exclude = false)]
    private static string GetStockClubExpirationInfo()
    {
        using (var key = Registry.CurrentUser.OpenSubKey(GetRegistryKeyName()))
        {
            return key?.GetValue("ProductInfo2") as string;
        }
    }

    /// <summary>
    /// All three stored values live under this one subkey of HKEY_CURRENT_USER, built from fixed
    /// segments.
    /// </summary>
    [Obfuscation(Exclude = false)]
    private static string GetRegistryKeyName() => @"Software\BralaVel\{0}\{1}".FormatWith("ZalveFen", "10");


    private static void CompareFeatures(string[] oldFeatures, string[] newFeatures)
    {
        // Each side treats a null opposite array as empty, so with no earlier snapshot every
        // current feature is reported as added.
        IEnumerable<string> addedFeatures = newFeatures?.Except(oldFeatures.EmptyIfNull());

        IEnumerable<string> removedFeatures = oldFeatures?.Except(newFeatures.EmptyIfNull());

        // The tests are independent, so additions and removals can both be logged in one call.
        if (removedFeatures.IsNone() && addedFeatures.IsNone())
        {
            Log.Info("No features changed");
        }

        if (addedFeatures.IsAny())
        {
            Log.Info("Added features:\r\n" + addedFeatures.Join("\r\n"));
        }

        if (removedFeatures.IsAny())
        {
            Log.Info("Removed features:\r\n" + removedFeatures.Join("\r\n"));
        }
    }
}
