// Stand-in for the smaller Android namespaces the app uses (Mono.Android): package manager and
// permissions, resources and assets over the installed app's folder, OS services (bundle, build
// version, power manager, external storage folders), window flags and metrics, log, URIs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string ManageExternalStorage = "android.permission.MANAGE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4, FullSensor = 10 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    [Flags] public enum PackageInfoFlags { MetaData = 0x80 }

    public class ApplicationInfo
    {
        public string PackageName { get; internal set; }
    }

    /// <summary>The only installed application is the app itself.</summary>
    public class PackageManager
    {
        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags) =>
            new List<ApplicationInfo> { new ApplicationInfo { PackageName = Host.PackageName } };
    }
}

namespace Android.Content.Res
{
    public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    /// <summary>The screen: a 10-inch tablet, 1280 x 800 pixels at 160 dpi, in landscape.</summary>
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
    }

    public class Configuration
    {
        public Orientation Orientation { get; set; } = Orientation.Landscape;
        public int SmallestScreenWidthDp { get; set; } = 800;
    }

    /// <summary>The app's assets, from the assets folder of the installed app (without dot files, which
    /// aapt leaves out of a package).</summary>
    public class AssetManager
    {
        static string Full(string path) => Path.Combine(Host.AppDir, "assets", path);

        public string[] List(string path) => Directory.Exists(Full(path))
            ? Directory.EnumerateFileSystemEntries(Full(path)).Select(Path.GetFileName).Where(n => !n.StartsWith("."))
                .OrderBy(n => n, StringComparer.Ordinal).ToArray()
            : new string[0];

        public Stream Open(string fileName, Access accessMode) => File.OpenRead(Full(fileName));
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; } = 1280;
        public int HeightPixels { get; set; } = 800;
        public float Density { get; set; } = 1f;
        public float Xdpi { get; set; } = 160f;
        public float Ydpi { get; set; } = 160f;
    }

    /// <summary>The system log, written to logcat.log in the device folder.</summary>
    public static class Log
    {
        static int Write(char level, string tag, string msg)
        {
            lock (typeof(Log))
                File.AppendAllText(Path.Combine(Host.Dir(), "logcat.log"), $"{DateTime.Now:MM-dd HH:mm:ss.fff} {level}/{tag}: {msg}\n");
            // This always returns 0, whereas Android's Log returns the number of bytes written.
            return 0;
        }

        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Kitkat = 19, M = 23, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This always reports Android 11 (API 30), whatever the device.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    /// <summary>Key-value data passed between activities.</summary>
    public class Bundle
    {
        readonly Dictionary<string, object> map = new();

        internal void Put(string key, object value) => map[key] = value;
        internal T Get<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public ICollection<string> KeySet() => map.Keys;
        public object Get(string key) => map.TryGetValue(key, out var v) ? v : null;
        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
    }

    public class PersistableBundle { }

    [Flags] public enum WakeLockFlags { ScreenDim = 6 }

    public class PowerManager
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock
        {
            /// <summary>
            /// Acquire and Release do nothing here, whereas on Android a wake lock keeps the CPU or
            /// screen on until it is released.
            /// </summary>
            public void Acquire() { }
            public void Release() { }
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>
        /// This exits this whole process with code 0 whatever pid is passed, whereas Android kills
        /// only the process with that pid.
        /// </summary>
        public static void KillProcess(int pid) => System.Environment.Exit(0);
    }

    /// <summary>External storage: storage/emulated/0 in the device folder, always mounted, and the app
    /// may manage all files.</summary>
    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";
        public const string DirectoryDownloads = "Download";
        public const string MediaMounted = "mounted";

        public static bool IsExternalStorageManager => true;
        public static string ExternalStorageState => MediaMounted;
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Host.Dir("storage", "emulated", "0", type));
    }

    public class CancellationSignal
    {
        /// <summary>
        /// IsCanceled never becomes true and there is no Cancel, unlike Android's
        /// CancellationSignal, so work given one here cannot be cancelled.
        /// </summary>
        public bool IsCanceled { get; private set; }
    }

    /// <summary>An open file handed to another process (here: the file the printer writes).</summary>
    public class ParcelFileDescriptor
    {
        public Java.IO.FileDescriptor FileDescriptor { get; }
        internal ParcelFileDescriptor(string path) { FileDescriptor = new Java.IO.FileDescriptor(path); }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80, DismissKeyguard = 0x400000, ShowWhenLocked = 0x80000,
        TurnScreenOn = 0x200000, HardwareAccelerated = 0x1000000
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
    }

    public interface IWindowManager
    {
        WindowMetrics CurrentWindowMetrics { get; }
    }

    internal class WindowManager : IWindowManager
    {
        public WindowMetrics CurrentWindowMetrics => new WindowMetrics();
    }

    public class WindowMetrics
    {
        /// <summary>
        /// The bounds are fixed, whereas Android reports the window's actual size.
        /// </summary>
        public Android.Graphics.Rect Bounds => new Android.Graphics.Rect(0, 0, 1280, 800);
    }
}

namespace Android.Graphics
{
    public class Rect
    {
        public int Left, Top, Right, Bottom;
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }
}

namespace Android.Graphics.Pdf
{
    public class PdfDocument
    {
        public class Page { }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionManageAppAllFilesAccessPermission = "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION";
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        /// <summary>
        /// Only these seven extensions are known, whereas Android's table has many more; both give
        /// null for an unknown one.
        /// </summary>
        static readonly Dictionary<string, string> types = new()
        {
            ["pdf"] = "application/pdf", ["xml"] = "text/xml", ["txt"] = "text/plain",
            ["png"] = "image/png", ["jpg"] = "image/jpeg", ["html"] = "text/html", ["zip"] = "application/zip"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) =>
            types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        /// <summary>
        /// GetFullPath also resolves "." and ".." segments, which Java's getAbsolutePath leaves in
        /// place.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }

    public class FileDescriptor
    {
        internal string path;
        internal FileDescriptor(string path) { this.path = path; }
    }

    public abstract class OutputStream : IDisposable
    {
        public abstract void Write(byte[] buffer, int offset, int count);
        public virtual void Close() { }
        public void Dispose() => Close();
    }

    public class FileOutputStream : OutputStream
    {
        readonly Stream stream;
        public FileOutputStream(FileDescriptor fd) { stream = System.IO.File.Create(fd.path); }
        public override void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        public override void Close() => stream.Dispose();
    }
}
