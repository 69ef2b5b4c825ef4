/*
 * Builds the home tab for a signed-in user: a header with the user's name and today's date, a
 * daily tip, and one card per device summarising its notification counts, all fetched from the
 * REST API at App.Address. The constructor picks a date format and a tip language from the current
 * UI culture, then starts GetTips and, when both the API tokens and the session token exist,
 * GetNotificationsResumeV2; reload repeats the notification fetch. Each card's icons carry an
 * AutomationId of the form Prefix_index. The five tap handlers split that id to look up
 * listNotifications by index and open HistNotificacoes for that machine over today's full day. So
 * listNotifications and the card stack must stay in step: they are cleared together and filled in
 * the same order. A connectivity subscription toggles an offline banner.
 */
using App_Telemetria.Classes;
using DewCore.Xamarin.Localization;
using PsychroLib;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App_Telemetria.Pages.TabbedPageBottom
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Base URL for every request on this page; each endpoint path is appended to it.
		/// </summary>
		private string address = App.Address; //PROD
		/// <summary>
		/// Date pattern for the header, chosen once in the constructor from the UI culture and
		/// reused by reload.
		/// </summary>
		string format_dt;
		/// <summary>
		/// Start and end of the history window as text, rewritten by every tap handler before being
		/// parsed back into DateTime values.
		/// </summary>
		string myDate1;
		string myDateend1;
		DateTime dt_atual = DateTime.Now;
		/// <summary>
		/// Parsed summaries in display order; an entry's index equals its NotificationId and the
		/// number embedded in its icons' AutomationId, which the tap handlers rely on.
		/// </summary>
		List<NotificationsSummaryData> listNotifications = new List<NotificationsSummaryData>();
		List<Tip> dicasList = new List<Tip>();
		User user;
		Token token;
		string cul;
		/// <summary>
		/// Machine and date range of the most recent tap, rebuilt each time a history page is
		/// opened.
		/// </summary>
		SearchDate dates;
		Maquina maquina;
		public string langTip;
		APIAccess api_access;
		/// <summary>
		/// Stores the session objects before anything reads them: GetTips and the notification
		/// fetch both use api_access, and the tap handlers later pass user and api_access on.
		/// </summary>
		public HomePage(User user, Token token, APIAccess api_access)
		{
			
			InitializeComponent();
			
			this.user = user;
			this.token = token;
			this.api_access = api_access;
			
			// Default is day/month/year with slashes; the checks below are substring matches on
			// the culture name, so a later match overrides an earlier one.
			format_dt = "dd/MM/yyyy";
			cul = CultureInfo.CurrentUICulture.Name;
			
			if (cul.Contains("en")) {
				format_dt = "MM/dd/yyyy"; //MES/DIA/ANO
			}
			if (cul.Contains("ru"))
			{
				format_dt = "dd.MM.yyyy"; //DIA/MES/ANO
			}


			usernameLabel.Text = user.Nome;

			// Formatting with the invariant culture keeps the separators in format_dt literal, so
			// day 5 of month 3 shows as 03/05 under en and 05.03 under ru, whatever the device's
			// own separator.
			txtResumoDiario.Text = _.GetString("TotalNotification") + dt_atual.ToString(format_dt, CultureInfo.InvariantCulture);

			// Both loaders are async void and not awaited, so the constructor returns at once and
			// the tip and cards appear when their responses arrive; the notification fetch is
			// skipped when either session object is missing.
			GetTips();
			if(api_access != null && token != null)
			{
				GetNotificationsResumeV2();
			}
			
			// The handler runs only when connectivity changes, so the banner keeps its XAML state
			// until the first change.
			Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
		}

		/// <summary>
		/// Shows the notConnected banner for any access level other than full Internet, including
		/// local-only, constrained and unknown.
		/// </summary>
		protected void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			var access = e.NetworkAccess;
			if (access == NetworkAccess.Internet)
			{
				notConnected.IsVisible = false;
			}
			else
			{
				notConnected.IsVisible = true;
			}

		}


		/// <summary>
		/// Refresh handler: empties the cards and the list at once so stale data disappears, moves
		/// the header to the current date, and fetches the summaries again under the same null
		/// check as the constructor.
		/// </summary>
		async void reload(System.Object sender, System.EventArgs e)
		{
			myDailyAlarms.Children.Clear();
			listNotifications.Clear();
			DateTime new_date = DateTime.Now;
			txtResumoDiario.Text = _.GetString("TotalNotification") + new_date.ToString(format_dt, CultureInfo.InvariantCulture);

			if(api_access != null && token != null)
			{
				GetNotificationsResumeV2();
			}

		}

		/// <summary>
		/// Picks the tip language from the culture name; the checks run in order so the last match
		/// wins, e.g. pt-BR gives pt, and a culture matching none leaves lang empty, giving a URL
		/// ending in /v3/getDicas/.
		/// </summary>
		async void GetTips()
		{
			string lang = "";
			if (cul.Contains("en"))
			{
				lang = "en";
			}
			if (cul.Contains("es"))
			{
				lang = "es";
			}
			if (cul.Contains("ru"))
			{
				lang = "ru";
			}
			if (cul.Contains("pt"))
			{
				lang = "pt";
			}
			try
			{
				var client = new RestClient(this.address + "/v3/getDicas/"+ lang );
				
				// Timeout is in milliseconds, ten seconds here; the notification request uses the
				// same value.
				client.Timeout = 10000;
				var request = new RestRequest(Method.GET);
				// All three API tokens travel as headers; the notification request sends the same
				// set.
				request.AddHeader("x-access-token", this.api_access.X_access_token);
				request.AddHeader("refresh_Token", this.api_access.refresh_Token);
				request.AddHeader("x-access-token-client", this.api_access.x_access_token_client);
				request.AddParameter("text/plain", "", ParameterType.RequestBody);
				IRestResponse response = await client.ExecuteAsync(request);
				// Only the first element's text is shown; an empty list, a null body or unparsable
				// JSON throws and is handled below.
				List<Tips> dica = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Tips>>(response.Content);
				
				this.dicas.Text = dica[0].data.Texto;
			}
			catch (Exception es)
			{
				Console.WriteLine(es);
				// Any failure in building, sending or reading the request, including a null
				// api_access, leaves a dash placeholder instead of the tip.
				this.dicas.Text = " - ";
			}

		}

		//Processa do banco de dados as últimas notificações
		async void GetNotificationsResumeV2()
		{
			// The user id and the token's IdUser become path segments, e.g. user 12 gives
			// /v2/getDeviceNotificationsResume/12/ followed by IdUser and a trailing slash.
			var homeRequest = new HomeRequest
			{

				id = this.user.Id_Usuario.ToString(),
				token = this.token.IdUser
			};
			var client = new RestClient(this.address + "/v2/getDeviceNotificationsResume/" + homeRequest.id + "/" + homeRequest.token + "/");
			client.Timeout = 10000;
			var request = new RestRequest(Method.GET);
			request.AddHeader("x-access-token", this.api_access.X_access_token);
			request.AddHeader("refresh_Token", this.api_access.refresh_Token);
			request.AddHeader("x-access-token-client", this.api_access.x_access_token_client);
			request.AddParameter("text/plain", "", ParameterType.RequestBody);
			IRestResponse response = await client.ExecuteAsync(request);
			//dois recarregamentos seguidos: só a última resposta fica na tela
			listNotifications.Clear();
			myDailyAlarms.Children.Clear();

			string statusContent = response.Content;

			// A failed status, or any body containing the substring error, is treated as having no
			// notifications; the page stays empty because both collections were just cleared.
			if (!response.IsSuccessful || statusContent.Contains("error"))
			{
				Console.WriteLine("Sem notificações");
				return;
			}
			else{
				// Only the data list of the first summary is rendered, one card per entry.
				List<NotificationsSummary> total_notificacoes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NotificationsSummary>>(response.Content);

				// Running position of the entry, stamped into NotificationId and into every
				// AutomationId of its card.
				var notification_id = 0;

				foreach (NotificationsSummaryData hist_notif in total_notificacoes[0].data)
				{
					try
					{
						// Copies the displayed fields into a new object so that the stored
						// NotificationId matches this card's position.
						var notificacao = new NotificationsSummaryData
						{
							Id_Hardware = hist_notif.Id_Hardware,
							Id_Maquina = hist_notif.Id_Maquina,
							Apelido = hist_notif.Apelido,
							Dispositivo = hist_notif.Dispositivo,
							Temperatura = hist_notif.Temperatura,
							Oleo_Hidraulico = hist_notif.Oleo_Hidraulico,
							Velocidade = hist_notif.Velocidade,
							Transpasse = hist_notif.Transpasse,
							Horas_Maquina = hist_notif.Horas_Maquina,
							NotificationId = notification_id

						};

						// Added before the card is built, so if building the card throws, the list
						// still holds the entry and later indices stay aligned.
						listNotifications.Add(notificacao);



						var stack = new StackLayout { BackgroundColor = Color.White };

						// Three rows (nickname, icons with badges, captions) by eleven equal
						// columns: each metric's icon sits in an even column from 0 to 8, its
						// badge in the odd column to its right, and its caption spans both.
						var grid = new Grid { Margin = new Thickness(5), RowSpacing = 0, ColumnSpacing = 0 };
						grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
						grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
						grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						grid.ColumnDefinitions.Add(new ColumnDefinition());
						Label lbl_apelido = new Label
						{
							Text = notificacao.Apelido,
							FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
							Margin = new Thickness(10, 0, 0, 0),
							TextColor = Color.Black
						};
						grid.Children.Add(lbl_apelido, 0, 0);
						// The nickname spans columns 0 to 8.
						Grid.SetColumnSpan(lbl_apelido, 9);
						/*-----------------------------*/
						var caminho_img_vel = "ic_speed_gray_64.png";
						// Icons start gray and stay gray when the count is zero or negative; a
						// positive count switches to the black icon, enables the image and adds a
						// red circular badge showing the count.
						bool vel_IsEnable = false;
						if (notificacao.Velocidade > 0)
						{
							caminho_img_vel = "ic_speed_black_64.png";
							vel_IsEnable = true;
							Frame Speed_frame = new Frame
							{
								HeightRequest = 24,
								WidthRequest = 24,
								CornerRadius = 12,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								Margin = new Thickness(0),
								Padding = 0,
								BackgroundColor = Color.Red,
								HasShadow = false,
								Content = new Label
								{
									Text = notificacao.Velocidade.ToString(),
									FontSize = 9,
									HorizontalOptions = LayoutOptions.Center,
									VerticalOptions = LayoutOptions.Center,
									TextColor = Color.White,
									Margin = new Thickness(3)
								}
							};
							grid.Children.Add(Speed_frame, 1, 1);
						}
						Image imagem_vel = new Image
						{
							Source = caminho_img_vel,
							AutomationId = "Velocidade_" + notificacao.NotificationId.ToString(),
							IsEnabled = vel_IsEnable,
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand
						};
						// The tap passes the image itself; its AutomationId, e.g. Velocidade_0, is
						// what the handler decodes.
						imagem_vel.GestureRecognizers.Add(new TapGestureRecognizer((view, obj) => OnTapSpeedHist(view)));

						grid.Children.Add(imagem_vel, 0, 1);
						Label lbl_velocidade = new Label
						{
							Text = _.GetString("Speed"),
							FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Center,
							TextColor = Color.Black
						};
						grid.Children.Add(lbl_velocidade, 0, 2);
						Grid.SetColumnSpan(lbl_velocidade, 2);
						/**********************/
						var caminho_img_temp = "ic_temperature_gray_64.png";
						// Same pattern for engine temperature: icon in column 2, badge in column
						// 3.
						bool temp_IsEnable = false;
						if (notificacao.Temperatura > 0)
						{
							caminho_img_temp = "ic_temperature_black_64.png";
							temp_IsEnable = true;
							Frame Temp_frame = new Frame
							{
								HeightRequest = 24,
								WidthRequest = 24,
								CornerRadius = 12,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								Margin = new Thickness(0),
								Padding = 0,
								BackgroundColor = Color.Red,
								HasShadow = false,
								Content = new Label
								{
									Text = notificacao.Temperatura.ToString(),
									FontSize = 9,
									HorizontalOptions = LayoutOptions.Center,
									VerticalOptions = LayoutOptions.Center,
									TextColor = Color.White,
									Margin = new Thickness(3)
								}
							};

							grid.Children.Add(Temp_frame, 3, 1);
						}

						Image temp_img = new Image
						{
							Source = caminho_img_temp,
							AutomationId = "Temp_" + notificacao.NotificationId.ToString(),
							IsEnabled = temp_IsEnable,
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand
						};

						// The Temp prefix becomes page_info in the handler, telling the history
						// page which metric was tapped.
						temp_img.GestureRecognizers.Add(new TapGestureRecognizer((view, obj) => OnTapTempHist(view)));

						grid.Children.Add(temp_img, 2, 1);
						Label lbl_temperatura = new Label
						{
							Text = _.GetString("EngTemperature"),
							FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Center,
							TextColor = Color.Black
						};
						grid.Children.Add(lbl_temperatura, 2, 2);
						Grid.SetColumnSpan(lbl_temperatura, 2);
						/**********************/
						var caminho_img_transpasse = "ic_overlap_gray_64.png";
						// Overlap follows the same pattern in columns 4 and 5.
						bool transp_IsEnable = false;
						if (notificacao.Transpasse > 0)
						{
							caminho_img_transpasse = "ic_overlap_black_64.png";
							transp_IsEnable = true;
							Frame Transp_frame = new Frame
							{
								HeightRequest = 24,
								WidthRequest = 24,
								CornerRadius = 12,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								Margin = new Thickness(0),
								Padding = 0,
								BackgroundColor = Color.Red,
								HasShadow = false,
								Content = new Label
								{
									Text = notificacao.Transpasse.ToString(),
									FontSize = 9,
									HorizontalOptions = LayoutOptions.Center,
									VerticalOptions = LayoutOptions.Center,
									TextColor = Color.White,
									Margin = new Thickness(3)
								}
							};

							grid.Children.Add(Transp_frame, 5, 1);
						}

						Image transp_img = new Image
						{
							Source = caminho_img_transpasse,
							AutomationId = "Transpasse_" + notificacao.NotificationId.ToString(),
							IsEnabled = transp_IsEnable,
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand
						};

						transp_img.GestureRecognizers.Add(new TapGestureRecognizer((view, obj) => OnTapTranspHist(view)));

						grid.Children.Add(transp_img, 4, 1);
						Label lbl_transpasse = new Label
						{
							Text = _.GetString("JobOverlap"),
							FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Center,
							TextColor = Color.Black
						};
						grid.Children.Add(lbl_transpasse, 4, 2);
						Grid.SetColumnSpan(lbl_transpasse, 2);
						/***********************/
						var caminho_img_horas = "ic_hour_gray_64.png";
						// Hour meter follows the same pattern in columns 6 and 7.
						bool horas_IsEnable = false;
						if (notificacao.Horas_Maquina > 0)
						{
							caminho_img_horas = "ic_hour_black_64.png";
							horas_IsEnable = true;
							Frame Horas_frame = new Frame
							{
								HeightRequest = 24,
								WidthRequest = 24,
								CornerRadius = 12,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								Margin = new Thickness(0),
								Padding = 0,
								BackgroundColor = Color.Red,
								HasShadow = false,
								Content = new Label
								{
									Text = notificacao.Horas_Maquina.ToString(),
									FontSize = 9,
									HorizontalOptions = LayoutOptions.Center,
									VerticalOptions = LayoutOptions.Center,
									TextColor = Color.White,
									Margin = new Thickness(3)
								}
							};

							grid.Children.Add(Horas_frame, 7, 1);
						}

						Image horas_img = new Image
						{
							Source = caminho_img_horas,
							AutomationId = "Horas_" + notificacao.NotificationId.ToString(),
							IsEnabled = horas_IsEnable,
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand
						};

						horas_img.GestureRecognizers.Add(new TapGestureRecognizer((view, obj) => OnTapHoursHist(view)));

						grid.Children.Add(horas_img, 6, 1);
						Label lbl_horimetro = new Label
						{
							Text = _.GetString("HourMeter"),
							FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Center,
							TextColor = Color.Black
						};
						grid.Children.Add(lbl_horimetro, 6, 2);
						Grid.SetColumnSpan(lbl_horimetro, 2);
						/**********************/
						var caminho_img_oleo_hid = "ic_oil_temperature_gray_64.png";
						// Hydraulic oil uses columns 8 and 9; its prefix OleoHidraulico has no
						// underscore, which the handlers' Split('_') needs so the index lands in
						// the second part.
						bool hidr_oil_IsEnable = false;
						if (notificacao.Oleo_Hidraulico > 0)
						{
							caminho_img_oleo_hid = "ic_oil_temperature_black_64.png";
							hidr_oil_IsEnable = true;
							Frame Hidr_Oil_frame = new Frame
							{
								HeightRequest = 24,
								WidthRequest = 24,
								CornerRadius = 12,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								Margin = new Thickness(0),
								Padding = 0,
								BackgroundColor = Color.Red,
								HasShadow = false,
								Content = new Label
								{
									Text = notificacao.Oleo_Hidraulico.ToString(),
									FontSize = 9,
									HorizontalOptions = LayoutOptions.Center,
									VerticalOptions = LayoutOptions.Center,
									TextColor = Color.White,
									Margin = new Thickness(3)
								}
							};

							grid.Children.Add(Hidr_Oil_frame, 9, 1);
						}

						Image hidr_oil_img = new Image
						{
							Source = caminho_img_oleo_hid,
							AutomationId = "OleoHidraulico_" + notificacao.NotificationId.ToString(),
							IsEnabled = hidr_oil_IsEnable,
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand
						};

						hidr_oil_img.GestureRecognizers.Add(new TapGestureRecognizer((view, obj) => OnTapHidrOilHist(view)));

						grid.Children.Add(hidr_oil_img, 8, 1);
						Label lbl_hidr_oil = new Label
						{
							Text = _.GetString("HydraulicOil"),
							FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Center,
							TextColor = Color.Black
						};
						grid.Children.Add(lbl_hidr_oil, 8, 2);
						Grid.SetColumnSpan(lbl_hidr_oil, 2);
						/***********************/
						stack.Children.Add(grid);
						// Cards are appended in list order, so the visual order matches the
						// indices.
						myDailyAlarms.Children.Add(stack);
					}
					catch (Exception)
					{
						// Awaiting the alert holds the loop until it is dismissed, so each failing
						// card raises its own alert in turn.
						await DisplayAlert(_.GetString("Attention"), _.GetString("DailyNotificationsError"), _.GetString("ConfirmWarning"));
					}

					// Incremented outside the try so a failed card still uses up its index,
					// keeping later ids equal to list positions.
					notification_id++;

				}
			}

		}

		/// <summary>
		/// Opens the history page for the tapped card. The AutomationId splits on underscore into
		/// the metric prefix and the index, e.g. Horas_2 gives page_info Horas and
		/// listNotifications[2], whose hardware and machine ids are passed on.
		/// </summary>
		void OnTapHoursHist(View arg1)
		{

			string AutoId = arg1.AutomationId;
			string[] strlist = AutoId.Split('_');
			string page_info = strlist[0];
			string item_i = strlist[1];

			int int_i = Convert.ToInt32(item_i);
			string id_device = listNotifications[int_i].Id_Hardware;

			// The window covers today from 00:00:00 to 23:59:59; both bounds round-trip through
			// the current culture's string format before being parsed back.
			myDate1 = DateTime.Today.AddHours(00).AddMinutes(00).AddSeconds(00).ToString();
			myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();

			DateTime dinicio = DateTime.Parse(myDate1);
			DateTime dfim = DateTime.Parse(myDateend1);

			maquina = new Maquina { Id_Maquina = listNotifications[int_i].Id_Maquina };
			dates = new SearchDate { Dt_inicio = dinicio, Dt_fim = dfim };

			// Not awaited, so the handler returns while the navigation runs; the last argument is
			// passed as null.
			Navigation.PushAsync(new HistNotificacoes(maquina, id_device, dates, page_info, user, api_access, null));
		}

		/// <summary>
		/// Same steps as OnTapHoursHist; page_info is Transpasse here.
		/// </summary>
		void OnTapTranspHist(View arg1)
		{

			string AutoId = arg1.AutomationId;
			string[] strlist = AutoId.Split('_');
			string page_info = strlist[0];
			string item_i = strlist[1];

			int int_i = Convert.ToInt32(item_i);
			string id_device = listNotifications[int_i].Id_Hardware;

			myDate1 = DateTime.Today.AddHours(00).AddMinutes(00).AddSeconds(00).ToString();
			myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();

			DateTime dinicio = DateTime.Parse(myDate1);
			DateTime dfim = DateTime.Parse(myDateend1);

			maquina = new Maquina { Id_Maquina = listNotifications[int_i].Id_Maquina };
			dates = new SearchDate { Dt_inicio = dinicio, Dt_fim = dfim };

			Navigation.PushAsync(new HistNotificacoes(maquina, id_device, dates, page_info, user, api_access, null));
		}

		/// <summary>
		/// Same steps as OnTapHoursHist; page_info is Temp here.
		/// </summary>
		void OnTapTempHist(View arg1)
		{

			string AutoId = arg1.AutomationId;
			string[] strlist = AutoId.Split('_');
			string page_info = strlist[0];
			string item_i = strlist[1];

			int int_i = Convert.ToInt32(item_i);
			string id_device = listNotifications[int_i].Id_Hardware;

			myDate1 = DateTime.Today.AddHours(00).AddMinutes(00).AddSeconds(00).ToString();
			myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();

			DateTime dinicio = DateTime.Parse(myDate1);
			DateTime dfim = DateTime.Parse(myDateend1);

			maquina = new Maquina { Id_Maquina = listNotifications[int_i].Id_Maquina };
			dates = new SearchDate { Dt_inicio = dinicio, Dt_fim = dfim };

			Navigation.PushAsync(new HistNotificacoes(maquina, id_device, dates, page_info, user, api_access, null));
		}

		/// <summary>
		/// Same steps as OnTapHoursHist; page_info is Velocidade here.
		/// </summary>
		void OnTapSpeedHist(View arg1)
		{

			string AutoId = arg1.AutomationId;
			string[] strlist = AutoId.Split('_');
			string page_info = strlist[0];
			string item_i = strlist[1];

			int int_i = Convert.ToInt32(item_i);
			string id_device = listNotifications[int_i].Id_Hardware;

			myDate1 = DateTime.Today.AddHours(00).AddMinutes(00).AddSeconds(00).ToString();
			myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();

			DateTime dinicio = DateTime.Parse(myDate1);
			DateTime dfim = DateTime.Parse(myDateend1);

			maquina = new Maquina { Id_Maquina = listNotifications[int_i].Id_Maquina };
			dates = new SearchDate { Dt_inicio = dinicio, Dt_fim = dfim };

			Navigation.PushAsync(new HistNotificacoes(maquina, id_device, dates, page_info, user, api_access, null));
		}
		/// <summary>
		/// Same steps as OnTapHoursHist; page_info is OleoHidraulico here.
		/// </summary>
		void OnTapHidrOilHist(View arg1)
		{

			string AutoId = arg1.AutomationId;
			string[] strlist = AutoId.Split('_');
			string page_info = strlist[0];
			string item_i = strlist[1];

			int int_i = Convert.ToInt32(item_i);
			string id_device = listNotifications[int_i].Id_Hardware;

			myDate1 = DateTime.Today.AddHours(00).AddMinutes(00).AddSeconds(00).ToString();
			myDateend1 = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString();

			DateTime dinicio = DateTime.Parse(myDate1);
			DateTime dfim = DateTime.Parse(myDateend1);

			maquina = new Maquina { Id_Maquina = listNotifications[int_i].Id_Maquina };
			dates = new SearchDate { Dt_inicio = dinicio, Dt_fim = dfim };

			Navigation.PushAsync(new HistNotificacoes(maquina, id_device, dates, page_info, user, api_access, null));
		}

	}
}
