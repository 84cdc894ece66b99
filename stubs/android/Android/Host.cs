// Stand-in for the Android system around the app: the device's folders, the main (UI) thread with its
// message queue, and the activity manager that starts activities, runs their lifecycle calls and
// delivers their results. The launcher (../Launcher) starts it; the app reaches it only through the
// Android API of this assembly.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidHost
{
    /// <summary>The main thread: runs posted work one item at a time and is the SynchronizationContext
    /// of that thread, so awaits in activity code come back to it.</summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new();
        readonly Thread thread;

        internal Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try { callback(state); }
                catch (Exception ex) { Host.Crash(ex); }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted) queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception ex) { error = ex; } finally { done.Set(); } }, null);
            while (!done.Wait(100))
                if (queue.IsAddingCompleted) throw new InvalidOperationException("the app has stopped");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Post(Action action) => Post(_ => action(), null);

        public void Send(Action action) => Send(_ => action(), null);

        internal void Quit() => queue.CompleteAdding();
    }

    /// <summary>The device: its folders, the main thread and the activity stack. The app runs in the
    /// folder it is installed in.</summary>
    public static class Host
    {
        static readonly List<Activity> stack = new();
        static readonly ManualResetEventSlim stopped = new();

        /// <summary>Folder of the device: storage/, data/, printer/, outbox/, logcat.log.</summary>
        public static string Root { get; private set; }
        /// <summary>Folder of the installed app: its assembly, assets/, res/, AndroidManifest.xml, R.txt.</summary>
        public static string AppDir { get; private set; }
        public static string PackageName { get; private set; }
        public static Looper Main { get; private set; }
        /// <summary>The exception that ended the app, if one did.</summary>
        public static Exception Failure { get; private set; }
        public static string Storage => Dir("storage", "emulated", "0");
        public static string Printer => Dir("printer");
        public static string Outbox => Dir("outbox");

        /// <summary>Broadcasts the app sends (its callers listen here).</summary>
        public static event Action<Intent> Broadcast;

        /// <summary>Boots the device with the app installed in appDir.</summary>
        public static void Boot(string root, string appDir)
        {
            Root = Path.GetFullPath(root);
            AppDir = Path.GetFullPath(appDir);
            string manifest = Path.Combine(AppDir, "AndroidManifest.xml");
            PackageName = File.Exists(manifest) ? XDocument.Load(manifest).Root.Attribute("package").Value : "app";
            Directory.SetCurrentDirectory(AppDir);
            // As NLog does on Android, its configuration comes from the app's assets.
            string nlog = Path.Combine(AppDir, "assets", "NLog.config");
            if (File.Exists(nlog)) NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(nlog);
            Failure = null;
            Main?.Quit();
            SharedPreferencesFile.Reopen();
            stopped.Reset();
            stack.Clear();
            Main = new Looper();
            Application.Context = new Application();
        }

        public static string Dir(params string[] parts)
        {
            string dir = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The activity in front, or null when none runs.</summary>
        public static Activity Top { get { lock (stack) return stack.LastOrDefault(); } }

        /// <summary>Starts the activity as the home screen would, with the caller's intent.</summary>
        public static void Launch(Type activity, Intent intent)
        {
            intent.Component = activity;
            Main.Post(() => Start(null, intent, -1));
        }

        /// <summary>Waits until the last activity has finished (or the app crashed).</summary>
        public static bool WaitForExit(int milliseconds = Timeout.Infinite) => stopped.Wait(milliseconds);

        internal static void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Component == null)
            {
                Android.Util.Log.Warn("ActivityManager", "No activity found to handle " + intent.Action);
                return;
            }
            Main.Post(() => Start(caller, intent, requestCode));
        }

        static void Start(Activity caller, Intent intent, int requestCode)
        {
            var activity = (Activity)System.Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.caller = caller;
            activity.requestCode = requestCode;
            caller?.PerformPause();
            lock (stack) stack.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinishing) activity.PerformResume();
        }

        internal static void Finish(Activity activity)
        {
            Main.Post(() =>
            {
                lock (stack) { if (!stack.Remove(activity)) return; }
                activity.PerformDestroy();
                Activity caller = activity.caller;
                if (caller != null && activity.requestCode >= 0)
                    caller.PerformActivityResult(activity.requestCode, activity.resultCode, activity.resultData);
                if (caller != null && !caller.IsFinishing && Top == caller) caller.PerformResume();
                if (Top == null) Stop();
            });
        }

        internal static void SendBroadcast(Intent intent) => Broadcast?.Invoke(intent);

        internal static void Crash(Exception ex)
        {
            Failure = ex;
            Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main\n" + ex);
            Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
            Stop();
        }

        static void Stop()
        {
            Main.Quit();
            stopped.Set();
        }
    }
}
