// Stand-in for Xamarin.Forms: the phone's screen. Runs the app on the UI thread, takes the user's actions as command lines
// (tap, type, toggle, pick, back, yes/no ...), lets the UI thread settle and prints what the phone shows, one element a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class ConsoleDevice
    {
        sealed class Alert
        {
            public string Title, Message, Accept, Cancel;
            public readonly TaskCompletionSource<bool> Answer = new TaskCompletionSource<bool>();
        }

        // One element on the screen: Line is null for plain containers (not printed, but walked).
        sealed class Node
        {
            public object Target;
            public Node Parent;
            public string Line;
            public List<string> Keys = new List<string>();
            public bool Disabled;
        }

        sealed class Loading : IDisposable
        {
            public readonly string Text;
            readonly ConsoleDevice device;
            public Loading(ConsoleDevice device, string text) { this.device = device; Text = text; }
            public void Dispose() { if (device != null) lock (device.gate) device.loadings.Remove(this); }
        }

        public static ConsoleDevice Current { get; private set; }

        readonly TextWriter output;
        readonly object gate = new object();
        readonly StringBuilder captured = new StringBuilder();
        readonly List<Alert> alerts = new List<Alert>();
        readonly List<Loading> loadings = new List<Loading>();
        UiThread ui;
        Application app;
        volatile bool ended;

        public ConsoleDevice(TextWriter output)
        {
            this.output = output;
            Current = this;
        }

        public void Start(Func<Application> createApp)
        {
            ui = new UiThread(Crashed);
            UiThread.Current = ui;
            try { ui.Send(() => app = createApp()); }
            catch (Exception e) { Crashed(e); }
            if (app == null)
                End("the app did not start");
            else
                SettleAndShow();
        }

        public string Do(string command)
        {
            lock (gate) captured.Clear();
            Print("> " + command);
            string error = ui == null ? "the app has not been started" : ended ? "the app has ended" : Execute(command.Trim());
            if (error != null)
                Print("? " + error);
            if (!ended && ui != null)
                SettleAndShow();
            lock (gate) return captured.ToString();
        }

        public void Run(TextReader input)
        {
            string line;
            while (!ended && (line = input.ReadLine()) != null)
                if (line.Trim().Length > 0)
                    Do(line);
        }

        public static void Message(string text) => Current?.Print("* " + text);

        public static IDisposable ShowLoading(string text)
        {
            var device = Current;
            var loading = new Loading(device, text);
            if (device != null)
            {
                lock (device.gate) device.loadings.Add(loading);
                Message("loading: " + text);
            }
            return loading;
        }

        // Page.DisplayAlert: the alert stays on the screen until the user answers it (with no device nobody ever does).
        internal static Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            var alert = new Alert { Title = title, Message = message, Accept = accept, Cancel = cancel };
            var device = Current;
            if (device != null)
                lock (device.gate) device.alerts.Add(alert);
            return alert.Answer.Task;
        }

        Alert OpenAlert
        {
            get { lock (gate) return alerts.LastOrDefault(); } // o alerta mais recente fica por cima
        }

        void Print(string text)
        {
            lock (gate)
            {
                output.WriteLine(text);
                output.Flush();
                captured.AppendLine(text);
            }
        }

        void Crashed(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                e = e.InnerException;
            var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Print($"* app crashed: {e.GetType().Name}: {e.Message}" + (at != null ? $" ({at})" : ""));
        }

        void End(string why)
        {
            ended = true;
            ui?.Stop();
            Print("* " + why);
        }

        void SettleAndShow()
        {
            if (!ui.Settle(() => OpenAlert != null))
                Print("* the app is still busy");
            var screen = new StringBuilder();
            try { ui.Send(() => Screen(screen)); }
            catch (Exception e) { Crashed(e); }
            var alert = OpenAlert;
            if (alert != null)
            {
                screen.Append($"ALERT {Q(alert.Title)} {Q(alert.Message)}");
                screen.AppendLine(alert.Accept == null ? $" [ok: {alert.Cancel}]" : $" [yes: {alert.Accept}] [no: {alert.Cancel}]");
            }
            lock (gate)
                if (loadings.Count > 0)
                    screen.AppendLine("LOADING " + Q(loadings.Last().Text));
            Print(screen.ToString());
        }

        // ---- commands ----

        string Execute(string line)
        {
            var (verb, rest) = Head(line);
            switch (verb)
            {
                case "show":
                    return null;
                case "quit":
                    End("quit");
                    return null;
                case "yes":
                case "no":
                case "ok":
                    return Answer(verb);
            }
            if (OpenAlert != null)
                return "an alert is open: answer it with yes, no or ok";
            string error = null;
            bool closed = false;
            try
            {
                ui.Send(() =>
                {
                    if (verb == "back")
                        closed = !app.MainPage.SendBackButtonPressed();
                    else
                        error = Act(verb, rest);
                });
            }
            catch (Exception e) { Crashed(e); }
            if (closed)
                End("the app was closed (back)");
            return error;
        }

        string Answer(string verb)
        {
            Alert alert;
            lock (gate)
            {
                alert = alerts.LastOrDefault();
                if (alert == null)
                    return "no alert is open";
                alerts.Remove(alert);
            }
            bool accepted = alert.Accept != null && verb != "no";
            try { ui.Send(() => alert.Answer.SetResult(accepted)); }
            catch (Exception e) { Crashed(e); }
            return null;
        }

        // Runs on the UI thread: finds the element and acts as the user's finger would.
        string Act(string verb, string args)
        {
            var pages = Pages();
            if (verb == "tab")
            {
                var tabbed = pages.OfType<TabbedPage>().LastOrDefault();
                if (tabbed == null)
                    return "this page has no tabs";
                if (!int.TryParse(args, out int t) || t < 0 || t >= tabbed.Children.Count)
                    return $"no tab {args}";
                tabbed.CurrentPage = tabbed.Children[t];
                return null;
            }

            string x = args, value = null;
            if (verb == "type")
                (x, value) = Head(args);
            else if (verb == "pick" || verb == "item" || verb == "pin" || verb == "date" || verb == "time")
            {
                int space = args.LastIndexOf(' ');
                if (space < 0)
                    return $"usage: {verb} X value";
                (x, value) = (Unquote(args.Substring(0, space).Trim()), args.Substring(space + 1));
            }
            else if (!new[] { "tap", "complete", "toggle", "check", "refresh" }.Contains(verb))
                return $"unknown command \"{verb}\"";
            else
                x = Unquote(x);

            var node = Nodes(pages).FirstOrDefault(n => n.Line != null && n.Keys.Contains(x));
            if (node == null)
                return $"no \"{x}\" on this page";
            if (node.Disabled)
                return $"\"{x}\" is disabled";
            var target = node.Target;
            int index = -1;
            if ((verb == "pick" || verb == "item" || verb == "pin") && !int.TryParse(value, out index))
                return $"\"{value}\" is not a number";

            switch (verb)
            {
                case "tap":
                    // On a real Button a finger also raises Pressed and Released around Clicked;
                    // this command calls only SendClicked, so Pressed and Released handlers never
                    // run from it.
                    if (target is Button button) { button.SendClicked(); return null; }
                    if (target is ToolbarItem toolbarItem) { toolbarItem.SendClicked(); return null; }
                    for (var n = node; n != null; n = n.Parent)
                        if (n.Target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                        {
                            if (n.Disabled)
                                return $"\"{x}\" is disabled";
                            // One tap command fires every TapGestureRecognizer on the view,
                            // whereas on a device a single tap fires only the recognizers set to
                            // one tap.
                            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                                tap.SendTapped(view);
                            return null;
                        }
                    return $"\"{x}\" does not react to a tap";
                case "type":
                    if (!(target is InputView input)) return $"\"{x}\" does not take text";
                    // The text is replaced in one assignment, whereas typing on a phone changes it
                    // a character at a time, so code that reacts to text changes sees at most one
                    // change here instead of one per key.
                    input.Text = value;
                    return null;
                case "complete":
                    if (!(target is Entry completed)) return $"\"{x}\" is not an entry";
                    completed.SendCompleted();
                    return null;
                case "toggle":
                    if (!(target is Switch toggle)) return $"\"{x}\" is not a switch";
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case "check":
                    if (!(target is CheckBox check)) return $"\"{x}\" is not a check box";
                    check.IsChecked = !check.IsChecked;
                    return null;
                case "pick":
                    if (!(target is Picker picker)) return $"\"{x}\" is not a picker";
                    if (index < 0 || index >= picker.Items.Count) return $"\"{x}\" has no item {index}";
                    picker.SelectedIndex = index;
                    return null;
                case "date":
                    if (!(target is DatePicker datePicker)) return $"\"{x}\" is not a date picker";
                    if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        return $"\"{value}\" is not a date (yyyy-MM-dd)";
                    datePicker.Date = date;
                    return null;
                case "time":
                    if (!(target is TimePicker timePicker)) return $"\"{x}\" is not a time picker";
                    if (!TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var time))
                        return $"\"{value}\" is not a time (HH:mm)";
                    timePicker.Time = time;
                    return null;
                case "item":
                    if (!(target is ListView itemList)) return $"\"{x}\" is not a list";
                    var items = itemList.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (index < 0 || index >= items.Count) return $"\"{x}\" has no item {index}";
                    // On a device a finger on a row also selects it; this command only calls
                    // SendItemTapped and does not set SelectedItem itself.
                    itemList.SendItemTapped(items[index]);
                    return null;
                case "refresh":
                    if (!(target is ListView refreshList) || !refreshList.IsPullToRefreshEnabled) return $"\"{x}\" cannot be pulled to refresh";
                    refreshList.SendRefreshing();
                    return null;
                default: // pin
                    var pins = target.GetType().GetProperty("Pins")?.GetValue(target) as IList;
                    var send = target.GetType().GetMethod("SendPinClicked");
                    if (pins == null || send == null) return $"\"{x}\" is not a map";
                    if (index < 0 || index >= pins.Count) return $"\"{x}\" has no pin {index}";
                    try { send.Invoke(target, new[] { pins[index] }); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                    return null;
            }
        }

        // ---- the screen ----

        // MainPage and the pages shown inside it (navigation's current page, the current tab).
        List<Page> Pages()
        {
            var pages = new List<Page>();
            for (var page = app?.MainPage; page != null;
                 page = page is NavigationPage nav ? nav.CurrentPage : page is TabbedPage tabs ? tabs.CurrentPage : null)
                pages.Add(page);
            return pages;
        }

        // Runs on the UI thread.
        void Screen(StringBuilder screen)
        {
            var pages = Pages();
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i] is NavigationPage || i > 0 && pages[i - 1] is TabbedPage)
                    continue; // the navigation bar shows the page inside; a tab is marked on the tabs line
                screen.AppendLine($"== {PageTitle(pages[i])} ==");
                if (pages[i] is TabbedPage tabbed)
                    screen.AppendLine("tabs: " + string.Join(" | ", tabbed.Children.Select((child, t) =>
                        (child == tabbed.CurrentPage ? ">" : "") + t + " " + PageTitle(child))));
            }
            foreach (var node in Nodes(pages))
                if (node.Line != null)
                    screen.Append(' ', 2 * Depth(node)).AppendLine(node.Line);
        }

        static string PageTitle(Page page) => string.IsNullOrEmpty(page.Title) ? $"({page.GetType().Name})" : page.Title;

        static int Depth(Node node)
        {
            int depth = 0;
            for (var n = node.Parent; n != null; n = n.Parent)
                if (n.Line != null)
                    depth++;
            return depth;
        }

        // Every visible element of the shown pages in tree order: the toolbar items, then the content of the innermost page.
        List<Node> Nodes(List<Page> pages)
        {
            var nodes = new List<Node>();
            foreach (var page in pages)
                foreach (var item in page.ToolbarItems)
                    nodes.Add(ToolbarNode(item));
            if (pages.LastOrDefault() is ContentPage content && content.Content != null)
                Walk(content.Content, null, nodes);
            return nodes;
        }

        static Node ToolbarNode(ToolbarItem item)
        {
            var node = new Node { Target = item };
            Keys(node, item.StyleId, item.AutomationId, item.Text);
            node.Line = Line("ToolbarItem", item.StyleId ?? item.AutomationId, Q(item.Text), false);
            return node;
        }

        void Walk(View view, Node parent, List<Node> nodes)
        {
            if (view == null || !view.IsVisible)
                return;
            var node = new Node { Target = view, Parent = parent, Disabled = !view.IsEnabled || parent != null && parent.Disabled };
            nodes.Add(node);
            string name = view.StyleId, id = view.AutomationId;
            Keys(node, name, id);
            string ids = name != null && id != null && id != name ? $"{name} [{id}]" : name ?? id;
            string content = null;
            bool print = true;
            IEnumerable<View> children = null;
            var more = new List<string>(); // linhas a mais, abaixo do elemento
            switch (view)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    Keys(node, text);
                    content = Q(text) + (Colour(label.TextColor) is string cor ? " " + cor : ""); // a cor do texto, quando diz algo
                    break;
                case InputView input: // Entry, Editor, SearchBar
                    bool password = input is Entry entry && entry.IsPassword;
                    Keys(node, input.Placeholder, password ? null : input.Text);
                    content = string.IsNullOrEmpty(input.Text) ? "placeholder " + Q(input.Placeholder)
                        : Q(password ? new string('*', input.Text.Length) : input.Text);
                    break;
                case Button button:
                    var image = FileName(button.ImageSource);
                    Keys(node, button.Text, image);
                    content = string.IsNullOrEmpty(button.Text) ? image : Q(button.Text);
                    break;
                case ImageButton imageButton:
                    Keys(node, FileName(imageButton.Source));
                    content = FileName(imageButton.Source);
                    break;
                case Image img:
                    Keys(node, FileName(img.Source));
                    content = FileName(img.Source);
                    break;
                case Switch toggle:
                    content = toggle.IsToggled ? "on" : "off";
                    break;
                case CheckBox checkBox:
                    content = checkBox.IsChecked ? "[x]" : "[ ]";
                    break;
                case Picker picker:
                    var texts = picker.Items;
                    int selected = picker.SelectedIndex;
                    content = (selected >= 0 && selected < texts.Count ? Q(texts[selected]) + " " : "")
                        + "(" + string.Join(" | ", texts.Select((t, i) => (i == selected ? ">" : "") + i + " " + t)) + ")";
                    break;
                case DatePicker datePicker:
                    content = datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case TimePicker timePicker:
                    content = timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                    break;
                case ActivityIndicator indicator:
                    print = indicator.IsRunning; // parado, nao aparece
                    content = "running";
                    break;
                case BoxView box:
                    content = Colour(box.Color) ?? Colour(box.BackgroundColor);
                    print = content != null || ids != null;
                    break;
                case ListView list:
                    var rendered = list.RenderedItems;
                    content = $"({rendered.Count} items)" + (list.IsRefreshing ? " refreshing" : "");
                    node.Line = Line("ListView", ids, content, node.Disabled);
                    for (int i = 0; i < rendered.Count; i++)
                    {
                        var item = new Node { Target = list, Parent = node, Disabled = node.Disabled, Line = $"- item {i}" };
                        nodes.Add(item);
                        Walk(rendered[i], item, nodes);
                    }
                    return;
                case ScrollView scroll:
                    children = new[] { scroll.Content };
                    break;
                case Frame frame:
                    children = new[] { frame.Content };
                    break;
                case Grid grid: // na ordem da tela: linha, depois coluna
                    children = grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
                    break;
                case Layout<View> layout:
                    children = layout.Children;
                    break;
                default: // views of other assemblies (the map): their ToString, one item a line
                    more = view.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
                    break;
            }
            if (children != null)
            {
                // containers: shown only when they have a name, react to a tap or have a colour worth saying
                content = Colour(view.BackgroundColor);
                print = content != null || ids != null || view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            }
            if (print)
                node.Line = Line(view.GetType().Name, ids, content, node.Disabled);
            foreach (var line in more)
                nodes.Add(new Node { Parent = node, Line = line });
            foreach (var child in children?.ToList() ?? new List<View>())
                Walk(child, node, nodes);
        }

        static string Line(string kind, string ids, string content, bool disabled) =>
            string.Join(" ", new[] { kind, ids, content, disabled ? "(disabled)" : null }.Where(s => !string.IsNullOrEmpty(s)));

        static void Keys(Node node, params string[] keys) => node.Keys.AddRange(keys.Where(k => !string.IsNullOrEmpty(k)).Select(k => k.Trim()));

        static string FileName(ImageSource source) => (source as FileImageSource)?.File;

        // A colour worth saying: not the default, not transparent, not a grey (white, black and greys are the page itself).
        static string Colour(Color c) => c.IsDefault || c.A == 0 || (c.R == c.G && c.G == c.B) ? null : c.ToString();

        static string Q(string text) => "\"" + text + "\"";

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        // First word (or "quoted words") and the rest.
        static (string, string) Head(string s)
        {
            s = s.Trim();
            if (s.StartsWith("\""))
            {
                int close = s.IndexOf('"', 1);
                if (close > 0)
                    return (s.Substring(1, close - 1), s.Substring(close + 1).Trim());
            }
            int space = s.IndexOf(' ');
            return space < 0 ? (s, "") : (s.Substring(0, space), s.Substring(space + 1).Trim());
        }
    }
}
