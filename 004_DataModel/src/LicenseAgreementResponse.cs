/*
 * Result of a license agreement check: version, possibly unknown validity, and a URL.
 */
namespace DataModel
{
    public class LicenseAgreementResponse
    {
        public string CurrentVersion { get; set; }
        public bool? IsValid { get; set; }
        public string URL { get; set; }
    }
}
