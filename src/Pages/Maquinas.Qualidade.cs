/*
 * Handles the machine page's toolbar logout, its two alarm navigation buttons and the
 * weather-based quality rating shown in lblquality. QualidadeDistribuicao and QualidadeAplicacao
 * each color lblquality and rewrite texto_qa from a WeatherSensor reading. OnTapQualityInfo only
 * shows the text the last of those two methods wrote, so a tap reflects the most recent rating.
 * Logout clears the remembered user and rebuilds the navigation stack with Login at its root.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Net.NetworkInformation;
using Acr.UserDialogs;
using App_Telemetria.Classes;
using PsychroLib;

namespace App_Telemetria.Pages
{
	public partial class Maquinas : ContentPage
	{
		private async void ToolBar_Logout(object sender, EventArgs e)
		{
			var act = await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Attention"),
										 DewCore.Xamarin.Localization._.GetString("ExitApp"),
										 DewCore.Xamarin.Localization._.GetString("Yes"),
										 DewCore.Xamarin.Localization._.GetString("No"));
			// On "No" nothing changes and the current pages stay as they are.
			if (act)
			{
				using (var db = new DataAccess())
				{
					var user = db.First<User>();
					if (user != null)
					{
						// Deleting through DataAccess also removes the stored password, so the
						// next App start finds no user and opens Login.
						db.Delete(user);
					}
					// Login goes in below the current root, so popping to root leaves Login as the
					// only page on the stack.
					Navigation.InsertPageBefore(new Login(), Navigation.NavigationStack.First());
					await Navigation.PopToRootAsync();
				}
			}
		}

		private void OnTapQualityInfo(object sender, EventArgs args)
		{
			try
			{
				// Shows whatever rating text QualidadeDistribuicao or QualidadeAplicacao wrote
				// last.
				DisplayAlert(DewCore.Xamarin.Localization._.GetString("Attention"), texto_qa, "OK");
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Bands by wind speed in km/h: up to 11 is green, above 11 up to 18 is yellow, and
		/// anything higher is red. For example, 15 km/h gives yellow and the "ARRISCADA" text.
		/// </summary>
		public void QualidadeDistribuicao(WeatherSensor weather_sensors)
		{
			//Qualidade da distribuição se baseia na velocidade do vento
			if(weather_sensors.WindSpeed <= 11)
			{
				lblquality.TextColor = Color.Green;
				lblquality.Text = DewCore.Xamarin.Localization._.GetString("DistributionQuality");
				texto_qa = "A condição está ADEQUADA para distribuição, velocidade do vento: " + weather_sensors.WindSpeed.ToString() + " km/h";
			}
			else if(weather_sensors.WindSpeed > 11 && weather_sensors.WindSpeed <= 18)
			{
				lblquality.TextColor = Color.FromHex("#e6e600");
				lblquality.Text = DewCore.Xamarin.Localization._.GetString("DistributionQuality");
				texto_qa = "A condição está ARRISCADA para distribuição, velocidade do vento: " + weather_sensors.WindSpeed.ToString() + " km/h";
			}
			else 
			{
				lblquality.TextColor = Color.Red;
				lblquality.Text = DewCore.Xamarin.Localization._.GetString("DistributionQuality");
				texto_qa = "A condição está INADEQUADA para distribuição, velocidade do vento: " + weather_sensors.WindSpeed.ToString() + " km/h";

			}
		}

		public void QualidadeAplicacao(WeatherSensor weather_sensors)
		{
			lblquality.Text = DewCore.Xamarin.Localization._.GetString("ApplicationQuality");

			//Qualidade da aplicação de um defensivo se baseia na temperatura e umidade relativa do ar
			//Calcula o Delta T.
			double tDryBulb = weather_sensors.Temperature;  //Celsius
			// PsychroLib in SI units expects relative humidity as a 0–1 fraction, so a reading of
			// 50 % becomes 0.5.
			double humRel = weather_sensors.Humidity / 100.0;
			// Fixed standard sea-level pressure, so elevation does not enter the wet-bulb result.
			double pressure = 101325.0; //Pressão atmosférica em Pascal
			var psychrometrics = new Psychrometrics(UnitSystem.SI);
			double tWetBulb = psychrometrics.GetTWetBulbFromRelHum(tDryBulb, humRel, pressure);
			// Delta T is dry bulb minus wet bulb. At 25 °C and 50 % humidity the wet bulb is about
			// 18 °C, which gives roughly 7 and lands in the green band.
			double deltaT = tDryBulb - tWetBulb;

			// Bands: up to 2 is yellow, above 2 up to 8 green, above 8 up to 12 yellow, and above
			// 12 red. A NaN deltaT matches no branch, so the color and texto_qa keep their
			// previous values even though the label text has already changed.
			if (deltaT <= 2)
			{
				lblquality.TextColor = Color.FromHex("#e6e600");
				texto_qa = "De acordo com o índice Delta T, a condição está ARRISCADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString()+ " °C"
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if(deltaT > 2 && deltaT <= 4) 
			{
				lblquality.TextColor = Color.Green;
				texto_qa  = "De acordo com o índice Delta T, a condição está ADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ " \nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 4 && deltaT <= 6) 
			{
				lblquality.TextColor = Color.Green;
				texto_qa = "De acordo com o índice Delta T, a condição está ADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 6 && deltaT <= 8) 
			{
				lblquality.TextColor = Color.Green;
				texto_qa = "De acordo com o índice Delta T, a condição está ADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C"
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 8 && deltaT <= 10) 
			{
				lblquality.TextColor = Color.FromHex("#e6e600");
				texto_qa = "De acordo com o índice Delta T, a condição está ARRISCADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}

			else if (deltaT > 10 && deltaT <= 12)
			{
				lblquality.TextColor = Color.FromHex("#e6e600");
				texto_qa = "De acordo com o índice Delta T, a condição está ARRISCADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 12 && deltaT <= 14)
			{
				lblquality.TextColor = Color.Red;
				texto_qa = "De acordo com o índice Delta T, a condição está INADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 14 && deltaT <= 16)
			{
				lblquality.TextColor = Color.Red;
				texto_qa = "De acordo com o índice Delta T, a condição está INADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 16 && deltaT <= 18)
			{
				lblquality.TextColor = Color.Red;
				texto_qa = "De acordo com o índice Delta T, a condição está INADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
			else if (deltaT > 18)
			{
				lblquality.TextColor = Color.Red;
				texto_qa = "De acordo com o índice Delta T, a condição está INADEQUADA para aplicação. \n\nTemperatura: " + weather_sensors.Temperature.ToString() + " °C" 
					+ "\nUmidade: " + weather_sensors.Humidity.ToString() + " %" + "\nDelta T: " + deltaT.ToString("F");
			}
		}

		async void Params_Alerts(object sender, EventArgs e)
		{
			//os dados da máquina ainda não chegaram
			if (maquina == null)
			{
				await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Attention"), DewCore.Xamarin.Localization._.GetString("QueryWait"), DewCore.Xamarin.Localization._.GetString("ConfirmWarning"));
				return;
			}
			// The alarm page gets the loaded machine together with this page's hardware id, tokens
			// and topper.
			await Navigation.PushAsync(new AlarmesPulverizacao(maquina, idHardware, api_access, topper));
		}

		async void Hist_Aletrs_Clicked(object sender, EventArgs e)
		{
			// The history page needs only the topper and the tokens, so this button has no wait
			// check for machine data.
			await Navigation.PushAsync(new HistAlarmesPulv(topper, api_access));
		}
	}
}
