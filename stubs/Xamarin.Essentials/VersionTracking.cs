// Stand-in for Xamarin.Essentials: the package is not served here; the app's version is the version of the app's assembly.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        // O assembly do app: o da Application em execução (num teste o assembly de entrada é o do executor de testes).
        public static string CurrentVersion
        {
            get
            {
                var versao = Xamarin.Forms.Application.Current.GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                int mais = versao.IndexOf('+'); // sem o sufixo do commit
                return mais >= 0 ? versao.Substring(0, mais) : versao;
            }
        }
    }
}
