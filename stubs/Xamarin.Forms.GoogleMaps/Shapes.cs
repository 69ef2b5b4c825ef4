// Stand-in for Xamarin.Forms.GoogleMaps: the package is not served here; lines, areas and circles keep their points and colours for the map's description.
using System.Collections.Generic;

namespace Xamarin.Forms.GoogleMaps
{
    public class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();

        public Color StrokeColor { get; set; } = Color.FromRgba(0.0, 0.0, 1.0, 1.0);

        public float StrokeWidth { get; set; } = 1f;

        public bool IsClickable { get; set; }

        /// <summary>
        /// The library's Polyline, Polygon and Circle keep object's ToString, which gives only the
        /// type name; these stubs print the point count or centre and radius, the colours and the
        /// width instead.
        /// </summary>
        public override string ToString()
        {
            return "polyline " + Positions.Count + " points stroke " + StrokeColor + " width " + Map.Number(StrokeWidth);
        }
    }

    public class Polygon
    {
        public IList<Position> Positions { get; } = new List<Position>();

        public Color StrokeColor { get; set; } = Color.FromRgba(0.0, 0.0, 1.0, 1.0);

        public float StrokeWidth { get; set; } = 1f;

        public Color FillColor { get; set; } = Color.FromRgba(0.0, 0.0, 1.0, 1.0);

        public override string ToString()
        {
            return "polygon " + Positions.Count + " points stroke " + StrokeColor + " width " + Map.Number(StrokeWidth)
                + " fill " + FillColor;
        }
    }

    public class Circle
    {
        public Position Center { get; set; }

        public Distance Radius { get; set; }

        public Color StrokeColor { get; set; } = Color.FromRgba(0.0, 0.0, 1.0, 1.0);

        public float StrokeWidth { get; set; } = 1f;

        public Color FillColor { get; set; } = Color.FromRgba(0.0, 0.0, 1.0, 1.0);

        public override string ToString()
        {
            return "circle at " + Center + " radius " + Radius + " stroke " + StrokeColor + " width " + Map.Number(StrokeWidth)
                + " fill " + FillColor;
        }
    }
}
