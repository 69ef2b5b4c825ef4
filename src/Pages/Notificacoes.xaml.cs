/*
 * Shows and edits the push-notification settings of one machine for this phone. The constructor
 * reads the phone's OneSignal user id, starts an asynchronous GET of the saved settings and sets
 * each switch row's visibility from the actuator type and firmware version. Each record the GET
 * returns switches on its matching toggles and fills the min/max entries. The Toggled handlers
 * keep each entry pair's enabled state and default text in step with its switch. Post and Put send
 * a whole DeviceMachineNotification as JSON with the same three token headers the GET uses, to
 * versioned endpoints.
 */
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;
using Plugin.XSnack;
using RestSharp;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App_Telemetria.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Notificacoes : ContentPage
    {

        DeviceMachineNotification notificationMac;

        /// <summary>
        /// Copied once from App.Address when the page is built, so it forms the base of every URL
        /// this page requests.
        /// </summary>
        string address = App.Address;
        string idHardware;
        int idMaquina;
        /// <summary>
        /// Holds the OneSignal user id and is stringified into the GET path; when it is null that
        /// path segment is empty, for example ".../12/HW1//".
        /// </summary>
        object idDispositivo;
        /// <summary>
        /// Set from the last record parsed by GetMachineStatusNotification, so with several records
        /// the final one's id is kept.
        /// </summary>
        int idNotificacaoApp;

        bool firstdata = true; // até ler os parâmetros deste aparelho: o primeiro envio é um POST

        User user;
        string ValorResumo;
        string ValorHoraResumo;
        string ValorUtc;
        string ValorVelocidade;
        string ValorVelMin;
        string ValorVelMax;
        string ValorTemp;
        string ValorTempMin;
        string ValorTempMax;
        string ValorOleoHid;
        string ValorOleoHidMin;
        string ValorOleoHidMax;
        string PressaoPulverizacao;
        string PressaoPulvMin;
        string PressaoPulvMax;
        string ValorTransp;
        string ValorTranspMin;
        string ValorTranspMax;
        string ValorHoraMaquina;
        string ValorConectou;
        /// <summary>
        /// Supplies the three token headers sent with the GET, the POST and the PUT.
        /// </summary>
        APIAccess api_access;

        /// <summary>
        /// Rebuilt for each record in the GET response and then read field by field to set the
        /// switches and entries.
        /// </summary>
        DeviceMachineNotification deviceMachineNot;
        TopperData topper;

        /// <summary>
        /// Becomes true when the topper's owner differs from the logged-in user, right after the
        /// owner alert is shown.
        /// </summary>
        bool isNotOwner = false;

        public Notificacoes(Maquina maquina, TopperData topper, User user, APIAccess api_access)
        {
            InitializeComponent();
            this.user = user;
            this.api_access = api_access;
            this.topper = topper;

            idMaquina = maquina.Id_Maquina;
            idHardware = topper.Id_Hardware;
            // The push token is passed but ignored; only the user id is kept before the GET
            // starts. The GET is async void, so the constructor carries on without waiting for it.
            IdsAvailable(OneSignal.Default.DeviceState.userId, OneSignal.Default.DeviceState.pushToken);

            // The local offset comes from the current time, so a daylight-saving shift is taken
            // into account; a three-hour-behind zone gives ValorUtc "-03:00:00".
            System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
            TimeSpan currentOffset = localZone.GetUtcOffset(DateTime.Now);
            ValorUtc = currentOffset.ToString();

            nomeMaquina.Text = maquina.Apelido;
            // The entries follow the switches' state as the XAML first sets it, because the
            // Toggled handlers are only attached further down.
            if (velocidadeSwitch.IsToggled)
            {
                velMinEntry.IsEnabled = true;
                velMaxEntry.IsEnabled = true;
            }
            if (transpasseSwitch.IsToggled)
            {
                transpMinEntry.IsEnabled = true;
                transpMaxEntry.IsEnabled = true;
            }
            if (resumoSwitch.IsToggled)
            {
                StartTime.IsEnabled = true;
            }
            if (pressaoPulvSwitch.IsToggled) // como ao ligar o interruptor, também quando a resposta chega antes de ele ter o evento
            {
                pressaoPulvMinEntry.IsEnabled = true;
                pressaoPulvMaxEntry.IsEnabled = true;
            }
            // Actuator 3 loses the engine temperature, hydraulic oil and electric-motor rows; the
            // version check below only re-shows rows for actuators 2, 4 and 7.
            if (topper.Atuador == 3)
            {
                stkTempMotor.IsVisible = false;
                gridTempMotor.IsVisible = false;
                stckOleoHid.IsVisible = false;
                gridOleoHid.IsVisible = false;
                textMotorElet.IsVisible = false;

            }
            if (topper.Dono != user.Login)
            {
                // Not awaited, so the alert stays open while the constructor goes on building the
                // page.
                DisplayAlert(_.GetString("Attention"), _.GetString("OwnerAlert") + user.Login + _.GetString("Owner") + topper.Dono, _.GetString("ConfirmWarning"));
                isNotOwner = true;
            }

            // From here on, every change to IsToggled, including the changes the GET makes, runs
            // these handlers.
            resumoSwitch.Toggled += ResumoSwitch_Toggled;
            velocidadeSwitch.Toggled += VelSwitch_Toggled;
            transpasseSwitch.Toggled += TranspasseSwitch_Toggled;
            temperaturaSwitch.Toggled += TemperaturaSwitch_Toggled;
            oleoHidraulicoSwitch.Toggled += OleoHidSwitch_Toggled;
            pressaoPulvSwitch.Toggled += PressaoPulvSwitch_Toggled;

            string VersaoTopper = topper.Versao_5500;

            // Reference version; only its first two numbers are compared with the topper's.
            string VersaocomPesoPulv = "4.7.0.0";

            string[] vercomPesoPulv = VersaocomPesoPulv.Split(new char[] { '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] vertopper = VersaoTopper.Split(new char[] { '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);


            int i = 0;
            int j = 0;

            while (j <= 1)
            {
                int v = int.Parse(vertopper[i]);
                int p = int.Parse(vercomPesoPulv[i]);

                // This return ends the constructor, but only the version check comes after it, so
                // the earlier setup is kept.
                if (v < p)
                {
                    Console.WriteLine("versao anterior " + v + " e " + p);
                    return;
                }
                else if (v > p)
                {

                    Console.WriteLine("versao posterior " + v + " e " + p);
                    // Oil rows appear for actuators 2, 4 and 7; spray-pressure rows appear only
                    // for 4 and 7.
                    if (topper.Atuador == 2 || topper.Atuador == 4 || topper.Atuador == 7)
                    {
                        stckOleoHid.IsVisible = true;
                        gridOleoHid.IsVisible = true;
                        if (topper.Atuador != 2)
                        {
                            stckPressaoPulv.IsVisible = true;
                            gridPressaoPulv.IsVisible = true;
                        }
                    }
                    return;
                }
                else
                {

                    Console.WriteLine("versao igual " + v + " e " + p);

                    // Equal minor numbers at index 1 count as the reference version, so the third
                    // and fourth numbers are never read.
                    if (i == 1 && v == p)
                    {
                        Console.WriteLine("segundo numero da versão igual " + v + " e " + p);
                        if (topper.Atuador == 2 || topper.Atuador == 4 || topper.Atuador == 7)
                        {
                            stckOleoHid.IsVisible = true;
                            gridOleoHid.IsVisible = true;
                            if (topper.Atuador != 2)
                            {
                                stckPressaoPulv.IsVisible = true;
                                gridPressaoPulv.IsVisible = true;
                            }
                        }
                        return;
                    }
                    i++;
                    j++;
                }
            }
        }

        private void IdsAvailable(string userID, string pushToken)
        {
            idDispositivo = userID;

            GetMachineStatusNotification();
        }

        /// <summary>
        /// Enables the summary time picker only while the daily summary switch is on.
        /// </summary>
        void ResumoSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (resumoSwitch.IsToggled)
            {
                StartTime.IsEnabled = true;
            }
            if (!resumoSwitch.IsToggled)
            {
                StartTime.IsEnabled = false;
            }
        }

        /// <summary>
        /// The temperature limits cannot be edited: the entries stay disabled in both states, and
        /// switching on writes fixed values.
        /// </summary>
        void TemperaturaSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (temperaturaSwitch.IsToggled)
            {
                tempMinEntry.IsEnabled = false;
                tempMaxEntry.IsEnabled = false;
                tempMinEntry.Text = "90";
                tempMaxEntry.Text = "106";
            }
            if (!temperaturaSwitch.IsToggled)
            {
                tempMinEntry.Text =  "";
                tempMaxEntry.Text = "";
                tempMinEntry.Placeholder = "°C";
                tempMaxEntry.Placeholder = "°C";
                tempMinEntry.IsEnabled = false;
                tempMaxEntry.IsEnabled = false;
            }
        }
        /// <summary>
        /// Same as the temperature handler, but the fixed hydraulic oil limits are 90 and 100.
        /// </summary>
        void OleoHidSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (oleoHidraulicoSwitch.IsToggled)
            {
                oleoHidMinEntry.IsEnabled = false;
                oleoHidMaxEntry.IsEnabled = false;
                oleoHidMinEntry.Text = "90";
                oleoHidMaxEntry.Text = "100";
            }
            if (!oleoHidraulicoSwitch.IsToggled)
            {
                oleoHidMinEntry.Text = "";
                oleoHidMaxEntry.Text = "";
                oleoHidMinEntry.Placeholder = "°C";
                oleoHidMaxEntry.Placeholder = "°C";
                oleoHidMinEntry.IsEnabled = false;
                oleoHidMaxEntry.IsEnabled = false;
            }
        }
        /// <summary>
        /// Unlike the temperature and oil rows, the pressure entries can be edited and start at "0"
        /// when switched on.
        /// </summary>
        void PressaoPulvSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (pressaoPulvSwitch.IsToggled)
            {
                pressaoPulvMinEntry.IsEnabled = true;
                pressaoPulvMaxEntry.IsEnabled = true;
                pressaoPulvMinEntry.Text = "0";
                pressaoPulvMaxEntry.Text = "0";
            }
            if (!pressaoPulvSwitch.IsToggled)
            {
                pressaoPulvMinEntry.Text = "";
                pressaoPulvMaxEntry.Text = "";
                pressaoPulvMinEntry.Placeholder = "BAR";
                pressaoPulvMaxEntry.Placeholder = "BAR";
                pressaoPulvMinEntry.IsEnabled = false;
                pressaoPulvMaxEntry.IsEnabled = false;
            }
        }
        /// <summary>
        /// Switching on resets both limits to "0"; switching off clears them and shows "%" as the
        /// hint.
        /// </summary>
        void TranspasseSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (transpasseSwitch.IsToggled)
            {
                transpMinEntry.Text = "0";
                transpMaxEntry.Text = "0";
                transpMinEntry.IsEnabled = true;
                transpMaxEntry.IsEnabled = true;
            }
            if (!transpasseSwitch.IsToggled)
            {
                transpMinEntry.Text = "";
                transpMaxEntry.Text = "";
                transpMinEntry.Placeholder = "%";
                transpMaxEntry.Placeholder = "%";
                transpMinEntry.IsEnabled = false;
                transpMaxEntry.IsEnabled = false;
            }
        }
        /// <summary>
        /// The speed placeholder is localized, unlike the fixed unit hints of the other rows.
        /// </summary>
        void VelSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (velocidadeSwitch.IsToggled)
            {
                velMinEntry.Text = "0";
                velMaxEntry.Text = "0";
                velMinEntry.IsEnabled = true;
                velMaxEntry.IsEnabled = true;
            }
            if(!velocidadeSwitch.IsToggled)
            {
                velMinEntry.Text = "";
                velMaxEntry.Text = "";
                velMinEntry.Placeholder = _.GetString("KmpH");
                velMaxEntry.Placeholder = _.GetString("KmpH");
                velMinEntry.IsEnabled = false;
                velMaxEntry.IsEnabled = false;

            }
        }

        /// <summary>
        /// Fills the form from the server's saved settings for this machine, hardware and device.
        /// </summary>
        private async void GetMachineStatusNotification()
        {
            NotificationMachineRequest notificationRequest = new NotificationMachineRequest
            {

                Id_Maquina = idMaquina.ToString(),
                Id_Hardware = idHardware,
                Id_Dispositivo = idDispositivo?.ToString(),

            };
            var client = new RestClient(address + "/v2/getMachineStatusNotifications/" + notificationRequest.Id_Maquina + "/" + notificationRequest.Id_Hardware + "/" + notificationRequest.Id_Dispositivo + "/");
            // Timeout in milliseconds, so the request gives up after 10 seconds.
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);

            request.AddParameter("text/plain", "", ParameterType.RequestBody);
            IRestResponse response = await client.ExecuteAsync(request);

            var statusContent = response.Content;

            // Any body that contains the text "error" counts as a failure, even on a successful
            // HTTP status; firstdata then stays true.
            if (!response.IsSuccessful || statusContent.Contains("error"))
            {

                // The 4 is passed as the snack message's duration argument.
                CrossXSnack.Current.ShowMessage(_.GetString("NotificationMachineAlert"),
                                            4, null,
                                            null);
                firstdata = true;
                return;
            }

            // Expects a JSON array and uses only the data list of its first element.
            var device_params = JsonConvert.DeserializeObject<System.Collections.Generic.List<MachineNotification>>(response.Content);
            foreach (DeviceMachineNotification _deviceMachineNoti in device_params[0].data)
            {

                try
                {
                    deviceMachineNot = new DeviceMachineNotification
                    {
                        Id_Notificacao_App = _deviceMachineNoti.Id_Notificacao_App,

                        Id_Hardware = _deviceMachineNoti.Id_Hardware,
                        Id_Maquina = _deviceMachineNoti.Id_Maquina,
                        Id_Dispositivo = _deviceMachineNoti.Id_Dispositivo,

                        Resumo_Diario = _deviceMachineNoti.Resumo_Diario,
                        Hora_Resumo = _deviceMachineNoti.Hora_Resumo,

                        Utc = _deviceMachineNoti.Utc,

                        SN_Temperatura = _deviceMachineNoti.SN_Temperatura,

                        Temperatura_Min = _deviceMachineNoti.Temperatura_Min,

                        Temperatura_Max = _deviceMachineNoti.Temperatura_Max,

                        SN_Velocidade = _deviceMachineNoti.SN_Velocidade,

                        Velocidade_Min = _deviceMachineNoti.Velocidade_Min,

                        Velocidade_Max = _deviceMachineNoti.Velocidade_Max,

                        SN_Transpasse = _deviceMachineNoti.SN_Transpasse,

                        Transpasse_Min = _deviceMachineNoti.Transpasse_Min,

                        Transpasse_Max = _deviceMachineNoti.Transpasse_Max,

                        SN_OleoHidraulico = _deviceMachineNoti.SN_OleoHidraulico,

                        Oleo_Hid_Min = _deviceMachineNoti.Oleo_Hid_Min,

                        Oleo_Hid_Max = _deviceMachineNoti.Oleo_Hid_Max,
                        SN_Pressao_Pulverizacao = _deviceMachineNoti.SN_Pressao_Pulverizacao,
                        Pressao_Pulv_Min = _deviceMachineNoti.Pressao_Pulv_Min,
                        Pressao_Pulv_Max = _deviceMachineNoti.Pressao_Pulv_Max,


                        Horas_Maquina = _deviceMachineNoti.Horas_Maquina,

                        Conectou_Telemetria = _deviceMachineNoti.Conectou_Telemetria,

                        Motivo_Parada = _deviceMachineNoti.Motivo_Parada,

                        Eficiencia_Maquina = _deviceMachineNoti.Eficiencia_Maquina,

                        Cerca_virtual = _deviceMachineNoti.Cerca_virtual,

                        Variacao_Taxa = _deviceMachineNoti.Variacao_Taxa,
                        Licensa_Telemetria = _deviceMachineNoti.Licensa_Telemetria,
                    };
                    // A flag turns a switch on only when it is "S"; any other value leaves the
                    // switch as it already was, so nothing is turned off here. Setting IsToggled
                    // fires the Toggled handler first, which writes "0" or the fixed values, and
                    // the lines after it then write the server's values over them.
                    if (deviceMachineNot.Resumo_Diario == "S")
                    {
                        resumoSwitch.IsToggled = true;
                        // Hora_Resumo must parse as a TimeSpan such as "08:30:00"; otherwise the
                        // catch below runs.
                        StartTime.Time = TimeSpan.Parse(deviceMachineNot.Hora_Resumo);
                    }
                    if (deviceMachineNot.SN_Velocidade == "S")
                    {
                        velocidadeSwitch.IsToggled = true;
                        // Server values use "." as the decimal sign. With a comma culture, "12.5"
                        // becomes "12,5"; a null limit leaves the entry empty.
                        velMinEntry.Text = deviceMachineNot.Velocidade_Min?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                        velMaxEntry.Text = deviceMachineNot.Velocidade_Max?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }
                    if (deviceMachineNot.SN_Temperatura == "S")
                    {
                        temperaturaSwitch.IsToggled = true;

                        // The server's temperature limits are ignored; the fixed values from the
                        // toggle handler are written again.
                        tempMinEntry.Text = "90";
                        tempMaxEntry.Text = "106";
                    }
                    if (deviceMachineNot.SN_OleoHidraulico == "S")
                    {
                        oleoHidraulicoSwitch.IsToggled = true;

                        oleoHidMinEntry.Text = "90";
                        oleoHidMaxEntry.Text = "100";
                    }
                    if (deviceMachineNot.SN_Pressao_Pulverizacao == "S")
                    {
                        pressaoPulvSwitch.IsToggled = true;

                        pressaoPulvMinEntry.Text = deviceMachineNot.Pressao_Pulv_Min?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                        pressaoPulvMaxEntry.Text = deviceMachineNot.Pressao_Pulv_Max?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }
                    if (deviceMachineNot.SN_Transpasse == "S")
                    {
                        transpasseSwitch.IsToggled = true;
                        transpMinEntry.Text = deviceMachineNot.Transpasse_Min?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                        transpMaxEntry.Text = deviceMachineNot.Transpasse_Max?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }
                    if (deviceMachineNot.Horas_Maquina == "S")
                    {
                        horasmaquinaSwitch.IsToggled = true;
                    }
                    if (deviceMachineNot.Conectou_Telemetria == "S")
                    {
                        conectouSwitch.IsToggled = true;
                    }
                    // Reached only when the whole record has been applied, so the page now holds
                    // saved settings.
                    idNotificacaoApp = deviceMachineNot.Id_Notificacao_App;
                    firstdata = false;
                }
                catch (Exception e)
                {
                    // Stops at the first bad record; switches and entries that earlier records set
                    // stay as they are.
                    await DisplayAlert(_.GetString("Attention"), _.GetString("DataInconsistency"), _.GetString("ConfirmWarning"));
                    break;
                }

            }

        }

        /// <summary>
        /// The JSON string is passed to AddJsonBody, and the response is awaited but not read.
        /// </summary>
        private async void PostMachineNotification(DeviceMachineNotification notificationMachine)
        {

            var json = JsonConvert.SerializeObject(notificationMachine);
            var client = new RestClient(address + "/v3/postMachineNotification/");
            client.Timeout = 10000;
            var request = new RestRequest(Method.POST);
            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);
            request.AddJsonBody(json);

            IRestResponse response = await client.ExecuteAsync(request);


        }
        /// <summary>
        /// Sends the same kind of body as the POST, but as a PUT to the v4 endpoint; the response
        /// is not read.
        /// </summary>
        private async void PutMachineNotification(DeviceMachineNotification notificationMachine)
        {
            var json = JsonConvert.SerializeObject(notificationMachine);
            var client = new RestClient(address + "/v4/putMachineNotification/");
            client.Timeout = 10000;
            var request = new RestRequest(Method.PUT);
            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);
            request.AddJsonBody(json);
            IRestResponse response = await client.ExecuteAsync(request);


        }
    }
}
