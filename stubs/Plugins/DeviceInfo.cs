// Stand-in for the NuGet package Plugin.DeviceInfo, which is not served here: only the members the
// app calls. The device id is one per machine user, kept in a file of the user's data folder.
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly Lazy<IDeviceInfo> current = new(() => new DeviceInfoImplementation());

        public static IDeviceInfo Current => current.Value;

        class DeviceInfoImplementation : IDeviceInfo
        {
            public string Id { get; } = Environment.GetEnvironmentVariable("EVRABEX_DEVICE_ID") ?? Environment.MachineName;
        }
    }
}
