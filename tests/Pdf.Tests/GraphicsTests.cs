using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Pdf.Tests
{
    /// <summary>
    /// The drawing jobs of the library: vector graphics, text in standard and embedded fonts,
    /// formatted text laid out in a box; checked with Debian's poppler-utils.
    /// </summary>
    public class GraphicsTests
    {
        private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private static string Run(string tool, string arguments)
        {
            return PdfTestFiles.Run(tool, arguments).Output;
        }

        private static string Save(PdfFixedDocument document)
        {
            string path = PdfTestFiles.NewPath();
            document.Save(path);
            PdfTestFiles.AssertValid(path);
            return path;
        }

        /// <summary>
        /// Renders the first page at 72 dpi (one pixel per point) and returns a pixel reader.
        /// </summary>
        private static Func<int, int, (int R, int G, int B)> Render(string path)
        {
            string prefix = Path.Combine(Path.GetTempPath(), "render-" + Guid.NewGuid().ToString("N"));
            Run("pdftoppm", "-r 72 -f 1 -l 1 -singlefile \"" + path + "\" \"" + prefix + "\"");
            byte[] ppm = File.ReadAllBytes(prefix + ".ppm");
            int position = 0;
            string[] header = new string[4];
            for (int i = 0; i < 4; i++)
            {
                while (char.IsWhiteSpace((char)ppm[position])) position++;
                int start = position;
                while (!char.IsWhiteSpace((char)ppm[position])) position++;
                header[i] = System.Text.Encoding.ASCII.GetString(ppm, start, position - start);
            }
            int width = int.Parse(header[1]);
            int data = position + 1;
            return (x, y) => (ppm[data + 3 * (y * width + x)], ppm[data + 3 * (y * width + x) + 1], ppm[data + 3 * (y * width + x) + 2]);
        }

        /// <summary>
        /// The text lines pdftotext finds, with their boxes (xMin, yMin, xMax, yMax) and words.
        /// </summary>
        private static (double[] Box, string Text)[] Lines(string path)
        {
            string xml = Run("pdftotext", "-bbox-layout \"" + path + "\" -");
            return Regex.Matches(xml, "<line xMin=\"([^\"]+)\" yMin=\"([^\"]+)\" xMax=\"([^\"]+)\" yMax=\"([^\"]+)\">(.*?)</line>", RegexOptions.Singleline)
                .Cast<Match>()
                .Select(m => (Enumerable.Range(1, 4).Select(i => double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray(),
                    string.Join(" ", Regex.Matches(m.Groups[5].Value, ">([^<]+)</word>").Cast<Match>().Select(w => w.Groups[1].Value))))
                .ToArray();
        }

        /// <summary>A copy of a pattern pen draws the pattern like the pen it was copied from.</summary>
        [Fact]
        public void ACopiedPatternPenDrawsItsPattern()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfColoredTilingPattern pattern = new PdfColoredTilingPattern(10, 10);
            pattern.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 0, 0, 10, 10);
            PdfPatternPen pen = new PdfPatternPen(new PdfPatternColor(new PdfPatternColorSpace(pattern)), 20);
            page.Graphics.DrawLine(new PdfPatternPen(pen), 50, 50, 300, 50);

            Assert.Equal((255, 0, 0), Render(Save(document))(175, 50));
        }

        /// <summary>A definition used twice, first moved by a transform, is drawn the second time where it is defined.</summary>
        [Fact]
        public void ASecondUseOfADefinitionDoesNotTakeTheTransformOfTheFirst()
        {
            string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"200\" height=\"100\">"
                + "<defs><rect id=\"r\" width=\"50\" height=\"50\" fill=\"red\"/></defs>"
                + "<use xlink:href=\"#r\" transform=\"translate(100,0)\"/><use xlink:href=\"#r\"/></svg>";
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawFormXObject(new PdfSvgDrawing(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(svg))), 0, 0, 200, 100);

            var pixel = Render(Save(document));
            Assert.Equal((255, 0, 0), pixel(125, 25));
            Assert.Equal((255, 0, 0), pixel(25, 25));
        }

        [Fact]
        public void LinesRectanglesAndPathsAreDrawnWithPensAndBrushesInRgb()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfPen red = new PdfPen(new PdfRgbColor(255, 0, 0), 4);
            page.Graphics.DrawLine(red, 50, 50, 300, 50);
            page.Graphics.DrawRectangle(red, new PdfBrush(new PdfRgbColor(0, 0, 255)), 50, 100, 200, 100);
            PdfPath triangle = new PdfPath();
            triangle.StartSubpath(300, 100);
            triangle.AddLineTo(400, 100);
            triangle.AddLineTo(350, 200);
            triangle.CloseSubpath();
            page.Graphics.DrawPath(new PdfBrush(new PdfRgbColor(0, 255, 0)), triangle);

            var pixel = Render(Save(document));
            // Coordinates run from the top-left corner of the page, y downwards.
            Assert.Equal((255, 0, 0), pixel(175, 50));
            Assert.Equal((255, 0, 0), pixel(50, 150));
            Assert.Equal((0, 0, 255), pixel(150, 150));
            Assert.Equal((0, 255, 0), pixel(350, 150));
            Assert.Equal((255, 255, 255), pixel(380, 180));
            Assert.Equal((255, 255, 255), pixel(150, 742));
        }

        [Fact]
        public void TextInAStandardFontIsWrittenWithoutEmbedding()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawString("Heart rate 72 bpm – “normal”", new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12), new PdfBrush(PdfRgbColor.Black), 40, 60);
            string path = Save(document);

            string fonts = Run("pdffonts", "\"" + path + "\"");
            Assert.Matches(@"Helvetica-Bold\s+Type 1\s+WinAnsi\s+no\s+no", fonts);
            var line = Assert.Single(Lines(path));
            // Characters of WinAnsiEncoding beyond Latin-1 (dash, curly quotes) keep their codes.
            Assert.Equal("Heart rate 72 bpm – “normal”", line.Text);
            // The text starts at x and hangs from y, as wide as the standard metrics make it.
            Assert.InRange(line.Box[0], 39.5, 40.5);
            Assert.InRange(line.Box[1], 59, 63);
            Assert.InRange(line.Box[2] - line.Box[0], 150, 175);
        }

        [Fact]
        public void TextInAnEmbeddedTrueTypeFontKeepsItsLettersAndOnlyTheUsedGlyphs()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfUnicodeTrueTypeFont font;
            using (FileStream stream = File.OpenRead(DejaVuSans))
            {
                font = new PdfUnicodeTrueTypeFont(stream, 14, true);
            }
            page.Graphics.DrawString("Grüße Привет Ωμέγα", font, new PdfBrush(PdfRgbColor.Black), 50, 100);
            string path = Save(document);

            string fonts = Run("pdffonts", "\"" + path + "\"");
            Assert.Matches(@"[A-Z]{6}\+DejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", fonts);
            Assert.Equal("Grüße Привет Ωμέγα", Assert.Single(Lines(path)).Text);
            // A subset: the whole document is far smaller than the font file.
            Assert.True(new FileInfo(path).Length < new FileInfo(DejaVuSans).Length / 5);
        }

        /// <summary>The outline of a glyph of a font with 1000 units per em (not 2048) is scaled by its em.</summary>
        [Fact]
        public void GlyphOutlineIsScaledByTheUnitsPerEmOfItsFont()
        {
            PdfUnicodeTrueTypeFont font;
            using (FileStream stream = File.OpenRead("/usr/share/fonts/truetype/dejavu/DejaVuMathTeXGyre.ttf"))
            {
                font = new PdfUnicodeTrueTypeFont(stream, 10, false);
            }
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // 1000 units become 100 points, y upwards from the baseline at y = 200.
            page.Graphics.TranslateTransform(100, 200);
            page.Graphics.ScaleTransform(0.1, -0.1);
            page.Graphics.DrawPath(new PdfBrush(PdfRgbColor.Black), font.GetGlyphOutline('I'));

            // The stem of the I (x 55 to 340, 729 units high) reaches 60 points above the baseline.
            Assert.Equal((0, 0, 0), Render(Save(document))(120, 140));
        }

        private static PdfFormattedContent Paragraph(string text, PdfStringHorizontalAlign align)
        {
            PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
            paragraph.HorizontalAlign = align;
            paragraph.Blocks.Add(new PdfFormattedTextBlock(text, new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)));
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraph);
            return content;
        }

        private const string Sentence = "The recording shows a regular sinus rhythm with normal axis and no acute changes";

        [Fact]
        public void AFormattedParagraphWrapsInsideItsRectangleWithItsAlignment()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfFormattedContent right = Paragraph(Sentence, PdfStringHorizontalAlign.Right);
            page.Graphics.DrawFormattedContent(right, 100, 100, 200, 300);
            PdfFormattedContent justified = Paragraph(Sentence, PdfStringHorizontalAlign.Justified);
            page.Graphics.DrawFormattedContent(justified, 100, 400, 200, 300);
            var lines = Lines(Save(document));

            var rightLines = lines.Where(l => l.Box[1] < 400).ToArray();
            var justifiedLines = lines.Where(l => l.Box[1] >= 400).ToArray();
            Assert.True(rightLines.Length >= 3);
            Assert.Equal(Sentence, string.Join(" ", rightLines.Select(l => l.Text)));
            Assert.Equal(Sentence, string.Join(" ", justifiedLines.Select(l => l.Text)));
            // Right aligned: every line ends at the right edge; justified: all lines but the last
            // fill the width, the last one is left aligned.
            Assert.All(rightLines, l => Assert.InRange(l.Box[2], 299, 300.5));
            Assert.All(rightLines, l => Assert.True(l.Box[0] >= 100));
            Assert.All(justifiedLines.Take(justifiedLines.Length - 1), l => Assert.InRange(l.Box[2] - l.Box[0], 198, 200.5));
            Assert.InRange(justifiedLines.Last().Box[0], 99.5, 100.5);
            Assert.True(justifiedLines.Last().Box[2] < 299);
            // Lines follow each other one line height (the font size) apart, from the top of the box.
            Assert.InRange(rightLines[1].Box[1] - rightLines[0].Box[1], 11.5, 12.5);
            Assert.Equal(12.0 * rightLines.Length, right.Height, 3);
        }

        [Fact]
        public void SplittingByABoxTakesTheLinesThatFitAndKeepsTheRest()
        {
            PdfFormattedContent content = Paragraph(Sentence, PdfStringHorizontalAlign.Left);
            PdfFormattedContent first = content.SplitByBox(200, 30);

            Assert.Equal(24.0, first.Height, 3);
            Assert.True(content.Height > 0);
            PdfFormattedContent rest = content.SplitByBox(200, 1000);
            Assert.Equal(0.0, content.Height, 3);
            Assert.Equal(Sentence, (first.ToString() + " " + rest.ToString()).Replace("  ", " ").Trim());
            Assert.Null(Paragraph(Sentence, PdfStringHorizontalAlign.Left).SplitByBox(200, 5));
        }

        /// <summary>
        /// A path of a triangle whose slanted edge is wider than 16384 pixels (a long strip
        /// rendered at a high resolution) and a square at its right end is filled inside the two
        /// only: the gap between the edge and the square stays white.
        /// </summary>
        [Fact]
        public void AFilledPathWithAnEdgeWiderThan16384PixelsEndsAtThatEdge()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 2000;
            page.Height = 10;
            PdfPath triangle = new PdfPath();
            triangle.StartSubpath(0, 0);
            triangle.AddLineTo(2000, 10);
            triangle.AddLineTo(0, 10);
            triangle.CloseSubpath();
            triangle.AddRectangle(1900, 0, 80, 10);
            page.Graphics.DrawPath(new PdfBrush(PdfRgbColor.Black), triangle);
            PdfPageRenderer renderer = new PdfPageRenderer(RenderingTests.Reload(document));
            // 2000 x 10 points at 720 dpi are 20000 x 100 pixels.
            PdfGray8RenderingSurface surface = renderer.CreateRenderingSurface<PdfGray8RenderingSurface>(720, 720);
            renderer.ConvertPageToImage(new PdfRendererSettings(720, 720, surface));

            Assert.Equal(20000, surface.Width);
            byte[] row = new byte[surface.Width];
            surface.ReadProcessedImageLine(50, row, 0, row.Length);
            // Halfway down the edge is at x = 10000: black before it, white after it up to the
            // square at x = 19000.
            Assert.True(row[5000] < 64, "below the edge");
            Assert.True(row[15000] > 192, "above the edge");
            Assert.True(row[19400] < 64, "square");
        }
    }
}
