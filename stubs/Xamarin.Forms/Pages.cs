// Stand-in for Xamarin.Forms: the UI framework and the phone's screen are not served here (no drawing); pages and navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        // A página trocada some da tela, a nova aparece.
        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value)
                    return;
                var old = mainPage;
                SetChild(ref mainPage, value);
                old?.SendDisappearing();
                value?.SendAppearing();
            }
        }
    }

    public class Page : VisualElement
    {
        bool hasAppeared;

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public string Title { get; set; }

        [Obsolete("Icon is obsolete as of 4.0.0. Please use IconImageSource instead.")]
        public FileImageSource Icon { get; set; }

        public ImageSource IconImageSource { get; set; }

        public IList<ToolbarItem> ToolbarItems { get; }

        // A NavigationPage que segura a página (para as abas, a que segura o TabbedPage).
        public INavigation Navigation
        {
            // The getter throws when no NavigationPage is above the page. In Xamarin.Forms,
            // Navigation is always available and only a push outside a NavigationPage fails.
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage navigationPage)
                        return navigationPage;
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
        }

        // Resposta vem do aparelho (console ou teste); a forma de 3 argumentos tem só o botão cancel.
        public Task DisplayAlert(string title, string message, string cancel)
            => ConsoleDevice.ShowAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => ConsoleDevice.ShowAlert(title, message, accept, cancel);

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        // Páginas que contêm outras (navegação, abas) repassam para a página que mostram.
        internal virtual Page ShownPage => null;

        public void SendAppearing()
        {
            // Only the virtual methods run here. This stub has no Appearing or Disappearing
            // events, which Xamarin.Forms raises alongside them.
            if (hasAppeared)
                return;
            hasAppeared = true;
            OnAppearing();
            ShownPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!hasAppeared)
                return;
            hasAppeared = false;
            ShownPage?.SendDisappearing();
            OnDisappearing();
        }

        internal bool HasAppeared => hasAppeared;

        public bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content { get => content; set => SetChild(ref content, value); }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopToRootAsync();
        Task<Page> PopToRootAsync(bool animated);
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Add(stack.Count, root);
        }

        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }

        public Page CurrentPage => stack.LastOrDefault();
        public IReadOnlyList<Page> NavigationStack => stack.ToArray();

        internal override Page ShownPage => CurrentPage;

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.AttachedValues["NavigationPage.HasNavigationBar"] = value;
        public static void SetBackButtonTitle(BindableObject page, string value) => page.AttachedValues["NavigationPage.BackButtonTitle"] = value;

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The animated argument is ignored, and the returned task is already complete once the
        /// page is on the stack.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            if (stack.Contains(page))
                throw new InvalidOperationException("Page must not already be contained in the navigation stack");
            Show(() => Add(stack.Count, page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (stack.Count < 2)
                return Task.FromResult<Page>(null);
            var top = CurrentPage;
            Show(() => Remove(top));
            return Task.FromResult(top);
        }

        public Task<Page> PopToRootAsync() => PopToRootAsync(true);

        public Task<Page> PopToRootAsync(bool animated)
        {
            var top = CurrentPage;
            if (stack.Count > 1)
                Show(() => { foreach (var page in stack.Skip(1).ToArray()) Remove(page); });
            return Task.FromResult(top);
        }

        public void InsertPageBefore(Page page, Page before)
        {
            var index = stack.IndexOf(before);
            if (index < 0)
                throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (stack.Contains(page))
                throw new ArgumentException("Cannot insert page which is already in the navigation stack", nameof(page));
            Add(index, page);
        }

        // A tecla voltar: a página decide primeiro; senão volta uma página (na raiz, o aparelho sai do app).
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true)
                return true;
            if (stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        // Troca a página de cima: a antiga some, a nova aparece (se esta estiver na tela).
        void Show(Action change)
        {
            var old = CurrentPage;
            var showing = HasAppeared;
            change();
            if (showing && old != CurrentPage)
            {
                old?.SendDisappearing();
                CurrentPage?.SendAppearing();
            }
        }

        void Add(int index, Page page)
        {
            stack.Insert(index, page ?? throw new ArgumentNullException(nameof(page)));
            page.Parent = this;
        }

        void Remove(Page page)
        {
            stack.Remove(page);
            if (page.Parent == this)
                page.Parent = null;
        }
    }

    public class TabbedPage : Page
    {
        Page currentPage;

        public TabbedPage()
        {
            Children = new ElementCollection<Page>(this, () => CurrentPage ??= Children[0]);
        }

        public IList<Page> Children { get; }

        // Trocar de aba: a antiga some, a nova aparece (se o TabbedPage estiver na tela).
        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                var old = currentPage;
                if (!Set(ref currentPage, value) || !HasAppeared)
                    return;
                old?.SendDisappearing();
                value?.SendAppearing();
            }
        }

        internal override Page ShownPage => CurrentPage;

        protected override bool OnBackButtonPressed()
            => CurrentPage?.SendBackButtonPressed() == true || base.OnBackButtonPressed();
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public ToolbarItemOrder Order { get; set; }

        public event EventHandler Clicked;

        /// <summary>
        /// Only Clicked is raised. This stub has no Command, which Xamarin.Forms also runs on a
        /// click.
        /// </summary>
        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }
}
