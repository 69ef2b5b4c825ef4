// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); the layouts.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        Thickness padding;

        public Thickness Padding { get => padding; set => Set(ref padding, value); }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            Children = CreateChildren();
        }

        public IList<T> Children { get; }

        internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);
    }

    public class StackLayout : Layout<View>
    {
        StackOrientation orientation;
        double spacing = 6;

        public StackOrientation Orientation { get => orientation; set => Set(ref orientation, value); }
        public double Spacing { get => spacing; set => Set(ref spacing, value); }
    }

    public class Grid : Layout<View>
    {
        double rowSpacing = 6, columnSpacing = 6;

        public double RowSpacing { get => rowSpacing; set => Set(ref rowSpacing, value); }
        public double ColumnSpacing { get => columnSpacing; set => Set(ref columnSpacing, value); }
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();

        public new IGridList<View> Children => (IGridList<View>)base.Children;

        internal override ElementCollection<View> CreateChildren() => new GridChildren(this);

        // Propriedades anexas: posição do filho na grade (o aparelho lê para a ordem na tela).
        public static void SetRow(BindableObject bindable, int value) => bindable.AttachedValues["Grid.Row"] = value;
        public static void SetColumn(BindableObject bindable, int value) => bindable.AttachedValues["Grid.Column"] = value;
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.AttachedValues["Grid.RowSpan"] = value;
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.AttachedValues["Grid.ColumnSpan"] = value;
        public static int GetRow(BindableObject bindable) => bindable.GetAttached("Grid.Row", 0);
        public static int GetColumn(BindableObject bindable) => bindable.GetAttached("Grid.Column", 0);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
        }

        sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Grid owner) : base(owner) { }

            public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);

            public void Add(View view, int left, int right, int top, int bottom)
            {
                if (left < 0 || top < 0 || left >= right || top >= bottom)
                    throw new ArgumentOutOfRangeException(nameof(left), "Grid cell out of range");
                SetColumn(view, left);
                SetColumnSpan(view, right - left);
                SetRow(view, top);
                SetRowSpan(view, bottom - top);
                Add(view);
            }
        }
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public sealed class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public sealed class RowDefinitionCollection : List<RowDefinition> { }

    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    [ContentProperty("Content")]
    public class Frame : Layout
    {
        View content;
        Color borderColor = Color.Default;
        bool hasShadow = true;
        float cornerRadius = -1;

        public View Content { get => content; set => SetChild(ref content, value); }

        [Obsolete("OutlineColor is obsolete as of version 3.0.0. Please use BorderColor instead.")]
        public Color OutlineColor { get => borderColor; set => Set(ref borderColor, value); }

        public bool HasShadow { get => hasShadow; set => Set(ref hasShadow, value); }
        public float CornerRadius { get => cornerRadius; set => Set(ref cornerRadius, value); }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        View content;

        public View Content { get => content; set => SetChild(ref content, value); }
    }
}
