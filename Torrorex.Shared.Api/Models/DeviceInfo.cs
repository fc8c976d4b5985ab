/*
 * Device description of id, model, OS version and platform; DeviceId is a string here, unlike
 * ReportBase's int.
 */
namespace Torrorex.Shared.Api.Models
{
    public class DeviceInfo
    {
        public DeviceInfo()
        {
        }

        public string DeviceId { get; set; }
        public string Model { get; set; }
        public string OsVersion { get; set; }
        public int PlatformId { get; set; }
    }
}
