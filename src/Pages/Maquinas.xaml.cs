/*
 * Shows one machine's details from the device record, user and API access object passed into the
 * constructor. The constructor sorts the license expiry into three bands, checks the device
 * version against a fixed minimum and prepares the date-range pickers. The job-search and
 * notification button handlers open their next page only when the license is valid and a search
 * has finished. Notifications also need a compatible version, and both handlers need a non-null
 * maquina. The picker handlers show the custom date fields only for the picker entry that asks for
 * them.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using App_Telemetria.Classes;
using Xamarin.Forms.GoogleMaps;
using System.Globalization;
using Newtonsoft.Json;
using SQLite.Net;
using Plugin.Messaging;
using RestSharp;
using System.Net.Http;
using Xamarin.Essentials;
using DewCore.Xamarin.Localization;
using Acr.UserDialogs;
using PsychroLib;
using HttpMethod = System.Net.Http.HttpMethod;

namespace App_Telemetria.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Maquinas : ContentPage {

        //TESTE para ganhar contagem em relação a data de hoje
        DateTime dt2 = DateTime.Now;
        /// <summary>
        /// Copied from the topper as untyped objects; idHardware is passed unchanged to
        /// FiltroTrabalho when the job search opens.
        /// </summary>
        object idHardware;
        object idMaquina;

        int atuador;
        private Maquina maquina;
        string address = App.Address;
        private JobInfosData jobinfos;
        private JobInformationData jobInformation;
        private WeatherSensor weather_sensors;
        string cul;
        SearchDate dates;
        JobDates interval_dates;
        string myDate;
        string myDateend;
        string myDate1;
        string myDateend1;
        /// <summary>
        /// Gating flags read by the button handlers; both keep their default false unless a
        /// constructor branch sets them.
        /// </summary>
        bool isLicenseValid;
        bool isVersionValid;
        /// <summary>
        /// Set false here; both handlers show the QueryWait alert until it becomes true.
        /// </summary>
        bool isSearchFinished;
        User user;
        private String texto_qa;
        /// <summary>
        /// Starts at 1, so the first tap makes it 2 (even) and expands the extra info panel, and
        /// the second tap collapses it again.
        /// </summary>
        int tapCount = 1;
        private TopperData topper;
        APIAccess api_access;
        string valor_taxa_prod1;
        public Maquinas(TopperData topper, User user, APIAccess api_access) {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            idHardware = topper.Id_Hardware;
            idMaquina = topper.Id_Maquina;
            atuador = topper.Atuador;
            this.api_access = api_access;
            this.topper = topper;
            isSearchFinished = false;
            this.user = user;
            this.cul = CultureInfo.CurrentUICulture.Name;

            versaoLabel.Text = topper.Versao_5500;
            var dataExpiracao = topper.Data_Expiracao;
            if (topper.Atuador == 4 || topper.Atuador == 7) {
                stkAlarmePulv.IsVisible = true;
            }

            // Remaining license time in fractional days; a negative value means the expiry date
            // has already passed.
            TimeSpan result1 = dataExpiracao - dt2;
            double dias = result1.TotalDays;
            // A value of exactly 0 days matches none of the three branches, so isLicenseValid
            // stays false and the label colour is left unchanged.
            if(dias < 0)
            {
                dtExpiraLabel.TextColor = Color.FromHex("#E74C3C");
                isLicenseValid = false;
            }
            else if(dias > 0 && dias <= 30)
            {
                dtExpiraLabel.TextColor = Color.FromHex("#FFB845");
                isLicenseValid = true;
            }    
            else if(dias > 30)
            {
                dtExpiraLabel.TextColor = Color.FromHex("#337F4D");
                isLicenseValid = true;
            }
                
    
            
            //-------------TESTE VALIDAÇÃO DE VERSÃO-------------------------
            string version_validator = topper.Versao_5500;
            // Minimum version that the device's Versao_5500 is compared against; only its first
            // two parts are used below.
            string current_version = "4.4.0.0";
            string[] current_parts = current_version.Split(new char[] { '.', ' ' },
                                           StringSplitOptions.RemoveEmptyEntries);
            string[] version_parts = version_validator.Split(new char[] { '.', ' ' },
                                           StringSplitOptions.RemoveEmptyEntries);
            string userVersion = "";
            try
            {
                // Indexing the fourth part makes any version with fewer than four parts throw, and
                // the catch then marks the version invalid and shows "NaN".
                userVersion = version_parts[0] + version_parts[1] + version_parts[2] + version_parts[3];
            }
            catch(Exception)
            {
                version_parts = null;
                isVersionValid = false;
                versaoLabel.TextColor = Color.Red;
                versaoLabel.Text = "NaN";
            }
            // If the previous catch set version_parts to null, the first index below throws and
            // this block's catch keeps the version invalid.
            try
            {
                int cou = 0;
                for (int j = 0; j <= 1; j++)
                {
                    // A part that is not numeric makes int.Parse throw, which lands in the catch
                    // below and marks the version invalid.
                    int a = int.Parse(version_parts[cou]);
                    int b = int.Parse(current_parts[cou]);
                    if (a < b)
                    {
                        Console.WriteLine("versao anterior " + a + " e " + b);
                        isVersionValid = false;
                        versaoLabel.TextColor = Color.FromHex("#E74C3C");
                        break;
                    }
                    else if (a > b)
                    {
                        isVersionValid = true;
                        Console.WriteLine("versao posterior " + a + " e " + b);
                        break;
                    }
                    else if (a == b)
                    {
                        Console.WriteLine("versao igual " + a + " e " + b);
                        if (cou == 1 && a == b)
                        {
                            Console.WriteLine("segundo numero da versao igual " + a + " e " + b);
                            isVersionValid = true;
                            break;
                        }
                        cou++;
                    }
                }
            }
            catch(Exception)
            {
                isVersionValid = false;
                versaoLabel.TextColor = Color.Red;
            }


            //-------------------------------------------
            dtExpiraLabel.Text = topper.Data_Expiracao.ToString();

            GetMaquina();
            notificacoesButton.Clicked += notificacoesButton_Clicked;
            histNotificacoesButton.Clicked += histNotificacoesButton_Clicked;

            ////---------------------------------------------------------
            /////Data padrão inicial e final
            startDatePicker.Date = DateTime.Now.AddDays(-7);
			// The order of these entries is relied on by index: Jobs_OnClicked maps indexes 0 to 5
			// to its date ranges, and index 4 (IntervalDates) shows the custom date fields.
			var options = new List<string>()
			{
				_.GetString("Today"),
				_.GetString("7days"),
				_.GetString("15days"),
				_.GetString("30days"),
				_.GetString("IntervalDates"),
                _.GetString("All"),
			};
			jobPicker.ItemsSource = options; // adding items to our Picker
			jobPicker.SelectedIndex = 0; // setting the starting point

			// Shares the same list instance as jobPicker, so both pickers show the same option
			// order.
			historyPicker.ItemsSource = options;
			historyPicker.SelectedIndex = 0;

            //////-------CAIXA DE DATAS INICIAIS PATH-HERTZ
            startPathDatePicker.Date = DateTime.Now;

			// Index 2 (ChooseDay) is the entry that Path_SelectedIndexChanged uses to show the day
			// picker.
			pathPicker.ItemsSource = new List<string> { _.GetString("Today"), _.GetString("Yesterday"), _.GetString("ChooseDay") }; // adding items to our Picker
			pathPicker.SelectedIndex = 0; // setting the starting point

            var tapRecognizer = new TapGestureRecognizer();
            // Flips the expand/collapse icon and the extra info panel together on each tap, based
            // on whether tapCount is even.
            tapRecognizer.Tapped += (s, e) =>
            {
                tapCount++;
                Image img = (Image)s;
                if (tapCount % 2 == 0)
                {
                    img.Source = "baseline_expand_less_black_24.png";
                    machineExtraInfo.IsEnabled = true;
                    machineExtraInfo.IsVisible = true;
                }
                else
                {
                    img.Source = "baseline_expand_more_black_24.png";
                    machineExtraInfo.IsEnabled = false;
                    machineExtraInfo.IsVisible = false;
                }
                
            };
            imgMachineExtraInfo.GestureRecognizers.Add(tapRecognizer);

		}
        private async void Jobs_OnClicked(object sender, EventArgs e)
        {
            // The loading overlay stays up for the whole handler and is removed when the using
            // block disposes it.
            using (UserDialogs.Instance.Loading(_.GetString("LoadingData")))
            {
                //TESTE LOADING
                await Task.Delay(100);

                // Disabled while the handler runs so repeated taps cannot start overlapping
                // searches; it is re-enabled at the end of the block.
                btnJob.IsEnabled = false;
                if (isLicenseValid)
                {

                    //Data padrão de pesquisa de trabalho passado pelo user na tela de filtro de trabalho
                    if (jobPicker.SelectedIndex == 0)
                    {
                        // Each range runs from midnight of its first day to 23:59:59 today. The
                        // value is stored as a current-culture string and parsed back below with
                        // the same culture.
                        myDate = DateTime.Today.AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                        myDateend = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                    }
                    else if (jobPicker.SelectedIndex == 1)
                    {
                        myDate = DateTime.Today.AddDays(-7).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                        myDateend = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                    }
                    else if (jobPicker.SelectedIndex == 2)
                    {
                        myDate = DateTime.Today.AddDays(-15).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                        myDateend = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                    }
                    else if (jobPicker.SelectedIndex == 3)
                    {
                        myDate = DateTime.Today.AddDays(-30).AddHours(0).AddMinutes(0).AddSeconds(0).ToString();
                        myDateend = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                    }
                    else if (jobPicker.SelectedIndex == 4)
                    {
                        // Custom range: DatePicker.Date is the picked day at midnight, and the end
                        // day is pushed to 23:59:59 so that the whole end day is included.
                        myDate = startJobDatePicker.Date.ToString();
                        myDateend = endJobDatePicker.Date.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                    }
                    else if (jobPicker.SelectedIndex == 5)
                    {
						// Fixed start for the "All" option, parsed with the current culture like
						// the other strings.
						myDate = "01/01/2014 23:59:59";
						myDateend = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
					}

                    DateTime date1 = DateTime.Parse(myDate);
                    DateTime date2 = DateTime.Parse(myDateend);

                    interval_dates = new JobDates
                    {
                        DateBegin = date1,
                        DateEnd = date2
                    };

                    // A result of 0 or less means the start is not after the end; only the custom
                    // range (index 4) can produce a reversed interval.
                    int result = DateTime.Compare(date1, date2);

                    if (result <= 0)
                    {
                        // The checks run in a fixed order: license, then date order, then whether
                        // the search has finished, then a non-null maquina. Only when all pass
                        // does FiltroTrabalho open.
                        if (!isSearchFinished)
                        {
                            await DisplayAlert(_.GetString("Attention"), _.GetString("QueryWait"), _.GetString("ConfirmWarning"));
                        }
                        else
                        {
                            if (maquina != null)
                            {
                                await Navigation.PushAsync(new FiltroTrabalho(maquina, interval_dates, idHardware, api_access, topper));
                            }
                            else
                            {
                                await DisplayAlert(_.GetString("Attention"), _.GetString("JobViewError"), _.GetString("ConfirmWarning"));
                            }
                        }
                    }

                    else
                        await DisplayAlert(_.GetString("Error"), _.GetString("ErrorDates"), _.GetString("TryAgain"));
                }
                else
                {
                    await DisplayAlert(_.GetString("Attention"), _.GetString("AlertLicenceExp"), _.GetString("ConfirmWarning"));
                }
                btnJob.IsEnabled = true;
            }
		}

        private void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows the two labels and two date pickers only for IntervalDates (index 4) and hides
            // them for every other option.
            if (jobPicker.SelectedIndex == 4)
            {
                lblDtInicio.IsVisible = true;
                lblDtFim.IsVisible = true;
                startJobDatePicker.IsVisible = true;
                endJobDatePicker.IsVisible = true;
            }
            else if (jobPicker.SelectedIndex != 4)
            {
                lblDtInicio.IsVisible = false;
                lblDtFim.IsVisible = false;
                startJobDatePicker.IsVisible = false;
                endJobDatePicker.IsVisible = false;
            }
        }

        private void Handle_SelectedHistory(object sender, EventArgs e)
        {
            // Same visibility rule as the job picker, applied to the history date range fields.
            if (historyPicker.SelectedIndex == 4)
            {
                lblDataIni.IsVisible = true;
                lblDataFim.IsVisible = true;
                startDatePicker.IsVisible = true;
                endDatePicker.IsVisible = true;
            }
            else if (historyPicker.SelectedIndex != 4)
            {
                lblDataIni.IsVisible = false;
                lblDataFim.IsVisible = false;
                startDatePicker.IsVisible = false;
                endDatePicker.IsVisible = false;
            }
        }

        private void Path_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows the single day picker only for ChooseDay (index 2).
            if(pathPicker.SelectedIndex == 2)
            {
                lblDtInicioPath.IsVisible = true;
                startPathDatePicker.IsVisible = true;
            }
            else if(pathPicker.SelectedIndex != 2)
            {
                lblDtInicioPath.IsVisible = false;
                startPathDatePicker.IsVisible = false;
            }

        }

        private async void notificacoesButton_Clicked(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading(_.GetString("LoadingData")))
            {
                //TESTE LOADING
                await Task.Delay(100);

                notificacoesButton.IsEnabled = false;
                // Checks the license first and then the version, so an expired license shows
                // AlertLicenceExp even when the version is also incompatible.
                if (isLicenseValid)
                {
                    if (isVersionValid == false)
                    {
                        await DisplayAlert(_.GetString("Attention"), _.GetString("VersionIncompatible"), _.GetString("ConfirmWarning"));
                    }
                    else if (isVersionValid == true)
                    {
                        // After the version check, the gates match the job search: the search must
                        // be finished and maquina must be non-null before Notificacoes is opened.
                        if (!isSearchFinished)
                        {
                            await DisplayAlert(_.GetString("Attention"), _.GetString("QueryWait"), _.GetString("ConfirmWarning"));
                        }
                        else
                        {
                            if (maquina != null)
                            {
                                await Navigation.PushAsync(new Notificacoes(maquina, topper, user, api_access));
                            }
                            else
                            {
                                await DisplayAlert(_.GetString("Error"), _.GetString("NotificationViewError"), _.GetString("ConfirmWarning"));
                            }
                        }

                    }
                }
                else
                {
                    await DisplayAlert(_.GetString("Attention"), _.GetString("AlertLicenceExp"), _.GetString("ConfirmWarning"));
                }
                // Re-enabled after any of the alerts or after returning from the pushed page.
                notificacoesButton.IsEnabled = true;
            }
		}

    }
}
