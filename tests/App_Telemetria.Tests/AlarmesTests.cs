/*
 * Drives the alarm parameters and alarm history pages of machine 12 through a Telefone. Each t.Do
 * command (tap, toggle, check, pick, date, back) returns the screen as text, and the tests search
 * that text for expected lines. Backend records in t.Dados are read under t.Dados.Sync. Leaving
 * the parameters page with back is what saves, so each save is checked right after back. Expected
 * times are read from the stored alarms rather than computed, and the closing steps of two tests
 * switch App.Address to Telefone.Mudo() to cover loads and saves that get no reply.
 */
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace App_Telemetria.Tests
{
    public class AlarmesTests
    {
        /// <summary>
        /// Device id of the configuration record that is already in the seed data; Guardado skips
        /// it, so only the record this phone writes is found.
        /// </summary>
        const string AparelhoDoSeed = "7c1e9a52-3b4d-4f6e-9a1b-2c3d4e5f6a7b";

        // tela da máquina 12 "Pulverizador 01" (atuador 4): os botões de alarmes aparecem
        static void AbrirPulverizador(Telefone t)
        {
            // Failing here stops the test early when t.Maquina(0) did not open the screen that
            // carries the alarm buttons.
            Assert.Contains("StackLayout stkAlarmePulv", t.Maquina(0));
        }

        // parâmetros de alarme guardados para este aparelho (o id do OneSignal é aleatório)
        static JObject Guardado(Telefone t)
        {
            // SingleOrDefault gives null while this phone has saved nothing and throws if it holds
            // two records, so a second save must update the record rather than add one; the clone
            // lets the test read the record after the lock is released.
            lock (t.Dados.Sync)
                return (JObject)t.Dados.ConfigAlarmes.SingleOrDefault(c => (string)c["Id_Dispositivo"] != AparelhoDoSeed)?.DeepClone();
        }

        /// <summary>
        /// Day of t.Dados.Inicio moved by dias, in the invariant yyyy-MM-dd form that the date
        /// command takes; for example, dias -1 gives the day before Inicio.
        /// </summary>
        static string Inicio(Telefone t, int dias) => t.Dados.Inicio.Date.AddDays(dias).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        static string Hora(Telefone t, int id)
        {
            // StartTime string of the alarm with this Id, exactly as stored, so it matches the row
            // text whatever its format; Single throws when the Id is absent.
            lock (t.Dados.Sync) return (string)t.Dados.Alarmes.Single(a => (int)a["Id"] == id)["StartTime"];
        }

        [Fact]
        public void ParametrosDosAlarmesSalvosAoSairEMostradosDeNovo()
        {
            using var t = new Telefone();
            AbrirPulverizador(t);

            // On the first visit nothing is stored: the no-parameters snack shows, every switch is
            // off and no checkbox is ticked.
            var tela = t.Do("tap Parametrizar alarmes");
            Assert.Contains("* snack: Nenhum parâmetro configurado para esta máquina.", tela);
            Assert.Contains("Switch alarmesCriticos off", tela);
            Assert.Contains("Label \"Temperatura do motor alta\"", tela);
            Assert.DoesNotContain("[x]", tela);

            // The back after one toggle and one check is the save; the record holds S for both
            // changed fields, N for an untouched one, and the machine and hardware ids of this
            // screen.
            t.Do("toggle alarmesCriticos");
            t.Do("check AlarmTitleOilLow");
            Assert.Contains("* snack: Parâmetros dos alarmes salvos com sucesso.", t.Do("back"));
            var primeiro = Guardado(t);
            Assert.Equal(12, (int)primeiro["Id_Maquina"]);
            Assert.Equal("1001", (string)primeiro["Id_Hardware"]);
            Assert.Equal("S", (string)primeiro["Alarmes_criticos"]);
            Assert.Equal("S", (string)primeiro["Nivel_oleo"]);
            Assert.Equal("N", (string)primeiro["Temp_motor"]);

            // Reopening shows the saved switch and checkbox states, so the page reads the record
            // back.
            tela = t.Do("tap Parametrizar alarmes");
            Assert.Contains("Switch alarmesCriticos on", tela);
            Assert.Contains("CheckBox AlarmTitleOilLow [x]", tela);
            Assert.Contains("CheckBox AlarmTitleSpeed [ ]", tela);

            // depois: PUT do mesmo registro
            t.Do("check AlarmTitleOilLow");
            // Oil level is unticked and speed ticked; the unchanged Id_Alerta_App shows that this
            // save updated the record made above.
            t.Do("check AlarmTitleSpeed");
            Assert.Contains("* snack: Parâmetros dos alarmes salvos com sucesso.", t.Do("back"));
            var segundo = Guardado(t);
            Assert.Equal((int)primeiro["Id_Alerta_App"], (int)segundo["Id_Alerta_App"]);
            Assert.Equal("N", (string)segundo["Nivel_oleo"]);
            Assert.Equal("S", (string)segundo["Filtro_velocidade_alta"]);

            // On the third visit the update shows, and the switch left alone keeps its earlier on
            // state.
            tela = t.Do("tap Parametrizar alarmes");
            Assert.Contains("CheckBox AlarmTitleOilLow [ ]", tela);
            Assert.Contains("CheckBox AlarmTitleSpeed [x]", tela);
            Assert.Contains("Switch alarmesCriticos on", tela);
        }

        [Fact]
        public void SalvaSoQuandoHaOQueSalvarEAvisaQuandoOBackendRecusa()
        {
            using var t = new Telefone();
            AbrirPulverizador(t);

            // primeira vez com tudo desligado: nada é enviado
            t.Do("tap Parametrizar alarmes");
            // Leaving a first visit with every option off sends nothing: no snack appears and no
            // record exists.
            Assert.DoesNotContain("* snack:", t.Do("back"));
            Assert.Null(Guardado(t));

            t.Do("tap Parametrizar alarmes");
            t.Do("toggle alarmesAdvGraves");
            // Toggling one switch and leaving saves a record with Alarmes_adv_graves S; that value
            // must survive the refused save below.
            t.Do("back");
            // sem mudança: nada é enviado
            t.Do("tap Parametrizar alarmes");
            Assert.DoesNotContain("* snack:", t.Do("back"));

            // o backend recusa (sessão não vale mais): aviso de erro e nada muda
            t.Do("tap Parametrizar alarmes");
            t.Do("check AlarmTitleEngineTemperature");
            // Clearing every token under the lock makes the save be refused; the snack reports it,
            // and the stored record keeps Temp_motor N and Alarmes_adv_graves S.
            lock (t.Dados.Sync) t.Dados.Tokens.Clear();
            Assert.Contains("* snack: Não foi possível salvar os parâmetros dos alarmes.", t.Do("back"));
            Assert.Equal("N", (string)Guardado(t)["Temp_motor"]);
            Assert.Equal("S", (string)Guardado(t)["Alarmes_adv_graves"]);

            // backend que não responde: depois do tempo limite, como sem parâmetros; ao sair, o aviso de erro
            App.Address = Telefone.Mudo();
            // A load that gets no reply ends like a machine with no record (the no-parameters
            // snack), while a save that gets none reports failure.
            Assert.Contains("* snack: Nenhum parâmetro configurado para esta máquina.", t.Do("tap Parametrizar alarmes"));
            t.Do("toggle alarmesCriticos");
            Assert.Contains("* snack: Não foi possível salvar os parâmetros dos alarmes.", t.Do("back"));
        }

        [Fact]
        public void HistoricoDosAlarmesDeHojeEDeUmDia()
        {
            using var t = new Telefone();
            AbrirPulverizador(t);

            // Each row is a colour box, a title, an icon, a duration or Ativo, and a start time;
            // red #F44336 rows carry caution.png and orange #FFA500 rows carry the warning icon.
            var tela = t.Do("tap Histórico de alarmes");
            // de hoje, mais recente primeiro; o de ontem ainda ativo também; só os da máquina 12
            Assert.Contains("StackLayout myAlarms\n"
                + "  BoxView #FFA500\n  Label \"Taxa baixa\"\n  ImageButton baseline_warning_amber_black_24.png\n  Label \"Ativo\"\n  Label \"" + Hora(t, 9002) + "\"\n"
                + "  BoxView #FFA500\n  Label \"Fluxo alto\"\n  ImageButton baseline_warning_amber_black_24.png\n  Label \"00:01:40\"\n  Label \"" + Hora(t, 9003) + "\"\n"
                + "  BoxView #F44336\n  Label \"Temperatura do motor alta\"\n  ImageButton caution.png\n  Label \"00:05:12\"\n  Label \"" + Hora(t, 9001) + "\"\n"
                + "  BoxView #FFA500\n  Label \"Filtro de ar saturado\"\n  ImageButton baseline_warning_amber_black_24.png\n  Label \"Ativo\"\n  Label \"" + Hora(t, 9005) + "\"\n", tela);
            // Only the text after the myAlarms header is searched, so the same title elsewhere on
            // the screen cannot decide the check; alarm 9004 appears only once the start date goes
            // a day back.
            Assert.DoesNotContain("Nível de óleo baixo\"", tela.Split("StackLayout myAlarms")[1]);

            // Picker index 1 leaves the red Temperatura row at the top and drops the orange Taxa
            // baixa; index 0 restores the full list for the filter steps.
            tela = t.Do("pick pckAlarmesPulv 1");
            Assert.Contains("StackLayout myAlarms\n  BoxView #F44336\n  Label \"Temperatura do motor alta\"", tela);
            Assert.DoesNotContain("Taxa baixa\"", tela.Split("StackLayout myAlarms")[1]);
            t.Do("pick pckAlarmesPulv 0");

            Assert.Contains("DatePicker startDatePicker", t.Do("tap Filtrar"));
            t.Do("date startDatePicker " + Inicio(t, -1));
            // With the start a day back, the list shows 9005 and 9004 but not Taxa baixa, which is
            // in the unfiltered list.
            tela = t.Do("tap Pesquisar");
            Assert.Contains("  Label \"Filtro de ar saturado\"", tela);
            Assert.Contains("  BoxView #F44336\n  Label \"Nível de óleo baixo\"\n  ImageButton caution.png\n  Label \"00:12:03\"\n  Label \"" + Hora(t, 9004) + "\"", tela);
            Assert.DoesNotContain("Taxa baixa\"", tela);

            t.Do("date startDatePicker " + Inicio(t, -30));
            tela = t.Do("tap Pesquisar");
            // When nothing is found, the snack appears and myAlarms is the last line once trailing
            // whitespace is trimmed, so the list has no rows.
            Assert.Contains("* snack: Nenhum registro encontrado para o período selecionado.", tela);
            Assert.EndsWith("StackLayout myAlarms", tela.TrimEnd());

            // backend que não responde: depois do tempo limite, a lista vazia e a página responde
            t.Do("back");
            App.Address = Telefone.Mudo();
            // With no reply, the history page still opens and its list stays empty.
            Assert.EndsWith("StackLayout myAlarms", t.Do("tap Histórico de alarmes").TrimEnd());
        }
    }
}
