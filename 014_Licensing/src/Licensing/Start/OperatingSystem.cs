using System.Security.Principal;

namespace Licensing
{
    /// <summary>
    /// The operating system the application runs on (System.OperatingSystem describes a version
    /// only).
    /// </summary>
    internal static class OperatingSystem
    {
        public static string VersionString => System.Environment.OSVersion.VersionString;

        /// <summary>
        /// True when the process runs with administrator rights.
        /// </summary>
        public static bool IsElevated
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }
    }
}
