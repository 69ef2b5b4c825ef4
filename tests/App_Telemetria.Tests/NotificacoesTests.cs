/*
 * Covers a machine's notification settings page and its notification history, both opened from the
 * machine page after login. Settings are sent when the page is left with back, and the tests read
 * what was stored by filtering Dados.ConfigNotificacoes by machine id and this device's push id.
 * The records are cloned under Dados.Sync so assertions run on copies outside the lock. Abrir
 * expects a login to have happened and goes through tab 1 and the list item to the named button.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using OneSignalSDK.Xamarin;
using Xunit;

namespace App_Telemetria.Tests
{
    // Central (Notificacoes) e histórico (HistNotificacoes) de notificações de uma máquina.
    public class NotificacoesTests
    {
        /// <summary>
        /// Snack shown after a successful save; its absence means nothing was sent.
        /// </summary>
        const string Salvo = "* snack: Parâmetros de notificação atualizados.";

        // o id deste aparelho (inscrição push guardada na pasta de dados do telefone)
        static string Aparelho => OneSignal.Default.DeviceState.userId;

        // parâmetros guardados para a máquina e este aparelho
        static JObject[] Configs(Telefone t, string maquina)
        {
            // DeepClone copies each record while the lock is held, so later changes to Dados
            // cannot alter what the test checks.
            lock (t.Dados.Sync)
                return t.Dados.ConfigNotificacoes.Where(c => (string)c["Id_Maquina"] == maquina && (string)c["Id_Dispositivo"] == Aparelho)
                    .Select(c => (JObject)c.DeepClone()).ToArray();
        }

        /// <summary>
        /// Joins the named fields' string values with spaces so several fields compare in one
        /// assertion; a missing field leaves an empty slot.
        /// </summary>
        static string Campos(JObject c, params string[] nomes) => string.Join(" ", nomes.Select(n => (string)c[n]));

        static string Abrir(Telefone t, int item, string botao = "notificacoesButton")
        {
            // Tab 1 is picked every time, so Abrir works both right after login and from an
            // already open list.
            t.Do("tab 1");
            t.Do("item listTopper " + item);
            return t.Do("tap " + botao);
        }

        [Fact]
        public void MostraOsParametrosDesteAparelhoOuTudoDesligado()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            var tela = Abrir(t, 0);
            Assert.Contains("* snack: Nenhum parâmetro configurado para esta máquina.", tela);
            // Splitting on "Switch off" yields one more piece than there are occurrences, so 8
            // means eight switches are off.
            Assert.Equal(8, tela.Split("Switch off").Length - 1); // os 8 interruptores desligados
            Assert.Contains("TimePicker StartTime 00:00 (disabled)", tela);
            t.Do("back");
            // Leaving with everything off stores nothing.
            Assert.Empty(Configs(t, "12")); // nada ligado: nada salvo

            lock (t.Dados.Sync) t.Dados.ConfigNotificacoes[0]["Id_Dispositivo"] = Aparelho; // os parâmetros 301 passam a ser deste aparelho
            lock (t.Dados.Sync) { t.Dados.ConfigNotificacoes[0]["SN_Transpasse"] = "S"; t.Dados.ConfigNotificacoes[0]["Transpasse_Max"] = "10"; } // o resto igual ao que a tela mostra
            // Reopening the page loads the reassigned record: temperature limits shown disabled,
            // pressure with comma decimals.
            tela = t.Do("tap notificacoesButton");
            Assert.Contains("Switch resumoSwitch on\nTimePicker StartTime 18:00\n", tela);
            Assert.Contains("Switch velocidadeSwitch on\nEntry velMinEntry \"5\"\nEntry velMaxEntry \"25\"\n", tela);
            Assert.Contains("Switch temperaturaSwitch on\nGrid gridTempMotor\n  Entry tempMinEntry \"90\" (disabled)\n  Entry tempMaxEntry \"106\" (disabled)", tela);
            Assert.Contains("Switch pressaoPulvSwitch on\nGrid gridPressaoPulv\n  Entry pressaoPulvMinEntry \"2,0\"\n  Entry pressaoPulvMaxEntry \"4,5\"\n", tela);
            Assert.Contains("Switch horasmaquinaSwitch on", tela);
            // só a pressão mudou: também é enviada
            t.Do("type pressaoPulvMaxEntry 5");
            Assert.Contains(Salvo, t.Do("back"));
            // Stored values use a point: 2,0 on screen is saved as 2.0, and 5 stays 5.
            Assert.Equal("2.0 5", Campos(Assert.Single(Configs(t, "12")), "Pressao_Pulv_Min", "Pressao_Pulv_Max"));
        }

        [Fact]
        public void SalvaAoSairComPostNaPrimeiraVezEPutDepois()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            Abrir(t, 0);
            // Turning speed on starts both entries at 0, while temperature comes with fixed 90 and
            // 106 limits that cannot be edited.
            Assert.Contains("Entry velMinEntry \"0\"\nEntry velMaxEntry \"0\"", t.Do("toggle velocidadeSwitch"));
            Assert.Contains("Entry tempMinEntry \"90\" (disabled)\n  Entry tempMaxEntry \"106\" (disabled)", t.Do("toggle temperaturaSwitch"));
            t.Do("type velMaxEntry 25");
            t.Do("toggle resumoSwitch");
            t.Do("time StartTime 18:30");
            Assert.Contains(Salvo, t.Do("back"));
            var c = Assert.Single(Configs(t, "12"));
            // The first save stores switches that are off as N and the time with seconds, here
            // 18:30:00.
            Assert.Equal("S 18:30:00 S 0 25 S 90 106 N N", Campos(c, "Resumo_Diario", "Hora_Resumo", "SN_Velocidade", "Velocidade_Min", "Velocidade_Max",
                "SN_Temperatura", "Temperatura_Min", "Temperatura_Max", "SN_Transpasse", "Horas_Maquina"));

            var tela = t.Do("tap notificacoesButton");
            Assert.Contains("TimePicker StartTime 18:30", tela);
            Assert.Contains("Entry velMaxEntry \"25\"", tela);
            t.Do("type velMinEntry 5,5");
            t.Do("toggle temperaturaSwitch");
            Assert.Contains(Salvo, t.Do("back"));
            var d = Assert.Single(Configs(t, "12"));
            // The same Id_Notificacao_App, with still a single record, shows the second save
            // updated the existing one instead of adding another.
            Assert.Equal(c["Id_Notificacao_App"], d["Id_Notificacao_App"]);
            // 5,5 typed with a comma is stored as 5.5.
            Assert.Equal("5.5 N", Campos(d, "Velocidade_Min", "SN_Temperatura"));
            // volta com a vírgula do aparelho e sai sem aviso
            Assert.Contains("Entry velMinEntry \"5,5\"", t.Do("tap notificacoesButton"));
            Assert.DoesNotContain("ALERT", t.Do("back"));

            // tudo desligado depois de salvo: grava tudo "N"
            t.Do("tap notificacoesButton");
            t.Do("toggle velocidadeSwitch");
            t.Do("toggle resumoSwitch");
            Assert.Contains(Salvo, t.Do("back"));
            d = Assert.Single(Configs(t, "12"));
            // Saving with everything off still updates the record, resetting the hour to 00:00:00.
            Assert.Equal("N 00:00:00 N", Campos(d, "Resumo_Diario", "Hora_Resumo", "SN_Velocidade"));
        }

        [Fact]
        public void ValoresVaziosOuMaximoNaoAcimaDoMinimoNaoSalvam()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            Abrir(t, 0);
            t.Do("toggle transpasseSwitch");
            t.Do("type transpMaxEntry ");
            // An empty maximum blocks saving with an alert, and nothing is stored.
            Assert.Contains("ALERT \"Atenção\" \"Preencha os valores mínimo e máximo e refaça a operação.\"", t.Do("back"));
            t.Do("ok");
            t.Do("tap notificacoesButton");
            t.Do("toggle velocidadeSwitch");
            t.Do("type velMinEntry 30");
            t.Do("type velMaxEntry 30");
            // Equal values, 30 and 30, are rejected: the maximum must be strictly greater.
            Assert.Contains("ALERT \"Atenção\" \"O valor máximo deve ser maior que o valor mínimo.\"", t.Do("back"));
            t.Do("ok");
            Assert.Empty(Configs(t, "12"));

            // o que não é número avisa como o vazio; o ponto decimal vale como a vírgula
            t.Do("tap notificacoesButton");
            t.Do("toggle velocidadeSwitch");
            // 1O ends in a letter, so it is not a number and gets the same alert as an empty
            // field; 5.5 below is accepted like 5,5.
            t.Do("type velMaxEntry 1O");
            Assert.Contains("ALERT \"Atenção\" \"Preencha os valores mínimo e máximo e refaça a operação.\"", t.Do("back"));
            t.Do("ok");
            t.Do("tap notificacoesButton");
            t.Do("toggle velocidadeSwitch");
            t.Do("type velMinEntry 5.5");
            t.Do("type velMaxEntry 10");
            Assert.Contains(Salvo, t.Do("back"));
            Assert.Equal("5.5 10", Campos(Assert.Single(Configs(t, "12")), "Velocidade_Min", "Velocidade_Max"));

            // backend que não responde: depois do tempo limite, o aviso de nenhum parâmetro, e sair não fecha o app
            App.Address = Telefone.Mudo();
            // A silent backend ends, after the timeout, with the same snack as having no
            // parameters.
            Assert.Contains("* snack: Nenhum parâmetro configurado para esta máquina.", t.Do("tap notificacoesButton"));
            Assert.DoesNotContain("crashed", t.Do("back"));
        }

        [Fact]
        public void MaquinaDeOutroDonoAvisaENaoSalva()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            // Item 1 belongs to carlos.mendes, so the warning names both users, and changes made
            // anyway are not saved on leaving.
            Assert.Contains("\"O usuário joao.silva não é o proprietário desta máquina e não pode alterar as notificações. Proprietário: carlos.mendes\" [ok: OK]", Abrir(t, 1));
            t.Do("ok");
            t.Do("toggle velocidadeSwitch");
            t.Do("type velMaxEntry 20");
            Assert.DoesNotContain(Salvo, t.Do("back"));
            Assert.Empty(Configs(t, "13"));
        }

        [Fact]
        public void OpcoesConformeAtuadorEFirmware()
        {
            using var t = new Telefone();
            t.Entrar("carlos.mendes", "algodao2024");
            // Switches follow actuator and firmware: the 4.7 planter has none of the three, the
            // 5.0 self-propelled has all, and the 4.7 distributor has temperature and hydraulic
            // oil but no spray pressure.
            var tela = Abrir(t, 1); // Plantadeira 06: atuador 3, 4.7
            Assert.All(new[] { "temperaturaSwitch", "oleoHidraulicoSwitch", "pressaoPulvSwitch" }, s => Assert.DoesNotContain(s, tela));
            t.Do("back");
            t.Do("back");
            tela = Abrir(t, 0); // Autopropelido 02: atuador 7, 5.0
            Assert.All(new[] { "temperaturaSwitch", "oleoHidraulicoSwitch", "pressaoPulvSwitch" }, s => Assert.Contains(s, tela));

            // Logout and yes return to login so the other user's machines can be listed.
            t.Do("tap Logout");
            t.Do("yes");
            t.Entrar("joao.silva", "soja2024");
            tela = Abrir(t, 3); // Distribuidor 04: atuador 2, 4.7
            Assert.Contains("Switch temperaturaSwitch", tela);
            Assert.Contains("Switch oleoHidraulicoSwitch", tela);
            Assert.DoesNotContain("pressaoPulvSwitch", tela);
        }

        [Fact]
        public void HistoricoClassificaEFiltraPorTipoENivel()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            var tela = Abrir(t, 0, "histNotificacoesButton");
            Assert.Contains("* snack: Histórico de notificações carregado.", tela);
            // Item 0 has 1 normal, 5 elevated and 2 high entries, eight in all, each drawn with
            // one BoxView in its level color.
            Assert.Contains("Label normalQtde \"1\"\nFrame #FFB845\n  Label elevadaQtde \"5\"\nFrame #E74C3C\n  Label altaQtde \"2\"", tela);
            Assert.Matches("BoxView #E74C3C\n  Image ic_speed_white_64.png\n  Label \"Velocidade\"\n  Label \".+\"\n  Label \"26,4 km/h\"", tela);
            Assert.Equal(8, tela.Split("BoxView").Length - 1);

            // Type index 1 keeps the two speed entries, one elevated and one high, and the counts
            // follow the filter.
            tela = t.Do("pick typePicker 1");
            Assert.Contains("Label normalQtde \"0\"\nFrame #FFB845\n  Label elevadaQtde \"1\"\nFrame #E74C3C\n  Label altaQtde \"1\"", tela);
            Assert.Equal(2, tela.Split("ic_speed_white_64").Length - 1);
            tela = t.Do("tap altaQtde");
            Assert.Equal(1, tela.Split("BoxView #E74C3C").Length - 1);
            Assert.Equal(2, t.Do("tap Todos").Split("BoxView").Length - 1);
            Assert.Equal(8, t.Do("pick typePicker 8").Split("BoxView").Length - 1);
            // The elevated filter leaves its 5 entries, all in #FFB845.
            tela = t.Do("tap elevadaQtde");
            Assert.Equal(5, tela.Split("BoxView").Length - 1);
            Assert.Equal(5, tela.Split("BoxView #FFB845").Length - 1);
        }

        [Fact]
        public void HistoricoSemNotificacoesAvisaEZeraAsContagens()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            // An empty period gives the snack, zeroes every count and draws no entries.
            var tela = Abrir(t, 2, "histNotificacoesButton"); // Plantadeira 03: nenhuma hoje
            Assert.Contains("* snack: Nenhum registro encontrado para o período selecionado.", tela);
            Assert.Contains("Label normalQtde \"0\"\nFrame #FFB845\n  Label elevadaQtde \"0\"\nFrame #E74C3C\n  Label altaQtde \"0\"", tela);
            Assert.DoesNotContain("BoxView", tela);

            // backend que não responde: depois do tempo limite, o aviso de erro do histórico
            t.Do("back");
            App.Address = Telefone.Mudo();
            Assert.Contains("ALERT \"Atenção\" \"Não foi possível carregar o histórico de notificações.\"", t.Do("tap histNotificacoesButton"));
        }

        [Fact]
        public void BarraComHomeELogout()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            Abrir(t, 0);
            // Home opens the tabs, and back returns to the settings page, as its title shows.
            Assert.Contains("tabs: >0 Início | 1 Máquinas", t.Do("tap Home"));
            Assert.Contains("== Central de notificações ==", t.Do("back"));
            t.Do("back");
            t.Do("tap histNotificacoesButton");
            // On the history page Logout asks first; no stays there, shown as (HistNotificacoes),
            // and yes returns to login.
            Assert.Contains("ALERT \"Atenção\" \"Deseja realmente sair?\" [yes: Sim] [no: Não]", t.Do("tap Logout"));
            Assert.Contains("== (HistNotificacoes) ==", t.Do("no"));
            t.Do("tap Logout");
            Assert.Contains("Button loginButton [acessarApp]", t.Do("yes"));
        }
    }
}
