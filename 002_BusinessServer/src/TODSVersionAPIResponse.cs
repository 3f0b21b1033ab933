/*
 * Holds the version-check answer that GetLatestVersionNumber copies field by field from the
 * service result.
 */
namespace BusinessServer
{
    public class TODSVersionAPIResponse
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string UpgradeVersion { get; set; }
        public bool ForceUpdate { get; set; }
        public string InstallerName { get; set; }
        public string UpdateMessage { get; set; }
    }
}
