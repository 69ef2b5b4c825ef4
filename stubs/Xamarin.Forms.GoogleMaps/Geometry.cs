// Stand-in for Xamarin.Forms.GoogleMaps: the package is not served here; positions, distances and spans are plain values kept for the map's description.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Unlike the package's Position, this one exposes no Latitude or Longitude property; the
    /// values show only through ToString.
    /// </summary>
    public struct Position
    {
        readonly double latitude;
        readonly double longitude;

        public Position(double latitude, double longitude)
        {
            // Como no pacote: latitude limitada a ±90, longitude a ±180.
            this.latitude = System.Math.Min(System.Math.Max(latitude, -90.0), 90.0);
            this.longitude = System.Math.Min(System.Math.Max(longitude, -180.0), 180.0);
        }

        public override string ToString()
        {
            return Map.Number(latitude) + ", " + Map.Number(longitude);
        }
    }

    public struct Distance
    {
        const double MetrosPorMilha = 1609.344;

        readonly double meters;

        public Distance(double meters)
        {
            this.meters = meters;
        }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetrosPorMilha);
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000.0);
        }

        public override string ToString()
        {
            return Map.Number(System.Math.Round(meters, 1)) + " m";
        }
    }

    /// <summary>
    /// The package's MapSpan exposes Center and Radius; this one keeps them private.
    /// </summary>
    public sealed class MapSpan
    {
        readonly Position center;
        readonly Distance radius;

        MapSpan(Position center, Distance radius)
        {
            this.center = center;
            this.radius = radius;
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }

        public override string ToString()
        {
            return "at " + center + " radius " + radius;
        }
    }
}
