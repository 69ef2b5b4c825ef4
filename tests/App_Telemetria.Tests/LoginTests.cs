// Login: entrar, erros, contas recusadas, aceite dos termos, lembrar-me, recuperação de senha e sair.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace App_Telemetria.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// The tab bar line expected once the user is past login and terms, with the &gt; mark on
        /// tab 0, Início.
        /// </summary>
        const string Abas = "tabs: >0 Início | 1 Máquinas | 2 Revenda | 3 Configurações";

        /// <summary>
        /// A screen counts as login only with the title, the login button and no tab bar; the
        /// missing tab bar tells it apart from any page reached after entering.
        /// </summary>
        static bool NoLogin(string tela) => tela.Contains("== Telemetria ==") && tela.Contains("Button loginButton") && !tela.Contains("tabs:");

        /// <summary>
        /// Looks the entry up by name on the page on top of the NavigationPage, so MainPage must be
        /// a NavigationPage; a name not on that page makes FindByName return null and the property
        /// access throw.
        /// </summary>
        static bool Focado(string nome) =>
            ((NavigationPage)Application.Current.MainPage).CurrentPage.FindByName<Entry>(nome).IsFocused;

        [Fact]
        public void ErrosDeEntradaAvisamEFicamNoLogin()
        {
            using var t = new Telefone();
            t.Do("complete userEntry"); // o foco vai para a senha
            // With both fields empty the user check comes first, and after the alert focus goes
            // back to the user entry even though completing it had moved focus to the password.
            Assert.Contains("ALERT \"Atenção\" \"Informe o usuário.\"", t.Do("tap loginButton"));
            Assert.True(NoLogin(t.Do("ok")) && Focado("userEntry"));

            t.Do("type userEntry joao.silva");
            Assert.Contains("ALERT \"Atenção\" \"Informe a senha.\"", t.Do("tap loginButton"));
            Assert.True(NoLogin(t.Do("ok")) && Focado("passwordEntry"));

            // Only the start of the error message is matched, so any detail the app appends after
            // it does not affect the test.
            Assert.Contains("ALERT \"Erro\" \"Não foi possível entrar.", t.Entrar("joao.silva", "errada"));
            Assert.True(NoLogin(t.Do("ok")));
            // Dados is always read under Dados.Sync here; an empty LoginHist shows that failed
            // logins record nothing on the backend.
            lock (t.Dados.Sync) Assert.Empty(t.Dados.LoginHist);
        }

        [Fact]
        public void ContasRecusadasFicamNoLoginENaoSaoLembradas()
        {
            using var t = new Telefone();
            // Inactive and reseller accounts are both refused; remember-me is switched on for the
            // first so the restart at the end can show it was not kept.
            Assert.Contains("\"Usuário inativo.", t.Entrar("pedro.lima", "trigo2024", lembrar: true));
            Assert.True(NoLogin(t.Do("ok")));
            Assert.Contains("\"Usuários de revenda não têm acesso a este aplicativo.\"", t.Entrar("agro.revenda", "revenda2024"));
            Assert.True(NoLogin(t.Do("ok")));
            lock (t.Dados.Sync) Assert.Empty(t.Dados.LoginHist);
            // com lembrar-me ligado, a conta recusada não abre o app na próxima vez
            Assert.True(NoLogin(t.Ligar()));
        }

        [Fact]
        public void AceiteDosTermosGravaEAbreAsAbas()
        {
            using var t = new Telefone();
            // This user has not accepted the terms yet, so a correct login stops at the terms page
            // instead of the tabs.
            var tela = t.Entrar("maria.souza", "milho2024");
            Assert.Contains("== Termos de uso ==", tela);
            Assert.Contains("Label \"Ao usar o aplicativo Telemetria, você concorda", tela);
            Assert.Contains(Abas, t.Do("tap aceiteButton"));
            // Acceptance is stored on the backend user record as "S" in Aceito; First throws if
            // that login is missing from the data.
            lock (t.Dados.Sync) Assert.Equal("S", (string)t.Dados.Usuarios.First(u => (string)u["Login"] == "maria.souza")["Aceito"]);

            // Without remember-me Ligar lands on login again, and the now accepted user goes
            // straight to the tabs.
            t.Ligar();
            Assert.Contains(Abas, t.Entrar("maria.souza", "milho2024"));
        }

        [Fact]
        public void LembradoSemAceiteVoltaAosTermosAteAceitar()
        {
            using var t = new Telefone();
            // Remembered but not accepted: each Ligar returns to the terms until the button is
            // tapped, after which Ligar opens the tabs directly.
            Assert.Contains("== Termos de uso ==", t.Entrar("maria.souza", "milho2024", lembrar: true));
            Assert.Contains("== Termos de uso ==", t.Ligar());
            Assert.Contains(Abas, t.Do("tap aceiteButton"));
            Assert.Contains(Abas, t.Ligar());
        }

        [Fact]
        public void AceiteRecusadoPeloBackendAvisaEFicaNosTermos()
        {
            using var t = new Telefone();
            bool calado = false;
            // The callback given to Mudo reads the local flag, so the backend's silence can be
            // switched between steps: false for the login below, true only for the first
            // acceptance.
            App.Address = t.Mudo(c => calado);
            t.Ligar();
            // Login happens while the flag is still false, so only the acceptance request meets
            // the silent backend.
            t.Entrar("maria.souza", "milho2024");
            // backend que não responde: esgotado o tempo, o mesmo aviso
            calado = true;
            Assert.Contains("ALERT \"Erro\" \"Ocorreu um erro inesperado.", t.Do("tap aceiteButton"));
            t.Do("ok");
            calado = false;
            // Removing the user makes the backend refuse the acceptance instead of staying silent,
            // yet the app shows the same alert.
            lock (t.Dados.Sync) t.Dados.Usuarios.RemoveAll(u => (string)u["Login"] == "maria.souza");
            Assert.Contains("ALERT \"Erro\" \"Ocorreu um erro inesperado.", t.Do("tap aceiteButton"));
            var tela = t.Do("ok");
            Assert.Contains("== Termos de uso ==", tela);
            // Dropping carriage returns and appending a newline forces the button line to end
            // right after its text, so any trailing marker such as a disabled state would fail the
            // match.
            Assert.Contains("Button aceiteButton \"Aceitar termos\"\n", tela.Replace("\r", "") + "\n");
        }

        [Fact]
        public void LembrarmeAbreAsAbasNaProximaVez()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            // Without remember-me a restart returns to login.
            Assert.True(NoLogin(t.Ligar()));

            Assert.Contains(Abas, t.Entrar("joao.silva", "soja2024", lembrar: true));
            // a senha não fica no banco do app
            Assert.DoesNotContain("soja2024", File.ReadAllText(Path.Combine(t.Pasta, "App_Telemetria.db3")));
            // The remembered session also restores the user's display name on the start tab.
            var tela = t.Ligar();
            Assert.Contains(Abas, tela);
            Assert.Contains("Label usernameLabel \"João da Silva\"", tela);
            // a senha guardada ainda dá os tokens: a lista de máquinas carrega
            Assert.Contains("ListView listTopper (4 items)", t.Do("tab 1"));
        }

        [Fact]
        public void RecuperarSenhaDaUmaSenhaTemporariaQueEntra()
        {
            using var t = new Telefone();
            // The recovery link toggles its panel: the first tap shows the entry, the second hides
            // it, the third shows it with its button again.
            Assert.Contains("Entry entryUser [emailRecovery]", t.Do("tap recuperarSenha"));
            Assert.DoesNotContain("entryUser", t.Do("tap recuperarSenha"));
            Assert.Contains("Button recoveryPassword [forgotPassword]", t.Do("tap recuperarSenha"));

            // An empty user raises an alert, while an unknown user only shows a snack message.
            Assert.Contains("ALERT \"Atenção\" \"Informe um usuário válido.\"", t.Do("tap forgotPassword"));
            t.Do("ok");
            t.Do("type entryUser ninguem");
            Assert.Contains("* snack: Usuário não encontrado.", t.Do("tap forgotPassword"));

            t.Do("type entryUser joao.silva");
            // Console output is captured only around this tap, and the finally restores the
            // original writer even if the tap throws, because the temporary password is read from
            // what gets written there.
            var console = Console.Out;
            var saida = new StringWriter();
            Console.SetOut(saida);
            string tela;
            try { tela = t.Do("tap forgotPassword"); }
            finally { Console.SetOut(console); }
            Assert.Contains("* snack: Uma senha temporária foi enviada para o e-mail cadastrado.", tela);
            // Takes the first non-space run after the user name and a parenthesised part; an empty
            // group means no such line was written and fails the next assertion.
            var temp = Regex.Match(saida.ToString(), @"temporary password for joao\.silva \(.*\): (\S+)").Groups[1].Value;
            Assert.NotEmpty(temp);
            Assert.Contains(Abas, t.Entrar("joao.silva", temp));

            // backend que não responde: a tela segue viva e, esgotado o tempo, avisa o erro em vez do sucesso
            App.Address = Telefone.Mudo();
            t.Ligar();
            t.Do("tap recuperarSenha");
            t.Do("type entryUser joao.silva");
            Assert.Contains("ALERT \"Erro\" \"Não foi possível enviar a senha temporária.", t.Do("tap forgotPassword"));
        }

        [Fact]
        public void SemBackendEntrarAvisaOErro()
        {
            using var t = new Telefone();
            // Nothing normally listens on port 1 of loopback, so the connection is refused at once
            // rather than waiting for a timeout.
            App.Address = "http://127.0.0.1:1";
            t.Ligar();
            Assert.Contains("ALERT \"Erro\" \"Não foi possível entrar.", t.Entrar("joao.silva", "soja2024"));
            Assert.True(NoLogin(t.Do("ok")));
        }

        [Fact]
        public async Task VoltarNoLoginPerguntaESimEncerraOApp()
        {
            using var t = new Telefone();
            // KillProcess encerra o processo: o app roda no host/, como processo filho
            var net = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var raiz = net.Parent.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(raiz, "host", "bin", net.Parent.Name, net.Name, "App_Telemetria.Host.dll");
            // Uses the dotnet that runs the tests when DOTNET_HOST_PATH is set, otherwise dotnet
            // from PATH; the dll path is quoted in case it holds spaces.
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            // The child gets the test backend address, this phone's folder as its data home and a
            // pt-BR locale, so it starts from the same stored state as the Telefone.
            psi.Environment["TELEMETRIA_API"] = App.Address;
            psi.Environment["XDG_DATA_HOME"] = t.Pasta;
            psi.Environment["LANG"] = "pt_BR.UTF-8";
            using var p = Process.Start(psi);
            // Stderr is drained and discarded and stdout read to the end in the background, so
            // neither pipe can fill up and block the child.
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            var saida = p.StandardOutput.ReadToEndAsync();
            // a entrada fica aberta: só o "sim" pode encerrar o app
            p.StandardInput.Write("back\nno\nshow\nback\nyes\nshow\n");
            p.StandardInput.Flush();
            // Waits up to 60 s; on timeout the whole process tree is killed and the assertion
            // below reports the captured output instead of hanging.
            bool saiu = p.WaitForExit(60000);
            if (!saiu) p.Kill(true);
            var texto = (await saida).Replace("\r", "");
            Assert.True(saiu, texto);
            Assert.Equal(0, p.ExitCode);

            // Exactly two quit confirmations, one for each back.
            Assert.Equal(2, Regex.Matches(texto, "ALERT \"Atenção\" \"Deseja realmente sair\\?\" \\[yes: Sim\\] \\[no: Não\\]").Count);
            // The screen printed between the first show and the second back must still be login,
            // proving that no kept the app running.
            var depoisDoNao = texto.Substring(texto.IndexOf("> show"));
            Assert.True(NoLogin(depoisDoNao.Substring(0, depoisDoNao.IndexOf("> back"))));
            // No show echoed after yes: the process ended before reading it.
            Assert.DoesNotContain("> show", texto.Substring(texto.IndexOf("> yes")));
        }
    }
}
