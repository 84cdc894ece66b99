// Stand-in for Android.App (Mono.Android): activities with their lifecycle calls, the activity
// attribute, the application context. Lifecycle and results are run by AndroidHost.Host.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    /// <summary>The application object; Context is the app's context.</summary>
    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string TaskAffinity { get; set; }
        public bool FinishOnTaskLaunch { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool NoHistory { get; set; }
        public bool StateNotNeeded { get; set; }
        public bool TurnScreenOn { get; set; }
        public bool Exported { get; set; }
    }

    public class Activity : Context
    {
        internal Activity caller;
        internal int requestCode = -1;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public IWindowManager WindowManager { get; } = new WindowManager();
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate() { OnCreate(null); OnStart(); }
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformDestroy() { OnPause(); OnStop(); OnDestroy(); }
        internal void PerformActivityResult(int request, Result result, Intent data) => OnActivityResult(request, result, data);

        /// <summary>Runs the action now when on the main thread, else queues it there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Host.Main.IsCurrent) action();
            else Host.Main.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);
        public override void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            Host.Finish(this);
        }

        /// <summary>Finishes this activity and those below it in the task.</summary>
        public void FinishAffinity()
        {
            // Unlike Android, which goes by the task's affinity, this follows only the chain of
            // callers.
            for (Activity a = this; a != null; a = a.caller) { a.requestCode = -1; a.Finish(); }
        }

        /// <summary>Every permission is granted; the answer arrives as on a device, after the request.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Array.ConvertAll(permissions, p => Permission.Granted);
            // OnResume runs straight after the result, much as Android resumes the activity when
            // the permission dialog closes, but no OnPause comes before it here.
            Host.Main.Post(() => { OnRequestPermissionsResult(requestCode, permissions, results); OnResume(); });
        }

        /// <summary>
        /// Always false in this stub, while Android can return true after the user has denied the
        /// permission before.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;
    }
}
