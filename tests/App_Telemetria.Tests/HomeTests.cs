// Abas principais (TabbedPageMain) e Início (HomePage): tokens, dispositivo e máquinas para as abas; nome, dica e notificações do dia.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using OneSignalSDK.Xamarin;
using TelemetriaApi;
using Xunit;

namespace App_Telemetria.Tests
{
    public class HomeTests
    {
        // tipo no AutomationId, tipo no backend, ícone, texto do seletor do histórico
        static readonly string[][] Tipos =
        {
            new[] { "Velocidade", "Velocidade", "speed", "Velocidade" },
            new[] { "Temp", "Temperatura", "temperature", "Temperatura do motor" },
            new[] { "Transpasse", "Transpasse", "overlap", "Transpasse" },
            new[] { "Horas", "Horas_Maquina", "hour", "Horímetro" },
            new[] { "OleoHidraulico", "Oleo_Hidraulico", "oil_temperature", "Óleo hidráulico" }
        };

        // notificações de hoje de uma máquina e tipo que este aparelho recebe (as sem aparelho valem para todos)
        static List<JObject> Hoje(Telefone t, JObject maquina, string tipo)
        {
            // Id_Maquina is compared as strings, so a notification stored with the number 14
            // matches machine 14 whether its id is stored as a number or a string. Criacao is
            // parsed with Store.Data and must fall on today's local date.
            string eu = OneSignal.Default.DeviceState.userId;
            lock (t.Dados.Sync)
                return t.Dados.Notificacoes.Where(n => (string)n["Id_Maquina"] == (string)maquina["Id_Maquina"] && (string)n["Tipo"] == tipo
                    && (n["Id_Dispositivo"] == null || (string)n["Id_Dispositivo"] == eu) && Store.Data(n["Criacao"]).Date == DateTime.Today).ToList();
        }

        // um bloco por máquina do João, na ordem do Início
        static List<JObject> Blocos(Telefone t)
        {
            // Block i of Início is taken to be element i of MaquinasDoUsuario("7"), so its images
            // carry the suffix _i, such as Velocidade_0 for the first block.
            lock (t.Dados.Sync) return t.Dados.MaquinasDoUsuario("7").ToList();
        }

        // o resumo na tela confere com as notificações de hoje guardadas no backend
        static void ConfereResumo(Telefone t, string tela)
        {
            // Every type of every machine is recounted from the backend, so the check holds both
            // before and after the backend data changes.
            var blocos = Blocos(t);
            Assert.NotEmpty(blocos);
            for (int i = 0; i < blocos.Count; i++)
            {
                // Regex.Escape keeps dots or brackets in a nickname literal, and Single requires
                // exactly one block per machine.
                Assert.Single(Regex.Matches(tela, "  Label \"" + Regex.Escape((string)blocos[i]["Apelido"]) + "\"\n"));
                foreach (var k in Tipos)
                {
                    // For example, 2 Velocidade notifications today on block 0 expect Image
                    // Velocidade_0 ic_speed_black_64.png, a #FF0000 frame and Label "2"; a count
                    // of 0 expects the gray icon marked disabled. Only the types listed in Tipos
                    // are checked.
                    int n = Hoje(t, blocos[i], k[1]).Count;
                    Assert.Contains(n > 0
                        ? $"  Image {k[0]}_{i} ic_{k[2]}_black_64.png\n  Frame #FF0000\n    Label \"{n}\"\n"
                        : $"  Image {k[0]}_{i} ic_{k[2]}_gray_64.png (disabled)\n", tela);
                }
            }
            // No block follows the last machine.
            Assert.DoesNotContain($"Image Velocidade_{blocos.Count} ", tela);
        }

        /// <summary>
        /// Today's date in the current culture's short pattern, as the daily summary title prints
        /// it.
        /// </summary>
        static string Data => DateTime.Today.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);

        [Fact]
        public void AbasAbremComOsTokensODispositivoEAsMaquinas()
        {
            using var t = new Telefone();
            var tela = t.Entrar("joao.silva", "soja2024");
            Assert.Contains("tabs: >0 Início | 1 Máquinas | 2 Revenda | 3 Configurações", tela);
            Assert.Contains("Label usernameLabel \"João da Silva\"", tela);
            JObject config;
            List<JObject> maquinas;
            lock (t.Dados.Sync)
            {
                // Login leaves one login history row for user 7, a token for joao.silva, and a
                // user config keyed by this device's OneSignal userId.
                Assert.Equal("7", (string)Assert.Single(t.Dados.LoginHist)["id_usuario"]);
                Assert.Contains("joao.silva", t.Dados.Tokens.Values);
                config = t.Dados.ConfigUsuarios.Single(c => (string)c["IdUser"] == OneSignal.Default.DeviceState.userId);
                maquinas = t.Dados.MaquinasDoUsuario("7").ToList();
            }
            Assert.Equal("7", (string)config["Telemetria_Id"]);
            Assert.Equal("Android", (string)config["Os"]);

            // The Máquinas tab lists every machine of user 7 by nickname, Configurações shows
            // eventosSwitch on, and tab 0 returns to Início.
            tela = t.Do("tab 1");
            Assert.Contains("tabs: 0 Início | >1 Máquinas", tela);
            Assert.Contains($"ListView listTopper ({maquinas.Count} items)", tela);
            Assert.All(maquinas, m => Assert.Contains("Label \"" + m["Apelido"] + "\"", tela));
            Assert.Contains("Switch eventosSwitch on", t.Do("tab 3"));
            Assert.Contains("Label usernameLabel", t.Do("tab 0"));
        }

        [Fact]
        public void SenhaDigitadaPedeOsTokensTambemAoReabrirETokenRecusadoDeixaAsAbasSemDados()
        {
            using var t = new Telefone();
            // Logging in with lembrar true asks for the first token.
            t.Entrar("joao.silva", "soja2024", lembrar: true);
            Func<int> tokens = () => { lock (t.Dados.Sync) return t.Dados.Tokens.Values.Count(l => l == "joao.silva"); };
            Assert.Equal(1, tokens());

            // usuário lembrado: abre direto nas abas, com a senha guardada em Secret
            var tela = t.Ligar();
            // Reopening logs in again without user input: a second token for joao.silva is issued
            // and the summary is shown.
            Assert.Equal(2, tokens());
            Assert.Contains("tabs: >0 Início", tela);
            Assert.Contains("Image Velocidade_0 ic_speed_black_64.png", tela);

            // a senha mudou em outro lugar: o backend recusa os tokens, as abas abrem vazias
            lock (t.Dados.Sync) t.Dados.NovaSenha(t.Dados.Usuario("7"), "outra2025");
            // After NovaSenha the stored password no longer works. The token count stays at 2 and
            // the name still shows, but the tip is " - " and no summary or alert appears.
            tela = t.Ligar();
            Assert.Equal(2, tokens());
            Assert.Contains("tabs: >0 Início | 1 Máquinas | 2 Revenda | 3 Configurações", tela);
            Assert.Contains("Label usernameLabel \"João da Silva\"", tela);
            Assert.Contains("Label dicas \" - \"", tela);
            Assert.DoesNotContain("Image Velocidade_0", tela);
            Assert.DoesNotContain("ALERT", tela);
            // Refresh, Máquinas and Revenda stay empty as well.
            Assert.DoesNotContain("Image Velocidade_0", t.Do("tap Refresh_Notifications_btn"));
            Assert.Contains("ListView listTopper (0 items)", t.Do("tab 1"));
            Assert.Contains("Entry nomeRevendaLabel placeholder \"\"", t.Do("tab 2"));

            // backend que não responde: esgotado o tempo, as abas abrem vazias como sem os tokens
            App.Address = Telefone.Mudo();
            // With no reply, the tabs still open.
            Assert.Contains("tabs: >0 Início | 1 Máquinas | 2 Revenda | 3 Configurações", t.Ligar());
        }

        [Fact]
        public void InicioMostraUmaDicaDoIdiomaDoAparelho()
        {
            using var t = new Telefone();
            var tela = t.Entrar("joao.silva", "soja2024");
            List<string> dicas;
            // Any Portuguese tip passes, so the test does not depend on which one the page shows.
            lock (t.Dados.Sync) dicas = t.Dados.Dicas.Where(d => (string)d["Idioma"] == "pt").Select(d => (string)d["Texto"]).ToList();
            Assert.Contains(dicas, d => tela.Contains("Label dicas \"" + d + "\""));
        }

        [Fact]
        public void RecarregarRefazOResumoComOQueOBackendTemAgora()
        {
            using var t = new Telefone();
            bool calado = false;
            // The lambda captures calado itself, so setting it to true below changes what it
            // returns without a new App.Address.
            App.Address = t.Mudo(c => calado);
            t.Ligar();
            ConfereResumo(t, t.Entrar("joao.silva", "soja2024"));
            lock (t.Dados.Sync)
            {
                // uma máquina sem notificação hoje ganha uma, outra ganha mais uma
                t.Dados.Notificacoes.Add(new JObject { ["Id_Notificacao"] = 9001, ["Id_Maquina"] = 14, ["Tipo"] = "Horas_Maquina", ["Valor"] = "800",
                    ["Criacao"] = DateTime.Now.ToString(Store.Iso, CultureInfo.InvariantCulture) });
                t.Dados.Notificacoes.Add(new JObject { ["Id_Notificacao"] = 9002, ["Id_Maquina"] = 12, ["Tipo"] = "Velocidade", ["Valor"] = "30", ["Min"] = "5", ["Max"] = "25",
                    ["Id_Dispositivo"] = OneSignal.Default.DeviceState.userId, ["Criacao"] = DateTime.Now.ToString(Store.Iso, CultureInfo.InvariantCulture) });
            }
            var tela = t.Do("tap Refresh_Notifications_btn");
            // Refresh also sets the summary title, using today's date from Data.
            Assert.Contains("Label txtResumoDiario \"Notificações do dia " + Data + "\"", tela);
            ConfereResumo(t, tela);

            // backend que não responde: a tela segue viva e, esgotado o tempo, fica sem o resumo, sem fechar o app
            calado = true;
            // Once calado is set, refresh keeps the tabs, drops the summary images and shows no
            // crash text.
            tela = t.Do("tap Refresh_Notifications_btn");
            Assert.Contains("tabs: >0 Início", tela);
            Assert.DoesNotContain("Image Velocidade_0", tela);
            Assert.DoesNotContain("app crashed", tela);
        }

        [Fact]
        public void TocarUmaContagemAbreOHistoricoDaMaquinaDeHojeDaqueleTipo()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            var blocos = Blocos(t);
            foreach (var k in Tipos)
            {
                // First machine with notifications of this type today. The seed data needs one
                // such machine for every type; otherwise FindIndex gives -1 and blocos[i] throws.
                int i = blocos.FindIndex(m => Hoje(t, m, k[1]).Count > 0);
                var hoje = Hoje(t, blocos[i], k[1]);
                var tela = t.Do($"tap {k[0]}_{i}");
                // The history opens on that type with typePicker disabled, one white icon per
                // notification of today, and each Criacao string as stored; back returns to
                // Início.
                Assert.Contains("== (HistNotificacoes) ==", tela);
                Assert.Matches($"Picker typePicker \"{k[3]}\" .*\\(disabled\\)\n", tela);
                Assert.Equal(hoje.Count, Regex.Matches(tela, $"  Image ic_{k[2]}_white_64.png\n").Count);
                Assert.All(hoje, n => Assert.Contains("Label \"" + n["Criacao"] + "\"", tela));
                Assert.Contains("tabs: >0 Início", t.Do("back"));
            }

            // um tipo sem notificação hoje fica desabilitado: o toque não abre nada
            int j = blocos.FindIndex(m => Hoje(t, m, "Temperatura").Count == 0);
            var depois = t.Do($"tap Temp_{j}");
            Assert.Contains($"\"Temp_{j}\" is disabled", depois);
            Assert.Contains("tabs: >0 Início", depois);
        }
    }
}
