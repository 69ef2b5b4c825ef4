// Stand-in for Xamarin.Essentials: the package is not served here; the device the app runs on is this real machine, not an emulator.
namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Physical
    }

    public static class DeviceInfo
    {
        public static DeviceType DeviceType => DeviceType.Physical;
    }
}
