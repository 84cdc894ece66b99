using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Widgets.Tests
{
    /// <summary>
    /// The least Xamarin.Forms needs to build and lay out views without a device (until the
    /// Android stand-in's Forms.Init is in the build): everything runs on the calling thread.
    /// </summary>
    internal sealed class HeadlessForms : IPlatformServices
    {
        private static readonly Lazy<bool> init = new Lazy<bool>(() =>
        {
            Device.PlatformServices = new HeadlessForms();
            Device.Info = new HeadlessDeviceInfo();
            return true;
        });

        public static void Init()
        {
            _ = init.Value;
        }

        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => input.GetHashCode().ToString();
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() { }
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

        private sealed class HeadlessDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1280, 800);
            public override Size ScaledScreenSize => new Size(1280, 800);
            public override double ScalingFactor => 1;
        }
    }
}
