/*
 * Drives a fresh Telefone through the login screen: texts come from the strings file rather than
 * raw keys, typing fills the user entry, and the eye icon toggles password masking.
 */
using Xunit;

namespace App_Telemetria.Tests
{
    public class InicioTests
    {
        [Fact]
        public void AbreNoLoginComOsTextosDoArquivoDeStrings()
        {
            using var t = new Telefone();
            Assert.StartsWith("== Telemetria ==", t.Tela);
            Assert.Contains("Entry userEntry [EntryUserName] placeholder \"Usuário\"", t.Tela);
            Assert.Contains("Button loginButton [acessarApp] \"Entrar\"", t.Tela);
            Assert.DoesNotContain("AppTitle", t.Tela);

            Assert.Contains("Entry userEntry [EntryUserName] \"abc\"", t.Do("type userEntry abc"));
            t.Do("type passwordEntry segredo");
            Assert.Contains("Entry passwordEntry [EntryPassword] \"segredo\"", t.Do("tap baseline_visibility_black_24.png"));
            // The second tap masks the password again, one asterisk per character, so seven for
            // "segredo".
            Assert.Contains("Entry passwordEntry [EntryPassword] \"*******\"", t.Do("tap baseline_visibility_black_24.png"));
        }
    }
}
