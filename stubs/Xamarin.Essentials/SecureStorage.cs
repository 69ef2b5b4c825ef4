// Stand-in for Xamarin.Essentials: the package is not served here. On the phone SecureStorage keeps each value encrypted with a
// key of the Android Keystore, which is not rebuilt here: this stand-in keeps the values in a file of the app's data folder that
// only its owner can read and write (0600).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object trava = new object();
        const UnixFileMode SoDono = UnixFileMode.UserRead | UnixFileMode.UserWrite;

        // Lido da pasta de dados a cada acesso: a pasta pode mudar entre dois starts do app no mesmo processo.
        static string Arquivo => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "xamarinessentials.securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (trava)
                return Task.FromResult(Ler().TryGetValue(key, out var valor) ? valor : null);
        }

        /// <summary>
        /// A null value is stored here, where Xamarin.Essentials throws ArgumentNullException.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (trava)
            {
                var valores = Ler();
                valores[key] = value;
                Gravar(valores);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Remove returns nothing here, while Xamarin.Essentials returns whether the key existed.
        /// </summary>
        public static void Remove(string key)
        {
            lock (trava)
            {
                var valores = Ler();
                if (valores.Remove(key))
                    Gravar(valores);
            }
        }

        static Dictionary<string, string> Ler() =>
            File.Exists(Arquivo) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Arquivo)) : new Dictionary<string, string>();

        static void Gravar(Dictionary<string, string> valores)
        {
            var opcoes = new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write };
            if (!OperatingSystem.IsWindows())
                opcoes.UnixCreateMode = SoDono; // o arquivo nasce 0600: nunca fica legível por outros
            using (var arquivo = new FileStream(Arquivo, opcoes))
                JsonSerializer.Serialize(arquivo, valores);
        }
    }
}
