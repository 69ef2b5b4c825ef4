// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); the views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    public class Label : View
    {
        string text;
        FormattedString formattedText;
        Color textColor = Color.Default;
        double fontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
        FontAttributes fontAttributes;
        TextAlignment horizontalTextAlignment, verticalTextAlignment;

        // Text e FormattedText excluem-se, como no framework.
        public string Text
        {
            get => text;
            set { if (Set(ref text, value) && value != null) FormattedText = null; }
        }

        public FormattedString FormattedText
        {
            get => formattedText;
            set { if (Set(ref formattedText, value) && value != null) Text = null; }
        }

        public Color TextColor { get => textColor; set => Set(ref textColor, value); }
        public double FontSize { get => fontSize; set => Set(ref fontSize, value); }
        public FontAttributes FontAttributes { get => fontAttributes; set => Set(ref fontAttributes, value); }
        public TextAlignment HorizontalTextAlignment { get => horizontalTextAlignment; set => Set(ref horizontalTextAlignment, value); }
        public TextAlignment VerticalTextAlignment { get => verticalTextAlignment; set => Set(ref verticalTextAlignment, value); }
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
        ImageSource source;
        Aspect aspect;

        public ImageSource Source { get => source; set => Set(ref source, value); }
        public Aspect Aspect { get => aspect; set => Set(ref aspect, value); }
    }

    public class ImageButton : View
    {
        ImageSource source;

        public ImageSource Source { get => source; set => Set(ref source, value); }
    }

    public class BoxView : View
    {
        Color color = Color.Default;

        public Color Color { get => color; set => Set(ref color, value); }
    }

    public class Button : View
    {
        string text;
        Color textColor = Color.Default;
        double fontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button));
        FontAttributes fontAttributes;
        double borderWidth = -1;
        int borderRadius = 5;
        ImageSource imageSource;

        public string Text { get => text; set => Set(ref text, value); }
        public Color TextColor { get => textColor; set => Set(ref textColor, value); }
        public double FontSize { get => fontSize; set => Set(ref fontSize, value); }
        public FontAttributes FontAttributes { get => fontAttributes; set => Set(ref fontAttributes, value); }
        public double BorderWidth { get => borderWidth; set => Set(ref borderWidth, value); }

        [Obsolete("BorderRadius is obsolete as of 2.5.0. Please use CornerRadius instead.")]
        public int BorderRadius { get => borderRadius; set => Set(ref borderRadius, value); }

        public ImageSource ImageSource { get => imageSource; set => Set(ref imageSource, value); }

        // O antigo Image é o mesmo que ImageSource.
        [Obsolete("Image is obsolete as of 4.0.0. Please use ImageSource instead.")]
        public FileImageSource Image { get => imageSource as FileImageSource; set => ImageSource = value; }

        public event EventHandler Clicked;

        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    // Entry, Editor e SearchBar: texto digitado, com TextChanged a cada mudança.
    public class InputView : View
    {
        string text, placeholder;
        Keyboard keyboard;
        Color textColor = Color.Default;
        double fontSize;

        public InputView()
        {
            fontSize = Device.GetNamedSize(NamedSize.Default, GetType());
        }

        public string Text
        {
            get => text;
            set
            {
                if (Set(ref text, value))
                    TextChanged?.Invoke(this, new TextChangedEventArgs(value));
            }
        }

        public string Placeholder { get => placeholder; set => Set(ref placeholder, value); }
        public Keyboard Keyboard { get => keyboard; set => Set(ref keyboard, value); }
        public Color TextColor { get => textColor; set => Set(ref textColor, value); }
        public double FontSize { get => fontSize; set => Set(ref fontSize, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        bool isPassword;

        public bool IsPassword { get => isPassword; set => Set(ref isPassword, value); }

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
        bool isChecked;

        public bool IsChecked { get => isChecked; set => Set(ref isChecked, value); }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;

        public DateTime Date { get => date; set => Set(ref date, value.Date); }
    }

    public class TimePicker : View
    {
        TimeSpan time;

        public TimeSpan Time { get => time; set => Set(ref time, value); }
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

    public class ActivityIndicator : View
    {
        bool isRunning;

        public bool IsRunning { get => isRunning; set => Set(ref isRunning, value); }
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        object selectedItem;
        bool hasUnevenRows, isPullToRefreshEnabled, isRefreshing;
        IReadOnlyList<View> renderedItems = new View[0];

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set { if (Set(ref itemsSource, value)) Render(); }
        }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set { if (Set(ref itemTemplate, value)) Render(); }
        }

        public object SelectedItem { get => selectedItem; set => Set(ref selectedItem, value); }
        public bool HasUnevenRows { get => hasUnevenRows; set => Set(ref hasUnevenRows, value); }
        public bool IsPullToRefreshEnabled { get => isPullToRefreshEnabled; set => Set(ref isPullToRefreshEnabled, value); }
        public bool IsRefreshing { get => isRefreshing; set => Set(ref isRefreshing, value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler Refreshing;

        public void EndRefresh() => IsRefreshing = false;

        // Uma vista do modelo por item, com o item como BindingContext (sem modelo: o texto do item).
        internal IReadOnlyList<View> RenderedItems => renderedItems;

        void Render()
        {
            var views = new List<View>();
            foreach (var item in itemsSource ?? new object[0])
            {
                var content = itemTemplate?.CreateContent();
                var cell = content as ViewCell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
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
