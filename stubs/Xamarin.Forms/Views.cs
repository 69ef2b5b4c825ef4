// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); the views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    public class Label : View
    {
        public string Text { get; set; }
        public FormattedString FormattedText { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
    }

    public class Span
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public Color BackgroundColor { get; set; } = Color.Default;
        public FontAttributes FontAttributes { get; set; }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class ImageButton : View
    {
        public ImageSource Source { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; } = Color.Default;
    }

    public class Button : View
    {
        public string Text { get; set; }
        /// <summary>
        /// Left unset, this is default(Color), which in this stub is not IsDefault and prints
        /// "#00000000" because A is 0. Xamarin.Forms starts it at Color.Default.
        /// InputView.TextColor behaves the same way.
        /// </summary>
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public double BorderWidth { get; set; }

        [Obsolete("BorderRadius is obsolete as of 2.5.0. Please use CornerRadius instead.")]
        public int BorderRadius { get; set; }

        public ImageSource ImageSource { get; set; }

        // O antigo Image é o mesmo que ImageSource.
        [Obsolete("Image is obsolete as of 4.0.0. Please use ImageSource instead.")]
        public FileImageSource Image { get => ImageSource as FileImageSource; set => ImageSource = value; }

        public event EventHandler Clicked;

        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    // Entry, Editor e SearchBar: texto digitado, com TextChanged a cada mudança.
    public class InputView : View
    {
        string text;

        public string Text
        {
            get => text;
            set
            {
                if (Set(ref text, value))
                    TextChanged?.Invoke(this, new TextChangedEventArgs(value));
            }
        }

        public string Placeholder { get; set; }
        public Keyboard Keyboard { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }

        public event EventHandler Completed;

        internal void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Editor : InputView { }

    public class SearchBar : InputView { }

    public class Switch : View
    {
        bool isToggled;

        public bool IsToggled
        {
            get => isToggled;
            set { if (Set(ref isToggled, value)) Toggled?.Invoke(this, new ToggledEventArgs()); }
        }

        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckBox : View
    {
        /// <summary>
        /// Setting IsChecked raises no CheckedChanged event here, unlike in Xamarin.Forms.
        /// </summary>
        public bool IsChecked { get; set; }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;

        public DateTime Date { get => date; set => date = value.Date; }
    }

    public class TimePicker : View
    {
        public TimeSpan Time { get; set; }
    }

    public class Picker : View
    {
        IList itemsSource;
        int selectedIndex = -1;

        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => SelectedIndex = SelectedIndex;   // recorta o índice à nova lista
            Items = items;
        }

        public IList<string> Items { get; }

        // Os textos de Items passam a ser os dos itens da fonte.
        public IList ItemsSource
        {
            get => itemsSource;
            set
            {
                if (!Set(ref itemsSource, value))
                    return;
                Items.Clear();
                if (value != null)
                    foreach (var item in value)
                        Items.Add(item?.ToString());
            }
        }

        // Como no framework: fica entre -1 e Items.Count - 1.
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (Set(ref selectedIndex, Math.Clamp(value, -1, Items.Count - 1)))
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
            => selectedIndex < 0 ? null : itemsSource != null ? itemsSource[selectedIndex] : Items[selectedIndex];

        public event EventHandler SelectedIndexChanged;
    }

    // IsRunning avisa quando muda: há vistas ligadas a ele ({Binding Source={x:Reference ...}, Path=IsRunning}).
    public class ActivityIndicator : View
    {
        bool isRunning;

        public bool IsRunning { get => isRunning; set => Set(ref isRunning, value); }
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        IReadOnlyList<View> renderedItems = new View[0];

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            // Cells are rebuilt only when a different ItemsSource is assigned. Xamarin.Forms also
            // follows INotifyCollectionChanged, so items added to an ObservableCollection appear
            // there but not here.
            set { if (Set(ref itemsSource, value)) Render(); }
        }

        public DataTemplate ItemTemplate { get; set; }
        public object SelectedItem { get; set; }
        public bool HasUnevenRows { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler Refreshing;

        public void EndRefresh() => IsRefreshing = false;

        // Uma célula do modelo (o XAML dá o ItemTemplate antes do código dar os itens) por item, com o item como BindingContext.
        internal IReadOnlyList<View> RenderedItems => renderedItems;

        void Render()
        {
            var views = new List<View>();
            foreach (var item in itemsSource ?? new object[0])
            {
                // Each item needs ItemTemplate set and building a ViewCell, or this throws.
                // Xamarin.Forms, given no template, shows each item's ToString in a text cell, and
                // it also accepts other cell types.
                var cell = (ViewCell)ItemTemplate.CreateContent();
                cell.BindingContext = item;
                cell.Parent = this;
                views.Add(cell.View);
            }
            foreach (var old in renderedItems)
                if (old.Parent is ViewCell cell)
                    cell.Parent = null;
            renderedItems = views;
        }

        internal void SendItemTapped(object item)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }

        internal void SendRefreshing()
        {
            if (!IsPullToRefreshEnabled || IsRefreshing)
                return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }
    }

    [ContentProperty("View")]
    public class ViewCell : Element
    {
        View view;

        public View View { get => view; set => SetChild(ref view, value); }
    }

    // Guarda como criar o conteúdo (no XAML, o trecho dentro de <DataTemplate>).
    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }

        public object CreateContent() => loadTemplate();
    }
}
