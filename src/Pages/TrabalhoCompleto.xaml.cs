/*
 * Loads one job's details from the API, shows them, and then enables the maps button that passes
 * those details on. The constructor starts GetJobDetails without waiting for it, so the labels
 * fill in after the response arrives and jobDetails stays null until then.
 */
using System;
using System.Collections.Generic;
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;

namespace App_Telemetria.Pages
{
    /// <summary>
    /// Detalhes de um trabalho da lista e acesso aos mapas dele
    /// </summary>
    public partial class TrabalhoCompleto : ContentPage
    {
        APIAccess api_access;
        TopperData topper;
        object idHardware;
        string starttime;
        JobDetailsData jobDetails;
        string address = App.Address;

        public TrabalhoCompleto(string starttime, object idHardware, APIAccess api_access, TopperData topper)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            this.starttime = starttime;
            this.idHardware = idHardware;
            this.api_access = api_access;
            this.topper = topper;

            GetJobDetails();
        }

        async void GetJobDetails()
        {
            try
            {
                // idHardware and starttime together form the job's path on the server.
                var client = new RestClient(address + "/v1/getJobDetails/" + idHardware + "/" + starttime);
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                IRestResponse response = await client.ExecuteAsync(request);

                string statusContent = response.Content;
                // A quoted "error" key in the body counts as a failure even when the status code
                // reports success.
                if (!response.IsSuccessful || statusContent.Contains("\"error\""))
                {
                    await DisplayAlert(_.GetString("Attention"), _.GetString("JobViewError"), _.GetString("ConfirmWarning"));
                    return;
                }

                var job = JsonConvert.DeserializeObject<List<JobDetails>>(response.Content);
                // Only the first detail entry is used; an empty list throws and ends in the catch.
                jobDetails = job[0].data[0];

                nomeTrabalhoLabel.Text = jobDetails.Nome_Trabalho;
                talhaoLabel.Text = jobDetails.Talhao;
                areaLabel.Text = jobDetails.Area_Feita + " ha";
                criacaoLabel.Text = jobDetails.Criacao.ToString();
                qtdeTanqueLabel.Text = jobDetails.Qtde_Tanque.ToString();

                // The button is enabled only after jobDetails is set, which lets Mapas_Clicked
                // read it without a null check.
                btnMapas.IsEnabled = true;
            }
            catch (Exception)
            {
                jobDetails = null;
                await DisplayAlert(_.GetString("Attention"), _.GetString("JobViewError"), _.GetString("ConfirmWarning"));
            }
        }

        //abre os mapas do trabalho
        async void Mapas_Clicked(object sender, EventArgs e)
        {
            // Besides the ids and tokens, the maps page gets the tank count, the connection
            // samples and Field_Start_Time from the loaded details.
            await Navigation.PushAsync(new MapasTrabalho(starttime, idHardware, api_access, topper, jobDetails.Qtde_Tanque, jobDetails.Connections, jobDetails.Field_Start_Time));
        }
    }
}
