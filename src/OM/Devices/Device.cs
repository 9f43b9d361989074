/*
 * Device descriptions: an IP address and device ID on a base class, extended with a user agent for
 * browsers and an OS and model for smartphones.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using DAL.Infrastructure;

namespace SYSATIX.AUTH.Core.OM.Devices
{
    public class BaseDevice : IDevice
    {
        public string IPAddress { get; set; }

        public string DeviceID { get; set; }
    }

    public class BrowserDevice : BaseDevice
    {
        public string UserAgent { get; set; }
    }

    public class SmartphoneDevice : BaseDevice
    {
        public string OS { get; set; }

        public string Model { get; set; }
    }
}
