using System;
using System.Reflection;
using Utility;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel
{
    public static class VersionInfo
    {
        /// <summary>
        /// An empty string is cached too, so a missing version is not looked up again.
        /// </summary>
        private static string cachedVersionString = null;
        private static string cachedApplicationVersion = null;

        public static string ApplicationVersion()
        {
            if (cachedApplicationVersion != null)
                return cachedApplicationVersion;
            var versionString = FormatApplicationVersion();
            if (versionString.IsBlank()) return null;
            cachedApplicationVersion = versionString.Replace("+", "").ToVersion()?.ToString();
            return cachedApplicationVersion;
        }

        public static string FormatApplicationVersion()
        {
            if (cachedVersionString != null)
                return cachedVersionString;
            var version = Assembly.GetEntryAssembly()?.GetName()?.Version;
            var versionString = version == null ? "" : $"{version.Major}.{version.Minor}.{version.Build:D2}.{version.Revision:D4}";

            cachedVersionString = versionString;
            return versionString;
        }

        public static string GetBranchName()
        {
            var branchName = string.Empty;
            return branchName;
        }
    }
}
