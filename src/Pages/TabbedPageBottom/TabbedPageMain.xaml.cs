/*
 * Builds the four bottom tabs after fetching, synchronously in the constructor, the data they
 * share: API tokens, the device's notification settings and the user's machine list. GetAPIAccess
 * must run first because the other two requests send its tokens as headers; the machine request is
 * skipped when no tokens came back. Every tab receives the same user, token and api_access
 * objects, and the machine tab gets the listToppers instance filled here. A failure therefore
 * leaves these values null or empty instead of stopping the page.
 */
using System;
using System.Collections.Generic;
using App_Telemetria.Classes;
using App_Telemetria.TabbedPageBottom;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App_Telemetria.Pages.TabbedPageBottom
{
    /// <summary>
    /// Página principal com as abas Home, Máquinas, Revendas e Configurações
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPageMain : TabbedPage
    {
        User user;
        APIAccess api_access;
        Token token;
        /// <summary>
        /// Passed to TopperPage by reference. It stays empty when the tokens or the machine query
        /// fail.
        /// </summary>
        List<TopperData> listToppers = new List<TopperData>();
        string address = App.Address;
        /// <summary>
        /// Taken once at construction, so the offline test compares each machine's last update with
        /// the moment this page was built.
        /// </summary>
        DateTime dt_atual = DateTime.Now;

        public TabbedPageMain(User user)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.user = user;

            GetAPIAccess();
            GetToken();
            if (api_access != null)
            {
                GetToppers();
            }

            // The tabs are added only after the requests finish, so each one receives the results
            // already filled in.
            Children.Add(new HomePage(user, token, api_access));
            Children.Add(new TopperPage(user, listToppers, api_access));
            Children.Add(new RevendaPage(user, api_access));
            Children.Add(new Configuracoes(token, user, api_access));
        }

        //pede os tokens da API com o login e a senha do usuário; sem eles api_access fica null
        void GetAPIAccess()
        {
            try
            {
                // Secret is the password typed at login, or the one restored from secure storage
                // for a remembered user.
                string jsonRequestString = JsonConvert.SerializeObject(new { login = user.Login, pass = user.Secret });
                var client = new RestClient(address + "/v1/authenticate/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.POST);
                request.AddJsonBody(jsonRequestString);
                IRestResponse response = client.Execute(request);

                // Any body containing the text "error" counts as a failed login and leaves
                // api_access null. A null Content throws and ends in the catch with the same
                // result.
                if (!response.Content.Contains("error"))
                {
                    var access = JsonConvert.DeserializeObject<List<APIAuthentication>>(response.Content);
                    // The response is a list whose first item holds the token list. An empty list
                    // throws and is caught, leaving api_access null.
                    api_access = access[0].data[0];
                }
            }
            catch (Exception)
            {
                api_access = null;
            }
        }

        //token deste dispositivo (OneSignal) com a configuração de notificações do usuário
        void GetToken()
        {
            // The OneSignal ids and the fixed Os value also form the getUserConfig URL below.
            token = new Token
            {
                IdUser = OneSignal.Default.DeviceState.userId,
                TokenUser = OneSignal.Default.DeviceState.pushToken,
                Telemetria_Id = user.Id_Usuario.ToString(),
                Os = "Android"
            };

            try
            {
                var client = new RestClient(address + "/v2/getUserConfig/" + token.Telemetria_Id + "/" + token.IdUser + "/" + token.Os + "/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                // When api_access is null these header lines throw. The catch then logs, and the
                // token keeps its ids but gets no notification settings.
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                List<DeviceSettings> _settings = JsonConvert.DeserializeObject<List<DeviceSettings>>(response.Content);
                // Only the first settings entry is read; a missing entry throws into the same
                // catch.
                token.Notificacoes_Ativa = _settings[0].data[0].Notificacoes_Ativa;
                token.Eventos_Ativo = _settings[0].data[0].Eventos_Ativo;
            }
            catch (Exception)
            {
                Console.WriteLine("Configuração do dispositivo não encontrada");
            }
        }

        //lista de máquinas do usuário (como o refresh da TopperPage)
        void GetToppers()
        {
            try
            {
                var client = new RestClient(address + "/v4/getTopper/" + user.Id_Usuario);
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                List<Topperv2> _toppers = JsonConvert.DeserializeObject<List<Topperv2>>(response.Content);
                // Each entry is copied into a new TopperData, with a display color and a status
                // text added.
                foreach (TopperData _topper in _toppers[0].data)
                {
                    try
                    {
                        var topper = new TopperData()
                        {
                            Id_Hardware = _topper.Id_Hardware,
                            Id_Maquina = _topper.Id_Maquina,
                            Dono = _topper.Dono,
                            Versao_5500 = _topper.Versao_5500,
                            Apelido = _topper.Apelido,
                            Data_Expiracao = _topper.Data_Expiracao,
                            Status = _topper.Status,
                            Ultima_Atualizacao = _topper.Ultima_Atualizacao,
                            Fuso_Horario = _topper.Fuso_Horario,
                            Atuador = _topper.Atuador,
                            Modelo_Maquina = _topper.Modelo_Maquina,
                            CorDeFundo = "",
                            Texto_Status = ""
                        };

                        //on/off/mov
                        TimeSpan diff = dt_atual - _topper.Ultima_Atualizacao;
                        // Example: a page built at 10:00 with a last update at 09:40 gives 20
                        // minutes, which is above 15, so the machine shows gray Offline whatever
                        // its status.
                        double minutes = diff.TotalMinutes;
                        if (minutes > 15)
                        {
                            topper.CorDeFundo = "#808080";
                            topper.Texto_Status = _.GetString("Offline");
                        }
                        else
                        {
                            // Within 15 minutes the status code picks the color: "0" is green for
                            // working, "1" red for stopped and "2" blue for moving. Any other code
                            // keeps the empty color and text.
                            if (_topper.Status == "0")
                            {
                                topper.CorDeFundo = "#008000";
                                topper.Texto_Status = _.GetString("Working");
                            }
                            if (_topper.Status == "1")
                            {
                                topper.CorDeFundo = "#ff3333";
                                topper.Texto_Status = _.GetString("Stopped");
                            }
                            if (_topper.Status == "2")
                            {
                                topper.CorDeFundo = "#1e90ff";
                                topper.Texto_Status = _.GetString("Moving");
                            }
                        }

                        listToppers.Add(topper);
                    }
                    catch (Exception)
                    {
                        // One bad entry empties the whole list and stops, so the tab shows either
                        // every machine or none.
                        DisplayAlert(_.GetString("Attention"), _.GetString("DataInconsistency"), _.GetString("ConfirmWarning"));
                        listToppers.Clear();
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // A failed request or an unreadable body reaches this catch before anything is
                // added, so listToppers stays empty.
                DisplayAlert(_.GetString("Attention"), _.GetString("TopperQueryError"), _.GetString("ConfirmWarning"));
            }
        }
    }
}
