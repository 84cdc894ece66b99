// Stand-in for Android.Content (Mono.Android): context, intents, shared preferences kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidHost;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000 }

    public class Context
    {
        public const string PowerService = "power";
        public const string PrintService = "print";

        public string PackageName => Host.PackageName;
        public Resources Resources { get; } = new Resources();
        public AssetManager Assets { get; } = new AssetManager();
        public PackageManager PackageManager { get; } = new PackageManager();

        /// <summary>
        /// Only the power and print names give a service here, a new instance on each call; other
        /// names Android supports give null.
        /// </summary>
        public object GetSystemService(string name) => name switch
        {
            PowerService => new PowerManager(),
            PrintService => new Android.Print.PrintManager(),
            _ => null
        };

        /// <summary>
        /// Unlike Android, this stub does not require NewTask when starting from a context that is
        /// not an activity, and an intent naming no activity class only logs a warning where
        /// Android throws ActivityNotFoundException.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Host.StartActivity(null, intent, -1);
        /// <summary>
        /// The receiverPermission argument is ignored here, while Android delivers the broadcast
        /// only to receivers holding that permission.
        /// </summary>
        public void SendBroadcast(Intent intent, string receiverPermission) => Host.SendBroadcast(intent);
        /// <summary>
        /// Every permission comes back Granted in this stub, unlike Android, which gives Denied for
        /// a runtime permission the user has not granted.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        /// <summary>The activity class the intent starts, when it names one.</summary>
        internal Type Component { get; set; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; } = new Bundle();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Extras.Put(name, value); return this; }

        public string GetStringExtra(string name) => Extras.Get<string>(name, null);
        public byte[] GetByteArrayExtra(string name) => Extras.Get<byte[]>(name, null);
        public Bundle GetBundleExtra(string name) => Extras.Get<Bundle>(name, null);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        void Apply();
    }

    /// <summary>Preferences kept in an XML file in Android's shared_prefs format.</summary>
    internal sealed class SharedPreferencesFile : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferencesFile> open = new();
        readonly string path;
        readonly Dictionary<string, object> values = new();

        SharedPreferencesFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                string key = e.Attribute("name").Value, v = e.Attribute("value")?.Value;
                values[key] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(v),
                    "int" => int.Parse(v, CultureInfo.InvariantCulture),
                    "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    _ => e.Value
                };
            }
        }

        /// <summary>A new boot reads the files again.</summary>
        internal static void Reopen() { lock (open) open.Clear(); }

        internal static SharedPreferencesFile Open(string path)
        {
            lock (open)
            {
                if (!open.TryGetValue(path, out var prefs)) open[path] = prefs = new SharedPreferencesFile(path);
                return prefs;
            }
        }

        T Get<T>(string key, T defValue) { lock (values) return values.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Write(Dictionary<string, object> changes)
        {
            lock (values)
            {
                foreach (var c in changes)
                    if (c.Value == null) values.Remove(c.Key); else values[c.Key] = c.Value;
                var map = new XElement("map", values.Select(v => v.Value is string s
                    ? new XElement("string", new XAttribute("name", v.Key), s)
                    : new XElement(v.Value switch { bool => "boolean", int => "int", _ => "float" },
                        new XAttribute("name", v.Key), new XAttribute("value", Convert.ToString(v.Value, CultureInfo.InvariantCulture).ToLowerInvariant()))));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XDocument(map).Save(path);
            }
        }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferencesFile prefs;
            readonly Dictionary<string, object> changes = new();

            internal Editor(SharedPreferencesFile prefs) { this.prefs = prefs; }

            ISharedPreferencesEditor Put(string key, object value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            /// <summary>
            /// Apply writes the file before returning in this stub, whereas Android updates memory
            /// at once and writes to disk in the background.
            /// </summary>
            public void Apply() => prefs.Write(changes);
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            Android.Content.SharedPreferencesFile.Open(Path.Combine(Host.Dir("data", "data", context.PackageName, "shared_prefs"), context.PackageName + "_preferences.xml"));
    }
}
