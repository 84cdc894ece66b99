// Stand-in for Android.Media (Mono.Android): the player loads the sound (a raw resource or a data
// source) and plays it on a device without a speaker, so playing is only logged.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using AndroidHost;

namespace Android.Media
{
    public abstract class MediaDataSource : IDisposable
    {
        public abstract long Size { get; }
        public abstract int ReadAt(long position, byte[] buffer, int offset, int size);
        public abstract void Close();
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class MediaPlayer
    {
        string source;

        public bool Looping { get; set; }

        /// <summary>A player for the raw resource with the given id (the id aapt gave it, see R.txt).</summary>
        public static MediaPlayer Create(Context context, int resid)
        {
            string symbols = Path.Combine(Host.AppDir, "R.txt");
            string name = File.ReadLines(symbols).Select(l => l.Split(' '))
                .First(p => p[1] == "raw" && Convert.ToInt32(p[3], 16) == resid)[2];
            string file = Directory.GetFiles(Path.Combine(Host.AppDir, "res", "raw"), name + ".*").Single();
            return new MediaPlayer { source = file };
        }

        public void SetDataSource(MediaDataSource dataSource) => source = "data source of " + dataSource.Size + " bytes";

        public void Prepare() { }

        public void Start()
        {
            Android.Util.Log.Info("MediaPlayer", "play " + source + (Looping ? " (looping)" : ""));
        }

        public void Stop() => Android.Util.Log.Info("MediaPlayer", "stop " + source);

        public void Release() => Android.Util.Log.Info("MediaPlayer", "release " + source);
    }
}
