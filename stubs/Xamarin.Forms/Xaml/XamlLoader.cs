// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); the runtime XAML loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    // Monta a árvore de um .xaml: atributos em propriedades (com conversão), eventos nos métodos da raiz,
    // elementos de propriedade, conteúdo, OnPlatform, extensões de marcação, DataTemplate e x:Name.
    sealed class XamlLoader
    {
        public static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Instance = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        readonly string file;
        readonly object root;   // dona dos métodos dos eventos (também dentro dos modelos)
        Dictionary<string, object> names;
        List<Action> deferred;  // x:Reference: resolvidas quando todos os nomes existem

        public XamlLoader(string file, object root)
        {
            this.file = file;
            this.root = root;
        }

        public void LoadRoot(XElement element)
        {
            var type = ResolveType(element.Name, element);
            if (!type.IsInstanceOfType(root))
                throw Error(element, $"<{element.Name.LocalName}> is not a base of {root.GetType().FullName}");
            InScope(root, () => { Fill(root, element); return root; });
        }

        object LoadTemplate(XElement content) => InScope(null, () => Build(content));

        // Cada raiz (a página, ou o conteúdo de um modelo) tem seus próprios nomes.
        object InScope(object scopeOwner, Func<object> build)
        {
            names = new Dictionary<string, object>();
            deferred = new List<Action>();
            if (scopeOwner is Element owner)
                owner.NameScope = names;
            var built = build();
            if (built is Element element)
                element.NameScope = names;
            foreach (var action in deferred)
                action();
            return built;
        }

        object Build(XElement element)
        {
            if (element.Name == Forms + "OnPlatform")
                return OnPlatform(element);
            if (element.Name == Forms + "DataTemplate")
            {
                var content = element.Elements().ToList();
                if (content.Count != 1)
                    throw Error(element, "DataTemplate takes exactly one element");
                if (element.Attributes().Any(a => !a.IsNamespaceDeclaration))
                    throw Error(element.Attributes().First(a => !a.IsNamespaceDeclaration), "DataTemplate takes no attributes");
                return new DataTemplate(() => new XamlLoader(file, root).LoadTemplate(content[0]));
            }
            var type = ResolveType(element.Name, element);
            object instance;
            try { instance = Activator.CreateInstance(type); }
            catch (Exception e) { throw Error(element, $"cannot create {type.FullName}: {e.Message}", e); }
            Fill(instance, element);
            return instance;
        }

        void Fill(object target, XElement element)
        {
            var name = (string)element.Attribute(X + "Name");
            if (name != null)
                Register(name, target, element);
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Name" || (target == root && attribute.Name == X + "Class"))
                    continue;
                // Only x:Name, and x:Class on the root, are accepted here. Directives that
                // Xamarin.Forms accepts, such as x:Key, x:Arguments or x:DataType, stop loading
                // with an error.
                if (attribute.Name.Namespace == X)
                    throw Error(attribute, $"x:{attribute.Name.LocalName} is not supported here");
                SetAttribute(target, attribute);
            }

            var content = new List<object>();
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                    SetPropertyElement(target, child);
                else
                    content.Add(Build(child));
            }
            if (content.Count == 0)
                return;
            var contentProperty = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (contentProperty == null)
                throw Error(element, $"{target.GetType().Name} has no content property");
            SetValues(target, FindProperty(target.GetType(), contentProperty.Name), content, element);
        }

        void Register(string name, object target, XElement element)
        {
            if (names.ContainsKey(name))
                throw Error(element, $"x:Name \"{name}\" is used twice");
            names[name] = target;
            if (target is Element e && e.StyleId == null)
                e.StyleId = name;
        }

        // <Tipo.Propriedade>: uma coleção recebe os filhos; senão o único filho é o valor.
        void SetPropertyElement(object target, XElement element)
        {
            var parts = element.Name.LocalName.Split('.');
            var owner = ResolveType(element.Name.Namespace + parts[0], element);
            if (parts.Length != 2 || !owner.IsInstanceOfType(target))
                throw Error(element, $"<{element.Name.LocalName}> does not belong to {target.GetType().Name}");
            var property = FindProperty(target.GetType(), parts[1]) ?? throw Error(element, $"no property {parts[1]} on {target.GetType().Name}");
            if (element.Attributes().Any(a => !a.IsNamespaceDeclaration))
                throw Error(element.Attributes().First(a => !a.IsNamespaceDeclaration), "a property element takes no attributes");
            SetValues(target, property, element.Elements().Select(Build).ToList(), element);
        }

        void SetValues(object target, PropertyInfo property, List<object> values, XObject where)
        {
            try
            {
                if (property.GetValue(target) is IList list && !(values.Count == 1 && property.CanWrite && property.PropertyType.IsInstanceOfType(values[0])))
                {
                    foreach (var value in values)
                        list.Add(value);
                    return;
                }
                if (values.Count != 1)
                    throw Bad($"{property.Name} takes one value, not {values.Count}");
                if (!property.CanWrite)
                    throw Bad($"{property.Name} is read-only");
                property.SetValue(target, XamlValues.Convert(values[0], property.PropertyType, property.Name));
            }
            catch (Exception e) when (!(e is XamlParseException))
            {
                throw Error(where, $"{target.GetType().Name}.{property.Name}: {Reason(e)}", e);
            }
        }

        void SetAttribute(object target, XAttribute attribute)
        {
            var name = attribute.Name.LocalName;
            var type = target.GetType();
            try
            {
                if (name.Contains('.'))
                {
                    SetAttached(target, attribute);
                    return;
                }
                var property = FindProperty(type, name);
                if (property != null && property.CanWrite)
                {
                    SetProperty(target, property, attribute);
                    return;
                }
                var ev = type.GetEvent(name);
                if (ev != null)
                {
                    Wire(target, ev, attribute.Value);
                    return;
                }
            }
            catch (Exception e) when (!(e is XamlParseException))
            {
                throw Error(attribute, $"{name}=\"{attribute.Value}\": {Reason(e)}", e);
            }
            throw Error(attribute, $"{type.Name} has no property or event named {name}");
        }

        // Grid.Row="1" e afins: o estático SetRow do dono.
        void SetAttached(object target, XAttribute attribute)
        {
            var parts = attribute.Name.LocalName.Split('.');
            var owner = ResolveType(attribute.Parent.GetDefaultNamespace() + parts[0], attribute);
            var setter = owner.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
            if (parts.Length != 2 || setter == null || setter.GetParameters().Length != 2 || !setter.GetParameters()[0].ParameterType.IsInstanceOfType(target))
                throw Error(attribute, $"{owner.Name} has no attached property {parts.Last()} for {target.GetType().Name}");
            var valueType = setter.GetParameters()[1].ParameterType;
            setter.Invoke(null, new[] { target, XamlValues.FromString(attribute.Value, valueType, parts[1]) });
        }

        void SetProperty(object target, PropertyInfo property, XAttribute attribute)
        {
            var text = attribute.Value;
            if (!text.StartsWith("{"))
            {
                property.SetValue(target, XamlValues.FromString(text, property.PropertyType, property.Name));
                return;
            }
            var value = ProvideValue(text, attribute);
            if (value is BindingMarkup binding)
            {
                if (!(target is BindableObject bindable))
                    throw Error(attribute, $"{target.GetType().Name} cannot take a binding");
                var xamlBinding = new XamlBinding(bindable, property, binding.Path);
                if (binding.Source == null)
                {
                    bindable.Bindings.Add(xamlBinding);
                    xamlBinding.Apply();
                }
                else
                    WhenResolved(binding.Source, source => xamlBinding.Follow(source));
            }
            else
                WhenResolved(value, resolved => property.SetValue(target, XamlValues.Convert(resolved, property.PropertyType, property.Name)));
        }

        void WhenResolved(object value, Action<object> use)
        {
            if (value is ReferenceMarkup reference)
                deferred.Add(() => use(names.TryGetValue(reference.Name, out var found) ? found
                    : throw Error(reference.Where, $"x:Reference {reference.Name}: no element with that x:Name")));
            else
                use(value);
        }

        // Clicked="metodo": o método (mesmo privado) da classe da raiz, com o tipo de delegate do evento.
        void Wire(object target, EventInfo ev, string handler)
        {
            foreach (var method in root.GetType().GetMethods(Instance | BindingFlags.NonPublic).Where(m => m.Name == handler))
            {
                var callback = Delegate.CreateDelegate(ev.EventHandlerType, root, method, false);
                if (callback != null)
                {
                    ev.AddEventHandler(target, callback);
                    return;
                }
            }
            throw Bad($"{root.GetType().FullName} has no method {handler} fitting the event {ev.Name} ({ev.EventHandlerType.Name})");
        }

        // {Binding ...}, {x:Reference ...} ou qualquer IMarkupExtension (ex.: {loc:_ S=Chave}).
        object ProvideValue(string text, XAttribute where)
        {
            var (typeName, arguments) = MarkupSyntax.Parse(text);
            var element = where.Parent;
            string Single(string property) => arguments.Count == 1 && (arguments[0].Key == null || arguments[0].Key == property) ? arguments[0].Value
                : throw Bad($"{{{typeName}}} takes only {property}");
            if (typeName == "x:Reference")
                return new ReferenceMarkup(Single("Name"), where);
            if (typeName == "Binding" && element.GetDefaultNamespace() == Forms)
            {
                var binding = new BindingMarkup();
                foreach (var (key, value) in arguments)
                {
                    // A Binding here takes only Path, given by key or by position, and Source.
                    // Xamarin.Forms also reads Mode, Converter, StringFormat and other keys, which
                    // throw here.
                    if (key == null || key == "Path")
                        binding.Path = value;
                    else if (key == "Source")
                        binding.Source = ProvideValue(value, where);
                    else
                        throw Bad($"Binding has no {key} here");
                }
                return binding;
            }

            var type = ResolveTypeName(typeName, element);
            if (!typeof(IMarkupExtension).IsAssignableFrom(type))
                throw Bad($"{type.FullName} is not a markup extension");
            var extension = (IMarkupExtension)Activator.CreateInstance(type);
            foreach (var (key, value) in arguments)
            {
                // A positional argument fails here, whereas Xamarin.Forms assigns it to the
                // extension's ContentProperty, as StaticResource does with its Key.
                var property = key == null ? null : FindProperty(type, key);
                if (property == null || !property.CanWrite)
                    throw Bad($"{type.Name} has no property {key ?? "(positional)"}");
                property.SetValue(extension, XamlValues.FromString(value, property.PropertyType, key));
            }
            // This provider returns null for every service requested. Xamarin.Forms hands
            // extensions services such as IProvideValueTarget and IXamlTypeResolver, so an
            // extension that asks for them gets null here.
            return extension.ProvideValue(NoServices.Instance);
        }

        // <OnPlatform x:TypeArguments="T"><On Platform="Android" Value="..."/></OnPlatform>: o valor do Android.
        object OnPlatform(XElement element)
        {
            var typeName = (string)element.Attribute(X + "TypeArguments") ?? throw Error(element, "OnPlatform needs x:TypeArguments");
            var type = ResolveTypeName(typeName, element);
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "TypeArguments"))
                throw Error(attribute, $"OnPlatform has no {attribute.Name.LocalName} here");
            object result = type.IsValueType ? Activator.CreateInstance(type) : null;
            foreach (var on in element.Elements())
            {
                if (on.Name != Forms + "On")
                    throw Error(on, "OnPlatform holds only <On> elements");
                foreach (var attribute in on.Attributes().Where(a => a.Name != "Platform" && a.Name != "Value"))
                    throw Error(attribute, $"On has no {attribute.Name.LocalName}");
                // Platform must equal Device.RuntimePlatform exactly, and when several On elements
                // match, the last one wins. Xamarin.Forms also accepts a comma-separated list such
                // as "iOS, Android", which never matches here. Its Default attribute is rejected
                // above.
                if ((string)on.Attribute("Platform") != Device.RuntimePlatform)
                    continue;
                try
                {
                    result = XamlValues.FromString((string)on.Attribute("Value") ?? throw Bad("On needs a Value"), type, null);
                }
                catch (Exception e) when (!(e is XamlParseException))
                {
                    throw Error(on, $"On Platform={Device.RuntimePlatform}: {Reason(e)}", e);
                }
            }
            return result;
        }

        Type ResolveTypeName(string qualifiedName, XElement element)
        {
            var parts = qualifiedName.Split(':');
            var ns = parts.Length == 2 ? element.GetNamespaceOfPrefix(parts[0]) : element.GetDefaultNamespace();
            if (ns == null)
                throw Error(element, $"unknown prefix in {qualifiedName}");
            return ResolveType(ns + parts.Last(), element);
        }

        // O namespace do Xamarin.Forms ou clr-namespace:N;assembly=A.
        Type ResolveType(XName name, XObject where)
        {
            Type type = null;
            var ns = name.NamespaceName;
            if (name.Namespace == Forms)
                type = typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName);
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                var assemblyName = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring("assembly=".Length);
                // Without assembly=, the type stays unresolved and loading stops with an error.
                // Xamarin.Forms instead looks in the current assembly.
                if (assemblyName != null)
                    type = Assembly.Load(new AssemblyName(assemblyName)).GetType(parts[0].Trim() + "." + name.LocalName);
            }
            return type ?? throw Error(where, $"type {name.LocalName} not found in {ns}");
        }

        // A propriedade mais derivada com o nome (Grid.Children esconde Layout<View>.Children).
        static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, Instance);
                if (property != null)
                    return property;
            }
            return null;
        }

        static string Reason(Exception e) => (e as TargetInvocationException)?.InnerException?.Message ?? e.Message;

        // Erros sem posição (InvalidOperationException) ganham arquivo e linha em Error.
        static Exception Bad(string message) => new InvalidOperationException(message);

        XamlParseException Error(XObject where, string message, Exception inner = null)
        {
            var line = where as IXmlLineInfo;
            var position = line != null && line.HasLineInfo() ? $"({line.LineNumber},{line.LinePosition})" : "";
            return new XamlParseException($"{file}{position}: {message}", inner);
        }

        sealed class BindingMarkup
        {
            public string Path = "";
            public object Source;
        }

        sealed class ReferenceMarkup
        {
            public ReferenceMarkup(string name, XObject where) { Name = name; Where = where; }
            public string Name { get; }
            public XObject Where { get; }
        }

        sealed class NoServices : IServiceProvider
        {
            public static readonly NoServices Instance = new NoServices();
            public object GetService(Type serviceType) => null;
        }
    }
}
