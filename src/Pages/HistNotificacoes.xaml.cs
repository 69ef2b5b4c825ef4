/*
 * Shows a machine's notification history for a time window as a scrolling list of coloured cards,
 * and lets the user filter it by reading type and by severity. The constructor fills the type
 * picker, preselects an entry from the requested type, then reads the push user id and starts
 * GetNotificationHistoryV2. That method fetches the entries over REST, keeps every one in
 * allListL, sorts them into high, elevated and regular lists, and draws cards for the selected
 * type. The stack* builders draw one card each and may bump the shared msg*Qtde counters behind
 * the three count labels, while stackCall draws the same card from ready-made strings and leaves
 * the counters alone. PickerChange redraws from allListL and recounts; the all, regular, elevated
 * and high handlers redraw one list through stackCall, using the last type stored in pickervalue.
 */
using App_Telemetria.Classes;
using App_Telemetria.Pages.TabbedPageBottom;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using Plugin.XSnack;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using OSI = OneSignalSDK.Xamarin;

namespace App_Telemetria.Pages
{

	public partial class HistNotificacoes : ContentPage
	{
		/// <summary>
		/// Hardware id as given by the caller; only its ToString() is used, as one segment of the
		/// request path.
		/// </summary>
		object idHardware;
		int idMaquina;
		/// <summary>
		/// Set in IdsAvailable from the push service's user id. When it is null, the ?.ToString()
		/// below yields null and string concatenation turns that into an empty path segment.
		/// </summary>
		object idDispositivo;
		/// <summary>
		/// Type name chosen by the caller; the constructor compares its ToString() with fixed names
		/// to preselect and lock the picker.
		/// </summary>
		object tipo;
		/// <summary>
		/// Base URL that the history endpoint path is appended to; it is read once from App.Address
		/// when the page is created.
		/// </summary>
		string address = App.Address;
		/// <summary>
		/// Every entry loaded from the server, in server order, whether or not it was drawn or
		/// classified. PickerChange and allNotifications redraw from this list and never call the
		/// server again.
		/// </summary>
		ArrayList allListL = new ArrayList();
		/// <summary>
		/// Scratch copy of the entry being processed. Every method that walks a list reassigns it
		/// on each pass, so its value after a loop is simply the last entry handled.
		/// </summary>
		NotificationData notificationHist;
		/// <summary>
		/// Severity buckets filled only during the load. highListL takes readings at or above their
		/// maximum, and elevatedListL takes readings at or above the minimum but below the maximum;
		/// spray pressure at or below its minimum also goes to elevatedListL. regularListL takes
		/// hour-meter, summary and connection entries. None of the methods here clears these lists,
		/// and a picker change does not rebuild them.
		/// </summary>
		ArrayList highListL = new ArrayList(), elevatedListL = new ArrayList(), regularListL = new ArrayList();
		/// <summary>
		/// Window bounds as 14-digit year-to-second strings with no separators, placed straight
		/// into the request path.
		/// </summary>
		string dt_inicio, dt_fim;
		/// <summary>
		/// Values shown in normalQtde, elevadaQtde and altaQtde. Only the stack* builders increment
		/// them, and only PickerChange resets them to zero; the load adds to whatever they already
		/// hold.
		/// </summary>
		int msgNormalQtde, msgElevadoQtde, msgAltaQtde;
        string cul;
		int picker_length;
		User user;
		/// <summary>
		/// Last type filter as a picker index, with 999 meaning all types. The list handlers read
		/// it to decide which field to show. It is preset to 7 when the spray pressure entry is
		/// offered, and may then be overwritten from tipo.
		/// </summary>
		int pickervalue = 999;
		/// <summary>
		/// Supplies the three token headers sent with the history request.
		/// </summary>
		APIAccess api_access;
		/// <summary>
		/// May be null. Only its Atuador value is read here, to decide whether a spray pressure
		/// filter is offered.
		/// </summary>
		TopperData topper;
		public HistNotificacoes(Maquina maquina, object idHardware, SearchDate dates, object tipo, User user, APIAccess api_access, TopperData topper)
		{
			// Must run first, because typePicker, myStackLayout, the count labels and the
			// indicator used below are only available after it.
			InitializeComponent();
			this.idHardware = idHardware;
			this.tipo = tipo;
			this.user = user;
			this.idMaquina = maquina.Id_Maquina;
			this.api_access = api_access;
			this.topper = topper;
			// HH is the 24-hour hour, so morning and afternoon times give different strings.
			dt_inicio = dates.Dt_inicio.ToString("yyyyMMddHHmmss");
			dt_fim = dates.Dt_fim.ToString("yyyyMMddHHmmss");
            cul = CultureInfo.CurrentUICulture.Name;

            // The order of these entries fixes the indices used throughout the class: 0
            // temperature, 1 speed, 2 overlap, 3 hour meter, 4 summary, 5 connected, 6 hydraulic
            // oil, then 7 spray pressure when it is offered, and "All" last. Every SelectedIndex
            // and pickervalue check in this class relies on this order.
            List<string> items = new List<string>();
			items.Add(_.GetString("EngTemperature"));
			items.Add(_.GetString("Speed"));
			items.Add(_.GetString("JobOverlap"));
			items.Add(_.GetString("HourMeter"));
			items.Add(_.GetString("Summary"));
			items.Add(_.GetString("Connected"));
			items.Add(_.GetString("HydraulicOil"));
			if (topper != null)
            {
				// Spray pressure is offered only for Atuador 4 or 7. With it the list has 9
				// entries and "All" is at index 8; without it there are 8 entries and "All" is at
				// index 7.
				if (topper.Atuador == 4 || topper.Atuador == 7)
				{
					items.Add(_.GetString("SprayPressure"));
					pickervalue = 7;
				}
			}
			items.Add(_.GetString("All"));
			typePicker.ItemsSource = items;
            // Each recognised tipo selects the matching index and mirrors it into pickervalue, so
            // the list handlers agree with the picker, then locks the picker. Summary, connected
            // and spray pressure have no tipo name in this chain.
            if (tipo.ToString() == "Temp")
			{
				typePicker.SelectedIndex = 0;
				pickervalue = 0;
                typePicker.IsEnabled = false;
            }
			else if (tipo.ToString() == "Velocidade")
			{
				typePicker.SelectedIndex = 1;
				pickervalue = 1;
				typePicker.IsEnabled = false;
			}
			else if (tipo.ToString() == "Transpasse")
			{
				typePicker.SelectedIndex = 2;
				pickervalue = 2;
				typePicker.IsEnabled = false;
			}
			else if (tipo.ToString() == "Horas")
			{
				typePicker.SelectedIndex = 3;
				pickervalue = 3;
				typePicker.IsEnabled = false;
			}
			else if (tipo.ToString() == "OleoHidraulico")
			{
				typePicker.SelectedIndex = 6;
				pickervalue = 6;
				typePicker.IsEnabled = false;
			}
			else if (tipo.ToString() == "Todos")
            {
				// Records the count, 8 or 9, so later checks can treat index picker_length - 1 as
				// the "All" entry.
				picker_length = items.Count;
				typePicker.SelectedIndex = picker_length;
				pickervalue = 999;
			}
			// Takes the user id and push token from the OneSignal device state.
			// GetNotificationHistoryV2 is async void, so the constructor does not wait for the
			// request to finish.
			this.IdsAvailable(OSI.OneSignal.Default.DeviceState.userId, OSI.OneSignal.Default.DeviceState.pushToken);
		}
		/// <summary>
		/// Stores the push user id as the device id that becomes part of the request path, then
		/// starts the history request.
		/// </summary>
		public void IdsAvailable(string userID, string pushToken)
		{
			idDispositivo = userID;
			this.GetNotificationHistoryV2();
		}
		/// <summary>
		/// Fetches the history with one GET and builds the first view. If the body contains
		/// "error", the counts are zeroed and a notice is shown. Otherwise the data list of the
		/// first array element is walked. Each entry is stored in allListL, then classified into a
		/// severity list and drawn with its stack* builder according to the selected picker index,
		/// and the count labels are refreshed. A failure on one entry shows an alert and the loop
		/// moves on; a failed request or an unreadable body ends the method in the outer handlers.
		/// </summary>
		async void GetNotificationHistoryV2()
		{
            waitActivityIndicator.IsRunning = true;
			// The path built from this request has the form
			// /v4/getNotificationsHistory/{machine}/{hardware}/{device}/{start}/{end}/, with a
			// trailing slash.
			var notificationHistRequest = new NotificationHistMachineRequest()
			{
				Id_Maquina = idMaquina.ToString(),
				Id_Hardware = idHardware.ToString(),
				Id_Dispositivo = idDispositivo?.ToString()
			};
			try
			{
				var client = new RestClient(address + "/v4/getNotificationsHistory/" + notificationHistRequest.Id_Maquina + "/" + notificationHistRequest.Id_Hardware + "/" + notificationHistRequest.Id_Dispositivo + "/" + dt_inicio + "/" + dt_fim + "/");
				// RestSharp's Timeout is in milliseconds, so a request gets ten seconds.
				client.Timeout = 10000;
				var request = new RestRequest(Method.GET);
				// The three token values from api_access are sent unchanged as headers.
				request.AddHeader("x-access-token", api_access.X_access_token);
				request.AddHeader("refresh_Token", api_access.refresh_Token);
				request.AddHeader("x-access-token-client", api_access.x_access_token_client);
				// Attaches an empty text/plain body to the GET request.
				request.AddParameter("text/plain", "", ParameterType.RequestBody);
				IRestResponse response = await client.ExecuteAsync(request);
				// RestSharp reports transport failures through ErrorException instead of throwing.
				// Rethrowing sends them to the catch blocks below, which stop the indicator and
				// show the alert.
				if (response.ErrorException != null) throw response.ErrorException;
				string statusContent = response.Content;
				// This is a plain substring test on the raw body, made before any JSON parsing.
				if (statusContent.Contains("error"))
				{
					normalQtde.Text = "0";
					elevadaQtde.Text = "0";
					altaQtde.Text = "0";
					waitActivityIndicator.IsRunning = false;
					CrossXSnack.Current.ShowMessage(_.GetString("NotificationHistAlert"), 4);
				}
				else
				{
					// Expects a JSON array and reads only the first element's data list. An empty
					// array or a null data list throws here or in the foreach, and the outer catch
					// shows the alert.
					var hist_notifications = JsonConvert.DeserializeObject<List<HistoryNotification>>(response.Content);
					// The success notice appears before any card is drawn.
					CrossXSnack.Current.ShowMessage(_.GetString("HistoryNotificationUpload"), 4);
					foreach (NotificationData hist in hist_notifications[0].data)
						{
							// Scopes failures to one entry, so one bad record does not stop the
							// rest from loading.
							try
							{
							// Copies every field into a fresh NotificationData held in the shared
							// notificationHist field.
							notificationHist = new NotificationData()
							{
								Id_Notificacao = hist.Id_Notificacao,
								Id_Hardware = hist.Id_Hardware,
								Id_Maquina = hist.Id_Maquina,
								Id_Usuario = hist.Id_Usuario,
								Id_Dispositivo = hist.Id_Dispositivo,
								Resumo_Diario = hist.Resumo_Diario,
								Hora_Resumo = hist.Hora_Resumo,
								Temperatura = hist.Temperatura,
								Temp_Min = hist.Temp_Min,
								Temp_Max = hist.Temp_Max,
								Velocidade = hist.Velocidade,
								Vel_Min = hist.Vel_Min,
								Vel_Max = hist.Vel_Max,
								Transpasse = hist.Transpasse,
								Transp_Min = hist.Transp_Min,
								Transp_Max = hist.Transp_Max,
								Oleo_Hidraulico = hist.Oleo_Hidraulico,
								Oleo_Hid_Min = hist.Oleo_Hid_Min,
								Oleo_Hid_Max = hist.Oleo_Hid_Max,
								Pressao_Pulverizacao = hist.Pressao_Pulverizacao,
								Pressao_Pulv_Min = hist.Pressao_Pulv_Min,
								Pressao_Pulv_Max = hist.Pressao_Pulv_Max,
								Horas_Maquina = hist.Horas_Maquina,
								Conectou_Telemetria = hist.Conectou_Telemetria,
								Criacao = hist.Criacao,
								Motivo_Parada = hist.Motivo_Parada,
								Eficiencia_Maquina = hist.Eficiencia_Maquina,
								Cerca_virtual = hist.Cerca_virtual,
								Variacao_Taxa = hist.Variacao_Taxa,
								Licensa_Telemetria = hist.Licensa_Telemetria,
								SN_Verificado = hist.SN_Verificado

							};

							// Added before any parsing, so allListL keeps the entry even if its
							// numbers fail to parse below.
							allListL.Add(notificationHist);

							// Temperature view. Commas in the limits become dots, so "90,5" and
							// "90.5" both parse as 90.5 under the invariant culture. A reading at
							// or above max goes to highListL, a reading at or above min goes to
							// elevatedListL, and a reading below min goes to neither. For example,
							// with min 90 and max 100, a reading of 95 is elevated, 100 is high,
							// and 85 is not listed but still gets a card.
							if (typePicker.SelectedIndex == 0)
							{
								if (notificationHist.Temperatura != "0")
								{
									var newTempMin = notificationHist.Temp_Min.Replace(",", ".");
									var newTempMax = notificationHist.Temp_Max.Replace(",", ".");
									decimal temp_min = decimal.Parse(newTempMin, CultureInfo.InvariantCulture);
									decimal temp_max = decimal.Parse(newTempMax, CultureInfo.InvariantCulture);
									// The reading itself is parsed as received, without the comma
									// swap applied to the limits.
									decimal temperatura = decimal.Parse(notificationHist.Temperatura, CultureInfo.InvariantCulture);

									if (temperatura >= temp_min)
									{
										if (temperatura >= temp_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									// stackTemperature parses the same values again to pick the
									// bar colour and bump msgElevadoQtde or msgAltaQtde. The three
									// labels are then refreshed after each drawn entry.
									this.stackTemperature(notificationHist);
									normalQtde.Text = msgNormalQtde.ToString();
									elevadaQtde.Text = msgElevadoQtde.ToString();
									altaQtde.Text = msgAltaQtde.ToString();
									waitActivityIndicator.IsRunning = false;
								}
							}
							// Speed view, with the same rule applied to Vel_Min and Vel_Max.
							if (typePicker.SelectedIndex == 1)
							{
								if (notificationHist.Velocidade != "0")
								{
									var newVelMin = notificationHist.Vel_Min.Replace(",", ".");
									var newVelMax = notificationHist.Vel_Max.Replace(",", ".");
									decimal vel_min = decimal.Parse(newVelMin, CultureInfo.InvariantCulture);
									decimal vel_max = decimal.Parse(newVelMax, CultureInfo.InvariantCulture);
									decimal velocidade = decimal.Parse(notificationHist.Velocidade, CultureInfo.InvariantCulture);

									if (velocidade >= vel_min)
									{
										if (velocidade >= vel_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackSpeed(notificationHist);
									normalQtde.Text = msgNormalQtde.ToString();
									elevadaQtde.Text = msgElevadoQtde.ToString();
									altaQtde.Text = msgAltaQtde.ToString();
									waitActivityIndicator.IsRunning = false;
								}
							}
							// Overlap view, with the same rule applied to Transp_Min and
							// Transp_Max.
							if (typePicker.SelectedIndex == 2)
							{
								if (notificationHist.Transpasse != "0")
								{
									var newTranspMin = notificationHist.Transp_Min.Replace(",", ".");
									var newTranspMax = notificationHist.Transp_Max.Replace(",", ".");
									decimal trans_min = decimal.Parse(newTranspMin, CultureInfo.InvariantCulture);
									decimal trans_max = decimal.Parse(newTranspMax, CultureInfo.InvariantCulture);
									decimal transpasse = decimal.Parse(notificationHist.Transpasse, CultureInfo.InvariantCulture);

									if (transpasse >= trans_min)
									{
										if (transpasse >= trans_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackOverlap(notificationHist);
									normalQtde.Text = msgNormalQtde.ToString();
									elevadaQtde.Text = msgElevadoQtde.ToString();
									altaQtde.Text = msgAltaQtde.ToString();
									waitActivityIndicator.IsRunning = false;
								}
							}
							// Hour meter entries have no limits. Every non-"0" one goes to
							// regularListL, and stackMachineHour counts it as normal.
							if (typePicker.SelectedIndex == 3)
							{
								if (notificationHist.Horas_Maquina != "0")
								{
									regularListL.Add(notificationHist);
									this.stackMachineHour(notificationHist);
									normalQtde.Text = msgNormalQtde.ToString();
									elevadaQtde.Text = msgElevadoQtde.ToString();
									altaQtde.Text = msgAltaQtde.ToString();
									waitActivityIndicator.IsRunning = false;
								}
							}
							// Hydraulic oil view, with the same rule applied to Oleo_Hid_Min and
							// Oleo_Hid_Max.
							if (typePicker.SelectedIndex == 6)
							{
								if (notificationHist.Oleo_Hidraulico != "0")
								{
									var newHidrOilMin = notificationHist.Oleo_Hid_Min.Replace(",", ".");
									var newHidrOilMax = notificationHist.Oleo_Hid_Max.Replace(",", ".");
									decimal hidr_oil_min = decimal.Parse(newHidrOilMin, CultureInfo.InvariantCulture);
									decimal hidr_oil_max = decimal.Parse(newHidrOilMax, CultureInfo.InvariantCulture);
									decimal hidr_oil = decimal.Parse(notificationHist.Oleo_Hidraulico, CultureInfo.InvariantCulture);

									if (hidr_oil >= hidr_oil_min)
									{
										if (hidr_oil >= hidr_oil_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackHidrOil(notificationHist);
									normalQtde.Text = msgNormalQtde.ToString();
									elevadaQtde.Text = msgElevadoQtde.ToString();
									altaQtde.Text = msgAltaQtde.ToString();
									waitActivityIndicator.IsRunning = false;
								}
							}
							if (typePicker.SelectedIndex == picker_length - 1)
							{
								// A connection flag of "S" marks the entry as regular and takes
								// precedence over every reading it may also carry.
								if (notificationHist.Conectou_Telemetria == "S")
								{
									regularListL.Add(notificationHist);
									this.stackConnected(notificationHist);
								}
								else if (notificationHist.Temperatura != "0")
								{
									var newTempMin = notificationHist.Temp_Min.Replace(",", ".");
									var newTempMax = notificationHist.Temp_Max.Replace(",", ".");
									decimal temp_min = decimal.Parse(newTempMin, CultureInfo.InvariantCulture);
									decimal temp_max = decimal.Parse(newTempMax, CultureInfo.InvariantCulture);
									decimal temperatura = decimal.Parse(notificationHist.Temperatura, CultureInfo.InvariantCulture);

									if (temperatura >= temp_min)
									{
										if (temperatura >= temp_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackTemperature(notificationHist);
								}
								else if (notificationHist.Oleo_Hidraulico != "0")
								{
									var newHidrOilMin = notificationHist.Oleo_Hid_Min.Replace(",", ".");
									var newHidrOilMax = notificationHist.Oleo_Hid_Max.Replace(",", ".");
									decimal hidr_oil_min = decimal.Parse(newHidrOilMin, CultureInfo.InvariantCulture);
									decimal hidr_oil_max = decimal.Parse(newHidrOilMax, CultureInfo.InvariantCulture);
									decimal hidr_oil = decimal.Parse(notificationHist.Oleo_Hidraulico, CultureInfo.InvariantCulture);

									if (hidr_oil >= hidr_oil_min)
									{
										if (hidr_oil >= hidr_oil_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackHidrOil(notificationHist);
								}
								else if (notificationHist.Velocidade != "0")
								{
									var newVelMin = notificationHist.Vel_Min.Replace(",", ".");
									var newVelMax = notificationHist.Vel_Max.Replace(",", ".");
									decimal vel_min = decimal.Parse(newVelMin, CultureInfo.InvariantCulture);
									decimal vel_max = decimal.Parse(newVelMax, CultureInfo.InvariantCulture);
									decimal velocidade = decimal.Parse(notificationHist.Velocidade, CultureInfo.InvariantCulture);

									if (velocidade >= vel_min)
									{
										if (velocidade >= vel_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackSpeed(notificationHist);
								}
								else if (notificationHist.Transpasse != "0")
								{
									var newTranspMin = notificationHist.Transp_Min.Replace(",", ".");
									var newTranspMax = notificationHist.Transp_Max.Replace(",", ".");
									decimal trans_min = decimal.Parse(newTranspMin, CultureInfo.InvariantCulture);
									decimal trans_max = decimal.Parse(newTranspMax, CultureInfo.InvariantCulture);
									decimal transpasse = decimal.Parse(notificationHist.Transpasse, CultureInfo.InvariantCulture);

									if (transpasse >= trans_min)
									{
										if (transpasse >= trans_max)
										{
											highListL.Add(notificationHist);
										}
										else
										{
											elevatedListL.Add(notificationHist);
										}
									}
									this.stackOverlap(notificationHist);
								}
								else if (notificationHist.Pressao_Pulverizacao != "0")
								{
									// Spray pressure is flagged at both ends of its band. At or
									// below min it goes to elevatedListL, and at or above max it
									// goes to highListL. For example, with min 2 and max 5, a
									// reading of 1.5 is elevated, 6 is high, and 3 is in neither
									// list.
									var newPressPulvMin = notificationHist.Pressao_Pulv_Min.Replace(",", ".");
									var newPressPulvMax = notificationHist.Pressao_Pulv_Max.Replace(",", ".");
									decimal press_pulv_min = decimal.Parse(newPressPulvMin, CultureInfo.InvariantCulture);
									decimal press_pulv_max = decimal.Parse(newPressPulvMax, CultureInfo.InvariantCulture);
									decimal pressao_pulverizacao = decimal.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture);

									if (pressao_pulverizacao <= press_pulv_min)
									{
										elevatedListL.Add(notificationHist);
									}
									if (pressao_pulverizacao >= press_pulv_max)
									{
										highListL.Add(notificationHist);
									}
									this.stackSprayPressure(notificationHist);
								}
								else if (notificationHist.Horas_Maquina != "0")
								{
									regularListL.Add(notificationHist);
									this.stackMachineHour(notificationHist);

								}
								else if (notificationHist.Resumo_Diario != "N")
								{
									// A summary is present whenever Resumo_Diario is anything
									// other than "N".
									regularListL.Add(notificationHist);
									this.stackSummaryDaily(notificationHist);
								}
								// Refreshed for every entry in this view, including entries that
								// produced no card.
								normalQtde.Text = msgNormalQtde.ToString();
								elevadaQtde.Text = msgElevadoQtde.ToString();
								altaQtde.Text = msgAltaQtde.ToString();
								waitActivityIndicator.IsRunning = false;
							}
						}
						catch(Exception e){
							waitActivityIndicator.IsRunning = false;
							await DisplayAlert(_.GetString("Attention"), _.GetString("NotificationHistoryError"), _.GetString("ConfirmWarning"));
						}
					}
					// Stops the indicator even when the data list was empty or no entry matched
					// the selected type, since the per-type branches are then never reached.
					waitActivityIndicator.IsRunning = false;
				}
			}
			catch (HttpRequestException)
			{
				// Shown with the "Error" title; every other failure below uses "Attention" with
				// the same message.
				waitActivityIndicator.IsRunning = false;
				await DisplayAlert(_.GetString("Error"), _.GetString("NotificationHistoryError"), _.GetString("ConfirmWarning"));
			}
			catch(Exception e){
				waitActivityIndicator.IsRunning = false;
				await DisplayAlert(_.GetString("Attention"), _.GetString("NotificationHistoryError"), _.GetString("ConfirmWarning"));
			}
		}
		/// <summary>
		/// Draws a blue card for a daily summary and counts it as normal. Like the other builders,
		/// it uses a 3:7 two-column grid. The coloured side holds the icon and title, and the white
		/// side holds the creation time above the value.
		/// </summary>
		void stackSummaryDaily(NotificationData notificationHist)
		{
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Three auto rows are declared. The blue side spans all three, while the white side
			// fills only the first two.
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			// The icon is fixed at 25 by 25 with a margin of 5 inside the coloured column.
			Image iconImage = new Image()
			{
				Margin = 5,
				Source = "ic_summary_white_64.png",
				HeightRequest = 25,
				WidthRequest = 25
			};
			// #4169E1 is the colour used for every normal card and for the whole regular list in
			// regularNotifications.
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex("#4169E1"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			// Children.Add(view, left, right, top, bottom) uses exclusive right and bottom bounds,
			// so this fills column 0 across rows 0 to 2. The box is added before the icon so the
			// icon draws on top of it.
			gridMain.Children.Add(normalGrid, 0, 1, 0, 3);
			gridMain.Children.Add(iconImage, 0, 1, 0, 3);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// whiteGrid1 goes in before the timestamp. A Grid draws later children above earlier
			// ones, so reversing the order would hide the label behind the white box.
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			// Dots become commas in the displayed summary text, so "12.5" shows as "12,5".
			string valor = notificationHist.Resumo_Diario.Replace('.', ',');

			Label descriptionLabel = new Label
			{
				Text = $"{valor}",
				TextColor = Color.Black,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			Label titleLabel = new Label
			{
				Text = _.GetString("Summary"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);
			// The title sits in row 0 of the coloured column, over the box and icon added earlier.
			gridMain.Children.Add(titleLabel, 0, 0);
			stackMain.Children.Add(gridMain);

			// Appends the card to the page list, so cards appear in the order the builders are
			// called.
			myStackLayout.Children.Add(stackMain);
            // Only the normal counter changes, because a summary has no limits to compare.
            msgNormalQtde++;
		}
		/// <summary>
		/// Draws a blue hour-meter card that shows the value followed by the "Hour_h" string, and
		/// counts it as normal.
		/// </summary>
		void stackMachineHour(NotificationData notificationHist)
		{
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Row 0 takes the remaining height and holds the timestamp; row 1 sizes to the value
			// label.
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			Image iconImage = new Image()
			{
				Margin = 5,
				Source = "ic_hour_white_64.png",
				HeightRequest = 25,
				WidthRequest = 25
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex("#4169E1"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			// The hour value is shown as received, with no comma conversion.
			Label descriptionLabel = new Label
			{
				Text = $"{notificationHist.Horas_Maquina}" + _.GetString("Hour_h"),
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			Label titleLabel = new Label
			{
				Text = _.GetString("HourMeter"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);
			gridMain.Children.Add(titleLabel, 0, 0);
			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);
            msgNormalQtde++;
		}
		/// <summary>
		/// Parses the overlap and its limits again, then colours and counts the card. At or above
		/// max it is red (#E74C3C) and adds to msgAltaQtde; at or above min it is amber (#FFB845)
		/// and adds to msgElevadoQtde; below min it gets no side colour and no count. Both the load
		/// and PickerChange call it.
		/// </summary>
		void stackOverlap(NotificationData notificationHist)
		{
			string sideColor = "";
			// Only the limits get the comma swap. During the load, a FormatException from any of
			// these parses is caught by the caller's per-entry handler.
			string temp_min = notificationHist.Transp_Min.Replace(",", ".");
			string temp_max = notificationHist.Transp_Max.Replace(",", ".");
			decimal trans_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
			decimal trans_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
			decimal transpasse = decimal.Parse(notificationHist.Transpasse, CultureInfo.InvariantCulture);

			// A reading exactly equal to max counts as high, not elevated, because both tests use
			// >=.
			if (transpasse >= trans_min)
			{
				if (transpasse >= trans_max)
				{
					msgAltaQtde++;
					sideColor = "#E74C3C";
				}
				else
				{
					msgElevadoQtde++;
					sideColor = "#FFB845";
				}
			}
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			Image iconImage = new Image()
			{
				Margin = 5,
				Source = "ic_overlap_white_64.png",
				HeightRequest = 25,
				WidthRequest = 25
			};
			// The side colour comes from the classification above, so the bar matches the counter
			// that was bumped.
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex(sideColor),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			Label titleLabel = new Label
			{
				Text = _.GetString("JobOverlap"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};
			gridMain.Children.Add(titleLabel, 0, 0);

			// The displayed value uses comma decimals, so "12.5" becomes "12,5 %".
			string valor = notificationHist.Transpasse.Replace('.', ',');

			Label descriptionLabel = new Label
			{
				Text = valor + " %",
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);

			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);
        }
		/// <summary>
		/// Follows the same steps as stackOverlap for speed, and shows the value followed by the
		/// "KmpH" string.
		/// </summary>
		void stackSpeed(NotificationData notificationHist)
		{
			string sideColor = "";
			string temp_min = notificationHist.Vel_Min.Replace(",", ".");
			string temp_max = notificationHist.Vel_Max.Replace(",", ".");
			decimal vel_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
			decimal vel_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
			decimal velocidade = decimal.Parse(notificationHist.Velocidade, CultureInfo.InvariantCulture);

			if (velocidade >= vel_min)
			{
				if (velocidade >= vel_max)
				{
					msgAltaQtde++;
					sideColor = "#E74C3C";
				}
				else
				{
					msgElevadoQtde++;
					sideColor = "#FFB845";
				}
			}
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			Image iconImage = new Image()
			{
				Margin = 5,
				Source = "ic_speed_white_64.png",
				HeightRequest = 25,
				WidthRequest = 25
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex(sideColor),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			Label titleLabel = new Label
			{
				Text = _.GetString("Speed"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			// Comma decimals are used for display only; the decimal parsing above used the raw
			// string.
			string valor = notificationHist.Velocidade.Replace('.', ',');

			Label descriptionLabel = new Label
			{
				Text = valor + _.GetString("KmpH"),
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);
			gridMain.Children.Add(titleLabel, 0, 0);

			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);
        }
		/// <summary>
		/// Applies the same limit rule to engine temperature. The value is shown as received,
		/// followed by " °C", without the comma swap used for overlap and speed.
		/// </summary>
		void stackTemperature(NotificationData notificationHist)
		{
			string sideColor = "";
			string temp_min = notificationHist.Temp_Min.Replace(",", ".");
			string temp_max = notificationHist.Temp_Max.Replace(",", ".");
			decimal temp_dec_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
			decimal temp_dec_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
			decimal temperatura = decimal.Parse(notificationHist.Temperatura, CultureInfo.InvariantCulture);

			if (temperatura >= temp_dec_min)
			{
				if (temperatura >= temp_dec_max)
				{
					msgAltaQtde++;
					sideColor = "#E74C3C";
				}
				else
				{
					msgElevadoQtde++;
					sideColor = "#FFB845";
				}
			}
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			// This icon has no fixed size or margin and is aligned to the bottom of the coloured
			// column, unlike the 25 by 25 icons of the other builders.
			Image iconImage = new Image()
			{
				Source = "ic_temperature_white_64.png",
				VerticalOptions = LayoutOptions.EndAndExpand,
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex(sideColor),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			Label titleLabel = new Label
			{
				Text = _.GetString("EngTemperature"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};
			gridMain.Children.Add(titleLabel, 0, 0);

			// The text comes straight from Temperatura, so the card shows exactly what the server
			// sent.
			Label descriptionLabel = new Label
			{
				Text = $"{notificationHist.Temperatura}" + " °C",
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);

			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);
        }
		/// <summary>
		/// Applies the same limit rule to hydraulic oil, and shows the value in °C with the oil
		/// icon.
		/// </summary>
		void stackHidrOil(NotificationData notificationHist)
		{
			string sideColor = "";
			string oil_min = notificationHist.Oleo_Hid_Min.Replace(",", ".");
			string oil_max = notificationHist.Oleo_Hid_Max.Replace(",", ".");
			decimal oil_min_dec = decimal.Parse(oil_min, CultureInfo.InvariantCulture);
			decimal oil_max_dec = decimal.Parse(oil_max, CultureInfo.InvariantCulture);
			decimal hid_oil = decimal.Parse(notificationHist.Oleo_Hidraulico, CultureInfo.InvariantCulture);

			if (hid_oil >= oil_min_dec)
			{
				if (hid_oil >= oil_max_dec)
				{
					msgAltaQtde++;
					sideColor = "#E74C3C";
				}
				else
				{
					msgElevadoQtde++;
					sideColor = "#FFB845";
				}
			}
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			Image iconImage = new Image()
			{
				Margin = 5,
				Source = "ic_oil_temperature_white_64.png",
				HeightRequest = 25,
				WidthRequest = 25
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex(sideColor),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			Label titleLabel = new Label
			{
				Text = _.GetString("HydraulicOil"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};
			gridMain.Children.Add(titleLabel, 0, 0);

			// The oil value is shown as received, without the dot-to-comma change.
			Label descriptionLabel = new Label
			{
				Text = $"{notificationHist.Oleo_Hidraulico}" + " °C",
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);

			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);
        }
		/// <summary>
		/// Colours the card by where the reading sits relative to its band. At or below min it is
		/// amber with the min icon and an elevated count; at or above max it is red with the max
		/// icon and a high count; strictly between the two it gets no icon, no colour and no count.
		/// Both tests run independently, so if min is at or above max a reading can pass both; the
		/// max result then overwrites the min one and both counters rise.
		/// </summary>
		void stackSprayPressure(NotificationData notificationHist)
		{
            string sideColor = "";
            string press_pulv_min = notificationHist.Pressao_Pulv_Min.Replace(",", ".");
			string press_pulv_max = notificationHist.Pressao_Pulv_Max.Replace(",", ".");
			decimal press_pulv_min_dec = decimal.Parse(press_pulv_min, CultureInfo.InvariantCulture);
			decimal press_pulv_max_dec = decimal.Parse(press_pulv_max, CultureInfo.InvariantCulture);
			decimal pressao_pulverizacao = decimal.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture);
			string thumb = "";

			// Here a low value is the warning case, the opposite of the other builders, where only
			// high values are flagged.
			if (pressao_pulverizacao <= press_pulv_min_dec)
			{
				msgElevadoQtde++;
				sideColor = "#FFB845";
				thumb = "ic_spray_pressure_min_White_64.png";
			}
			if (pressao_pulverizacao >= press_pulv_max_dec)
			{
				msgAltaQtde++;
				sideColor = "#E74C3C";
				thumb = "ic_spray_pressure_max_White_64.png";
			}
            StackLayout stackMain = new StackLayout()
            {
                Spacing = 2,
                Padding = 2,
                BackgroundColor = Color.Black
            };
            Grid gridMain = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

            // Bottom-aligned 40 by 40 icon with a margin of 10, showing the min or max pressure
            // picture chosen above.
            Image iconImage = new Image()
			{
				VerticalOptions = LayoutOptions.End,
				Source = thumb,
				Margin = 10,
				HeightRequest = 40,
				WidthRequest = 40
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex(sideColor),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			Label titleLabel = new Label
			{
				Text = _.GetString("SprayPressure"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};
			gridMain.Children.Add(titleLabel, 0, 0);

			Label descriptionLabel = new Label
			{
				Text = $"{notificationHist.Pressao_Pulverizacao}" + " BAR",
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);

			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);
        }
		/// <summary>
		/// Draws a blue card with fixed connection text and counts it as normal. Its timestamp uses
		/// a uniform margin of 2 instead of the top-right margin the other cards use.
		/// </summary>
		void stackConnected(NotificationData notificationHist)
		{
			StackLayout stackMain = new StackLayout()
			{
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			Image iconImage = new Image()
			{
				Margin = 5,
				Source = "ic_connected_white_64.png",
				HeightRequest = 25,
				WidthRequest = 25
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex("#4169E1"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			// Criacao is shown as received; no date parsing happens anywhere in this class.
			Label timestamp = new Label
			{
				Text = $"{notificationHist.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = 2,
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(whiteGrid1, 1, 0);
			gridMain.Children.Add(timestamp, 1, 0);

			Label titleLabel = new Label
			{
				Text = _.GetString("Connected"),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};
			gridMain.Children.Add(titleLabel, 0, 0);

			Label descriptionLabel = new Label
			{
				Text = _.GetString("TopperConnected"),
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);

			stackMain.Children.Add(gridMain);

			myStackLayout.Children.Add(stackMain);

			msgNormalQtde++;
        }
		/// <summary>
		/// Generic card used by the list handlers. It has the same grid layout as the builders, but
		/// the icon, title, value and side colour all come from the arguments and no counter
		/// changes. Redrawing a list through it therefore leaves the three count labels as they
		/// were.
		/// </summary>
		void stackCall(NotificationData notificationData, string source_img, string label_msg, string label_texto, string color)
		{
			StackLayout stackMain = new StackLayout()
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				Spacing = 2,
				Padding = 2,
				BackgroundColor = Color.Black
			};
			Grid gridMain = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			gridMain.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });

			// Entries with a spray pressure get a margin of 15 around the icon instead of 5. The
			// check reads the entry itself, not the image passed in.
			int margin = 5;
			if (notificationData.Pressao_Pulverizacao != "0")
				margin = 15;

			Image iconImage = new Image()
			{
				Margin = margin,
				Source = source_img,
				HeightRequest = 25,
				WidthRequest = 25
			};
			BoxView normalGrid = new BoxView()
			{
				BackgroundColor = Color.FromHex(color),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gridMain.Children.Add(normalGrid, 0, 1, 0, 2);
			gridMain.Children.Add(iconImage, 0, 1, 0, 2);

			Label timestamp = new Label
			{
				Text = $"{notificationData.Criacao}",
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.Black,
				Margin = new Thickness(0, 3, 3, 0),
				FontAttributes = FontAttributes.Italic,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Start
			};
			BoxView whiteGrid1 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
            };

			gridMain.Children.Add(whiteGrid1, 1, 0);
            gridMain.Children.Add(timestamp, 1, 0);

            Label titleLabel = new Label
			{
				Text = $"{label_msg}",
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.White,
				Margin = new Thickness(3, 0, 3, 3),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};
			gridMain.Children.Add(titleLabel, 0, 0);

			Label descriptionLabel = new Label
			{
				Text = label_texto,
				TextColor = Color.Black,
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start
			};

			BoxView whiteGrid2 = new BoxView()
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};
			gridMain.Children.Add(whiteGrid2, 1, 1);
			gridMain.Children.Add(descriptionLabel, 1, 1);

			stackMain.Children.Add(gridMain);
			// Orientation is set after the grid is added; the frame holds only that one grid.
			stackMain.Orientation = StackOrientation.Vertical;
			myStackLayout.Children.Add(stackMain);
        }
		/// <summary>
		/// Redraws every loaded entry through stackCall for the type in pickervalue. It works out
		/// the colour the same way the builders do, but leaves the counters alone. For a single
		/// type, each matching entry gets one card; for 999, each entry gets at most one card,
		/// built from the last matching field.
		/// </summary>
		void allNotifications(object sender, EventArgs e)
		{
			string img = "";
			string msg = "";
			string texto = "";
			string color = "";

			// Clears the cards of the previous view before drawing.
			myStackLayout.Children.Clear();
			foreach (NotificationData hist in allListL)
			{
				img = msg = texto = color = ""; // nada do item anterior
				notificationHist = new NotificationData()
				{
					Id_Notificacao = hist.Id_Notificacao,
					Id_Hardware = hist.Id_Hardware,
					Id_Maquina = hist.Id_Maquina,
					Id_Usuario = hist.Id_Usuario,
					Id_Dispositivo = hist.Id_Dispositivo,
					Resumo_Diario = hist.Resumo_Diario,
					Hora_Resumo = hist.Hora_Resumo,
					Temperatura = hist.Temperatura,
					Temp_Min = hist.Temp_Min,
					Temp_Max = hist.Temp_Max,
					Velocidade = hist.Velocidade,
					Vel_Min = hist.Vel_Min,
					Vel_Max = hist.Vel_Max,
					Transpasse = hist.Transpasse,
					Transp_Min = hist.Transp_Min,
					Transp_Max = hist.Transp_Max,
					Oleo_Hidraulico = hist.Oleo_Hidraulico,
					Oleo_Hid_Min = hist.Oleo_Hid_Min,
					Oleo_Hid_Max = hist.Oleo_Hid_Max,
					Pressao_Pulverizacao = hist.Pressao_Pulverizacao,
					Pressao_Pulv_Min = hist.Pressao_Pulv_Min,
					Pressao_Pulv_Max = hist.Pressao_Pulv_Max,
					Horas_Maquina = hist.Horas_Maquina,
					Conectou_Telemetria = hist.Conectou_Telemetria,
					Criacao = hist.Criacao,
					Motivo_Parada = hist.Motivo_Parada,
					Eficiencia_Maquina = hist.Eficiencia_Maquina,
					Cerca_virtual = hist.Cerca_virtual,
					Variacao_Taxa = hist.Variacao_Taxa,
					Licensa_Telemetria = hist.Licensa_Telemetria,
					SN_Verificado = hist.SN_Verificado
				};

				// Temperature: red at or above max, amber at or above min, and no colour below
				// min. For example, with min 90 and max 100, a reading of 95 gives amber.
				if (pickervalue == 0)
				{
					if (notificationHist.Temperatura != "0")
					{
						texto = $"{notificationHist.Temperatura}" + " °C";
						img = "ic_temperature_white_64.png";
						msg = _.GetString("EngTemperature");
						// Cleared so that a reading below min gets no colour rather than keeping
						// one from the previous branch.
						color = "";
						string temp_min = notificationHist.Temp_Min.Replace(",", ".");
						string temp_max = notificationHist.Temp_Max.Replace(",", ".");
						decimal temp_dec_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
						decimal temp_dec_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
						decimal temperatura = decimal.Parse(notificationHist.Temperatura, CultureInfo.InvariantCulture);

						if (temperatura >= temp_dec_min)
						{
							if (temperatura >= temp_dec_max)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 1)
				{
					if (notificationHist.Velocidade != "0")
					{
						texto = $"{notificationHist.Velocidade}" + _.GetString("KmpH");
						img = "ic_speed_white_64.png";
						msg = _.GetString("Speed");
						color = "";
						string temp_min = notificationHist.Vel_Min.Replace(",", ".");
						string temp_max = notificationHist.Vel_Max.Replace(",", ".");
						decimal vel_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
						decimal vel_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
						decimal velocidade = decimal.Parse(notificationHist.Velocidade, CultureInfo.InvariantCulture);

						if (velocidade >= vel_min)
						{
							if (velocidade >= vel_max)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 2)
				{
					if (notificationHist.Transpasse != "0")
					{
						texto = $"{notificationHist.Transpasse}" + " %";
						img = "ic_overlap_white_64.png";
						msg = _.GetString("JobOverlap");
						string temp_min = notificationHist.Transp_Min.Replace(",", ".");
						string temp_max = notificationHist.Transp_Max.Replace(",", ".");
						decimal trans_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
						decimal trans_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
						decimal transpasse = decimal.Parse(notificationHist.Transpasse, CultureInfo.InvariantCulture);

						if (transpasse >= trans_min)
						{
							if (transpasse >= trans_max)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 3)
				{
					if (notificationHist.Horas_Maquina != "0")
					{
						// In single-type mode the hour suffix is the "Hour_h" string, matching
						// stackMachineHour.
						texto = $"{notificationHist.Horas_Maquina}" + _.GetString("Hour_h");
						img = "ic_hour_white_64.png";
						msg = _.GetString("HourMeter");
						color = "#4169E1";

						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				// The summary text is passed raw, without the dot-to-comma change that
				// stackSummaryDaily makes.
				if (pickervalue == 4)
				{
					if (notificationHist.Resumo_Diario != "N")
					{
						texto = $"{notificationHist.Resumo_Diario}";
						img = "ic_summary_white_64.png";
						msg = _.GetString("Summary");
						color = "#4169E1";
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 5)
				{
					if (notificationHist.Conectou_Telemetria == "S")
					{
						texto = _.GetString("TopperConnected");
						img = "ic_connected_white_64.png";
						msg = _.GetString("Connected");
						color = "#4169E1";
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 6)
				{
					if (notificationHist.Oleo_Hidraulico != "0")
					{
						texto = $"{notificationHist.Oleo_Hidraulico}" + " °C";
						img = "ic_oil_temperature_white_64.png";
						msg = _.GetString("HydraulicOil");
						color = "";
						string oil_min = notificationHist.Oleo_Hid_Min.Replace(",", ".");
						string oil_max = notificationHist.Oleo_Hid_Max.Replace(",", ".");
						decimal oil_min_dec = decimal.Parse(oil_min, CultureInfo.InvariantCulture);
						decimal oil_max_dec = decimal.Parse(oil_max, CultureInfo.InvariantCulture);
						decimal hid_oil = decimal.Parse(notificationHist.Oleo_Hidraulico, CultureInfo.InvariantCulture);

						if (hid_oil >= oil_min_dec)
						{
							if (hid_oil >= oil_max_dec)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				// Spray pressure: img is set only when the reading is outside the band. A reading
				// between min and max gets an empty icon and an empty colour.
				if (pickervalue == 7)
				{
					if (notificationHist.Pressao_Pulverizacao != "0")
					{
						texto = $"{notificationHist.Pressao_Pulverizacao}" + " BAR";
						msg = _.GetString("SprayPressure");
						string press_pulv_min = notificationHist.Pressao_Pulv_Min.Replace(",", ".");
						string press_pulv_max = notificationHist.Pressao_Pulv_Max.Replace(",", ".");
						decimal press_pulv_min_dec = decimal.Parse(press_pulv_min, CultureInfo.InvariantCulture);
						decimal press_pulv_max_dec = decimal.Parse(press_pulv_max, CultureInfo.InvariantCulture);
						decimal pressao_pulverizacao = decimal.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture);
						color = "";
						if (pressao_pulverizacao <= press_pulv_min_dec)
						{
							color = "#FFB845";
							img = "ic_spray_pressure_min_White_64.png";
						}
						if (pressao_pulverizacao >= press_pulv_max_dec)
						{
							color = "#E74C3C";
							img = "ic_spray_pressure_max_White_64.png";
						}
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				// All types. Every check below runs, and later matches overwrite texto, img, msg
				// and color. The field shown therefore follows this priority: spray pressure over
				// hydraulic oil, then overlap, speed, temperature, hour meter, summary, and
				// connected last. For example, an entry with both temperature and speed shows
				// speed. The load uses a different order, with connected first.
				if (pickervalue == 999)
				{
					if (notificationHist.Conectou_Telemetria == "S")
					{
						texto = _.GetString("TopperConnected");
						img = "ic_connected_white_64.png";
						msg = _.GetString("Connected");
						color = "#4169E1";

					}
					if (notificationHist.Resumo_Diario != "N")
					{
						texto = $"{notificationHist.Resumo_Diario}";
						img = "ic_summary_white_64.png";
						msg = _.GetString("Summary");
						color = "#4169E1";
					}
					if (notificationHist.Horas_Maquina != "0")
					{
						// Here the hour suffix is a fixed " hr" rather than the "Hour_h" string.
						texto = $"{notificationHist.Horas_Maquina}" + " hr";
						img = "ic_hour_white_64.png";
						msg = _.GetString("HourMeter");
						color = "#4169E1";
					}
					if (notificationHist.Temperatura != "0")
					{
						texto = $"{notificationHist.Temperatura}" + " °C";
						img = "ic_temperature_white_64.png";
						msg = _.GetString("EngTemperature");
						color = "";
						string temp_min = notificationHist.Temp_Min.Replace(",", ".");
						string temp_max = notificationHist.Temp_Max.Replace(",", ".");
						decimal temp_dec_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
						decimal temp_dec_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
						decimal temperatura = decimal.Parse(notificationHist.Temperatura, CultureInfo.InvariantCulture);

						if (temperatura >= temp_dec_min)
						{
							if (temperatura >= temp_dec_max)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
					}
					if (notificationHist.Velocidade != "0")
					{
						texto = $"{notificationHist.Velocidade}" + _.GetString("KmpH");
						img = "ic_speed_white_64.png";
						msg = _.GetString("Speed");
						color = "";
						string temp_min = notificationHist.Vel_Min.Replace(",", ".");
						string temp_max = notificationHist.Vel_Max.Replace(",", ".");
						decimal vel_min = decimal.Parse(temp_min, CultureInfo.InvariantCulture);
						decimal vel_max = decimal.Parse(temp_max, CultureInfo.InvariantCulture);
						decimal velocidade = decimal.Parse(notificationHist.Velocidade, CultureInfo.InvariantCulture);

						if (velocidade >= vel_min)
						{
							if (velocidade >= vel_max)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
					}
					if (notificationHist.Transpasse != "0")
					{
						texto = $"{notificationHist.Transpasse}" + " %";
						img = "ic_overlap_white_64.png";
						msg = _.GetString("JobOverlap");
						string transp_min = notificationHist.Transp_Min.Replace(",", ".");
						string transp_max = notificationHist.Transp_Max.Replace(",", ".");
						decimal transp_dec_min = decimal.Parse(transp_min, CultureInfo.InvariantCulture);
						decimal transp_dec_max = decimal.Parse(transp_max, CultureInfo.InvariantCulture);
						decimal transpasse = decimal.Parse(notificationHist.Transpasse, CultureInfo.InvariantCulture);

						if (transpasse >= transp_dec_min)
						{
							if (transpasse >= transp_dec_max)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
					}
					if (notificationHist.Oleo_Hidraulico != "0")
					{
						texto = $"{notificationHist.Oleo_Hidraulico}" + " °C";
						img = "ic_oil_temperature_white_64.png";
						msg = _.GetString("HydraulicOil");
						color = "";
						string oil_min = notificationHist.Oleo_Hid_Min.Replace(",", ".");
						string oil_max = notificationHist.Oleo_Hid_Max.Replace(",", ".");
						decimal oil_min_dec = decimal.Parse(oil_min, CultureInfo.InvariantCulture);
						decimal oil_max_dec = decimal.Parse(oil_max, CultureInfo.InvariantCulture);
						decimal hidr_oil = decimal.Parse(notificationHist.Oleo_Hidraulico, CultureInfo.InvariantCulture);

						if (hidr_oil >= oil_min_dec)
						{
							if (hidr_oil >= oil_max_dec)
							{
								color = "#E74C3C";
							}
							else
							{
								color = "#FFB845";
							}
						}
					}
					if (notificationHist.Pressao_Pulverizacao != "0")
					{
						texto = $"{notificationHist.Pressao_Pulverizacao}" + " BAR";
						msg = _.GetString("SprayPressure");
						string press_pulv_min = notificationHist.Pressao_Pulv_Min.Replace(",", ".");
						string press_pulv_max = notificationHist.Pressao_Pulv_Max.Replace(",", ".");
						decimal press_pulv_min_dec = decimal.Parse(press_pulv_min, CultureInfo.InvariantCulture);
						decimal press_pulv_max_dec = decimal.Parse(press_pulv_max, CultureInfo.InvariantCulture);
						decimal pressao_pulverizacao = decimal.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture);
						color = "";
						if (pressao_pulverizacao <= press_pulv_min_dec)
						{
							color = "#FFB845";
							img = "ic_spray_pressure_min_White_64.png";
						}
						if (pressao_pulverizacao >= press_pulv_max_dec)
						{
							color = "#E74C3C";
							img = "ic_spray_pressure_max_White_64.png";
						}
					}
					if (msg != "") // um item sem nenhum dos valores não vira cartão
						this.stackCall(notificationHist, img, msg, texto, color);
				}
			}
		}
		/// <summary>
		/// Redraws regularListL in blue through stackCall. Only the hour-meter, summary and
		/// connected types, plus 999, draw anything; any other pickervalue leaves the page empty.
		/// The counters and labels are not changed.
		/// </summary>
		void regularNotifications(object sender, EventArgs e)
        {
			string img = "";
			string msg = "";
			string texto = "";
			// Blue for every card, since regular entries carry no limits.
			string color = "#4169E1";

			myStackLayout.Children.Clear();
			foreach (NotificationData hist in regularListL)
			{
				notificationHist = new NotificationData()
				{
					Id_Notificacao = hist.Id_Notificacao,
					Id_Hardware = hist.Id_Hardware,
					Id_Maquina = hist.Id_Maquina,
					Id_Usuario = hist.Id_Usuario,
					Id_Dispositivo = hist.Id_Dispositivo,
					Resumo_Diario = hist.Resumo_Diario,
					Hora_Resumo = hist.Hora_Resumo,
					Temperatura = hist.Temperatura,
					Temp_Min = hist.Temp_Min,
					Temp_Max = hist.Temp_Max,
					Velocidade = hist.Velocidade,
					Vel_Min = hist.Vel_Min,
					Vel_Max = hist.Vel_Max,
					Transpasse = hist.Transpasse,
					Transp_Min = hist.Transp_Min,
					Transp_Max = hist.Transp_Max,
					Oleo_Hidraulico = hist.Oleo_Hidraulico,
					Oleo_Hid_Min = hist.Oleo_Hid_Min,
					Oleo_Hid_Max = hist.Oleo_Hid_Max,
					Pressao_Pulverizacao = hist.Pressao_Pulverizacao,
					Pressao_Pulv_Min = hist.Pressao_Pulv_Min,
					Pressao_Pulv_Max = hist.Pressao_Pulv_Max,
					Horas_Maquina = hist.Horas_Maquina,
					Conectou_Telemetria = hist.Conectou_Telemetria,
					Criacao = hist.Criacao,
					Motivo_Parada = hist.Motivo_Parada,
					Eficiencia_Maquina = hist.Eficiencia_Maquina,
					Cerca_virtual = hist.Cerca_virtual,
					Variacao_Taxa = hist.Variacao_Taxa,
					Licensa_Telemetria = hist.Licensa_Telemetria,
					SN_Verificado = hist.SN_Verificado
				};

				// The entry is drawn only if it carries the field of the current type. A regular
				// entry of another kind is skipped.
				if (pickervalue == 3)
				{
					if (notificationHist.Horas_Maquina != "0")
					{
						texto = $"{notificationHist.Horas_Maquina}" + _.GetString("Hour_h");
						img = "ic_hour_white_64.png";
						msg = _.GetString("HourMeter");
						color = "#4169E1";

						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 4)
				{
					if (notificationHist.Resumo_Diario != "N")
					{
						texto = $"{notificationHist.Resumo_Diario}";
						img = "ic_summary_white_64.png";
						msg = _.GetString("Summary");
						color = "#4169E1";
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				if (pickervalue == 5)
				{
					if (notificationHist.Conectou_Telemetria == "S")
					{
						texto = _.GetString("TopperConnected");
						img = "ic_connected_white_64.png";
						msg = _.GetString("Connected");
						color = "#4169E1";
						this.stackCall(notificationHist, img, msg, texto, color);
					}
				}
				// For 999, every entry gets a card. Later matches overwrite earlier ones, so hour
				// meter wins over summary, and summary wins over connected.
				if (pickervalue == 999)
				{

					if (notificationHist.Conectou_Telemetria == "S")
					{
						texto = _.GetString("TopperConnected");
						img = "ic_connected_white_64.png";
						msg = _.GetString("Connected");
					}
					if (notificationHist.Resumo_Diario != "N")
					{
						texto = $"{notificationHist.Resumo_Diario}";
						img = "ic_summary_white_64.png";
						msg = _.GetString("Summary");
					}
					if (notificationHist.Horas_Maquina != "0")
					{
						texto = $"{notificationHist.Horas_Maquina}" + _.GetString("Hour_h");
						img = "ic_hour_white_64.png";
						msg = _.GetString("HourMeter");
					}
					if (notificationHist.Conectou_Telemetria == "S")
					{
						texto = _.GetString("TopperConnected");
						img = "ic_connected_white_64.png";
						msg = _.GetString("Connected");
					}
					if (notificationHist.Resumo_Diario != "N")
					{
						texto = $"{notificationHist.Resumo_Diario}";
						img = "ic_summary_white_64.png";
						msg = _.GetString("Summary");
					}
					if (notificationHist.Horas_Maquina != "0")
					{
						texto = $"{notificationHist.Horas_Maquina}" + _.GetString("Hour_h");
						img = "ic_hour_white_64.png";
						msg = _.GetString("HourMeter");
					}
					this.stackCall(notificationHist, img, msg, texto, color);
				}
			}
		}
		/// <summary>
		/// Redraws elevatedListL in amber for the current type. The colour is not recomputed,
		/// because entries joined this list already classified. The hour, summary and connected
		/// types draw nothing from this list.
		/// </summary>
		void elevatedNotifications(object sender, EventArgs e)
        {
			string img = "";
			string msg = "";
			string texto = "";
			// Amber for every card, matching the colour the builders give elevated readings.
			string color = "#FFB845";

			myStackLayout.Children.Clear();
            foreach (NotificationData hist in elevatedListL)
            {
                notificationHist = new NotificationData()
                {
                    Id_Notificacao = hist.Id_Notificacao,
                    Id_Hardware = hist.Id_Hardware,
                    Id_Maquina = hist.Id_Maquina,
                    Id_Usuario = hist.Id_Usuario,
                    Id_Dispositivo = hist.Id_Dispositivo,
                    Resumo_Diario = hist.Resumo_Diario,
                    Hora_Resumo = hist.Hora_Resumo,
                    Temperatura = hist.Temperatura,
                    Temp_Min = hist.Temp_Min,
                    Temp_Max = hist.Temp_Max,
                    Velocidade = hist.Velocidade,
                    Vel_Min = hist.Vel_Min,
                    Vel_Max = hist.Vel_Max,
                    Transpasse = hist.Transpasse,
                    Transp_Min = hist.Transp_Min,
                    Transp_Max = hist.Transp_Max,
                    Oleo_Hidraulico = hist.Oleo_Hidraulico,
                    Oleo_Hid_Min = hist.Oleo_Hid_Min,
                    Oleo_Hid_Max = hist.Oleo_Hid_Max,
                    Pressao_Pulverizacao = hist.Pressao_Pulverizacao,
                    Pressao_Pulv_Min = hist.Pressao_Pulv_Min,
                    Pressao_Pulv_Max = hist.Pressao_Pulv_Max,
                    Horas_Maquina = hist.Horas_Maquina,
                    Conectou_Telemetria = hist.Conectou_Telemetria,
                    Criacao = hist.Criacao,
                    Motivo_Parada = hist.Motivo_Parada,
                    Eficiencia_Maquina = hist.Eficiencia_Maquina,
                    Cerca_virtual = hist.Cerca_virtual,
                    Variacao_Taxa = hist.Variacao_Taxa,
                    Licensa_Telemetria = hist.Licensa_Telemetria,
                    SN_Verificado = hist.SN_Verificado
                };
                // An elevated entry is shown only if it carries the field of the current type. An
                // entry listed for another reading is skipped.
                if(pickervalue == 0)
                {
                    if (notificationHist.Temperatura != "0")
                    {
                        texto = $"{notificationHist.Temperatura}" + " °C";
                        img = "ic_temperature_white_64.png";
                        msg = _.GetString("EngTemperature");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if(pickervalue == 1)
                {
                    if (notificationHist.Velocidade != "0")
                    {
                        texto = $"{notificationHist.Velocidade}" + _.GetString("KmpH");
                        img = "ic_speed_white_64.png";
                        msg = _.GetString("Speed");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if (pickervalue == 2)
                {
                    if (notificationHist.Transpasse != "0")
                    {
                        texto = $"{notificationHist.Transpasse}" + " %";
                        img = "ic_overlap_white_64.png";
                        msg = _.GetString("JobOverlap");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if (pickervalue == 6)
                {
                    if (notificationHist.Oleo_Hidraulico != "0")
                    {
                        texto = $"{notificationHist.Oleo_Hidraulico}" + " °C";
                        img = "ic_oil_temperature_white_64.png";
                        msg = _.GetString("HydraulicOil");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if (pickervalue == 7)
                {
                    if (notificationHist.Pressao_Pulverizacao != "0")
                    {
                        texto = $"{notificationHist.Pressao_Pulverizacao}" + " BAR";
                        msg = _.GetString("SprayPressure");
                        // These comparisons use float rather than decimal, and decide only the
                        // icon: min picture at or below min, max picture at or above max.
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) <= float.Parse(notificationHist.Pressao_Pulv_Min.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_min_White_64.png";
                        }
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) >= float.Parse(notificationHist.Pressao_Pulv_Max.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_max_White_64.png";
                        }
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                // For 999, later matches overwrite earlier ones: spray pressure over hydraulic
                // oil, then overlap, speed, and temperature last. A card is drawn for every entry
                // in the list.
                if (pickervalue == 999)
                {
                    if (notificationHist.Temperatura != "0")
                    {
                        texto = $"{notificationHist.Temperatura}" + " °C";
                        img = "ic_temperature_white_64.png";
                        msg = _.GetString("EngTemperature");
                    }
                    if (notificationHist.Velocidade != "0")
                    {
                        texto = $"{notificationHist.Velocidade}" + _.GetString("KmpH");
                        img = "ic_speed_white_64.png";
                        msg = _.GetString("Speed");
                    }
                    if (notificationHist.Transpasse != "0")
                    {
                        texto = $"{notificationHist.Transpasse}" + " %";
                        img = "ic_overlap_white_64.png";
                        msg = _.GetString("JobOverlap");
                    }
                    if (notificationHist.Oleo_Hidraulico != "0")
                    {
                        texto = $"{notificationHist.Oleo_Hidraulico}" + " °C";
                        img = "ic_oil_temperature_white_64.png";
                        msg = _.GetString("HydraulicOil");
                    }
                    if (notificationHist.Pressao_Pulverizacao != "0")
                    {
                        texto = $"{notificationHist.Pressao_Pulverizacao}" + " BAR";
                        msg = _.GetString("SprayPressure");
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) <= float.Parse(notificationHist.Pressao_Pulv_Min.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_min_White_64.png";
                        }
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) >= float.Parse(notificationHist.Pressao_Pulv_Max.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_max_White_64.png";
                        }
                    }
                    this.stackCall(notificationHist, img, msg, texto, color);
                }
            }
        }
		/// <summary>
		/// Redraws highListL in red through stackCall. It follows the same per-type and 999 rules
		/// as elevatedNotifications, and leaves the counters unchanged.
		/// </summary>
		void highNotifications(object sender, EventArgs e)
        {
			string img = "";
			string msg = "";
			string texto = "";
			// Red for every card, matching the colour the builders give high readings.
			string color = "#E74C3C";

			myStackLayout.Children.Clear();
            foreach (NotificationData hist in highListL)
            {
                notificationHist = new NotificationData()
                {
                    Id_Notificacao = hist.Id_Notificacao,
                    Id_Hardware = hist.Id_Hardware,
                    Id_Maquina = hist.Id_Maquina,
                    Id_Usuario = hist.Id_Usuario,
                    Id_Dispositivo = hist.Id_Dispositivo,
                    Resumo_Diario = hist.Resumo_Diario,
                    Hora_Resumo = hist.Hora_Resumo,
                    Temperatura = hist.Temperatura,
                    Temp_Min = hist.Temp_Min,
                    Temp_Max = hist.Temp_Max,
                    Velocidade = hist.Velocidade,
                    Vel_Min = hist.Vel_Min,
                    Vel_Max = hist.Vel_Max,
                    Transpasse = hist.Transpasse,
                    Transp_Min = hist.Transp_Min,
                    Transp_Max = hist.Transp_Max,
                    Oleo_Hidraulico = hist.Oleo_Hidraulico,
                    Oleo_Hid_Min = hist.Oleo_Hid_Min,
                    Oleo_Hid_Max = hist.Oleo_Hid_Max,
                    Pressao_Pulverizacao = hist.Pressao_Pulverizacao,
                    Pressao_Pulv_Min = hist.Pressao_Pulv_Min,
                    Pressao_Pulv_Max = hist.Pressao_Pulv_Max,
                    Horas_Maquina = hist.Horas_Maquina,
                    Conectou_Telemetria = hist.Conectou_Telemetria,
                    Criacao = hist.Criacao,
                    Motivo_Parada = hist.Motivo_Parada,
                    Eficiencia_Maquina = hist.Eficiencia_Maquina,
                    Cerca_virtual = hist.Cerca_virtual,
                    Variacao_Taxa = hist.Variacao_Taxa,
                    Licensa_Telemetria = hist.Licensa_Telemetria,
                    SN_Verificado = hist.SN_Verificado
                };
                if(pickervalue == 0)
                {
                    if (notificationHist.Temperatura != "0")
                    {
                        texto = $"{notificationHist.Temperatura}" + " °C";
                        img = "ic_temperature_white_64.png";
                        msg = _.GetString("EngTemperature");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if(pickervalue == 1)
                {
                    if (notificationHist.Velocidade != "0")
                    {
                        texto = $"{notificationHist.Velocidade}" + _.GetString("KmpH");
                        img = "ic_speed_white_64.png";
                        msg = _.GetString("Speed");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if (pickervalue == 2)
                {
                    if (notificationHist.Transpasse != "0")
                    {
                        texto = $"{notificationHist.Transpasse}" + " %";
                        img = "ic_overlap_white_64.png";
                        msg = _.GetString("JobOverlap");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if (pickervalue == 6)
                {
                    if (notificationHist.Oleo_Hidraulico != "0")
                    {
                        texto = $"{notificationHist.Oleo_Hidraulico}" + " °C";
                        img = "ic_oil_temperature_white_64.png";
                        msg = _.GetString("HydraulicOil");
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                if (pickervalue == 7)
                {
                    if (notificationHist.Pressao_Pulverizacao != "0")
                    {
                        texto = $"{notificationHist.Pressao_Pulverizacao}" + " BAR";
                        msg = _.GetString("SprayPressure");
                        // For a high spray reading this normally picks the max icon, since the
                        // reading sits at or above its maximum.
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) <= float.Parse(notificationHist.Pressao_Pulv_Min.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_min_White_64.png";
                        }
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) >= float.Parse(notificationHist.Pressao_Pulv_Max.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_max_White_64.png";
                        }
                        this.stackCall(notificationHist, img, msg, texto, color);
                    }
                }
                // Same overwrite order as the elevated list, so the last matching field of each
                // entry is shown.
                if (pickervalue == 999)
                {
                    if (notificationHist.Temperatura != "0")
                    {
                        texto = $"{notificationHist.Temperatura}" + " °C";
                        img = "ic_temperature_white_64.png";
                        msg = _.GetString("EngTemperature");
                    }
                    if (notificationHist.Velocidade != "0")
                    {
                        texto = $"{notificationHist.Velocidade}" + _.GetString("KmpH");
                        img = "ic_speed_white_64.png";
                        msg = _.GetString("Speed");
                    }
                    if (notificationHist.Transpasse != "0")
                    {
                        texto = $"{notificationHist.Transpasse}" + " %";
                        img = "ic_overlap_white_64.png";
                        msg = _.GetString("JobOverlap");
                    }
                    if (notificationHist.Oleo_Hidraulico != "0")
                    {
                        texto = $"{notificationHist.Oleo_Hidraulico}" + " °C";
                        img = "ic_oil_temperature_white_64.png";
                        msg = _.GetString("HydraulicOil");
                    }
                    if (notificationHist.Pressao_Pulverizacao != "0")
                    {
                        texto = $"{notificationHist.Pressao_Pulverizacao}" + " BAR";
                        msg = _.GetString("SprayPressure");
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) <= float.Parse(notificationHist.Pressao_Pulv_Min.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_min_White_64.png";
                        }
                        if (float.Parse(notificationHist.Pressao_Pulverizacao, CultureInfo.InvariantCulture) >= float.Parse(notificationHist.Pressao_Pulv_Max.Replace(",", "."), CultureInfo.InvariantCulture))
                        {
                            img = "ic_spray_pressure_max_White_64.png";
                        }
                    }
                    this.stackCall(notificationHist, img, msg, texto, color);
                }
            }
        }
		/// <summary>
		/// Rebuilds the view for the newly selected index from allListL through the stack*
		/// builders, which recount from zero. Unlike the load, it does not touch the severity
		/// lists, so the elevated, high and regular handlers still show the load-time sorting.
		/// pickervalue is set inside the loop, so with no loaded entries it keeps its previous
		/// value.
		/// </summary>
		void PickerChange(object sender, EventArgs e)
		{
			myStackLayout.Children.Clear();
			// Reset before the loop, because the builders only ever add to the counters.
			msgNormalQtde = 0;
			msgElevadoQtde = 0;
			msgAltaQtde = 0;
			Picker picker = sender as Picker;
			foreach (NotificationData hist in allListL)
			{
				notificationHist = new NotificationData()
				{
					Id_Notificacao = hist.Id_Notificacao,
					Id_Hardware = hist.Id_Hardware,
					Id_Maquina = hist.Id_Maquina,
					Id_Usuario = hist.Id_Usuario,
					Id_Dispositivo = hist.Id_Dispositivo,
					Resumo_Diario = hist.Resumo_Diario,
					Hora_Resumo = hist.Hora_Resumo,
					Temperatura = hist.Temperatura,
					Temp_Min = hist.Temp_Min,
					Temp_Max = hist.Temp_Max,
					Velocidade = hist.Velocidade,
					Vel_Min = hist.Vel_Min,
					Vel_Max = hist.Vel_Max,
					Transpasse = hist.Transpasse,
					Transp_Min = hist.Transp_Min,
					Transp_Max = hist.Transp_Max,
					Oleo_Hidraulico = hist.Oleo_Hidraulico,
					Oleo_Hid_Min = hist.Oleo_Hid_Min,
					Oleo_Hid_Max = hist.Oleo_Hid_Max,
					Pressao_Pulverizacao = hist.Pressao_Pulverizacao,
					Pressao_Pulv_Min = hist.Pressao_Pulv_Min,
					Pressao_Pulv_Max = hist.Pressao_Pulv_Max,
					Horas_Maquina = hist.Horas_Maquina,
					Conectou_Telemetria = hist.Conectou_Telemetria,
					Criacao = hist.Criacao,
					Motivo_Parada = hist.Motivo_Parada,
					Eficiencia_Maquina = hist.Eficiencia_Maquina,
					Cerca_virtual = hist.Cerca_virtual,
					Variacao_Taxa = hist.Variacao_Taxa,
					Licensa_Telemetria = hist.Licensa_Telemetria,
					SN_Verificado = hist.SN_Verificado
				};
				// Each index draws only entries whose matching field is present, and the builder
				// decides colour and count.
				if (picker.SelectedIndex == 0)
				{
					if (notificationHist.Temperatura != "0")
					{
						this.stackTemperature(notificationHist);

					}
					// Stores the chosen type so the list handlers later filter the same way.
					pickervalue = 0;
				}
				if (picker.SelectedIndex == 1)
				{
					if (notificationHist.Velocidade != "0")
					{
						this.stackSpeed(notificationHist);
					}
					pickervalue = 1;
				}
				if (picker.SelectedIndex == 2)
				{
					if (notificationHist.Transpasse != "0")
					{
						this.stackOverlap(notificationHist);
					}
					pickervalue = 2;
				}
				if (picker.SelectedIndex == 3)
				{
					if (notificationHist.Horas_Maquina != "0")
					{
						this.stackMachineHour(notificationHist);
					}
					pickervalue = 3;
				}
				if (picker.SelectedIndex == 4)
				{
					if (notificationHist.Resumo_Diario != "N")
					{
						this.stackSummaryDaily(notificationHist);
					}
					pickervalue = 4;
				}
				if (picker.SelectedIndex == 5)
				{
					if (notificationHist.Conectou_Telemetria == "S")
					{
						this.stackConnected(notificationHist);
					}
					pickervalue = 5;
				}
				if (picker.SelectedIndex == 6)
				{
					if (notificationHist.Oleo_Hidraulico != "0")
                    {
						this.stackHidrOil(notificationHist);
					}
					pickervalue = 6;
				}
				if (picker.SelectedIndex == 7)
				{
					if (notificationHist.Pressao_Pulverizacao != "0")
					{
						this.stackSprayPressure(notificationHist);
					}
					pickervalue = 7;
				}
				// All view. Each entry gets a card for every field it carries, so an entry with
				// both temperature and speed produces two cards and can add to two counters. At
				// load time an entry gives at most one card. The same picker_length condition
				// applies as in the load.
				if (picker.SelectedIndex == picker_length - 1)
				{
					if (notificationHist.Temperatura != "0")
					{
						this.stackTemperature(notificationHist);
					}
					if (notificationHist.Velocidade != "0")
					{
						this.stackSpeed(notificationHist);
					}
					if (notificationHist.Transpasse != "0")
					{
						this.stackOverlap(notificationHist);
					}
					if (notificationHist.Horas_Maquina != "0")
					{
						this.stackMachineHour(notificationHist);
					}
					if (notificationHist.Resumo_Diario != "N")
					{
						this.stackSummaryDaily(notificationHist);
					}
					if (notificationHist.Conectou_Telemetria == "S")
					{
						this.stackConnected(notificationHist);
					}
					if (notificationHist.Oleo_Hidraulico != "0")
					{
						this.stackHidrOil(notificationHist);
					}
					if (notificationHist.Pressao_Pulverizacao != "0")
					{
						this.stackSprayPressure(notificationHist);
					}
					// 999 tells the list handlers to use their all-types branch.
					pickervalue = 999;
				}
			}
			// Written once after the loop, from counters that started at zero.
			normalQtde.Text = msgNormalQtde.ToString();
			elevadaQtde.Text = msgElevadoQtde.ToString();
			altaQtde.Text = msgAltaQtde.ToString();
		}	
		/// <summary>
		/// Pushes a new main tabbed page for the stored user on top of this page, which stays on
		/// the navigation stack beneath it.
		/// </summary>
		async void Toolbar_Home(object sender, EventArgs e)
        {
			await Navigation.PushAsync(new TabbedPageMain(user));
		}
		/// <summary>
		/// Asks for confirmation. On yes, it deletes the first stored User record, if there is one,
		/// and makes a fresh Login page the only page on the stack.
		/// </summary>
		async void ToolBar_Logout(object sender, EventArgs e)
        {
			bool act = await DisplayAlert(_.GetString("Attention"), _.GetString("ExitApp"), _.GetString("Yes"), _.GetString("No"));

			if (act)
			{
				// The using block disposes the DataAccess once the deletion and navigation finish.
				using (var db = new DataAccess())
				{
					// This local shadows the user field, which keeps its value; only the database
					// record is removed.
					User user = db.First<User>();
					if (user != null)
					{
						db.Delete<User>(user);
					}
					// Inserting Login before the current root and then popping to root leaves
					// Login as the sole page, so the back button cannot return to this history.
					Navigation.InsertPageBefore(new Login(), Navigation.NavigationStack.First());
					await Navigation.PopToRootAsync();
				}
			}
		}
	}
}
