/*
 * Holds application-wide settings in the file named by PathManager, reading and writing them as
 * strings in the base class cache while holding _syncRoot. The user name and password are stored
 * encrypted. Each value gets a random five-digit prefix and space padding before Crypto encrypts
 * it, and the getters decrypt it and strip both again. Boolean flags are stored as bool.ToString
 * text, and an integer reminder period is parsed on every read. After a normal load, if neither
 * credential is present, they are taken from a providers XML file in the database folder, and
 * mustSave is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using DataModel;
using Shared;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer
{
    /// <summary>
    /// Stores the global settings that are NOT connected to a database
    /// </summary>
    public sealed class GlobalSettingsManager : SettingsManager<GlobalSettingsManager>, IDataProviderConfiguration
    {
        /// <summary>
        /// This single instance is created eagerly, and its private constructor points the base
        /// class at the global settings file path.
        /// </summary>
        public static GlobalSettingsManager Instance { get; } = new GlobalSettingsManager();

        /// <summary>
        /// One shared generator supplies the random prefixes for Encrypt.
        /// </summary>
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        /// <summary>
        /// Holds the decrypted password so repeated reads skip decryption, and the setter clears
        /// it.
        /// </summary>
        private string pwdCache;

        #region Constructors
        private GlobalSettingsManager()
        {
            this._filePath = PathManager.Instance.GlobalSettingsFilePath;
        }
        #endregion

        #region Nice Access Methods

        public bool IsIntraDay
        {
            // This is always false for this provider.
            get { return false; }
        }
        public string Name
        {
            // This fixed name selects which provider entry LoadBackupValues reads.
            get { return "BraleDexDS"; }
        }
        public string UserName
        {
            get
            {
                lock (this._syncRoot)
                {
                    var value = this.cache.GetValue("UserName");
                    // A missing or empty entry returns "" without calling Decrypt.
                    if (string.IsNullOrEmpty(value))
                    {
                        return "";
                    }
                    return Decrypt(value);
                }
            }
            set
            {
                lock (this._syncRoot)
                {
                    // A null value is stored as an encrypted empty string.
                    this.cache.SetValue("UserName", Encrypt(value ?? ""));
                }
            }
        }

        public string Password
        {
            get 
            {
                lock (this._syncRoot)
                {
                    // An empty password is never cached, so it is read and decrypted on every
                    // call.
                    if (StringHelper.HasValue(pwdCache))
                    {
                        return pwdCache;
                    }
                    var value = this.cache.GetValue("Password");
                    if (string.IsNullOrEmpty(value))
                    {
                        return "";
                    }
                    return pwdCache = Decrypt(value);
                }
            }
            set
            {
                lock (this._syncRoot)
                {
                    this.cache.SetValue("Password", Encrypt(value ?? ""));
                }
                // Clearing the cache makes the next read decrypt the newly stored value.
                pwdCache = null;
            }
        }

        public bool IsSame(IDataProviderConfiguration provider)
        {
            // Matching is by type only, and this class has a single instance.
            return provider is GlobalSettingsManager;
        }

        /// <summary>
        /// Flag that disables the automatic reactivation.
        /// </summary>
        public bool AutomaticReactivationDisabled
        {
            get
            {
                lock (this._syncRoot)
                {
                   var value = this.cache.GetValue("AutomaticReactivationDisabled");
                   // Only the exact text "True" reads as true; a missing or different value reads
                   // as false.
                   return value == true.ToString();
                }
            }
            set
            {
                lock (this._syncRoot)
                {
                    this.cache.SetValue("AutomaticReactivationDisabled", value.ToString());
                }
            }
        }

        public int ActivationReminderDays
        {
            get
            {
                lock (this._syncRoot)
                {
                    var value = this.cache.GetValue("ActivationReminderDays");
                    // int.Parse throws if the entry is missing or not a number; InitializeSettings
                    // stores "10" as the default.
                    return int.Parse(value);
                }
            }
            set
            {
                lock (this._syncRoot)
                {
                    this.cache.SetValue("ActivationReminderDays", value.ToString());
                }
            }
        }

        /// <summary>
        /// Instructs the application to use hardware acceleration or not.
        /// </summary>
        public bool UseHardwareAcceleration
        {
            get
            {
                lock (this._syncRoot)
                {
                    var value = this.cache.GetValue("UseHardwareAcceleration");
                    return value == true.ToString();
                }
            }
            set
            {
                lock (this._syncRoot)
                {
                    this.cache.SetValue("UseHardwareAcceleration", value.ToString());
                }
            }
        }

        /// <summary>
        /// The data service's address and its authority, which the upgrade check needs before it
        /// builds the installer's download address.
        /// </summary>
        public string TomorrowOrYesterday_ServerURI => Shared.TODataService.DataServiceClient.Address;

        public string TomorrowOrYesterday_ServerBaseURI => Shared.TODataService.DataServiceClient.GetAuthority();

        /// <summary>
        /// Set default values that may or may not be overriden
        /// </summary>
        protected override void InitializeSettings()
        {
            base.InitializeSettings();

            cache.SetValue("AutomaticReactivationDisabled", true.ToString());
            cache.SetValue("ActivationReminderDays", (10).ToString());
            cache.SetValue("UseHardwareAcceleration", true.ToString());
        }

        /// <summary>
        /// The name of the group of settings
        /// </summary>
        protected override string GetName()
        {
            return "Global settings";
        }

        #endregion

        #region Aux Methods
        static string Encrypt(string sourceString)
        {
            var bytes = new byte[4];
            random.GetBytes(bytes);
            // The prefix falls in 10000 to 99998, so it is always exactly five digits, which is
            // what Decrypt strips.
            var next = (int)(BitConverter.ToUInt32(bytes, 0) % 89999);
            sourceString = string.Format("{0}{1}", 10000 + next, sourceString);
            // For example, "bob" with prefix 42317 becomes "42317bob" followed by 17 spaces, for a
            // total of 25 characters; longer values are not padded.
            sourceString = sourceString.PadRight(25, ' ');

            return Crypto.EncryptString(sourceString);
        }

        static string Decrypt(string encryptedString)
        {
            string sourceString;
            if (Crypto.TryDecryptString(encryptedString, out sourceString))
            {
                if (sourceString.Length < 3)
                {
                    return null;
                }
                // Removes the five-digit prefix and the padding; spaces that ended the original
                // value are trimmed too.
                return sourceString.Substring(5).TrimEnd(' ');
            }

            // When decryption fails, whatever TryDecryptString placed in its out value is
            // returned.
            return sourceString;
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            // The fallback runs only when both entries are absent, not merely empty.
            if (this.cache.GetValue("UserName") == null && this.cache.GetValue("Password") == null)
            {
                if (this.LoadBackupValues(out string backupUserName, out string backupPassword))
                {
                    // The backup values are copied as they are, with no Encrypt call, and the
                    // getters still pass them through Decrypt.
                    this.cache.SetValue("UserName", backupUserName);
                    this.cache.SetValue("Password", backupPassword);

                    mustSave = true;
                }
            }
        }

        private const string ProvidersFileName = "providers";
        private bool LoadBackupValues(out string backupUserName, out string backupPassword)
        {
            backupUserName = "";
            backupPassword = "";

            string filepath = Path.Combine(
                PathManager.Instance.DatabaseDirectory, 
                Path.ChangeExtension(ProvidersFileName, PathManager.Instance.ProvidersExtension));
            // The second path joins the parts with no separator, so it relies on DatabaseDirectory
            // ending in one.
            if (!File.Exists(filepath))
            {
                filepath = $"{PathManager.Instance.DatabaseDirectory}{ProvidersFileName}{PathManager.Instance.ProvidersExtension}";
            }
            if (!File.Exists(filepath))
            {
                return false;
            }

            try
            {
                var doc = XDocument.Load(filepath);
                var root = doc.Root;

                // SingleOrDefault throws when more than one provider has this name, and the catch
                // below then returns false.
                var providerName = root.XPathSelectElements("./Providers/Provider/Name").SingleOrDefault(x => x.Value == Name);
                if (providerName != null)
                {
                    // A provider element without a UserName or Password child throws here and is
                    // handled the same way.
                    backupUserName = providerName.Parent.Element("UserName").Value;
                    backupPassword = providerName.Parent.Element("Password").Value;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Trying to read credentials from provider settings");
                return false;
            }

            // This also returns true when the file parses but no provider matches, leaving both
            // outputs "", which DoLoad then stores.
            return true;
        }

        #endregion
    }
}
