// Stand-in for an Android phone and Xamarin.Forms' Android platform: it starts the app, shows
// the top page of its navigation stack, turns alerts and opened links into lines on standard
// output, gives each WebView a plain browser (no HTML fetched, no script run), and takes the
// user's touches as commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs
{
    public static class Phone
    {
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<WebView, Browser> browsers = new Dictionary<WebView, Browser>();
        static readonly object alerts = new object();
        static bool initialized;
        static Page shown;

        public static App App { get; private set; }

        public static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && Command(line)) { }
        }

        public static App Start()
        {
            if (!initialized)
            {
                initialized = true;
                Device.PlatformServices = new Services();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Services());
                MessagingCenter.Subscribe<Page, AlertArguments>(alerts, "Xamarin.SendAlert", (page, alert) =>
                {
                    Console.WriteLine($"[alert] {alert.Title}: {alert.Message}");
                    // Every alert is answered at once as if its accept button were tapped; on
                    // Android the task waits for the user.
                    alert.SetResult(true);
                });
            }
            shown = null;
            App = new App();
            App.DescendantAdded += (sender, e) => Enable(e.Element);
            Show(App.MainPage);
            return App;
        }

        public static void Show(Page page)
        {
            App.MainPage = page;
            foreach (var element in Descendants(App))
                Enable(element);
            Run(null);
        }

        // Runs one command on the main thread; false when the back key closes the app.
        public static bool Command(string line)
        {
            var words = line.Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            var open = true;
            Run(() =>
            {
                switch (words[0])
                {
                    case "js":
                        Find<HybridWebView>()?.InvokeAction(rest);
                        break;
                    case "go":
                        if (Find<WebView>() is WebView view)
                            browsers[view].Open(rest);
                        break;
                    case "back":
                        open = App.MainPage.SendBackButtonPressed();
                        break;
                    case "type":
                        var typed = rest.Split(' ', 2);
                        if (Find<Entry>(entry => entry.Placeholder == typed[0]) is Entry field)
                            field.Text = typed.Length > 1 ? typed[1] : "";
                        break;
                    case "tap":
                        (Find<Button>(button => button.Text == rest) as IButtonController)?.SendClicked();
                        break;
                }
            });
            return open;
        }

        public static void Post(Action action) => mainThread.Enqueue(action);

        // Runs the action and all that it posts, then shows the top page of the stack.
        static void Run(Action action)
        {
            action?.Invoke();
            while (mainThread.TryDequeue(out var next))
                next();
            var top = App.MainPage is NavigationPage navigation ? navigation.Navigation.NavigationStack.Last() : App.MainPage;
            if (top != shown)
                Console.WriteLine("[page] " + (shown = top).GetType().Name);
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                if (visual is WebView view)
                    browsers[view] = new Browser(view);
            }
        }

        static IEnumerable<Element> Descendants(Element element) =>
            element.LogicalChildren.SelectMany(child => Enumerable.Prepend(Descendants(child), child));

        static bool Visible(Element element) =>
            element == null || (!(element is VisualElement visual) || visual.IsVisible) && Visible(element.Parent);

        // The first element of the shown page that the user can see and that matches.
        static T Find<T>(Func<T, bool> match = null) where T : VisualElement =>
            Descendants(shown).OfType<T>().FirstOrDefault(found => Visible(found) && (match == null || match(found)));
    }

    class Browser
    {
        readonly WebView view;
        readonly IWebViewController controller;
        readonly List<string> history = new List<string>();

        public Browser(WebView view)
        {
            this.view = view;
            controller = view;
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName || e.PropertyName == HybridWebView.UriProperty.PropertyName)
                    OpenSource();
            };
            view.EvalRequested += (sender, e) => Console.WriteLine("[web] eval " + e.Script);
            view.GoBackRequested += (sender, e) => Back();
            OpenSource();
        }

        void OpenSource()
        {
            if (view.Source is UrlWebViewSource source)
                Open(source.Url);
            else if (view is HybridWebView hybrid && hybrid.Uri != null)
            {
                var path = Path.Combine(AppContext.BaseDirectory, hybrid.Uri);
                if (File.Exists(path))
                    Open(new Uri(path).AbsoluteUri);
                else
                    Console.WriteLine("[web] missing " + path);
            }
        }

        public void Open(string url)
        {
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            history.Add(url);
            controller.CanGoBack = history.Count > 1;
            Console.WriteLine("[web] open " + url);
            // Reported as a success with nothing loaded; Android sends Navigated only once the
            // page has loaded or failed.
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        void Back()
        {
            if (history.Count < 2)
                return;
            history.RemoveAt(history.Count - 1);
            var url = history[^1];
            controller.CanGoBack = history.Count > 1;
            Console.WriteLine("[web] back to " + url);
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.Back, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
        }
    }

    class Services : IPlatformServices, ISystemResourcesProvider
    {
        /// <summary>
        /// Always false, while Android reports true off its UI thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        /// <summary>
        /// Fixed to Light; Android follows the phone's theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The action waits in the queue until the current or next Run drains it; Android's UI
        /// looper runs it without waiting for a command.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
        public void OpenUriAction(Uri uri) => Console.WriteLine("[phone] open " + uri);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        /// <summary>
        /// Every NamedSize is 14 here; on Android the size depends on the size asked for.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        public Color GetNamedColor(string name) => Color.Default;
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        /// <summary>
        /// Device.StartTimer throws here; Android runs the callback on a timer.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }
}
