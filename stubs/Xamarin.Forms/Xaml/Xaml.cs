// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); XAML public surface.
using System;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Compile = 2 }

    // Aqui o XAML é sempre lido em tempo de execução; a opção não muda nada.
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public static class Extensions
    {
        // Lê o .xaml embutido cujo x:Class é callingType e monta a árvore sobre view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var (resource, document) = XamlResources.Find(callingType);
            new XamlLoader(resource, view).LoadRoot(document.Root);
            return view;
        }
    }
}
