/*
 * Shows one machine on a map: its current position as a single pin, plus the route it reported for
 * the chosen day, drawn as a yellow line with a colored pin for each recorded point. The
 * constructor fetches the route through GetMachinePath into listaCaminhos, turns each entry into a
 * map position and pin, and finally centers the map on the machine. The toolbar handlers return to
 * the main tabs, toggle the legend panel, or log out by deleting the stored user and making the
 * login page the navigation root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RestSharp;
using Xamarin.Forms;
using App_Telemetria.Classes;
using App_Telemetria.Pages.TabbedPageBottom;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using Plugin.XSnack;
using Newtonsoft.Json;
using DewCore.Xamarin.Localization;

namespace App_Telemetria.Pages
{
    public partial class Caminho : ContentPage
    {
        int idMaquina;
        object idHardware;
        string dt_inicio;
        string ano_mes;
        List<Caminhos> listaCaminhos;
        Caminhos caminhosMaquina;
        /// <summary>
        /// Hold the coordinates of the route point currently being drawn and are reused across loop
        /// iterations.
        /// </summary>
        private double latitude, longitude = 0;
        string address = App.Address;
        /// <summary>
        /// Label and icon of the current route point; because they are fields, a point whose status
        /// is not 0, 1 or 2 keeps the values set for the point before it.
        /// </summary>
        private string caminho_status_maq, img_pin, status_maq;
        User user;
        APIAccess api_access;

        public Caminho(Maquina maquina, object idHardware, SearchDate dates, User user, APIAccess api_access)
        {
            InitializeComponent();
            idMaquina = maquina.Id_Maquina;
            this.idHardware = idHardware;
            // The two formatted dates become the last two path segments of the route request,
            // year_month followed by year_month_day.
            dt_inicio = dates.Dt_inicio.ToString("yyyy_MM_dd");
            ano_mes = dates.Dt_inicio.ToString("yyyy_MM");
            this.api_access = api_access;
            listaCaminhos = new List<Caminhos>();
            this.user = user;
            var latLoc = maquina.Localizacao;
            // Localizacao is split on ';' and read as longitude first, latitude second.
            var Lat_Long = latLoc.Split(';');
            string long_s = Lat_Long[0];
            double longit = double.Parse(long_s, CultureInfo.InvariantCulture);
            string lat_s = Lat_Long[1];
            double latit = double.Parse(lat_s, CultureInfo.InvariantCulture);
            // Any status other than 0, 1 or 2 leaves status_maq null, so the pin text shows only
            // the Status label.
            if (maquina.Status == 0)
            {
                status_maq = _.GetString("Working");
            }
            else if (maquina.Status == 1)
            {
                status_maq = _.GetString("Stopped");
            }
            else if (maquina.Status == 2)
            {
                status_maq = _.GetString("Moving");
            }
            // GetMachinePath reaches no await on its normal path because it uses the blocking
            // Execute, so listaCaminhos is filled by the time the drawing below runs.
            GetMachinePath();
            try
            {
                var polyline = new Polyline
                {
                    IsClickable = false,
                    StrokeColor = Color.Yellow,
                    StrokeWidth = 3
                };
                // Each entry adds one vertex to the polyline and one pin; a coordinate that fails
                // to parse jumps to the catch, which leaves the earlier pins on the map but never
                // adds the polyline.
                if (listaCaminhos.Count > 0)
                {
                    foreach (var item in listaCaminhos)
                    {
                        latitude = double.Parse(item.Latitude, CultureInfo.InvariantCulture);
                        longitude = double.Parse(item.Longitude, CultureInfo.InvariantCulture);
                        polyline.Positions.Add(new Position(latitude, longitude));
                        // Route statuses arrive as strings, unlike the numeric status of the
                        // machine itself.
                        if (item.Status_maquina == "0")
                        {
                            caminho_status_maq = _.GetString("Working");
                            img_pin = "path_green.png";
                        }
                        else if (item.Status_maquina == "1")
                        {
                            caminho_status_maq = _.GetString("Stopped");
                            img_pin = "path_red.png";
                        }
                        else if (item.Status_maquina == "2")
                        {
                            caminho_status_maq = _.GetString("Moving");
                            img_pin = "path_blue.png";
                        }

                        var pPath = new Pin
                        {
                            Type = PinType.Generic,
                            Label = maquina.Apelido,
                            Address = _.GetString("Status") + caminho_status_maq,
                            Position = new Position(latitude, longitude),
                            Icon = BitmapDescriptorFactory.FromBundle(img_pin)
                        };
                        // The handler captures this iteration's item, so each pin shows the
                        // readings of its own point.
                        pPath.Clicked += (sender, e) =>
                        {
                            DisplayAlert(_.GetString("INFO"), _.GetString("Date/time") + ": " + item.Hora + "\n" +
                                _.GetString("Speed") + ": " + item.Velocidade + " km/h\n" + _.GetString("Fuelconsumption") + " " +
                                item.Consumo_combustivel + " L /h\n" + _.GetString("Temperature") + " " + item.Temperatura_motor +
                                " °C\n" + _.GetString("HourMeter") + ": " + item.Horimetro + _.GetString("Hours"), "OK");
                        };
                        path.Pins.Add(pPath);
                    }
                    path.Polylines.Add(polyline);
                }
            }
            catch (Exception  )
            {
                DisplayAlert(_.GetString("Attention"), _.GetString("PathError"), _.GetString("ConfirmWarning"));
            }

            // The machine's own pin is added after the route pins, whether or not the route
            // loaded.
            var p = new Pin
            {
                Type = PinType.Generic,
                Label = maquina.Apelido,
                Address = _.GetString("Status") + status_maq,
                Position = new Position(latit, longit),
                Icon = BitmapDescriptorFactory.FromBundle("pin.png")
            };
            p.Clicked += (sender, e) =>
            {
                DisplayAlert(_.GetString("INFO"), 
                    "IdMaquina: " + maquina.Id_Maquina + "\nIdHardware: " + idHardware + "\n" + _.GetString("Date/time") + ": " + 
                    maquina.Ultima_Atualizacao + "\n" + _.GetString("Speed") +
                    ": " + maquina.Velocidade_Media + " km/h\n" + _.GetString("Fuelconsumption") + " " + maquina.Consumo_Combustivel +
                    " L /h\n" + _.GetString("Temperature") + " " + maquina.Temperatura_Motor + " °C\n" +
                    _.GetString("HourMeter") + ": " + maquina.Horas_Maquina + _.GetString("Hours"), "OK");
            };
            path.Pins.Add(p);

            // Centers the map on the machine's stored location with a 0.4 km radius, animated.
            path.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latit, longit), Distance.FromKilometers(.4)), true);
        }
        /// <summary>
        /// Requests the day's route for this hardware and machine and copies each returned point
        /// into listaCaminhos.
        /// </summary>
        private async void GetMachinePath()
        {
            var client = new RestClient(address + "/v1/path/" + idHardware + "/" + idMaquina + "/" + ano_mes + "/" + dt_inicio);
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);
            IRestResponse response = client.Execute(request);
            var statusContent = response.Content;
            // A body containing "error" is treated like a failed status: only a snack message is
            // shown and the list stays empty, so the map gets no route.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {
                CrossXSnack.Current.ShowMessage(_.GetString("NoPathFound"), 3);
            }
            else
            {
                List<CaminhoMaquina> caminho_maquina = JsonConvert.DeserializeObject<List<CaminhoMaquina>>(response.Content);
                CrossXSnack.Current.ShowMessage(_.GetString("PathLoadSucess"), 2);
                // Only the data of the first element of the returned list is read.
                foreach (Caminhos path in caminho_maquina[0].data)
                {
                    #region Varredura Caminho Maquina
                    try
                    {
                        caminhosMaquina = new Caminhos
                        {
                            Hora = path.Hora,
                            Latitude = path.Latitude,
                            Longitude = path.Longitude,
                            Status_maquina = path.Status_maquina,
                            Velocidade = path.Velocidade,
                            Consumo_combustivel = path.Consumo_combustivel,
                            Temperatura_motor = path.Temperatura_motor,
                            Horimetro = path.Horimetro
                        };
                        listaCaminhos.Add(caminhosMaquina);
                    }
                    catch (Exception)
                    {
                        // On the first failing copy an alert is shown and the loop stops, keeping
                        // the points added so far.
                        await DisplayAlert(_.GetString("Attention"), _.GetString("ErrorSearchPath"), _.GetString("ConfirmWarning"));
                        break;
                    }
                    #endregion
                }
            }
        }

        async void Toolbar_Home(object sender, EventArgs e)
        {
            // A fresh main tab page is pushed with the user only, not the API token set.
            await Navigation.PushAsync(new TabbedPageMain(user));
        }
        async void Legendas(object sender, EventArgs e)
        {
            // Toggles the legend panel and announces the new state in a snack message.
            if (!legendas.IsVisible)
            {
                legendas.IsVisible = true;
                CrossXSnack.Current.ShowMessage(_.GetString("PathSubtittleOn"), 4);
            }
            else if (legendas.IsVisible)
            {
                legendas.IsVisible = false;
                CrossXSnack.Current.ShowMessage(_.GetString("PathSubtittleOff"), 4);
            }
        }
        async void ToolBar_Logout(object sender, EventArgs e)
        {
            var act = await DisplayAlert(_.GetString("Attention"), _.GetString("ExitApp"), _.GetString("Yes"), _.GetString("No"));
            if (act)
            {
                using (var db = new DataAccess())
                {
                    var logado = db.First<User>();
                    if (logado != null)
                    {
                        db.Delete(logado);
                    }
                    // Inserting Login below the first page before popping to root makes Login the
                    // new root, so back navigation cannot return to the signed-in pages.
                    this.Navigation.InsertPageBefore(new Login(), this.Navigation.NavigationStack.First());
                    await Navigation.PopToRootAsync(true);
                }
            }
        }
    }
}
