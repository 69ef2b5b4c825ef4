// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); the layouts.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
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
        public StackOrientation Orientation { get; set; }
        /// <summary>
        /// Spacing starts at 0 here, while Xamarin.Forms starts StackLayout spacing at 6.
        /// </summary>
        public double Spacing { get; set; }
    }

    public class Grid : Layout<View>
    {
        /// <summary>
        /// Both spacings start at 0 here, where Xamarin.Forms uses 6.
        /// </summary>
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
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

        public View Content { get => content; set => SetChild(ref content, value); }

        [Obsolete("OutlineColor is obsolete as of version 3.0.0. Please use BorderColor instead.")]
        public Color OutlineColor { get; set; }

        /// <summary>
        /// HasShadow starts false here, unlike Xamarin.Forms, where a Frame has a shadow by
        /// default.
        /// </summary>
        public bool HasShadow { get; set; }
        public float CornerRadius { get; set; }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        View content;

        public View Content { get => content; set => SetChild(ref content, value); }
    }
}
