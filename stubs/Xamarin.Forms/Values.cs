// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); values and enums.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color
    {
        readonly bool isDefault;

        Color(double r, double g, double b, double a, bool isDefault = false)
        {
            R = Math.Clamp(r, 0, 1); G = Math.Clamp(g, 0, 1); B = Math.Clamp(b, 0, 1); A = Math.Clamp(a, 0, 1);
            this.isDefault = isDefault;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => isDefault;

        /// <summary>
        /// Every component of Color.Default reads 0 in this stub, while Xamarin.Forms gives -1 for
        /// each. Only IsDefault and ToString tell it apart from transparent black.
        /// </summary>
        public static Color Default => new Color(0, 0, 0, 0, true);
        public static Color White => FromHex("#FFFFFF");
        public static Color Black => FromHex("#000000");
        public static Color Red => FromHex("#FF0000");
        public static Color Green => FromHex("#008000");
        public static Color Yellow => FromHex("#FFFF00");

        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB; como no framework, texto curto ou inválido dá Color.Default
        public static Color FromHex(string hex)
        {
            if (hex == null || hex.Length < 3)
                return Default;
            var h = hex.StartsWith("#") ? hex.Substring(1) : hex;
            if (h.Length == 3 || h.Length == 4)
                h = string.Concat(Array.ConvertAll(h.ToCharArray(), c => new string(c, 2)));
            if (h.Length == 6)
                h = "FF" + h;
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
                return Default;
            return new Color(((argb >> 16) & 0xFF) / 255.0, ((argb >> 8) & 0xFF) / 255.0, (argb & 0xFF) / 255.0, (argb >> 24) / 255.0);
        }

        // #RRGGBB (ou #AARRGGBB quando transparente), como o aparelho mostra
        public override string ToString()
        {
            // Xamarin.Forms formats a color as "[Color: A=..., R=..., G=..., B=..., Hue=...,
            // ...]", but this stub gives hex instead. For example, FromHex("#80FF0000") has A
            // 128/255 and prints "#80FF0000", while Red has A 1 and prints "#FF0000".
            if (isDefault)
                return "default";
            int Byte(double v) => (int)Math.Round(v * 255);
            var rgb = $"{Byte(R):X2}{Byte(G):X2}{Byte(B):X2}";
            return A >= 1 ? "#" + rgb : $"#{Byte(A):X2}{rgb}";
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment; Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            Value = value; GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum TextAlignment { Start, Center, End }
    [Flags] public enum FontAttributes { Bold = 1, Italic = 2 }
    public enum StackOrientation { Vertical, Horizontal }
    public enum Aspect { AspectFill }
    public enum ToolbarItemOrder { Primary }

    public sealed class Keyboard
    {
        Keyboard() { }

        public static Keyboard Chat { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
    }

    public abstract class ImageSource
    {
        /// <summary>
        /// Here a string always becomes a FileImageSource, whereas Xamarin.Forms makes a
        /// UriImageSource from an absolute URI that is not a file URI.
        /// </summary>
        public static implicit operator ImageSource(string source) => (FileImageSource)source;
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public override string ToString() => File;
    }

    /// <summary>
    /// This class is empty in this stub, while the Xamarin.Forms class carries Value, the new
    /// toggle state.
    /// </summary>
    public class ToggledEventArgs : EventArgs { }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string newTextValue) { NewTextValue = newTextValue; }
        public string NewTextValue { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object item) { Item = item; }
        public object Item { get; }
    }
}
