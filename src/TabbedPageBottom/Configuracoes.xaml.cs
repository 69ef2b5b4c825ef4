/*
 * Shows a settings page that loads the user's notification and event preferences from a REST
 * service into two switches and sends changes back. It also handles logout, password change, terms
 * navigation and a hidden tap counter that reveals token fields. The constructor starts
 * GetUserConfig, which sets the switches and only then arms notification_toggled and
 * events_toggled. Until then, the switch handlers ignore changes. After that, each toggle builds a
 * UserConfig from the shared token, updates the token, and lets GetRefreshedConfig re-read the
 * server state and send an update only when the values differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App_Telemetria.Classes;
using App_Telemetria.Pages;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite.Net;
using Plugin.XSnack;

namespace App_Telemetria.TabbedPageBottom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Configuracoes : ContentPage
    {
        readonly Classes.Token token;
        readonly Classes.User user;
        /// <summary>
        /// Static, so taps accumulate across every instance of this page, while easterEggBool is
        /// per instance.
        /// </summary>
        private static int countEasterEgg = 0;
        /// <summary>
        /// Stays false until GetUserConfig succeeds, so the switch handlers send nothing before the
        /// server state is known.
        /// </summary>
        public bool notification_toggled = false;
        public bool events_toggled = false;
        bool easterEggBool = false;
        private readonly Classes.APIAccess api_access;
        /// <summary>
        /// Read once from App.Address when the page is built; every request URL here is built from
        /// it.
        /// </summary>
        string address = App.Address;

        private List<DeviceConfig> _deviceSettings = new List<DeviceConfig>();
        public Configuracoes(Classes.Token token, Classes.User user, APIAccess api_access)
        {
            InitializeComponent();
            this.token = token;
            this.user = user;
            this.api_access = api_access;
            // Without credentials the config is never loaded, so both flags stay false and the
            // switches never reach the server.
            if (api_access != null && token != null)
            {
                GetUserConfig();
            }

            notificationsOffSwitch.Toggled += DisableNotificationSwitch_Toggled;
            eventosSwitch.Toggled += DisableEventsSwitch_Toggled;

            // Localized prefix followed by the installed app version string.
            currentversion.Text = _.GetString("VersionApp") + VersionTracking.CurrentVersion;
        }

        /// <summary>
        /// The notifications switch is inverted: on means notifications off, so it maps to "N".
        /// </summary>
        void DisableNotificationSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            string ativo = "";
            if (notificationsOffSwitch.IsToggled)
            {
                ativo = "N";
            }

            if (!notificationsOffSwitch.IsToggled)
            {
                ativo = "S";
            }

            // Events keep the token's current value, so only the notification field changes in the
            // sent config.
            if (notification_toggled == true)
            {
                UserConfig userConfig = new UserConfig()
                {
                    IdUser = token.IdUser,
                    TokenUser = token.TokenUser,
                    Telemetria_Id = token.Telemetria_Id,
                    Os = token.Os,
                    Notificacoes_Ativa = ativo,
                    Eventos_Ativo = token.Eventos_Ativo
                };
                // The token is updated before the server call, so a later events toggle carries
                // this value even if the update fails.
                token.Notificacoes_Ativa = ativo;
                GetRefreshedConfig(userConfig);
            }

        }

        /// <summary>
        /// The events switch is direct: on maps to "S".
        /// </summary>
        void DisableEventsSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            string ativo = "";
            if (eventosSwitch.IsToggled)
            {
                ativo = "S";
            }

            if (!eventosSwitch.IsToggled)
            {
                ativo = "N";
            }

            if (events_toggled == true)
            {
                UserConfig userConfig = new UserConfig()
                {
                    IdUser = token.IdUser,
                    TokenUser = token.TokenUser,
                    Telemetria_Id = token.Telemetria_Id,
                    Os = token.Os,                
                    Notificacoes_Ativa = token.Notificacoes_Ativa,
                    Eventos_Ativo = ativo
                };
                token.Eventos_Ativo = ativo;
                GetRefreshedConfig(userConfig);
            }

        }

        async void OnTapLogout(object sender, EventArgs args)
        {
            var act = await DisplayAlert(_.GetString("Logout"), _.GetString("LogoutQuestion"), _.GetString("Yes"), _.GetString("No"));
            
            if(act)
            {
                // Not awaited, so the local logout and navigation go ahead without waiting for the
                // history request.
                LogoutHist(this.user);

                using(DataAccess db = new DataAccess())
                {
                    // Removes the single stored user row, if any.
                    var user = db.First<User>();
                    if (user != null)
                    {
                        db.Delete<User>(user);
                    }
                    // Places Login beneath the current root and pops to it, so Login becomes the
                    // visible root page.
                    Navigation.InsertPageBefore(new Login(), Navigation.NavigationStack.First());
                    await Navigation.PopToRootAsync();
                    CrossXSnack.Current.ShowMessage("Logout realizado com sucesso.");
                }
            }
        }
        async void LogoutHist(User user)
        {
            DateTime aDate = DateTime.Now;
            // A local 24-hour timestamp in the form yyyy-MM-dd HH:mm:ss.
            string data_hora_logout = aDate.ToString("yyyy-MM-dd HH':'mm':'ss");
            var jsonRequestString = "{\"login\" : \"" + user.Login + "\" , \"data_hora_logout\" : \"" + data_hora_logout + "\"}";
            var client = new RestClient(address + "/v1/logoutAppHist/");
            client.Timeout = 10000;
            var request = new RestRequest(Method.PUT);
            request.AddJsonBody(jsonRequestString);
            // The response is not inspected.
            IRestResponse response = await client.ExecuteAsync(request);


        }


        async void OnTapChangePassword(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new AlterarSenha(user, api_access));
        }

        async void GetUserConfig()
        {
            // Telemetria_Id, IdUser and Os become the three URL path segments, in that order.
            TokenRequest tokenRequest = new TokenRequest()
            {
                id = token.Telemetria_Id,
                token = token.IdUser,
                os = token.Os
            };

            try
            {
                var client = new RestClient(address + "/v2/getUserConfig/" + tokenRequest.id + "/" + tokenRequest.token + "/" + tokenRequest.os+"/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);

                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = await client.ExecuteAsync(request);
                

                // Expects a JSON array whose first element holds a data list. An empty array, null
                // content or an empty data list throws, and the catch below handles it.
                List<DeviceSettings> _settings = JsonConvert.DeserializeObject<List<DeviceSettings>>(response.Content);
                _deviceSettings = _settings[0].data;


                // Inverted mapping: a server value of "S" leaves the notifications-off switch off;
                // any other value turns it on.
                if (_deviceSettings[0].Notificacoes_Ativa == "S")
                {
                    notificationsOffSwitch.IsToggled = false;
                }
                else
                {

                    notificationsOffSwitch.IsToggled = true;


                }

                // Any value other than "S" turns the events switch off.
                if (_deviceSettings[0].Eventos_Ativo == "S")
                {
                    eventosSwitch.IsToggled = true;

                }
                else
                {

                    eventosSwitch.IsToggled = false;


                }

                // Set only after the switches change. The programmatic toggles above reach the
                // handlers while these flags are false, so they send nothing back.
                events_toggled = true;
                notification_toggled = true;

            }
            catch (Exception)
            {
                // On an emulator the failure is only logged; on a real device the user sees an
                // alert.
                var deviceType = DeviceInfo.DeviceType;
                if (deviceType.ToString() == "Virtual")
                {

                    Console.WriteLine("Simulador - Device virtual");

                }
                else
                {
                    await DisplayAlert(_.GetString("Attention"), _.GetString("ConfigDeviceError"), _.GetString("ConfirmWarning"));
                }

            }
        }

        /// <summary>
        /// Serializes the whole UserConfig, both flags included, and sends it with a PUT. Transport
        /// failures show an alert; HTTP error statuses without an exception do not.
        /// </summary>
        async void UpdateUserConfig(UserConfig userConfig)
        {
            string json = JsonConvert.SerializeObject(userConfig);
            try
            {
                
                var client = new RestClient(address + "/v2/putUserConfig/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.PUT);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);



                request.AddJsonBody(json);
                IRestResponse response = await client.ExecuteAsync(request);
                // RestSharp's ExecuteAsync reports transport failures in ErrorException instead of
                // throwing, so it is rethrown here to reach the catch.
                if (response.ErrorException != null) throw response.ErrorException;


            }
            catch (Exception)
            {
                await DisplayAlert(_.GetString("Attention"), _.GetString("ConfigDeviceError"), _.GetString("ConfirmWarning"));
            }

        }

        /// <summary>
        /// Re-reads the server config and compares it with the requested one, sending an update
        /// only for a differing field. If both fields differ, the same payload is sent twice.
        /// </summary>
        async void GetRefreshedConfig(UserConfig userConfig)
        {
            TokenRequest tokenRequest = new TokenRequest()
            {
                id = token.Telemetria_Id,
                token = token.IdUser,
                os = token.Os
            };

            try
            {
                var client = new RestClient(address + "/v2/getUserConfig/" + tokenRequest.id + "/" + tokenRequest.token + "/" + tokenRequest.os + "/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);

                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddParameter("text/plain", "", ParameterType.RequestBody);

                IRestResponse response = await client.ExecuteAsync(request);

                List<DeviceSettings> _settings = JsonConvert.DeserializeObject<List<DeviceSettings>>(response.Content);
                // Also replaces the cached _deviceSettings with the fresh server copy.
                _deviceSettings = _settings[0].data;

                // For example, if the server has "S" and the switch requested "N", the values
                // differ and the PUT is sent; if they match, nothing is sent.
                if (_deviceSettings[0].Notificacoes_Ativa != userConfig.Notificacoes_Ativa)
                {
                    UpdateUserConfig(userConfig);
                }


                if (_deviceSettings[0].Eventos_Ativo != userConfig.Eventos_Ativo)
                {
                    UpdateUserConfig(userConfig);
                }


            }
            catch (Exception)
            {
                await DisplayAlert(_.GetString("Attention"), _.GetString("ConfigDeviceError"), _.GetString("ConfirmWarning"));
            }
        }
        
        /// <summary>
        /// Every 15th tap flips the token fields' visibility. Tap 15 with the fields hidden shows
        /// them and resets the count to 0; the next 15 taps hide them again.
        /// </summary>
        void easterEggClicked(object sender, EventArgs e)
        {
            countEasterEgg++;

            if (countEasterEgg >= 15 && easterEggBool == true)
            {
                countEasterEgg = 0;
                // Not awaited, so the visibility changes apply while the alert is still showing.
                DisplayAlert(_.GetString("ShowToken"), _.GetString("InactiveToken"), _.GetString("ConfirmWarning"));
                tokenOneSignal.IsVisible = false;
                tokenId.IsVisible = false;
                lblId.IsVisible = false;
                lblToken.IsVisible = false;
                easterEggBool = false;
            }

            else if (countEasterEgg >= 15 && easterEggBool == false)
            {
                countEasterEgg = 0;
                DisplayAlert(_.GetString("ShowToken"), _.GetString("ActiveToken"), _.GetString("ConfirmWarning"));
                tokenOneSignal.IsVisible = true;
                // IdUser is shown in tokenOneSignal and TokenUser in tokenId.
                tokenOneSignal.Text = token.IdUser;
                tokenId.IsVisible = true;
                tokenId.Text = token.TokenUser;
                lblId.IsVisible = true;
                lblToken.IsVisible = true;
                easterEggBool = true;
            }

        }

        async void TapGestureRecognizer_Terms(object sender, EventArgs e)
        {
            // Pushes the terms page onto the current navigation stack.
            await Navigation.PushAsync(new Termos());
        }

    }

}
