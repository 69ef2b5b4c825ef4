// Stand-in for the app's REST backend (cannot be reached here): accounts, sessions, terms, tips, resales and device settings.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using static TelemetriaApi.Server;

namespace TelemetriaApi
{
    static partial class Rotas
    {
        public static void Conta(WebApplication app, RouteGroupBuilder api, Store s)
        {
            // tokens da API para o TabbedPageMain
            app.MapPost("/v1/authenticate/", async (HttpRequest req) =>
            {
                var b = await Corpo(req);
                lock (s.Sync)
                {
                    var u = s.UsuarioPorLogin(Txt(b, "login"));
                    if (!s.SenhaConfere(u, Txt(b, "pass"))) return Erro(401, "invalid login or password");
                    if ((string)u["Ativo"] == "0") return Erro(403, "inactive user");
                    var acesso = new JObject
                    {
                        ["X_access_token"] = Store.Aleatorio(),
                        ["refresh_Token"] = Store.Aleatorio(),
                        ["x_access_token_client"] = Store.Aleatorio()
                    };
                    s.Tokens[(string)acesso["X_access_token"]] = (string)u["Login"];
                    return Ok(new JArray(acesso));
                }
            });

            app.MapPost("/v4/loginUser/", async (HttpRequest req) =>
            {
                var b = await Corpo(req);
                lock (s.Sync)
                {
                    var u = s.UsuarioPorLogin(Txt(b, "user"));
                    if (!s.SenhaConfere(u, Txt(b, "pass"))) return Erro(401, "invalid login or password");
                    return Ok(new JArray(u.DeepClone()));
                }
            });

            app.MapPost("/v1/loginAppHist/", async (HttpRequest req) =>
            {
                var b = await Corpo(req);
                lock (s.Sync)
                {
                    var u = s.UsuarioPorLogin(Txt(b, "login"));
                    if (u == null) return Erro(404, "unknown user");
                    if (Txt(b, "id_usuario") != null && Txt(b, "id_usuario") != (string)u["Id_Usuario"]) return Erro(400, "id_usuario does not match login");
                    var h = new JObject
                    {
                        ["Id"] = s.LoginHist.Count + 1,
                        ["login"] = (string)u["Login"],
                        ["id_usuario"] = (string)u["Id_Usuario"],
                        ["data_hora_login"] = Store.Data(Txt(b, "data_hora_login")).ToString(Store.Comum, CultureInfo.InvariantCulture)
                    };
                    s.LoginHist.Add(h);
                    return Ok(new JArray(h));
                }
            });

            app.MapPut("/v1/logoutAppHist/", async (HttpRequest req) =>
            {
                var b = await Corpo(req);
                lock (s.Sync)
                {
                    var u = s.UsuarioPorLogin(Txt(b, "login"));
                    if (u == null) return Erro(404, "unknown user");
                    var h = new JObject
                    {
                        ["Id"] = s.LogoutHist.Count + 1,
                        ["login"] = (string)u["Login"],
                        ["data_hora_logout"] = Store.Data(Txt(b, "data_hora_logout")).ToString(Store.Comum, CultureInfo.InvariantCulture)
                    };
                    s.LogoutHist.Add(h);
                    return Ok(new JArray(h));
                }
            });

            // recuperação de senha: senha temporária (1 h), "enviada" pelo console do servidor
            app.MapGet("/v1/getLogin/{user}/", (string user) =>
            {
                lock (s.Sync)
                {
                    var u = s.UsuarioPorLogin(user);
                    if (u == null) return Erro(404, "unknown user");
                    string temp = Store.SenhaTemporaria();
                    string validade = DateTime.Now.AddHours(1).ToString(Store.Comum, CultureInfo.InvariantCulture);
                    u["Senha_Temp"] = Store.Hash((string)u["Salt"], temp);
                    u["Data_Val_Senha_Temp"] = validade;
                    Console.WriteLine("[TelemetriaApi] temporary password for " + user + " (" + u["Email"] + "): " + temp + " valid until " + validade);
                    return Ok(new JArray(new JObject { ["Login"] = u["Login"], ["Email"] = u["Email"], ["Data_Val_Senha_Temp"] = validade }));
                }
            });

            app.MapPut("/v1/putAceite/", async (HttpRequest req) =>
            {
                var b = await Corpo(req);
                lock (s.Sync)
                {
                    var u = s.Usuario(Txt(b, "id_usuario"));
                    if (u == null) return Erro(404, "unknown user");
                    u["Aceito"] = "S";
                    u["Data_Hora_Aceite"] = Store.Data(Txt(b, "data_hora_aceite")).ToString(Store.Comum, CultureInfo.InvariantCulture);
                    return Ok(new JArray(new JObject { ["Id_Usuario"] = u["Id_Usuario"], ["Aceito"] = u["Aceito"], ["Data_Hora_Aceite"] = u["Data_Hora_Aceite"] }));
                }
            });

            api.MapPut("/v2/updatePassword/", async (HttpContext ctx) =>
            {
                var b = await Corpo(ctx.Request);
                lock (s.Sync)
                {
                    var u = s.Usuario(Txt(b, "idUsuario"));
                    if (u == null) return Erro(404, "unknown user");
                    if ((string)u["Login"] != Login(ctx)) return Erro(403, "token of another user");
                    if (!s.SenhaConfere(u, Txt(b, "senhaAtual"))) return Erro(401, "invalid current password");
                    string nova = Txt(b, "novaSenha");
                    if (nova == null || nova.Length < 5) return Erro(400, "new password too short");
                    s.NovaSenha(u, nova);
                    return Ok(new JArray(new JObject { ["Id_Usuario"] = u["Id_Usuario"], ["Login"] = u["Login"] }));
                }
            });

            // dica do dia no idioma pedido (sem idioma: português); data é um objeto só
            api.MapGet("/v3/getDicas/{lang?}", (string lang) =>
            {
                lock (s.Sync)
                {
                    var dicas = s.Dicas.Where(d => (string)d["Idioma"] == (string.IsNullOrEmpty(lang) ? "pt" : lang)).ToList();
                    if (dicas.Count == 0) return Erro(404, "no tips for language " + lang);
                    return Ok(dicas[DateTime.Today.DayOfYear % dicas.Count].DeepClone());
                }
            });

            // a revenda é o usuário criador (Tipo 2)
            api.MapGet("/v2/getRevendas/{criador}/", (string criador) =>
            {
                lock (s.Sync)
                {
                    var r = s.Usuario(criador);
                    if (r == null || (string)r["Tipo"] != "2") return Erro(404, "resale not found");
                    return Ok(new JArray(new JObject
                    {
                        ["Id_Revenda"] = r["Id_Usuario"], ["Nome"] = r["Nome"], ["Email"] = r["Email"], ["Telefone"] = r["Telefone"],
                        ["Cidade"] = r["Cidade"], ["Estado"] = r["Estado"]
                    }));
                }
            });

            // configuração do aparelho: padrão S/S na primeira vez
            api.MapGet("/v2/getUserConfig/{id}/{dispositivo}/{os}/", (string id, string dispositivo, string os) =>
            {
                lock (s.Sync)
                {
                    if (s.Usuario(id) == null) return Erro(404, "unknown user");
                    var c = s.ConfigUsuarios.FirstOrDefault(x => (string)x["Telemetria_Id"] == id && (string)x["IdUser"] == dispositivo);
                    if (c == null)
                    {
                        c = new JObject { ["IdUser"] = dispositivo, ["TokenUser"] = null, ["Telemetria_Id"] = id, ["Os"] = os, ["Notificacoes_Ativa"] = "S", ["Eventos_Ativo"] = "S" };
                        s.ConfigUsuarios.Add(c);
                    }
                    return Ok(new JArray(c.DeepClone()));
                }
            });

            api.MapPut("/v2/putUserConfig/", async (HttpRequest req) =>
            {
                var b = await Corpo(req);
                lock (s.Sync)
                {
                    string id = Txt(b, "Telemetria_Id"), dispositivo = Txt(b, "IdUser");
                    if (s.Usuario(id) == null || string.IsNullOrEmpty(dispositivo)) return Erro(404, "unknown user or device");
                    foreach (var k in new[] { "Notificacoes_Ativa", "Eventos_Ativo" })
                        if (Txt(b, k) != null && Txt(b, k) != "S" && Txt(b, k) != "N") return Erro(400, k + " must be S or N");
                    var c = s.ConfigUsuarios.FirstOrDefault(x => (string)x["Telemetria_Id"] == id && (string)x["IdUser"] == dispositivo);
                    if (c == null) s.ConfigUsuarios.Add(c = new JObject { ["Notificacoes_Ativa"] = "S", ["Eventos_Ativo"] = "S" });
                    foreach (var k in new[] { "IdUser", "TokenUser", "Telemetria_Id", "Os", "Notificacoes_Ativa", "Eventos_Ativo" })
                        if (Txt(b, k) != null) c[k] = Txt(b, k);
                    return Ok(new JArray(c.DeepClone()));
                }
            });
        }
    }
}
