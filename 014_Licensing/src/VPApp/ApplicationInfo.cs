using System.Diagnostics;
using System.Reflection;
using Utility.Helpers;

namespace VPApp
{
    /// <summary>
    /// The version texts the splash shows.
    /// </summary>
    public static class ApplicationInfo
    {
        private static readonly Assembly application = Assembly.GetEntryAssembly() ?? typeof(ApplicationInfo).Assembly;

        /// <summary>
        /// Major.minor.build of the application.
        /// </summary>
        public static string ShortVersion => application.GetName().Version.ToString(3);

        /// <summary>
        /// The file version when an update has replaced the program file with another build than
        /// the version names; null otherwise.
        /// </summary>
        public static string Updated
        {
            get
            {
                var file = FileVersionInfo.GetVersionInfo(application.Location).FileVersion;
                return file.HasValue() && file != application.GetName().Version.ToString() ? "Updated: " + file : null;
            }
        }

        public static bool IsSome(this string text) => text.HasValue();
    }
}
