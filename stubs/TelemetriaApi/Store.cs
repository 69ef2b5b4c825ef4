// Stand-in for the app's REST backend (cannot be reached here): the in-memory state, loaded from seed.json with dates relative to the start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelemetriaApi
{
    public sealed class Store
    {
        public readonly object Sync = new object();
        public DateTime Inicio { get; }

        public List<JObject> Usuarios, Maquinas, InformacoesTrabalho, JobInfos, Dicas, Notificacoes, Alarmes, Caminhos, Talhoes, Trabalhos;
        public List<JObject> ConfigNotificacoes, ConfigAlarmes, ConfigUsuarios;
        public List<JObject> LoginHist = new List<JObject>(), LogoutHist = new List<JObject>();
        public Dictionary<string, string> Tokens = new Dictionary<string, string>(); // x-access-token -> login

        public static readonly string[] TiposNotificacao =
            { "Temperatura", "Velocidade", "Transpasse", "Oleo_Hidraulico", "Pressao_Pulverizacao", "Horas_Maquina", "Resumo_Diario", "Conectou_Telemetria" };
        public static readonly string[] Camadas =
            { "Elevation", "Overlap", "Rate", "Rate_2", "RateRequired", "RateRequired_2", "Speed", "Quality", "SprayPressure" };

        public Store(string seedPath, DateTime inicio)
        {
            Inicio = inicio;
            string texto = File.ReadAllText(seedPath);
            if (texto.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                throw new InvalidDataException("seed.json must not contain the word the app reads as a failure");
            var seed = (JObject)Ler(texto);
            foreach (var v in seed.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).StartsWith("@")).ToList())
                v.Value = Relativa((string)v).ToString(Formato((v.Parent as JProperty)?.Name), CultureInfo.InvariantCulture);

            List<JObject> L(string nome) => ((JArray)seed[nome] ?? new JArray()).Cast<JObject>().ToList();
            Usuarios = L("Usuarios"); Maquinas = L("Maquinas"); InformacoesTrabalho = L("InformacoesTrabalho"); JobInfos = L("JobInfos");
            Dicas = L("Dicas"); Notificacoes = L("Notificacoes"); Alarmes = L("Alarmes"); Caminhos = L("Caminhos");
            Talhoes = L("Talhoes"); Trabalhos = L("Trabalhos");
            ConfigNotificacoes = L("ConfigNotificacoes"); ConfigAlarmes = L("ConfigAlarmes"); ConfigUsuarios = L("ConfigUsuarios");

            foreach (var n in Notificacoes)
                if (!TiposNotificacao.Contains((string)n["Tipo"]) || Maquina((string)n["Id_Maquina"]) == null)
                    throw new InvalidDataException("seed: bad notification " + n["Id_Notificacao"]);
            foreach (var t in Trabalhos)
            {
                var g = (JObject)t["Grade"];
                int celulas = (int)g["Linhas"] * (int)g["Colunas"];
                foreach (var c in ((JObject)t["Camadas"]).Properties())
                    if (!Camadas.Contains(c.Name) || ((JArray)c.Value).Count != celulas
                        || (c.Name == "Overlap" && c.Value.Any(x => (double)x % 1 != 0 || (double)x < 1 || (double)x > 7)))
                        throw new InvalidDataException("seed: bad layer " + c.Name + " of job " + t["Nome_Trabalho"]);
                // área feita: soma das células da grade (graus -> metros na latitude da grade), em hectares
                double lat = (double)g["Origem"][0], dLat = (double)g["Celula"][0], dLng = (double)g["Celula"][1];
                double m2 = dLat * 111320 * dLng * 111320 * Math.Cos(lat * Math.PI / 180);
                t["Area_Feita"] = (celulas * m2 / 10000).ToString("0.00", CultureInfo.InvariantCulture);
            }
        }

        // JSON sem converter datas (ficam texto) e aceitando comentários
        public static JToken Ler(string texto)
        {
            using (var r = new JsonTextReader(new StringReader(texto)) { DateParseHandling = DateParseHandling.None })
            {
                var t = JToken.ReadFrom(r, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
                while (r.Read()) if (r.TokenType != JsonToken.Comment) throw new JsonReaderException("extra content after the JSON value");
                return t;
            }
        }

        // "@-5m" / "@-3h" / "@+200d" a partir do início; "@-1d 08:30:00" dia relativo e hora; "@today 0.4" fração do dia já decorrido
        static readonly Regex Rel = new Regex(@"^@(?:today (?<f>0(?:\.\d+)?)|(?<n>[+-]?\d+(?:\.\d+)?)(?<u>[mhd])(?: (?<t>\d{1,2}:\d{2}(?::\d{2})?))?)$");

        DateTime Relativa(string s)
        {
            var m = Rel.Match(s);
            if (!m.Success) throw new InvalidDataException("seed: bad relative date " + s);
            if (m.Groups["f"].Success)
                return Inicio.Date.AddTicks((long)((Inicio - Inicio.Date).Ticks * double.Parse(m.Groups["f"].Value, CultureInfo.InvariantCulture)));
            double n = double.Parse(m.Groups["n"].Value, CultureInfo.InvariantCulture);
            string u = m.Groups["u"].Value;
            if (m.Groups["t"].Success)
            {
                if (u != "d") throw new InvalidDataException("seed: a time of day needs a day offset: " + s);
                return Inicio.Date.AddDays(n) + TimeSpan.Parse(m.Groups["t"].Value, CultureInfo.InvariantCulture);
            }
            return u == "m" ? Inicio.AddMinutes(n) : u == "h" ? Inicio.AddHours(n) : Inicio.AddDays(n);
        }

        static string Formato(string chave) =>
            chave == "Field_Start_Time" ? Compacta
            : chave == "Hora" || chave == "Data_Hora_Aceite" || chave == "Data_Val_Senha_Temp" ? Comum
            : Iso;

        public const string Iso = "yyyy-MM-dd'T'HH:mm:ss", Comum = "yyyy-MM-dd HH:mm:ss", Compacta = "yyyyMMddHHmmss";

        public static DateTime Data(JToken t) =>
            DateTime.ParseExact((string)t, new[] { Iso, Comum, Compacta }, CultureInfo.InvariantCulture, DateTimeStyles.None);

        // data vinda da URL ou do corpo; inválida -> 400
        public static DateTime Data(string s, params string[] formatos)
        {
            if (s != null && DateTime.TryParseExact(s, formatos.Length > 0 ? formatos : new[] { Iso, Comum, Compacta },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
            throw new Invalido("invalid date: " + s);
        }

        public static string Hash(string salt, string senha) =>
            Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(salt + senha)));

        public static string Aleatorio(int bytes = 24) => Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(bytes));

        public static string SenhaTemporaria() => RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8);

        // senha normal, ou a temporária enquanto válida
        public bool SenhaConfere(JObject u, string senha)
        {
            if (u == null || senha == null) return false;
            string h = Hash((string)u["Salt"], senha);
            if (h == (string)u["Senha"]) return true;
            string temp = (string)u["Senha_Temp"], validade = (string)u["Data_Val_Senha_Temp"];
            return temp != null && validade != null && h == temp && DateTime.Now <= Data((JToken)validade);
        }

        public void NovaSenha(JObject u, string senha)
        {
            u["Salt"] = Aleatorio(8);
            u["Senha"] = Hash((string)u["Salt"], senha);
            u["Senha_Temp"] = null;
            u["Data_Val_Senha_Temp"] = null;
        }

        public JObject Usuario(string id) => Usuarios.FirstOrDefault(u => (string)u["Id_Usuario"] == id);
        public JObject UsuarioPorLogin(string login) => login == null ? null : Usuarios.FirstOrDefault(u => (string)u["Login"] == login);

        public JObject Maquina(string id, string hardware = null) =>
            Maquinas.FirstOrDefault(m => (string)m["Id_Maquina"] == id && (hardware == null || (string)m["Id_Hardware"] == hardware));

        public IEnumerable<JObject> MaquinasDoUsuario(string id) =>
            Maquinas.Where(m => m["Usuarios"].Any(x => (string)x == id));

        // notificação do seed sem dispositivo vale para todos os aparelhos dos usuários da máquina
        public static bool DoDispositivo(JObject n, string dispositivo) =>
            n["Id_Dispositivo"] == null || (string)n["Id_Dispositivo"] == dispositivo;

        public JObject Trabalho(string hardware, string inicio) =>
            Trabalhos.FirstOrDefault(t => Data(t["Criacao"]).ToString(Compacta, CultureInfo.InvariantCulture) == inicio
                && (string)Maquina((string)t["Id_Maquina"])?["Id_Hardware"] == hardware);
    }
}
