// Stand-in for the app's REST backend (cannot be reached here): the web host, the envelope and the token check.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelemetriaApi
{
    public static class Server
    {
        // Sobe a API em url (ex.: http://127.0.0.1:0) com o seed.json ao lado do assembly; quem chama faz StopAsync.
        public static WebApplication Start(string url)
        {
            string pasta = AppContext.BaseDirectory;
            string seed = Path.Combine(pasta, "seed.json");
            if (!File.Exists(seed)) seed = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.json");
            var store = new Store(seed, DateTime.Now);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = pasta });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            app.Use(async (ctx, next) =>
            {
                try { await next(ctx); }
                catch (Invalido e) { await Escreve(ctx, 400, e.Message); }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[TelemetriaApi] " + ctx.Request.Method + " " + ctx.Request.Path + ": " + e);
                    await Escreve(ctx, 500, "internal failure");
                }
            });
            app.UseStatusCodePages(async sc => await Escreve(sc.HttpContext, sc.HttpContext.Response.StatusCode,
                sc.HttpContext.Response.StatusCode == 405 ? "method not allowed" : "route not found"));

            // rotas que o app chama com os três cabeçalhos do token
            var api = app.MapGroup("").AddEndpointFilter(async (fc, next) =>
            {
                string token = fc.HttpContext.Request.Headers["x-access-token"].ToString();
                string login;
                lock (store.Sync) store.Tokens.TryGetValue(token, out login);
                if (string.IsNullOrEmpty(token) || login == null) return Erro(401, "invalid access token");
                fc.HttpContext.Items["login"] = login;
                return await next(fc);
            });

            Rotas.Conta(app, api, store);
            Rotas.Maquinas(api, store);
            Rotas.Trabalhos(api, store);

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static async Task Escreve(HttpContext ctx, int status, string mensagem)
        {
            if (ctx.Response.HasStarted) return;
            ctx.Response.Clear();
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(TextoErro(mensagem));
        }

        static string TextoErro(string mensagem) => new JArray(new JObject { ["error"] = mensagem }).ToString(Formatting.None);

        // envelope de sucesso: [{"success": true, "data": ...}]
        public static IResult Ok(JToken data) =>
            Results.Content(new JArray(new JObject { ["success"] = true, ["data"] = data }).ToString(Formatting.None),
                "application/json; charset=utf-8");

        public static IResult Erro(int status, string mensagem) =>
            Results.Content(TextoErro(mensagem), "application/json; charset=utf-8", Encoding.UTF8, status);

        // corpo JSON; aceita também o objeto serializado duas vezes (string JSON) e qualquer Content-Type
        public static async Task<JObject> Corpo(HttpRequest req)
        {
            string texto;
            using (var r = new StreamReader(req.Body, Encoding.UTF8)) texto = await r.ReadToEndAsync();
            try
            {
                JToken t = Store.Ler(texto);
                if (t.Type == JTokenType.String) t = Store.Ler((string)t);
                if (t is JArray a && a.Count == 1) t = a[0];
                if (t is JObject o) return o;
            }
            catch (JsonException) { }
            throw new Invalido("request body must be a JSON object");
        }

        // valor de um campo do corpo como texto (nomes sem diferença de maiúsculas)
        public static string Txt(JObject o, string nome)
        {
            var t = o.GetValue(nome, StringComparison.OrdinalIgnoreCase);
            return t == null || t.Type == JTokenType.Null ? null : (string)t;
        }

        public static string Login(HttpContext ctx) => ctx.Items["login"] as string;
    }

    public class Invalido : Exception
    {
        public Invalido(string mensagem) : base(mensagem) { }
    }
}
