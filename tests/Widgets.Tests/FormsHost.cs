using System;
using System.IO;
using AndroidHost;

namespace Widgets.Tests
{
    /// <summary>
    /// The Android stand-in, booted once for the test run, with Xamarin.Forms initialised on its
    /// main thread as the main activity does: views are built and used on that thread.
    /// </summary>
    internal static class FormsHost
    {
        private static readonly Lazy<bool> boot = new Lazy<bool>(() =>
        {
            Host.Boot(Path.Combine(Path.GetTempPath(), "forms-tests-" + Guid.NewGuid()), AppContext.BaseDirectory);
            Host.Main.Send(() => Xamarin.Forms.Forms.Init(Android.App.Application.Context, null));
            return true;
        });

        public static void Run(Action action)
        {
            _ = boot.Value;
            Host.Main.Send(action);
        }
    }
}
