/*
 * Saves this page's notification settings when the page is left. On disappearing, the page first
 * checks for internet access and ownership. If firstdata is true, it posts a new record. Otherwise
 * updateNotificationParams compares the stored record deviceMachineNot with the current switches
 * and entries, and puts a rebuilt record only when something differs. Both paths turn each switch
 * into an "S"/"N" flag with min/max strings, and the first bad limit pair stops the save with an
 * alert so nothing is sent. The two toolbar handlers navigate to the main tabbed page or log the
 * user out.
 */
using System;
using System.Globalization;
using System.Linq;
using App_Telemetria.Classes;
using App_Telemetria.Pages.TabbedPageBottom;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json.Linq;
using Plugin.XSnack;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Localization = DewCore.Xamarin.Localization._;

namespace App_Telemetria.Pages
{
	public partial class Notificacoes : ContentPage
	{
        /// <summary>
        /// Saving happens here, on leaving the page, not from a save button. The guards run in a
        /// fixed order. Without internet an alert is shown and nothing is saved. A non-owner leaves
        /// without saving. With all eight switches off, a first-time record is never posted, but an
        /// existing record still goes through the comparison in updateNotificationParams.
        /// </summary>
        protected override void OnDisappearing()
        {
            // This compares the enum's name, so only NetworkAccess.Internet passes. Any other
            // state, such as ConstrainedInternet, Local or None, is treated as having no
            // connection.
            if (Connectivity.NetworkAccess.ToString() != "Internet")
            {
                DisplayAlert(Localization.GetString("Attention"), Localization.GetString("NoConnection"), Localization.GetString("ConfirmWarning"));
                return;
            }

            // When isNotOwner is true the page leaves without building or sending anything,
            // whatever the switches show.
            if (isNotOwner == true)
            {
                return;
            }

            // All eight switches are off. With firstdata true nothing is posted, so no empty
            // record is created. With firstdata false the comparison still runs, so a stored
            // record whose flags were "S" is put back with every flag "N".
            if (!resumoSwitch.IsToggled && !velocidadeSwitch.IsToggled && !temperaturaSwitch.IsToggled &&
                !oleoHidraulicoSwitch.IsToggled && !pressaoPulvSwitch.IsToggled && !transpasseSwitch.IsToggled &&
                !horasmaquinaSwitch.IsToggled && !conectouSwitch.IsToggled)
            {

                if (firstdata == false)
                {
                    updateNotificationParams();
                }

                return;
            }

            // On this path the record is built without Id_Notificacao_App, uses the idHardware
            // field and goes to PostMachineNotification. The update path adds that id, takes the
            // hardware id from topper and uses PutMachineNotification.
            if (firstdata == true)
            {
                if (resumoSwitch.IsToggled)
                {
                    ValorResumo = "S";
                    // StartTime.Time is a TimeSpan, so its text has the form hh:mm:ss; for
                    // example, 8h30 is sent as "08:30:00". When the summary is off, the fixed
                    // "00:00:00" is sent instead.
                    ValorHoraResumo = StartTime.Time.ToString();
                }
                else
                {
                    ValorResumo = "N";
                    ValorHoraResumo = "00:00:00";
                }

                if (velocidadeSwitch.IsToggled)
                {
                    // Limite returns NaN for null, empty or non-numeric text. If either field
                    // fails, the user is asked to redo the operation and nothing is sent.
                    if (double.IsNaN(Limite(velMinEntry.Text)) || double.IsNaN(Limite(velMaxEntry.Text)))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    // Equal limits are rejected as well. For example, min 10 and max 10 gives 10
                    // <= 10, so ValuesAlert is shown.
                    if (Limite(velMaxEntry.Text) <= Limite(velMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorVelocidade = "S";
                    // The comma is swapped for a point so the text sent matches the number Limite
                    // checked; for example, "12,5" is sent as "12.5".
                    ValorVelMin = velMinEntry.Text.Replace(',', '.');
                    ValorVelMax = velMaxEntry.Text.Replace(',', '.');
                }
                else
                {
                    ValorVelocidade = "N";
                    ValorVelMin = "0";
                    ValorVelMax = "0";
                }

                if (temperaturaSwitch.IsToggled)
                {
                    if (string.IsNullOrWhiteSpace(tempMinEntry.Text) || string.IsNullOrWhiteSpace(tempMaxEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Convert.ToDouble(tempMaxEntry.Text) <= Convert.ToDouble(tempMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorTemp = "S";
                    // The range sent for temperature is the fixed pair 90 to 106, not the entry
                    // text. The entries only take part in the checks above.
                    ValorTempMin = "90";
                    ValorTempMax = "106";
                }
                else
                {
                    ValorTemp = "N";
                    ValorTempMin = "0";
                    ValorTempMax = "0";
                }

                if (oleoHidraulicoSwitch.IsToggled)
                {
                    if (string.IsNullOrWhiteSpace(oleoHidMinEntry.Text) || string.IsNullOrWhiteSpace(oleoHidMaxEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Convert.ToDouble(oleoHidMaxEntry.Text) <= Convert.ToDouble(oleoHidMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorOleoHid = "S";
                    // The range sent for hydraulic oil is the fixed pair 90 to 100. The entries
                    // only take part in the checks above.
                    ValorOleoHidMin = "90";
                    ValorOleoHidMax = "100";
                }
                else
                {
                    ValorOleoHid = "N";
                    ValorOleoHidMin = "0";
                    ValorOleoHidMax = "0";
                }

                if (pressaoPulvSwitch.IsToggled)
                {
                    // Pressure limits follow the same rules as speed: both must parse through
                    // Limite, max must be strictly greater than min, and commas become points in
                    // the text sent.
                    if (double.IsNaN(Limite(pressaoPulvMinEntry.Text)) || double.IsNaN(Limite(pressaoPulvMaxEntry.Text)))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Limite(pressaoPulvMaxEntry.Text) <= Limite(pressaoPulvMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    PressaoPulverizacao = "S";
                    PressaoPulvMin = pressaoPulvMinEntry.Text.Replace(',', '.');
                    PressaoPulvMax = pressaoPulvMaxEntry.Text.Replace(',', '.');
                }
                else
                {
                    PressaoPulverizacao = "N";
                    PressaoPulvMin = "0";
                    PressaoPulvMax = "0";
                }

                if (transpasseSwitch.IsToggled)
                {
                    // Max is tested before min here. Either value being NaN still fails the check
                    // the same way.
                    if (double.IsNaN(Limite(transpMaxEntry.Text)) || double.IsNaN(Limite(transpMinEntry.Text)))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Limite(transpMaxEntry.Text) <= Limite(transpMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorTransp = "S";
                    ValorTranspMin = transpMinEntry.Text.Replace(',', '.');
                    ValorTranspMax = transpMaxEntry.Text.Replace(',', '.');
                }
                else
                {
                    ValorTransp = "N";
                    ValorTranspMin = "0";
                    ValorTranspMax = "0";
                }

                if (horasmaquinaSwitch.IsToggled)
                {
                    // Machine hours and telemetry connection carry only an "S"/"N" flag and have
                    // no limits to validate.
                    ValorHoraMaquina = "S";
                }
                else
                {
                    ValorHoraMaquina = "N";
                }

                if (conectouSwitch.IsToggled)
                {
                    ValorConectou = "S";
                }
                else
                {
                    ValorConectou = "N";
                }

                // Id_Dispositivo stays null when idDispositivo is null, while idMaquina is always
                // turned into text.
                var notificationMachine = new DeviceMachineNotification
                {
                    Id_Hardware = idHardware,
                    Id_Maquina = idMaquina.ToString(),
                    Id_Dispositivo = idDispositivo?.ToString(),
                    Resumo_Diario = ValorResumo,
                    Hora_Resumo = ValorHoraResumo,
                    Utc = ValorUtc,
                    SN_Velocidade = ValorVelocidade,
                    Velocidade_Min = ValorVelMin,
                    Velocidade_Max = ValorVelMax,
                    SN_Temperatura = ValorTemp,
                    Temperatura_Min = ValorTempMin,
                    Temperatura_Max = ValorTempMax,
                    SN_OleoHidraulico = ValorOleoHid,
                    Oleo_Hid_Min = ValorOleoHidMin,
                    Oleo_Hid_Max = ValorOleoHidMax,
                    SN_Pressao_Pulverizacao = PressaoPulverizacao,
                    Pressao_Pulv_Min = PressaoPulvMin,
                    Pressao_Pulv_Max = PressaoPulvMax,
                    SN_Transpasse = ValorTransp,
                    Transpasse_Min = ValorTranspMin,
                    Transpasse_Max = ValorTranspMax,
                    Horas_Maquina = ValorHoraMaquina,
                    Conectou_Telemetria = ValorConectou
                };

                // The confirmation snack is shown right after the call; this method does not check
                // the post's outcome.
                PostMachineNotification(notificationMachine);
                CrossXSnack.Current.ShowMessage(Localization.GetString("NotificationParamsUpdated"), 4);

            }

            // When firstdata is false a stored record exists, so the comparison and possible put
            // run instead of the post.
            if (firstdata == false)
            {
                updateNotificationParams();
            }
        }

		/// <summary>
		/// Turns each stored "S"/"N" flag into a bool, compares the stored values with the current
		/// controls, and rebuilds and puts the record only when they differ. Any stored flag other
		/// than "S", including null, counts as off.
		/// </summary>
		private void updateNotificationParams()
		{
            bool valorToggleResumo;
            if (deviceMachineNot.Resumo_Diario == "S")
            {
                valorToggleResumo = true;
            }
            else
            {
                valorToggleResumo = false;
            }

            bool valorToggleVel;
            if (deviceMachineNot.SN_Velocidade == "S")
            {
                valorToggleVel = true;
            }
            else
            {
                valorToggleVel = false;
            }

            bool valorToggleTemp;
            if (deviceMachineNot.SN_Temperatura == "S")
            {
                valorToggleTemp = true;
            }
            else
            {
                valorToggleTemp = false;
            }

            bool valorToggleOH;
            if (deviceMachineNot.SN_OleoHidraulico == "S")
            {
                valorToggleOH = true;
            }
            else
            {
                valorToggleOH = false;
            }

            bool valorTogglePrP;
            if (deviceMachineNot.SN_Pressao_Pulverizacao == "S")
            {
                valorTogglePrP = true;
            }
            else
            {
                valorTogglePrP = false;
            }

            bool valorToggleTransp;
            if (deviceMachineNot.SN_Transpasse == "S")
            {
                valorToggleTransp = true;
            }
            else
            {
                valorToggleTransp = false;
            }

            bool valorToggleHrMach;
            if (deviceMachineNot.Horas_Maquina == "S")
            {
                valorToggleHrMach = true;
            }
            else
            {
                valorToggleHrMach = false;
            }

            bool valorToggleConectou;
            if (deviceMachineNot.Conectou_Telemetria == "S")
            {
                valorToggleConectou = true;
            }
            else
            {
                valorToggleConectou = false;
            }

            // The record is sent when any value in the first group differs, or when the summary
            // switch differs. Hora_Resumo must parse as a TimeSpan; for example, stored "08:30:00"
            // equals a picker set to 8h30. Speed and overlap entries are compared as raw text, so
            // stored "12.5" against an entry of "12,5" counts as a change. Pressure entries have
            // commas replaced first, so the same pair would match. Oil limit entries are not
            // compared; only the oil switch is.
            if (!(TimeSpan.Parse(deviceMachineNot.Hora_Resumo) == StartTime.Time &&
                deviceMachineNot.Velocidade_Min == velMinEntry.Text &&
                deviceMachineNot.Velocidade_Max == velMaxEntry.Text &&
                deviceMachineNot.Temperatura_Min == tempMinEntry.Text &&
                deviceMachineNot.Temperatura_Max == tempMaxEntry.Text &&
                deviceMachineNot.Transpasse_Min == transpMinEntry.Text &&
                deviceMachineNot.Transpasse_Max == transpMaxEntry.Text &&
                deviceMachineNot.Pressao_Pulv_Min == pressaoPulvMinEntry.Text?.Replace(',', '.') &&
                deviceMachineNot.Pressao_Pulv_Max == pressaoPulvMaxEntry.Text?.Replace(',', '.') &&
                valorToggleConectou == conectouSwitch.IsToggled &&
                valorToggleHrMach == horasmaquinaSwitch.IsToggled &&
                valorToggleTemp == temperaturaSwitch.IsToggled &&
                valorToggleOH == oleoHidraulicoSwitch.IsToggled &&
                valorTogglePrP == pressaoPulvSwitch.IsToggled &&
                valorToggleTransp == transpasseSwitch.IsToggled &&
                valorToggleVel == velocidadeSwitch.IsToggled) ||
                valorToggleResumo != resumoSwitch.IsToggled)
            {
                // This block repeats the validation and flag building from OnDisappearing. A
                // failed check returns with an alert and nothing is put, so the stored record
                // stays as it was.
                if (resumoSwitch.IsToggled)
                {
                    ValorResumo = "S";
                    ValorHoraResumo = StartTime.Time.ToString();
                }
                else
                {
                    ValorResumo = "N";
                    ValorHoraResumo = "00:00:00";
                }

                if (velocidadeSwitch.IsToggled)
                {
                    // A NaN from Limite means empty or non-numeric text, and the save stops here.
                    if (double.IsNaN(Limite(velMinEntry.Text)) || double.IsNaN(Limite(velMaxEntry.Text)))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    // As before, a max equal to the min is rejected; only max strictly greater
                    // than min passes.
                    if (Limite(velMaxEntry.Text) <= Limite(velMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorVelocidade = "S";
                    ValorVelMin = velMinEntry.Text.Replace(',', '.');
                    ValorVelMax = velMaxEntry.Text.Replace(',', '.');
                }
                else
                {
                    ValorVelocidade = "N";
                    ValorVelMin = "0";
                    ValorVelMax = "0";
                }

                if (temperaturaSwitch.IsToggled)
                {
                    if (string.IsNullOrWhiteSpace(tempMinEntry.Text) || string.IsNullOrWhiteSpace(tempMaxEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    // These limits are parsed with the current culture, the same way as in
                    // OnDisappearing.
                    if (Convert.ToDouble(tempMaxEntry.Text) <= Convert.ToDouble(tempMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorTemp = "S";
                    // The fixed 90 to 106 range is sent, matching the first-time path.
                    ValorTempMin = "90";
                    ValorTempMax = "106";
                }
                else
                {
                    ValorTemp = "N";
                    ValorTempMin = "0";
                    ValorTempMax = "0";
                }

                if (oleoHidraulicoSwitch.IsToggled)
                {
                    if (string.IsNullOrWhiteSpace(oleoHidMinEntry.Text) || string.IsNullOrWhiteSpace(oleoHidMaxEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Convert.ToDouble(oleoHidMaxEntry.Text) <= Convert.ToDouble(oleoHidMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }
                    ValorOleoHid = "S";
                    // The fixed 90 to 100 range is sent, matching the first-time path.
                    ValorOleoHidMin = "90";
                    ValorOleoHidMax = "100";

                }
                else
                {
                    ValorOleoHid = "N";
                    ValorOleoHidMin = "0";
                    ValorOleoHidMax = "0";
                }

                if (pressaoPulvSwitch.IsToggled)
                {
                    if (double.IsNaN(Limite(pressaoPulvMinEntry.Text)) || double.IsNaN(Limite(pressaoPulvMaxEntry.Text)))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Limite(pressaoPulvMaxEntry.Text) <= Limite(pressaoPulvMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    PressaoPulverizacao = "S";
                    // Commas become points, so the next comparison sees matching text if the entry
                    // is unchanged.
                    PressaoPulvMin = pressaoPulvMinEntry.Text.Replace(',', '.');
                    PressaoPulvMax = pressaoPulvMaxEntry.Text.Replace(',', '.');
                }
                else
                {
                    PressaoPulverizacao = "N";
                    PressaoPulvMin = "0";
                    PressaoPulvMax = "0";
                }

                if (transpasseSwitch.IsToggled)
                {
                    if (double.IsNaN(Limite(transpMaxEntry.Text)) || double.IsNaN(Limite(transpMinEntry.Text)))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("redoOperation"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    if (Limite(transpMaxEntry.Text) <= Limite(transpMinEntry.Text))
                    {
                        DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ValuesAlert"), Localization.GetString("ConfirmWarning"));
                        return;
                    }

                    ValorTransp = "S";
                    ValorTranspMin = transpMinEntry.Text.Replace(',', '.');
                    ValorTranspMax = transpMaxEntry.Text.Replace(',', '.');
                }
                else
                {
                    ValorTransp = "N";
                    ValorTranspMin = "0";
                    ValorTranspMax = "0";
                }

                if (horasmaquinaSwitch.IsToggled)
                {
                    ValorHoraMaquina = "S";
                }
                else
                {
                    ValorHoraMaquina = "N";
                }

                if (conectouSwitch.IsToggled)
                {
                    ValorConectou = "S";
                }
                else
                {
                    ValorConectou = "N";
                }

                // Id_Notificacao_App identifies which stored record is replaced. The hardware id
                // comes from topper here, not from idHardware.
                var notificationMachine = new DeviceMachineNotification
                {
                    Id_Notificacao_App = idNotificacaoApp,
                    Id_Hardware = topper.Id_Hardware,
                    Id_Maquina = idMaquina.ToString(),
                    Id_Dispositivo = idDispositivo?.ToString(),
                    Resumo_Diario = ValorResumo,
                    Hora_Resumo = ValorHoraResumo,
                    Utc = ValorUtc,
                    SN_Velocidade = ValorVelocidade,
                    Velocidade_Min = ValorVelMin,
                    Velocidade_Max = ValorVelMax,
                    SN_Temperatura = ValorTemp,
                    Temperatura_Min = ValorTempMin,
                    Temperatura_Max = ValorTempMax,
                    SN_OleoHidraulico = ValorOleoHid,
                    Oleo_Hid_Min = ValorOleoHidMin,
                    Oleo_Hid_Max = ValorOleoHidMax,
                    SN_Pressao_Pulverizacao = PressaoPulverizacao,
                    Pressao_Pulv_Min = PressaoPulvMin,
                    Pressao_Pulv_Max = PressaoPulvMax,
                    SN_Transpasse = ValorTransp,
                    Transpasse_Min = ValorTranspMin,
                    Transpasse_Max = ValorTranspMax,
                    Horas_Maquina = ValorHoraMaquina,
                    Conectou_Telemetria = ValorConectou
                };

                // The snack is shown only when the comparison found a difference. Unchanged
                // settings leave silently.
                PutMachineNotification(notificationMachine);
                CrossXSnack.Current.ShowMessage(Localization.GetString("NotificationParamsUpdated"), 4);
            }
		}

        // limite digitado com vírgula ou ponto, lido como é enviado (com ponto); NaN quando vazio ou não é um número
        static double Limite(string texto) =>
            double.TryParse(texto?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double valor) ? valor : double.NaN;

        /// <summary>
        /// Pushes a new main tabbed page for the current user on top of this one rather than
        /// popping back. Leaving this way still raises OnDisappearing, so the save logic above
        /// runs.
        /// </summary>
        async void Toolbar_Home(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new TabbedPageMain(user));
        }

        async void ToolBar_Logout(System.Object sender, System.EventArgs e)
        {
            // DisplayAlert with an accept and a cancel label returns true only for "Yes"; any
            // other answer leaves the session as it is.
            var act = await DisplayAlert(Localization.GetString("Attention"), Localization.GetString("ExitApp"), Localization.GetString("Yes"), Localization.GetString("No"));
            if (act)
            {
                // The DataAccess instance is disposed when the block ends, after both the delete
                // and the navigation.
                using (var db = new DataAccess())
                {
                    // Only the first stored User row is removed. If there is none, nothing is
                    // deleted, but navigation to Login still happens.
                    var users = db.First<User>();
                    if (users != null)
                    {
                        db.Delete(users);
                    }
                    // Login is placed under the current root, and popping to root then leaves
                    // Login as the only page. This way the back button cannot return to the
                    // signed-in pages.
                    Navigation.InsertPageBefore(new Login(), Navigation.NavigationStack.First());
                    await Navigation.PopToRootAsync();
                }
            }
        }
    }
}
