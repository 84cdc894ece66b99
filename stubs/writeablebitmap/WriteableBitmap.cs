// Stand-in for the writeable bitmap that WriteableBitmapEx draws on (and for its BitmapFactory and
// BitmapContext): a buffer of 32-bit ARGB pixels (not premultiplied) that a Xamarin.Forms Image
// shows. The bitmap converts to an ImageSource that hands out the pixels encoded as PNG and tells
// the image to reload whenever a drawing context on it is closed or a dirty area is added.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace System.Windows.Media.Imaging
{
    public enum ReadWriteMode
    {
        ReadOnly,
        ReadWrite
    }

    public static class BitmapFactory
    {
        /// <summary>A new bitmap of the given size, all pixels transparent.</summary>
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(pixelWidth, pixelHeight);
        }
    }

    public class WriteableBitmap
    {
        private BitmapImageSource imageSource;
        internal int openContexts;

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = Math.Max(pixelWidth, 0);
            PixelHeight = Math.Max(pixelHeight, 0);
            Pixels = new int[PixelWidth * PixelHeight];
        }

        public int PixelWidth { get; }
        public int PixelHeight { get; }
        public int Width => PixelWidth;
        public int Height => PixelHeight;

        /// <summary>Row after row, PixelWidth pixels each, as ARGB.</summary>
        public int[] Pixels { get; }

        public int GetPixel(int x, int y) => Pixels[y * PixelWidth + x];

        public WriteableBitmap Clone()
        {
            WriteableBitmap copy = new WriteableBitmap(PixelWidth, PixelHeight);
            Array.Copy(Pixels, copy.Pixels, Pixels.Length);
            return copy;
        }

        /// <summary>Marks an area as changed; it must lie inside the bitmap.</summary>
        public void AddDirtyRect(System.Drawing.Rectangle rect)
        {
            if (rect.X < 0 || rect.Y < 0 || rect.Width < 0 || rect.Height < 0 || rect.Right > PixelWidth || rect.Bottom > PixelHeight)
                throw new ArgumentException("The dirty rectangle lies outside the bitmap.", nameof(rect));
            Invalidate();
        }

        internal void Invalidate()
        {
            imageSource?.Reload();
        }

        public static implicit operator ImageSource(WriteableBitmap bitmap)
        {
            if (bitmap == null)
                return null;
            return bitmap.imageSource ?? (bitmap.imageSource = new BitmapImageSource(bitmap));
        }

        /// <summary>The pixels as a PNG image (8-bit RGBA).</summary>
        public byte[] ToPng()
        {
            byte[] raw = new byte[PixelHeight * (PixelWidth * 4 + 1)];
            int p = 0;
            for (int y = 0; y < PixelHeight; y++)
            {
                raw[p++] = 0;
                for (int x = 0; x < PixelWidth; x++)
                {
                    int c = Pixels[y * PixelWidth + x];
                    raw[p++] = (byte)(c >> 16);
                    raw[p++] = (byte)(c >> 8);
                    raw[p++] = (byte)c;
                    raw[p++] = (byte)(c >> 24);
                }
            }
            MemoryStream data = new MemoryStream();
            using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true))
                z.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, PixelWidth);
            WriteBigEndian(header, 4, PixelHeight);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
                chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            WriteBigEndian(chunk, data.Length + 8, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }

        private sealed class BitmapImageSource : StreamImageSource
        {
            public BitmapImageSource(WriteableBitmap bitmap)
            {
                Stream = token => Task.FromResult<Stream>(new MemoryStream(bitmap.ToPng()));
            }

            public void Reload()
            {
                OnSourceChanged();
            }
        }
    }

    /// <summary>
    /// A drawing session on a bitmap; contexts may nest, and when the outermost one is closed the
    /// image showing the bitmap reloads it.
    /// </summary>
    public struct BitmapContext : IDisposable
    {
        public BitmapContext(WriteableBitmap bitmap, ReadWriteMode mode)
        {
            WriteableBitmap = bitmap;
            Mode = mode;
            System.Threading.Interlocked.Increment(ref bitmap.openContexts);
        }

        public WriteableBitmap WriteableBitmap { get; }
        public ReadWriteMode Mode { get; }

        /// <summary>Makes every pixel transparent.</summary>
        public void Clear()
        {
            Array.Clear(WriteableBitmap.Pixels, 0, WriteableBitmap.Pixels.Length);
        }

        public void Dispose()
        {
            if (System.Threading.Interlocked.Decrement(ref WriteableBitmap.openContexts) == 0)
                WriteableBitmap.Invalidate();
        }
    }
}
