/*
 * Keeps risk management defaults per program code in a static dictionary that is loaded lazily
 * from a JSON file in the database directory. GetDefaults falls back to the application-wide
 * settings when a code has no entry or loading fails. SetDefaults updates the dictionary and
 * rewrites the whole file. Initialize deletes the file and starts an empty cache.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModelView.Controls;
using ModelView.Models;

namespace MarketView
{
    internal sealed class RiskDefaultsCache
    {
        /// <summary>
        /// Null means not yet loaded; InitCache fills it on first use, and Initialize replaces it
        /// with an empty dictionary.
        /// </summary>
        static Dictionary<long, RiskManagementDefaults> cachedDefaults;

        static readonly string FileName = Path.Combine(Shared.PathManager.Instance.DatabaseDirectory, "risk_management_defaults.json");

        /// <summary>
        /// Deletes the JSON file and starts with an empty cache.
        /// </summary>
        internal static void Initialize()
        {
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }

            // Because the cache is now non-null, InitCache will not reload, so entries saved
            // before this call stay gone.
            cachedDefaults = new Dictionary<long, RiskManagementDefaults>();
        }

        /// <summary>
        /// Gets RiskManagementDefaults for a particular ProgramCode.
        /// </summary>
        internal static RiskManagementDefaults GetDefaults(long programCode)
        {
            try
            {
                // Malformed JSON or a bad cast inside InitCache throws here and is caught below,
                // so the caller still gets the application defaults.
                InitCache();

                if (cachedDefaults.ContainsKey(programCode))
                {
                    return cachedDefaults[programCode];
                }
            }
            catch( Exception ex ) { Logger.LogException(ex, "RiskManagementDefaultsManager.GetDefaults()"); }

            // The fallback is not stored in the cache, so each miss builds a fresh object from the
            // current settings.
            return CreateApplicationDefaults();
        }

        /// <summary>
        /// Saves a set of RiskManagementDefaults for ProgramCode
        /// </summary>
        internal static void SetDefaults(long programCode, RiskManagementDefaults defaults)
        {
            // Unlike GetDefaults, no try block surrounds this, so a load failure reaches the
            // caller.
            InitCache();

            if (cachedDefaults.ContainsKey(programCode))
            {
                cachedDefaults[programCode] = defaults;
            }
            else
            {
                cachedDefaults.Add(programCode, defaults);
            }

            // Every call rewrites the file with all cached entries, not just the changed one.
            Save();
        }

        /// <summary>
        /// Gets the default values from the application settings.
        /// </summary>
        public static RiskManagementDefaults CreateApplicationDefaults()
        {
            return new RiskManagementDefaults(ApplicationContext.Instance.RiskManagementIsShortPosition, ApplicationContext.Instance.RiskManagementNumerator, ApplicationContext.Instance.RiskManagementDenominator);
        }

        /// <summary>
        /// Saves the current cachedDefaults to the JSON file.
        /// </summary>
        private static void Save()
        {
          var defaults = new JArray(cachedDefaults.Select(d => new JObject
                                {
                                    { "ProgramCode", d.Key },
                                    { "IsShortPosition",  d.Value.IsShortPosition },
                                    { "Numerator",  d.Value.Numerator },
                                    { "Denominator", d.Value.Denominator }
                                    }));

            // Up to three write attempts; the first success stops the loop. If all three fail, the
            // error is only logged and the in-memory value is kept.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    File.WriteAllText(FileName, JsonConvert.SerializeObject(defaults));
                    break;
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc, $"{i}RiskManagementDefaultManager.Save()   FileName={FileName}");
                }
            }
        }

        /// <summary>
        /// If cachedDefaults is null, initialize it from the JSON file.
        /// </summary>
        private static void InitCache()
        {
            if (cachedDefaults == null)
            {
                if (File.Exists(FileName))
                {
                    using (var streamReader = File.OpenText(FileName))
                    {
                        using (var jsonReader = new JsonTextReader(streamReader))
                        {
                            var parsed = JToken.ReadFrom(jsonReader);
                            // Missing IsShortPosition, Numerator or Denominator values become
                            // false, 0 and 0; ProgramCode has no fallback.
                            var defaults = ((JArray)parsed).Select(d => (ProgramCode: (long)d["ProgramCode"],
                                                   defaults: new RiskManagementDefaults(((bool?)d["IsShortPosition"]) ?? false,
                                                                                        ((int?)d["Numerator"]) ?? 0,
                                                                                        ((int?)d["Denominator"]) ?? 0)));

                            // ToDictionary throws if the file lists the same program code twice.
                            cachedDefaults = defaults.ToDictionary(d => d.ProgramCode, d => d.defaults);

                            return;
                        }
                    }
                }

                // With no file, the cache starts empty and every lookup returns the application
                // defaults.
                cachedDefaults = new Dictionary<long, RiskManagementDefaults>();
            }
        }
    }
}
