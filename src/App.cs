using System;
using App_Telemetria.Classes;
using App_Telemetria.Pages;
using App_Telemetria.Pages.TabbedPageBottom;
using App_Telemetria.Pages.TermosUso;
using Xamarin.Forms;

namespace App_Telemetria
{
    public class App : Application
    {
        //endereço da API (um só backend para todas as páginas)
        public static string Address { get; set; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TELEMETRIA_API"))
            ? "https://api.telemetry.example:3000"
            : Environment.GetEnvironmentVariable("TELEMETRIA_API");

        public App()
        {
            User user;
            using (var db = new DataAccess())
            {
                user = db.First<User>();
            }

            //usuário lembrado vai direto para as abas
            if (user == null)
            {
                MainPage = new NavigationPage(new Login());
            }
            else if (user.Aceito == "N")
            {
                //termos ainda não aceitos: pede o aceite, como o Login
                MainPage = new NavigationPage(new AceiteTermos(user));
            }
            else
            {
                MainPage = new NavigationPage(new TabbedPageMain(user));
            }
        }
    }
}
