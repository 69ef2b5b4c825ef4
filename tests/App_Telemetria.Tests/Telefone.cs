// Um telefone de teste: o backend stand-in numa porta livre, uma pasta de dados própria, pt-BR,
// e o App real no dispositivo de console (a mesma camada de comandos que o host/ usa).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TelemetriaApi;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App_Telemetria.Tests
{
    /// <summary>
    /// One test phone: its own backend, data folder and App. App.Address and the culture are
    /// process-wide, which is why test parallelization is disabled for the assembly.
    /// </summary>
    public sealed class Telefone : IDisposable
    {
        public readonly WebApplication Api;
        public readonly string Pasta;
        ConsoleDevice device;
        WebApplication repasse;

        public string Tela { get; private set; }

        public Telefone()
        {
            // Port 0 lets the OS choose a free port. Urls then reports the port actually bound.
            Api = Server.Start("http://127.0.0.1:0");
            App.Address = Api.Urls.First();
            // The default culture covers threads started later, including the Task.Run threads
            // below. CurrentCulture covers this thread.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
            Pasta = Directory.CreateTempSubdirectory("telemetria").FullName;
            // Gives each phone its own user data folder, so state survives Ligar and Dispose
            // removes it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Pasta);
            Ligar();
        }

        // (re)inicia o App, como ao abrir o aplicativo no telefone
        public string Ligar()
        {
            var saida = new StringWriter();
            device = new ConsoleDevice(saida);
            // A timed-out Wait only fails the test. The start task is not cancelled and keeps
            // running.
            if (!Task.Run(() => device.Start(() => new App())).Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("o App não abriu");
            return Tela = saida.ToString();
        }

        // a UI travada (uma chamada que bloqueia a thread da UI) falha o teste em vez de pendurá-lo
        public string Do(string comando)
        {
            var feito = Task.Run(() => device.Do(comando));
            // Same rule as Ligar: after 60 s the test fails, but the command keeps running.
            if (!feito.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("a UI não respondeu a: " + comando);
            return Tela = feito.Result;
        }

        // um backend que aceita a conexão e nunca responde (lento ou travado)
        static readonly List<TcpListener> mudos = new List<TcpListener>();
        /// <summary>
        /// The listener never accepts, yet the OS still completes connections into its backlog, so
        /// clients connect and wait forever. It is kept in mudos so it stays referenced.
        /// </summary>
        public static string Mudo()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            lock (mudos) mudos.Add(l);
            return "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        }

        // o backend por um repasse: as chamadas cujo caminho 'calar' escolhe (no momento da chamada) ficam sem resposta
        public string Mudo(Func<string, bool> calar)
        {
            var b = WebApplication.CreateBuilder();
            b.Logging.ClearProviders();
            b.WebHost.UseUrls("http://127.0.0.1:0");
            repasse = b.Build();
            var http = new HttpClient { BaseAddress = new Uri(Api.Urls.First()) };
            repasse.Run(async c =>
            {
                // Waits until the client gives up, so the App's own timeout decides the outcome.
                if (calar(c.Request.Path.Value)) { await Task.Delay(Timeout.Infinite, c.RequestAborted); return; }
                var pedido = new HttpRequestMessage(new HttpMethod(c.Request.Method), c.Request.Path.ToUriComponent()) { Content = new StreamContent(c.Request.Body) };
                // Headers the request refuses, such as Content-Type, are content headers and go on
                // the content instead.
                foreach (var h in c.Request.Headers)
                    if (!pedido.Headers.TryAddWithoutValidation(h.Key, (IEnumerable<string>)h.Value))
                        pedido.Content.Headers.TryAddWithoutValidation(h.Key, (IEnumerable<string>)h.Value);
                var resposta = await http.SendAsync(pedido);
                c.Response.StatusCode = (int)resposta.StatusCode;
                c.Response.ContentType = resposta.Content.Headers.ContentType?.ToString();
                await resposta.Content.CopyToAsync(c.Response.Body);
            });
            // Blocks until the repasse is listening, so its URL can be used at once.
            repasse.StartAsync().Wait();
            return repasse.Urls.First();
        }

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

        /// <summary>
        /// The backend's own store. Callers lock Sync before reading or changing it.
        /// </summary>
        public Store Dados => Api.Services.GetRequiredService<Store>();

        public void Dispose()
        {
            Api.StopAsync().Wait();
            // The 1 s token keeps requests still hanging in the repasse from blocking shutdown.
            repasse?.StopAsync(new CancellationTokenSource(1000).Token).Wait();
            Directory.Delete(Pasta, true);
        }
    }
}
