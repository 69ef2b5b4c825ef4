// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); finds the embedded XAML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    static class XamlResources
    {
        static readonly Dictionary<Assembly, Dictionary<string, (string, XDocument)>> byAssembly
            = new Dictionary<Assembly, Dictionary<string, (string, XDocument)>>();

        // Todo .xaml embutido do assembly, pelo seu x:Class.
        public static (string resource, XDocument document) Find(Type callingType)
        {
            Dictionary<string, (string, XDocument)> classes;
            lock (byAssembly)
                if (!byAssembly.TryGetValue(callingType.Assembly, out classes))
                    byAssembly[callingType.Assembly] = classes = Read(callingType.Assembly);
            if (!classes.TryGetValue(callingType.FullName, out var found))
                throw new XamlParseException($"No embedded .xaml with x:Class=\"{callingType.FullName}\" in {callingType.Assembly.GetName().Name}");
            return found;
        }

        static Dictionary<string, (string, XDocument)> Read(Assembly assembly)
        {
            var classes = new Dictionary<string, (string, XDocument)>();
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using (var stream = assembly.GetManifestResourceStream(name))
                {
                    var document = XDocument.Load(stream, LoadOptions.SetLineInfo);
                    var xClass = (string)document.Root.Attribute(XamlLoader.X + "Class");
                    if (xClass != null)
                        classes[xClass] = (name, document);
                }
            }
            return classes;
        }
    }
}
