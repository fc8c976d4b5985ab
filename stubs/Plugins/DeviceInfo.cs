// Stand-in for Plugin.DeviceInfo: this machine's name and operating system version.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Model { get; }
        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public class DeviceInfoImplementation : IDeviceInfo
    {
        /// <summary>
        /// Gives this machine's name where the plugin gives the device model.
        /// </summary>
        public string Model => Environment.MachineName;
        public string Version => Environment.OSVersion.VersionString;
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }
}
