/*
 * Applies a change to application settings and saves it, reloading before each attempt so the
 * updater works on freshly loaded values.
 */
using System;
using System.Configuration;
using Utility.Logging;

namespace Utility.Helpers
{
    public static class ConfigurationHelper
    {
        public static void Update<T>(this T settings, Action<T> updater, int retries = 3) where T : ApplicationSettingsBase
        {
            int count = 0;
            // Math.Max gives at least one attempt even for zero or negative retries. Only
            // ConfigurationErrorsException leads to another pass, and after the last failed pass
            // the method returns without rethrowing.
            while (++count <= Math.Max(1, retries))
            {
                try
                {
                    settings.Reload();
                    updater(settings);
                    settings.Save();
                }
                catch (ConfigurationErrorsException e)
                {
                    Log.Error(e, $"Attempt {count} to save settings failed. Reloading and trying again.");
                    continue;
                }
                break;
            }
        }


    }
}
