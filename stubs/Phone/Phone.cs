// The phone stand-in: does what the phone and Xamarin.Forms' platform do for the app, and no more. It
// sets up the platform, creates the app, sends pages Appearing and Disappearing as a renderer would,
// answers alerts, sheets and the device's file dialogs from its user's commands, and prints the page on
// top as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Plugin.InputKit.Shared.Controls;
using ralvoria.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class PhoneException : Exception
    {
        public PhoneException(string message) : base(message)
        {
        }
    }

    public class Phone
    {
        static readonly TimeSpan IdleWait = TimeSpan.FromMilliseconds(30);
        static readonly TimeSpan BusyLimit = TimeSpan.FromSeconds(60);

        readonly MainThread main = new MainThread();
        readonly LoadingDialog loading = new LoadingDialog();
        readonly TextWriter output;
        readonly string dataFolder;
        readonly List<object> dialogs = new List<object>();
        Application app;
        Page shownPage;

        public Phone(string dataFolder, TextWriter output)
        {
            this.dataFolder = dataFolder;
            this.output = output;
        }

        /// <summary>
        /// The lines the device showed for what it opened: browser, maps, dialler, mail.
        /// </summary>
        public List<string> Opened { get; } = new List<string>();

        public Application App => app;

        public void Start()
        {
            Directory.CreateDirectory(dataFolder);
            OnMainThread(() =>
            {
                Device.PlatformServices = new PlatformServices(main, Show, dataFolder);
                Device.Info = new PhoneScreenInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(Path.Combine(dataFolder, "properties.json")));
                DependencyService.RegisterSingleton<ILoadingPageService>(loading);
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Ask(page, alert));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => Ask(page, sheet));
                Xamarin.Essentials.PhoneDevice.Show = Show;
                Xamarin.Essentials.PhoneDevice.AppVersion = typeof(ralvoria.App).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];
                Plugins.DevicePrompt.Ask = AskForFile;

                app = new ralvoria.App();
                app.SendStart();
            });
        }

        /// <summary>
        /// Switches the phone off: the app goes to sleep, as when its user leaves it, and Forms saves
        /// its Properties.
        /// </summary>
        public void Stop() => OnMainThread(() => app.SendSleep());

        /// <summary>
        /// Carries out one command, then lets the app run until it is idle or waits on its user.
        /// </summary>
        public void Do(string line) => OnMainThread(() => Command(line));

        /// <summary>
        /// The page on top as text: its title, then each visible element.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var page = VisiblePage();
            text.AppendLine("== " + (page.Title ?? page.GetType().Name) + " ==");
            if (page.ToolbarItems.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => t.Text ?? Source(t.IconImageSource))));
            Walk(page, new ScreenPrinter(text, Names(page)));
            if (loading.IsShown)
                text.AppendLine("[loading]");
            switch (dialogs.FirstOrDefault())
            {
                case AlertArguments alert:
                    text.AppendLine($"[alert] {alert.Title}: {alert.Message}  buttons: {string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]"))}");
                    break;
                case ActionSheetArguments sheet:
                    text.AppendLine($"[sheet] {sheet.Title}  buttons: {string.Join(" ", SheetButtons(sheet).Select(b => "[" + b + "]"))}");
                    break;
                case FileRequest file:
                    text.AppendLine($"[{file.Prompt}] type a file's path, or an empty line for none");
                    break;
            }
            return text.ToString();
        }

        void Show(string line)
        {
            Opened.Add(line);
            output.WriteLine(line);
        }

        void OnMainThread(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(main);
            main.ThreadId = Environment.CurrentManagedThreadId;
            try
            {
                action();
                RunUntilIdle();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        void RunUntilIdle()
        {
            var limit = DateTime.UtcNow + BusyLimit;
            while (true)
            {
                if (main.RunOne(TimeSpan.Zero))
                    continue;
                ShowTopPage();
                if (main.RunOne(TimeSpan.Zero))
                    continue;
                if (main.Operations == 0 || dialogs.Count > 0)
                {
                    if (!main.RunOne(IdleWait))
                        return;
                }
                else if (!main.RunOne(TimeSpan.FromMilliseconds(100)) && DateTime.UtcNow > limit)
                    throw new PhoneException("the app did not become idle");
            }
        }

        /// <summary>
        /// As a renderer would: every page on a stack is on the platform, and the page that comes on top
        /// appears while the one it covers disappears.
        /// </summary>
        void ShowTopPage()
        {
            foreach (var page in Pages(app.MainPage))
                page.IsPlatformEnabled = true;
            // Only the page on top once queued work has drained gets Appearing. A page pushed and
            // popped within one command never appears or disappears, whereas a renderer would send
            // both.
            var top = TopPage(app.MainPage);
            if (top == shownPage)
                return;
            var covered = shownPage;
            shownPage = top;
            covered?.SendDisappearing();
            top.SendAppearing();
        }

        static IEnumerable<Page> Pages(Page page)
        {
            yield return page;
            var children = page switch
            {
                MasterDetailPage menu => new[] { menu.Master, menu.Detail },
                NavigationPage stack => stack.Navigation.NavigationStack,
                _ => Array.Empty<Page>(),
            };
            foreach (var child in children.SelectMany(Pages))
                yield return child;
        }

        static Page TopPage(Page page) => page switch
        {
            MasterDetailPage menu => TopPage(menu.Detail),
            NavigationPage stack => TopPage(stack.CurrentPage),
            _ => page,
        };

        Page VisiblePage() =>
            app.MainPage is MasterDetailPage menu && menu.IsPresented ? TopPage(menu.Master) : TopPage(app.MainPage);

        bool Owns(Element element)
        {
            while (element.Parent != null)
                element = element.Parent;
            return element == app;
        }

        void Ask(Page page, object dialog)
        {
            if (Owns(page))
                dialogs.Add(dialog);
        }

        Task<string> AskForFile(string prompt)
        {
            var request = new FileRequest(prompt);
            dialogs.Add(request);
            return request.Answer.Task;
        }

        static IEnumerable<string> SheetButtons(ActionSheetArguments sheet) =>
            sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => !string.IsNullOrEmpty(b));

        void Command(string line)
        {
            if (dialogs.Count > 0)
            {
                Answer(line);
                return;
            }
            var words = line.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    var typed = rest.Split(' ', 2);
                    Type(typed[0], typed.Length > 1 ? typed[1] : "");
                    break;
                case "pick":
                    var picked = rest.Split(' ', 2);
                    Pick(picked[0], picked.Length > 1 ? picked[1] : "");
                    break;
                case "menu":
                    ((MasterDetailPage)app.MainPage).IsPresented = true;
                    break;
                case "back":
                    // When no page handles back, the result of SendBackButtonPressed is dropped
                    // and nothing happens, whereas an unhandled back on an Android device leaves
                    // the app's screen.
                    if (app.MainPage is MasterDetailPage menu && menu.IsPresented)
                        menu.IsPresented = false;
                    else
                        app.MainPage.SendBackButtonPressed();
                    break;
                case "":
                    break;
                default:
                    throw new PhoneException("unknown command: " + line);
            }
        }

        void Answer(string line)
        {
            var dialog = dialogs[0];
            switch (dialog)
            {
                case AlertArguments alert when line == alert.Accept || line == alert.Cancel:
                    dialogs.RemoveAt(0);
                    alert.SetResult(line == alert.Accept);
                    break;
                case ActionSheetArguments sheet when SheetButtons(sheet).Contains(line):
                    dialogs.RemoveAt(0);
                    sheet.SetResult(line);
                    break;
                case FileRequest file:
                    dialogs.RemoveAt(0);
                    file.Answer.SetResult(line.Trim() == "" ? null : line.Trim());
                    break;
                default:
                    throw new PhoneException("answer the dialog with one of its buttons");
            }
        }

        void Tap(string what)
        {
            var page = VisiblePage();
            var item = page.ToolbarItems.FirstOrDefault(t => t.Text == what || t.StyleId == what);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            var tapper = new Tapper(what, Names(page));
            Walk(page, tapper);
            if (!tapper.Done)
                throw new PhoneException("nothing to tap: " + what);
        }

        void Type(string name, string text)
        {
            var page = VisiblePage();
            switch (Find(page, name))
            {
                case InputView input:
                    // The text is set in one step, so TextChanged fires once with the whole string
                    // and no Focused, Unfocused or Completed event fires, unlike typing on a
                    // device.
                    input.Text = text;
                    break;
                case AdvancedEntry entry:
                    entry.Text = text;
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new PhoneException("nothing to type in: " + name);
            }
        }

        void Pick(string name, string choice)
        {
            if (!(Find(VisiblePage(), name) is Picker picker))
                throw new PhoneException("no picker: " + name);
            var index = picker.Items.IndexOf(choice);
            if (index < 0)
                throw new PhoneException($"{name} has no item {choice}");
            picker.SelectedIndex = index;
        }

        static Element Find(Page page, string name)
        {
            var names = Names(page);
            Element found = null;
            Walk(page, new Visitor(e =>
            {
                if (found == null && (e.StyleId == name || names.GetValueOrDefault(e) == name))
                    found = e;
                return Visit.Continue;
            }));
            return found;
        }

        /// <summary>
        /// The page's named elements: the fields that its XAML declares.
        /// </summary>
        static Dictionary<Element, string> Names(Page page) =>
            page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(f => typeof(Element).IsAssignableFrom(f.FieldType))
                .Select(f => (element: f.GetValue(page) as Element, f.Name))
                .Where(p => p.element != null)
                .GroupBy(p => p.element)
                .ToDictionary(g => g.Key, g => g.First().Name);

        enum Visit { Continue, SkipChildren, Stop }

        class Visitor
        {
            readonly Func<Element, Visit> visit;

            public Visitor(Func<Element, Visit> visit = null) => this.visit = visit;

            public virtual Visit Element(Element element) => visit(element);

            public virtual Visit Row(ListView list, int index, ViewCell cell) => Visit.Continue;
        }

        /// <summary>
        /// Visits the visible elements in order; a list's rows are made from its template, as a
        /// renderer makes them.
        /// </summary>
        static bool Walk(Element element, Visitor visitor)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return false;
            switch (visitor.Element(element))
            {
                case Visit.Stop:
                    return true;
                case Visit.SkipChildren:
                    return false;
            }
            switch (element)
            {
                case ContentPage page:
                    return page.Content != null && Walk(page.Content, visitor);
                case ScrollView scroll:
                    return scroll.Content != null && Walk(scroll.Content, visitor);
                case ContentView content:
                    return content.Content != null && Walk(content.Content, visitor);
                case Layout<View> layout:
                    return layout.Children.ToList().Any(child => Walk(child, visitor));
                case ListView list:
                    if (list.Header is View header && Walk(header, visitor))
                        return true;
                    // Reading rows through TemplatedItems makes and binds a cell for every item,
                    // not just those on screen, and no cell gets Appearing. A renderer builds rows
                    // only as they scroll into view.
                    var rows = list.TemplatedItems;
                    for (var i = 0; i < rows.Count; i++)
                    {
                        if (!(rows[i] is ViewCell cell))
                            continue;
                        var visit = visitor.Row(list, i, cell);
                        if (visit == Visit.Stop || (visit == Visit.Continue && Walk(cell.View, visitor)))
                            return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        static List<string> Texts(View view)
        {
            var texts = new List<string>();
            Walk(view, new Visitor(e =>
            {
                if (e is Label label && !string.IsNullOrEmpty(label.Text))
                    texts.Add(label.Text);
                return Visit.Continue;
            }));
            return texts;
        }

        /// <summary>
        /// The label that follows a view in its layout, which a user reads as the view's caption.
        /// </summary>
        static string Caption(View view) =>
            view.Parent is Layout<View> layout
                ? layout.Children.SkipWhile(c => c != view).Skip(1).FirstOrDefault() is Label label ? label.Text : null
                : null;

        static TapGestureRecognizer TapOf(Element element) =>
            (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.OriginalString,
            _ => null,
        };

        class ScreenPrinter : Visitor
        {
            readonly StringBuilder text;
            readonly Dictionary<Element, string> names;

            public ScreenPrinter(StringBuilder text, Dictionary<Element, string> names)
            {
                this.text = text;
                this.names = names;
            }

            string Name(Element e) => names.GetValueOrDefault(e) ?? e.StyleId;

            public override Visit Row(ListView list, int index, ViewCell cell)
            {
                text.AppendLine("- " + string.Join(" | ", Texts(cell.View)));
                return Visit.SkipChildren;
            }

            public override Visit Element(Element element)
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        text.AppendLine((TapOf(label) != null ? "link: " : "label: ") + label.Text);
                        break;
                    case Entry entry:
                        text.AppendLine($"entry {Name(entry)}: {Shown(entry.Text, entry.IsPassword)}");
                        break;
                    case AdvancedEntry entry:
                        text.AppendLine($"entry {Name(entry)} ({entry.Title}): {Shown(entry.Text, entry.IsPassword)}");
                        break;
                    case SearchBar search:
                        text.AppendLine($"search {Name(search)}: {search.Text}");
                        break;
                    case Button button:
                        text.AppendLine("button: " + button.Text);
                        break;
                    case Plugin.InputKit.Shared.Controls.CheckBox box:
                        text.AppendLine((box.IsChecked ? "[x] " : "[ ] ") + box.Text);
                        break;
                    case Picker picker:
                        text.AppendLine($"picker {Name(picker)} ({picker.Title}): {(picker.SelectedIndex < 0 ? "-" : picker.Items[picker.SelectedIndex])}  items: {string.Join(" | ", picker.Items)}");
                        break;
                    case DatePicker date:
                        text.AppendLine($"date {Name(date)}: {date.Date:yyyy-MM-dd}");
                        break;
                    case Image image when TapOf(image) != null:
                        text.AppendLine($"image: {Source(image.Source)} (tap)");
                        break;
                    case Image image when image.Source is UriImageSource:
                        text.AppendLine("image: " + Source(image.Source));
                        break;
                    case WebView web:
                        text.AppendLine("web: " + (web.Source as UrlWebViewSource)?.Url);
                        break;
                    case CarouselViewControl carousel:
                        var views = carousel.ItemsSource?.OfType<Image>().Select(i => Source(i.Source)) ?? Enumerable.Empty<string>();
                        text.AppendLine("carousel: " + string.Join(" | ", views));
                        break;
                    case ActivityIndicator busy when busy.IsRunning:
                        text.AppendLine("(busy)");
                        break;
                }
                return Visit.Continue;
            }

            static string Shown(string value, bool secret) => secret ? new string('*', value?.Length ?? 0) : value;
        }

        /// <summary>
        /// Finds what the user taps, by x:Name or visible text, and touches it as the platform would.
        /// </summary>
        class Tapper : Visitor
        {
            readonly string what;
            readonly Dictionary<Element, string> names;

            public Tapper(string what, Dictionary<Element, string> names)
            {
                this.what = what;
                this.names = names;
            }

            public bool Done { get; private set; }

            bool Named(Element e) => e.StyleId == what || names.GetValueOrDefault(e) == what;

            public override Visit Row(ListView list, int index, ViewCell cell)
            {
                if (Walk(cell.View, this))
                    return Visit.Stop;
                if (!Texts(cell.View).Contains(what))
                    return Visit.SkipChildren;
                list.NotifyRowTapped(index, cell);
                Done = true;
                return Visit.Stop;
            }

            public override Visit Element(Element element)
            {
                switch (element)
                {
                    case Button button when button.Text == what || Named(button):
                        // Only Clicked is sent here, while a device also sends Pressed and
                        // Released around it.
                        button.SendClicked();
                        break;
                    case Plugin.InputKit.Shared.Controls.CheckBox box when box.Text == what || Named(box):
                        box.IsChecked = !box.IsChecked;
                        break;
                    // SendTapped fires the recognizer once even if it asks for two or more taps,
                    // where a device would need them all.
                    case View view when TapOf(view) != null && (Named(view) || Texts(view).Contains(what) || (view is Image && Caption(view) == what)
                                                                || (view is Image image && Source(image.Source) == what)):
                        TapOf(view).SendTapped(view);
                        break;
                    default:
                        return Visit.Continue;
                }
                Done = true;
                return Visit.Stop;
            }
        }

        class FileRequest
        {
            public FileRequest(string prompt) => Prompt = prompt;

            public string Prompt { get; }

            public TaskCompletionSource<string> Answer { get; } = new TaskCompletionSource<string>();
        }
    }
}
