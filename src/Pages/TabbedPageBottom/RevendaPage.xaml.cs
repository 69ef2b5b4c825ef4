/*
 * Shows one resale contact's name, email and phone, and lets the user call or email it. The
 * constructor keeps the user and API tokens, starts the request without waiting for it when tokens
 * exist, and then wires the two buttons. The request replaces resaleData and fills the labels.
 * Both handlers read only resaleData[0], so until a request succeeds they fall back to warning
 * alerts. Each handler first asks for a Yes/No confirmation and does nothing on No.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;

namespace App_Telemetria.Pages.TabbedPageBottom {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RevendaPage : global::Xamarin.Forms.ContentPage {
        
        private global::App_Telemetria.Classes.User user;
        
        private global::App_Telemetria.Classes.Resales resales;
        
        private global::App_Telemetria.Classes.APIAccess api_access;
        
        /// <summary>
        /// Copied once when the page is built, so a later change to App.Address does not affect
        /// this page's request.
        /// </summary>
        private string address = App.Address;
        
        /// <summary>
        /// Starts as an empty list rather than null, so a button pressed before the request
        /// finishes sees Count == 0 and shows an alert instead of throwing.
        /// </summary>
        private global::System.Collections.Generic.List<global::App_Telemetria.Classes.ResaleData> resaleData = new global::System.Collections.Generic.List<global::App_Telemetria.Classes.ResaleData>();

        public RevendaPage (global::App_Telemetria.Classes.User user, global::App_Telemetria.Classes.APIAccess api_access) {
            this.InitializeComponent ();
            this.user = user;
            this.api_access = api_access;
            // Condição para fazer a chamada API de revenda caso o APIAccess não esteja vazio
            if (api_access != null){
                // GetRevendaAPI is async void, so the constructor returns before any data arrives
                // and shows no error itself. Without tokens, resaleData stays empty and the labels
                // keep their XAML text.
                GetRevendaAPI ();
            }
            buttonPhoneCall.Clicked += callButton_Clicked;
            buttonSendEmail.Clicked += emailButton_Clicked;
        }
        
        // Botão para realizar a ligação para o telefone da Revenda
        public async void callButton_Clicked(object sender, System.EventArgs e)
        {
            // DisplayAlert with accept and cancel buttons returns true only for the first ("Yes")
            // button.
            bool act = await DisplayAlert( DewCore.Xamarin.Localization._.GetString ("Logout"), DewCore.Xamarin.Localization._.GetString ("Redirect"), DewCore.Xamarin.Localization._.GetString ("Yes"), DewCore.Xamarin.Localization._.GetString ("No"));
            if (act)
            {
                var phoneDialer = Plugin.Messaging.CrossMessaging.Current.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall)
                {
                    // The checks short-circuit in order, so resaleData[0] is never read when the
                    // list is null or empty.
                    if ( resaleData == null || resaleData.Count == 0 || string.IsNullOrEmpty(resaleData[0].Telefone) ){
                        await DisplayAlert( DewCore.Xamarin.Localization._.GetString ("Attention"), DewCore.Xamarin.Localization._.GetString ("ResalesPhoneNumberAlert"), DewCore.Xamarin.Localization._.GetString ("ConfirmWarning"));
                    }
                    else {
                        // Only the first resale in the list is ever dialed.
                        phoneDialer.MakePhoneCall(resaleData[0].Telefone, "App");
                    }
                }
                else {
                    await DisplayAlert(DewCore.Xamarin.Localization._.GetString ("Attention"), DewCore.Xamarin.Localization._.GetString ("DevicePhoneAlert"), DewCore.Xamarin.Localization._.GetString ("ConfirmWarning") );
                }
            }
        }

        // Botão para emitir o e-mail para a Revenda
        private async void emailButton_Clicked(object sender, System.EventArgs e)
        {
            bool act = await DisplayAlert( DewCore.Xamarin.Localization._.GetString ("Logout"), DewCore.Xamarin.Localization._.GetString ("Redirect"), DewCore.Xamarin.Localization._.GetString ("Yes"), DewCore.Xamarin.Localization._.GetString ("No"));
            if (act)
            {
                //Exibir mensagem enquanto o sistema ve se o device tem o e-mail parametrizado
                Plugin.XSnack.CrossXSnack.Current.ShowMessage( DewCore.Xamarin.Localization._.GetString ("OpeningMail"), 4, null, null);

                var emailMessenger = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
                // Sem os dados da revenda (sem acesso à API ou falha na requisição) não há para quem enviar
                if (resaleData == null || resaleData.Count == 0)
                {
                    await DisplayAlert(DewCore.Xamarin.Localization._.GetString ("Attention"), DewCore.Xamarin.Localization._.GetString ("ResaleError"), DewCore.Xamarin.Localization._.GetString ("ConfirmWarning"));
                }
                else if (emailMessenger.CanSendEmail)
                {
                    // Enviando e-mail pré pronto para a Revenda
                    var email = new Plugin.Messaging.EmailMessageBuilder()
                        .To(resaleData[0].Email)
                        .Subject(DewCore.Xamarin.Localization._.GetString ("ResalesContact")) 
                        .Body(DewCore.Xamarin.Localization._.GetString ("ResalesGreetings") + resaleData[0].Nome + ",")
                        .Build();

                    // Passes the built message to the device's mail app. Sending is left to that
                    // app.
                    emailMessenger.SendEmail(email);
                }
                else {
                    await DisplayAlert(DewCore.Xamarin.Localization._.GetString ("Error"), DewCore.Xamarin.Localization._.GetString ("DeviceEmailAlert"), DewCore.Xamarin.Localization._.GetString ("ConfirmWarning") );
                }
            }
        }

        // Requisição para a lista de REVENDAS
        private async void GetRevendaAPI()
        {
            // The creator id becomes part of the path, so Criador 42 requests the address followed
            // by /v2/getRevendas/42/.
            App_Telemetria.Classes.RevendaRequest revendaRequest = new App_Telemetria.Classes.RevendaRequest
            {
                id_criador = user.Criador
            };
            // A timeout, a non-JSON body, or a null or empty outer or inner list throws somewhere
            // in this block and lands in the catch. If data is missing or empty, resaleData is
            // still overwritten with null or an empty list before the labels fail. That is why the
            // handlers check for both.
            try
            {
                // Implementação do RestSharp para fazer a requisição
                var client = new RestSharp.RestClient(address + "/v2/getRevendas/" + revendaRequest.id_criador + "/");
                // RestSharp reads Timeout in milliseconds, so the request gives up after 10
                // seconds.
                client.Timeout = 10000;
                var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                // All three tokens are sent as headers on every call. Null tokens come straight
                // from api_access.
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                // Attaches an empty text/plain body even though the method is GET.
                request.AddParameter("text/plain", "", RestSharp.ParameterType.RequestBody);
                RestSharp.IRestResponse response = await client.ExecuteAsync(request);

                // Converter o JSON para uma lista de resultados a partir da Classe Resales
                List<App_Telemetria.Classes.Resales> _revenda = Newtonsoft.Json.JsonConvert.DeserializeObject<List<App_Telemetria.Classes.Resales>>(response.Content);

                // Parseando as informações para ser usado melhor nos comandos
                resaleData = _revenda[0].data;

                // Preenchendo os labels com as informações recebidas da API
                nomeRevendaLabel.Text = resaleData[0].Nome;
                // Email and phone are shown exactly as received. The handlers later use these same
                // resaleData[0] values.
                emailRevendaLabel.Text = resaleData[0].Email;
                telefoneRevendaLabel.Text = resaleData[0].Telefone;
            }
            catch (Exception)
            {
                await DisplayAlert(DewCore.Xamarin.Localization._.GetString ("Attention"), DewCore.Xamarin.Localization._.GetString ("ResaleError"), DewCore.Xamarin.Localization._.GetString ("ConfirmWarning"));
            }
        }
    }
}
