using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Application = Android.App.Application;
using Android.Content;
using AndroidHost;
using Cyrinor;
using Cyrinor.views;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("Screens.Tests.ByName", "Screens.Tests")]

namespace Screens.Tests
{
    /// <summary>The jobs run one after the other on one start of the app, as a user works: in the
    /// order of their names.</summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
            => testCases.OrderBy(t => t.TestMethod.Method.Name);
    }

    /// <summary>The app on the Android stand-in, started once from its launcher activity on the demo
    /// recorder, with the boot screen, the SCP and PDF files and the required fields switched on. The
    /// screens are used as the launcher's user uses them: by the names of their elements.</summary>
    public class Session : IDisposable
    {
        public const string WEB_APP = "Cyrinor.TouchPlugWebApp";

        public readonly List<Intent> Broadcasts = new List<Intent>();
        public readonly string Uploads = Path.Combine(Path.GetTempPath(), "screens-tests-uploads-" + Guid.NewGuid());
        private readonly Cyrinor.Stubs.WebServer.WorklistServer server;

        /// <summary>The web plug-in is packed into the program's plug-in folder (the one its build
        /// makes) and set to get the worklist from, and send exams to, the local worklist server.</summary>
        public Session()
        {
            server = new Cyrinor.Stubs.WebServer.WorklistServer("cart", "secret", Path.Combine(AppContext.BaseDirectory, "worklist.json"), Uploads);
            string url = server.StartAsync().Result;
            string plugins = Path.Combine(AppContext.BaseDirectory, "plugins");
            string output = typeof(Session).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "WebAppPluginOutput").Value;
            File.Delete(Path.Combine(plugins, "TouchPlugWebApp.cab"));
            using (var zip = System.IO.Compression.ZipFile.Open(Path.Combine(plugins, "TouchPlugWebApp.cab"), System.IO.Compression.ZipArchiveMode.Create))
                foreach (string dll in Directory.GetFiles(output, "*.dll").Where(d => !File.Exists(Path.Combine(AppContext.BaseDirectory, Path.GetFileName(d)))))
                    System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, dll, Path.GetFileName(dll));

            Host.Boot(Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid()), AppContext.BaseDirectory);
            Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit()
                .PutBoolean("BOOTSCREEN", true).PutBoolean("SCP", true).PutBoolean("PDF", true).PutBoolean("REQUIRED_FIELDS", true)
                .PutString("TOUCHPLUG_GET", WEB_APP).PutString("TOUCHPLUG_SEND", WEB_APP)
                .PutString("TOUCHPLUG_SETTINGS", string.Join("§", WEB_APP + ".Url", url, WEB_APP + ".Username", "cart", WEB_APP + ".Password", "secret")).Apply();
            Host.Broadcast += intent => { lock (Broadcasts) Broadcasts.Add(intent); };
            Host.Launch(typeof(SplashActivity), new Intent());
            WaitFor(() => SettingsCore.Screen == Enumeration.SCREEN.BOOTSCREEN, 30);
        }

        public void Dispose()
        {
            server.DisposeAsync().AsTask().Wait();
        }

        public MainFormView Activity => (MainFormView)Host.Top;

        public Element Root => Xamarin.Forms.Application.Current.MainPage;

        public T Main<T>(Func<T> read)
        {
            T value = default;
            Host.Main.Send(() => value = read());
            return value;
        }

        public void Main(Action action) => Host.Main.Send(action);

        public void WaitFor(Func<bool> condition, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                if (Host.Failure != null) throw new Exception("the app stopped", Host.Failure);
                if (Main(condition)) return;
            }
            throw new TimeoutException("not reached in " + seconds + " s; screen " + Main(() => SettingsCore.Screen) + ":\n" + Shown());
        }

        /// <summary>The element shown under that name: the field or property that holds it.</summary>
        public Element Find(string name)
        {
            var shown = Launcher.Screen.Shown(Root);
            var set = new HashSet<Element>(shown);
            const BindingFlags members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var owner in shown)
                for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    var field = type.GetField(name, members) ?? type.GetField("_" + name, members);
                    if (field?.GetValue(field.IsStatic ? null : owner) is Element e && set.Contains(e)) return e;
                }
            throw new InvalidOperationException("no " + name + " on screen:\n" + Shown());
        }

        public void Tap(string name, int row = 0) => Main(() => Launcher.Screen.Tap(Find(name), row));

        public void Type(string name, string text) => Main(() => Launcher.Screen.Type(Find(name), text));

        public void Toggle(string name) => Main(() => Launcher.Screen.Toggle(Find(name)));

        /// <summary>A launcher command line (touch, hold, drag) as the launcher's user types it.</summary>
        public void Run(string line) => Main(() => Launcher.Screen.Run(Root, line, TextWriter.Null));

        public string Shown()
        {
            var text = new StringWriter();
            Host.Main.Send(() => Launcher.Screen.Print(Root, text));
            return text.ToString();
        }

        /// <summary>The text of each page of a PDF the app made (poppler's pdftotext, as the app's user reads it).</summary>
        public static string[] PdfPages(string file)
        {
            var run = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "-layout \"" + file + "\" -") { RedirectStandardOutput = true });
            string text = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            return text.Split('\f', StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
