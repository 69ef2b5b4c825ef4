// Stand-in for Mono.Android: there is no Android runtime here; the app's process is this .NET process.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Sem tabela de recursos Android: não há ids a atualizar.
        public static void UpdateIdValues()
        {
        }
    }
}
