/*
 * Holds an RGB-with-alpha image as four bytes per pixel in one row-major byte array with no row
 * padding. During rendering each pixel is stored R, G, B, A, which Clear writes directly.
 * PrepareOutputPixels rotates every pixel so alpha comes first and can then composite onto white.
 * WriteRawPixels and ReadProcessedImageLine rotate the bytes back while copying, so callers get R,
 * G, B, A again.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using System.IO;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class PdfArgbByteRenderingSurface : Rendering.RenderingSurfaces.PdfByteRenderingSurface
    {
        internal PdfArgbByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        internal PdfArgbByteRenderingSurface()
        {
            // A zero-size surface whose array is empty until AllocateBitmap or ReplaceBitmap
            // supplies pixels.
            AllocateBitmap(0, 0, 0, 0);
        }

        internal PdfArgbByteRenderingSurface(int x, int y, int width, int height)
        {
            AllocateBitmap(x, y, width, height);
        }

        internal override void AllocateBitmap(int x, int y, int width, int height)
        {
            hasAlphaChannel = true;
            PixelWidth = width;
            PixelHeight = height;
            // Row stride is PixelWidth * 4 bytes, and every offset calculation below relies on it.
            bitmap = new byte[width * height * 4];
            channelCount = 4;
            colorSpace = new PdfRgbColorSpace();
            type = Rendering.RenderingSurfaces.PdfRenderingSurfaceType.ArgbByte;
            // X1 and Y1 locate the surface's origin; CreateCompatibleSurface subtracts them to
            // find source rows.
            Bounds = new BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
        }

        internal override Rendering.RenderingSurfaces.PdfRenderingSurface CreateSharedBitmapSurface()
        {
            // The new surface uses the same array, not a copy, so pixels drawn through either one
            // show in both; its PixelWidth and PixelHeight stay zero.
            return new PdfArgbByteRenderingSurface(0, 0) { bitmap = bitmap };
        }

        internal override void PrepareOutputPixels()
        {
            // Moves byte 3 to the front and shifts the rest up, so [10, 20, 30, 200] becomes [200,
            // 10, 20, 30]; calling it twice rotates twice.
            byte buffer; for (int i = 0; i < bitmap.Length; i += 4)
            {
                buffer = bitmap[i + 3];

                bitmap[i + 3] = bitmap[i + 2];
                bitmap[i + 2] = bitmap[i + 1];
                bitmap[i + 1] = bitmap[i];

                bitmap[i] = buffer;
            }

            if (FlattenOntoWhite)
            {
                byte rValue;
                byte gValue;
                byte bValue;
                byte alpha;
                int falpha;

                for (int i = 0; i < bitmap.Length; i += 4)
                {
                    alpha = bitmap[i];

                    if (alpha < 255)
                    {
                        if (alpha == 0)
                        {
                            // Fully transparent pixels become opaque white.
                            bitmap[i] = bitmap[i + 1] = bitmap[i + 2] = bitmap[i + 3] = 255;
                        }
                        else
                        {
                            rValue = bitmap[i + 1];
                            gValue = bitmap[i + 2];
                            bValue = bitmap[i + 3];

                            // Composites as (alpha * c + (256 - alpha) * 255) >> 8: with alpha 128
                            // and red 100, (12800 + 32640) >> 8 gives 177. Opaque pixels skip this
                            // and keep their colour.
                            falpha = (256 - alpha) * 255;

                            rValue = (byte)((alpha * rValue + falpha) >> 8);
                            gValue = (byte)((alpha * gValue + falpha) >> 8);
                            bValue = (byte)((alpha * bValue + falpha) >> 8);

                            // After flattening, every pixel's alpha is 255.
                            bitmap[i] = 255;

                            bitmap[i + 1] = rValue;
                            bitmap[i + 2] = gValue;
                            bitmap[i + 3] = bValue;
                        }
                    }
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Rendering.RenderingSurfaces.PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            PdfArgbByteRenderingSurface renderingSurface = new PdfArgbByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; i++)
                {
                    // Source offset in bytes is ((row within this surface) * PixelWidth + column)
                    // * 4. With Bounds at (10, 20), PixelWidth 100, x 15, y 25 and i 0, that is (5
                    // * 100 + 5) * 4 = 2020. A rectangle reaching past this surface makes
                    // Array.Copy throw.
                    Array.Copy(
                        bitmap, ((y - Bounds.Y1 + i) * PixelWidth + (x - Bounds.X1)) * 4, renderingSurface.bitmap,
                        i * width * 4, width * 4);
                }
            }

            return renderingSurface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // Writes r, g, b, a in the rendering order, not the rotated output order.
            for (int i = 0; i < bitmap.Length; i += 4)
            {
                bitmap[i] = r;
                bitmap[i + 1] = g;
                bitmap[i + 2] = b;
                bitmap[i + 3] = a;
            }
        }

        internal override void WriteRawPixels(Stream stream)
        {
            int number = 0;

            // One row buffer is reused, so output goes out a row at a time.
            byte[] bgra = new byte[PixelWidth * 4];

            for (int i = 0; i < PixelHeight; i++)
            {
                number = i * PixelWidth * 4;

                for (int j = 0; j < PixelWidth; j++)
                {
                    // Takes bytes 1, 2, 3 and then 0, undoing the rotation from
                    // PrepareOutputPixels for each pixel.
                    bgra[j * 4] = bitmap[number + 1];
                    bgra[j * 4 + 1] = bitmap[number + 2];
                    bgra[j * 4 + 2] = bitmap[number + 3];
                    bgra[j * 4 + 3] = bitmap[number];

                    number += 4;
                }

                stream.Write(bgra, 0, bgra.Length);
            }
        }

        internal override bool CanHold(int width, int height)
        {
            // Compares against the array's capacity rather than the current size, so a larger
            // array can be reused for a smaller image.
            return width * height * 4 <= bitmap.Length;
        }

        internal override void ReplaceBitmap(object data)
        {
            // Swaps only the array; the size and Bounds stay as they were, and a non-byte array
            // throws InvalidCastException.
            bitmap = (byte[])data;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            // Copies exactly one row of Bounds.Width * 4 bytes, whatever count is, so buffer needs
            // that many bytes from offset on.
            int lineWidth = Bounds.Width * 4;

            // Row y is counted from the top of the array, not from Bounds.Y1.
            Buffer.BlockCopy(Bitmap, y * lineWidth, buffer, offset, lineWidth);

            byte blue;
            for (int x = offset; x < lineWidth + offset; x += 4)
            {
                // Rotates each pixel left by one byte, the reverse of the rotation in
                // PrepareOutputPixels.
                blue = buffer[x];

                buffer[x] = buffer[x + 1];
                buffer[x + 1] = buffer[x + 2];
                buffer[x + 2] = buffer[x + 3];
                buffer[x + 3] = blue;
            }
        }
    }
}
