/*
 * Shows a user's machines in a list, opens a detail page when a row is tapped, and filters rows by
 * their Apelido as the search text changes. Pull-to-refresh calls the v4 getTopper endpoint with
 * the three access tokens and rebuilds each row with a status text and background color. Rows
 * whose last update is over 15 minutes old count as offline; otherwise the Status code decides.
 * The refreshed list replaces both the displayed source and allListToppers, so later searches
 * filter the new data.
 */
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace App_Telemetria.Pages.TabbedPageBottom
{
    /// <summary>
    /// Página de listagem das máquinas (toppers)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopperPage : ContentPage
    {
        User user;
        TopperData listToppers;
        APIAccess api_access;
        TopperData topperv2;
        string address = App.Address;
        /// <summary>
        /// Full unfiltered list that the search filters from; pull-to-refresh replaces it.
        /// </summary>
        List<TopperData> allListToppers = new List<TopperData>();

        /// <summary>
        /// Reference time for the offline check, reset after every API response so all rows in one
        /// refresh compare against the same instant.
        /// </summary>
        DateTime dt_atual = DateTime.Now;

        /// <summary>
        /// Construtor da página Machines
        /// </summary>
        /// <param name="user">Objeto User</param>
        /// <param name="listToppers">Lista dos dados dos topper</param>
        public TopperPage(User user, List<TopperData> listToppers, APIAccess api_access)
        {
            InitializeComponent();
            this.user = user;
            this.api_access = api_access;
            // Keeps the caller's list instance as the initial search source until the first
            // refresh.
            allListToppers = listToppers;

            listTopper.ItemsSource = allListToppers;

            listTopper.ItemTapped += async (sender, e) =>
            {
                using (UserDialogs.Instance.Loading(_.GetString("LoadingData")))
                {
                    // Waits 100 ms while the loading dialog is open, before pushing the Maquinas
                    // page.
                    await Task.Delay(100);
                    TopperData topper = e.Item as TopperData;
                    await Navigation.PushAsync(new Maquinas(topper, user, api_access));
                    ((ListView)sender).SelectedItem = null;
                }
            };
        }

        /// <summary>
        /// GetToppersAPIv2 catches its own exceptions, so EndRefresh is reached on success and on
        /// failure.
        /// </summary>
        private async void Handle_Refreshing(object sender, System.EventArgs e)
        {
            await GetToppersAPIv2();
            listTopper.EndRefresh();
        }

        /// <summary>
        /// Replaces the list only if every returned row builds; any failure shows an alert and
        /// keeps the current list.
        /// </summary>
        async Task GetToppersAPIv2()
        {
            try
            {
                //Chamada do V4 API
                var client = new RestClient(address + "/v4/getTopper/" + user.Id_Usuario);
                // RestSharp timeout in milliseconds, so 10 seconds.
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("x-access-token", api_access.X_access_token);
                request.AddHeader("refresh_Token", api_access.refresh_Token);
                request.AddHeader("x-access-token-client", api_access.x_access_token_client);
                // Sends an empty text/plain body with the GET request.
                request.AddParameter("text/plain", "", ParameterType.RequestBody);
                IRestResponse response = await client.ExecuteAsync(request);
                // Timestamp taken after the response arrives, not before the request.
                dt_atual = DateTime.Now;

                //Popula Lista com o Json do Método da API1/v4/getTopper (responseAPIv2) 
                List<Topperv2> _toppers = JsonConvert.DeserializeObject<List<Topperv2>>(response.Content);

                //cria uma lista auxiliar da apresentação dos Toppers
                List<TopperData> toppers = new List<TopperData>();
                // Reads only the first element's data; an empty array or unparsable content throws
                // here and reaches the outer catch, which shows TopperQueryError.
                foreach (TopperData _topper in _toppers[0].data)
                {
                    // A failure on any single row aborts the whole refresh with a
                    // DataInconsistency alert, and earlier rows are discarded.
                    try
                    {
                        //cria o json do topperview
                        topperv2 = new TopperData()
                        {
                            Id_Hardware = _topper.Id_Hardware,
                            Id_Maquina = _topper.Id_Maquina,
                            Dono = _topper.Dono,
                            Versao_5500 = _topper.Versao_5500,
                            //ADaptação do nme Local para Apelido 
                            Apelido = _topper.Apelido,
                            Data_Expiracao = _topper.Data_Expiracao,
                            Status = _topper.Status,
                            //Ultima interacao do topper
                            Ultima_Atualizacao = _topper.Ultima_Atualizacao,
                            //Fuso Horario Maquina
                            Fuso_Horario = _topper.Fuso_Horario,
                            Atuador = _topper.Atuador,
                            Modelo_Maquina = _topper.Modelo_Maquina,
                            CorDeFundo = "",
                            Texto_Status = ""
                        };

                        //atualização da aba - on/off/mov
                        TimeSpan diff = dt_atual - _topper.Ultima_Atualizacao;
                        // Example: last update 20 minutes ago gives 20 > 15, so offline; exactly
                        // 15 minutes is not over the limit, so Status is checked.
                        double minutes = diff.TotalMinutes;
                        if (minutes > 15)
                        {
                            topperv2.CorDeFundo = "#808080";
                            topperv2.Texto_Status = _.GetString("Offline");
                        }
                        else
                        {
                            // Status codes other than "0", "1" or "2" keep the empty color and
                            // text.
                            if (_topper.Status == "0")
                            {
                                topperv2.CorDeFundo = "#008000";
                                topperv2.Texto_Status = _.GetString("Working");
                            }
                            if (_topper.Status == "1")
                            {
                                topperv2.CorDeFundo = "#ff3333";
                                topperv2.Texto_Status = _.GetString("Stopped");
                            }
                            if (_topper.Status == "2")
                            {
                                topperv2.CorDeFundo = "#1e90ff";
                                topperv2.Texto_Status = _.GetString("Moving");
                            }
                        }

                        //Adiciona o json do topperview na lista para verificar qual cor será colocada
                        toppers.Add(topperv2);
                    }
                    catch (Exception)
                    {
                        await DisplayAlert(_.GetString("Attention"), _.GetString("DataInconsistency"), _.GetString("ConfirmWarning"));
                        return;
                    }
                }

                //adiciona a lista preenchida ao topper view
                listTopper.ItemsSource = toppers;
                // Keeps the search source in step with the rows just shown.
                allListToppers = toppers;
            }
            catch (Exception)
            {
                await DisplayAlert(_.GetString("Attention"), _.GetString("TopperQueryError"), _.GetString("ConfirmWarning"));
            }
        }

        /// <summary>
        /// Filters the rows currently held in allListToppers, so matches come from the latest
        /// refresh.
        /// </summary>
        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string texto = TextoSearchBar.Text;

            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Case-insensitive substring match on Apelido using the search bar's text; for
                // example "ab" matches "Cabo".
                listTopper.ItemsSource = allListToppers.Where(x => x.Apelido.ToLower().Contains(texto.ToLower()));
            }
            else
            {
                // Empty or whitespace-only text restores the full list.
                listTopper.ItemsSource = allListToppers;
            }
        }
    }
}
