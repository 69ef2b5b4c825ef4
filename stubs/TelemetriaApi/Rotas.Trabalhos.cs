// Stand-in for the app's REST backend (cannot be reached here): jobs, job details, field boundaries and job map layers.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using static TelemetriaApi.Server;

namespace TelemetriaApi
{
    static partial class Rotas
    {
        // legenda: os valores distintos, ou 11 faixas iguais entre o mínimo e o máximo
        static JArray Legenda(List<double> valores)
        {
            var d = valores.Distinct().OrderBy(x => x).ToList();
            if (d.Count <= 11) return new JArray(d);
            double min = d[0], max = d[d.Count - 1];
            return new JArray(Enumerable.Range(0, 11).Select(i => Math.Round(min + (max - min) * i / 10, 2)));
        }

        // uma célula da grade do trabalho vira um polígono [lat, lng]
        static JArray Poligonos(JObject grade, List<double> valores)
        {
            double lat0 = (double)grade["Origem"][0], lng0 = (double)grade["Origem"][1];
            double dLat = (double)grade["Celula"][0], dLng = (double)grade["Celula"][1];
            int colunas = (int)grade["Colunas"];
            var r = new JArray();
            for (int i = 0; i < valores.Count; i++)
            {
                double la = lat0 + (i / colunas) * dLat, lo = lng0 + (i % colunas) * dLng;
                JArray P(double a, double b) => new JArray(Math.Round(a, 6), Math.Round(b, 6));
                r.Add(new JObject
                {
                    ["Value"] = valores[i],
                    ["Position"] = new JArray(P(la, lo), P(la, lo + dLng), P(la + dLat, lo + dLng), P(la + dLat, lo))
                });
            }
            return r;
        }

        public static void Trabalhos(RouteGroupBuilder api, Store s)
        {
            api.MapGet("/v2/getJobsList/{m}/{de}/{ate}/", (string m, string de, string ate) =>
            {
                DateTime inicio = Store.Data(de, Store.Compacta), fim = Store.Data(ate, Store.Compacta);
                lock (s.Sync)
                {
                    if (s.Maquina(m) == null) return Erro(404, "machine not found");
                    var lista = s.Trabalhos.Where(t => (string)t["Id_Maquina"] == m && Store.Data(t["Criacao"]) >= inicio && Store.Data(t["Criacao"]) <= fim)
                        .OrderByDescending(t => Store.Data(t["Criacao"])).ToList();
                    if (lista.Count == 0) return Erro(404, "no jobs in this period");
                    return Ok(new JArray(lista.Select(t => new JObject
                    {
                        ["Nome_Trabalho"] = t["Nome_Trabalho"], ["Descricao"] = t["Talhao"], ["Area_Feita"] = t["Area_Feita"], ["Criacao"] = t["Criacao"]
                    })));
                }
            });

            api.MapGet("/v1/getJobDetails/{hw}/{inicio}", (string hw, string inicio) =>
            {
                lock (s.Sync)
                {
                    var t = s.Trabalho(hw, inicio);
                    if (t == null) return Erro(404, "job not found");
                    return Ok(new JArray(Campos(t, "Nome_Trabalho", "Talhao", "Area_Feita", "Criacao", "Qtde_Tanque", "Field_Start_Time", "Connections")));
                }
            });

            api.MapGet("/v1/boundary/{hw}/{fieldStartTime}", (string hw, string fieldStartTime) =>
            {
                lock (s.Sync)
                {
                    var t = s.Talhoes.FirstOrDefault(x => (string)x["Id_Hardware"] == hw && (string)x["Field_Start_Time"] == fieldStartTime);
                    if (t == null) return Erro(404, "no boundary for this field");
                    var regioes = new JArray(t["Regions"].Select(r => new JObject { ["Coordinates"] = r.DeepClone() }));
                    return Ok(new JArray(new JObject { ["MsgData"] = new JObject { ["Regions"] = regioes } }));
                }
            });

            api.MapGet("/v1/polygons/{camada}/{hw}/{inicio}", (string camada, string hw, string inicio) =>
            {
                if (!Store.Camadas.Contains(camada)) return Erro(400, "unknown map layer " + camada);
                lock (s.Sync)
                {
                    var t = s.Trabalho(hw, inicio);
                    if (t == null) return Erro(404, "job not found");
                    var valores = t["Camadas"][camada]?.Select(v => (double)v).ToList();
                    if (valores == null) return Erro(404, "map " + camada + " not recorded for this job");
                    var cabecalho = new JObject { ["Legend"] = Legenda(valores), ["Polygons"] = Poligonos((JObject)t["Grade"], valores) };
                    return Ok(new JArray(new JObject { ["MsgData"] = new JObject { ["HeaderInfos"] = cabecalho } }));
                }
            });
        }
    }
}
