// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); XAML value converters,
// the markup-extension syntax and {Binding}.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Converts XAML attribute text to property types (enums, primitives, colours, thicknesses,
    /// grid lengths, image sources and same-typed static members). It also splits markup-extension
    /// text into a type name and key/value arguments, leaving commas inside nested braces alone.
    /// For {Binding}, it walks a dotted property path from a fixed Source or from the target's
    /// BindingContext, then writes the result to the target property through Convert.
    /// </summary>
    static class XamlValues
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        // Valor vindo de extensão, elemento ou {Binding}: do tipo da propriedade, ou texto que passa pelos conversores.
        public static object Convert(object value, Type type, string property)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (value is string text)
                return FromString(text, type, property);
            throw new FormatException($"cannot convert a {value.GetType().Name} to {type.Name}");
        }

        // Os conversores de tipo do XAML.
        public static object FromString(string text, Type type, string property)
        {
            var s = text.Trim();
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type == typeof(double) && property == "FontSize" && Enum.TryParse<NamedSize>(s, out var namedSize) && !char.IsDigit(s[0]))
                return Device.GetNamedSize(namedSize, null);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(s, type, Invariant);
            if (type == typeof(Color))
                return ToColor(s);
            if (type == typeof(Thickness))
                return ToThickness(s);
            if (type == typeof(GridLength))
                return ToGridLength(s);
            if (type == typeof(ImageSource) || type == typeof(FileImageSource))
                return (FileImageSource)s;
            // LayoutOptions.FillAndExpand, Keyboard.Email, ...
            var member = (MemberInfo)type.GetField(s, BindingFlags.Public | BindingFlags.Static) ?? type.GetProperty(s, BindingFlags.Public | BindingFlags.Static);
            if (member is FieldInfo field && field.FieldType == type)
                return field.GetValue(null);
            if (member is PropertyInfo staticProperty && staticProperty.PropertyType == type)
                return staticProperty.GetValue(null);
            throw new FormatException($"cannot convert \"{text}\" to {type.Name}");
        }

        // #RRGGBB/#AARRGGBB (e curtas), ou um nome de cor (White, DarkGray, Transparent...).
        static Color ToColor(string s)
        {
            if (s.StartsWith("#"))
            {
                var color = Color.FromHex(s);
                return !color.IsDefault ? color : throw new FormatException($"\"{s}\" is not a colour");
            }
            // This stub turns any colour name into a colour only when System.Drawing knows that
            // name. The Xamarin.Forms colour converter also accepts forms such as rgb(...) and
            // hsl(...), which are rejected here.
            var known = System.Drawing.Color.FromName(s);
            if (!known.IsKnownColor)
                throw new FormatException($"\"{s}\" is not a colour");
            return Color.FromRgba(known.R / 255.0, known.G / 255.0, known.B / 255.0, known.A / 255.0);
        }

        // "a", "h,v" ou "l,t,r,b"
        static Thickness ToThickness(string s)
        {
            var n = s.Split(',').Select(p => double.Parse(p.Trim(), Invariant)).ToArray();
            switch (n.Length)
            {
                case 1: return new Thickness(n[0]);
                case 2: return new Thickness(n[0], n[1]);
                case 4: return new Thickness(n[0], n[1], n[2], n[3]);
                default: throw new FormatException($"\"{s}\" is not a Thickness");
            }
        }

        // Auto, *, n* ou n
        static GridLength ToGridLength(string s)
        {
            if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (s == "*")
                return GridLength.Star;
            if (s.EndsWith("*"))
                return new GridLength(double.Parse(s.TrimEnd('*'), Invariant), GridUnitType.Star);
            return new GridLength(double.Parse(s, Invariant));
        }
    }

    // "{Tipo a, Chave=valor, Chave={Outra ...}}" -> ("Tipo", [(null, "a"), ("Chave", "valor"), ...])
    static class MarkupSyntax
    {
        public static (string type, List<(string Key, string Value)> arguments) Parse(string text)
        {
            var s = text.Trim();
            if (!s.StartsWith("{") || !s.EndsWith("}"))
                throw new FormatException($"\"{text}\" is not a markup extension");
            s = s.Substring(1, s.Length - 2).Trim();
            var nameEnd = s.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            var type = nameEnd < 0 ? s : s.Substring(0, nameEnd);
            var arguments = new List<(string, string)>();
            if (nameEnd < 0)
                return (type, arguments);
            foreach (var part in SplitTopLevel(s.Substring(nameEnd + 1)))
            {
                var eq = part.IndexOf('=');   // Chave=valor: o primeiro '=' é o da Chave (um valor {...} vem depois dele)
                var key = eq < 0 ? null : part.Substring(0, eq).Trim();
                arguments.Add((key, (eq < 0 ? part : part.Substring(eq + 1)).Trim()));
            }
            return (type, arguments);
        }

        // Separa nas vírgulas fora de {...}.
        static IEnumerable<string> SplitTopLevel(string s)
        {
            int depth = 0, start = 0;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == ',' && depth == 0)
                {
                    yield return s.Substring(start, i - start);
                    start = i + 1;
                }
            }
            if (s.Substring(start).Trim().Length > 0)
                yield return s.Substring(start);
        }
    }

    // {Binding Caminho}: lê o caminho no BindingContext (ou na Source) e grava na propriedade do alvo.
    sealed class XamlBinding
    {
        readonly BindableObject target;
        readonly PropertyInfo property;
        readonly string[] path;

        public XamlBinding(BindableObject target, PropertyInfo property, string path)
        {
            this.target = target;
            this.property = property;
            this.path = path.Split('.').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
        }

        public object Source { get; private set; }

        // Source fixa (x:Reference): aplica já e segue as mudanças dela.
        public void Follow(object source)
        {
            Source = source;
            if (source is INotifyPropertyChanged notifying && path.Length > 0)
                notifying.PropertyChanged += (s, e) => { if (e.PropertyName == path[0]) Apply(); };
            Apply();
        }

        public void Apply()
        {
            var value = Source ?? target.BindingContext;
            if (value == null)
                return;
            foreach (var part in path)
            {
                var step = value.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                if (step == null)
                    return;   // como no framework: caminho que não existe não muda o alvo
                value = step.GetValue(value);
                if (value == null)
                    break;
            }
            property.SetValue(target, XamlValues.Convert(value, property.PropertyType, property.Name));
        }
    }
}
