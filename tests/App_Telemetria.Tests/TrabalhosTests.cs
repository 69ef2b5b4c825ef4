// Trabalhos de um período (FiltroTrabalho), um trabalho (TrabalhoCompleto) e os mapas dele (MapasTrabalho).
using System.Globalization;
using System.Linq;
using TelemetriaApi;
using Xunit;

namespace App_Telemetria.Tests
{
    public class TrabalhosTests
    {
        /// <summary>
        /// Holds the first four layers every job offers; each test appends the remaining layers,
        /// which depend on the machine and the job.
        /// </summary>
        const string Camadas = "Picker listMaps \"Elevação\" (>0 Elevação | 1 Transpasse | 2 Tanque 1 | 3 Taxa requerida | ";

        // linhas da tela que contêm o trecho
        static int Conta(string tela, string trecho) => tela.Split('\n').Count(l => l.Contains(trecho));

        // id do trabalho (yyyyMMddHHmmss da criação), como o card o leva
        static string Id(Telefone t, string nome)
        {
            // The card's id is the creation time as yyyyMMddHHmmss, formatted with the invariant
            // culture so that the pt-BR culture set for the app cannot change the digits. First
            // throws if no job has that name.
            lock (t.Dados.Sync)
                return Store.Data(t.Dados.Trabalhos.First(j => (string)j["Nome_Trabalho"] == nome)["Criacao"]).ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        // da máquina (item da lista) até os trabalhos do período escolhido
        static string Trabalhos(Telefone t, int maquina, int periodo)
        {
            // Maquina logs in and opens the machine at this position in the list; the period is a
            // picker index, not a date.
            t.Maquina(maquina);
            t.Do("pick jobPicker " + periodo);
            return t.Do("tap btnJob");
        }

        static string Mapas(Telefone t, int maquina, int periodo, string trabalho)
        {
            // Goes from the job list to the job's details by its card id, and from there to the
            // maps.
            Trabalhos(t, maquina, periodo);
            t.Do("tap " + Id(t, trabalho));
            return t.Do("tap btnMapas");
        }

        [Fact]
        public void TrabalhosDoPeriodoEmCardsOuNenhum()
        {
            using var t = new Telefone();
            // Machine 0 in period 1 has two jobs; the Calcário job belongs to another machine and
            // must not appear.
            string tela = Trabalhos(t, 0, 1);
            Assert.Contains("== (FiltroTrabalho) ==", tela);
            Assert.Contains("Grid " + Id(t, "Dessecação soja") + "\n      Image ic_field_black.png\n      Label \"Talhão 3\"\n      Image ic_work.png\n      Label \"Dessecação soja\"\n      Label \"48 ha\"", tela);
            Assert.Contains("Grid " + Id(t, "Fungicida milho"), tela);
            Assert.DoesNotContain("Calcário", tela);
            Assert.DoesNotContain("noJobs", tela);

            t.Do("back");
            t.Do("pick jobPicker 0");
            tela = t.Do("tap btnJob");
            Assert.Contains("Label noJobs \"Nenhum trabalho encontrado no período.\"", tela);
            // Every card id starts with the year, so "Grid 2" would match any card that was drawn.
            Assert.DoesNotContain("Grid 2", tela);

            // backend que não responde: esgotado o tempo, nenhum trabalho
            t.Do("back");
            // The app is not restarted here; the test expects the next request to go to the
            // listener that never answers, and after the timeout the empty state is shown.
            App.Address = Telefone.Mudo();
            Assert.Contains("Label noJobs \"Nenhum trabalho encontrado no período.\"", t.Do("tap btnJob"));
        }

        [Fact]
        public void UmTrabalhoMostraOsDetalhesEAbreOsMapas()
        {
            using var t = new Telefone();
            Trabalhos(t, 0, 1);
            string tela = t.Do("tap " + Id(t, "Dessecação soja"));
            Assert.Contains("== Detalhes do trabalho ==", tela);
            Assert.Contains("Label nomeTrabalhoLabel \"Dessecação soja\"", tela);
            Assert.Contains("Label talhaoLabel \"Talhão 3\"", tela);
            // The details show the area with two decimals, while the card showed it rounded.
            Assert.Contains("Label areaLabel \"48.41 ha\"", tela);
            Assert.Contains("Label qtdeTanqueLabel \"2\"", tela);
            Assert.DoesNotContain("(disabled)", tela);

            tela = t.Do("tap btnMapas");
            Assert.Contains("== (MapasTrabalho) ==", tela);
            // The default layer, elevation, draws 12 polygons of 4 points.
            Assert.Equal(12, Conta(tela, "    polygon 4 points"));

            // backend que não responde: esgotado o tempo, o aviso de cada tela
            t.Do("back");
            App.Address = Telefone.Mudo();
            tela = t.Do("tap btnMapas");
            Assert.Contains("* snack: Mapa não encontrado para este trabalho.", tela);
            // Legend on a map that failed to load must not crash the page.
            Assert.DoesNotContain("crashed", t.Do("tap Legend"));
            Assert.Contains("* snack: Nenhum contorno encontrado para este talhão.", t.Do("tap Boundary"));
            t.Do("back");
            t.Do("back");
            // Two backs return to the job list; opening the job now needs the silent backend and
            // shows the warning.
            Assert.Contains("ALERT \"Atenção\" \"Não foi possível abrir os trabalhos desta máquina.", t.Do("tap " + Id(t, "Dessecação soja")));
        }

        [Fact]
        public void CamadasLegendaDesvioPadraoEConexao()
        {
            using var t = new Telefone();
            string tela = Mapas(t, 0, 1, "Dessecação soja");
            // This job has two tanks, pressure and connection samples, so the list ends with tank
            // 2 layers, speed, standard deviation and connection.
            Assert.Contains(Camadas + "4 Pressão de pulverização (bar) | 5 Tanque 2 | 6 Taxa requerida tanque 2 | 7 Velocidade | 8 Desvio Padrão | 9 Conexão com a rede (%))", tela);

            // taxa requerida 110/120/130: cor do polígono = cor da legenda do valor
            tela = t.Do("pick listMaps 3");
            // The three polygons with rate 110 are filled with #FF000A, the same color the legend
            // shows next to 110.
            Assert.Equal(3, Conta(tela, "fill #FF000A"));
            Assert.DoesNotContain("gridLegenda", tela);
            tela = t.Do("tap Legend");
            Assert.Contains("* snack: Legenda exibida.", tela);
            Assert.Contains("BoxView #990064\n    Label \"130\"\n    BoxView #C80032\n    Label \"120\"\n    BoxView #FF000A\n    Label \"110\"", tela);
            tela = t.Do("tap Legend");
            Assert.Contains("* snack: Legenda oculta.", tela);
            Assert.DoesNotContain("gridLegenda", tela);

            // desvio padrão: RTK e gratuito colorem pelas próprias faixas
            Assert.Contains("Picker listGNSS \"RTK (pago)\"", t.Do("pick listMaps 8"));
            tela = t.Do("pick listGNSS 1");
            // The free GNSS option colors the 12 polygons as 10 green, 1 yellow and 1 red.
            Assert.Equal(new[] { 10, 1, 1 }, new[] { "#00FF00", "#FFFF00", "#FF0000" }.Select(c => Conta(tela, "fill " + c)));
            tela = t.Do("pick listGNSS 0");
            // RTK uses four ranges, which split the same 12 polygons as 6, 2, 2 and 2.
            Assert.Equal(new[] { 6, 2, 2, 2 }, new[] { "#00FF00", "#00C832", "#FFFF00", "#FF0000" }.Select(c => Conta(tela, "fill " + c)));
            Assert.Contains("Label \"Excelente\"", t.Do("tap Legend"));

            // conexão: um círculo por amostra, filtrado pelo tipo
            tela = t.Do("pick listMaps 9");
            Assert.Contains("Picker listConnectivity \"Todos\" (>0 Todos | 1 Desconhecido | 2 2G | 3 3G | 4 4G | 5 Wi-Fi)", tela);
            // The connection layer draws circles only and hides the GNSS picker.
            Assert.DoesNotContain("polygon", tela);
            Assert.DoesNotContain("listGNSS", tela);
            tela = t.Do("pick listConnectivity 2");
            // Picker index 2 is 2G, and only one of the 6 samples has that type.
            Assert.Equal(1, Conta(tela, "    circle at"));
            Assert.Contains("circle at -17.8422, -50.96 radius 15 m stroke #006496", tela);
            Assert.Equal(6, Conta(t.Do("pick listConnectivity 0"), "    circle at"));
        }

        [Fact]
        public void ContornoDesenhaApagaOuNaoExiste()
        {
            using var t = new Telefone();
            Mapas(t, 0, 1, "Dessecação soja");
            string tela = t.Do("tap Boundary");
            Assert.Contains("* snack: Contorno do talhão carregado.", tela);
            // The first tap loads the boundary as a 6-point line.
            Assert.Contains("    polyline 6 points stroke #00F804 width 3", tela);
            tela = t.Do("tap Boundary");
            Assert.DoesNotContain("polyline", tela);
            // The second tap removes the line without a snack.
            Assert.DoesNotContain("snack", tela);

            t.Do("back");
            t.Do("back");
            t.Do("tap " + Id(t, "Fungicida milho"));
            t.Do("tap btnMapas");
            tela = t.Do("tap Boundary");
            Assert.Contains("* snack: Nenhum contorno encontrado para este talhão.", tela);
            Assert.DoesNotContain("polyline", tela);
        }

        [Fact]
        public void CadaCamadaOferecidaVemDoBackendComOMesmoNome()
        {
            using var t = new Telefone();
            Mapas(t, 0, 1, "Dessecação soja");
            for (int i = 1; i <= 8; i++)
            {
                string tela = t.Do("pick listMaps " + i);
                Assert.DoesNotContain("snack", tela);
                // Each layer from 1 to 8 loads without a warning and covers at least the 12 grid
                // polygons.
                Assert.True(Conta(tela, "    polygon 4 points") >= 12, tela);
            }
            // transpasse: 1 passada translúcido, 7 vermelho
            string transpasse = t.Do("pick listMaps 1");
            // Transpasse draws single passes translucent and overlaps in red.
            Assert.Equal(5, Conta(transpasse, "fill #66FFFFFF"));
            Assert.Equal(1, Conta(transpasse, "fill #E60101"));
        }

        [Fact]
        public void CamadasPelaMaquinaETrabalhoEMapaQueFalta()
        {
            using var t = new Telefone();
            // 1 tanque, sem conexões, atuador 4: pressão oferecida, mas o backend não a tem
            string tela = Mapas(t, 0, 1, "Fungicida milho");
            // This job has one tank and no connection samples, so tank 2 and connection are left
            // out of the list.
            Assert.Contains(Camadas + "4 Pressão de pulverização (bar) | 5 Velocidade | 6 Desvio Padrão)", tela);
            tela = t.Do("pick listMaps 4");
            // Pressure is offered for this actuator, but the backend has no such map, so the
            // warning appears and nothing is drawn.
            Assert.Contains("* snack: Mapa não encontrado para este trabalho.", tela);
            Assert.DoesNotContain("polygon", tela);

            // distribuidor (atuador 2): sem pressão; com conexões
            for (int i = 0; i < 4; i++) t.Do("back");
            t.Do("item listTopper 3");
            t.Do("pick jobPicker 2");
            t.Do("tap btnJob");
            t.Do("tap " + Id(t, "Calcário talhão 5"));
            tela = t.Do("tap btnMapas");
            // The spreader job has no pressure layer but, having connection samples, shows the
            // connection layer.
            Assert.Contains(Camadas + "4 Velocidade | 5 Desvio Padrão | 6 Conexão com a rede (%))", tela);
        }
    }
}
