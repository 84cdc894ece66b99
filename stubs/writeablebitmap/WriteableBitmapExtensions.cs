// Stand-in for WriteableBitmapEx's drawing calls used by the ECG display and the overview bar:
// rectangles (plain and alpha-blended), lines and polylines (plain and anti-aliased), copying an
// area from another bitmap, and opening a drawing context. Colours are ARGB ints or
// System.Drawing colours; a rectangle's right and bottom edges are exclusive and its corners may
// come in either order; everything is clipped to the bitmap.
using System;
using System.Drawing;

namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// WriteableBitmapEx's BlendMode also has Additive, Subtractive, Mask, Multiply and
        /// ColorKeying; this stub offers only Alpha and None.
        /// </summary>
        public enum BlendMode
        {
            Alpha,
            None
        }

        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp)
        {
            return new BitmapContext(bmp, ReadWriteMode.ReadWrite);
        }

        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp, ReadWriteMode mode)
        {
            return new BitmapContext(bmp, mode);
        }

        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            bmp.FillRectangle(x1, y1, x2, y2, color.ToArgb());
        }

        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            Fill(bmp, x1, y1, x2, y2, color, false);
        }

        public static void FillRectangleBlend(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            Fill(bmp, x1, y1, x2, y2, color.ToArgb(), true);
        }

        public static void DrawLine(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            bmp.DrawLine(x1, y1, x2, y2, color.ToArgb());
        }

        /// <summary>Bresenham's line, both end points included.</summary>
        public static void DrawLine(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            using (bmp.GetBitmapContext())
            {
                int dx = Math.Abs(x2 - x1), sx = x1 < x2 ? 1 : -1;
                int dy = -Math.Abs(y2 - y1), sy = y1 < y2 ? 1 : -1;
                int err = dx + dy;
                while (true)
                {
                    Set(bmp, x1, y1, color);
                    if (x1 == x2 && y1 == y2)
                        break;
                    int e2 = 2 * err;
                    if (e2 >= dy) { err += dy; x1 += sx; }
                    if (e2 <= dx) { err += dx; y1 += sy; }
                }
            }
        }

        /// <summary>
        /// An anti-aliased line: along its major axis each step covers the two nearest pixels
        /// across it, blended in proportion to how close the ideal line passes.
        /// </summary>
        public static void DrawLineAa(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            using (bmp.GetBitmapContext())
            {
                bool steep = Math.Abs(y2 - y1) > Math.Abs(x2 - x1);
                int a1 = steep ? y1 : x1, b1 = steep ? x1 : y1, a2 = steep ? y2 : x2, b2 = steep ? x2 : y2;
                if (a1 > a2)
                {
                    (a1, a2) = (a2, a1);
                    (b1, b2) = (b2, b1);
                }
                double gradient = a2 == a1 ? 0 : (double)(b2 - b1) / (a2 - a1);
                double b = b1;
                for (int a = a1; a <= a2; a++, b += gradient)
                {
                    int lower = (int)Math.Floor(b);
                    double far = b - lower;
                    Plot(bmp, steep, a, lower, color, 1 - far);
                    if (far > 0)
                        Plot(bmp, steep, a, lower + 1, color, far);
                }
            }
        }

        public static void DrawPolyline(this WriteableBitmap bmp, int[] points, int color)
        {
            using (bmp.GetBitmapContext())
            {
                for (int i = 2; i + 1 < points.Length; i += 2)
                    bmp.DrawLine(points[i - 2], points[i - 1], points[i], points[i + 1], color);
            }
        }

        public static void DrawPolylineAa(this WriteableBitmap bmp, int[] points, int color)
        {
            using (bmp.GetBitmapContext())
            {
                for (int i = 2; i + 1 < points.Length; i += 2)
                    bmp.DrawLineAa(points[i - 2], points[i - 1], points[i], points[i + 1], color);
            }
        }

        public static void Blit(this WriteableBitmap bmp, RectangleF destRect, WriteableBitmap source, RectangleF sourceRect)
        {
            bmp.Blit(destRect, source, sourceRect, BlendMode.Alpha);
        }

        /// <summary>
        /// Copies the source area, cut to the source bitmap, pixel for pixel to the destination
        /// area (no scaling), blending it over what is there unless the mode is None.
        /// </summary>
        public static void Blit(this WriteableBitmap bmp, RectangleF destRect, WriteableBitmap source, RectangleF sourceRect, BlendMode blendMode)
        {
            using (bmp.GetBitmapContext())
            {
                int sx = (int)sourceRect.X, sy = (int)sourceRect.Y;
                int dx = (int)destRect.X, dy = (int)destRect.Y;
                if (sx < 0) { dx -= sx; sx = 0; }
                if (sy < 0) { dy -= sy; sy = 0; }
                // WriteableBitmapEx stretches the source area over the destination area. Here the
                // copy instead takes the smaller of the two sizes, after cutting to the source
                // bitmap and to any negative source offset, so a larger destination area is left
                // partly untouched.
                int w = (int)Math.Min(destRect.Right - dx, Math.Min(sourceRect.Right, source.PixelWidth) - sx);
                int h = (int)Math.Min(destRect.Bottom - dy, Math.Min(sourceRect.Bottom, source.PixelHeight) - sy);
                if (w <= 0 || h <= 0)
                    return;
                int[] from = source == bmp ? (int[])source.Pixels.Clone() : source.Pixels;
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int c = from[(sy + y) * source.PixelWidth + sx + x];
                        if (blendMode == BlendMode.None)
                            Set(bmp, dx + x, dy + y, c);
                        else
                            Blend(bmp, dx + x, dy + y, c, 1.0);
                    }
                }
            }
        }

        private static void Fill(WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color, bool blend)
        {
            using (bmp.GetBitmapContext())
            {
                int left = Math.Max(Math.Min(x1, x2), 0), right = Math.Min(Math.Max(x1, x2), bmp.PixelWidth);
                int top = Math.Max(Math.Min(y1, y2), 0), bottom = Math.Min(Math.Max(y1, y2), bmp.PixelHeight);
                for (int y = top; y < bottom; y++)
                {
                    for (int x = left; x < right; x++)
                    {
                        if (blend)
                            Blend(bmp, x, y, color, 1.0);
                        else
                            bmp.Pixels[y * bmp.PixelWidth + x] = color;
                    }
                }
            }
        }

        private static void Plot(WriteableBitmap bmp, bool steep, int a, int b, int color, double coverage)
        {
            if (steep)
                Blend(bmp, b, a, color, coverage);
            else
                Blend(bmp, a, b, color, coverage);
        }

        private static void Set(WriteableBitmap bmp, int x, int y, int color)
        {
            if (x >= 0 && y >= 0 && x < bmp.PixelWidth && y < bmp.PixelHeight)
                bmp.Pixels[y * bmp.PixelWidth + x] = color;
        }

        /// <summary>Lays the colour, its alpha scaled by coverage, over the pixel ("source over").</summary>
        internal static void Blend(WriteableBitmap bmp, int x, int y, int color, double coverage)
        {
            if (x < 0 || y < 0 || x >= bmp.PixelWidth || y >= bmp.PixelHeight)
                return;
            int i = y * bmp.PixelWidth + x;
            double sa = ((color >> 24) & 0xFF) / 255.0 * coverage;
            if (sa <= 0)
                return;
            int d = bmp.Pixels[i];
            double da = ((d >> 24) & 0xFF) / 255.0;
            double oa = sa + da * (1 - sa);
            int Channel(int shift) => (int)Math.Round((((color >> shift) & 0xFF) * sa + ((d >> shift) & 0xFF) * da * (1 - sa)) / oa);
            bmp.Pixels[i] = ((int)Math.Round(oa * 255) << 24) | (Channel(16) << 16) | (Channel(8) << 8) | Channel(0);
        }
    }
}
