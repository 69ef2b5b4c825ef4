/*
 * Shows a filtered history of alarms for one machine on a page. The constructor fills the alarm
 * picker and starts the first load. getAlertsHistory calls the REST endpoint for a start date and
 * turns each returned alert that passes the current filter into a row built by stackAlert. The
 * picker and the search button change the shared fields alarmSelected and datePickerchange, then
 * reload. Each reload clears myAlarms first, so the rows on screen come only from the latest
 * response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using Plugin.XSnack;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App_Telemetria.Pages
{
	public partial class HistAlarmesPulv : ContentPage
	
	{
        /// <summary>
        /// Source of Id_Maquina and Id_Hardware, which form both the request object and the URL
        /// path of every history call.
        /// </summary>
        private TopperData topper;
        /// <summary>
        /// Holds the three tokens sent as headers on every history request.
        /// </summary>
        private APIAccess api_access;
        /// <summary>
        /// Reused for each alert in the loop, so after a load it holds the last alert that was
        /// processed, whether or not that alert passed the filter.
        /// </summary>
        private AlertsData _alertData;
        /// <summary>
        /// Read once when the page is built, so a later change to App.Address does not affect this
        /// page.
        /// </summary>
        private string address = App.Address;
        /// <summary>
        /// Start date as fourteen digits (year, month, day, hour, minute, second), placed as the
        /// last segment of the request URL.
        /// </summary>
        private string startDate;
        private string endDate;
        /// <summary>
        /// False until the search button is pressed, and nothing in this class sets it back. Until
        /// then every load uses today's date; after that every load, including one started by the
        /// picker, uses the date picker.
        /// </summary>
        private bool datePickerchange = false;
        /// <summary>
        /// Either "all" or one of the sixteen alarm title keys. The picker handler sets it, and the
        /// search button reuses it so the date search keeps the current filter.
        /// </summary>
        private string alarmSelected = "all";
        /// <summary>
        /// Start of the queried period. It is rebuilt on every load from today or from the picker.
        /// </summary>
        private DateTime date_start;
        private DateTime date_end;
        /// <summary>
        /// The deserialized response. Only the data list of its first element is read.
        /// </summary>
        private List<AlertsHistory> alertsHistories;

        /// <summary>
        /// Needs both arguments before any load, because getAlertsHistory reads topper and
        /// api_access as soon as it runs.
        /// </summary>
        public HistAlarmesPulv (TopperData topper, APIAccess api_access)
		{

            InitializeComponent ();
            this.topper = topper;
            this.api_access = api_access;

            // The order of this list is the contract with pckAlarmesPulv_SelectedIndexChanged.
            // Index 0 is "All", and index n is the nth title key below. For example, index 9 is
            // the oil-low entry, which the handler maps to "AlarmTitleOilLow". Inserting or
            // reordering an entry here means the handler must change too.
            List<string> alarmes = new List<string>();
            alarmes.Add(_.GetString("All"));
            alarmes.Add(_.GetString("AlarmTitleEngineTemperature"));
            alarmes.Add(_.GetString("AlarmTitleHydrOilTemp"));
            alarmes.Add(_.GetString("AlarmTitleRateHigh"));
            alarmes.Add(_.GetString("AlarmTitleRateLow"));
            alarmes.Add(_.GetString("AlarmTitleFlowLow"));
            alarmes.Add(_.GetString("AlarmTitleFlowHigh"));
            alarmes.Add(_.GetString("AlarmTitleOutputZeroFlow"));
            alarmes.Add(_.GetString("AlarmTitleInputZeroFlow"));
            alarmes.Add(_.GetString("AlarmTitleOilLow"));
            alarmes.Add(_.GetString("AlarmTitleWaterLow"));
            alarmes.Add(_.GetString("AlarmTitleWaterInFuel"));
            alarmes.Add(_.GetString("AlarmTitleEngineOilPressureLow"));
            alarmes.Add(_.GetString("AlarmTitleOilFilterReturn2"));
            alarmes.Add(_.GetString("AlarmTitleOilFilterPressure2"));
            alarmes.Add(_.GetString("AlarmTitleAirFilterSaturation"));
            alarmes.Add(_.GetString("AlarmTitleSpeed"));
            // Setting ItemsSource does not select an item. The first load below therefore starts
            // directly instead of going through the selection handler.
            pckAlarmesPulv.ItemsSource = alarmes;

            // Starts the first load with the "all" filter and today's date. The method is async
            // void, so the constructor returns at its first await and the rows appear later.
            getAlertsHistory(alarmSelected);

        }

        /// <summary>
        /// The parameter hides the field of the same name; every caller in this class passes the
        /// field. The method fetches alerts for the chosen start date, then for each alert calls
        /// stackAlert if the title matches the filter. Network, parse and per-alert failures are
        /// logged and, except per alert, reported with a snack message instead of being thrown.
        /// </summary>
        async void getAlertsHistory(string alarmSelected)
        {
            // Disposing the loading dialog at the end of this block hides it on every exit path,
            // including the early returns and the catch below.
            using (UserDialogs.Instance.Loading(_.GetString("LoadingData")))
            {
                // The method returns to its caller at this first await. Clearing and the request
                // happen after a 100 ms pause.
                await Task.Delay(100);
                // Removes the previous rows, so an error below leaves an empty list rather than
                // stale results.
                myAlarms.Children.Clear();

                // The first branch queries from midnight today. After the search button has been
                // pressed, the picker's date is used instead.
                if(!datePickerchange)
                {
                    date_start = DateTime.Today;
                    date_start = date_start.AddHours(0);
                    date_start = date_start.AddMinutes(0);
                    date_start = date_start.AddSeconds(0);
                }
                else{
                    // Adding zero hours, minutes and seconds leaves the value as the picker
                    // returned it. Only the date is then formatted into the request.
                    date_start = startDatePicker.Date;
                    date_start = date_start.AddHours(0);
                    date_start = date_start.AddMinutes(0);
                    date_start = date_start.AddSeconds(0);
                }
                

                // The format uses 24-hour HH, so a midnight start ends in "000000", giving
                // fourteen digits in all.
                startDate = date_start.ToString("yyyyMMddHHmmss");

                // The request object only gathers the three URL segments; it is not sent as a
                // body.
                AlertsHistoryRequest alertRequest = new AlertsHistoryRequest
                {
                    Id_Maquina = topper.Id_Maquina,
                    Id_Hardware = topper.Id_Hardware,
                    Date = startDate,
                };

                try
                {
                    // Route shape is /v2/getAlertsHistory/{Id_Hardware}/{Id_Maquina}/{Date}, with
                    // the values joined in as they are, without encoding.
                    var client = new RestClient(address + "/v2/getAlertsHistory/" + alertRequest.Id_Hardware + "/" + alertRequest.Id_Maquina + "/" + alertRequest.Date);
                    // RestSharp takes the timeout in milliseconds, so 10000 gives up after 10
                    // seconds. That surfaces as ErrorException and then the outer catch.
                    client.Timeout = 10000;
                    var request = new RestRequest(Method.GET);
                    // All three token headers go on each call. Their values are read from
                    // api_access at request time, so the object's current tokens are used.
                    request.AddHeader("x-access-token", api_access.X_access_token);
                    request.AddHeader("refresh_Token", api_access.refresh_Token);
                    request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                    // Adds an empty text/plain body parameter to the GET request.
                    request.AddParameter("text/plain", "", ParameterType.RequestBody);
                    IRestResponse response = await client.ExecuteAsync(request);
                    // Turns transport failures and timeouts into an exception, so they reach the
                    // outer catch and show the generic search error instead of being parsed as
                    // content.
                    if (response.ErrorException != null) throw response.ErrorException;

                    string statusContent = response.Content;

                    // Any response containing the substring "error" (case-sensitive) counts as a
                    // failure. The user sees the history notification and no rows are built. A
                    // null Content would throw here and reach the outer catch.
                    if (statusContent.Contains("error"))
                    {
                        var error = _.GetString("NotificationHistAlert");
                        CrossXSnack.Current.ShowMessage(error, 4);
                        return;
                    }

                    else
                    {
                        try
                        {
                            // Expects a JSON array whose first element carries a data list of
                            // alerts. If parsing fails, the history notification is shown and the
                            // method stops.
                            alertsHistories = JsonConvert.DeserializeObject<List<AlertsHistory>>(response.Content);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            var error = _.GetString("NotificationHistAlert");
                            CrossXSnack.Current.ShowMessage(error, 4);
                            return;
                        }

                        // Only element 0 is read. An empty array throws here, outside the
                        // per-alert try, so the outer catch shows the generic search error.
                        foreach (var _alert in alertsHistories[0].data)
                        {
                            // Each alert has its own try. If building one row fails, the error is
                            // logged and the loop moves on to the next alert.
                            try
                            {
                                _alertData = new AlertsData
                                {
                                    Id_Alarme = _alert.Id_Alarme,
                                    Id = _alert.Id,
                                    Title = _alert.Title,
                                    GroupAlarm = _alert.GroupAlarm,
                                    SubGroup = _alert.SubGroup,
                                    StartTime = _alert.StartTime,
                                    Criacao = _alert.Criacao,
                                    Duration = _alert.Duration,
                                    Latitude = _alert.Latitude,
                                    Longitude = _alert.Longitude,
                                    MachineType = _alert.MachineType,
                                    Id_Hardware = _alert.Id_Hardware,
                                    Value = _alert.Value,
                                    Status = _alert.Status,
                                };

                                // In "all" mode only the sixteen known title keys are shown; any
                                // other title from the server is skipped. Each check is a separate
                                // if, but a title can equal only one key, so an alert adds at most
                                // one row.
                                if (alarmSelected == "all")
                                {
                                    if (_alertData.Title == "AlarmTitleEngineTemperature")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleHydrOilTemp")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleRateHigh")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleRateLow")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleFlowLow")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleFlowHigh")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleOutputZeroFlow")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleInputZeroFlow")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleOilLow")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleWaterLow")
                                    {
                                        stackAlert(_alertData);
                                    }

                                    if (_alertData.Title == "AlarmTitleWaterInFuel")
                                    {
                                        stackAlert(_alertData);
                                    }

                                    if (_alertData.Title == "AlarmTitleEngineOilPressureLow")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleOilFilterReturn2")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleOilFilterPressure2")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleAirFilterSaturation")
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (_alertData.Title == "AlarmTitleSpeed")
                                    {
                                        stackAlert(_alertData);
                                    }
                                }

                                else
                                {
                                    // Each check needs the filter to be one of the sixteen keys
                                    // and the alert title to equal it. For example, with
                                    // "AlarmTitleSpeed" selected, only alerts titled
                                    // "AlarmTitleSpeed" reach stackAlert.
                                    if (alarmSelected == "AlarmTitleEngineTemperature" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleHydrOilTemp" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleRateHigh" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleRateLow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleFlowLow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleFlowHigh" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }

                                    if (alarmSelected == "AlarmTitleOutputZeroFlow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleInputZeroFlow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleOilLow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }

                                    if (alarmSelected == "AlarmTitleWaterLow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }

                                    if (alarmSelected == "AlarmTitleWaterInFuel" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }

                                    if (alarmSelected == "AlarmTitleEngineOilPressureLow" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleOilFilterReturn2" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleOilFilterPressure2" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleAirFilterSaturation" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                    if (alarmSelected == "AlarmTitleSpeed" && _alertData.Title == alarmSelected)
                                    {
                                        stackAlert(_alertData);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Logged only. The user gets no message for a single failed row.
                                Console.WriteLine(e);
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    // Catches transport errors, the rethrown ErrorException, null content and an
                    // empty array, and shows one generic message for 4 seconds.
                    Console.WriteLine(e);
                    CrossXSnack.Current.ShowMessage(_.GetString("ErrorGenericSearch"), 4);
                }
            }
        }

        /// <summary>
        /// Builds one alarm row from the title's localized text, colour and icon, and appends it to
        /// myAlarms. It must run on the UI thread, since it changes the visual tree. Here it is
        /// called from getAlertsHistory after an await that started on the UI thread.
        /// </summary>
        void stackAlert(AlertsData alertsData)
        {
            string text;
            string color;
            string image;

            // Two title keys, engine temperature and oil low, use "#f44336" with caution.png.
            // Every other case, including default, uses "#FFA500" with the amber warning icon.
            switch (alertsData.Title)
            {
                case "AlarmTitleEngineTemperature":
                    text = _.GetString("AlarmTitleEngineTemperature");
                    color = "#f44336";
                    image = "caution.png";
                    break;
                case "AlarmTitleHydrOilTemp":
                    text = _.GetString("AlarmTitleHydrOilTemp");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleRateHigh":
                    text = _.GetString("AlarmTitleRateHigh");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleRateLow":
                    text = _.GetString("AlarmTitleRateLow");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleFlowLow":
                    text = _.GetString("AlarmTitleFlowLow");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleFlowHigh":
                    text = _.GetString("AlarmTitleFlowHigh");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleOutputZeroFlow":
                    text = _.GetString("AlarmTitleOutputZeroFlow");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleInputZeroFlow":
                    text = _.GetString("AlarmTitleInputZeroFlow");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleOilLow":
                    text = _.GetString("AlarmTitleOilLow");
                    color = "#f44336";
                    image = "caution.png";
                    break;
                case "AlarmTitleWaterLow":
                    text = _.GetString("AlarmTitleWaterLow");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;

                case "AlarmTitleWaterInFuel":
                    text = _.GetString("AlarmTitleWaterInFuel");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;

                case "AlarmTitleEngineOilPressureLow":
                    text = _.GetString("AlarmTitleEngineOilPressureLow");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleOilFilterReturn2":
                    text = _.GetString("AlarmTitleOilFilterReturn2");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleOilFilterPressure2":
                    text = _.GetString("AlarmTitleOilFilterPressure2");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleAirFilterSaturation":
                    text = _.GetString("AlarmTitleAirFilterSaturation");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                case "AlarmTitleSpeed":
                    text = _.GetString("AlarmTitleSpeed");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
                // A title outside the sixteen cases gets the localized "Unknown" text with the
                // amber style.
                default:
                    text = _.GetString("Unknown");
                    color = "#FFA500";
                    image = "baseline_warning_amber_black_24.png";
                    break;
            }

            // The wrapper adds 2 units of padding around the grid, so consecutive rows in myAlarms
            // are visually separated.
            StackLayout stacklayout = new StackLayout
            {
                Padding = 2,
                Spacing = 2,
            };

            // Three auto-height rows (title, duration, start time) in three star columns. The
            // weights total 100, so on a 300-unit-wide row the columns get 6, 240 and 54 units: a
            // colour strip, the text, and the icon.
            Grid theGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                            {
                                new RowDefinition {Height = GridLength.Auto },
                                new RowDefinition {Height = GridLength.Auto },
                                new RowDefinition {Height = GridLength.Auto }
                            },
                ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                                new ColumnDefinition {Width = new GridLength(80, GridUnitType.Star) },
                                new ColumnDefinition {Width = new GridLength(18, GridUnitType.Star) }
                            }
            };

            // The strip shows the colour chosen in the switch above.
            BoxView  myBoxView = new BoxView
            {
                BackgroundColor = Color.FromHex(color),
            };

            theGrid.Children.Add(myBoxView, 0, 0);
            // Spanning all three rows makes the strip run the full height of the row.
            Grid.SetRowSpan(myBoxView, 3);

            ImageButton buttonImgLine1 = new ImageButton
            {
                Source = image,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White,
            };

            // The icon sits in the right column and also spans all rows. No Clicked handler is
            // attached here.
            theGrid.Children.Add(buttonImgLine1, 2, 0);
            Grid.SetRowSpan(buttonImgLine1, 3);

            Label alert = new Label
            {
                Text = text,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(5, 0, 0, 0),
            };

            theGrid.Children.Add(alert, 1, 0);

            // A duration of "-00:00:01" or "-1" is shown as "Ativo". Any other value is shown as
            // it came from the server.
            Label duration = new Label
            {
                Text = alertsData.Duration == "-00:00:01" || alertsData.Duration == "-1" ? ("Ativo") : (alertsData.Duration),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(5, 0, 0, 0),
            };
            theGrid.Children.Add(duration, 1, 1);


            // Uses the default ToString of StartTime, so the displayed format depends on that type
            // and the device culture.
            Label startTime = new Label
            {
                Text = alertsData.StartTime.ToString(),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(5, 0, 0, 0),
            };
            theGrid.Children.Add(startTime, 1, 2);

            stacklayout.Children.Add(theGrid);

            // Rows are appended in the order the alerts appear in the response's data list.
            myAlarms.Children.Add(stacklayout);
        }

        /// <summary>
        /// Only reveals the filter panel. Nothing is reloaded until the search button or the picker
        /// is used.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            filtroPesquisa.IsVisible = true;
        }

        /// <summary>
        /// Switches every later load to the picker date, then reloads with the current alarm
        /// filter.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e)
        {
            datePickerchange = true;
            getAlertsHistory(alarmSelected);
        }

        /// <summary>
        /// Maps the picker index to the filter key, following the order of the list built in the
        /// constructor, then reloads. An index with no branch, such as -1, changes nothing and
        /// starts no load.
        /// </summary>
        private void pckAlarmesPulv_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the "All" entry. It restores the unfiltered view of the sixteen known
            // titles.
            if (pckAlarmesPulv.SelectedIndex == 0)
            {
                alarmSelected = "all";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 1)
            {
                alarmSelected = "AlarmTitleEngineTemperature";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 2)
            {
                alarmSelected = "AlarmTitleHydrOilTemp";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 3)
            {
                alarmSelected = "AlarmTitleRateHigh";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 4)
            {
                alarmSelected = "AlarmTitleRateLow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 5)
            {
                alarmSelected = "AlarmTitleFlowLow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 6)
            {
                alarmSelected = "AlarmTitleFlowHigh";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 7)
            {
                alarmSelected = "AlarmTitleOutputZeroFlow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 8)
            {
                alarmSelected = "AlarmTitleInputZeroFlow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 9)
            {
                alarmSelected = "AlarmTitleOilLow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 10)
            {
                alarmSelected = "AlarmTitleWaterLow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 11)
            {
                alarmSelected = "AlarmTitleWaterInFuel";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 12)
            {
                alarmSelected = "AlarmTitleEngineOilPressureLow";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 13)
            {
                alarmSelected = "AlarmTitleOilFilterReturn2";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 14)
            {
                alarmSelected = "AlarmTitleOilFilterPressure2";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 15)
            {
                alarmSelected = "AlarmTitleAirFilterSaturation";
                getAlertsHistory(alarmSelected);
            }
            if (pckAlarmesPulv.SelectedIndex == 16)
            {
                alarmSelected = "AlarmTitleSpeed";
                getAlertsHistory(alarmSelected);
            }

        }
    }
}
