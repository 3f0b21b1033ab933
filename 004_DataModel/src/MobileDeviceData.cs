/*
 * One mobile device registered to a license: identifiers, make, model, operating system and
 * whether it is active.
 */
namespace DataModel
{
    public class MobileDeviceData
    {
        public string ClientDeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturerModel { get; set; }
        public string OsType { get; set; }
        public bool Active { get; set; }
    }
}
