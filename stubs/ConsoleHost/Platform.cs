// Stand-in for the Xamarin.Forms platform and its renderers, which can't run here: it starts the
// app as a platform project does, runs its code on one UI thread, sends the pages' Appearing and
// Disappearing, shows alerts, stands in for the browser behind WebView, and prints the page shown.
// It draws nothing. Program.cs puts a command loop on top of it; the tests use this part alone.
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IxnoDex.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxnoDex.ConsoleHost
{
    /// <summary>
    /// Start registers the platform services and the alert subscription once per process, replaces
    /// the current instance, and builds the App inside Run. Hook turns each navigation or modal
    /// push and pop into Disappearing on the page left and Appearing on the page shown, and Appear
    /// wires up any WebView it has not seen yet. Run drains the single-threaded queue until no
    /// async void work is pending, or the only pending work waits on an alert; Answer then
    /// completes that alert through a further Run. Screen reads the visible tree, naming views by
    /// the generated fields of their page or ContentView.
    /// </summary>
    public class ConsolePlatform
    {
        public const string DefaultApi = "http://127.0.0.1:8686/Service.svc/rest/";
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);
        static readonly HttpClient Browser = new HttpClient();
        static ConsolePlatform current;

        readonly UiContext context = new UiContext();
        readonly HashSet<WebView> webViews = new HashSet<WebView>();
        readonly Dictionary<WebView, string> loadedUrls = new Dictionary<WebView, string>();

        public App App { get; private set; }
        public NavigationPage Navigation { get { return (NavigationPage)App.MainPage; } }
        /// <summary>
        /// The alert waiting for an answer, if any.
        /// </summary>
        public AlertArguments Alert { get; private set; }

        /// <summary>
        /// Starts the app as the platform project would, against the booking API at apiUrl, and
        /// shows its main page.
        /// </summary>
        public static ConsolePlatform Start(string apiUrl)
        {
            if (current == null)
            {
                Device.PlatformServices = new PlatformServices();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(ConsolePlatform), Page.AlertSignalName, (page, alert) => current.Alert = alert);
            }
            current = new ConsolePlatform();
            Utils.Version = typeof(App).Assembly.GetName().Version.ToString();
            ApiClient.LinkApi = apiUrl;
            current.Run(() =>
            {
                current.App = new App();
                current.Hook();
                current.App.SendStart();
                current.Appear(current.App.MainPage);
            });
            return current;
        }

        void Hook()
        {
            Navigation.Pushed += (s, e) => Change(Navigation.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), e.Page);
            Navigation.Popped += (s, e) => Change(e.Page, Navigation.CurrentPage);
            Navigation.PoppedToRoot += (s, e) => Change(((PoppedToRootEventArgs)e).PoppedPages.LastOrDefault(), Navigation.CurrentPage);
            App.ModalPushed += (s, e) => Change(Navigation.CurrentPage, e.Modal);
            App.ModalPopped += (s, e) => Change(e.Modal, CurrentPage);
        }

        void Change(Page leaving, Page shown)
        {
            leaving?.SendDisappearing();
            Appear(shown);
        }

        void Appear(Page page)
        {
            foreach (var webView in Descendants(page).OfType<WebView>().Where(webViews.Add))
            {
                webView.PropertyChanged += WebViewPropertyChanged;
                ((IWebViewController)webView).EvaluateJavaScriptRequested += script => BodyAsJson(webView);
            }
            // As a page renderer does; until then the page holds its alerts back.
            for (var shown = page; shown != null; shown = (shown as IPageContainer<Page>)?.CurrentPage) shown.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        /// <summary>
        /// The page shown: the top modal page, else the navigation page's current one.
        /// </summary>
        public Page CurrentPage
        {
            get { return App.MainPage.Navigation.ModalStack.LastOrDefault() ?? Navigation.CurrentPage; }
        }

        /// <summary>
        /// Runs action on the UI thread, then the work it queued until the app is idle.
        /// </summary>
        public void Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                context.Send(_ => action(), null);
                context.RunUntilIdle(() => Alert != null, IdleTimeout);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Answers the waiting alert as its accept or cancel button would.
        /// </summary>
        public void Answer(bool accept)
        {
            var alert = Alert;
            Alert = null;
            Run(() => alert.SetResult(accept));
        }

        void WebViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var webView = (WebView)sender;
            if (e.PropertyName == WebView.SourceProperty.PropertyName && webView.Source is UrlWebViewSource source)
            {
                Navigate(webView, source);
            }
        }

        async void Navigate(WebView webView, UrlWebViewSource source)
        {
            var controller = (IWebViewController)webView;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel) return;
            var result = WebNavigationResult.Success;
            try
            {
                // A real WebView renders the page and runs its scripts, but here the page is only
                // downloaded. A non-success status or a network error throws and is reported as
                // Failure.
                await Browser.GetStringAsync(source.Url);
                loadedUrls[webView] = source.Url;
            }
            catch (Exception)
            {
                result = WebNavigationResult.Failure;
            }
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, result));
        }

        /// <summary>
        /// What JSON.stringify(document.body.innerHTML) gives on the current page, fetched anew.
        /// </summary>
        async Task<string> BodyAsJson(WebView webView)
        {
            // Unlike a real WebView, which runs the script inside the loaded page, this ignores
            // the script it is given. It always answers with the body's inner HTML as a JSON
            // string, downloaded again from the URL instead of read from the page already loaded.
            // A WebView that has loaded nothing gives the string null.
            if (!loadedUrls.TryGetValue(webView, out var url)) return "null";
            var html = await Browser.GetStringAsync(url);
            var start = html.IndexOf('>', html.IndexOf("<body", StringComparison.OrdinalIgnoreCase)) + 1;
            var end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            return JsonConvert.SerializeObject(end > start ? html.Substring(start, end - start) : "");
        }

        /// <summary>
        /// The visible views of the page shown, in tree order, with their x:Name where they have one.
        /// </summary>
        public List<KeyValuePair<View, string>> VisibleViews()
        {
            var page = CurrentPage;
            var names = new Dictionary<Element, string>();
            foreach (var owner in new Element[] { page }.Concat(Descendants(page).OfType<ContentView>()))
            {
                foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetCustomAttribute<GeneratedCodeAttribute>() != null && field.GetValue(owner) is Element element)
                        names[element] = field.Name;
                }
            }
            return Descendants(page).OfType<View>().Where(v => !(v is Layout))
                .Select(v => new KeyValuePair<View, string>(v, names.TryGetValue(v, out var name) ? name : null)).ToList();
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible) continue;
                yield return child;
                foreach (var descendant in Descendants(child)) yield return descendant;
            }
        }

        /// <summary>
        /// The page shown as text: its title, each visible view with its number, and the alert.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder("== " + CurrentPage.Title + " ==\n");
            var views = VisibleViews();
            for (int i = 0; i < views.Count; i++)
            {
                var view = views[i].Key;
                text.Append($"{i + 1,3} {view.GetType().Name}{(views[i].Value == null ? "" : " " + views[i].Value)}: {State(view)}");
                text.Append(view.IsEnabled ? "\n" : " [disabled]\n");
            }
            if (Alert != null)
            {
                text.Append($"! {Alert.Title}: {Alert.Message}{(Alert.Accept == null ? "" : " [accept: " + Alert.Accept + "]")}{(Alert.Cancel == null ? "" : " [cancel: " + Alert.Cancel + "]")}\n");
            }
            return text.ToString();
        }

        static string State(View view)
        {
            switch (view)
            {
                case Label label: return Quote(label.Text);
                case Button button: return Quote(button.Text) + (button.CommandParameter == null ? "" : " #" + button.CommandParameter);
                case Entry entry: return string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : Quote(entry.Text);
                case Picker picker:
                    return "(" + picker.Title + ") " + string.Join(", ", picker.Items.Select((item, i) => $"[{i}]{(i == picker.SelectedIndex ? "*" : "")} {item}"));
                case DatePicker datePicker: return datePicker.Date.ToString("yyyy-MM-dd");
                case Switch toggle: return toggle.IsToggled ? "on" : "off";
                case ImageButton imageButton: return (imageButton.Source as FileImageSource)?.File;
                case Image image: return (image.Source as FileImageSource)?.File;
                case ActivityIndicator indicator: return indicator.IsRunning ? "running" : "stopped";
                case WebView webView: return (webView.Source as UrlWebViewSource)?.Url;
                case ListView list:
                    var rows = list.TemplatedItems.Select((cell, i) => $"\n      row {i}: {Row(cell)}");
                    return list.TemplatedItems.Count + " rows" + string.Concat(rows);
                default: return "";
            }
        }

        static string Row(Cell cell)
        {
            if (cell is TextCell textCell) return textCell.Text + " | " + textCell.Detail;
            var view = ((ViewCell)cell).View;
            return string.Join(" | ", new Element[] { view }.Concat(Descendants(view)).OfType<Label>().Select(l => l.Text));
        }

        static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\n", "\\n").Replace("\r", "") + "\"";
        }

        /// <summary>
        /// The app's UI thread: queued work runs on the thread that calls RunUntilIdle. Async void
        /// methods count themselves in through OperationStarted and OperationCompleted.
        /// </summary>
        class UiContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            int pending;

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                d(state);
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref pending);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref pending);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            /// <summary>
            /// Runs queued work until none is left and no async void operation is pending, or
            /// one waits on an alert.
            /// </summary>
            public void RunUntilIdle(Func<bool> alertWaiting, TimeSpan timeout)
            {
                while (true)
                {
                    while (queue.TryTake(out var work)) work();
                    if (pending == 0 || (alertWaiting() && pending == 1)) return;
                    if (!queue.TryTake(out var next, timeout)) throw new TimeoutException("the app did not become idle");
                    next();
                }
            }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired { get { return SynchronizationContext.Current != current.context; } }
            /// <summary>
            /// The platform is always Android and the theme always light, where a device reports
            /// its own platform and the user's theme.
            /// </summary>
            public string RuntimePlatform { get { return Device.Android; } }
            public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }

            public void BeginInvokeOnMainThread(Action action)
            {
                current.context.Post(_ => action(), null);
            }

            public Ticker CreateTicker()
            {
                throw new NotSupportedException("The console host draws nothing, so it has no animation ticker.");
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                    case NamedSize.Large: case NamedSize.Header: return 20;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return Browser.GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException("The console host has no application store.");
            }

            public void OpenUriAction(Uri uri)
            {
                // Prints the URI instead of handing it to the system browser, as a device would.
                Console.WriteLine("(open " + uri + ")");
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                // Ticks are posted to the UI queue, which drains only inside Run, so a tick that
                // falls between Run calls waits until the next one. On a device it would run on
                // the main thread when due.
                timer = new Timer(_ => BeginInvokeOnMainThread(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Every view measures 0 by 0, where a renderer measures the native control, so
                // anything that depends on measured size gets zero.
                return new SizeRequest(new Size(0, 0));
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Returns an empty dictionary, where a platform's provider fills in the
                // Device.Styles styles, so a DynamicResource on one of those keys stays unset
                // here.
                return new ResourceDictionary();
            }
        }
    }
}
