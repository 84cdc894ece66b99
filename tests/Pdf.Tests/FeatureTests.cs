/*
 * Each test builds content with the PDF library, saves it to a new path from PdfTestFiles.NewPath
 * and checks the result. Checks use external poppler-utils and qpdf runs through Run, reloading
 * the file, or reading object state in memory. Pixel checks render with pdftoppm at 72 dpi, so one
 * page point becomes one pixel, and they index the binary PPM from its end, so the length of the
 * PPM header never matters. The font and ICC profile are read from fixed system paths, so tests
 * that use them need those files installed.
 */
using System;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Standards;
using Mivoza.Pdf.Transforms;

namespace Pdf.Tests
{
    /// <summary>
    /// The image, flow document, PDF/A, annotation/form, extraction and transform jobs of the PDF
    /// library, checked with poppler-utils and qpdf.
    /// </summary>
    public class FeatureTests
    {
        // An 8x8 RGBA PNG (left half red, right half blue, top half half-transparent).
        private const string PngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAYAAADED76LAAAAHklEQVR4nGP4z8DQgIwZGP6jYvoo+I+M0bj/6aAAAFLzb6EeLKuAAAAAAElFTkSuQmCC";

        // A 16x16 baseline JPEG (left half red, right half blue).
        internal const string JpegBase64 = "/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/2wBDAQkJCQwLDBgNDRgyIRwhMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjL/wAARCAAQABADASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDi65CuvrkK+l8O/wDmJ/7c/wDbj6/jz/mH/wC3/wD20//Z";

        /// <summary>
        /// Absolute system paths: File.OpenRead and File.ReadAllBytes throw if the font or the
        /// profile is not installed there.
        /// </summary>
        private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private const string IccProfile = "/usr/share/color/icc/sRGB.icc";

        /// <summary>
        /// Only the tool's output is returned and the exit code is dropped. Callers judge success
        /// only by what the output contains.
        /// </summary>
        private static string Run(string tool, string arguments)
        {
            return PdfTestFiles.Run(tool, arguments).Output;
        }

        [Fact]
        public void PngAndJpegImagesAreDrawnOnAPage()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawImage(new PdfPngImage(new MemoryStream(Convert.FromBase64String(PngBase64))), 50, 50, 80, 80);
            page.Graphics.DrawImage(new PdfJpegImage(new MemoryStream(Convert.FromBase64String(JpegBase64))), 200, 50, 160, 160);
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfTestFiles.AssertValid(path);
            // Splitting on '\n' gives one pdfimages list row per element. The matches below rely
            // on the tool's column padding, such as "8     8  rgb" for width 8, height 8, colour
            // rgb.
            string[] lines = Run("pdfimages", "-list \"" + path + "\"").Split('\n');
            // page num type width height color comp bpc enc ...
            Assert.Contains(lines, l => l.Contains(" image ") && l.Contains("8     8  rgb") && l.Contains(" image "));
            // The PNG's alpha channel has to come out as a separate 8x8 gray soft mask beside the
            // RGB image.
            Assert.Contains(lines, l => l.Contains(" smask ") && l.Contains("8     8  gray"));
            // A "jpeg" entry in the encoding column means the JPEG data is embedded as DCT-coded
            // data rather than decoded to raw pixels.
            Assert.Contains(lines, l => l.Contains(" image ") && l.Contains("16    16  rgb") && l.Contains(" jpeg "));
        }

        [Fact]
        public void PalettedBmpWithAVersion5HeaderKeepsItsColours()
        {
            // A 2x1 8-bit BMP as image editors write it: 124-byte info header, then 256 palette
            // entries (0 red, 1 blue, as B G R 0), then the row: pixel 0, pixel 1, padding.
            byte[] bmp = new byte[14 + 124 + 256 * 4 + 4];
            // The sizes follow the BMP layout: a 14-byte file header, the 124-byte info header,
            // 1024 bytes of palette, and one row. That row holds 2 one-byte pixels padded to the
            // 4-byte row size BMP requires.
            BitConverter.GetBytes((short)0x4D42).CopyTo(bmp, 0);
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            // The pixel data offset is 14 + 124 + 1024 = 1162, which is the first byte after the
            // palette.
            BitConverter.GetBytes(14 + 124 + 256 * 4).CopyTo(bmp, 10);
            BitConverter.GetBytes(124).CopyTo(bmp, 14);
            // Width 2 at offset 18 and height 1 at offset 22, followed by 1 plane at offset 26 and
            // 8 bits per pixel at offset 28.
            BitConverter.GetBytes(2).CopyTo(bmp, 18);
            BitConverter.GetBytes(1).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)8).CopyTo(bmp, 28);
            BitConverter.GetBytes(0x73524742).CopyTo(bmp, 14 + 56);
            // Palette entries are stored as B G R 0. So entry 0's red byte is at palette start +
            // 2, and entry 1's blue byte is its first byte, at palette start + 4.
            bmp[14 + 124 + 2] = 255;
            bmp[14 + 124 + 4] = 255;
            // The row is the last 4 bytes. Pixel 0 at Length - 4 stays 0 (red), pixel 1 at Length
            // - 3 becomes 1 (blue), and the last two bytes are padding.
            bmp[bmp.Length - 3] = 1;
            string logo = Path.ChangeExtension(PdfTestFiles.NewPath(), ".bmp");
            File.WriteAllBytes(logo, bmp);

            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 200;
            page.Height = 100;
            page.Graphics.DrawImage(PdfImage.Load(logo), 0, 0, 200, 100);
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfTestFiles.AssertValid(path);
            string ppm = Path.ChangeExtension(path, null);
            // With -singlefile, pdftoppm writes to the given base name plus ".ppm". At 72 dpi the
            // 200x100 page renders as 200x100 pixels.
            Run("pdftoppm", "-r 72 -singlefile \"" + path + "\" \"" + ppm + "\"");
            byte[] image = File.ReadAllBytes(ppm + ".ppm");
            // The last 50 rows take 200 * 3 * 50 bytes, so row is the byte offset of row 50 of
            // 100, in the middle of the page. Each source pixel is stretched over 100 columns, so
            // column 50 must be red and column 150 blue.
            int row = image.Length - 200 * 3 * 50;
            Assert.Equal(new byte[] { 255, 0, 0 }, image[(row + 50 * 3)..(row + 50 * 3 + 3)]);
            Assert.Equal(new byte[] { 0, 0, 255 }, image[(row + 150 * 3)..(row + 150 * 3 + 3)]);
        }

        [Fact]
        public void FlowDocumentWithHeaderParagraphAndTableRunsOverTwoPages()
        {
            PdfFlowDocument flow = new PdfFlowDocument(new PdfFlowDocumentDefaults());
            PdfFlowDocumentHeader header = new PdfFlowDocumentHeader();
            header.Content.Add(new PdfFlowTextContent(Formatted("ECG report header", 10)));
            flow.HeadersFooters.MainHeader = header;

            flow.AddContent(new PdfFlowTextContent(Formatted("Resting ECG of the patient, recorded at rest.", 12)));
            PdfFlowTableContent table = new PdfFlowTableContent(2);
            // Eighty table rows are enough to overflow the first page. The assertions then need
            // the header repeated on page 2 and the last row (Lead 79, 790 uV) to land there.
            for (int i = 0; i < 80; i++)
            {
                table.Rows.Add(new PdfFlowTableRow("Lead " + i, (i * 10) + " uV"));
            }
            flow.AddContent(table);
            string path = PdfTestFiles.NewPath();
            flow.Save(path);

            PdfTestFiles.AssertValid(path);
            // pdfinfo pads the "Pages:" label to a fixed column, and the expected string includes
            // that padding.
            Assert.Contains("Pages:           2", PdfTestFiles.PdfInfo(path, null));
            // -f and -l limit extraction to one page, and "-" sends the text to standard output,
            // which Run returns. -layout keeps each table row's cells on one line.
            string first = Run("pdftotext", "-f 1 -l 1 -layout \"" + path + "\" -");
            string second = Run("pdftotext", "-f 2 -l 2 -layout \"" + path + "\" -");
            Assert.Contains("ECG report header", first);
            Assert.Contains("Resting ECG of the patient", first);
            Assert.Contains("Lead 0", first);
            Assert.Contains("ECG report header", second);
            Assert.Contains("Lead 79", second);
            Assert.Contains("790 uV", second);
        }

        /// <summary>
        /// Wraps a single Helvetica paragraph of the given size, used for both the header and the
        /// body text.
        /// </summary>
        private static PdfFormattedContent Formatted(string text, double size)
        {
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedParagraph(text, new PdfStandardFont(PdfStandardFontFace.Helvetica, size)));
            return content;
        }

        [Fact]
        public void DocumentSavedAsPdfA3aHasOutputIntentAndXmpMetadata()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "ECG";
            document.DocumentInformation.Author = "Cardiology";
            document.XmpMetadata = new PdfXmpMetadata();
            PdfIccColorSpace icc = new PdfIccColorSpace();
            icc.IccProfile = File.ReadAllBytes(IccProfile);
            PdfOutputIntent intent = new PdfOutputIntent();
            intent.Type = PdfOutputIntentType.PdfA;
            intent.Info = "sRGB IEC61966-2.1";
            intent.OutputConditionIdentifier = "Custom";
            intent.DestinationOutputProfile = icc;
            document.OutputIntents = new PdfOutputIntentCollection();
            document.OutputIntents.Add(intent);
            PdfPage page = document.Pages.Add();
            using (FileStream font = File.OpenRead(DejaVuSans))
            {
                // The text is drawn with a TrueType font loaded from a file rather than a standard
                // font, because PDF/A needs the font program embedded.
                page.Graphics.DrawString("Heart rate 72 bpm", new PdfUnicodeTrueTypeFont(font, 12, true), new PdfBrush(new PdfRgbColor(0, 0, 0)), 50, 50);
            }
            string path = PdfTestFiles.NewPath();
            using (FileStream output = File.Create(path))
            {
                PdfAFormatter.Save(document, output, PdfAFormat.PdfA3a);
            }

            PdfTestFiles.AssertValid(path);
            // pdfinfo -meta prints the XMP packet. Part 3 with conformance A is what PdfA3a has to
            // produce.
            string meta = Run("pdfinfo", "-meta \"" + path + "\"");
            Assert.Contains("<pdfaid:part>3</pdfaid:part>", meta);
            Assert.Contains("<pdfaid:conformance>A</pdfaid:conformance>", meta);
            Assert.Contains("ECG", meta);
            // --qdf with object streams disabled writes every object uncompressed and outside
            // object streams, so dictionary keys can be found as plain text in the output.
            string catalog = Run("qpdf", "--qdf --object-streams=disable \"" + path + "\" -");
            Assert.Contains("/GTS_PDFA1", catalog);
            Assert.Contains("/DestOutputProfile", catalog);
            Assert.Contains("/OutputIntents", catalog);
        }

        [Fact]
        public void LinkAnnotationAndFilledTextFieldAreReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfLinkAnnotation link = new PdfLinkAnnotation();
            // The annotation is added to the page before its rectangle and action are set. The
            // field's first widget is used as it is, without adding a new one.
            page.Annotations.Add(link);
            link.VisualRectangle = new PdfVisualRectangle(50, 50, 200, 20);
            link.Action = new PdfUriAction("https://example.org/ecg");
            PdfTextBoxField field = new PdfTextBoxField("patient");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 100, 200, 20);
            field.Text = "Jane Example";
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfTestFiles.AssertValid(path);
            PdfFixedDocument loaded = new PdfFixedDocument(path);
            PdfLinkAnnotation loadedLink = null;
            foreach (PdfAnnotation annotation in loaded.Pages[0].Annotations)
            {
                // The ?? keeps the first link annotation found and skips any other annotation
                // types on the page.
                loadedLink = loadedLink ?? annotation as PdfLinkAnnotation;
            }
            Assert.NotNull(loadedLink);
            Assert.Equal("https://example.org/ecg", (loadedLink.Action as PdfUriAction).URI);
            // The field is looked up by the name given to its constructor. A missing name or a
            // different field type makes loadedField null.
            PdfTextBoxField loadedField = loaded.Form.Fields["patient"] as PdfTextBoxField;
            Assert.NotNull(loadedField);
            Assert.Equal("Jane Example", loadedField.Text);
            // The widget's appearance shows the value.
            Assert.Contains("Jane Example", Run("pdftotext", "\"" + path + "\" -"));
        }

        /// <summary>The flash file name set on a new rich media annotation before its payload is kept.</summary>
        [Fact]
        public void RichMediaFileNameSetBeforeThePayloadIsKept()
        {
            PdfRichMediaAnnotation media = new PdfRichMediaAnnotation();

            // Here the name is set before any payload exists. The assertion expects only the last
            // path segment, "ecg.swf", to be kept.
            media.FlashFile = "clips/ecg.swf";
            media.FlashPayload = new byte[] { 1, 2, 3 };

            Assert.Equal("ecg.swf", media.FlashFile);
            Assert.Equal(new byte[] { 1, 2, 3 }, media.FlashPayload);
        }

        /// <summary>The flash file name set after the payload is read back from the saved file.</summary>
        [Fact]
        public void RichMediaFileNameIsReadBackFromTheSavedFile()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfRichMediaAnnotation media = new PdfRichMediaAnnotation();
            document.Pages.Add().Annotations.Add(media);
            // This is the opposite order from the previous test: payload first, then name. The
            // name is then checked after a save and load through a MemoryStream.
            media.FlashPayload = new byte[] { 1, 2, 3 };
            media.FlashFile = "ecg.swf";
            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            // ToArray copies the saved bytes into a new stream, so loading starts at position 0
            // without needing to rewind the first stream.
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(stream.ToArray()));

            Assert.Equal("ecg.swf", (loaded.Pages[0].Annotations[0] as PdfRichMediaAnnotation).FlashFile);
        }

        /// <summary>A new 3D background is white.</summary>
        [Fact]
        public void ANew3DBackgroundIsWhite()
        {
            // The Color of a freshly made background is compared as an (R, G, B) tuple against
            // white.
            PdfRgbColor color = new Pdf3DBackground().Color;

            Assert.Equal((255, 255, 255), (color.R, color.G, color.B));
        }

        /// <summary>An annotation is flattened onto a page whose /Contents is a single stream, not an array.</summary>
        [Fact]
        public void AnnotationIsFlattenedOntoAPageWithASingleContentStream()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // A new page's /Contents is expected to be an array. The array is replaced by its
            // first element, so flattening meets a single stream; if /Contents were not an array,
            // the cast gives null and the indexer throws.
            page.ContentStreamContainer["/Contents"] = (page.ContentStreamContainer["/Contents"] as PdfCosArray)[0];
            PdfSquareAnnotation square = new PdfSquareAnnotation();
            page.Annotations.Add(square);
            square.VisualRectangle = new PdfVisualRectangle(50, 50, 100, 100);

            square.Flatten();

            Assert.Empty(page.Annotations);
            string path = PdfTestFiles.NewPath();
            document.Save(path);
            PdfTestFiles.AssertValid(path);
        }

        /// <summary>An ink stroke holding an odd count of numbers (a trailing lone x) still gets an appearance.</summary>
        [Fact]
        public void InkStrokeWithAnOddCountOfNumbersGetsAnAppearance()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfInkAnnotation ink = new PdfInkAnnotation();
            page.Annotations.Add(ink);
            // One stroke of five numbers: two points (100, 100) and (150, 150), then a lone x of
            // 200. CreateAppearance has to cope with the unpaired number, and the saved file must
            // still validate.
            ink.CosDictionary["/InkList"] = new PdfCosArray(new PdfCosObject[] { new PdfCosArray(100, 100, 150, 150, 200) });

            ink.CreateAppearance(true);

            string path = PdfTestFiles.NewPath();
            document.Save(path);
            PdfTestFiles.AssertValid(path);
        }

        /// <summary>A loaded square annotation with no border effect is a plain square, not a cloud square.</summary>
        [Fact]
        public void LoadedSquareWithoutBorderEffectIsAPlainSquare()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Annotations.Add(new PdfSquareAnnotation());
            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(stream.ToArray()));

            // Assert.IsType requires the exact type, so loading the square as any subclass would
            // fail here.
            Assert.IsType<PdfSquareAnnotation>(loaded.Pages[0].Annotations[0]);
        }

        /// <summary>Clearing the strokes of an ink annotation also clears them from its appearance.</summary>
        [Fact]
        public void ClearedInkPointsAreNoLongerDrawn()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfInkAnnotation ink = new PdfInkAnnotation();
            document.Pages.Add().Annotations.Add(ink);
            // Setting Points gives the annotation an /AP normal appearance. Setting null again
            // must rebuild that appearance without the stroke.
            ink.Points = new PdfPoint[][] { new PdfPoint[] { new PdfPoint(100, 100), new PdfPoint(150, 150) } };

            ink.Points = null;

            PdfCosStream appearance = (ink.CosDictionary["/AP"] as PdfCosDictionary)["/N"] as PdfCosStream;
            // "S\n" is the stroke operator at the end of a line in the decoded content. Its
            // absence means nothing is stroked any more.
            Assert.DoesNotContain("S\n", new StreamReader(appearance.DecodedStream).ReadToEnd());
        }

        /// <summary>The appearance of a combo box with no selected item is closed (compressed) like any other.</summary>
        [Fact]
        public void ComboBoxWithoutSelectionClosesItsAppearance()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfComboBoxField combo = new PdfComboBoxField("lead");
            document.Pages.Add().Fields.Add(combo);

            // Setting the widget rectangle is the step that produces the /AP normal stream, even
            // though no item is selected.
            combo.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 100, 20);

            PdfCosStream appearance = (combo.Widgets[0].CosDictionary["/AP"] as PdfCosDictionary)["/N"] as PdfCosStream;
            Assert.Equal("/FlateDecode", appearance["/Filter"].ToString());
        }

        /// <summary>The current value of a radio group can be made its default value.</summary>
        [Fact]
        public void RadioGroupTakesItsCurrentValueAsDefault()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfRadioButtonField radio = new PdfRadioButtonField("rhythm");
            document.Pages.Add().Fields.Add(radio);
            PdfRadioButtonWidget widget = new PdfRadioButtonWidget();
            radio.Widgets.Add(widget);
            widget.ExportValue = "Sinus";
            // With this single widget checked, radio.Value is expected to be its export value
            // "Sinus". That value is then copied into DefaultValue.
            widget.Checked = true;

            radio.DefaultValue = radio.Value;

            Assert.Equal("Sinus", radio.DefaultValue);
        }

        /// <summary>Imported FDF data whose clear-flags (ClrFf) hold only the Required bit leaves a radio group's other flags as they were.</summary>
        [Fact]
        public void FdfClearFlagsChangeOnlyTheBitsTheyCarry()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfRadioButtonField radio = new PdfRadioButtonField("rhythm");
            page.Fields.Add(radio);
            radio.Required = true;
            // The FDF data targets the field by its /T name. ClrFf 2 clears field-flag bit 2,
            // which is Required in the standard field flags, and no other bit.
            string fdf = "%FDF-1.2\n1 0 obj\n<< /FDF << /Fields [ << /T (rhythm) /ClrFf 2 >> ] >> >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n";

            // After the import, Required must be cleared while ReadOnly and NoToggleToOff must
            // stay unset, so ClrFf must not turn on any bit it does not carry.
            document.Form.ImportData(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(fdf)), PdfFormDataFormat.FDF);

            Assert.False(radio.Required);
            Assert.False(radio.NoToggleToOff);
            Assert.False(radio.ReadOnly);
        }

        [Fact]
        public void TextIsExtractedFromAPageMadeByTheLibrary()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawString("QRS duration 96 ms", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 50, 50);
            using (FileStream font = File.OpenRead(DejaVuSans))
            {
                page.Graphics.DrawString("Ritmo sinusale è normale", new PdfUnicodeTrueTypeFont(font, 12, true), new PdfBrush(new PdfRgbColor(0, 0, 0)), 50, 80);
            }
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfFixedDocument loaded = new PdfFixedDocument(path);
            // The extractor has to decode both the standard Helvetica text and the Unicode
            // TrueType text, including the non-ASCII "è".
            string text = new PdfContentExtractor(loaded.Pages[0]).ExtractText();
            Assert.Contains("QRS duration 96 ms", text);
            Assert.Contains("Ritmo sinusale è normale", text);
        }

        /// <summary>A 16-bit RGB image (left red, right white) keeps its pixels when the page is converted to gray.</summary>
        [Fact]
        public void SixteenBitImageIsConvertedToGray()
        {
            // At 16 bits per component each pixel takes 6 bytes, with samples most significant
            // byte first. Pixel 0 is FFFF 0000 0000 (red) and pixel 1 is all FFFF (white).
            PdfRawImage picture = new PdfRawImage(new MemoryStream(new byte[] { 255, 255, 0, 0, 0, 0, 255, 255, 255, 255, 255, 255 }));
            picture.Width = 2;
            picture.Height = 1;
            picture.ColorSpace = new PdfRgbColorSpace();
            picture.BitsPerComponent = 16;
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 20;
            page.Height = 10;
            page.Graphics.DrawImage(picture, 0, 0, 20, 10);
            new PdfPageTransformer(page).ApplyTransform(new PdfConvertToGrayTransform());
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            string ppm = Path.ChangeExtension(path, null);
            Run("pdftoppm", "-r 72 -singlefile \"" + path + "\" \"" + ppm + "\"");
            byte[] image = File.ReadAllBytes(ppm + ".ppm");
            // 20 * 3 * 5 bytes are the last 5 of 10 rows, so row is the start of the middle row.
            // Column 5 falls on the red half and must become 54 gray; column 15 falls on the white
            // half and stays 255.
            int row = image.Length - 20 * 3 * 5;
            Assert.Equal(new byte[] { 54, 54, 54 }, image[(row + 5 * 3)..(row + 5 * 3 + 3)]);
            Assert.Equal(new byte[] { 255, 255, 255 }, image[(row + 15 * 3)..(row + 15 * 3 + 3)]);
        }

        /// <summary>An image with a soft mask keeps the mask when the page is converted to gray.</summary>
        [Fact]
        public void ImageConvertedToGrayKeepsItsSoftMask()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawImage(new PdfPngImage(new MemoryStream(Convert.FromBase64String(PngBase64))), 50, 50, 80, 80);
            // The PNG has an alpha channel. After conversion, pdfimages must list both the gray
            // image and its gray soft mask.
            new PdfPageTransformer(page).ApplyTransform(new PdfConvertToGrayTransform());
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            string[] lines = Run("pdfimages", "-list \"" + path + "\"").Split('\n');
            Assert.Contains(lines, l => l.Contains(" image ") && l.Contains("8     8  gray"));
            Assert.Contains(lines, l => l.Contains(" smask ") && l.Contains("8     8  gray"));
        }

        /// <summary>
        /// Red images become gray when their images are converted: one Flate-coded with a PNG
        /// predictor (DecodeParms), one with an indexed colour space.
        /// </summary>
        [Fact]
        public void PredictedAndIndexedImagesAreConvertedToGray()
        {
            // One row of two red pixels, led by the PNG filter byte 0 (none).
            PdfRawImage predicted = new PdfRawImage(new MemoryStream(new byte[] { 0, 255, 0, 0, 255, 0, 0 }));
            // The data is one row: PNG filter byte 0 followed by two RGB pixels of 255, 0, 0. The
            // DecodeParms give Predictor 15 (a PNG predictor), 3 colours and 2 columns, so each
            // row is read as a filter byte plus 6 sample bytes.
            predicted.Width = 2;
            predicted.Height = 1;
            predicted.ColorSpace = new PdfRgbColorSpace();
            predicted.BitsPerComponent = 8;
            PdfCosDictionary decodeParms = new PdfCosDictionary();
            decodeParms["/Predictor"] = new PdfCosNumber(15);
            decodeParms["/Colors"] = new PdfCosNumber(3);
            decodeParms["/Columns"] = new PdfCosNumber(2);
            predicted.CosDictionary["/DecodeParms"] = decodeParms;
            // Both pixels use palette index 0, and the palette has a single RGB entry, red.
            PdfRawImage indexed = new PdfRawImage(new MemoryStream(new byte[] { 0, 0 }));
            indexed.Width = 2;
            indexed.Height = 1;
            PdfIndexedColorSpace palette = new PdfIndexedColorSpace();
            palette.BaseColorSpace = new PdfRgbColorSpace();
            palette.ColorCount = 1;
            palette.ColorTable = new byte[] { 255, 0, 0 };
            indexed.ColorSpace = palette;
            indexed.BitsPerComponent = 8;
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 20;
            page.Height = 10;
            page.Graphics.DrawImage(predicted, 0, 0, 10, 10);
            page.Graphics.DrawImage(indexed, 10, 0, 10, 10);
            new PdfPageTransformer(page).ApplyTransform(new PdfConvertImagesToGrayTransform());
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            string ppm = Path.ChangeExtension(path, null);
            Run("pdftoppm", "-r 72 -singlefile \"" + path + "\" \"" + ppm + "\"");
            byte[] image = File.ReadAllBytes(ppm + ".ppm");
            int row = image.Length - 20 * 3 * 5;
            Assert.Equal(new byte[] { 54, 54, 54 }, image[(row + 5 * 3)..(row + 5 * 3 + 3)]);
            Assert.Equal(new byte[] { 54, 54, 54 }, image[(row + 15 * 3)..(row + 15 * 3 + 3)]);
        }

        [Fact]
        public void PageIsConvertedToGray()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // A red rectangle covers the whole 612x792 page, with a 4-point blue line across it at
            // y = 400. One page holds both a fill colour and a stroke colour.
            page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 0, 0, 612, 792);
            page.Graphics.DrawLine(new PdfPen(new PdfRgbColor(0, 0, 255), 4), 0, 400, 612, 400);
            new PdfPageTransformer(page).ApplyTransform(new PdfConvertToGrayTransform());
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfTestFiles.AssertValid(path);
            // The page's content streams, uncompressed.
            string content = Run("qpdf", "--qdf --object-streams=disable \"" + path + "\" -");
            // With no rg or RG operators and no /DeviceRGB left, every colour must have been
            // rewritten through the /DeviceGray cs and CS operators checked next.
            Assert.DoesNotContain(" rg\n", content);
            Assert.DoesNotContain(" RG\n", content);
            Assert.DoesNotContain("/DeviceRGB", content);
            Assert.Contains("/DeviceGray cs", content);
            Assert.Contains("/DeviceGray CS", content);
            // The page renders in shades of gray only: red becomes a mid gray.
            string ppm = Path.ChangeExtension(path, null);
            // At 10 dpi the 612-point page is about 85 pixels wide, so the last 3 * 10 bytes are
            // the last ten pixels of the bottom row, which lies in the red fill.
            Run("pdftoppm", "-r 10 -singlefile \"" + path + "\" \"" + ppm + "\"");
            byte[] image = File.ReadAllBytes(ppm + ".ppm");
            int start = image.Length - 3 * 10;
            // The red fill must turn into a mid gray between 40 and 80. The loop then requires R,
            // G and B to be equal for each of the ten sampled pixels.
            Assert.InRange(image[start], 40, 80);
            for (int i = start; i < image.Length; i += 3)
            {
                Assert.Equal(image[i], image[i + 1]);
                Assert.Equal(image[i], image[i + 2]);
            }
        }
    }
}
