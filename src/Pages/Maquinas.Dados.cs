/*
 * Loads one machine's latest telemetry from a REST backend and fills this page's labels, status
 * badge and map pin, then opens the path or notification-history pages for a chosen date range.
 * GetMaquina fetches the machine record and writes shared fields (maquina, valor_taxa_prod1,
 * weather_sensors, isSearchFinished). From the digits of topper.Versao_5500 it then calls either
 * GetJobInfoJson or GetJobInformation to fill the job-rate and availability labels. Those job
 * methods read maquina, and GetJobInformation also reads valor_taxa_prod1, so they depend on
 * GetMaquina having run first. The two button handlers turn a picker choice into a SearchDate and
 * push the next page, and the history handler also waits for isSearchFinished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App_Telemetria.Classes;
using Newtonsoft.Json;
using Plugin.Messaging;
using Plugin.XSnack;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace App_Telemetria.Pages
{
    public partial class Maquinas : ContentPage
    {
        /// <summary>
        /// Handler for the path button: turns the pathPicker choice into a single start date and
        /// opens Caminho for it. Disposing the loading dialog closes it, and that happens when the
        /// using block ends, after navigation has been awaited.
        /// </summary>
        private async void MachinePath(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading(DewCore.Xamarin.Localization._.GetString("LoadingData")))
            {
                // Yields to the UI loop for 100 ms before the button and spinner are changed.
                await Task.Delay(100);
                // The button stays disabled until the end of the block, so repeated taps cannot
                // start a second push while one is in progress.
                btnPath.IsEnabled = false;
                waitActivityIndicator.IsRunning = true;
                waitActivityIndicator.IsVisible = true;

                //Data de hoje
                if (pathPicker.SelectedIndex == 0)
                {
                    // Index 0 is today, 1 is yesterday and 2 is the date from startPathDatePicker.
                    // Any other index, including -1 for no selection, leaves myDate holding its
                    // previous value. The date is kept as a culture-formatted string and parsed
                    // back below.
                    myDate = DateTime.Today.ToString();
                }
                //Data de ontem
                else if (pathPicker.SelectedIndex == 1)
                {
                    myDate = DateTime.Today.AddDays(-1).ToString();
                }
                //Data Personalizada
                else if (pathPicker.SelectedIndex == 2)
                {
                    myDate = startPathDatePicker.Date.ToString();
                }


                // DateTime.Parse reads the string with the current culture, the same one ToString
                // used, so the round trip gives back the chosen day at midnight. Only Dt_inicio is
                // filled here.
                var datePath = DateTime.Parse(myDate);
                dates = new SearchDate { Dt_inicio                   = datePath };

                // maquina is only set once GetMaquina has applied a machine record. Until then the
                // error alert is shown instead of navigating.
                if (maquina != null)
                {
                    await Navigation.PushAsync(new Caminho(maquina, idHardware, dates, user,api_access));
                }
                else
                {
                    await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("MachineViewError"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
                }
                waitActivityIndicator.IsRunning = false;
                waitActivityIndicator.IsVisible = false;
                btnPath.IsEnabled = true;
            }
        }

        private async void histNotificacoesButton_Clicked(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading(DewCore.Xamarin.Localization._.GetString("LoadingData")))
            {
                await Task.Delay(100);
                histNotificacoesButton.IsEnabled = false;

                //Registros de hoje
                if (historyPicker.SelectedIndex == 0)
                {
                    // Every preset range ends at 23:59:59 today, so the whole current day is
                    // covered. The AddHours(0), AddMinutes(0) and AddSeconds(0) calls leave the
                    // midnight start unchanged. Example for index 1 on the 20th: start the 13th
                    // 00:00:00, end the 20th 23:59:59.
                    myDate1   = DateTime.Today.AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                    myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                }
                //Registros dos ultimos 7 dias
                else if (historyPicker.SelectedIndex == 1)
                {
                    myDate1   = DateTime.Today.AddDays(-7).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                    myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                }
                //Registros dos ultimos 15 dias
                else if (historyPicker.SelectedIndex == 2)
                {
                    myDate1   = DateTime.Today.AddDays(-15).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                    myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                }
                //Registros dos ultimos 30 dias
                else if (historyPicker.SelectedIndex == 3)
                {
                    myDate1   = DateTime.Today.AddDays(-30).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                    myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                }
                //Data Personalizada
                else if (historyPicker.SelectedIndex == 4)
                {
                    // Custom range: the start is the start picker's day at midnight, and the end
                    // is pushed to 23:59:59 of the end picker's day. Picking the same day for both
                    // gives one full day.
                    myDate1   = startDatePicker.Date.ToString();
                    myDateend1 = endDatePicker.Date.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                }
                //Histórico total
                else if (historyPicker.SelectedIndex == 5)
                {
                    // Index 5 goes back three years from today, the widest range offered. Any
                    // index above 5, or -1, keeps the previous strings.
                    myDate1   = DateTime.Today.AddYears(-3).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                    myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                }

                // Same string round trip as in MachinePath. The default ToString includes seconds,
                // so 23:59:59 survives parsing.
                DateTime dateHist1 = DateTime.Parse(myDate1);
                DateTime dateHist2 = DateTime.Parse(myDateend1);
                dates = new SearchDate { Dt_inicio = dateHist1, Dt_fim = dateHist2 };

                // Compare returns zero or a negative number when the start is not after the end. A
                // start later than the end, e.g. start the 10th and end the 5th with the custom
                // pickers, reaches the ErrorDates alert.
                int result = DateTime.Compare(dateHist1, dateHist2);

                if (result <= 0)
                {
                    // Busca realizada - regiao do topper
                    if (!isSearchFinished)
                    {
                        await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Attention"), DewCore.Xamarin.Localization._.GetString("QueryWait"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
                    }
                    else
                    {
                        if (maquina != null)
                        {
                            await Navigation.PushAsync(new HistNotificacoes(maquina, idHardware, dates, "Todos", user, api_access, topper));
                        }
                        else
                        {
                            await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("HistNotificationViewError"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
                        }
                    }
                }
                else
                {
                    await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("ErrorDates"), DewCore.Xamarin.Localization._.GetString("TryAgain"));
                }
                // Re-enabled on every path through the block, including after each alert.
                histNotificacoesButton.IsEnabled = true;
            }
        }

        //busca informações sobre a máquina buscada
        private async void GetMaquina()
        {
            // The spinner is turned off once a machine record has been applied, and again by the
            // job-info methods that follow.
            waitActivityIndicator.IsRunning = true;
            waitActivityIndicator.IsVisible = true;
            // longi and lat start at 0 and are overwritten from each record's Localizacao before
            // the map is moved.
            double longi                   = 0;
            double lat                     = 0;

            var maquinaRequest = new MaquinaRequest
            {
                id_hardware = idHardware.ToString(),
                id_maquina  = idMaquina.ToString()
            };

            try
            {
                // address is prefixed to /v4/machineTopper/ and followed by the machine id taken
                // from the request object.
                var client = new RestClient(address + "/v4/machineTopper/" + maquinaRequest.id_maquina);
                // RestSharp's Timeout is in milliseconds, so the call gives up after 10 seconds.
                client.Timeout = 10000;
                var request    = new RestRequest(Method.GET);
                // The access, refresh and client tokens from api_access travel as headers on all
                // three requests in this file.
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = await client.ExecuteAsync(request);

                string statusContent = response.Content;
                // Any response body containing the text "error" anywhere counts as a failure. In
                // that case a snackbar is shown and nothing is parsed.
                if (statusContent.Contains("error"))
                {
                    CrossXSnack.Current.ShowMessage(DewCore.Xamarin.Localization._.GetString("TopperDsend"), 4);
                }
                else
                {
                    // The body is a JSON array, and only its first element's data list is used. An
                    // empty array makes the index throw into the outer catch, which shows the
                    // generic error alert.
                    var _maquina = JsonConvert.DeserializeObject<List<MachineObject>>(response.Content);

                    // Each entry in data overwrites maquina and rewrites the same labels, so the
                    // last entry's values stay on screen. One map pin is added per entry.
                    foreach (var _mac in _maquina[0].data)
                    {
                        // A failure while applying one entry shows the generic alert, and the loop
                        // then moves on to the next entry.
                        try
                        {
                            // Copies the wire record into the shared maquina field. The button
                            // handlers and both job-info methods read this field later.
                            maquina = new Maquina
                            {
                                Id_Maquina          = _mac.Id_Maquina,
                                Apelido             = _mac.Apelido,
                                Localizacao         = _mac.Localizacao,
                                Ultima_Atualizacao  = _mac.Ultima_Atualizacao,
                                Fuso_Horario        = _mac.Fuso_Horario,
                                MachineGeneration   = _mac.MachineGeneration,
                                Status              = _mac.Status,
                                Consumo_Combustivel = _mac.Consumo_Combustivel,
                                Spray_Pressure      = _mac.Spray_Pressure,
                                Temperatura_Motor   = _mac.Temperatura_Motor,
                                Hydr_Oil_Temp       = _mac.Hydr_Oil_Temp,
                                Horas_Maquina       = _mac.Horas_Maquina,
                                Velocidade_Media    = _mac.Velocidade_Media,
                                Rendimento_Trabalho = _mac.Rendimento_Trabalho,
                                Hora_Total          = _mac.Hora_Total,
                                Transpasse          = _mac.Transpasse,
                                Taxa_Prod_tnq1      = _mac.Taxa_Prod_tnq1,
                                Taxa_Prod_tnq2      = _mac.Taxa_Prod_tnq2,
                                Tempo_Parada        = _mac.Tempo_Parada
                            };

                            //Última Atualização
                            int ano         = maquina.Ultima_Atualizacao.Year;
                            // Rebuilding the timestamp from its parts drops the milliseconds and
                            // gives a DateTime of unspecified kind. This value is what the labels
                            // and the pin show.
                            int mes         = maquina.Ultima_Atualizacao.Month;
                            int dia         = maquina.Ultima_Atualizacao.Day;
                            int horas       = maquina.Ultima_Atualizacao.Hour;
                            int minutos     = maquina.Ultima_Atualizacao.Minute;
                            int segundos    = maquina.Ultima_Atualizacao.Second;
                            double valorUTC = Convert.ToDouble(maquina.Fuso_Horario);
                            DateTime novadata = new DateTime(ano, mes, dia, horas, minutos, segundos);

                            //Apelido
                            apelidoLabel.Text = maquina.Apelido;
                            machinegeneration.Text = maquina.MachineGeneration.ToString();

                            // The same rebuilt time goes to two labels and to the pin's address
                            // below.
                            ultimaatualizacaoLabel.Text  = novadata.ToString();
                            ultimaatualizacaoLabel1.Text = novadata.ToString();

                            //velocidade
                            try
                            {
                                // Velocidade_Media is a string, and the dot is replaced by a comma
                                // for display. A null value makes Replace throw, and the catch
                                // turns that into " - ".
                                ultimavelocidadeLabel.Text = maquina.Velocidade_Media.Replace(".", ",") + DewCore.Xamarin.Localization._.GetString("KmpH");
                            }
                            catch
                            {
                                ultimavelocidadeLabel.Text = " - ";
                            }

                            //Horímetro
                            horimetroLabel.Text = maquina.Horas_Maquina + DewCore.Xamarin.Localization._.GetString("Hours");

                            //Temperatura do motor
                            if (maquina.Temperatura_Motor != null)
                            {
                                // Each optional reading gets a unit suffix when present and " - "
                                // when null. An empty string is not null, so it shows just the
                                // unit.
                                tempMotorLabel.Text = maquina.Temperatura_Motor + " °C";
                            }
                            else
                            {
                                tempMotorLabel.Text = " - ";
                            }

                            //Óleo hidráulico Temp
                            if (maquina.Hydr_Oil_Temp != null)
                            {
                                oleoHidLabel.Text = maquina.Hydr_Oil_Temp + " °C";
                            }
                            else
                            {
                                oleoHidLabel.Text = " - ";
                            }

                            //Pressão spray
                            if (maquina.Spray_Pressure != null)
                            {
                                SprayPressureLabel.Text = maquina.Spray_Pressure + DewCore.Xamarin.Localization._.GetString("Bar");
                            }
                            else
                            {
                                SprayPressureLabel.Text = " - ";
                            }

                            //Consumo em litros por hora
                            if (maquina.Consumo_Combustivel != null)
                            {
                                consumoCombstLabel.Text = maquina.Consumo_Combustivel + DewCore.Xamarin.Localization._.GetString("LitersPerHour");
                            }
                            else
                            {
                                consumoCombstLabel.Text = " - ";
                            }

                            //Rendimento de Operação
                            if (maquina.Rendimento_Trabalho != null)
                            {
                                // The working rate goes to two labels with a decimal comma in
                                // place of the dot.
                                rendimentoOpLabel.Text = maquina.Rendimento_Trabalho.Replace(".", ",") + DewCore.Xamarin.Localization._.GetString("HectarePorH");
                                rendimentoOpLabel1.Text = maquina.Rendimento_Trabalho.Replace(".", ",") + DewCore.Xamarin.Localization._.GetString("HectarePorH");
                            }
                            else
                            {
                                rendimentoOpLabel.Text = " - ";
                            }

                            //Transpasse
                            if (maquina.Transpasse != null)
                            {
                                // Overlap is shown with a decimal comma and a percent sign.
                                transpasseLabel.Text = maquina.Transpasse.Replace(".", ",") + " %";
                            }
                            else
                            {
                                transpasseLabel.Text = " - ";
                            }
                            //Taxa alvo
                            if (maquina.Taxa_Prod_tnq1 != "0,00")
                            {
                                // Reached when Taxa_Prod_tnq1 is not exactly the text "0,00",
                                // which includes null. Null and "undefined" both show " - ".
                                if (maquina.Taxa_Prod_tnq1 == "undefined" || maquina.Taxa_Prod_tnq1 == null)
                                {
                                    taxaAlvoLabel.Text = " - ";
                                }
                                else
                                {
                                    // Splits "value unit" on a space. For example "120,00 L/ha"
                                    // gives valor_taxa_prod1 "120,00", which GetJobInformation
                                    // later puts before its unit on the target-rate label.
                                    // taxaAlvoLabel is not written on this branch. A string with
                                    // no space makes index 1 throw, and the per-entry catch
                                    // reports it.
                                    string[] valor_taxa = maquina.Taxa_Prod_tnq1.Split(' ');
                                    valor_taxa_prod1 = valor_taxa[0];
                                    string unidade = valor_taxa[1];                                
                                }                                
                            }
                            else
                            {
                                // When tank 1's rate is "0,00", the tank 2 rate string is shown as
                                // the target rate exactly as received.
                                taxaAlvoLabel.Text = maquina.Taxa_Prod_tnq2;
                            }

                            //Status da máquina
                            TimeSpan diff = dt2 - maquina.Ultima_Atualizacao;
                            // Minutes between dt2 and the last update. More than 15 minutes marks
                            // the machine Offline whatever Status says. For example, an update 20
                            // minutes before dt2 shows Offline, while one 10 minutes before shows
                            // the Status-based text.
                            double minutes = diff.TotalMinutes;

                            if (minutes > 15)
                            {
                                status.Text                  = "Offline";
                                status.TextColor             = Color.FromHex("#808080");
                                imgStatus.Source             = "statusOffline.png";
                            }
                            else
                            {
                                // Status values 0, 1 and 2 each pick a colour, icon and text, and
                                // any other value leaves the previous status display. The text is
                                // chosen by testing cul for language codes. Those tests are
                                // independent, so when none matches only the colour and icon
                                // change.
                                if (maquina.Status == 0)
                                {
                                    status.TextColor             = Color.FromHex("#008000");
                                    if (cul.Contains("pt")) { status.Text           = "Trabalhando"; }
                                    if (cul.Contains("en")) { status.Text           = "Working"; }
                                    if (cul.Contains("es")) { status.Text           = "a trabajar"; }
                                    if (cul.Contains("ru")) { status.Text           = "работа"; }
                                    imgStatus.Source             = "statusOnline.png";
                                }
                                if (maquina.Status == 1)
                                {
                                    status.TextColor             = Color.FromHex("#ff3333");
                                    if (cul.Contains("pt")) { status.Text           = "Parado"; }
                                    if (cul.Contains("en")) { status.Text           = "Stopped"; }
                                    if (cul.Contains("es")) { status.Text           = "Parado"; }
                                    if (cul.Contains("ru")) { status.Text           = "Oстановился"; }
                                    imgStatus.Source             = "statusStopped.png";
                                }
                                if (maquina.Status == 2)
                                {
                                    status.TextColor             = Color.FromHex("#1e90ff");
                                    if (cul.Contains("pt")) { status.Text           = "Em Movimento"; }
                                    if (cul.Contains("en")) { status.Text           = "Moving"; }
                                    if (cul.Contains("es")) { status.Text           = "En movimiento"; }
                                    if (cul.Contains("ru")) { status.Text           = "перемещение"; }
                                    imgStatus.Source             = "statusEmMovimento.png";
                                }
                            }

                            // atuador 3 swaps the spraying/distribution grid for the planting
                            // grid. The tank 2 planting grid is shown only when tank 2 has a rate
                            // other than "0,00", and nothing here hides it again.
                            if (atuador == 3)
                            {
                                plantioGrid.IsVisible = true;
                                plantioGrid.IsEnabled = true;
                                pulvDistGrid.IsVisible = false;
                                pulvDistGrid.IsEnabled = false;

                                if (maquina.Taxa_Prod_tnq2 != "0,00")
                                {
                                    plantioTnk2Grid.IsEnabled = true;
                                    plantioTnk2Grid.IsVisible = true;
                                }
                            }

                            // atuador 2 hides both the spray pressure caption and its value.
                            if (atuador == 2)
                            {
                                SprayPressure.IsVisible = false;
                                SprayPressureLabel.IsVisible = false;
                            }

                            //qualidade da aplicação pela estação meteorológica
                            weather_sensors = _mac.WeatherSensor;
                            // weather_sensors is kept in a field. With atuador 2 it goes to
                            // QualidadeDistribuicao; any other value sends it to
                            // QualidadeAplicacao.
                            if (atuador == 2) { QualidadeDistribuicao(weather_sensors); } else { QualidadeAplicacao(weather_sensors); }

                            //coordenadas
                            var localizacao = maquina.Localizacao;
                            // Localizacao is read as "longitude;latitude", and both parts are
                            // parsed with the invariant culture, so a dot is the decimal
                            // separator. For example "-47.06;-22.90" gives longi -47.06 and lat
                            // -22.90. Position takes latitude first. A missing part or a bad
                            // number throws into the per-entry catch.
                            string[] lat_long = localizacao.Split(';');
                            var longitude = lat_long[0];
                            longi = double.Parse(longitude,
                                 System.Globalization.CultureInfo.InvariantCulture);
                            var latitude = lat_long[1];
                            lat = double.Parse(latitude,
                                 System.Globalization.CultureInfo.InvariantCulture);

                            // Centres the map on the machine with a one-mile radius, animated.
                            MyMap2.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lat, longi),
                            Distance.FromMiles(1)), true);

                            var position = new Position(lat, longi);
                            // The pin is labelled with the nickname and shows the rebuilt update
                            // time. Pins are added rather than replaced, so repeated calls
                            // accumulate them.
                            var pin = new Pin
                            {
                                Type     = PinType.Place,
                                Position = position,
                                Label    = maquina.Apelido,
                                Address  = novadata.ToString()
                            };
                            MyMap2.Pins.Add(pin);

                            // Marks the search as done, which unlocks the history button, and
                            // stops the spinner before the job-info request starts.
                            isSearchFinished                = true;
                            waitActivityIndicator.IsRunning = false;
                            waitActivityIndicator.IsVisible = false;

                            //verificação de versão do topper
                            var v_topper = topper.Versao_5500;
                            var items    = v_topper.Split(new[] { '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            string version = items[0] + items[1] + items[2] + items[3];
                            int number     = int.Parse(version);

                            if (number >= 4900) //no maquinas.db tem apenas o valor 4.7.0.0 no 5000/5500 precisa buscar no getJobInformation porque alguns campo falta (ex. attackRate)
                            {
                                // Both job methods are async void and are not awaited, so this
                                // loop continues while they run. Each of them reads maquina, and
                                // GetJobInformation also reads valor_taxa_prod1, as this entry
                                // left them.
                                GetJobInformation();
                            }
                            else //se a versão for anterior faz a busca do getJobInfos antigo
                            {
                                GetJobInfoJson();
                            }
                        }
                        catch (Exception)
                        {
                            await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("ErrorGenericSearch"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Catches request, deserialization and indexing failures for the whole call with
                // the generic error alert.
                await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("ErrorGenericSearch"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
            }
        }

        //busca informações sobre a máquina buscada versão 4700
        private async void GetJobInfoJson()
        {
            // Used for topper versions below 4900. It fills product, target rate, applied rate and
            // availability from getJobInfos, addressed by hardware id and machine id.
            waitActivityIndicator.IsRunning = true;
            try
            {
                var client = new RestClient(address + "/v1/getJobInfos/" + idHardware + "/" + idMaquina + "/");
                client.Timeout = 10000;
                var request    = new RestRequest(Method.GET);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = await client.ExecuteAsync(request);

                string statusContent = response.Content;
                if (statusContent.Contains("error") || statusContent == null)
                {
                    // On an error body the snackbar is shown and the job-related labels are reset
                    // to " - ".
                    CrossXSnack.Current.ShowMessage(DewCore.Xamarin.Localization._.GetString("DataDsend"), 4);

                    taxaAlvoLabel.Text = " - ";
                    taxaAplicadaLabel.Text = " - ";
                    disponibilidadeLabel.Text = " - ";
                    disponibilidadeLabel1.Text = " - ";
                    culturaLabel.Text = " - ";
                }
                else
                {
                    // Each iteration replaces jobinfos, so the last entry of the first element's
                    // data list wins.
                    var jobInfoData = JsonConvert.DeserializeObject<List<JobInfos>>(response.Content);
                    foreach (var data_job in jobInfoData[0].data)
                        jobinfos = new JobInfosData
                        {
                            versao_json              = data_job.versao_json,
                            tanque1                  = data_job.tanque1,
                            taxa_alvo_tnk1           = data_job.taxa_alvo_tnk1,
                            taxa_aplicada_tnk1       = data_job.taxa_aplicada_tnk1,
                            tanque2                  = data_job.tanque2,
                            taxa_alvo_tnk2           = data_job.taxa_alvo_tnk2,
                            taxa_aplicada_tnk2       = data_job.taxa_aplicada_tnk2,
                            tempo_total_trabalho     = data_job.tempo_total_trabalho,
                            tempo_trabalhando        = data_job.tempo_trabalhando,
                            tipo_aplicacao           = data_job.tipo_aplicacao,
                            produto_tnk1             = data_job.produto_tnk1,
                            produto_tnk2             = data_job.produto_tnk2
                        };

                    // culturaLabel shows the tank 1 product.
                    culturaLabel.Text = jobinfos.produto_tnk1;

                    string[] unidade_tnk;
                    // unidade_tnk is assigned in every branch below, and its index 1 is the unit
                    // text used for the applied rates. Version 14 takes the unit from the job's
                    // taxa_alvo_tnk1 and also shows that string as the target. Other versions take
                    // it from the machine's tank 1 rate, or from tank 2 when tank 1 is "0,00".
                    if (jobinfos.versao_json == 14) //nova versão do json a unidade vem na string da taxa_alvo_tnk1
                    {
                        taxaAlvoLabel.Text = jobinfos.taxa_alvo_tnk1;
                        var unidade       = jobinfos.taxa_alvo_tnk1;

                        // The double space is checked first for a reason. Splitting "100  L/ha" on
                        // one space gives ["100", "", "L/ha"], so index 1 would be empty.
                        // Splitting on two spaces gives ["100", "L/ha"].
                        if (unidade.Contains("  "))
                        { unidade_tnk = unidade.Split("  "); }
                        else
                        { unidade_tnk = unidade.Split(" "); }
                    }
                    else
                    {
                        if (maquina.Taxa_Prod_tnq1 != "0,00")
                        {
                            //separar a unidade da taxa alvo
                            var unidade       = maquina.Taxa_Prod_tnq1;

                            if (unidade.Contains("  "))
                            {
                                unidade_tnk = unidade.Split("  ");
                            }
                            else
                            {
                                unidade_tnk = unidade.Split(" ");
                            }
                        }
                        else
                        {
                            //separar a unidade da taxa alvo tnk2
                            var unidade = maquina.Taxa_Prod_tnq2;

                            if (unidade.Contains("  "))
                            {
                                unidade_tnk = unidade.Split("  ");
                            }
                            else
                            {
                                unidade_tnk = unidade.Split(" ");
                            }
                        }
                    }

                    //taxa aplicada tnk1
                    if(jobinfos.taxa_aplicada_tnk1.ToString() != "")
                    {
                        // Tank 1's applied rate is shown when its text is non-empty, otherwise
                        // tank 2's. Either way the unit comes from unidade_tnk[1].
                        taxaAplicadaLabel.Text = jobinfos.taxa_aplicada_tnk1 + " " + unidade_tnk[1];
                    }
                    else
                    {
                        //taxa aplicada tnk2
                        taxaAplicadaLabel.Text = jobinfos.taxa_aplicada_tnk2 + " " + unidade_tnk[1];
                    }

                    

                    //taxa alvo tnk2
                    if (atuador == 3)
                    {

                        // For planting (atuador 3) with a tank 2 rate, tank 2's target is shown as
                        // received. Its applied rate gets the unit split from that same string,
                        // using the same double-space rule.
                        if (maquina.Taxa_Prod_tnq2 != "0,00")
                        {
                            txAlvotnk2Label.Text = maquina.Taxa_Prod_tnq2;

                            var unidade2 = maquina.Taxa_Prod_tnq2;

                            string[] unidade_tnk2;
                            if (unidade2.Contains("  "))
                            {
                                unidade_tnk2 = unidade2.Split("  ");
                            }
                            else
                            {
                                unidade_tnk2 = unidade2.Split(" ");
                            }                   

                            txAplicTnk2.Text = jobinfos.taxa_aplicada_tnk2 + " " + unidade_tnk2[1];
                        }
                    }

                    //Disponibilidade % (Tempo de trabalho - Tempo parado / tempo de trabalho)*100
                    //converter a string tempo_total_trabalho em timeSpan
                    string temp_ttl = jobinfos.tempo_total_trabalho;
                    // tempo_total_trabalho is read as "hours:minutes", and only those two parts
                    // are used, with seconds set to zero. Hours above 23 are fine because the
                    // TimeSpan constructor carries them into days.
                    TimeSpan time_tt = new TimeSpan(int.Parse(temp_ttl.Split(':')[0]), int.Parse(temp_ttl.Split(':')[1]), 0);

                    //converter a string tempo_total_parado em timeSpan
                    string temp_parado = jobinfos.tempo_trabalhando;                    
                    TimeSpan time_tp = new TimeSpan(int.Parse(temp_parado.Split(':')[0]), int.Parse(temp_parado.Split(':')[1]), 0);
                    
                    double new_tt = time_tt.TotalMilliseconds;
                    double new_tp = time_tp.TotalMilliseconds;

                    // Availability is 100 minus tempo_trabalhando × 100 / tempo_total_trabalho.
                    // Example: "10:00" and "02:30" give 600 and 150 minutes, so the result is 100
                    // − 25 = 75.00 %.
                    double percentual = 100 - ((new_tp * 100) / new_tt);

                    // "F" gives fixed-point text with the current culture's default number of
                    // decimals and its decimal separator.
                    string percent = percentual.ToString("F");

                    // A zero total makes the double division produce a non-finite value instead of
                    // throwing, and the label shows " - " in that case.
                    disponibilidadeLabel.Text = new_tt > 0 ? percent + " %" : " - ";
                    // The second availability label mirrors the first.
                    disponibilidadeLabel1.Text = disponibilidadeLabel.Text;

                    waitActivityIndicator.IsRunning = false;
                    waitActivityIndicator.IsVisible = false;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a malformed time string or a rate without a unit part,
                // stops the spinner and shows the generic error alert.
                waitActivityIndicator.IsRunning = false;
                waitActivityIndicator.IsVisible = false;
                await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("ErrorGenericSearch"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
            }
        }
        
        //busca informações sobre a máquina buscada
        private async void GetJobInformation()
        {
            // Used for topper versions 4900 and above. It reads getJobInformation, whose unit
            // codes arrive separately from the rates.
            waitActivityIndicator.IsRunning = true;
            try
            {
                var client = new RestClient(address + "/v1/getJobInformation/" + idHardware + "/" + idMaquina + "/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = await client.ExecuteAsync(request);

                string statusContent = response.Content;
                // A gateway error page is handled like an error body. All job labels, including
                // the tank 2 ones, are reset to " - ".
                if (statusContent.Contains("error") || statusContent.Contains("502 Bad Gateway"))
                {
                    disponibilidadeLabel.Text = " - ";
                    taxaAplicadaLabel.Text = " - ";

                    disponibilidadeLabel1.Text = " - ";
                    culturaLabel.Text = " - ";
                    txAlvotnk2Label.Text = " - ";
                    txAplicTnk2.Text = " - ";
                    CrossXSnack.Current.ShowMessage(DewCore.Xamarin.Localization._.GetString("CloudFileNotFound"), 4);
                }
                else
                {
                    var jobInfoData = JsonConvert.DeserializeObject<List<JobInformation>>(response.Content);
                    // Each iteration replaces jobInformation, so the last data entry wins, as in
                    // GetJobInfoJson.
                    foreach (var data_job in jobInfoData[0].data)
                    {
                        jobInformation = new JobInformationData
                        {
                            units                  = data_job.units,
                            units_tnk2             = data_job.units_tnk2,
                            produto_tnk1           = data_job.produto_tnk1,
                            produto_tnk2           = data_job.produto_tnk2,
                            taxa_aplicada_tnk1     = data_job.taxa_aplicada_tnk1,
                            taxa_aplicada_tnk2     = data_job.taxa_aplicada_tnk2,
                            tempo_total_trabalho   = data_job.tempo_total_trabalho,
                            tempo_trabalhando      = data_job.tempo_trabalhando,
                            tipo_aplicacao         = data_job.tipo_aplicacao,
                        };                       
                    }

                    var temp_ttl      = jobInformation.tempo_total_trabalho;
                    // Same hours:minutes parsing and availability formula as in GetJobInfoJson,
                    // with " - " when the total is zero.
                    TimeSpan time_tt  = new TimeSpan(int.Parse(temp_ttl.Split(':')[0]), int.Parse(temp_ttl.Split(':')[1]), 0);

                    var temp_parado      = jobInformation.tempo_trabalhando;
                    TimeSpan time_tp  = new TimeSpan(int.Parse(temp_parado.Split(':')[0]), int.Parse(temp_parado.Split(':')[1]), 0);

                    double new_tt = time_tt.TotalMilliseconds;
                    double new_tp = time_tp.TotalMilliseconds;

                    double percentual = 100 - ((new_tp * 100) / new_tt);
                    string percent    = percentual.ToString("F");
                    disponibilidadeLabel.Text  = new_tt > 0 ? percent + " %" : " - ";
                    disponibilidadeLabel1.Text = disponibilidadeLabel.Text;

                    var unidade = jobInformation.units;
                    // Known unit codes are replaced by localized text. Any other code, including
                    // null, is shown as received.
                    if (jobInformation.units == "LPerHa")
                    {
                        unidade = DewCore.Xamarin.Localization._.GetString("LiterPerHa");
                    }
                    else if (jobInformation.units == "KgPerHa")
                    {
                        unidade = DewCore.Xamarin.Localization._.GetString("KiloPha");
                    }
                    else if (jobInformation.units == "SeedsPMeter")
                    {
                        unidade = DewCore.Xamarin.Localization._.GetString("SeedsPerMeter");
                    }

                    // The target rate combines the number GetMaquina split from Taxa_Prod_tnq1
                    // with this unit. When that split did not run, valor_taxa_prod1 keeps its
                    // earlier value.
                    taxaAlvoLabel.Text      = valor_taxa_prod1 + " " + unidade;

                    var unidade_tnk2 = jobInformation.units_tnk2;
                    if (jobInformation.units_tnk2 == "LPerHa")
                    {
                        unidade_tnk2 = DewCore.Xamarin.Localization._.GetString("LiterPerHa");
                    }
                    else if (jobInformation.units_tnk2 == "KgPerHa")
                    {
                        unidade_tnk2 = DewCore.Xamarin.Localization._.GetString("KiloPha");
                    }
                    else if (jobInformation.units_tnk2 == "SeedsPMeter")
                    {
                        unidade_tnk2 = DewCore.Xamarin.Localization._.GetString("SeedsPerMeter");
                    }

                    //Taxa aplicada nos tanques
                    if(jobInformation.taxa_aplicada_tnk1.ToString() != "")
                    {
                        // Applied rates are shown with a decimal comma, and tank 1 also sets the
                        // product label. When tank 1's text is empty, these labels keep whatever
                        // they had.
                        taxaAplicadaLabel.Text = jobInformation.taxa_aplicada_tnk1.Replace(".", ",") + " " + unidade;
                        culturaLabel.Text      = jobInformation.produto_tnk1;
                    }
                    
                    if (jobInformation.taxa_aplicada_tnk2.ToString() != "")
                    {
                        // Tank 2's target comes straight from the machine record.
                        txAlvotnk2Label.Text = maquina.Taxa_Prod_tnq2;

                        // For the spraying types "PV" and "Pulverização", tank 2's rate overwrites
                        // the main applied label using tank 1's unit. For any other type it goes
                        // to the tank 2 label with tank 2's unit.
                        if(jobInformation.tipo_aplicacao == "PV" || jobInformation.tipo_aplicacao == "Pulverização")
                        {
                            taxaAplicadaLabel.Text = jobInformation.taxa_aplicada_tnk2.Replace(".", ",") + " " + unidade;
                        }
                        else
                        {
                            txAplicTnk2.Text = jobInformation.taxa_aplicada_tnk2.Replace(".", ",") + " " + unidade_tnk2;
                        }

                    }
                    
                    // Stops the spinner once all job labels are written.
                    waitActivityIndicator.IsRunning = false;
                    waitActivityIndicator.IsVisible = false;

                }
            }
            catch (Exception)
            {
                // Any failure in the request or in parsing stops the spinner and shows the generic
                // error alert.
                waitActivityIndicator.IsRunning = false;
                waitActivityIndicator.IsVisible = false;
                await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), DewCore.Xamarin.Localization._.GetString("ErrorGenericSearch"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
            }
        }

        //Botão Voltar para tela principal
        async void Toolbar_Home(System.Object sender, System.EventArgs e)
        {
            // Pushes a new main tabbed page for user onto the navigation stack, without animation,
            // instead of popping back to an existing one.
            await Navigation.PushAsync(new TabbedPageBottom.TabbedPageMain(user), false);
        }
    }
}
