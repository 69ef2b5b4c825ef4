/*
 * Lets the signed-in user change their password. The button handler validates the three entry
 * fields locally and sends the change as a PUT to the server, using the API tokens the caller
 * passed in. On success it discards the locally stored user and opens the login page. The
 * constructor must receive the user and the token set that the request relies on; a null token set
 * stops the flow before any request is made.
 */
using System;
using RestSharp;
using Xamarin.Forms;
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;

namespace App_Telemetria.Pages
{
    public partial class AlterarSenha : ContentPage
    {
        string idUsuario;
        APIAccess api_access;
        string address = App.Address;
        public AlterarSenha(User user, APIAccess api_access)
        {
            InitializeComponent();
            this.api_access = api_access;
            // Kept as a string so it is serialized into the request body alongside the two
            // passwords.
            idUsuario = user.Id_Usuario.ToString();
        }
        async void confirmaNovaSenha(object sender, EventArgs e)
        {
            string senhaAtual = oldPassword.Text;
            string novaSenha = newPassword.Text;
            string confirma_senha = confirmPassword.Text;
            // Checks run in this order and only the first failing one is reported, so an empty
            // current password hides every later problem.
            if (string.IsNullOrWhiteSpace(oldPassword.Text))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("InsertCurrentPassword"), _.GetString("ConfirmWarning"));
            }
            else if (string.IsNullOrWhiteSpace(newPassword.Text))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("InsertNewPassword"), _.GetString("ConfirmWarning"));
            }
            else if (string.IsNullOrWhiteSpace(confirmPassword.Text))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("ConfirmNewPassword"), _.GetString("ConfirmWarning"));
            }
            else if (novaSenha != confirma_senha)
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("WrongPassword"), _.GetString("ConfirmWarning"));
            }
            else if (novaSenha.Length < 5 || (confirma_senha.Length < 5))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("PasswordInfo"), _.GetString("ConfirmWarning"));
            }
            else if (api_access == null)
            {
                //sem os tokens da API (recusados ao abrir as abas) a troca não pode ser pedida
                await DisplayAlert(_.GetString("Error"), _.GetString("UnexpectedError"), _.GetString("ConfirmWarning"));
            }
            else
            {
                // The anonymous object's property names become the JSON keys senhaAtual, novaSenha
                // and idUsuario.
                string jsonRequestString = JsonConvert.SerializeObject(new { senhaAtual, novaSenha, idUsuario });
                var client = new RestClient(address + "/v2/updatePassword/");
                client.Timeout = 10000;
                var request = new RestRequest(Method.PUT);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                request.AddJsonBody(jsonRequestString);
                IRestResponse response = await client.ExecuteAsync(request);

                var statusContent = response.Content;
                // A body containing "error" is checked before the status code, so it is reported
                // as a wrong current password even when the HTTP status is also a failure.
                if (statusContent.Contains("error"))
                {
                    await DisplayAlert(_.GetString("Error"), _.GetString("InvalidCurrentPassword"), _.GetString("TryAgain"));
                }
                else if (!response.IsSuccessful || statusContent.Contains("Cannot GET"))
                {
                    await DisplayAlert(_.GetString("Error"), _.GetString("UnexpectedError"), _.GetString("ConfirmWarning"));
                }
                else
                {
                    await DisplayAlert(_.GetString("Attention"), _.GetString("ChangedPasswordSuccess"), _.GetString("ConfirmWarning"));

                    // After a successful change the stored session user is deleted, so the user
                    // has to sign in again from the login page pushed next.
                    using (var db = new DataAccess())
                    {
                        var logado = db.First<User>();
                        if (logado != null)
                        {
                            db.Delete(logado);
                        }
                        await Navigation.PushAsync(new Login());
                    }
                }
            }
        }
    }
}
