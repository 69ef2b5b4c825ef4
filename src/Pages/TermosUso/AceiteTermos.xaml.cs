using System;
using App_Telemetria.Classes;
using App_Telemetria.Pages.TabbedPageBottom;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;

namespace App_Telemetria.Pages.TermosUso
{
    /// <summary>
    /// Aceite dos termos de uso no primeiro acesso
    /// </summary>
    public partial class AceiteTermos : ContentPage
    {
        User user;
        string address = App.Address;

        public AceiteTermos(User user)
        {
            InitializeComponent();
            this.user = user;
        }

        async void AceitarTermos(object sender, EventArgs e)
        {
            // The button is disabled so repeated taps cannot send the acceptance twice. It is
            // re-enabled only when the request fails.
            aceiteButton.IsEnabled = false;
            // The time is local and on a 24-hour clock. The quoted colons stay ':' whatever the
            // culture's time separator.
            string data_hora_aceite = DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss");
            string jsonRequestString = JsonConvert.SerializeObject(new { id_usuario = user.Id_Usuario, data_hora_aceite });

            //usuário ainda não tem os tokens da API: sem cabeçalhos, como o login
            var client = new RestClient(address + "/v1/putAceite/");
            client.Timeout = 10000;
            var request = new RestRequest(Method.PUT);
            request.AddJsonBody(jsonRequestString);
            IRestResponse response = await client.ExecuteAsync(request);

            // An unsuccessful status or any "error" text in the body is treated as a failure.
            if (!response.IsSuccessful || response.Content.Contains("error"))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("UnexpectedError"), _.GetString("TryAgain"));
                aceiteButton.IsEnabled = true;
                return;
            }

            // The local user is marked as accepted only after the server confirms.
            user.Aceito = "S";
            user.Data_Hora_Aceite = data_hora_aceite;

            //usuário lembrado fica guardado já com o aceite
            using (var db = new DataAccess())
            {
                // The stored user is rewritten only when it is this same user. When nothing is
                // stored, First returns null and the comparison is false.
                if (db.First<User>()?.Id_Usuario == user.Id_Usuario)
                {
                    db.Inserir(user);
                }
            }

            //abas no lugar desta página, como depois de um login normal
            Navigation.InsertPageBefore(new TabbedPageMain(user), this);
            await Navigation.PopAsync();
        }
    }
}
