/*
 * Login page that checks the two entry fields, posts the trimmed user name and the password as
 * JSON to the server's login endpoint, and routes the user according to the records it gets back.
 * A reply that counts as successful is parsed as a JSON array whose objects hold a "data"
 * property. Each object inside "data" becomes a User, which is checked on Ativo and Tipo. The User
 * is then optionally saved locally, reported to a login history endpoint in the background, and
 * sent to either the terms page or the main tabbed page depending on Aceito. The same page also
 * toggles a password recovery panel and asks the server for a temporary password.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using App_Telemetria.Classes;
using App_Telemetria.Pages.TermosUso;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.XSnack;
using RestSharp;
using Xamarin.Forms;
using App_Telemetria.Pages.TabbedPageBottom;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace App_Telemetria.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Tracks whether the recovery controls are shown; it starts false, so the first tap of the
        /// recovery toggle shows them.
        /// </summary>
        private bool recoveryPassBtn;

        /// <summary>
        /// Server base URL, read from App.Address once when the page is built; every endpoint used
        /// here is formed by appending a path to it.
        /// </summary>
        private string address = App.Address;

        public Login()
        {
            InitializeComponent();

            loginButton.Clicked += LoginButton_Clicked;

            // The keyboard's completion key in the user field moves focus to the password field
            // instead of submitting.
            userEntry.Completed += (sender, e) => { passwordEntry.Focus(); };

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Returns true at once so the platform does not handle the back press itself; the
        /// confirmation dialog runs afterwards on the main thread, and only a Yes answer ends the
        /// app by killing the Android process with its own id.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(
                    _.GetString("Attention"),
                    _.GetString("ExitApp"),
                    _.GetString("Yes"),
                    _.GetString("No")
                );

                if (result == true)
                {
                    global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
                }
            });

            return true;
        }

        private async void LoginButton_Clicked(object sender, EventArgs e)
        {
            // Only null or empty text is rejected here, so a whitespace-only name passes and is
            // trimmed to an empty string in Logar.
            if (string.IsNullOrEmpty(userEntry.Text))
            {
                await DisplayAlert(
                    _.GetString("Attention"),
                    _.GetString("EnterUsername"),
                    _.GetString("ConfirmWarning")
                );
                userEntry.Focus();
                return;
            }
            if (string.IsNullOrEmpty(passwordEntry.Text))
            {
                await DisplayAlert(
                    _.GetString("Attention"),
                    _.GetString("EnterPassword"),
                    _.GetString("ConfirmWarning")
                );
                passwordEntry.Focus();
                return;
            }
            
            // Logar is async void and not awaited, so this handler returns as soon as the request
            // starts and Logar handles its own failures.
            Logar();
        }

        private async void Logar()
        {
            waitActivityIndicator.IsRunning = true;

            var loginRequest = new LoginRequest
            {
                user_name = this.userEntry.Text,
                password = this.passwordEntry.Text,
            };

            // Only the user name is trimmed; for example " ana " is sent as "ana", while a
            // password " 123" keeps its leading space.
            var user = loginRequest.user_name.Trim();

            // Building the body through JObject escapes quotes and backslashes in the values,
            // giving a compact body such as {"user":"ana","pass":"..."}.
            string jsonRequestString = new JObject
            {
                ["user"] = user,
                ["pass"] = loginRequest.password
            }.ToString(Formatting.None);

            var client = new HttpClient();
            client.BaseAddress = new Uri(address + "/v4/loginUser/");

            try
            {
                StringContent content = new StringContent(jsonRequestString, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync("", content);
                string result = await response.Content.ReadAsStringAsync();

                // Success is decided by a substring test on the raw body; if that body is not a
                // JSON array, JArray.Parse throws and control goes to the catch below.
                if (result.Contains("success"))
                {
                    Console.WriteLine("LOGIN ACEITO");

                    var apiResponse = JArray.Parse(result);

                    // Each top-level element's "data" property is looked up by name; an element
                    // without it, including one that is not an object, stops processing with an
                    // error alert.
                    foreach (var obj in apiResponse.Children())
                    {
                        var properties = obj.Children<JProperty>();

                        var data = properties.FirstOrDefault(x => x.Name == "data");

                        if (data == null)
                        {
                            await DisplayAlert(
                                _.GetString("Error"),
                                _.GetString("ErrorLogin"),
                                _.GetString("TryAgain")
                                );
                            waitActivityIndicator.IsRunning = false;
                            return;
                        }

                        // Only JObject children are taken, so "data" must be an array of objects;
                        // an empty array or a non-array value creates no User and leaves the loop
                        // without navigating.
                        var loginData = data.Value;

                        foreach (var loginObj in loginData.Children<JObject>())
                        {
                            // The int cast throws when Id_Usuario is absent or not numeric,
                            // sending control to the catch, while the string casts give null for
                            // absent fields; Secret is filled from the typed password rather than
                            // from the reply.
                            var usuario = new User
                            {
                                Id_Usuario = (int)loginObj.SelectToken("Id_Usuario"),
                                Login = (string)loginObj.SelectToken("Login"),
                                Senha = (string)loginObj.SelectToken("Senha"),
                                Nome = (string)loginObj.SelectToken("Nome"),
                                Apelido = (string)loginObj.SelectToken("Apelido"),
                                Email = (string)loginObj.SelectToken("Email"),
                                Telefone = (string)loginObj.SelectToken("Telefone"),
                                Tipo = (string)loginObj.SelectToken("Tipo"),
                                Ativo = (string)loginObj.SelectToken("Ativo"),
                                Criador = (string)loginObj.SelectToken("Criador"),
                                Salt = (string)loginObj.SelectToken("Salt"),
                                Senha_Temp = (string)loginObj.SelectToken("Senha_Temp"),
                                Data_Val_Senha_Temp = (string)loginObj.SelectToken("Data_Val_Senha_Temp"),
                                Idioma = (string)loginObj.SelectToken("Idioma"),
                                Unid_Medida = (string)loginObj.SelectToken("Unid_Medida"),
                                Kg_por_saca = (string)loginObj.SelectToken("Kg_por_saca"),
                                Temperatura = (string)loginObj.SelectToken("Temperatura"),
                                Aceito = (string)loginObj.SelectToken("Aceito"),
                                Data_Hora_Aceite = (string)loginObj.SelectToken("Data_Hora_Aceite"),
                                Cidade = (string)loginObj.SelectToken("Cidade"),
                                Estado = (string)loginObj.SelectToken("Estado"),
                                Cep = (string)loginObj.SelectToken("Cep"),
                                Rua = (string)loginObj.SelectToken("Rua"),
                                Bairro = (string)loginObj.SelectToken("Bairro"),
                                Pais = (string)loginObj.SelectToken("Pais"),
                                Secret = loginRequest.password
                            };

                            // The indicator is stopped before any dialog or navigation for this
                            // record, so it is already off whichever branch follows.
                            waitActivityIndicator.IsRunning = false;

                            // Ativo is compared with the string "0"; any other value, including
                            // null, counts as active.
                            if (usuario.Ativo == "0")
                            {
                                await DisplayAlert(
                                    _.GetString("Attention"),
                                    _.GetString("InactiveUser"),
                                    _.GetString("ConfirmWarning")
                                );
                                await Navigation.PopToRootAsync();
                                return;
                            }
                            
                            //Se for um revendedor (tipo 2) sair do programa
                            if (usuario.Tipo == "2")
                            {
                                await DisplayAlert(
                                    _.GetString("Attention"),
                                    _.GetString("WarningResales"),
                                    _.GetString("ConfirmWarning")
                                    );

                                // Unlike the inactive case, this moves on to the next record in
                                // the same data array instead of leaving Logar.
                                await Navigation.PopToRootAsync();
                                continue;
                            }

                            // Saving locally happens before the history post and navigation.
                            verificaLembrarme(usuario);

                            // LoginHist is async void and not awaited, so the history post runs in
                            // the background and navigation does not wait for it.
                            LoginHist(usuario);

                            // Only the exact value "N" opens the terms page; any other value,
                            // including null, opens the main tabbed page, and both receive the
                            // same User.
                            if (usuario.Aceito == "N")
                            {
                                await Navigation.PushAsync(new AceiteTermos(usuario));
                            }
                            else
                            {
                                await Navigation.PushAsync(new TabbedPageMain(usuario));
                            }
                        }
                    }
                }
                else
                {
                    // The status code is not checked, so any body without "success" ends here with
                    // the generic login error.
                    await DisplayAlert(
                        _.GetString("Error"),
                        _.GetString("LoginError"),
                        _.GetString("ConfirmWarning")
                    );
                    waitActivityIndicator.IsRunning = false;
                }
            }
            catch (Exception)
            {
                // Network failures, parse errors and failed casts all end here with the same
                // message as a rejected login.
                await DisplayAlert(_.GetString("Error"), _.GetString("LoginError"), _.GetString("ConfirmWarning"));
                waitActivityIndicator.IsRunning = false;
            }
        }

        /// <summary>
        /// Sends the login time to the history endpoint; the reply is read and then discarded, and
        /// any exception is swallowed, so a failed report never reaches the user or blocks the
        /// login.
        /// </summary>
        private async void LoginHist(User user)
        {
            DateTime aDate = DateTime.Now;
            // Uses the device's local clock; the format is a 24-hour timestamp with the year
            // first, and the quoted colons keep the culture's time separator from being
            // substituted.
            string data_hora_login = aDate.ToString("yyyy-MM-dd HH':'mm':'ss");

            // id_usuario is sent as a quoted JSON string, like the other two fields, rather than
            // as a number.
            string jsonRequestString = "{\"login\" : \"" + user.Login + "\" , \"id_usuario\" : \"" + user.Id_Usuario.ToString() + "\" , \"data_hora_login\" : \"" + data_hora_login + "\"}";

            var client = new HttpClient();
            client.BaseAddress = new Uri(address + "/v1/loginAppHist/");

            try
            {
                StringContent content = new StringContent(jsonRequestString, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync("", content);
                var result = await response.Content.ReadAsStringAsync();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With the remember-me switch off, nothing is written or removed; with it on, the delete
        /// runs before Inserir on the same DataAccess instance, which is disposed when the using
        /// block ends.
        /// </summary>
        private void verificaLembrarme(User user)
        {
            if (lembrarmeSwitch.IsToggled)
            {
                using (var data = new DataAccess())
                {
                    data.DeleteDatabase();
                    data.Inserir(user);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Focus goes to the user field each time the page appears, not only on first display.
            userEntry.Focus();
        }

        /// <summary>
        /// Flips the three recovery controls and the flag together, so their visibility stays in
        /// step with recoveryPassBtn; the else-if is the exact complement, so one branch runs on
        /// every call.
        /// </summary>
        void recuperarSenha(System.Object sender, System.EventArgs e)
        {
            if (this.recoveryPassBtn)
            {
                this.InsertUser.IsVisible = false;
                this.entryUser.IsVisible = false;
                this.recoveryPassword.IsVisible = false;
                this.recoveryPassBtn = false;
            } else if (!this.recoveryPassBtn)
            {
                this.InsertUser.IsVisible = true;
                this.entryUser.IsVisible = true;
                this.recoveryPassword.IsVisible = true;
                this.recoveryPassBtn = true;
            }
        }

        async void enviarSenhaTemp(System.Object sender, System.EventArgs e)
        {
            this.waitActivityIndicator.IsRunning = true;

            // Unlike the login check, whitespace-only input is rejected here.
            if (string.IsNullOrWhiteSpace(this.entryUser.Text))
            {
                await DisplayAlert(
                    _.GetString("Attention"),
                    _.GetString("ValidUser"),
                    _.GetString("ConfirmWarning")
                );
                this.waitActivityIndicator.IsRunning = false;
            }
            else
            {
                 try {
                    // The typed name is appended to the path untrimmed, and the GET waits at most
                    // 10000 ms; RestSharp reports transport failures through ErrorException
                    // instead of throwing, so it is rethrown to reach the catch.
                    var client = new RestClient(this.address + "/v1/getLogin/" + this.entryUser.Text + "/");
                    client.Timeout = 10000;
                    var request = new RestRequest(Method.GET);
                    IRestResponse response = await client.ExecuteAsync(request);
                    if (response.ErrorException != null) throw response.ErrorException;

                    var statusContent = response.Content;

                    // The reply is judged only by whether it contains "error"; any other body,
                    // whatever its status, shows the temporary-password confirmation.
                    if (statusContent.Contains("error"))
                    {
                        CrossXSnack.Current.ShowMessage(_.GetString("InvalidUser"), 4);
                        this.waitActivityIndicator.IsRunning = false;
                    } else
                    {
                        CrossXSnack.Current.ShowMessage(_.GetString("TemporaryPassword"), 5);
                        waitActivityIndicator.IsRunning = false;
                    }

                }
                catch (Exception)
                {
                    await DisplayAlert(
                        _.GetString("Error"),
                        _.GetString("TemporaryPasswordError"),
                        _.GetString("ConfirmWarning")
                    );
                    waitActivityIndicator.IsRunning = false;
                    return;
                }
            }           
            
        }

        /// <summary>
        /// Each call inverts IsPassword, so the password text alternates between masked and
        /// visible.
        /// </summary>
        public void ShowPass(object sender, EventArgs args)
        {
            passwordEntry.IsPassword = !passwordEntry.IsPassword;
        }
    }
}
