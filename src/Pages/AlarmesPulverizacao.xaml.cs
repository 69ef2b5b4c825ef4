/*
 * Loads and saves one device's alarm subscription settings for a machine. On construction the page
 * takes the device id from OneSignal's device state and fetches the stored settings with a GET,
 * ticking the page's switches and checkboxes for every flag stored as "S". When the page
 * disappears it reads the controls back into "S"/"N" strings. If no stored record was loaded it
 * POSTs a new one; otherwise it PUTs the loaded one, but only when some value differs from the
 * snapshot taken at load time. The firstdata flag, the snapshot list and idAlertaApp carry state
 * from the load to the save, and all three requests send the same three token headers with a
 * 10-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using App_Telemetria.Classes;

using DewCore.Xamarin.Localization;
using Plugin.XSnack;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using OneSignalSDK.Xamarin;
using Newtonsoft.Json;
using RestSharp;

namespace App_Telemetria.Pages
{
    public partial class AlarmesPulverizacao : ContentPage
    {
        /// <summary>
        /// Supplies the three token headers attached to the GET, the POST and the PUT issued by
        /// this page.
        /// </summary>
        APIAccess api_access;

        TopperData topper;

        /// <summary>
        /// Base server URL, read once from App.Address when the page is created; each endpoint path
        /// is appended to it.
        /// </summary>
        String address = App.Address;
        /// <summary>
        /// Hardware id as passed by the caller; it goes into the GET path and, through ToString,
        /// into every saved record, so it must be non-null by the time the page disappears.
        /// </summary>
        object idHardware;
        int idMaquina;
        /// <summary>
        /// OneSignal user id of this device, kept as object; when it is null the GET path gets an
        /// empty segment and saved records carry null through the ?. guard.
        /// </summary>
        object idDispositivo;

        /// <summary>
        /// Record last built: filled from the server by getAlertsParams, then replaced with the
        /// control values in OnDisappearing before it is sent.
        /// </summary>
        ParamsAlarms paramsAlarms;

        /// <summary>
        /// Deserialized GET response; only the data list of its first element is read.
        /// </summary>
        List<AlertsParams> params_notifications;

        /// <summary>
        /// Cleared by getAlertsParams once a record is handled, and set back to true when the GET
        /// fails.
        /// </summary>
        Boolean firstdata = true; // até ler os parâmetros deste aparelho: o primeiro envio é um POST

        /// <summary>
        /// Set when any current value differs from the loaded snapshot; gates the PUT.
        /// </summary>
        Boolean Flag_Post_Update = false;

        /// <summary>
        /// This flag and checkboxes_updated become true when at least one switch or checkbox is on
        /// at disappear time; on the first-save path they decide whether a POST happens at all, so
        /// a page left with everything off posts nothing.
        /// </summary>
        Boolean toggles_updated;
        Boolean checkboxes_updated;

        /// <summary>
        /// Per-flag "S"/"N" strings computed from the controls in OnDisappearing and copied into
        /// the record that is sent.
        /// </summary>
        string ValorAlarmesCriticos;
        string ValorAlarmesAdvGraves;

        string ValorTempMotor;
        string ValorTempOleoHid;
        string ValorNivelOleo;
        string ValorNivelAgMotor;
        string ValorPresencaAguaDiesel;
        string ValorPressaoOleoMotor;
        string ValorFiltroRetornoBomba;
        string ValorFiltroPressaoBomba;
        string ValorFiltroArSaturado;
        string ValorTaxaAlta;
        string ValorTaxaBaixa;
        string ValorFluxoBaixo;
        string ValorFluxoAlto;
        string ValorFluxo2SemLeitura;
        string ValorFluxometroEntrada;
        string ValorFiltroVelAlta;
        /// <summary>
        /// Server id of the loaded record, sent back in the PUT so the update targets that record;
        /// the POST leaves Id_Alerta_App unset.
        /// </summary>
        int idAlertaApp;

        /// <summary>
        /// Snapshot of the 17 loaded flag values in a fixed order; OnDisappearing builds a list in
        /// the same order and compares by index, so both lists must be edited together.
        /// </summary>
        List<string> Compare_Flag_Post_Update;

        /// <summary>
        /// Stores the ids, then starts loading right away; InitializeComponent runs first because
        /// the load writes to the named controls. The load is not awaited, so the page can appear,
        /// and even disappear, before the settings arrive.
        /// </summary>
        public AlarmesPulverizacao(Maquina maquina, object idHardware, APIAccess api_access, TopperData topper)
        {
            InitializeComponent();

            this.idHardware = idHardware;
            idMaquina = maquina.Id_Maquina;
            this.api_access = api_access;
            this.topper = topper;

            // Reads the OneSignal user id and push token for this device and hands them on.
            IdsAvailable(OneSignal.Default.DeviceState.userId, OneSignal.Default.DeviceState.pushToken);
        }

        /// <summary>
        /// Records the device id before triggering the fetch, because getAlertsParams builds its
        /// URL from it.
        /// </summary>
        void IdsAvailable(string userID, string pushToken)
        {
            idDispositivo = userID;

            getAlertsParams();
        }

        /// <summary>
        /// Fetches this device's stored alarm settings and mirrors them into the controls. Each
        /// record in the first element's data list overwrites paramsAlarms and the snapshot, so
        /// with several records the last one wins, while controls are only ever switched on, never
        /// off, so a tick from any record stays.
        /// </summary>
        async void getAlertsParams()
        {
            try
            {
                // Path is machine/hardware/device; for example machine 12, hardware "A7" and
                // device "u1" give address + "/v1/getAlertsParams/12/A7/u1/".
                var client = new RestClient(address + "/v1/getAlertsParams/" + idMaquina + "/" + idHardware + "/" + idDispositivo + "/");
                // RestSharp timeout in milliseconds, so 10 seconds.
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                IRestResponse response = await client.ExecuteAsync(request);

                string statusContent = response.Content;

                // A body containing the text "error" anywhere counts as a failure even when the
                // status is successful; keeping firstdata true makes the next save take the POST
                // path.
                if (!response.IsSuccessful || statusContent.Contains("error"))
                {
                    CrossXSnack.Current.ShowMessage(_.GetString("NotificationMachineAlert"), 4, null, null);
                    firstdata = true;
                    return;
                }
                
                // An empty list makes params_notifications[0] throw and a null data list makes the
                // foreach throw; both land in the outer catch with firstdata still true.
                params_notifications = JsonConvert.DeserializeObject<List<AlertsParams>>(response.Content);
                foreach (ParamsAlarms _params in params_notifications[0].data)
                {
                    // A failure on one record is logged and the loop moves on to the next record.
                    try
                    {
                        // Copies the server record field by field into the page's own instance.
                        paramsAlarms = new ParamsAlarms
                        {
                            Id_Alerta_App = _params.Id_Alerta_App,
                            Id_Hardware = _params.Id_Hardware,
                            Id_Maquina = _params.Id_Maquina,
                            Id_Dispositivo = _params.Id_Dispositivo,
                            Temp_motor = _params.Temp_motor,
                            Oleo_hidraulico = _params.Oleo_hidraulico,
                            Taxa_alta = _params.Taxa_alta,
                            Taxa_baixa = _params.Taxa_baixa,
                            Fluxo_baixo = _params.Fluxo_baixo,
                            Fluxo_alto = _params.Fluxo_alto,
                            Fluxometro_2_sem_leitura = _params.Fluxometro_2_sem_leitura,
                            Fluxometro_entrada = _params.Fluxometro_entrada,
                            Nivel_oleo = _params.Nivel_oleo,
                            Nivel_agua_motor = _params.Nivel_agua_motor,
                            Presenca_agua_diesel = _params.Presenca_agua_diesel,
                            Pressao_oleo_motor = _params.Pressao_oleo_motor,
                            Filtro_retorno_bomba = _params.Filtro_retorno_bomba,
                            Filtro_pressao_bomba = _params.Filtro_pressao_bomba,
                            Filtro_ar_saturado = _params.Filtro_ar_saturado,
                            Filtro_velocidade_alta = _params.Filtro_velocidade_alta,
                            Alarmes_criticos = _params.Alarmes_criticos,
                            Alarmes_adv_graves = _params.Alarmes_adv_graves
                        };

                        // Order here must match compare_flag_put in OnDisappearing, which compares
                        // index by index; Fluxometro_entrada is not part of the comparison.
                        // Because this is assigned before firstdata is cleared, firstdata false
                        // implies the snapshot exists.
                        Compare_Flag_Post_Update = new List<string>{
                            paramsAlarms.Temp_motor,
                            paramsAlarms.Oleo_hidraulico,
                            paramsAlarms.Taxa_alta,
                            paramsAlarms.Taxa_baixa,
                            paramsAlarms.Fluxo_baixo,
                            paramsAlarms.Fluxo_alto,
                            paramsAlarms.Fluxometro_2_sem_leitura,
                            paramsAlarms.Nivel_oleo,
                            paramsAlarms.Nivel_agua_motor,
                            paramsAlarms.Presenca_agua_diesel,
                            paramsAlarms.Pressao_oleo_motor,
                            paramsAlarms.Filtro_retorno_bomba,
                            paramsAlarms.Filtro_pressao_bomba,
                            paramsAlarms.Filtro_ar_saturado,
                            paramsAlarms.Filtro_velocidade_alta,
                            paramsAlarms.Alarmes_criticos,
                            paramsAlarms.Alarmes_adv_graves
                        };

                        // Only "S" switches a control on; "N" or any other value leaves it
                        // unchanged.
                        if(paramsAlarms.Alarmes_criticos == "S")
                        {
                            alarmesCriticos.IsToggled = true;
                        }

                        if(paramsAlarms.Alarmes_adv_graves == "S")
                        {
                            alarmesAdvGraves.IsToggled = true;
                        }

                        if(paramsAlarms.Temp_motor == "S")
                        {
                            AlarmTitleEngineTemperature.IsChecked = true;
                        }

                        if(paramsAlarms.Oleo_hidraulico == "S")
                        {
                            AlarmTitleHydrOilTemp.IsChecked = true;
                        }

                        if(paramsAlarms.Nivel_oleo == "S")
                        {
                            AlarmTitleOilLow.IsChecked = true;
                        }

                        if(paramsAlarms.Nivel_agua_motor == "S")
                        {
                            AlarmTitleWaterLow.IsChecked = true;
                        }

                        if(paramsAlarms.Presenca_agua_diesel == "S")
                        {
                            AlarmTitleWaterInFuel.IsChecked = true;
                        }

                        if(paramsAlarms.Pressao_oleo_motor == "S")
                        {
                            AlarmTitleEngineOilPressureLow.IsChecked = true;
                        }

                        if(paramsAlarms.Filtro_retorno_bomba == "S")
                        {
                            AlarmTitleOilFilterReturn2.IsChecked = true;
                        }

                        if(paramsAlarms.Filtro_pressao_bomba == "S")
                        {
                            AlarmTitleOilFilterPressure2.IsChecked = true;
                        }

                        if(paramsAlarms.Filtro_ar_saturado == "S")
                        {
                            AlarmTitleAirFilterSaturation.IsChecked = true;
                        }

                        if(paramsAlarms.Taxa_alta == "S")
                        {
                            AlarmTitleRateHigh.IsChecked = true;
                        }

                        if(paramsAlarms.Taxa_baixa == "S")
                        {
                            AlarmTitleRateLow.IsChecked = true;
                        }

                        if(paramsAlarms.Fluxo_baixo == "S")
                        {
                            AlarmTitleFlowLow.IsChecked = true;
                        }

                        if(paramsAlarms.Fluxo_alto == "S")
                        {
                            AlarmTitleFlowHigh.IsChecked = true;
                        }

                        if(paramsAlarms.Fluxometro_2_sem_leitura == "S")
                        {
                            AlarmTitleOutputZeroFlow.IsChecked = true;
                        }

                        if(paramsAlarms.Filtro_velocidade_alta == "S")
                        {
                            AlarmTitleSpeed.IsChecked = true;
                        }

                        // These two assignments come last, so if anything above throws for this
                        // record, idAlertaApp and firstdata keep their values from the previous
                        // record.
                        idAlertaApp = _params.Id_Alerta_App;
                        firstdata = false;

                    }
                    catch (Exception err)
                    {
                        // Logged to the console only; the user sees nothing for a bad record.
                        Console.WriteLine ("error: {0}", err);
                    }

                }
            }
            catch (Exception err)
            {
                // Catches the indexing and deserialization failures as well as request failures;
                // only the console log records them.
                Console.WriteLine ("err: {0}", err);
            }
        }

        /// <summary>
        /// Saves the settings as the user leaves the page. Without internet it warns and sends
        /// nothing. Otherwise firstdata picks between creating a record (POST) and updating the
        /// loaded one (PUT).
        /// </summary>
        protected override void OnDisappearing()
        {
            // Compares the enum's name, so only NetworkAccess.Internet passes;
            // ConstrainedInternet, Local, None and Unknown all count as offline.
            if(Connectivity.NetworkAccess.ToString() != "Internet")
            {
                // No internet access
                DisplayAlert(_.GetString("Attention"), _.GetString("NoConnection"), _.GetString("ConfirmWarning"));                
                return;
            }

            // These update flags are only ever set to true in this page, never cleared.
            if(alarmesCriticos.IsToggled== true || alarmesAdvGraves.IsToggled== true){
                toggles_updated = true;
            }

            if(AlarmTitleEngineTemperature.IsChecked == true || 
            AlarmTitleHydrOilTemp.IsChecked == true || 
            AlarmTitleOilLow.IsChecked == true || 
            AlarmTitleWaterLow.IsChecked == true || 
            AlarmTitleWaterInFuel.IsChecked == true || 
            AlarmTitleEngineOilPressureLow.IsChecked == true || 
            AlarmTitleOilFilterReturn2.IsChecked == true || 
            AlarmTitleOilFilterPressure2.IsChecked == true || 
            AlarmTitleAirFilterSaturation.IsChecked == true || 
            AlarmTitleRateHigh.IsChecked == true || 
            AlarmTitleRateLow.IsChecked == true || 
            AlarmTitleFlowLow.IsChecked == true || 
            AlarmTitleFlowHigh.IsChecked == true || 
            AlarmTitleOutputZeroFlow.IsChecked == true || 
            AlarmTitleSpeed.IsChecked == true){
                checkboxes_updated = true;
            }

            // First-save path: no record was loaded, or the page is leaving before the GET
            // finished, and at least one control is on. Example: nothing loaded and only the speed
            // checkbox ticked gives ValorFiltroVelAlta "S", every other checkbox flag "N", and one
            // POST.
            if((firstdata == true && toggles_updated == true) || (firstdata == true && checkboxes_updated == true)){
                // Each control maps to "S" when on and "N" when off, so every flag tied to a
                // control is explicit in the record.
                if(alarmesCriticos.IsToggled == true){
                    ValorAlarmesCriticos = "S";
                }
                else{
                    ValorAlarmesCriticos = "N";
                }

                if(alarmesAdvGraves.IsToggled== true){
                    ValorAlarmesAdvGraves = "S";
                }
                else{
                    ValorAlarmesAdvGraves = "N";
                }

                if(AlarmTitleEngineTemperature.IsChecked == true){
                    ValorTempMotor = "S";
                }
                else{
                    ValorTempMotor = "N";
                }

                if(AlarmTitleHydrOilTemp.IsChecked == true){
                    ValorTempOleoHid = "S";
                }
                else{
                    ValorTempOleoHid = "N";
                }

                if(AlarmTitleOilLow.IsChecked == true){
                    ValorNivelOleo = "S";
                }
                else{
                    ValorNivelOleo = "N";
                }

                if(AlarmTitleWaterLow.IsChecked == true){
                    ValorNivelAgMotor = "S";
                }
                else{
                    ValorNivelAgMotor = "N";
                }

                if(AlarmTitleWaterInFuel.IsChecked == true){
                    ValorPresencaAguaDiesel = "S";
                }
                else{
                    ValorPresencaAguaDiesel = "N";
                }

                if(AlarmTitleEngineOilPressureLow.IsChecked == true){
                    ValorPressaoOleoMotor = "S";
                }
                else{
                    ValorPressaoOleoMotor = "N";
                }

                if(AlarmTitleOilFilterReturn2.IsChecked == true){
                    ValorFiltroRetornoBomba = "S";
                }
                else{
                    ValorFiltroRetornoBomba = "N";
                }

                if(AlarmTitleOilFilterPressure2.IsChecked == true){
                    ValorFiltroPressaoBomba = "S";
                }
                else{
                    ValorFiltroPressaoBomba = "N";
                }

                if(AlarmTitleAirFilterSaturation.IsChecked == true){
                    ValorFiltroArSaturado = "S";
                }
                else{
                    ValorFiltroArSaturado = "N";
                }

                if(AlarmTitleRateHigh.IsChecked == true){
                    ValorTaxaAlta = "S";
                }
                else{
                    ValorTaxaAlta = "N";
                }

                if(AlarmTitleRateLow.IsChecked == true){
                    ValorTaxaBaixa = "S";
                }
                else{
                    ValorTaxaBaixa = "N";
                }

                if(AlarmTitleFlowLow.IsChecked == true){
                    ValorFluxoBaixo = "S";
                }
                else{
                    ValorFluxoBaixo = "N";
                }

                if(AlarmTitleFlowHigh.IsChecked == true){
                    ValorFluxoAlto = "S";
                }
                else{
                    ValorFluxoAlto = "N";
                }

                if(AlarmTitleOutputZeroFlow.IsChecked == true){
                    ValorFluxo2SemLeitura = "S";
                }
                else{
                    ValorFluxo2SemLeitura = "N";
                }

                if(AlarmTitleSpeed.IsChecked == true){
                    ValorFiltroVelAlta = "S";
                }
                else{
                    ValorFiltroVelAlta = "N";
                }

                // QUANDO É A PRIMEIRA VEZ QUE O POST É FEITO
                paramsAlarms = new ParamsAlarms
                {
                    Id_Hardware = idHardware.ToString(),
                    Id_Maquina = idMaquina,
                    Id_Dispositivo = idDispositivo?.ToString(),
                    Temp_motor = ValorTempMotor,
                    Oleo_hidraulico = ValorTempOleoHid,
                    Taxa_alta = ValorTaxaAlta,
                    Taxa_baixa = ValorTaxaBaixa,
                    Fluxo_baixo = ValorFluxoBaixo,
                    Fluxo_alto = ValorFluxoAlto,
                    Fluxometro_2_sem_leitura = ValorFluxo2SemLeitura,
                    Fluxometro_entrada = ValorFluxometroEntrada,
                    Nivel_oleo = ValorNivelOleo,
                    Nivel_agua_motor = ValorNivelAgMotor,
                    Presenca_agua_diesel = ValorPresencaAguaDiesel,
                    Pressao_oleo_motor = ValorPressaoOleoMotor,
                    Filtro_retorno_bomba = ValorFiltroRetornoBomba,
                    Filtro_pressao_bomba = ValorFiltroPressaoBomba,
                    Filtro_ar_saturado = ValorFiltroArSaturado,
                    Filtro_velocidade_alta = ValorFiltroVelAlta,
                    Alarmes_criticos = ValorAlarmesCriticos,
                    Alarmes_adv_graves = ValorAlarmesAdvGraves
                };

                // Not awaited: the page finishes disappearing while the POST is in flight, and the
                // result appears only as a snackbar. firstdata stays true, so leaving this same
                // page again posts again.
                PostAlertsSprayerParams(paramsAlarms);
            }
            else if(firstdata == false){

                // Update path: a record was loaded, so the same S/N mapping runs whether or not
                // any control is on, letting a user clear every alarm.
                if(alarmesCriticos.IsToggled == true){
                    ValorAlarmesCriticos = "S";
                }
                else{
                    ValorAlarmesCriticos = "N";
                }

                if(alarmesAdvGraves.IsToggled== true){
                    ValorAlarmesAdvGraves = "S";
                }
                else{
                    ValorAlarmesAdvGraves = "N";
                }

                if(AlarmTitleEngineTemperature.IsChecked == true){
                    ValorTempMotor = "S";
                }
                else{
                    ValorTempMotor = "N";
                }

                if(AlarmTitleHydrOilTemp.IsChecked == true){
                    ValorTempOleoHid = "S";
                }
                else{
                    ValorTempOleoHid = "N";
                }

                if(AlarmTitleOilLow.IsChecked == true){
                    ValorNivelOleo = "S";
                }
                else{
                    ValorNivelOleo = "N";
                }

                if(AlarmTitleWaterLow.IsChecked == true){
                    ValorNivelAgMotor = "S";
                }
                else{
                    ValorNivelAgMotor = "N";
                }

                if(AlarmTitleWaterInFuel.IsChecked == true){
                    ValorPresencaAguaDiesel = "S";
                }
                else{
                    ValorPresencaAguaDiesel = "N";
                }

                if(AlarmTitleEngineOilPressureLow.IsChecked == true){
                    ValorPressaoOleoMotor = "S";
                }
                else{
                    ValorPressaoOleoMotor = "N";
                }

                if(AlarmTitleOilFilterReturn2.IsChecked == true){
                    ValorFiltroRetornoBomba = "S";
                }
                else{
                    ValorFiltroRetornoBomba = "N";
                }

                if(AlarmTitleOilFilterPressure2.IsChecked == true){
                    ValorFiltroPressaoBomba = "S";
                }
                else{
                    ValorFiltroPressaoBomba = "N";
                }

                if(AlarmTitleAirFilterSaturation.IsChecked == true){
                    ValorFiltroArSaturado = "S";
                }
                else{
                    ValorFiltroArSaturado = "N";
                }

                if(AlarmTitleRateHigh.IsChecked == true){
                    ValorTaxaAlta = "S";
                }
                else{
                    ValorTaxaAlta = "N";
                }

                if(AlarmTitleRateLow.IsChecked == true){
                    ValorTaxaBaixa = "S";
                }
                else{
                    ValorTaxaBaixa = "N";
                }

                if(AlarmTitleFlowLow.IsChecked == true){
                    ValorFluxoBaixo = "S";
                }
                else{
                    ValorFluxoBaixo = "N";
                }

                if(AlarmTitleFlowHigh.IsChecked == true){
                    ValorFluxoAlto = "S";
                }
                else{
                    ValorFluxoAlto = "N";
                }

                if(AlarmTitleOutputZeroFlow.IsChecked == true){
                    ValorFluxo2SemLeitura = "S";
                }
                else{
                    ValorFluxo2SemLeitura = "N";
                }

                if(AlarmTitleSpeed.IsChecked == true){
                    ValorFiltroVelAlta = "S";
                }
                else{
                    ValorFiltroVelAlta = "N";
                }

                // Carries idAlertaApp so the PUT targets the loaded record.
                paramsAlarms = new ParamsAlarms
                {
                    Id_Alerta_App = idAlertaApp,
                    Id_Hardware = idHardware.ToString(),
                    Id_Maquina = idMaquina,
                    Id_Dispositivo = idDispositivo?.ToString(),
                    Temp_motor = ValorTempMotor,
                    Oleo_hidraulico = ValorTempOleoHid,
                    Taxa_alta = ValorTaxaAlta,
                    Taxa_baixa = ValorTaxaBaixa,
                    Fluxo_baixo = ValorFluxoBaixo,
                    Fluxo_alto = ValorFluxoAlto,
                    Fluxometro_2_sem_leitura = ValorFluxo2SemLeitura,
                    Fluxometro_entrada = ValorFluxometroEntrada,
                    Nivel_oleo = ValorNivelOleo,
                    Nivel_agua_motor = ValorNivelAgMotor,
                    Presenca_agua_diesel = ValorPresencaAguaDiesel,
                    Pressao_oleo_motor = ValorPressaoOleoMotor,
                    Filtro_retorno_bomba = ValorFiltroRetornoBomba,
                    Filtro_pressao_bomba = ValorFiltroPressaoBomba,
                    Filtro_ar_saturado = ValorFiltroArSaturado,
                    Filtro_velocidade_alta = ValorFiltroVelAlta,
                    Alarmes_criticos = ValorAlarmesCriticos,
                    Alarmes_adv_graves = ValorAlarmesAdvGraves
                };

                // Same 17 values in the same order as the snapshot built in getAlertsParams.
                List<string> compare_flag_put =  new List<string>{
                    ValorTempMotor,
                    ValorTempOleoHid,
                    ValorTaxaAlta,
                    ValorTaxaBaixa,
                    ValorFluxoBaixo,
                    ValorFluxoAlto,
                    ValorFluxo2SemLeitura,
                    ValorNivelOleo,
                    ValorNivelAgMotor,
                    ValorPresencaAguaDiesel,
                    ValorPressaoOleoMotor,
                    ValorFiltroRetornoBomba,
                    ValorFiltroPressaoBomba,
                    ValorFiltroArSaturado,
                    ValorFiltroVelAlta,
                    ValorAlarmesCriticos,
                    ValorAlarmesAdvGraves};

                // Index-by-index comparison; for example a loaded Temp_motor "S" with the
                // engine-temperature box now unticked gives "S" against "N" at index 0, so a PUT
                // is sent. If no index differs and the flag was not already set, nothing is sent.
                for(int i = 0; i < Compare_Flag_Post_Update.Count; i++){
                    if(Compare_Flag_Post_Update[i] != compare_flag_put[i]){
                            Flag_Post_Update = true;
                    }                   
                }

                if(Flag_Post_Update == true){
                    // Not awaited, like the POST.
                    UpdateAlertsSprayerParams(paramsAlarms);
                }
            }
        }

        /// <summary>
        /// Creates a new settings record on the server from the values gathered in OnDisappearing
        /// and reports the outcome in a snackbar; there is no retry and firstdata is not changed.
        /// </summary>
        async void PostAlertsSprayerParams(ParamsAlarms paramsAlarms)
        {
            // Serialized to a JSON string first; that string is what is handed to AddJsonBody.
            var json = JsonConvert.SerializeObject(paramsAlarms);

                var client = new RestClient(address + "/v1/postAlertsSprayerParams/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.POST);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddJsonBody(json);
                IRestResponse response = await client.ExecuteAsync(request);

                // Success is judged only by RestSharp's IsSuccessful; the response body is not
                // read.
                if (response.IsSuccessful)
                    {
                        CrossXSnack.Current.ShowMessage(_.GetString("ParametrizeAlarmsSucess"), 4, null, null);
                    }
                    else
                    {
                        CrossXSnack.Current.ShowMessage(_.GetString("ParametrizeAlarmsError"), 4, null, null);
                    }
			}
        /// <summary>
        /// Sends the changed settings as a PUT to the update endpoint; it matches
        /// PostAlertsSprayerParams except for the method, the path and the Id_Alerta_App carried in
        /// the record.
        /// </summary>
        async void UpdateAlertsSprayerParams(ParamsAlarms paramsAlarms)
        {
            var json = JsonConvert.SerializeObject(paramsAlarms);

			var client = new RestClient(address + "/v1/putAlertsSprayerParams/");
			client.Timeout = 10000;
			var request = new RestRequest(Method.PUT);
            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);
			request.AddJsonBody(json);
			IRestResponse response = await client.ExecuteAsync(request);

            // Shows the same success and error messages as the POST, so the snackbar alone does
            // not reveal which request ran.
            if (response.IsSuccessful)
            {
                CrossXSnack.Current.ShowMessage(_.GetString("ParametrizeAlarmsSucess"), 4, null, null);
                
            }
            else
            {
                CrossXSnack.Current.ShowMessage(_.GetString("ParametrizeAlarmsError"), 4, null, null);
            }
        }
    }
}
