// Stand-in for DewCore.Xamarin.Localization: the package is not served here; it reads the app's strings from the app's embedded "<...>.Localized.<lang>.json" resource, as the real one does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace DewCore.Xamarin.Localization
{
    public class _ : global::Xamarin.Forms.Xaml.IMarkupExtension<string>
    {
        const string IdiomaPadrao = "pt";

        static readonly ConcurrentDictionary<string, Dictionary<string, string>> textosPorIdioma =
            new ConcurrentDictionary<string, Dictionary<string, string>>();

        public string S { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return GetString(S);
        }

        object global::Xamarin.Forms.Xaml.IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        // O texto da chave no idioma da interface (ou em português); uma chave sem texto volta como a própria chave.
        public static string GetString(string key)
        {
            if (key == null)
                return string.Empty;
            var textos = Textos(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? Textos(IdiomaPadrao);
            if (textos != null && textos.TryGetValue(key, out var texto))
                return texto;
            return key;
        }

        // Lido uma vez por idioma. Um idioma sem textos só fica guardado (null) depois que os textos de algum idioma foram achados:
        // antes disso o assembly do app pode ainda não estar carregado.
        static Dictionary<string, string> Textos(string idioma)
        {
            if (textosPorIdioma.TryGetValue(idioma, out var textos))
                return textos;
            textos = Carregar(idioma);
            if (textos != null || textosPorIdioma.Values.Any(t => t != null))
                textosPorIdioma[idioma] = textos;
            return textos;
        }

        static Dictionary<string, string> Carregar(string idioma)
        {
            string sufixo = ".Localized." + idioma + ".json";
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                string nome = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(sufixo, StringComparison.OrdinalIgnoreCase));
                if (nome == null)
                    continue;
                using (Stream stream = assembly.GetManifestResourceStream(nome))
                {
                    var opcoes = new JsonSerializerOptions { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
                    return JsonSerializer.Deserialize<Dictionary<string, string>>(stream, opcoes);
                }
            }
            return null;
        }
    }
}
