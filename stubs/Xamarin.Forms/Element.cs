// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); the element tree.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    // O contexto das ligações {Binding}, as propriedades anexas e o aviso de mudança (que uma ligação com x:Reference segue).
    public abstract class BindableObject : INotifyPropertyChanged
    {
        object bindingContext;
        bool bindingContextSet;
        internal readonly Dictionary<string, object> AttachedValues = new Dictionary<string, object>();
        internal readonly List<Xaml.XamlBinding> Bindings = new List<Xaml.XamlBinding>();

        public event PropertyChangedEventHandler PropertyChanged;

        // Um filho herda o contexto do pai enquanto não recebe um próprio.
        public object BindingContext
        {
            get => bindingContext;
            set
            {
                // Every assignment calls OnBindingContextChanged, even when the value is the same,
                // and no PropertyChanged is raised for BindingContext. In Xamarin.Forms, an
                // unchanged value raises nothing and a change raises PropertyChanged.
                bindingContextSet = true;
                bindingContext = value;
                OnBindingContextChanged();
            }
        }

        internal void InheritBindingContext(object context)
        {
            if (bindingContextSet || ReferenceEquals(bindingContext, context))
                return;
            bindingContext = context;
            OnBindingContextChanged();
        }

        internal virtual void OnBindingContextChanged()
        {
            foreach (var binding in Bindings)
                if (binding.Source == null)
                    binding.Apply();
        }

        // Para as propriedades que reagem a uma mudança: false quando o valor é o mesmo.
        internal bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        internal T GetAttached<T>(string name, T defaultValue)
            => AttachedValues.TryGetValue(name, out var value) ? (T)value : defaultValue;
    }

    public abstract class Element : BindableObject
    {
        Element parent;
        readonly List<Element> children = new List<Element>();
        internal Dictionary<string, object> NameScope;   // x:Name do XAML carregado nesta raiz

        public string AutomationId { get; set; }
        public string StyleId { get; set; }   // recebe o x:Name, como no framework

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                parent?.children.Remove(this);
                parent = value;
                if (value != null)
                {
                    value.children.Add(this);
                    InheritBindingContext(value.BindingContext);
                }
            }
        }

        // Para Content/View: o antigo filho sai da árvore, o novo entra.
        internal void SetChild<T>(ref T field, T value) where T : Element
        {
            if (field == value)
                return;
            if (field != null && field.Parent == this)
                field.Parent = null;
            field = value;
            if (value != null)
                value.Parent = this;
        }

        internal override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in children.ToArray())
                child.InheritBindingContext(BindingContext);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out var found) ? (T)found : default;
            return default;
        }
    }

    public class VisualElement : Element
    {
        /// <summary>
        /// These are plain properties here, so setting them raises no PropertyChanged. In
        /// Xamarin.Forms they are bindable properties.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; } = Color.Default;
        public double WidthRequest { get; set; }
        public double HeightRequest { get; set; }

        static VisualElement focused;

        public bool IsFocused => focused == this;

        public bool Focus()
        {
            if (!IsVisible || !IsEnabled)
                return false;
            focused = this;
            return true;
        }
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ElementCollection<IGestureRecognizer>(this);
        }

        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    // Lista de filhos que mantém o Parent (e daí o BindingContext herdado) dos elementos que guarda; added: avisa cada inclusão.
    internal class ElementCollection<T> : Collection<T>
    {
        readonly Element owner;
        readonly Action added;

        public ElementCollection(Element owner, Action added = null)
        {
            this.owner = owner;
            this.added = added;
        }

        /// <summary>
        /// Only Insert and Clear update Parent here. Remove and replacing an item leave the old
        /// element's Parent as it was, whereas Xamarin.Forms clears the parent of a child removed
        /// from a layout.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element element)
                element.Parent = owner;
            added?.Invoke();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                if (item is Element element && element.Parent == owner)
                    element.Parent = null;
            base.ClearItems();
        }
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        readonly Action<View, object> tappedCallback;

        public TapGestureRecognizer() { }

        [Obsolete("Use Tapped event or Command")]
        public TapGestureRecognizer(Action<View, object> tappedCallback)
        {
            this.tappedCallback = tappedCallback;
        }

        public int NumberOfTapsRequired { get; set; } = 1;

        public event EventHandler Tapped;

        // O dedo do usuário: o aparelho chama com a vista que tem este reconhecedor.
        internal void SendTapped(View view)
        {
            // Only the Tapped event and the callback run here, with empty event arguments and a
            // null parameter. This stub has no Command, which Xamarin.Forms runs before both.
            Tapped?.Invoke(view, EventArgs.Empty);
            tappedCallback?.Invoke(view, null);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static class Device
    {
        // O loader de XAML escolhe por aqui o valor de OnPlatform.
        public static string RuntimePlatform => "Android";

        // Tamanhos do Android, como o framework os dá.
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            var ui = UiThread.Current;
            // With no UiThread.Current, the action runs at once on the calling thread.
            // Xamarin.Forms always queues it on the main thread.
            if (ui != null)
                ui.Post(_ => action(), null);
            else
                action();
        }
    }
}
