/*
 * Adds a Save wrapper for application settings that retries on failure.
 */
using System;
using System.Configuration;
using System.Threading;
using Utility.Logging;


namespace MarketView
{
    internal static class SettingsExtensions
    {
        internal static bool SaveWithRetry(this ApplicationSettingsBase self)
        {
            // Three attempts, logged as 3, 2, 1, with 10 ms between them; false after all fail.
            for (int tryNo = 3; 0 < tryNo--;)
            {
                try { self.Save(); return true; }
                catch (Exception ex) { ex.Log($"TrySave Setup App Base Settings #{tryNo + 1}"); Thread.Sleep(10); }
            }

            return false;
        }
    }
}
