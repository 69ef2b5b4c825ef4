// Revenda (contato, ligar, e-mail) e Configurações (chaves, sobre, alterar senha, termos, sair), pelo App real.
using System.Linq;
using App_Telemetria.Pages;
using OneSignalSDK.Xamarin;
using Xamarin.Forms;
using Xunit;

namespace App_Telemetria.Tests
{
    public class RevendaConfiguracoesTests
    {
        const string Redirect = "ALERT \"Sair\" \"Você será redirecionado para outro aplicativo. Deseja continuar?\"";

        /// <summary>
        /// Finds this device's settings row for user id 7 by matching the OneSignal userId, and
        /// reads it under the store's Sync lock because the backend writes the same rows on its own
        /// threads. Single throws if the device has no row or more than one, so a duplicated row
        /// also fails the test.
        /// </summary>
        static string Config(Telefone t, string campo)
        {
            string aparelho = OneSignal.Default.DeviceState.userId;
            lock (t.Dados.Sync)
                return (string)t.Dados.ConfigUsuarios.Single(c => (string)c["Telemetria_Id"] == "7" && (string)c["IdUser"] == aparelho)[campo];
        }

        /// <summary>
        /// Checks the password against the stored user directly, under the same lock, so the result
        /// does not depend on the app's login flow.
        /// </summary>
        static bool SenhaConfere(Telefone t, string senha)
        {
            lock (t.Dados.Sync) return t.Dados.SenhaConfere(t.Dados.UsuarioPorLogin("joao.silva"), senha);
        }

        [Fact]
        public void AbaRevendaMostraARevendaDoUsuario()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            var tela = t.Do("tab 2");
            Assert.Contains("Entry nomeRevendaLabel \"Agro Revenda Rio Verde\"", tela);
            Assert.Contains("Entry emailRevendaLabel \"contato@agrorevenda.com.br\"", tela);
            Assert.Contains("Entry telefoneRevendaLabel \"+55 64 3621-5500\"", tela);
        }

        [Fact]
        public void RevendaQueNaoPodeSerLidaDaResaleError()
        {
            using var t = new Telefone();
            // This login's resale cannot be read, so the warning appears right after login, before
            // any tab is opened.
            Assert.Contains("ALERT \"Atenção\" \"Não foi possível carregar os dados da revenda.\"", t.Entrar("ana.costa", "cafe2024"));
            t.Do("ok");
            // After the failed load the name field has no value and only an empty placeholder.
            Assert.Contains("Entry nomeRevendaLabel placeholder \"\"", t.Do("tab 2"));
            // sem os dados da revenda, e-mail e ligação avisam em vez de fechar o app
            t.Do("tap SendEmail");
            // "yes" confirms the redirect dialog; with no resale data, the e-mail path then shows
            // the load warning.
            Assert.Contains("ALERT \"Atenção\" \"Não foi possível carregar os dados da revenda.\"", t.Do("yes"));
            t.Do("ok");
            t.Do("tap PhoneCall");
            // The call path reports a missing phone number rather than the load failure.
            Assert.Contains("ALERT \"Atenção\" \"A revenda não possui telefone cadastrado.\"", t.Do("yes"));

            // a revenda não responde: esgotado o tempo, o mesmo aviso
            App.Address = t.Mudo(c => c.StartsWith("/v2/getRevendas"));
            t.Ligar();
            Assert.Contains("ALERT \"Atenção\" \"Não foi possível carregar os dados da revenda.\"", t.Entrar("joao.silva", "soja2024"));
        }

        [Fact]
        public void LigaEMandaEmailParaARevenda()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            t.Do("tab 2");
            Assert.Contains(Redirect, t.Do("tap PhoneCall"));
            // Declining the redirect dialog must not start a call.
            Assert.DoesNotContain("* call", t.Do("no"));
            t.Do("tap PhoneCall");
            Assert.Contains("* call: +55 64 3621-5500 (App)", t.Do("yes"));

            Assert.Contains(Redirect, t.Do("tap SendEmail"));
            var tela = t.Do("yes");
            // Removing \r lets the expected text, written with \n only, match whatever line
            // endings the screen uses.
            Assert.Contains("* snack: Abrindo o aplicativo de e-mail...\n* e-mail to: contato@agrorevenda.com.br | subject: Contato pelo aplicativo Telemetria | body: Olá, Agro Revenda Rio Verde,", tela.Replace("\r", ""));
        }

        [Fact]
        public void RevendaSemTelefoneDaResalesPhoneNumberAlert()
        {
            using var t = new Telefone();
            t.Entrar("maria.souza", "milho2024");
            // This user must accept the terms before the tabs can be reached.
            t.Do("tap aceiteButton");
            t.Do("tab 2");
            t.Do("tap PhoneCall");
            var tela = t.Do("yes");
            Assert.Contains("ALERT \"Atenção\" \"A revenda não possui telefone cadastrado.\"", tela);
            Assert.DoesNotContain("* call", tela);
        }

        [Fact]
        public void ASegundaChaveNaoDesfazAPrimeira()
        {
            using var t = new Telefone();
            // "Remember me" keeps the session, so Ligar later reopens the app on the tabs instead
            // of the login.
            t.Entrar("joao.silva", "soja2024", lembrar: true);
            t.Do("tab 3");
            t.Do("toggle eventosSwitch");
            t.Do("toggle notificationsOffSwitch");
            // The notifications switch is inverted: turning notificationsOffSwitch on stores "N",
            // just as turning events off does.
            Assert.Equal("N", Config(t, "Eventos_Ativo"));
            Assert.Equal("N", Config(t, "Notificacoes_Ativa"));
            t.Do("toggle eventosSwitch");
            // The second toggle of eventos must write only its own key and leave
            // Notificacoes_Ativa at "N".
            Assert.Equal("N", Config(t, "Notificacoes_Ativa"));

            t.Ligar();
            var tela = t.Do("tab 3");
            // After the restart both switches are read back from the backend: eventos was toggled
            // twice and is on again, and notifications-off stays on.
            Assert.Contains("Switch eventosSwitch on", tela);
            Assert.Contains("Switch notificationsOffSwitch on", tela);

            // backend que não responde: esgotado o tempo, avisa o erro
            bool calado = false;
            // The predicate reads calado at each request. It starts false, so the restart and the
            // load of tab 3 pass through the relay; setting it to true makes only the following
            // save hang.
            App.Address = t.Mudo(c => calado);
            t.Ligar();
            t.Do("tab 3");
            calado = true;
            Assert.Contains("ALERT \"Atenção\" \"Não foi possível carregar ou salvar as configurações deste dispositivo.\"", t.Do("toggle eventosSwitch"));
        }

        [Fact]
        public void SobreMostraAVersaoEQuinzeToquesMostramEEscondemOsTokens()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            Assert.Contains("Label currentversion \"Versão do aplicativo: 1.0.0\"", t.Do("tab 3"));
            // Fourteen taps are one short of the threshold and must not show anything.
            for (int i = 0; i < 14; i++) t.Do("tap \"Sobre o aplicativo\"");
            Assert.DoesNotContain("tokenOneSignal", t.Tela);

            // Reads the device state that the 15th tap is expected to show in the two editors.
            var aparelho = OneSignal.Default.DeviceState;
            var tela = t.Do("tap \"Sobre o aplicativo\"");
            Assert.Contains("ALERT \"Tokens do dispositivo\" \"Exibição dos tokens do dispositivo ativada.\"", tela);
            Assert.Contains("Editor tokenOneSignal \"" + aparelho.userId + "\"", tela);
            Assert.Contains("Editor tokenId \"" + aparelho.pushToken + "\"", tela);
            t.Do("ok");

            // Fifteen more taps switch the token display off again.
            for (int i = 0; i < 15; i++) t.Do("tap \"Sobre o aplicativo\"");
            Assert.Contains("\"Exibição dos tokens do dispositivo desativada.\"", t.Tela);
            Assert.DoesNotContain("tokenOneSignal", t.Do("ok"));
        }

        [Fact]
        public void AlterarSenhaEsqueceOUsuarioEAbreOLoginComANovaSenha()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024", lembrar: true);
            t.Do("tab 3");
            // The screen output begins with the echoed command, and the new page's title comes
            // right after it.
            Assert.StartsWith("> tap trocarSenha\n== Alterar senha ==", t.Do("tap trocarSenha").Replace("\r", ""));
            t.Do("type oldPassword soja2024");
            t.Do("type newPassword nova2025");
            t.Do("type confirmPassword nova2025");
            Assert.Contains("ALERT \"Atenção\" \"Senha alterada com sucesso. Entre novamente com a nova senha.\"", t.Do("tap \"Alterar senha\""));
            Assert.Contains("Button loginButton", t.Do("ok"));

            // The old password is refused once the change has gone through.
            Assert.Contains("\"Não foi possível entrar. Verifique o usuário e a senha e tente novamente.\"", t.Entrar("joao.silva", "soja2024"));
            t.Do("ok");
            Assert.Contains("tabs: >0 Início", t.Entrar("joao.silva", "nova2025"));
            // The change also forgot the remembered user, so a restart opens the login.
            Assert.Contains("Button loginButton", t.Ligar());
        }

        [Fact]
        public void AlterarSenhaRecusaCamposVaziosDiferentesCurtosESenhaAtualErrada()
        {
            using var t = new Telefone();
            bool calado = false;
            // The relay is in place before login and restart, so the app already uses it when the
            // backend is later silenced.
            App.Address = t.Mudo(c => calado);
            t.Ligar();
            t.Entrar("joao.silva", "soja2024", lembrar: true);
            t.Do("tab 3");
            t.Do("tap trocarSenha");
            // Taps the button, keeps the one ALERT line of the screen, and dismisses it with ok so
            // that the next check starts on the form again.
            string Alerta() { var a = t.Do("tap \"Alterar senha\"").Split('\n').Single(l => l.StartsWith("ALERT")).Trim(); t.Do("ok"); return a; }

            // The fields are checked in order, current, new, confirmation, match and then length,
            // so each step fills in exactly what the previous alert asked for.
            Assert.Contains("\"Informe a senha atual.\"", Alerta());
            t.Do("type oldPassword errada");
            Assert.Contains("\"Informe a nova senha.\"", Alerta());
            t.Do("type newPassword abcd");
            Assert.Contains("\"Confirme a nova senha.\"", Alerta());
            t.Do("type confirmPassword abce");
            Assert.Contains("\"A nova senha e a confirmação não conferem.\"", Alerta());
            t.Do("type confirmPassword abcd");
            // "abcd" has 4 characters and is refused; "abcde" with 5 passes the length rule.
            Assert.Contains("\"A nova senha deve ter pelo menos 5 caracteres.\"", Alerta());
            t.Do("type newPassword abcde");
            t.Do("type confirmPassword abcde");
            // Only after all local checks pass does the backend get the request, and it rejects
            // "errada" as the current password.
            Assert.Equal("ALERT \"Erro\" \"A senha atual está incorreta.\" [ok: Tentar novamente]", Alerta());
            // The refused attempt must leave the stored password unchanged.
            Assert.True(SenhaConfere(t, "soja2024"));
            Assert.Contains("== Alterar senha ==", t.Tela);

            // backend que não responde: esgotado o tempo, avisa o erro em vez do sucesso e não esquece o usuário
            t.Do("type oldPassword soja2024");
            calado = true;
            // With the backend silent the change times out and shows the generic error, not the
            // success message.
            Assert.Equal("ALERT \"Erro\" \"Ocorreu um erro inesperado. Tente novamente mais tarde.\" [ok: OK]", Alerta());
            Assert.Contains("== Alterar senha ==", t.Tela);
            calado = false;
            // The user was not forgotten, so the restart still lands on the tabs.
            Assert.Contains("tabs: >0 Início", t.Ligar());

            // tokens recusados (a senha mudou em outro lugar): avisa o erro em vez de fechar o app
            lock (t.Dados.Sync) t.Dados.NovaSenha(t.Dados.Usuario("7"), "outra2025");
            t.Ligar();
            t.Do("tab 3");
            t.Do("tap trocarSenha");
            t.Do("type oldPassword outra2025");
            t.Do("type newPassword abcde");
            t.Do("type confirmPassword abcde");
            // calado is false again here, so the request does reach the backend and is refused.
            Assert.Equal("ALERT \"Erro\" \"Ocorreu um erro inesperado. Tente novamente mais tarde.\" [ok: OK]", Alerta());
        }

        [Fact]
        public void TermosAbreOTextoDosTermos()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024");
            t.Do("tab 3");
            var tela = t.Do("tap \"Termos de uso\"");
            Assert.Contains("== Termos de uso ==", tela);
            Assert.Contains("Label \"Ao usar o aplicativo Telemetria, você concorda com estes termos de uso.", tela);
            // Back from the terms returns to the tabs.
            Assert.Contains("tabs: 0 Início", t.Do("back"));
        }

        [Fact]
        public void SairRegistraOLogoutEsqueceOUsuarioEDeixaSoOLogin()
        {
            using var t = new Telefone();
            t.Entrar("joao.silva", "soja2024", lembrar: true);
            t.Do("tab 3");
            Assert.Contains("ALERT \"Sair\" \"Deseja realmente sair da sua conta?\"", t.Do("tap sairApp"));
            Assert.Contains("tabs: 0 Início", t.Do("no"));
            // Cancelling the logout records nothing in the logout history.
            lock (t.Dados.Sync) Assert.Empty(t.Dados.LogoutHist);

            t.Do("tap sairApp");
            var tela = t.Do("yes");
            Assert.Contains("* snack: Logout realizado com sucesso.", tela);
            Assert.Contains("Button loginButton", tela);
            // The login is the only page left on the navigation stack, so back cannot return to
            // the tabs.
            Assert.IsType<Login>(((NavigationPage)Application.Current.MainPage).NavigationStack.Single());
            // Exactly one logout is recorded, for this login.
            lock (t.Dados.Sync) Assert.Equal("joao.silva", (string)t.Dados.LogoutHist.Single()["login"]);
            // The remembered user is gone, so a restart shows the login.
            Assert.Contains("Button loginButton", t.Ligar());
        }
    }
}
