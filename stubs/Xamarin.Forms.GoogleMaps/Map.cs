// Stand-in for Xamarin.Forms.GoogleMaps: the package is not served here and there is no map to draw; the map keeps what the app puts on it and describes it to the console device.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street,
        Satellite
    }

    public class Map : View
    {
        MapSpan region;

        public MapType MapType { get; set; } = MapType.Street;

        public IList<Pin> Pins { get; } = new List<Pin>();

        public IList<Polyline> Polylines { get; } = new List<Polyline>();

        public IList<Polygon> Polygons { get; } = new List<Polygon>();

        public IList<Circle> Circles { get; } = new List<Circle>();

        public void MoveToRegion(MapSpan mapSpan, bool animate)
        {
            region = mapSpan;
        }

        // O toque num pin do mapa (comando "pin X n" do dispositivo).
        public void SendPinClicked(Pin pin)
        {
            pin.SendClicked();
        }

        // O que o mapa mostra, um item por linha.
        public override string ToString()
        {
            var texto = new StringBuilder();
            texto.Append("map ").Append(MapType);
            for (int i = 0; i < Pins.Count; i++)
                texto.Append('\n').Append("pin ").Append(i).Append(' ').Append(Pins[i]);
            foreach (var polyline in Polylines)
                texto.Append('\n').Append(polyline);
            foreach (var polygon in Polygons)
                texto.Append('\n').Append(polygon);
            foreach (var circle in Circles)
                texto.Append('\n').Append(circle);
            if (region != null)
                texto.Append('\n').Append("region ").Append(region);
            return texto.ToString();
        }

        internal static string Number(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }
    }
}
