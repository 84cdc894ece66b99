// The launcher: does Android's part in starting the app and no more. It installs the app (the folder of
// its assembly) on the stand-in device, starts the activity marked MainLauncher with the caller's
// bundle (--bundle KEY=TEXT, KEY:int=N, KEY:bool=B, put under CYRINOR_BUNDLE), and then reads input lines
// (tap NAME [ROW], type NAME TEXT, toggle NAME, touch NAME X Y, hold NAME X Y, drag NAME DX [DY], show, back,
// quit), running each on the main thread and printing the screen after it. Broadcasts the app sends to its
// caller are printed, and their payload saved in the device folder's received/.
//   dotnet run --project stubs/android/Launcher [-- --app PATH/Cyrinor.dll] [--device DIR] [--bundle ...]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using Android.App;
using Android.Content;
using Bundle = Android.OS.Bundle;
using AndroidHost;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../.."));
            string app = Path.Combine(root, "Cyrinor/bin/Debug/net10.0/Cyrinor.dll");
            string device = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "android-device");
            var bundle = new Bundle();
            bool hasBundle = false;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--app": app = Path.GetFullPath(value); break;
                    case "--device": device = value; break;
                    case "--bundle":
                        hasBundle = true;
                        string key = value.Split('=')[0], text = value.Substring(key.Length + 1);
                        if (key.EndsWith(":int")) bundle.PutInt(key[..^4], int.Parse(text));
                        else if (key.EndsWith(":bool")) bundle.PutBoolean(key[..^5], bool.Parse(text));
                        else bundle.PutString(key, text);
                        break;
                }
            }

            string appDir = Path.GetDirectoryName(app);
            AssemblyLoadContext.Default.Resolving += (context, name) =>
                File.Exists(Path.Combine(appDir, name.Name + ".dll")) ? context.LoadFromAssemblyPath(Path.Combine(appDir, name.Name + ".dll")) : null;
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
                NativeLibrary.TryLoad(Path.Combine(appDir, "lib" + name + ".so"), out IntPtr handle) ? handle : IntPtr.Zero;
            Assembly assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(app);

            Host.Boot(device, appDir);
            Host.Broadcast += Received;
            Type main = assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent();
            if (hasBundle) intent.PutExtra("CYRINOR_BUNDLE", bundle);
            Console.WriteLine("starting " + main.FullName + " (device " + Host.Root + ")");
            Host.Launch(main, intent);

            new Thread(ReadInput) { IsBackground = true }.Start();
            Host.WaitForExit();
            return Host.Failure == null ? 0 : 1;
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    if (line.Trim() == "back") Host.Main.Send(() => Host.Top?.OnBackPressed());
                    else Host.Main.Send(() => Screen.Run(Xamarin.Forms.Application.Current?.MainPage, line, TextWriter.Null));
                    Thread.Sleep(300);
                    Host.Main.Send(() => Screen.Print(Xamarin.Forms.Application.Current?.MainPage, Console.Out));
                }
                catch (Exception ex) { Console.WriteLine("! " + ex.Message); }
            }
            Environment.Exit(Host.Failure == null ? 0 : 1);
        }

        static void Received(Intent intent)
        {
            var extras = intent.Extras;
            Console.WriteLine("broadcast " + intent.Action + ": " + string.Join(", ", extras.KeySet().Select(k =>
                k + "=" + (extras.Get(k) is byte[] b ? b.Length + " bytes" : extras.Get(k)))));
            if (extras.Get("PAYLOAD") is byte[] payload)
                File.WriteAllBytes(Path.Combine(Host.Dir("received"), DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "." + extras.GetString("FILE_EXT")), payload);
        }
    }
}
