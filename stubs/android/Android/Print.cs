// Stand-in for Android.Print (Mono.Android) and the system print service: the printer is the folder
// printer/ of the device, and a print job's document is written there as <job name>.pdf.
using System;
using System.IO;
using Android.OS;
using AndroidHost;

namespace Android.Print
{
    public enum PrintContentType { Document = 0, Photo = 1 }

    public class PageRange
    {
        public static PageRange AllPages { get; } = new PageRange();
    }

    public class PrintAttributes
    {
        internal MediaSize mediaSize;
        internal Margins minMargins;

        public class MediaSize
        {
            public static MediaSize IsoA4 { get; } = new MediaSize(210, 297);
            internal readonly int widthMm, heightMm;
            MediaSize(int widthMm, int heightMm) { this.widthMm = widthMm; this.heightMm = heightMm; }
            public MediaSize AsLandscape() => new MediaSize(heightMm, widthMm);
        }

        public class Margins
        {
            public static Margins NoMargins { get; } = new Margins();
        }

        public class Builder
        {
            readonly PrintAttributes attributes = new PrintAttributes();
            public Builder SetMediaSize(MediaSize mediaSize) { attributes.mediaSize = mediaSize; return this; }
            public Builder SetMinMargins(Margins margins) { attributes.minMargins = margins; return this; }
            public PrintAttributes Build() => attributes;
        }
    }

    public class PrintDocumentInfo
    {
        public string Name { get; private set; }
        public PrintContentType ContentType { get; private set; }

        public class Builder
        {
            readonly PrintDocumentInfo info = new PrintDocumentInfo();
            public Builder(string name) { info.Name = name; }
            public Builder SetContentType(PrintContentType type) { info.ContentType = type; return this; }
            public PrintDocumentInfo Build() => info;
        }
    }

    public class LayoutResultCallback
    {
        internal Action<PrintDocumentInfo> finished;
        public virtual void OnLayoutFinished(PrintDocumentInfo info, bool changed) => finished?.Invoke(info);
        public virtual void OnLayoutCancelled() { }
    }

    public class WriteResultCallback
    {
        internal Action finished;
        public virtual void OnWriteFinished(PageRange[] pages) => finished?.Invoke();
        public virtual void OnWriteFailed(string error) => Android.Util.Log.Error("PrintManager", error);
    }

    public abstract class PrintDocumentAdapter
    {
        public virtual void OnStart() { }
        public abstract void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras);
        public abstract void OnWrite(PageRange[] pages, ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback);
        public virtual void OnFinish() { }
    }

    public class PrintManager
    {
        /// <summary>Runs the job on the main thread as the print service does: start, layout, write
        /// into the printer folder, finish.</summary>
        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            string name = string.Join("_", printJobName.Split(Path.GetInvalidFileNameChars()));
            string file = Path.Combine(Host.Printer, name + ".pdf");
            // The PDF is written at once with no print dialog or printer choice, unlike the system
            // print service, which lets the user choose first.
            Host.Main.Post(() =>
            {
                documentAdapter.OnStart();
                var write = new WriteResultCallback();
                write.finished = () => Android.Util.Log.Info("PrintManager", "printed " + file);
                var layout = new LayoutResultCallback();
                layout.finished = info => documentAdapter.OnWrite(new[] { PageRange.AllPages }, new ParcelFileDescriptor(file), new CancellationSignal(), write);
                documentAdapter.OnLayout(null, attributes, new CancellationSignal(), layout, new Bundle());
                // OnFinish is called as soon as OnLayout returns, even if layout or writing is
                // still going on, whereas the system calls it only once the job is done.
                documentAdapter.OnFinish();
            });
        }
    }
}
