// Stand-in for the app's REST backend (cannot be reached here): machines, paths, notifications and spray alarms.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using static TelemetriaApi.Server;

namespace TelemetriaApi
{
    static partial class Rotas
    {
        static readonly string[][] Metricas =
        {
            new[] { "Temperatura", "Temp_Min", "Temp_Max" }, new[] { "Velocidade", "Vel_Min", "Vel_Max" },
            new[] { "Transpasse", "Transp_Min", "Transp_Max" }, new[] { "Oleo_Hidraulico", "Oleo_Hid_Min", "Oleo_Hid_Max" },
            new[] { "Pressao_Pulverizacao", "Pressao_Pulv_Min", "Pressao_Pulv_Max" }
        };

        static readonly string[] FlagsAlarme =
        {
            "Temp_motor", "Oleo_hidraulico", "Taxa_alta", "Taxa_baixa", "Fluxo_baixo", "Fluxo_alto", "Fluxometro_2_sem_leitura",
            "Fluxometro_entrada", "Nivel_oleo", "Nivel_agua_motor", "Presenca_agua_diesel", "Pressao_oleo_motor", "Filtro_retorno_bomba",
            "Filtro_pressao_bomba", "Filtro_ar_saturado", "Filtro_velocidade_alta", "Alarmes_criticos", "Alarmes_adv_graves"
        };

        static JObject Campos(JObject o, params string[] nomes)
        {
            var r = new JObject();
            foreach (var n in nomes) r[n] = o[n]?.DeepClone();
            return r;
        }

        // registro completo de histórico a partir da notificação guardada (um só valor diferente de "0")
        static JObject Notificacao(Store s, JObject n, string dispositivo)
        {
            var m = s.Maquina((string)n["Id_Maquina"]);
            string tipo = (string)n["Tipo"], valor = (string)n["Valor"];
            var o = new JObject
            {
                ["Id_Notificacao"] = (string)n["Id_Notificacao"],
                ["Id_Hardware"] = (string)m["Id_Hardware"],
                ["Id_Maquina"] = (string)m["Id_Maquina"],
                ["Id_Usuario"] = (string)s.UsuarioPorLogin((string)m["Dono"])?["Id_Usuario"],
                ["Id_Dispositivo"] = (string)n["Id_Dispositivo"] ?? dispositivo,
                ["Resumo_Diario"] = tipo == "Resumo_Diario" ? valor : "N",
                ["Hora_Resumo"] = tipo == "Resumo_Diario" ? Store.Data(n["Criacao"]).ToString("HH:mm:ss", CultureInfo.InvariantCulture) : "00:00:00"
            };
            foreach (var mt in Metricas)
            {
                bool este = mt[0] == tipo;
                o[mt[0]] = este ? valor : "0";
                o[mt[1]] = este ? (string)n["Min"] : "0";
                o[mt[2]] = este ? (string)n["Max"] : "0";
            }
            o["Horas_Maquina"] = tipo == "Horas_Maquina" ? valor : "0";
            o["Conectou_Telemetria"] = tipo == "Conectou_Telemetria" ? "S" : "N";
            o["Criacao"] = n["Criacao"];
            foreach (var k in new[] { "Motivo_Parada", "Eficiencia_Maquina", "Cerca_virtual", "Variacao_Taxa", "Licensa_Telemetria", "SN_Verificado" })
                o[k] = "N";
            return o;
        }

        static bool Ativo(JObject a) => (string)a["Duration"] == "-00:00:01" || (string)a["Duration"] == "-1";

        public static void Maquinas(RouteGroupBuilder api, Store s)
        {
            api.MapGet("/v4/getTopper/{id}", (string id) =>
            {
                lock (s.Sync)
                {
                    if (s.Usuario(id) == null) return Erro(404, "unknown user");
                    return Ok(new JArray(s.MaquinasDoUsuario(id).Select(m =>
                    {
                        var t = Campos(m, "Id_Hardware", "Id_Maquina", "Dono", "Versao_5500", "Apelido", "Data_Expiracao", "Status",
                            "Ultima_Atualizacao", "Fuso_Horario", "Atuador", "Modelo_Maquina");
                        t["Status"] = (string)m["Status"]; // texto no TopperData
                        return t;
                    })));
                }
            });

            api.MapGet("/v4/machineTopper/{id}", (string id) =>
            {
                lock (s.Sync)
                {
                    var m = s.Maquina(id);
                    if (m == null) return Erro(404, "machine not found");
                    var r = Campos(m, "Id_Maquina", "Apelido", "Localizacao", "Ultima_Atualizacao", "Fuso_Horario", "MachineGeneration", "Status",
                        "Consumo_Combustivel", "Spray_Pressure", "Temperatura_Motor", "Hydr_Oil_Temp", "Horas_Maquina", "Velocidade_Media",
                        "Rendimento_Trabalho", "Hora_Total", "Transpasse", "Taxa_Prod_tnq1", "Taxa_Prod_tnq2", "Tempo_Parada", "WeatherSensor");
                    r["Status"] = (int)m["Status"]; // número no Maquina
                    return Ok(new JArray(r));
                }
            });

            // firmware >= 4.9: arquivo do trabalho na nuvem; anterior: job infos
            api.MapGet("/v1/getJobInformation/{hw}/{m}/", (string hw, string m) => InfoTrabalho(s, s.InformacoesTrabalho, hw, m, "job information file not found"));
            api.MapGet("/v1/getJobInfos/{hw}/{m}/", (string hw, string m) => InfoTrabalho(s, s.JobInfos, hw, m, "job infos not found"));

            api.MapGet("/v1/path/{hw}/{m}/{mes}/{dia}", (string hw, string m, string mes, string dia) =>
            {
                var d = Store.Data(dia, "yyyy_MM_dd");
                if (mes != d.ToString("yyyy_MM", CultureInfo.InvariantCulture)) return Erro(400, "month and day do not match");
                lock (s.Sync)
                {
                    if (s.Maquina(m, hw) == null) return Erro(404, "machine not found");
                    var pontos = s.Caminhos.Where(p => (string)p["Id_Maquina"] == m && Store.Data(p["Hora"]).Date == d)
                        .OrderBy(p => Store.Data(p["Hora"])).ToList();
                    if (pontos.Count == 0) return Erro(404, "no path on this day");
                    return Ok(new JArray(pontos.Select(p => Campos(p, "Hora", "Latitude", "Longitude", "Status_maquina", "Velocidade",
                        "Consumo_combustivel", "Temperatura_motor", "Horimetro"))));
                }
            });

            // notificações de hoje por máquina do usuário e tipo (números)
            api.MapGet("/v2/getDeviceNotificationsResume/{id}/{dispositivo}/", (string id, string dispositivo) =>
            {
                lock (s.Sync)
                {
                    if (s.Usuario(id) == null) return Erro(404, "unknown user");
                    var linhas = new JArray();
                    foreach (var m in s.MaquinasDoUsuario(id))
                    {
                        var hoje = s.Notificacoes.Where(n => (string)n["Id_Maquina"] == (string)m["Id_Maquina"] && Store.DoDispositivo(n, dispositivo)
                            && Store.Data(n["Criacao"]).Date == DateTime.Today).ToList();
                        var linha = new JObject
                        {
                            ["Id_Hardware"] = m["Id_Hardware"], ["Id_Maquina"] = (int)m["Id_Maquina"], ["Apelido"] = m["Apelido"], ["Dispositivo"] = dispositivo
                        };
                        foreach (var tipo in new[] { "Temperatura", "Oleo_Hidraulico", "Velocidade", "Transpasse", "Horas_Maquina" })
                            linha[tipo] = hoje.Count(n => (string)n["Tipo"] == tipo);
                        linhas.Add(linha);
                    }
                    return Ok(linhas);
                }
            });

            api.MapGet("/v4/getNotificationsHistory/{m}/{hw}/{dispositivo}/{de}/{ate}/", (string m, string hw, string dispositivo, string de, string ate) =>
            {
                DateTime inicio = Store.Data(de, Store.Compacta), fim = Store.Data(ate, Store.Compacta);
                lock (s.Sync)
                {
                    if (s.Maquina(m, hw) == null) return Erro(404, "machine not found");
                    var lista = s.Notificacoes.Where(n => (string)n["Id_Maquina"] == m && Store.DoDispositivo(n, dispositivo)
                            && Store.Data(n["Criacao"]) >= inicio && Store.Data(n["Criacao"]) <= fim)
                        .OrderByDescending(n => Store.Data(n["Criacao"])).ToList();
                    if (lista.Count == 0) return Erro(404, "no notifications in this period");
                    return Ok(new JArray(lista.Select(n => Notificacao(s, n, dispositivo))));
                }
            });

            // alarmes da máquina que estavam ativos em algum momento do dia pedido
            api.MapGet("/v2/getAlertsHistory/{hw}/{m}/{data}", (string hw, string m, string data) =>
            {
                var dia = Store.Data(data, Store.Compacta).Date;
                lock (s.Sync)
                {
                    var maq = s.Maquina(m, hw);
                    if (maq == null) return Erro(404, "machine not found");
                    var local = ((string)maq["Localizacao"]).Split(';');
                    var lista = s.Alarmes.Where(a => (string)a["Id_Maquina"] == m).Where(a =>
                        {
                            var ini = Store.Data(a["StartTime"]);
                            var fim = Ativo(a) ? DateTime.Now : ini + TimeSpan.Parse((string)a["Duration"], CultureInfo.InvariantCulture);
                            return ini < dia.AddDays(1) && fim >= dia;
                        }).OrderByDescending(a => Store.Data(a["StartTime"])).ToList();
                    if (lista.Count == 0) return Erro(404, "no alarms on this day");
                    return Ok(new JArray(lista.Select(a =>
                    {
                        var o = Campos(a, "Id_Alarme", "Id", "Title", "GroupAlarm", "SubGroup", "StartTime");
                        o["Criacao"] = Store.Data(a["StartTime"]).AddSeconds(5).ToString(Store.Iso, CultureInfo.InvariantCulture);
                        o["Duration"] = a["Duration"];
                        o["Latitude"] = local[1];
                        o["Longitude"] = local[0];
                        o["MachineType"] = (string)maq["Atuador"];
                        o["Id_Hardware"] = maq["Id_Hardware"];
                        o["Value"] = a["Value"];
                        o["Status"] = Ativo(a) ? "1" : "0";
                        return o;
                    })));
                }
            });

            // parâmetros de notificação por máquina e aparelho
            api.MapGet("/v2/getMachineStatusNotifications/{m}/{hw}/{dispositivo}/", (string m, string hw, string dispositivo) =>
                Config(s, s.ConfigNotificacoes, m, hw, dispositivo, "notification settings not found for this device"));
            api.MapPost("/v3/postMachineNotification/", async (HttpRequest req) => GuardaConfig(s, s.ConfigNotificacoes, await Corpo(req), "Id_Notificacao_App", false));
            api.MapPut("/v4/putMachineNotification/", async (HttpRequest req) => GuardaConfig(s, s.ConfigNotificacoes, await Corpo(req), "Id_Notificacao_App", true));

            // parâmetros dos alarmes de pulverização por máquina e aparelho
            api.MapGet("/v1/getAlertsParams/{m}/{hw}/{dispositivo}/", (string m, string hw, string dispositivo) =>
                Config(s, s.ConfigAlarmes, m, hw, dispositivo, "alarm settings not found for this device"));
            api.MapPost("/v1/postAlertsSprayerParams/", async (HttpRequest req) => GuardaConfig(s, s.ConfigAlarmes, await Corpo(req), "Id_Alerta_App", false));
            api.MapPut("/v1/putAlertsSprayerParams/", async (HttpRequest req) => GuardaConfig(s, s.ConfigAlarmes, await Corpo(req), "Id_Alerta_App", true));
        }

        static IResult InfoTrabalho(Store s, System.Collections.Generic.List<JObject> fonte, string hw, string m, string naoAchou)
        {
            lock (s.Sync)
            {
                if (s.Maquina(m, hw) == null) return Erro(404, "machine not found");
                var i = fonte.FirstOrDefault(x => (string)x["Id_Maquina"] == m);
                if (i == null) return Erro(404, naoAchou);
                var r = (JObject)i.DeepClone();
                r.Remove("Id_Maquina");
                return Ok(new JArray(r));
            }
        }

        static JObject Configurado(System.Collections.Generic.List<JObject> lista, string m, string hw, string dispositivo) =>
            lista.FirstOrDefault(c => (string)c["Id_Maquina"] == m && (string)c["Id_Hardware"] == hw && (string)c["Id_Dispositivo"] == dispositivo);

        static IResult Config(Store s, System.Collections.Generic.List<JObject> lista, string m, string hw, string dispositivo, string naoAchou)
        {
            lock (s.Sync)
            {
                if (s.Maquina(m, hw) == null) return Erro(404, "machine not found");
                var c = Configurado(lista, m, hw, dispositivo);
                return c == null ? Erro(404, naoAchou) : Ok(new JArray(c.DeepClone()));
            }
        }

        // POST cria (ou substitui a do mesmo aparelho), PUT altera pelo id devolvido no GET
        static IResult GuardaConfig(Store s, System.Collections.Generic.List<JObject> lista, JObject b, string chave, bool alterar)
        {
            string m = Txt(b, "Id_Maquina"), hw = Txt(b, "Id_Hardware"), dispositivo = Txt(b, "Id_Dispositivo");
            if (string.IsNullOrEmpty(dispositivo)) return Erro(400, "Id_Dispositivo is required");
            bool alarmes = chave == "Id_Alerta_App";
            if (alarmes)
            {
                foreach (var f in FlagsAlarme)
                    if (Txt(b, f) != null && Txt(b, f) != "S" && Txt(b, f) != "N") return Erro(400, f + " must be S or N");
            }
            else if (!TimeSpan.TryParse(Txt(b, "Hora_Resumo"), CultureInfo.InvariantCulture, out _)) return Erro(400, "Hora_Resumo must be HH:mm:ss");
            lock (s.Sync)
            {
                if (s.Maquina(m, hw) == null) return Erro(404, "machine not found");
                JObject atual;
                if (alterar)
                {
                    atual = lista.FirstOrDefault(c => (string)c[chave] == Txt(b, chave));
                    if (atual == null) return Erro(404, chave + " not found");
                }
                else atual = Configurado(lista, m, hw, dispositivo);
                int id = atual != null ? (int)atual[chave] : lista.Select(c => (int)c[chave]).DefaultIfEmpty(0).Max() + 1;
                // PUT altera só os campos recebidos; POST grava o que recebeu
                var nova = alterar ? (JObject)atual.DeepClone() : new JObject();
                nova.Merge(b, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge });
                nova[chave] = id;
                nova["Id_Maquina"] = alarmes ? (JToken)int.Parse(m) : m; // int em ParamsAlarms, texto em DeviceMachineNotification
                if (atual != null) lista[lista.IndexOf(atual)] = nova;
                else lista.Add(nova);
                return Ok(new JArray(nova.DeepClone()));
            }
        }
    }
}
