using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Cyrinor.PDF.UI
{
    /// <summary>
    /// Bitmap operations of the thermal/fax print path.
    /// </summary>
    internal static class BitmapUtils
    {
        /// <summary>
        /// Inverts the colours of the bitmap in place.
        /// </summary>
        public static void InvertImageColor(Bitmap bitmap)
        {
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    bitmap.SetPixel(x, y, Color.FromArgb(c.A, 255 - c.R, 255 - c.G, 255 - c.B));
                }
            }
        }

        /// <summary>
        /// Scales the bitmap to width x height on a white background, black when the colours are
        /// inverted.
        /// </summary>
        public static Image ResizeBitmap(Bitmap bitmap, int width, int height, bool inverse)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.Clear(inverse ? Color.Black : Color.White);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(bitmap, 0, 0, width, height);
            }
            return result;
        }
    }
}
