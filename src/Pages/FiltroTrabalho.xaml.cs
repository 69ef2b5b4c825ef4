/*
 * Fetches the jobs a machine ran between two dates from a REST endpoint and shows each job as a
 * tappable card; tapping a card opens TrabalhoCompleto for that job. The constructor stores the
 * machine, the interval and the credentials, turns both interval ends into 14-digit yyyyMMddHHmmss
 * strings and starts GetJobsList without awaiting it. GetJobsList builds the request URL from
 * those strings and api_access, then adds one card per returned job to jobsList. Each card's
 * AutomationId carries the job's creation time in the same 14-digit layout, and OnTapJobGrid reads
 * it back and forwards it with idHardware, api_access and topper to the detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App_Telemetria.Classes;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App_Telemetria.Pages
{
    public partial class FiltroTrabalho : ContentPage
    {
        APIAccess api_access;
        Maquina maquina;
        JobDates interval_dates;
        /// <summary>
        /// Overwritten on every loop pass in GetJobsList, so after the loop it holds only the last
        /// job that was processed.
        /// </summary>
        ListOfJobs trabalho;
        int id_Maquina;
        /// <summary>
        /// Both ends of the interval are kept as formatted strings because they are used directly
        /// as URL path segments.
        /// </summary>
        string dt_inicio;
        string dt_fim;
        /// <summary>
        /// Not read on this page; it is only passed on to TrabalhoCompleto when a card is tapped.
        /// </summary>
        object idHardware;
        TopperData topper;
        /// <summary>
        /// Read from App.Address once, when the page object is created, so a later change to
        /// App.Address does not reach this page.
        /// </summary>
        string address = App.Address;

        public FiltroTrabalho(Maquina maquina, JobDates interval_dates, object idHardware, APIAccess api_access, TopperData topper)
        {
            InitializeComponent();
            (Application.Current.MainPage as NavigationPage).BarBackgroundColor = Color.FromHex("#337F4D");
            (Application.Current.MainPage as NavigationPage).BarTextColor = Color.FromHex("#FCFCFC");
            // An empty title here removes the text beside the back arrow on pages pushed from this
            // one, such as TrabalhoCompleto.
            NavigationPage.SetBackButtonTitle(this, "");
            this.api_access = api_access;
            this.maquina = maquina;
            this.interval_dates = interval_dates;
            this.idHardware = idHardware;
            this.topper = topper;
            id_Maquina = maquina.Id_Maquina;
            // The custom format gives 14 zero-padded digits: four for the year, then month, day,
            // hour on the 24-hour clock, minute and second.
            dt_inicio = interval_dates.DateBegin.ToString("yyyyMMddHHmmss");
            dt_fim = interval_dates.DateEnd.ToString("yyyyMMddHHmmss");

            // A constructor cannot await, so the request runs in the background and the page
            // appears with the activity indicator spinning until it completes.
            GetJobsList();
        }

        async void GetJobsList()
        {
            waitActivityIndicator.IsRunning = true;
            // The URL has the form address/v2/getJobsList/{machine id}/{begin}/{end}/, including
            // the trailing slash.
            var client = new RestClient(address + "/v2/getJobsList/" + id_Maquina +"/"+ dt_inicio + "/" + dt_fim + "/");
            // RestSharp reads this timeout in milliseconds, so the request is given up after 10
            // seconds.
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            // All three tokens from api_access are sent as headers on every request.
            request.AddHeader("x-access-token", api_access.X_access_token);
            request.AddHeader("refresh_Token", api_access.refresh_Token);
            request.AddHeader("x-access-token-client", api_access.x_access_token_client);
            IRestResponse response = await client.ExecuteAsync(request);
            string statusContent = response.Content;
            // A failed HTTP call and a successful call whose body contains the quoted text "error"
            // are handled the same way: the no-jobs message appears and the spinner stops.
            if (!response.IsSuccessful || statusContent.Contains("\"error\""))
            {
                noJobs.IsVisible = true;
                waitActivityIndicator.IsRunning = false;
            }
            else
            {
                // Expects a JSON array whose first element has a data list of jobs; only jobs[0]
                // is read.
                var jobs = JsonConvert.DeserializeObject<List<JobsList>>(response.Content);
                jobslisted.IsVisible = true;
                // The list area is shown in every success case, and the no-jobs message is also
                // shown when data is empty.
                noJobs.IsVisible = jobs[0].data.Count == 0;
                waitActivityIndicator.IsRunning = false;
                 
                foreach(var job in jobs[0].data)
                {
                    try
                    {
                        trabalho = new ListOfJobs()
                        {
                            Nome_Trabalho = job.Nome_Trabalho,
                            Descricao = job.Descricao,
                            Area_Feita = job.Area_Feita,
                            Criacao = job.Criacao
                        };
                        // These steps zero-pad each part of the creation time by hand so that
                        // starttime matches the 14-digit layout of dt_inicio. For example, month 3
                        // becomes "03" and hour 14 stays "14"; the year is not padded.
                        string ano = job.Criacao.Year.ToString();
                        string mes = job.Criacao.Month.ToString();
                        string new_mes = "";
                        if (mes.Length == 1)
                        {
                            new_mes = "0" + mes;
                        }
                        else
                        {
                            new_mes = mes;
                        }
                        string new_dia = "";
                        string dia = job.Criacao.Day.ToString();
                        if (dia.Length == 1)
                        {
                            new_dia = "0" + dia;
                        }
                        else
                        {
                            new_dia = dia;
                        }
                        string new_hour = "";
                        string horas = job.Criacao.Hour.ToString();
                        if (horas.Length == 1)
                        {
                            new_hour = "0" + horas;
                        }
                        else
                        {
                            new_hour = horas;
                        }
                        string new_minutes = "";
                        string minutos = job.Criacao.Minute.ToString();
                        if (minutos.Length == 1)
                        {
                            new_minutes = "0" + minutos;
                        }
                        else
                        {
                            new_minutes = minutos;
                        }
                        string new_seconds = "";
                        string segundos = job.Criacao.Second.ToString();
                        if (segundos.Length == 1)
                        {
                            new_seconds = "0" + segundos;
                        }
                        else
                        {
                            new_seconds = segundos;
                        }

                        string starttime = ano + new_mes + new_dia + new_hour + new_minutes + new_seconds;


                        StackLayout stack = new StackLayout();
                        // Each card has three auto-height rows (area, job, time) and star columns
                        // in a 15:60:25 ratio: icons, text and the area box. AutomationId holds
                        // starttime, which is the only job key the tap handler receives.
                        Grid grid = new Grid
                        {
                            Margin = new Thickness(10, 13, 10, 0),
                            RowSpacing = 8,
                            Padding = 10,
                            BackgroundColor = Color.FromHex("#F8F8F8"),
                            ColumnSpacing = 0,
                            AutomationId = starttime,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            RowDefinitions =
                            {
                                new RowDefinition {
                                    Height = GridLength.Auto
                                },
                                new RowDefinition {
                                    Height = GridLength.Auto
                                },
                                new RowDefinition {
                                    Height = GridLength.Auto
                                }
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) }
                            }
                        };
                        // This constructor passes the tapped view to the handler, so OnTapJobGrid
                        // receives this grid and can read its AutomationId.
                        var tapGestureRecognizer = new TapGestureRecognizer(OnTapJobGrid);
                        grid.GestureRecognizers.Add(tapGestureRecognizer);



                        Image ic_field = new Image
                        {
                            Margin = 5,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            Source = "ic_field_black.png"
                        };
                        grid.Children.Add(ic_field, 0, 0);


                        Label nome_talhao = new Label
                        {
                            Text = trabalho.Descricao,
                            FontSize = 16,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                       

                        };
                        grid.Children.Add(nome_talhao, 1, 0);


                        Image ic_job = new Image
                        {
                            Margin = 5,
                            HeightRequest = 20,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,

                            WidthRequest = 20,
                            Source = "ic_work.png"
                        };
                        grid.Children.Add(ic_job, 0, 1);


                        Label nome_trabalho = new Label
                        {
                            Text = trabalho.Nome_Trabalho,
                            FontSize = 16,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                        };
                        grid.Children.Add(nome_trabalho, 1, 1);


                        Image ic_time = new Image
                        {
                            Margin = 5,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            Source = "ic_clock.png"
                        };
                        grid.Children.Add(ic_time, 0, 2);


                        // ToString follows the current culture, and Replace turns every space into
                        // " - ", including any space inside the culture's time part.
                        Label criacao = new Label
                        {
                            Text = trabalho.Criacao.ToString().Replace(" "," - "),
                            FontSize = 16,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center
                        };
                        grid.Children.Add(criacao, 1, 2);

                        // Only the text before the first '.' is displayed, with no rounding, so
                        // "12.75" shows as "12 ha"; a value without a dot is shown whole. A null
                        // Area_Feita throws and is handled by the catch below.
                        string[] qtde = trabalho.Area_Feita.Split('.');
                        FormattedString formattedString = new FormattedString();
                        formattedString.Spans.Add(new Span { Text=qtde[0], FontSize = 22,BackgroundColor= Color.FromHex("#EBEBEB"),FontAttributes= FontAttributes.Bold });
                        formattedString.Spans.Add(new Span { Text=" ha", BackgroundColor = Color.FromHex("#EBEBEB"),FontSize=12 });
                        Label area_aplicada = new Label 
                        { 
                            FormattedText = formattedString,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center                           
                        };
                        // The -10 margin cancels the grid's padding of 10, so the gray box fills
                        // column 2 to the card's edges across all three rows. It is added before
                        // the area label so the label is drawn on top.
                        BoxView boxview_gray = new BoxView 
                        {
                            BackgroundColor = Color.FromHex("#EBEBEB"),
                            HorizontalOptions = LayoutOptions.FillAndExpand, 
                            VerticalOptions = LayoutOptions.FillAndExpand, 
                            Margin = -10
                        };
                        Grid.SetColumn(boxview_gray, 2);
                        Grid.SetRowSpan(boxview_gray, 3);
                        grid.Children.Add(boxview_gray);
                        grid.Children.Add(area_aplicada, 2, 1);
                        stack.Children.Add(grid);
                        // Cards are appended in the order of the response, each wrapped in its own
                        // StackLayout.
                        jobsList.Children.Add(stack);
                        waitActivityIndicator.IsRunning = false;
                    }
                    catch (Exception)
                    {
                        // Any exception while building a card shows a localized alert, and break
                        // skips the remaining jobs; cards already added stay visible.
                        await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Attention"), DewCore.Xamarin.Localization._.GetString("ErrorGenericSearch"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
                        waitActivityIndicator.IsRunning = false;
                        break;
                    }
                   
                }
                
            }
        }

        /// <summary>
        /// Opens the detail page for the tapped card, using the creation timestamp stored in the
        /// grid's AutomationId as the job key. PushAsync is not awaited, so the handler returns
        /// immediately.
        /// </summary>
        private void OnTapJobGrid(View view, object parameter)
        {
            string id_grid = view.AutomationId;
            Navigation.PushAsync(new TrabalhoCompleto(id_grid, idHardware, api_access, topper));
        }
    }


}
