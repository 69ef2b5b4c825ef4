// Um telefone de teste: o backend stand-in numa porta livre, uma pasta de dados própria, pt-BR,
// e o App real no dispositivo de console (a mesma camada de comandos que o host/ usa).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TelemetriaApi;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App_Telemetria.Tests
{
    public sealed class Telefone : IDisposable
    {
        public readonly WebApplication Api;
        public readonly string Pasta;
        ConsoleDevice device;

        public string Tela { get; private set; }

        public Telefone()
        {
            Api = Server.Start("http://127.0.0.1:0");
            App.Address = Api.Urls.First();
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
            Pasta = Directory.CreateTempSubdirectory("telemetria").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Pasta);
            Ligar();
        }

        // (re)inicia o App, como ao abrir o aplicativo no telefone
        public string Ligar()
        {
            var saida = new StringWriter();
            device = new ConsoleDevice(saida);
            device.Start(() => new App());
            return Tela = saida.ToString();
        }

        public string Do(string comando) => Tela = device.Do(comando);

        public string Entrar(string login, string senha, bool lembrar = false)
        {
            Do("type userEntry " + login);
            Do("type passwordEntry " + senha);
            if (lembrar) Do("toggle lembrarmeSwitch");
            return Do("tap loginButton");
        }

        // joao.silva abre a máquina n da sua lista
        public string Maquina(int item)
        {
            Entrar("joao.silva", "soja2024");
            Do("tab 1");
            return Do("item listTopper " + item);
        }

        public Store Dados => Api.Services.GetRequiredService<Store>();

        public void Dispose()
        {
            Api.StopAsync().Wait();
            Directory.Delete(Pasta, true);
        }
    }
}
