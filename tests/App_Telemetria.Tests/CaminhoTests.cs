/*
 * Drives the path view of machine 12 through a Telefone. A day is chosen in pathPicker (index 1
 * for the day before, index 2 with a date), btnPath loads it, and the returned screen text is
 * searched for the pins, the yellow polyline, the region and the legend. Tapping a pin with "pin
 * path n" opens an information alert that ok closes, and its time is checked against the stored
 * path points. The closing steps cover a load with no reply and the bar's Home and Logout buttons.
 */
using System;
using System.Globalization;
using System.Linq;
using TelemetriaApi;
using Xunit;

namespace App_Telemetria.Tests
{
    public class CaminhoTests
    {
        // tela da máquina 12 "Pulverizador 01" de joao.silva
        static void AbrirPulverizador(Telefone t)
        {
            Assert.Contains("Label apelidoLabel \"Pulverizador 01\"", t.Maquina(0));
        }

        // hora gravada do n-ésimo ponto do caminho da máquina 12 no dia
        static string Hora(Telefone t, DateTime dia, int n)
        {
            // Keeps machine 12's points of the given date, orders them by the time parsed with
            // Store.Data and returns the n-th Hora string as stored; ElementAt throws when the day
            // has n or fewer points.
            lock (t.Dados.Sync)
                return t.Dados.Caminhos.Where(p => (int)p["Id_Maquina"] == 12 && Store.Data(p["Hora"]).Date == dia)
                    .OrderBy(p => Store.Data(p["Hora"])).Select(p => (string)p["Hora"]).ElementAt(n);
        }

        [Fact]
        public void CaminhoDeHojeComPinsLinhaDetalhesELegenda()
        {
            using var t = new Telefone();
            AbrirPulverizador(t);

            // Today has eight points. Pins 0 to 7 take a status icon (path_blue moving, path_green
            // working, path_red stopped), and pin 8, the machine's own, takes pin.png; the absent
            // pin 9 shows there is no other pin.
            var tela = t.Do("tap btnPath");
            Assert.Contains("* snack: Caminho carregado.", tela);
            Assert.Contains("pin 0 \"Pulverizador 01\" \"Status: Em Movimento\" at -17.8455, -50.9632 icon path_blue.png", tela);
            Assert.Contains("pin 1 \"Pulverizador 01\" \"Status: Trabalhando\" at -17.8455, -50.96 icon path_green.png", tela);
            Assert.Contains("pin 3 \"Pulverizador 01\" \"Status: Parado\" at -17.844, -50.957 icon path_red.png", tela);
            Assert.Contains("pin 7 \"Pulverizador 01\" \"Status: Trabalhando\" at -17.8418, -50.9581 icon path_green.png", tela);
            // o pin da própria máquina na sua posição ("lon;lat"), a linha amarela pelos 8 pontos e a região em volta
            Assert.Contains("pin 8 \"Pulverizador 01\" \"Status: Trabalhando\" at -17.8418, -50.9581 icon pin.png", tela);
            Assert.DoesNotContain("pin 9 ", tela);
            // This line is the Polyline stub's ToString: 8 points, #FFFF00, width 3. The 400 m
            // region is centred on the machine pin's position.
            Assert.Contains("polyline 8 points stroke #FFFF00 width 3", tela);
            Assert.Contains("region at -17.8418, -50.9581 radius 400 m", tela);
            // The legend stays hidden until Legend is tapped.
            Assert.DoesNotContain("StackLayout legendas", tela);

            // Pin 3 is the fourth point of the day, hence Hora(..., 3); it is a stopped point,
            // with speed 0.0.
            Assert.Contains("ALERT \"Informações\" \"Data/hora: " + Hora(t, t.Dados.Inicio.Date, 3) + "\nVelocidade: 0.0 km/h\n"
                + "Consumo de combustível: 3.2 L /h\nTemperatura do motor: 90 °C\nHorímetro: 1520.5 h\" [ok: OK]", t.Do("pin path 3"));
            t.Do("ok");
            // Unlike the path pins, the machine's pin starts its alert with IdMaquina and
            // IdHardware before the time.
            Assert.Contains("ALERT \"Informações\" \"IdMaquina: 12\nIdHardware: 1001\nData/hora: ", t.Do("pin path 8"));
            Assert.Contains("Velocidade: 14.2 km/h\nConsumo de combustível: 18.5 L /h\nTemperatura do motor: 88 °C\nHorímetro: 1523.4 h\"", t.Tela);
            t.Do("ok");

            // The first tap of Legend shows icons and labels in the order green, red, blue, and
            // the second tap hides them; \r\n is turned into \n so the match does not depend on
            // line endings.
            tela = t.Do("tap Legend");
            Assert.Contains("* snack: Legenda exibida.", tela);
            Assert.Contains("StackLayout legendas\n  Image path_green.png\n  Label \"Trabalhando\"\n  Image path_red.png\n  Label \"Parado\"\n"
                + "  Image path_blue.png\n  Label \"Em Movimento\"", tela.Replace("\r\n", "\n"));
            tela = t.Do("tap Legend");
            Assert.Contains("* snack: Legenda oculta.", tela);
            Assert.DoesNotContain("StackLayout legendas", tela);
        }

        [Fact]
        public void OntemEUmDiaSemPontos()
        {
            using var t = new Telefone();
            AbrirPulverizador(t);

            // Index 1 loads the day before, which has six points, so the machine's pin takes index
            // 6 and pin 0 shows the earliest point of that day.
            t.Do("pick pathPicker 1");
            var tela = t.Do("tap btnPath");
            Assert.Contains("polyline 6 points stroke #FFFF00", tela);
            Assert.Contains("pin 6 \"Pulverizador 01\" \"Status: Trabalhando\" at -17.8418, -50.9581 icon pin.png", tela);
            Assert.Contains("Data/hora: " + Hora(t, t.Dados.Inicio.Date.AddDays(-1), 0) + "\n", t.Do("pin path 0"));
            t.Do("ok");
            t.Do("back");

            // dia escolhido sem pontos: aviso e só o pin da máquina
            Assert.Contains("DatePicker startPathDatePicker", t.Do("pick pathPicker 2"));
            t.Do("date startPathDatePicker " + t.Dados.Inicio.AddDays(-5).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            tela = t.Do("tap btnPath");
            Assert.Contains("* snack: Nenhum caminho encontrado para o dia selecionado.", tela);
            Assert.Contains("pin 0 \"Pulverizador 01\" \"Status: Trabalhando\" at -17.8418, -50.9581 icon pin.png", tela);
            Assert.DoesNotContain("pin 1 ", tela);
            Assert.DoesNotContain("polyline", tela);
            Assert.Contains("region at -17.8418, -50.9581 radius 400 m", tela);

            // backend que não responde: esgotado o tempo, o aviso de nenhum caminho
            t.Do("back");
            App.Address = Telefone.Mudo();
            // Without a reply, the load ends like a day with no points.
            Assert.Contains("* snack: Nenhum caminho encontrado para o dia selecionado.", t.Do("tap btnPath"));
        }

        [Fact]
        public void InicioESairPelaBarraDoCaminho()
        {
            using var t = new Telefone();
            AbrirPulverizador(t);
            t.Do("tap btnPath");

            // Home selects the Início tab, and back returns to the map; the Logout alert keeps the
            // map on no and reaches the login page on yes.
            Assert.Contains("tabs: >0 Início", t.Do("tap Home"));
            Assert.Contains("Map path", t.Do("back"));

            Assert.Contains("ALERT \"Atenção\" \"Deseja realmente sair?\"", t.Do("tap Logout"));
            Assert.Contains("Map path", t.Do("no"));
            t.Do("tap Logout");
            Assert.Contains("Button loginButton [acessarApp]", t.Do("yes"));
        }
    }
}
