// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init gives the
// real Xamarin.Forms its platform services (main thread, timers, named sizes, text measurement) and
// system resources; FormsApplicationActivity.LoadApplication shows the application's main page on the
// screen and, as the platform renderers do, attaches a renderer to every element on screen and removes
// it from elements taken off.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.ScreenInfo();
            // The idiom is always Tablet here, whereas Xamarin.Forms on Android picks phone or
            // tablet from the device's smallest screen width.
            Device.SetIdiom(TargetIdiom.Tablet);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        Application application;

        /// <summary>Shows the application's main page full screen and keeps renderers on what it shows.</summary>
        public void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            application.DescendantAdded += (s, e) => Platform.Attach(e.Element);
            application.DescendantRemoved += (s, e) => Platform.Detach(e.Element);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(); };
            Show();
        }

        void Show()
        {
            Page page = application.MainPage;
            if (page == null) return;
            Platform.Attach(page);
            page.Layout(new Rectangle(0, 0, Device.Info.ScaledScreenSize.Width, Device.Info.ScaledScreenSize.Height));
        }
    }

    /// <summary>The renderers: an element on screen has one, as Platform.GetRenderer tells.</summary>
    public static class Platform
    {
        /// <summary>
        /// These are empty markers with no native view behind them, unlike real renderers, which
        /// create Android views.
        /// </summary>
        sealed class Renderer { }

        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(Platform), null);

        public static object GetRenderer(VisualElement element) => element.GetValue(RendererProperty);

        internal static void Attach(Element element)
        {
            foreach (var e in Tree(element).OfType<VisualElement>().Where(v => GetRenderer(v) == null))
            {
                e.IsPlatformEnabled = true;
                e.SetValue(RendererProperty, new Renderer());
            }
        }

        internal static void Detach(Element element)
        {
            foreach (var e in Tree(element).OfType<VisualElement>())
                e.SetValue(RendererProperty, null);
        }

        static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));
    }

    internal sealed class ScreenInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1280 x 800 with scale 1, whereas the real platform reads the
        /// display's size and density.
        /// </summary>
        public override Size PixelScreenSize => new Size(1280, 800);
        public override Size ScaledScreenSize => new Size(1280, 800);
        public override double ScalingFactor => 1;
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>A ticker for animations, ticking on the main thread.</summary>
    internal sealed class MainThreadTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Host.Main.Post(() => SendSignals()), null, 0, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Host.Main.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Host.Main.Post(action);
        public Ticker CreateTicker() => new MainThreadTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// This only logs the URI, whereas the real platform starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => global::Android.Util.Log.Info("Forms", "open " + uri);
        public void QuitApplication() => Host.Top?.FinishAffinity();
        /// <summary>
        /// This throws, whereas the real platform returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>Android's default text sizes in points.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
            NamedSize.Subtitle => 16, _ => 14
        };

        /// <summary>Text takes 0.6 em a character and one line 1.2 em; other views have no size of their own.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // The size is estimated rather than measured by a native view: a Label "Hello" at font
            // size 20 gives 5 × 20 × 0.6 = 60 wide and 20 × 1.2 = 24 high.
            string text = view switch { Label l => l.Text, Button b => b.Text, Entry e => e.Text ?? e.Placeholder, Editor e => e.Text, _ => null };
            double em = view switch { Label l => l.FontSize, Button b => b.FontSize, Entry e => e.FontSize, Editor e => e.FontSize, _ => 14 };
            if (em <= 0) em = 14;
            var size = new Size((text?.Length ?? 0) * em * 0.6, text == null ? 0 : em * 1.2);
            return new SizeRequest(size);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Host.Main.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }
    }
}
