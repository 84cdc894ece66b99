using System;
using System.IO;
using System.IO.Compression;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Pdf.Tests
{
    /// <summary>
    /// The rendering job of the library: a page made by the library, loaded back as the app loads
    /// its reports, rendered to a PNG at a resolution and, as the app prints, to a black-and-white
    /// bitmap through a threshold filter.
    /// </summary>
    public class RenderingTests
    {
        private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// A 300 x 200 point page: a horizontal and a vertical line 2 points wide, a filled
        /// rectangle, and "HHH" in Helvetica (standard) and in DejaVu Sans (embedded).
        /// </summary>
        private static PdfPage MakePage()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 300;
            page.Height = 200;
            PdfPen pen = new PdfPen(PdfRgbColor.Black, 2);
            page.Graphics.DrawLine(pen, 10, 20, 290, 20);
            page.Graphics.DrawLine(pen, 20, 30, 20, 190);
            page.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 200, 120, 60, 40);
            page.Graphics.DrawString("HHH", new PdfStandardFont(PdfStandardFontFace.Helvetica, 24), new PdfBrush(PdfRgbColor.Black), 40, 50);
            PdfUnicodeTrueTypeFont font;
            using (FileStream stream = File.OpenRead(DejaVuSans))
            {
                font = new PdfUnicodeTrueTypeFont(stream, 24, true);
            }
            page.Graphics.DrawString("HHH", font, new PdfBrush(PdfRgbColor.Black), 40, 120);
            return Reload(document);
        }

        /// <summary>
        /// Saves the document and loads its first page back, as the app loads its reports.
        /// </summary>
        internal static PdfPage Reload(PdfFixedDocument document)
        {
            MemoryStream saved = new MemoryStream();
            document.Save(saved);
            saved.Position = 0;
            return new PdfFixedDocument(saved).Pages[0];
        }

        /// <summary>
        /// Checks the rendered page at scale pixels per point: dark on the lines, the rectangle
        /// and both texts, white everywhere else.
        /// </summary>
        private static void AssertPage(Func<int, int, bool> dark, int width, int height, double scale)
        {
            Func<double, int> px = v => (int)(v * scale);
            Assert.True(dark(px(150), px(20)), "horizontal line");
            Assert.True(dark(px(20), px(110)), "vertical line");
            Assert.True(dark(px(230), px(140)), "rectangle");
            // The stems of the H's: dark columns in the text boxes (24 points high, hanging from y).
            Assert.True(CountDark(dark, px(40), px(50), px(100), px(75)) > 100 * scale * scale, "standard font text");
            Assert.True(CountDark(dark, px(40), px(120), px(100), px(145)) > 100 * scale * scale, "embedded font text");
            // Between the letters and around the shapes the page stays white.
            Assert.False(dark(px(150), px(100)), "background");
            Assert.False(dark(px(280), px(190)), "background");
            int outside = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool expected = Inside(x, y, px(8), px(17), px(292), px(23)) || Inside(x, y, px(17), px(29), px(23), px(191)) ||
                        Inside(x, y, px(199), px(119), px(261), px(161)) || Inside(x, y, px(38), px(48), px(110), px(78)) ||
                        Inside(x, y, px(38), px(118), px(110), px(148));
                    if (!expected && dark(x, y))
                    {
                        outside++;
                    }
                }
            }
            Assert.Equal(0, outside);
        }

        private static bool Inside(int x, int y, int x1, int y1, int x2, int y2)
        {
            return x >= x1 && x <= x2 && y >= y1 && y <= y2;
        }

        private static int CountDark(Func<int, int, bool> dark, int x1, int y1, int x2, int y2)
        {
            int count = 0;
            for (int y = y1; y < y2; y++)
            {
                for (int x = x1; x < x2; x++)
                {
                    count += dark(x, y) ? 1 : 0;
                }
            }
            return count;
        }

        /// <summary>
        /// Reads a PNG of 8-bit gray, RGB or RGBA samples; returns width, height and a reader of
        /// the first sample (gray or red) of a pixel.
        /// </summary>
        private static (int Width, int Height, Func<int, int, byte> Sample) ReadPng(byte[] png)
        {
            int width = 0, height = 0, channels = 0;
            MemoryStream compressed = new MemoryStream();
            for (int position = 8; position < png.Length;)
            {
                int length = (png[position] << 24) | (png[position + 1] << 16) | (png[position + 2] << 8) | png[position + 3];
                string type = System.Text.Encoding.ASCII.GetString(png, position + 4, 4);
                if (type == "IHDR")
                {
                    width = (png[position + 8] << 24) | (png[position + 9] << 16) | (png[position + 10] << 8) | png[position + 11];
                    height = (png[position + 12] << 24) | (png[position + 13] << 16) | (png[position + 14] << 8) | png[position + 15];
                    Assert.Equal(8, png[position + 16]);
                    channels = png[position + 17] == 0 ? 1 : (png[position + 17] == 2 ? 3 : 4);
                }
                else if (type == "IDAT")
                {
                    compressed.Write(png, position + 8, length);
                }
                position += 12 + length;
            }
            compressed.Position = 0;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionMode.Decompress))
            {
                zlib.CopyTo(raw);
            }
            byte[] data = raw.ToArray();
            int stride = width * channels;
            byte[] pixels = new byte[stride * height];
            for (int y = 0; y < height; y++)
            {
                int filter = data[y * (stride + 1)];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? pixels[y * stride + x - channels] : 0;
                    int b = y > 0 ? pixels[(y - 1) * stride + x] : 0;
                    int c = x >= channels && y > 0 ? pixels[(y - 1) * stride + x - channels] : 0;
                    int p = a + b - c;
                    int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 :
                        filter == 4 ? (Math.Abs(p - a) <= Math.Abs(p - b) && Math.Abs(p - a) <= Math.Abs(p - c) ? a : Math.Abs(p - b) <= Math.Abs(p - c) ? b : c) : 0;
                    pixels[y * stride + x] = (byte)(data[y * (stride + 1) + 1 + x] + predictor);
                }
            }
            return (width, height, (x, y) => pixels[y * stride + x * channels]);
        }

        [Fact]
        public void PageRendersToPngOfThePageSizeAtTheResolution()
        {
            PdfPageRenderer renderer = new PdfPageRenderer(MakePage());
            MemoryStream png = new MemoryStream();
            PdfSize size = renderer.ConvertPageToImage(png, PdfPageImageFormat.Png, new PdfRendererSettings(144, 144));

            var image = ReadPng(png.ToArray());
            // 300 x 200 points at 144 dpi are 600 x 400 pixels.
            Assert.Equal(600, image.Width);
            Assert.Equal(400, image.Height);
            Assert.Equal(600, size.Width);
            Assert.Equal(400, size.Height);
            Assert.Null(renderer.RenderingErrors);
            AssertPage((x, y) => image.Sample(x, y) < 128, image.Width, image.Height, 2);
            Assert.Equal(255, image.Sample(150, 200));
        }

        [Fact]
        public void BlackAndWhiteBitmapHasOnlyBlackAndWhitePixels()
        {
            // As the app prints: a black-and-white surface of the page size with a threshold
            // filter, written as a bitmap.
            PdfPageRenderer renderer = new PdfPageRenderer(MakePage());
            PdfRendererSettings settings = new PdfRendererSettings();
            settings.DpiX = 203;
            settings.DpiY = 203;
            settings.SnapRectanglesToGrid = false;
            PdfBlackWhiteRenderingSurface surface = renderer.CreateRenderingSurface<PdfBlackWhiteRenderingSurface>(settings.DpiX, settings.DpiY);
            surface.BinarizationFilter = new PdfThresholdFilter(196);
            settings.RenderingSurface = surface;
            MemoryStream bmp = new MemoryStream();
            renderer.ConvertPageToImage(bmp, PdfPageImageFormat.Bitmap, settings);

            byte[] file = bmp.ToArray();
            Assert.Equal((byte)'B', file[0]);
            Assert.Equal((byte)'M', file[1]);
            int dataOffset = BitConverter.ToInt32(file, 10);
            int width = BitConverter.ToInt32(file, 18);
            int height = BitConverter.ToInt32(file, 22);
            Assert.Equal(1, (int)BitConverter.ToInt16(file, 28));
            Assert.Equal(2, BitConverter.ToInt32(file, 46));
            // The two palette entries are black and white.
            Assert.Equal(new byte[] { 0, 0, 0 }, new[] { file[54], file[55], file[56] });
            Assert.Equal(new byte[] { 255, 255, 255 }, new[] { file[58], file[59], file[60] });
            // 300 x 200 points at 203 dpi.
            Assert.Equal(846, width);
            Assert.Equal(564, height);
            int rowSize = (width + 31) / 32 * 4;
            Func<int, int, bool> black = (x, y) => (file[dataOffset + (height - 1 - y) * rowSize + x / 8] & (0x80 >> (x % 8))) == 0;
            AssertPage(black, width, height, 203.0 / 72);
        }

        /// <summary>
        /// A page holding a JPEG (DCT data, left half red, right half blue) renders the decoded
        /// image, not its compressed bytes.
        /// </summary>
        [Fact]
        public void JpegImageRendersAsItsPixels()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            page.Graphics.DrawImage(new PdfJpegImage(new MemoryStream(Convert.FromBase64String(FeatureTests.JpegBase64))), 0, 0, 100, 100);
            PdfPageRenderer renderer = new PdfPageRenderer(Reload(document));
            MemoryStream png = new MemoryStream();
            renderer.ConvertPageToImage(png, PdfPageImageFormat.Png, new PdfRendererSettings(72, 72));

            var image = ReadPng(png.ToArray());
            for (int y = 10; y < 90; y += 4)
            {
                for (int x = 10; x < 40; x += 4)
                {
                    Assert.True(image.Sample(x, y) > 200, "red half at " + x + "," + y);
                    Assert.True(image.Sample(x + 50, y) < 60, "blue half at " + (x + 50) + "," + y);
                }
            }
        }

        /// <summary>
        /// A render list drawn through a black-and-white strip surface is rendered to a gray strip
        /// surface and binarized into a 1-bit bitmap, as with direct page conversion.
        /// </summary>
        [Fact]
        public void RenderListToBitmapThroughBlackAndWhiteStripSurface()
        {
            PdfPageRenderer renderer = new PdfPageRenderer(MakePage());
            PdfRenderList list = renderer.ConvertPageToRenderList();
            PdfBlackWhiteStripRenderingSurface surface = new PdfBlackWhiteStripRenderingSurface(300, 200);
            surface.BinarizationFilter = new PdfThresholdFilter(196);
            PdfRendererSettings settings = new PdfRendererSettings(72, 72, surface);
            settings.SnapRectanglesToGrid = false;
            MemoryStream bmp = new MemoryStream();
            renderer.ConvertRenderListToImage(list, bmp, PdfPageImageFormat.Bitmap, settings);

            byte[] file = bmp.ToArray();
            int dataOffset = BitConverter.ToInt32(file, 10);
            Assert.Equal(300, BitConverter.ToInt32(file, 18));
            Assert.Equal(200, BitConverter.ToInt32(file, 22));
            Assert.Equal(1, (int)BitConverter.ToInt16(file, 28));
            int rowSize = (300 + 31) / 32 * 4;
            AssertPage((x, y) => (file[dataOffset + (199 - y) * rowSize + x / 8] & (0x80 >> (x % 8))) == 0, 300, 200, 1);
        }

        /// <summary>
        /// A function-based shading without a Domain entry is painted over the default domain
        /// 0..1 on both axes (mapped here by its Matrix onto 50 x 50 points).
        /// </summary>
        [Fact]
        public void FunctionShadingWithoutDomainIsPainted()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            PdfPostScriptFunction function = new PdfPostScriptFunction();
            function.Domain = new double[] { 0, 1, 0, 1 };
            function.Range = new double[] { 0, 1 };
            function.PostScript = System.Text.Encoding.ASCII.GetBytes("{pop pop 0}");
            PdfFunctionShading shading = new PdfFunctionShading();
            shading.ColorSpace = new PdfGrayColorSpace();
            shading.Function = function;
            shading.Matrix = new double[] { 50, 0, 0, 50, 0, 0 };
            page.Graphics.DrawShading(shading);
            PdfPageRenderer renderer = new PdfPageRenderer(Reload(document));
            MemoryStream png = new MemoryStream();
            renderer.ConvertPageToImage(png, PdfPageImageFormat.Png, new PdfRendererSettings(72, 72));

            var image = ReadPng(png.ToArray());
            // The page graphics put the origin at the top-left, so the square is at the top-left.
            Assert.True(image.Sample(25, 25) < 60, "inside the domain");
            Assert.True(image.Sample(75, 75) > 200, "outside the domain");
        }

        /// <summary>
        /// Renders a 100 x 100 point page on the 8-bit gray surface; the objects are numbered from
        /// 4, after the catalog, the page tree and the page, whose resources and content are given.
        /// </summary>
        private static byte[] RenderRaw(string resources, string content, params string[] objects)
        {
            string[] all = new string[objects.Length + 4];
            all[0] = "<< /Type /Catalog /Pages 2 0 R >>";
            all[1] = "<< /Type /Pages /Kids [3 0 R] /Count 1 >>";
            all[2] = "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] /Contents 4 0 R /Resources << " + resources + " >> >>";
            all[3] = PdfTestFiles.RawStream("", content);
            objects.CopyTo(all, 4);
            PdfGray8RenderingSurface surface = new PdfGray8RenderingSurface(100, 100);
            PdfPageRenderer renderer = new PdfPageRenderer(new PdfFixedDocument(new MemoryStream(PdfTestFiles.RawPdf(all))).Pages[0]);
            renderer.ConvertPageToImage(new MemoryStream(), PdfPageImageFormat.Png, new PdfRendererSettings(72, 72, surface));
            return surface.Bitmap;
        }

        /// <summary>
        /// Renders the codes (hex) in a Type0 font with the given Encoding, whose descendant embeds
        /// DejaVu Sans with CID = glyph number; further objects are numbered from 9.
        /// </summary>
        private static byte[] RenderCodes(string encoding, string codes, params string[] objects)
        {
            string[] all = new string[objects.Length + 4];
            all[0] = "<< /Type /Font /Subtype /Type0 /BaseFont /DejaVuSans /Encoding " + encoding + " /DescendantFonts [6 0 R] >>";
            all[1] = "<< /Type /Font /Subtype /CIDFontType2 /BaseFont /DejaVuSans /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /FontDescriptor 7 0 R /CIDToGIDMap /Identity >>";
            all[2] = "<< /Type /FontDescriptor /FontName /DejaVuSans /Flags 4 /FontBBox [0 -250 1000 1000] /ItalicAngle 0 /Ascent 900 /Descent -250 /CapHeight 700 /StemV 80 /FontFile2 8 0 R >>";
            all[3] = PdfTestFiles.RawStream("", System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(DejaVuSans)));
            objects.CopyTo(all, 4);
            return RenderRaw("/Font << /F1 5 0 R >>", "BT /F1 30 Tf 5 40 Td <" + codes + "> Tj ET", all);
        }

        /// <summary>
        /// The one-byte codes of the KSCpc-EUC-H map are read one at a time: "AB" shows the same
        /// glyphs (CIDs 34 and 35) as the Identity-H codes 0022 0023.
        /// </summary>
        [Fact]
        public void KscPcEucOneByteCodesShowTheirOwnGlyphs()
        {
            byte[] expected = RenderCodes("/Identity-H", "00220023");
            Assert.Contains(expected, pixel => pixel < 128);
            Assert.Equal(expected, RenderCodes("/KSCpc-EUC-H", "4142"));
        }

        /// <summary>
        /// An embedded CMap of 33000 single codes in a row whose CIDs do not run on: code 8000
        /// still shows its own CID (36 + 2 * (32768 % 1500) = 2572), after the CMap's shared
        /// table has been filled by the codes before it.
        /// </summary>
        [Fact]
        public void EmbeddedCMapWithManyAdjacentSingleCodesMapsEachCode()
        {
            System.Text.StringBuilder cmap = new System.Text.StringBuilder("begincodespacerange <0000> <FFFF> endcodespacerange\nbegincidchar\n");
            for (int code = 0; code < 33000; code++)
            {
                cmap.Append('<').Append(code.ToString("X4")).Append("> ").Append(36 + 2 * (code % 1500)).Append('\n');
            }
            cmap.Append("endcidchar");

            byte[] expected = RenderCodes("/Identity-H", "0A0C");
            Assert.Contains(expected, pixel => pixel < 128);
            Assert.Equal(expected, RenderCodes("9 0 R", "8000", PdfTestFiles.RawStream("/Type /CMap", cmap.ToString())));
        }

        /// <summary>
        /// A tiling pattern (black 10 x 10 squares every 20 points) filled inside a transparency
        /// group whose box starts at 30, 30 keeps the page's tile grid, as without the group.
        /// </summary>
        [Fact]
        public void TilingPatternInsideTransparencyGroupKeepsThePageGrid()
        {
            byte[] page = RenderRaw("/XObject << /G0 6 0 R >>", "/G0 Do",
                PdfTestFiles.RawStream("/PatternType 1 /PaintType 1 /TilingType 1 /BBox [0 0 20 20] /XStep 20 /YStep 20 /Resources << >>", "0 g 0 0 10 10 re f"),
                PdfTestFiles.RawStream("/Type /XObject /Subtype /Form /BBox [30 30 90 90] /Group << /S /Transparency >> /Resources << /Pattern << /P0 5 0 R >> >>", "/Pattern cs /P0 scn 30 30 60 60 re f"));

            // Device row 55 is y = 45 on the page: x = 45 is inside a square, x = 55 between two.
            Assert.Equal(0, page[55 * 100 + 45]);
            Assert.Equal(255, page[55 * 100 + 55]);
        }

        /// <summary>
        /// A half-transparent tiling pattern (solid black tiles) is drawn at half strength, both
        /// in a rectangle of its own (top half) and under a triangular clip, which it leaves as it
        /// was: a black fill under that clip afterwards is black.
        /// </summary>
        [Fact]
        public void HalfTransparentPatternFillIsHalfStrengthAndLeavesTheClip()
        {
            byte[] page = RenderRaw("/ExtGState << /G0 << /ca 0.5 >> >> /Pattern << /P0 5 0 R >>",
                "q /G0 gs /Pattern cs /P0 scn 0 50 100 50 re f Q 0 0 m 100 0 l 0 50 l h W n q /G0 gs /Pattern cs /P0 scn -10 -10 120 70 re f Q 0 g -10 -10 120 70 re f",
                PdfTestFiles.RawStream("/PatternType 1 /PaintType 1 /TilingType 1 /BBox [0 0 20 20] /XStep 20 /YStep 20 /Resources << >>", "0 g 0 0 20 20 re f"));

            Assert.InRange(page[25 * 100 + 50], 120, 135);
            Assert.Equal(0, page[90 * 100 + 10]);
        }

        /// <summary>
        /// Text that fills and adds to the clip keeps a second glyph running off the top edge in
        /// the clip: a black fill under the clip afterwards shows that H above the white text.
        /// </summary>
        [Fact]
        public void TextClipKeepsAGlyphAcrossTheTopEdge()
        {
            byte[] page = RenderRaw("/Font << /F1 5 0 R >>", "BT /F1 40 Tf 1 g 4 Tr 5 10 Td (H) Tj 40 75 Td (H) Tj ET 0 g 0 0 100 100 re f",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");

            Assert.Contains(page[..1500], pixel => pixel < 128);
        }

        /// <summary>
        /// A tile renderer given a rendering cache keeps the image it drew in it for later tiles.
        /// </summary>
        [Fact]
        public void TileRendererKeepsImagesInTheGivenCache()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            page.Graphics.DrawImage(new PdfJpegImage(new MemoryStream(Convert.FromBase64String(FeatureTests.JpegBase64))), 0, 0, 100, 100);
            PdfRenderList list = new PdfPageRenderer(Reload(document)).ConvertPageToRenderList();
            var cache = new System.Collections.Generic.Dictionary<object, object>();
            PdfStandardRectangle box = new PdfStandardRectangle(0, 0, 100, 100);
            new PdfTileRenderer(cache).RenderTile(0, new int[100 * 100], new BoundingBox(0, 0, 100, 100), box, 0, box, 0, 0, 100, 100, 1, list, null);

            Assert.NotEmpty(cache);
        }

        /// <summary>
        /// A tile renderer with no renderer of its own draws a second tile like the first: into
        /// the caller's pixels, with the page rotation (here a quarter turn, 200 x 300 pixels).
        /// </summary>
        [Fact]
        public void SecondTileWithTheDefaultRendererMatchesTheFirst()
        {
            PdfRenderList list = new PdfPageRenderer(MakePage()).ConvertPageToRenderList();
            PdfTileRenderer tiles = new PdfTileRenderer();
            Func<int[]> tile = () =>
            {
                int[] pixels = new int[200 * 300];
                tiles.RenderTile(0, pixels, new BoundingBox(0, 0, 200, 300), new PdfStandardRectangle(0, 0, 300, 200), 1, new PdfStandardRectangle(0, 0, 300, 200), 0, 0, 200, 300, 1, list, null);
                return pixels;
            };

            int[] first = tile();
            Assert.Contains(first, pixel => pixel == -1);
            Assert.Equal(first, tile());
        }

        [Fact]
        public void SurfaceSmallerThanThePageIsRefused()
        {
            PdfPageRenderer renderer = new PdfPageRenderer(MakePage());
            PdfRendererSettings settings = new PdfRendererSettings(72, 72, new PdfGray8RenderingSurface(100, 100));
            Assert.Throws<ArgumentException>(() => renderer.ConvertPageToImage(settings));
        }

        /// <summary>
        /// A non-isolated transparency group drawn on the 8-bit gray surface (the one the
        /// black-and-white printing renders into) starts from a copy of the page below it, so a
        /// black rectangle on the right half stays black.
        /// </summary>
        [Fact]
        public void Gray8GroupKeepsThePageBelowIt()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            page.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 50, 0, 50, 100);
            PdfFormXObject form = new PdfFormXObject(100, 100);
            form.TransparencyGroup = new PdfTransparencyGroup { Isolated = false };
            form.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 0, 0, 10, 10);
            page.Graphics.DrawFormXObject(form, 0, 0, 100, 100);

            PdfGray8RenderingSurface surface = new PdfGray8RenderingSurface(100, 100);
            new PdfPageRenderer(Reload(document)).ConvertPageToImage(new MemoryStream(), PdfPageImageFormat.Png, new PdfRendererSettings(72, 72, surface));

            Assert.Equal(0, surface.Bitmap[50 * 100 + 75]);
            Assert.Equal(255, surface.Bitmap[50 * 100 + 25]);
            Assert.Equal(0, surface.Bitmap[5 * 100 + 5]);
        }

        /// <summary>
        /// A half-transparent black fill rendered on an RGBA int surface with no background
        /// colour is flattened onto white: mid gray and opaque.
        /// </summary>
        [Fact]
        public void RgbaIntFlatteningMakesPartlyTransparentPixelsOpaque()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            page.Graphics.SetExtendedGraphicState(new PdfExtendedGraphicState { FillAlpha = 0.5 });
            page.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 0, 0, 100, 100);

            PdfRgbaIntRenderingSurface surface = new PdfRgbaIntRenderingSurface(100, 100);
            new PdfPageRenderer(Reload(document)).ConvertPageToImage(new MemoryStream(), PdfPageImageFormat.Png, new PdfRendererSettings(72, 72, surface));

            // R, G, B from the top byte down, alpha in the low byte.
            Assert.Equal(unchecked((int)0x808080FF), surface.Bitmap[50 * 100 + 50]);
        }
    }
}
