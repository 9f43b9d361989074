/*
 * Contract for a settable device identifier shared by the device classes.
 */
namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IDevice
    {
        string DeviceID { get; set; }
    }
}
