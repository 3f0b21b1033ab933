/*
 * Mobile device license limits and device list, with Null as a shared empty default.
 */
namespace DataModel
{
    public class MobileDeviceLicenseData
    {
        public static MobileDeviceLicenseData Null
        {
            get { return _null; }
        }

        public int CurrentPeriodInMin { get; set; }
        public int AllowedDevicesToDelete { get; set; }
        public int MaxDevices { get; set; }
        public MobileDeviceData[] Devices { get; set; }

        /// <summary>
        /// One instance is shared by every caller of Null, so changing its properties changes it
        /// for all of them.
        /// </summary>
        private static readonly MobileDeviceLicenseData _null = new MobileDeviceLicenseData
        {
            Devices = new MobileDeviceData[0]
        };
    }
}
