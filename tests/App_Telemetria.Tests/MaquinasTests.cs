/*
 * Exercises the machine list and a machine's page through a Telefone, first changing the backend's
 * machine records under Dados.Sync to build each case. List fields pick up such changes on a
 * refresh or a new login, while a machine page opened after the change already shows it. Lista
 * logs in as joao.silva and opens tab 1, Abrir also opens an item, and Ver runs one command and
 * asserts every fragment appears on the resulting screen. Item indices follow the list order: 0 is
 * id 12, 2 is id 14 and 3 is id 15.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using TelemetriaApi;
using Xamarin.Forms;
using Xunit;

namespace App_Telemetria.Tests
{
    // A aba Máquinas (TopperPage) e a tela de uma máquina (Maquinas), dirigidas como o usuário faz.
    public class MaquinasTests
    {
        // muda um campo da máquina no backend (antes de entrar: a lista vem no login)
        static void Mudar(Telefone t, string id, string campo, JToken valor)
        {
            // The record is changed in place under the lock; JToken converts implicitly from int
            // and string, so callers pass 2 or text directly.
            lock (t.Dados.Sync) t.Dados.Maquina(id)[campo] = valor;
        }

        /// <summary>
        /// Formats now plus the offset with Store.Iso under the invariant culture, so the test
        /// machine's culture cannot change the text.
        /// </summary>
        static string Daqui(TimeSpan d) => DateTime.Now.Add(d).ToString(Store.Iso, CultureInfo.InvariantCulture);

        static string Ver(Telefone t, string comando, params string[] trechos)
        {
            var tela = t.Do(comando);
            foreach (var s in trechos) Assert.Contains(s, tela);
            return tela;
        }

        static string Lista(Telefone t)
        {
            t.Entrar("joao.silva", "soja2024");
            return t.Do("tab 1");
        }

        static string Abrir(Telefone t, int item, params string[] trechos)
        {
            Lista(t);
            return Ver(t, "item listTopper " + item, trechos);
        }

        [Fact]
        public void ListaAsMaquinasComStatusNaSuaCorELeDeNovo()
        {
            using var t = new Telefone();
            var tela = Lista(t);
            // Each status is checked together with the labels after the name: text with its color
            // and, for the first, the serial; Offline carries no color, so its line ends right
            // after the text.
            foreach (var s in new[] { "ListView listTopper (4 items)",
                "Label \"Pulverizador 01\"\n    Label \"Trabalhando\" #008000\n    Label \"1001\"",
                "\"Autopropelido 02\"\n    Label \"Parado\" #FF3333", "\"Plantadeira 03\"\n    Label \"Offline\"\n",
                "\"Distribuidor 04\"\n    Label \"Em Movimento\" #1E90FF" })
                Assert.Contains(s, tela);
            // Status 2 shows as Em Movimento in the same blue as Distribuidor 04 once
            // pull-to-refresh reloads the list.
            Mudar(t, "12", "Status", 2);
            Ver(t, "refresh listTopper", "Label \"Pulverizador 01\"\n    Label \"Em Movimento\" #1E90FF");
            // A last update 30 minutes old turns the machine Offline whatever its Status; the loop
            // icon reloads like pulling the list.
            Mudar(t, "12", "Ultima_Atualizacao", Daqui(TimeSpan.FromMinutes(-30)));
            Ver(t, "tap baseline_loop_white_24.png", "Label \"Pulverizador 01\"\n    Label \"Offline\"\n");
            // 15 min sem dados contados na hora da atualização, não na da abertura da aba
            Mudar(t, "12", "Ultima_Atualizacao", Daqui(TimeSpan.FromSeconds(2 - 15 * 60)));
            System.Threading.Thread.Sleep(2500);
            Ver(t, "refresh listTopper", "Label \"Pulverizador 01\"\n    Label \"Offline\"\n");
        }

        [Fact]
        public void BuscaPeloApelidoSemCaixaELimparMostraTodas()
        {
            using var t = new Telefone();
            Lista(t);
            // The nickname search ignores case, so PULV finds Pulverizador 01; typing an empty
            // text brings all four back.
            Ver(t, "type TextoSearchBar PULV", "ListView listTopper (1 items)\n  - item 0\n    Label \"Pulverizador 01\"");
            Ver(t, "type TextoSearchBar ", "ListView listTopper (4 items)");
            // a busca filtra a lista atualizada
            Mudar(t, "12", "Apelido", "Atomizador 01");
            t.Do("refresh listTopper");
            Ver(t, "type TextoSearchBar atom", "ListView listTopper (1 items)\n  - item 0\n    Label \"Atomizador 01\"");
        }

        [Fact]
        public void AbreAMaquinaComSeusDados()
        {
            using var t = new Telefone();
            // Labels mix separators as shown: some use the pt-BR comma (14,2 km/h), others a point
            // (1523.4 h); availability is matched only up to its decimal comma, and the loading
            // message appears on this screen.
            var tela = Abrir(t, 0, "* loading: Carregando dados...", "apelidoLabel \"Pulverizador 01\"", "status \"Trabalhando\" #008000",
                "ultimavelocidadeLabel \"14,2 km/h\"", "horimetroLabel \"1523.4 h\"", "tempMotorLabel \"88 °C\"", "oleoHidLabel \"61 °C\"",
                "SprayPressureLabel \"3.2 bar\"", "consumoCombstLabel \"18.5 L/h\"", "rendimentoOpLabel \"22,5 ha/h\"",
                "transpasseLabel \"2,1 %\"", "taxaAlvoLabel \"120.00 L/ha\"", "taxaAplicadaLabel \"118,7 L/ha\"",
                "disponibilidadeLabel \"85,29", "culturaLabel \"Glifosato\"", "stkAlarmePulv", "pin 0 \"Pulverizador 01\" \"");
            // The extra block is absent until the arrow is tapped; the icon switches between
            // expand_less and expand_more, and a second tap removes the block again.
            Assert.DoesNotContain("machineExtraInfo", tela);
            Ver(t, "tap imgMachineExtraInfo", "expand_less_black_24.png\nStackLayout machineExtraInfo\n", "versaoLabel \"5.0.0.0\"\n", "machinegeneration \"3\"");
            Assert.DoesNotContain("machineExtraInfo", Ver(t, "tap imgMachineExtraInfo", "expand_more_black_24.png"));
        }

        [Fact]
        public void QualidadeDoTempoNaSuaCorEExplicada()
        {
            using var t = new Telefone();
            // Item 0's label reads application and item 3's distribution; each tap opens a dialog
            // with the classification and the readings it came from.
            Abrir(t, 0, "lblquality \"Qualidade da aplicação\" #008000");
            Ver(t, "tap lblquality", "ADEQUADA para aplicação. \n\nTemperatura: 27,4 °C\nUmidade: 62 %\nDelta T: 5,5");
            t.Do("ok");
            t.Do("back");
            Ver(t, "item listTopper 3", "lblquality \"Qualidade da distribuição\" #E6E600");
            Ver(t, "tap lblquality", "ARRISCADA para distribuição, velocidade do vento: 14,3 km/h");
            t.Do("ok");
            t.Do("back");

            // vento forte, Delta T alto: inadequada, em vermelho
            Mudar(t, "15", "WeatherSensor", JObject.FromObject(new { WindSpeed = 18.5, Temperature = 20.0, Humidity = 90.0 }));
            Mudar(t, "12", "WeatherSensor", JObject.FromObject(new { WindSpeed = 2.0, Temperature = 38.0, Humidity = 20.0 }));
            Ver(t, "item listTopper 3", "lblquality \"Qualidade da distribuição\" #FF0000");
            t.Do("back");
            Ver(t, "item listTopper 0", "lblquality \"Qualidade da aplicação\" #FF0000");
        }

        [Fact]
        public void DatasSoParaIntervaloEDiaEscolhido()
        {
            using var t = new Telefone();
            Abrir(t, 0);
            // Picker index 4 shows start and end date pickers and pathPicker 2 a single day;
            // picking 5, 3 and 1 afterwards removes every date picker.
            Ver(t, "pick jobPicker 4", "lblDtInicio \"Data inicial\"\nDatePicker startJobDatePicker", "lblDtFim \"Data final\"\nDatePicker endJobDatePicker");
            Ver(t, "pick historyPicker 4", "lblDataIni \"Data inicial\"\nDatePicker startDatePicker", "DatePicker endDatePicker");
            Ver(t, "pick pathPicker 2", "lblDtInicioPath \"Escolher dia\"\nDatePicker startPathDatePicker");
            t.Do("pick jobPicker 5");
            t.Do("pick historyPicker 3");
            Assert.DoesNotContain("DatePicker", t.Do("pick pathPicker 1"));
        }

        [Fact]
        public void DataFinalAntesDaInicialELicencaVencidaNaoAbremNada()
        {
            using var t = new Telefone();
            Abrir(t, 0);
            t.Do("pick jobPicker 4");
            // An end date two days before the start is rejected when the job button is tapped.
            t.Do("date startJobDatePicker " + DateTime.Today.ToString("yyyy-MM-dd"));
            t.Do("date endJobDatePicker " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"));
            Ver(t, "tap btnJob", "\"A data inicial deve ser anterior à data final.\"");
            t.Do("ok");
            t.Do("back");

            // licença vencida: nada abre
            t.Do("item listTopper 2");
            const string vencida = "ALERT \"Atenção\" \"A licença de telemetria desta máquina expirou.";
            // Item 2's license has expired: the job button alerts and ok returns to the list, and
            // the notifications button gives the same alert.
            Ver(t, "tap btnJob", vencida);
            Ver(t, "ok", "== Máquinas ==");
            Ver(t, "tap notificacoesButton", vencida);
        }

        [Fact]
        public void LicencaEFirmwareNasSuasCores()
        {
            using var t = new Telefone();
            Mudar(t, "14", "Data_Expiracao", Daqui(TimeSpan.FromDays(10))); // atrás da licença: só a versão 4.3 barra
            // An unreadable version for id 15 is shown in red as NaN and also makes the machine
            // lookup fail when item 3 opens.
            Mudar(t, "15", "Versao_5500", "4.sete");
            Abrir(t, 0);
            var tela = Ver(t, "tap imgMachineExtraInfo", "Label versaoLabel \"5.0.0.0\"\n");
            // The expiry color is matched by pattern because the date text depends on today:
            // #337F4D for item 0, #FFB845 for item 1.
            Assert.Matches("Label dtExpiraLabel \"[^\"]+\" #337F4D", tela);
            t.Do("back");
            t.Do("item listTopper 1");
            Assert.Matches("Label dtExpiraLabel \"[^\"]+\" #FFB845", t.Do("tap imgMachineExtraInfo"));
            t.Do("back");
            t.Do("item listTopper 2");
            Ver(t, "tap imgMachineExtraInfo", "Label versaoLabel \"4.3.0.0\" #E74C3C");
            Ver(t, "tap notificacoesButton", "\"A versão do Topper desta máquina não é compatível");
            t.Do("ok");
            t.Do("back");
            t.Do("item listTopper 3");
            t.Do("ok"); // a versão ilegível também falha na busca da máquina
            Ver(t, "tap imgMachineExtraInfo", "Label versaoLabel \"NaN\" #FF0000");
        }

        [Fact]
        public void DadosDoTrabalhoPelaVersaoEErroComTracoESnack()
        {
            using var t = new Telefone();
            Mudar(t, "15", "Versao_5500", "4.9.0.0"); // 4.9: /v1/getJobInformation, que não tem a 15
            // Without job records for id 14, item 2 shows the not-yet-sent snack, while item 3
            // shows the not-found-in-cloud one; missing values appear as " - ".
            lock (t.Dados.Sync) t.Dados.JobInfos.RemoveAll(j => (string)j["Id_Maquina"] == "14");
            Abrir(t, 3, "* snack: Arquivo do trabalho não encontrado na nuvem.", "disponibilidadeLabel \" - \"", "culturaLabel \" - \"");
            t.Do("back");
            Ver(t, "item listTopper 2", "* snack: O Topper ainda não enviou dados de trabalho desta máquina.",
                "disponibilidadeLabel1 \" - \"", "taxaAplicadaLabel \" - \"");

            // backend que não responde: a tela abre e, esgotado o tempo, avisa o erro
            t.Do("back");
            // The address changes after the list has loaded, so the list stays and only opening
            // item 0 meets the silent backend.
            App.Address = Telefone.Mudo();
            Ver(t, "item listTopper 0", "ALERT \"Erro\" \"Não foi possível buscar os dados.");
            t.Do("ok");
            // While that lookup is still pending, the alarm button refuses with a wait alert
            // instead of opening.
            Ver(t, "tap Parametrizar alarmes", "\"Aguarde: a consulta dos dados da máquina ainda está em andamento.\"");
        }

        [Fact]
        public void BlocosConformeOAtuador()
        {
            using var t = new Telefone();
            // The actuator type in the trailing comments decides which blocks exist; the
            // distributor's applied rate is given in kg/ha.
            var tela = Abrir(t, 3, "Label taxaAplicadaLabel \"296.4 kg/ha\""); // distribuidor (2): sem pressão nem alarmes
            Assert.DoesNotContain("SprayPressure", tela);
            Assert.DoesNotContain("stkAlarmePulv", tela);
            t.Do("back");
            Ver(t, "item listTopper 1", "StackLayout stkAlarmePulv"); // autopropelido (7)
            t.Do("back");
            // The planter has its own grids, including a second tank, and neither the
            // sprayer/distributor grid nor the alarm block.
            tela = Ver(t, "item listTopper 2", "Grid plantioGrid", "rendimentoOpLabel1 \"9,4 ha/h\"", "Grid plantioTnk2Grid",
                "txAlvotnk2Label \"250.00 kg/ha\"", "txAplicTnk2 \"246.5 kg/ha\""); // plantadeira (3) com tanque 2
            Assert.DoesNotContain("pulvDistGrid", tela);
            Assert.DoesNotContain("stkAlarmePulv", tela);
        }

        [Fact]
        public void HomeAbreAsAbasELogoutVoltaAoLogin()
        {
            using var t = new Telefone();
            Lista(t);
            t.Do("item listTopper 0");
            // Home jumps to the tabs; back returns to the machine page.
            Ver(t, "tap Home", "tabs: >0 Início | 1 Máquinas");
            t.Do("back");
            // Logout asks first: no keeps the list, yes returns to login with the navigation stack
            // down to a single page.
            Ver(t, "tap Logout", "\"Deseja realmente sair?\" [yes: Sim] [no: Não]");
            Ver(t, "no", "== Máquinas ==");
            t.Do("tap Logout");
            Ver(t, "yes", "Entry userEntry [EntryUserName]");
            Assert.Single(((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack);
        }
    }
}
