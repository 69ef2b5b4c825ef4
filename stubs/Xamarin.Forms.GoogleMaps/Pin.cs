// Stand-in for Xamarin.Forms.GoogleMaps: the package is not served here; a pin keeps what the app gives it and raises Clicked when the user touches it on the console device.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType
    {
        Generic,
        Place
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public BitmapDescriptor Icon { get; set; }

        public event EventHandler Clicked;

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return "\"" + Label + "\" \"" + Address + "\" at " + Position + (Icon != null ? " icon " + Icon : "");
        }
    }

    public sealed class BitmapDescriptor
    {
        readonly string bundleName;

        internal BitmapDescriptor(string bundleName)
        {
            this.bundleName = bundleName;
        }

        public override string ToString()
        {
            return bundleName;
        }
    }

    /// <summary>
    /// Only FromBundle exists here. The library also has DefaultMarker and FromStream.
    /// </summary>
    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName)
        {
            return new BitmapDescriptor(bundleName);
        }
    }
}
