/*
 * Shows one telemetry job on a Google map as a colored layer picked from listMaps. Each layer is
 * fetched by GET from the configured server with three token headers and parsed with Json.NET.
 * Most layers draw filled polygons, while the network-connection layer draws circles from samples
 * passed in at construction. Handle_SelectedMap clears the map and key, then dispatches on the
 * picker's displayed text to one drawing method. Most polygon layers color each cell by the index
 * of the nearest value in a server-sent legend, kept in a shared field so the Legendas button can
 * build a matching key in gridLegenda. Drawing methods leave the last vertex read in _lat/_lng,
 * where CentralizaMapa centers the camera, and a separate toggle draws the field boundary as
 * polylines.
 */
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace App_Telemetria.Pages
{
	public partial class MapasTrabalho : ContentPage
	{
        /// <summary>
        /// Base server URL, read from App.Address when the page is created. Every request path in
        /// this page is appended to it.
        /// </summary>
        string address = App.Address;

        /// <summary>
        /// Supplies the three token values sent as headers on every request made here.
        /// </summary>
        APIAccess api_access;

        /// <summary>
        /// Together with starttime, this forms the tail of every polygon URL. It is joined with
        /// string concatenation, so its ToString() text is what the server receives.
        /// </summary>
        object idHardware;
        string starttime;

        /// <summary>
        /// Legend of the most recently processed polygon data item. getLegendaPosition maps cell
        /// values onto its indexes and legendaGenerica draws it as the key. PolygonsQuality and
        /// ConnectionMap leave it untouched.
        /// </summary>
        List<double> legenda;
        /// <summary>
        /// Eleven-step percent scale rebuilt by createCircles and drawn by legendaConectividade. It
        /// is null until createCircles has run once.
        /// </summary>
        List<double> legendaConexaoRede;

        /// <summary>
        /// Coordinates of the last polygon vertex read by any drawing method; CentralizaMapa
        /// centers on them. If a layer draws no vertex they keep their earlier values, which are
        /// 0,0 at start.
        /// </summary>
        double _lat = 0;
        double _lng = 0;
        
        /// <summary>
        /// Boundary response from the last PaintBoundary fetch that got past the error check.
        /// </summary>
        List<BoundaryData> Borda_Mapa_Data;

        List<Region> Regions;
        List<List<double>> Coordinates;
        /// <summary>
        /// Scratch values for the boundary vertex currently being converted in PaintBoundary.
        /// </summary>
        double Latitude;
        double Longitude;
        /// <summary>
        /// Color ramp indexed by legend position: index 0 is "#FF000A" and index 10 is "#00FF00".
        /// Index 11 repeats index 10, so a legend with twelve entries still has a color for its
        /// last slot.
        /// </summary>
        ArrayList _colors = new ArrayList();

        /// <summary>
        /// True while boundary polylines are on the map. PaintBoundary reads it to choose between
        /// removing and fetching.
        /// </summary>
        bool bordaDesenhada;

        /// <summary>
        /// A value above 1 adds the two tank 2 layers to the picker.
        /// </summary>
        int qtde_tanque;

        /// <summary>
        /// Network samples, each with position, percent and a type code. ConnectionMap and
        /// createCircles both read this list.
        /// </summary>
        List<Connection> connections;

        /// <summary>
        /// Either 0 or 1, copied from listGNSS.SelectedIndex inside PolygonsQuality; it selects
        /// which threshold set colors the cells.
        /// </summary>
        int tipo_sinal = 0;

        /// <summary>
        /// Copied from the topper; only values 4 and 7 add the spray pressure layer.
        /// </summary>
        int atuador;

        /// <summary>
        /// Used only in the boundary URL, where it takes the place of starttime.
        /// </summary>
        string fieldStartTime;

        /// <summary>
        /// Percent values gathered by ConnectionMap. ConnectionScale takes its minimum and maximum
        /// from this list, and Max/Min throw on an empty list.
        /// </summary>
        List<double> percents = new List<double>();

        /// <summary>
        /// Stores the job context and builds the layer list. Handle_SelectedMap dispatches on the
        /// item text, not its position, so the order here only sets what is shown and which layer
        /// index 0 selects.
        /// </summary>
        public MapasTrabalho (string starttime, object idHardware, APIAccess api_access, TopperData topper, int qtde_tanque, List<Connection> connections, string fieldStartTime)
		{
            InitializeComponent();
            this.idHardware = idHardware;
            this.starttime = starttime;
            this.api_access = api_access;
            this.qtde_tanque = qtde_tanque;
            this.connections = connections;
            this.fieldStartTime = fieldStartTime;
            // topper must be non-null, since only its Atuador value is read here and kept.
            atuador = topper.Atuador;

            // Insertion order defines the index-to-color mapping. getLegendaPosition and
            // createCircles return indexes into this list, and the two numeric keys draw the same
            // ramp reversed. Reordering it here makes the map and its key disagree.
            _colors.Add("#FF000A");
            _colors.Add("#C80032");
            _colors.Add("#990064");
            _colors.Add("#640096");
            _colors.Add("#3200C8");
            _colors.Add("#0000FF");
            _colors.Add("#0032C8");
            _colors.Add("#006496");
            _colors.Add("#009664");
            _colors.Add("#00C832");
            _colors.Add("#00FF00");
            _colors.Add("#00FF00");

            List<string> listMapas = new List<string>();
            // Each entry is localized text, so its displayed form must equal one of the literal
            // labels tested in Handle_SelectedMap and Legendas to trigger any drawing.
            listMapas.Add(_.GetString("Elevation"));
            listMapas.Add(_.GetString("JobOverlap"));
            listMapas.Add(_.GetString("Tank1"));
            listMapas.Add(_.GetString("RateRequiredTnk1"));

            // The spray pressure layer is offered only for these two actuator codes.
            if (atuador == 4 || atuador == 7){
                listMapas.Add(_.GetString("SprayPressureMap"));
            }
           
            // The tank 2 applied-rate and required-rate layers appear only when the job has more
            // than one tank.
            if (qtde_tanque > 1){
                listMapas.Add(_.GetString("Tank2"));
                listMapas.Add(_.GetString("RateRequiredTnk2"));
                
            }
            listMapas.Add(_.GetString("Speed"));
            listMapas.Add(_.GetString("StandardDeviation"));
            // A null or empty list hides the connection layer, so ConnectionMap is not reached
            // without samples to scale.
            if (connections != null && connections.Any()){
                listMapas.Add(_.GetString("ConnectionMap"));
            }
            listMaps.ItemsSource = listMapas;
            // Index 0 is always the elevation entry, since it is added first in every case.
            listMaps.SelectedIndex = 0;

            // Item order matters here. Index 0 selects the first threshold set in PolygonsQuality
            // and the four-row key in legendaGnss; index 1 selects the second set and the
            // three-row key.
            listGNSS.Items.Add(_.GetString("PaidRTK"));
            listGNSS.Items.Add(_.GetString("Free"));
        }
        /// <summary>
        /// Works as a toggle. With a boundary shown it removes every polyline on the map, which is
        /// only ever boundary lines on this page; otherwise it fetches and draws the boundary.
        /// </summary>
        private async void PaintBoundary(Object sender, EventArgs e)
        {
            if (bordaDesenhada == true)
            {
                jobMap.Polylines.Clear();
                bordaDesenhada = false;
            }
            else
            {
                // The boundary request uses fieldStartTime, while every layer request uses
                // starttime.
                var client = new RestClient(address + "/v1/boundary/" + idHardware + "/" + fieldStartTime);
                // RestSharp timeouts are in milliseconds, so each request here gives up after ten
                // seconds.
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);

                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);

                IRestResponse response = await client.ExecuteAsync(request);

                var statusContent = response.Content;

                // A success status is not enough: any body containing the substring "error" also
                // counts as failure and ends the call after the snack message.
                if (!response.IsSuccessful || statusContent.Contains("error"))
                {
                    Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("NoBoundaryFound"), 3);
                    return;
                }

                // Generate Job Map Data
                Borda_Mapa_Data = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BoundaryData>>(response.Content);

                // Only the first element of the response and its first data entry are read. At
                // least one region must exist for anything to be drawn.
                if (Borda_Mapa_Data[0].data.Count > 0 && Borda_Mapa_Data[0].data[0].MsgData.Regions.Count > 0)
                {
                    Coordinates = Borda_Mapa_Data[0].data[0].MsgData.Regions[0].Coordinates;

                    Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("BoundaryFound"), 2);
                }
                else {
                    Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("NoBoundaryFound"), 3);
                    return;
                }

                try
                {
                    // Each region becomes its own open polyline, 3 wide, non-clickable and stroked
                    // "#00F804".
                    for (int j = 0; j < Borda_Mapa_Data[0].data[0].MsgData.Regions.Count; j++)
                    {
                        var _boundary = new Polyline();
                        _boundary.IsClickable = false;
                        _boundary.StrokeColor = Color.FromHex("#00F804");
                        _boundary.StrokeWidth = 3f;
                        for (int i = 0; i < Borda_Mapa_Data[0].data[0].MsgData.Regions[j].Coordinates.Count; i++)
                        {
                            // Boundary coordinates arrive as [longitude, latitude], so index 1 is
                            // the latitude. This is the reverse of the polygon layers, whose
                            // position[0] is the latitude.
                            Latitude = Borda_Mapa_Data[0].data[0].MsgData.Regions[j].Coordinates[i][1];
                            Longitude = Borda_Mapa_Data[0].data[0].MsgData.Regions[j].Coordinates[i][0];
                            _boundary.Positions.Add(new Position(Latitude, Longitude));
                        }
                        jobMap.Polylines.Add(_boundary);
                    }
                    // Set only after every region is added. An exception leaves it false so the
                    // next press fetches again, while any polylines already added stay on the map.
                    bordaDesenhada = true;
                }
                catch (Exception)
                {
                    // Any exception while reading regions or coordinates, such as a coordinate
                    // array shorter than two, lands here and shows a dialog instead of crashing
                    // the page.
                    await DisplayAlert(_.GetString("Attention"), _.GetString("BoundaryError"), _.GetString("ConfirmWarning"));
                }
            }
        }

        /// <summary>
        /// Redraws the circles for the connection type just chosen; createCircles reads
        /// listConnectivity.SelectedItem as its filter.
        /// </summary>
        private void Handle_Connectivity(object sender, EventArgs e)
        {
            jobMap.Circles.Clear();
            createCircles();
        }

        /// <summary>
        /// Switching the signal type discards the previous cells and hides and empties the key. It
        /// then refetches the quality layer, which rereads listGNSS.SelectedIndex.
        /// </summary>
        private void Handle_GNSS(object sender, EventArgs e)
        {
            jobMap.Polygons.Clear();
            gridLegenda.Children.Clear();
            gridLegenda.IsVisible = false;
            gridLegenda.IsEnabled = false;
            PolygonsQuality();
        }

        /// <summary>
        /// Resets everything any layer may have drawn: polygons, circles and key entries. It also
        /// hides the GNSS picker so only the branch that needs a picker turns it back on; boundary
        /// polylines are not touched.
        /// </summary>
        private void Handle_SelectedMap(object sender, EventArgs e)
        {
            jobMap.Polygons.Clear();
            gridLegenda.Children.Clear();
            jobMap.Circles.Clear();
            gridLegenda.IsVisible = false;
            gridLegenda.IsEnabled = false;
            listGNSS.IsVisible = false;
            listGNSS.IsEnabled = false;

            // The selected text is compared with literal labels in four languages. A label not
            // listed here matches no branch, so the map stays empty after the reset above. The
            // drawing methods are async void, so this handler returns before their responses
            // arrive, and polygons are added whenever each request completes.
            if (listMaps.SelectedItem.ToString() == "Elevação" || listMaps.SelectedItem.ToString() == "Elevación" || listMaps.SelectedItem.ToString() == "Elevation" || listMaps.SelectedItem.ToString() == "Возвышение"){
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonsElevation();
            } else if (listMaps.SelectedItem.ToString() == "Transpasse" || listMaps.SelectedItem.ToString() == "Traspaso" || listMaps.SelectedItem.ToString() == "Overlap" || listMaps.SelectedItem.ToString() == "Перекрытие"){
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonsOverlap();
            } else if (listMaps.SelectedItem.ToString() == "Tanque 1" || listMaps.SelectedItem.ToString() == "Tank 1" || listMaps.SelectedItem.ToString() == "Бак 1"){
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonsRate();
            } else if (listMaps.SelectedItem.ToString() == "Taxa requerida" || listMaps.SelectedItem.ToString() == "Tasa requerida" || listMaps.SelectedItem.ToString() == "Rate required" || listMaps.SelectedItem.ToString() == "Требуемая норма"){
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonRateRequired();
            } else if (listMaps.SelectedItem.ToString() == "Tanque 2" || listMaps.SelectedItem.ToString() == "Tank 2" || listMaps.SelectedItem.ToString() == "Бак 2"){
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonsRate_2();
            } else if (listMaps.SelectedItem.ToString() == "Taxa requerida tanque 2" || listMaps.SelectedItem.ToString() == "Tasa requerida tanque 2" || listMaps.SelectedItem.ToString() == "Rate required Tank 2" || listMaps.SelectedItem.ToString() == "Требуемая норма, бак 2"){
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonsRequiredRate_2();
            } else if (listMaps.SelectedItem.ToString() == "Velocidade" || listMaps.SelectedItem.ToString() == "Velocidad" || listMaps.SelectedItem.ToString() == "Speed" || listMaps.SelectedItem.ToString() == "Скорость")
            {
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                PolygonsSpeed();
            } else if (listMaps.SelectedItem.ToString() == "Pressão de pulverização (bar)" || listMaps.SelectedItem.ToString() == "Presión de pulverización (bar)" || listMaps.SelectedItem.ToString() == "Spraying pressure (bar)" || listMaps.SelectedItem.ToString() == "Давление в системе опрыскивания (Бар)")
            {
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                SprayPressurePolygons();
            } else if (listMaps.SelectedItem.ToString() == "Desvio Padrão" || listMaps.SelectedItem.ToString() == "Desvío estándar" || listMaps.SelectedItem.ToString() == "Standard Deviation" || listMaps.SelectedItem.ToString() == "Стандартное отклонение")
            {
                // Only the standard deviation layer shows listGNSS. Resetting it to index 0 makes
                // every selection of this layer start with the first threshold set.
                listConnectivity.IsEnabled = false;
                listConnectivity.IsVisible = false;
                listGNSS.IsEnabled = true;
                listGNSS.IsVisible = true;
                listGNSS.SelectedIndex = 0;
                PolygonsQuality();
            } else if (listMaps.SelectedItem.ToString() == "Conexão com a rede (%)" || listMaps.SelectedItem.ToString() == "Conexión con la red (%)" || listMaps.SelectedItem.ToString() == "Network connection (%)" || listMaps.SelectedItem.ToString() == "Сетевое соединение (%)")
            {
                // Only the connection layer shows listConnectivity, which ConnectionMap fills
                // before drawing.
                listConnectivity.IsEnabled = true;
                listConnectivity.IsVisible = true;
                ConnectionMap();
            }
        }

        /// <summary>
        /// Draws the layer from the RateRequired endpoint. The legend-colored layers share one
        /// shape: GET, error check, deserialize a list of JobPolygons, then draw each data item's
        /// polygons colored by the nearest legend value. Finally the camera centers on the last
        /// vertex.
        /// </summary>
        async void PolygonRateRequired()
        {
            var client = new RestClient(address + "/v1/polygons/RateRequired/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            // A failed request or a body containing "error" stops here with a snack message,
            // leaving the map as Handle_SelectedMap cleared it.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return; 
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                // The try wraps one data item at a time. An exception in one item, such as
                // Aggregate throwing on an empty legend, stops that item's remaining polygons but
                // not later items, and polygons already added stay.
                try
                {
                    // Each data item carries its own polygons and legend, so cells are always
                    // colored against the legend sent with them.
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    // The shared field now holds this item's legend. After the loop it holds the
                    // last item's legend, which is what the generic key later shows.
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        // Formats to two decimals as text; getLegendaPosition parses it back. Both
                        // steps use the current culture, so 3.14159 becomes "3.14" and then 3.14.
                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            // Polygon vertices arrive as [latitude, longitude]. Each vertex also
                            // overwrites _lat/_lng for CentralizaMapa.
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            // Cells have no outline width; the stroke color set below is matched
                            // to the fill anyway.
                            polygon.StrokeWidth = 0;
                        }
                        // The index of the nearest legend value selects the color, so a legend of
                        // [10, 20, 30] and a value of 21 gives index 1 and "#C80032".
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            // Centers on the last vertex read. If nothing was drawn, the camera moves to whatever
            // _lat/_lng already held.
            CentralizaMapa();
        }
        /// <summary>
        /// Draws the layer from the RateRequired_2 endpoint, the tank 2 counterpart of
        /// PolygonRateRequired, using the same legend coloring.
        /// </summary>
        async void PolygonsRequiredRate_2()
        {
            var client = new RestClient(address + "/v1/polygons/RateRequired_2/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            // A failure leaves the map empty and only logs "Error" to the console besides the
            // snack message.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }
            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                // A failure in one data item skips only the rest of that item.
                try
                {
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    // The legend assigned just above is the one this item's cells are matched
                    // against.
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        // The nearest legend entry's position picks the color from the shared
                        // ramp.
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }
            CentralizaMapa();
        }
        /// <summary>
        /// Draws the layer from the Rate endpoint for the first tank, colored by nearest legend
        /// value like the other rate layers.
        /// </summary>
        async void PolygonsRate()
		{
            var client = new RestClient(address + "/v1/polygons/Rate/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            // Same failure rule as every layer: the request is abandoned on a failed status or any
            // "error" text in the body.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    // Every polygon in the item is drawn, with no filtering by value.
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        // Values far outside the legend still get the nearest end entry's color,
                        // so a value of 500 against [10, 20, 30] takes index 2.
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            CentralizaMapa();
        }
        /// <summary>
        /// Draws the layer from the Rate_2 endpoint for the second tank. It is offered only when
        /// qtde_tanque is above 1.
        /// </summary>
        async void PolygonsRate_2()
        {
            var client = new RestClient(address + "/v1/polygons/Rate_2/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }
            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    // Polygons and legend come from the same HeaderInfos object.
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        // The nearest legend entry picks the color, as in the other rate layers.
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            CentralizaMapa();
        }

        /// <summary>
        /// Draws the layer from the Elevation endpoint, which is the layer selected when the page
        /// opens.
        /// </summary>
        async void PolygonsElevation()
		{
            var client = new RestClient(address + "/v1/polygons/Elevation/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            // On failure the elevation layer stays empty; the user can reselect it to retry.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        // The elevation value is matched to the nearest legend entry; the legend's
                        // own values decide the bands.
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            CentralizaMapa();
        }

        /// <summary>
        /// Draws the layer from the Overlap endpoint. Unlike the legend layers, it uses the cell
        /// value itself, minus one, as an index into a fixed local palette.
        /// </summary>
        async void PolygonsOverlap()
		{
            var client = new RestClient(address + "/v1/polygons/Overlap/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Generate The Colors List
            ArrayList colors = new ArrayList();
            // A local palette indexed by the shifted value. Index 0 is replaced by a translucent
            // fill below; indexes 1 to 6 run from "#72F322" to "#E60101".
            colors.Add("#FFFFFF");
            colors.Add("#72F322");
            colors.Add("#399003");
            colors.Add("#EFD10E");
            colors.Add("#EA912B");
            colors.Add("#E25E22");
            colors.Add("#E60101");

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    // The legend is still stored here, but Legendas builds this layer's key from
                    // legendaTranspasse, so the stored legend is not shown for it.
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        // Shifts by one: a server value of 1 becomes 0 and is drawn translucent
                        // white. A value of 2 becomes index 1 ("#72F322"), and 7 becomes index 6
                        // ("#E60101").
                        double value = _poly.Value - 1.0;
                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }                        
                        
                        // Exact comparison works for whole-number values, since subtracting 1.0
                        // from them is exact.
                        if (value == 0){
                            polygon.StrokeColor = Color.FromHex("#FFFFFF");
                            // An alpha of 0.4 lets the base map show through cells whose shifted
                            // value is 0.
                            polygon.FillColor = Color.FromRgba(255, 255, 255, 0.4);
                        } else {
                            // Convert.ToInt32 rounds to the nearest integer with halves to even,
                            // so 2.5 becomes 2. A shifted value above 6 or below 0 throws
                            // ArgumentOutOfRangeException, which is caught below and ends the
                            // current data item.
                            polygon.StrokeColor = Color.FromHex(colors[Convert.ToInt32(value)].ToString());
                            polygon.FillColor = Color.FromHex(colors[Convert.ToInt32(value)].ToString());
                        }

                        jobMap.Polygons.Add(polygon);

                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            CentralizaMapa();
        }

        /// <summary>
        /// Draws the layer from the Quality endpoint. It colors cells by fixed thresholds rather
        /// than by a legend, and it does not replace the shared legend.
        /// </summary>
        async void PolygonsQuality()
		{
            var client = new RestClient(address + "/v1/polygons/Quality/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Read once per data item. Any other SelectedIndex, such as -1 with nothing
                    // selected, leaves tipo_sinal at its previous value.
                    if (listGNSS.SelectedIndex == 0){
                        tipo_sinal = 0;
                    }
                    if (listGNSS.SelectedIndex == 1){
                        tipo_sinal = 1;
                    }

                    // Draw polygon on map
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        // Rounding to two decimals places values on the band edges: 0.153 becomes
                        // 0.15 and gets "#00c832", while 0.996 becomes 1.0 and gets "#ff0000"
                        // under the first set.
                        double value = Math.Round(_poly.Value, 2);
                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        string cor = "";
                        // The bands are tested in order, so an edge value takes the first band
                        // that matches. Under the first set, 0.07 falls in the first band, 0.15 in
                        // the second, 0.16 in the third and 1.00 in the fourth.
                        if (tipo_sinal == 0)
                        {
                            if (value <= 0.07)
                            {
                                cor = "#00ff00";
                            }
                            else if (value >= 0.07 && value <= 0.15)
                            {
                                cor = "#00c832";
                            }
                            else if (value >= 0.16 && value <= 0.99)
                            {
                                cor = "#ffff00";
                            }
                            else if (value >= 1)
                            {
                                cor = "#ff0000";
                            }
                        } else if (tipo_sinal == 1){
                            // Under the second set, values up to 0.99 fall in the first band and
                            // 1.00 through 1.75 in the second, where 1.75 lands because it is
                            // tested first. Anything above 1.75 falls in the third.
                            if (value <= 0.99)
                            {
                                cor = "#00ff00";
                            }
                            else if (value >= 1 && value <= 1.75)
                            {
                                cor = "#ffff00";
                            }
                            else if (value >= 1.75)
                            {
                                cor = "#ff0000";
                            }
                        }

                        // Stroke and fill share the band color, with no translucency.
                        polygon.StrokeColor = Color.FromHex(cor);
                        polygon.FillColor = Color.FromHex(cor);

                        jobMap.Polygons.Add(polygon);

                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            CentralizaMapa();
        }

        /// <summary>
        /// Draws the layer from the Speed endpoint, colored by nearest legend value like the rate
        /// layers.
        /// </summary>
        async void PolygonsSpeed()
        {
            var client = new RestClient(address + "/v1/polygons/Speed/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            // A failed request leaves the map empty and shows the map-not-found snack message.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            // Fill the Polygon with the Info

            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    // Each cell's speed value is formatted and matched like the other legend
                    // layers.
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        // The index returned here must stay within the twelve ramp entries.
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            CentralizaMapa();
        }

        /// <summary>
        /// Makes no request; it works from the connections passed to the constructor. It records
        /// which type codes occur and every percent, fills listConnectivity with "All" plus one
        /// entry per type present in a fixed order, and then draws the circles.
        /// </summary>
        async void ConnectionMap()
		{
            bool unknown = false;
            bool Type2G = false;
            bool Type3G = false;
            bool Type4G = false;
            bool Type5G = false;
            bool wifi = false;
            bool wifimetered = false;

            foreach (var conn in connections)
            {
                try
                {
                    int percent = conn.Percent;
                    int type = conn.Type;

                    // Each flag is set by the first sample with that code. Codes outside 0 to 6
                    // set no flag, but their percent is still collected.
                    if (type == 0 && !unknown)
                    {
                        unknown = true;
                    }
                    if (type == 1 && !Type2G)
                    {
                        Type2G = true;
                    }
                    if (type == 2 && !Type3G)
                    {
                        Type3G = true;
                    }
                    if (type == 3 && !Type4G)
                    {
                        Type4G = true;
                    }
                    if (type == 4 && !Type5G)
                    {
                        Type5G = true;
                    }
                    if (type == 5 && !wifi)
                    {
                        wifi = true;
                    }
                    if (type == 6 && !wifimetered)
                    {
                        wifimetered = true;
                    }
                    // Appends to the shared field from which createCircles builds the color scale.
                    percents.Add(percent);
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }
            List<string> listAtivos = new List<string>();
            // "All" is always first, so SelectedIndex 0 shows every sample.
            listAtivos.Add(_.GetString("All"));
            if (unknown == true){
                listAtivos.Add(_.GetString("Unknown"));
            }
            if (Type2G == true)
            {
                listAtivos.Add(_.GetString("2G"));
            }
            if (Type3G == true)
            {
                listAtivos.Add(_.GetString("3G"));
            }
            if (Type4G == true)
            {
                listAtivos.Add(_.GetString("4G"));
            }
            if (Type5G == true)
            {
                listAtivos.Add(_.GetString("5G"));
            }
            if (wifi == true)
            {
                listAtivos.Add(_.GetString("Wifi"));
            }
            if (wifimetered == true)
            {
                listAtivos.Add(_.GetString("WifiMetered"));
            }
            // The picker's source and selection are set before createCircles, which reads
            // SelectedItem for its filter.
            listConnectivity.ItemsSource = listAtivos;
            listConnectivity.SelectedIndex = 0;
            createCircles();
        }

        /// <summary>
        /// Draws the layer from the SprayPressure endpoint. Only actuator codes 4 and 7 put this
        /// layer in the picker.
        /// </summary>
        async void SprayPressurePolygons()
        {
            var client = new RestClient(address + "/v1/polygons/SprayPressure/" + idHardware + "/" + starttime);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);

            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;
            // The same failure rule applies here: a failed status or "error" text in the body ends
            // the call.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("MapNotFound"), 4);
                Console.WriteLine("Error");
                return;
            }

            // Generate Job Map Data
            List<JobPolygons> map_polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JobPolygons>>(response.Content);

            

            // Fill the Polygon with the Info
            foreach (var map_data in map_polygon[0].data)
            {
                try
                {
                    List<JobPolygon> polygons = map_data.MsgData.HeaderInfos.Polygons;

                    // Draw polygon on map
                    legenda = map_data.MsgData.HeaderInfos.Legend;
                    foreach (var _poly in polygons)
                    {
                        var polygon = new Polygon();
                        double value = _poly.Value;

                        var format_value = String.Format("{0:0.00}", value);

                        foreach (var position in _poly.Position)
                        {
                            _lat = position[0];
                            _lng = position[1];
                            polygon.Positions.Add(new Position(_lat, _lng));
                            polygon.StrokeWidth = 0;
                        }
                        // Pressure values are matched to the nearest legend entry for their color.
                        int posicao_cor = getLegendaPosition(format_value, legenda);
                        polygon.StrokeColor = Color.FromHex(_colors[posicao_cor].ToString());
                        polygon.FillColor = Color.FromHex(_colors[posicao_cor].ToString());

                        jobMap.Polygons.Add(polygon);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }

            // Centers on the last pressure cell's final vertex.
            CentralizaMapa();
        }

        /// <summary>
        /// Rebuilds the scale from percents on every call. It then adds one circle per sample whose
        /// type name equals the picker's text, or for every sample when "All" is selected.
        /// </summary>
        private void createCircles(){
            // ConnectionScale calls Max and Min outside the try below, so an empty percents list
            // throws here rather than being logged.
            legendaConexaoRede = ConnectionScale(percents);
            foreach (var conn in connections)
            {
                try
                {
                    string cor;
                    Circle circle = new Circle();
                    double lat = conn.Latitude;
                    double lon = conn.Longitude;
                    int percent = conn.Percent;
                    int type = conn.Type;
                    string typeName = "";

                    // Code-to-name mapping that must yield the same localized strings
                    // ConnectionMap put into the picker, because the filter compares displayed
                    // text. Unlisted codes are named "Unknown".
                    switch (type)
                    {
                        case 0:
                            typeName = _.GetString("Unknown");
                            break;
                        case 1:
                            typeName = _.GetString("2G");
                            break;
                        case 2:
                            typeName = _.GetString("3G");
                            break;
                        case 3:
                            typeName = _.GetString("4G");
                            break;
                        case 4:
                            typeName = _.GetString("5G");
                            break;
                        case 5:
                            typeName = _.GetString("Wifi");
                            break;
                        case 6:
                            typeName = _.GetString("WifiMetered");
                            break;
                        default:
                            typeName = _.GetString("Unknown");
                            break;
                    }
                    if (typeName == listConnectivity.SelectedItem.ToString() || listConnectivity.SelectedItem.ToString() == _.GetString("All"))
                    {
                        int tam = legendaConexaoRede.Count;
                        int selectedIndex = 0;
                        // Picks the first scale step at or above the sample's percent. With a
                        // scale of 20 to 70 in steps of 5, a percent of 33 stops at 35 (index 3)
                        // and gets "#640096". The lowest percent maps to index 0, "#FF000A", and
                        // selectedIndex stays 0 if no step qualifies.
                        for(int i = 0; i < tam; i++)
                        {
                            if (legendaConexaoRede[i] >= percent)
                            {
                                selectedIndex = i;
                                break;
                            }
                        }
                        cor = _colors[selectedIndex].ToString();
                        
                        circle.Center = new Position(lat, lon);
                        circle.StrokeColor = Color.FromHex(cor);
                        circle.StrokeWidth = 0;
                        circle.FillColor = Color.FromHex(cor);
                        // Xamarin.Forms.GoogleMaps Distance takes meters, so each sample is a
                        // fixed 15 m disc whatever the zoom.
                        circle.Radius = new Distance(15);

                        jobMap.Circles.Add(circle);
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er);
                }
            }
        }
        /// <summary>
        /// Returns eleven values from the minimum to the maximum in ten equal steps, built by
        /// repeated addition. For percents 20 to 70 the step is 5, giving 20, 25, ... 70. If every
        /// percent is equal, the step is 0 and all eleven entries equal the minimum, so every
        /// circle gets index 0.
        /// </summary>
        private List<double> ConnectionScale(List<double> percents){
            var list = new List<double>();
            var max = percents.Max();
            var min = percents.Min();

            var tamSpace = 10;
            var space = (max - min) / tamSpace;
            list.Add(min);
            for (int i = 1; i <= tamSpace; i++)
            {
                list.Add(list[i-1] + space);
            }
            return list;
        }

        /// <summary>
        /// Returns the index of the legend entry nearest the value. The value arrives as text and
        /// is parsed with the current culture.
        /// </summary>
        private int getLegendaPosition(string value, List<double> legenda)
		{
            var numeroBase = Convert.ToDouble(value);
            // The running best x is kept only when strictly closer, so ties go to the later
            // element. With a legend of [0, 10, 20], a value of 14 picks 10 and a value of 15
            // picks 20. An empty legend makes Aggregate throw InvalidOperationException.
            var numeroMaisProximoDoValor = legenda.Aggregate((x, y) => Math.Abs(x - numeroBase) < Math.Abs(y - numeroBase) ? x : y);
            // IndexOf returns the first occurrence, so a legend with repeated values always
            // resolves to the earlier index.
            var indexNumeroMaisProximoDoValor = legenda.IndexOf(numeroMaisProximoDoValor);
            return indexNumeroMaisProximoDoValor;
        }

        private void CentralizaMapa(){
            // Animates to a fixed 0.3-mile radius around the last vertex any drawing method read.
            jobMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_lat, _lng), Distance.FromMiles(0.3)), true);
        }

        /// <summary>
        /// Toggles the key's visibility, then adds entries for the current layer. The two flags are
        /// always changed together in this page, so exactly one of the first two branches runs.
        /// </summary>
        async void Legendas(Object sender, EventArgs e)
		{
            if (gridLegenda.IsVisible == false && gridLegenda.IsEnabled == false)
            {
                gridLegenda.IsVisible = true;
                gridLegenda.IsEnabled = true;
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("PathSubtittleOn"), 3);
            }
            else if (gridLegenda.IsVisible == true && gridLegenda.IsEnabled == true)
            {
                gridLegenda.IsVisible = false;
                gridLegenda.IsEnabled = false;
                Plugin.XSnack.CrossXSnack.Current.ShowMessage(_.GetString("PathSubtittleOff"), 3);
            }
            // Uses the same literal-label dispatch as Handle_SelectedMap. Layers not listed here
            // (elevation, rates, speed, spray pressure) get the generic key built from the shared
            // legend.
            if (listMaps.SelectedItem.ToString() == "Transpasse" || listMaps.SelectedItem.ToString() == "Traspaso" || listMaps.SelectedItem.ToString() == "Overlap" || listMaps.SelectedItem.ToString() == "Перекрытие"){
                legendaTranspasse();
            } else if (listMaps.SelectedItem.ToString() == "Conexão com a rede (%)" || listMaps.SelectedItem.ToString() == "Conexión con la red (%)" || listMaps.SelectedItem.ToString() == "Network connection (%)" || listMaps.SelectedItem.ToString() == "Сетевое соединение (%)")
            {
                legendaConectividade();
            } else if (listMaps.SelectedItem.ToString() == "Desvio Padrão" || listMaps.SelectedItem.ToString() == "Desvío estándar" || listMaps.SelectedItem.ToString() == "Standard Deviation" || listMaps.SelectedItem.ToString() == "Стандартное отклонение")
            {
                legendaGnss();
            } else {
                legendaGenerica();
            }
        }

        /// <summary>
        /// Draws the connection scale as eleven rows, with the smallest percent at the bottom row.
        /// </summary>
        private void legendaConectividade()
        {
            var cores = new ArrayList();
            cores.Add("#00FF00");
            cores.Add("#00C832");
            cores.Add("#009664");
            cores.Add("#006496");
            cores.Add("#0032C8");
            cores.Add("#0000FF");
            cores.Add("#3200C8");
            cores.Add("#640096");
            cores.Add("#990064");
            cores.Add("#C80032");
            cores.Add("#FF000A");
            // The row and color index start at 10 and count down, so scale entry i lands in row
            // 10−i with cores[10−i]. That hex equals _colors[i] used for the circles: the minimum
            // gets "#FF000A" and the maximum "#00FF00".
            var iteratorLegenda = 10;
            foreach (double item in legendaConexaoRede)
            {
                var corLegenda = new BoxView
                {
                    BackgroundColor = Color.FromHex(cores[iteratorLegenda].ToString()),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                // The color box and its label share one grid cell; the label is added second, so
                // it draws on top.
                gridLegenda.Children.Add(corLegenda, 0, iteratorLegenda);
                var labelLegenda = new Label
                {
                    Text = item.ToString("0.##"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                gridLegenda.Children.Add(labelLegenda, 0, iteratorLegenda);
                iteratorLegenda--;
            }
        }

        /// <summary>
        /// Builds a fixed key whose rows, top to bottom, match the PolygonsQuality bands for the
        /// current listGNSS index.
        /// </summary>
        private void legendaGnss()
        {
            var cores = new ArrayList();

            int maxIterator = 0;

            var labelGNSS = new List<string>();

            if (listGNSS.SelectedIndex == 0)
            {
                // maxIterator is the last index and the loop below is inclusive, so the first set
                // draws four rows and the second set three.
                maxIterator = 3;
                cores.Add("#00ff00");
                cores.Add("#00c832");
                cores.Add("#ffff00");
                cores.Add("#ff0000");

                labelGNSS.Add(_.GetString("Excellent"));
                labelGNSS.Add(_.GetString("VeryGood"));
                labelGNSS.Add(_.GetString("Converged"));
                labelGNSS.Add(_.GetString("Poor"));
            } else if (listGNSS.SelectedIndex == 1)
            {
                maxIterator = 2;
                cores.Add("#00ff00");
                cores.Add("#ffff00");
                cores.Add("#ff0000");

                labelGNSS.Add(_.GetString("Good"));
                labelGNSS.Add(_.GetString("Regular"));
                labelGNSS.Add(_.GetString("Poor"));
            }

            for (int i = 0; i <= maxIterator; i++)
            {
                var corLegenda = new BoxView
                {
                    BackgroundColor = Color.FromHex(cores[i].ToString()),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                gridLegenda.Children.Add(corLegenda, 0, i);
                // Labels here are quality words rather than numbers, drawn in black at a fixed
                // size of 8 over the colored box.
                var labelLegenda = new Label
                {
                    Text = labelGNSS[i],
                    FontSize = 8,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                gridLegenda.Children.Add(labelLegenda, 0, i);
            }
        }

        /// <summary>
        /// Draws the shared legend as the key for the legend-colored layers. A null legend gives an
        /// empty key instead of an exception.
        /// </summary>
        private void legendaGenerica()
        {
            var cores = new ArrayList();
            cores.Add("#00FF00");
            cores.Add("#00C832");
            cores.Add("#009664");
            cores.Add("#006496");
            cores.Add("#0032C8");
            cores.Add("#0000FF");
            cores.Add("#3200C8");
            cores.Add("#640096");
            cores.Add("#990064");
            cores.Add("#C80032");
            cores.Add("#FF000A");
            // Counting down from 10 puts legend entry i in row 10−i with the same hex as
            // _colors[i]. For a legend of [10, 20, 30], 10 is drawn in row 10 on "#FF000A" and 30
            // in row 8 on "#990064".
            var iteratorLegenda = 10;
            foreach (double item in legenda ?? new List<double>())
            {
                var corLegenda = new BoxView
                {
                    BackgroundColor = Color.FromHex(cores[iteratorLegenda].ToString()),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                gridLegenda.Children.Add(corLegenda, 0, iteratorLegenda);
                var labelLegenda = new Label
                {
                    Text = item.ToString("0.##"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                gridLegenda.Children.Add(labelLegenda, 0, iteratorLegenda);
                iteratorLegenda--;
            }
        }

        /// <summary>
        /// Fixed seven-row key for the overlap layer, labeled with the shifted values 6 down to 0.
        /// </summary>
        private void legendaTranspasse()
        {
            var cores = new ArrayList();
            cores.Add("#E60101");
            cores.Add("#E25E22");
            cores.Add("#EA912B");
            cores.Add("#EFD10E");
            cores.Add("#399003");
            cores.Add("#72F322");
            cores.Add("#D9D9D6");
            // The label in row k is 6−k, and cores[k] equals PolygonsOverlap's colors[6−k] for
            // labels 1 to 6. The 0 row uses "#D9D9D6" to stand for the map's translucent white.
            double[] listaLegendas = {6, 5, 4, 3, 2, 1, 0};
            var iteratorLegenda = 0;
            foreach (double item in listaLegendas)
            {
                var corLegenda = new BoxView
                {
                    BackgroundColor = Color.FromHex(cores[iteratorLegenda].ToString()),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                gridLegenda.Children.Add(corLegenda, 0, iteratorLegenda);
                var labelLegenda = new Label
                {
                    Text = item.ToString("0.##"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                gridLegenda.Children.Add(labelLegenda, 0, iteratorLegenda);
                iteratorLegenda++;
            }
        }
    }
}
