/*
 * Draws the fixed parts of a report page: a footer with the page number and an optional image read
 * from a folder, and a one-line short header. The footer has two overloads, one for a
 * System.Drawing Graphics and one for a Mivoza PdfPage. Both read the footer image name from
 * CustomReportXML and lowercase it in place, which changes the stored name for later calls. Only
 * the Graphics overload sets CustomReportFooter, and the PdfPage overload reads it as the image
 * height. The short header puts patient identity in the left half and, in the right half, a time
 * range worked out from exam start, print speed and page number, followed by heart-rate figures.
 */
namespace Cyrinor.PDF
{
    using static Cyrinor.PDF.PDFCore;
    using NLog;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using Mivoza.Pdf;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Graphics.FormattedContent;

    /// <summary>
    /// Class PDFSettings.
    /// </summary>
    internal partial class PDFSettings
    {
        #region Methods

        /// <summary>
        /// Draws the custom report footer.
        /// </summary>
        /// <param name="xGraphics">The x graphics.</param>
        /// <param name="path">The path.</param>
        /// <param name="size">The size.</param>
        /// <param name="print">The print.</param>
        /// <param name="fontNormal">The font normal.</param>
        private void DrawCustomReportFooter(Graphics xGraphics, string path, RectangleF size, PDFPrint print, Font fontNormal)
        {
            // Footer band height is 15 mm converted with print.PixeXlmm; at 4 pixels per
            // millimetre this gives 60, which sizes the footer image here and in the PdfPage
            // overload.
            CustomReportFooter = (float)(15 * print.PixeXlmm); /*Pixel for Millimeters*/
            FontStyle newStyle;
            if (CustomReportXML.stringcustom2.underlined)
            {
                // XOR toggles the Underline bit rather than forcing it on. A configured Bold (1)
                // becomes Bold|Underline (5), but a style that already has Underline loses it.
                newStyle = (FontStyle)CustomReportXML.stringcustom8.type ^ FontStyle.Underline; /*EXOR Operator*/
            }
            else
            {
                newStyle = (FontStyle)CustomReportXML.stringcustom8.type;
            }

            string sPageNumber = GetPageNumberString(print.DocumentPages);

            // The measured height is kept after the font is disposed, because the image below is
            // placed just above the page number text.
            SizeF sMeasure = new SizeF();
            using (Font fontPageNumber = new Font(fontNormal.FontFamily, (float)CustomReportXML.stringcustom8.FontHeight, newStyle))
            {
                if (string.IsNullOrEmpty(sPageNumber) == false)
                {
                    sMeasure = xGraphics.MeasureString(sPageNumber, fontPageNumber);
                    // X is half the width, so the text starts at the centre rather than being
                    // centred on it. Y puts the text's bottom edge at the bottom of size.
                    xGraphics.DrawString(sPageNumber, fontPageNumber, new SolidBrush(Color.Black), size.Width / 2, size.Height - sMeasure.Height);
                }
                else
                {
                    // With no page number text, "Page" is measured instead, so the image keeps the
                    // same gap above the page bottom.
                    sMeasure = xGraphics.MeasureString("Page", fontPageNumber);
                }
            }

            if (File.Exists(Path.Combine(path, CustomReportXML.ImageFooter)))
            {
                using (FileStream stream = new FileStream(Path.Combine(path, CustomReportXML.ImageFooter), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Lowercasing writes back into the shared CustomReportXML setting. This
                    // overload does not test the extension, because System.Drawing detects the
                    // format from the stream.
                    CustomReportXML.ImageFooter = CustomReportXML.ImageFooter.ToLower();
                    try
                    {
                        System.Drawing.Image imagefooter = System.Drawing.Image.FromStream(stream);
                        // Y is height minus band minus text height; with height 1100, band 60 and
                        // text 14 the image top is at 1026. The width argument is size.Width minus
                        // MarginsRight.
                        xGraphics.DrawImage(imagefooter, MarginsLeft, size.Height - CustomReportFooter - sMeasure.Height, size.Width - MarginsRight, CustomReportFooter);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // An image that cannot be decoded is only logged, so the page keeps its
                        // page number without a footer image.
                        myLogger.Warn(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the custom report footer.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="path">The path.</param>
        /// <param name="size">The size.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="streamFont">The stream font.</param>
        private void DrawCustomReportFooter(PdfPage page, string path, RectangleF size, int pageNumber, PdfFont streamFont)
        {
            // Unlike the Graphics overload, this one draws the image first and the page number
            // afterwards, and uses CustomReportFooter as set elsewhere.
            if (File.Exists(Path.Combine(path, CustomReportXML.ImageFooter)))
            {
                using (FileStream stream = new FileStream(Path.Combine(path, CustomReportXML.ImageFooter), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    CustomReportXML.ImageFooter = CustomReportXML.ImageFooter.ToLower();
                    // The decoder is chosen by file extension. Because the name was lowercased,
                    // "Footer.JPG" matches here, while any other extension draws no image.
                    if (CustomReportXML.ImageFooter.EndsWith(".jpg"))
                    {
                        try
                        {
                            PdfJpegImage footerImage = new PdfJpegImage(stream);
                            // The image's bottom edge meets the bottom of the content area,
                            // MarginsTop plus size.Height, and spans the full size.Width.
                            page.Graphics.DrawImage(footerImage, MarginsLeft, MarginsTop + size.Height - CustomReportFooter, size.Width, CustomReportFooter);
                        }
                        catch (Exception ex)
                        {
                            myLogger.Warn(ex);
                        }
                    }

                    if (CustomReportXML.ImageFooter.EndsWith(".png"))
                    {
                        try
                        {
                            PdfPngImage footerImage = new PdfPngImage(stream);
                            page.Graphics.DrawImage(footerImage, MarginsLeft, MarginsTop + size.Height - CustomReportFooter, size.Width, CustomReportFooter);
                        }
                        catch (Exception ex)
                        {
                            myLogger.Warn(ex);
                        }
                    }

                    // Both TIFF spellings map to the same decoder.
                    if (CustomReportXML.ImageFooter.EndsWith(".tiff") || CustomReportXML.ImageFooter.EndsWith(".tif"))
                    {
                        try
                        {
                            PdfTiffImage footerImage = new PdfTiffImage(stream);
                            page.Graphics.DrawImage(footerImage, MarginsLeft, MarginsTop + size.Height - CustomReportFooter, size.Width, CustomReportFooter);
                        }
                        catch (Exception ex)
                        {
                            myLogger.Warn(ex);
                        }
                    }
                }
            }

            // The six leading spaces are part of the centred string, so the visible number sits a
            // little right of the page centre.
            string sPageNumber = string.Format("      {0}", GetPageNumberString(pageNumber));
            PdfBrush fillBrush = new PdfBrush(PdfRgbColor.Black);
            // A thin 0.1 pen strokes the glyph outlines as well as filling them.
            PdfStringAppearanceOptions textStyle = new PdfStringAppearanceOptions(streamFont, new PdfPen(PdfRgbColor.Black, 0.1), fillBrush);
            PdfStringLayoutOptions stringFormat = new PdfStringLayoutOptions();
            stringFormat.HorizontalAlign = PdfStringHorizontalAlign.Center;
            stringFormat.X = page.Width / 2;
            // The baseline sits six font sizes above the page bottom. The size is truncated first,
            // so a 8.5 pt font gives page.Height minus 48.
            stringFormat.Y = page.Height - 6 * (int)streamFont.Size;
            page.Graphics.DrawString(sPageNumber, textStyle, stringFormat);
        }

        /// <summary>
        /// Prints the short header.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="size">The size.</param>
        /// <param name="PdfData">The PDF data.</param>
        /// <param name="font">The font.</param>
        /// <param name="boldFont">The bold font.</param>
        /// <param name="fontsmall">The fontsmall.</param>
        /// <param name="sizeOfLogo">The size of logo.</param>
        /// <param name="PageNumber">The page number.</param>
        private void PrintShortHeader(PdfPage page, RectangleF size, Pdf_PatientData PdfData, PdfFont font, PdfFont boldFont, PdfFont fontsmall, RectangleF sizeOfLogo, int PageNumber)
        {
            // Two paragraphs are drawn side by side, each in half of size, one aligned left and
            // one aligned right.
            PdfFormattedParagraph ParagraphLeft = new PdfFormattedParagraph();
            PdfFormattedParagraph ParagraphRight = new PdfFormattedParagraph();

            ParagraphLeft.LineSpacingMode = PdfFormattedParagraphLineSpacing.Multiple;
            // Line spacing below 1 keeps wrapped header lines tighter than normal.
            ParagraphLeft.LineSpacing = 0.85;
            ParagraphLeft.SpacingAfter = 0.0;
            ParagraphLeft.HorizontalAlign = PdfStringHorizontalAlign.Left;

            ParagraphRight.LineSpacingMode = PdfFormattedParagraphLineSpacing.Multiple;
            ParagraphRight.LineSpacing = 0.85;
            ParagraphRight.SpacingAfter = 0.0;
            ParagraphRight.HorizontalAlign = PdfStringHorizontalAlign.Right;

            // A null OffSetHeader means the header starts at the top, Y 0. The right rectangle
            // starts where the left one ends, at size.X plus half the width.
            RectangleF sizePatient = new RectangleF(size.X, (Settings.OffSetHeader == null) ? 0 : Settings.OffSetHeader.Value, size.Width / 2, size.Height);
            RectangleF sizeDateTime = new RectangleF(size.X + sizePatient.Width, sizePatient.Y, size.Width / 2, size.Height);

            string text = string.Empty;
            // The name is left out only when RemoveEmptyFields is on and both names are empty.
            // Otherwise it is written as "Last, First" followed by five spaces, even if a name is
            // blank.
            if (Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && (PdfData.LastName != string.Empty || PdfData.FirstName != string.Empty)))
            {
                text = PdfData.LastName + ", " + PdfData.FirstName + new string(' ', 5);
            }

            text = text + PdfData.Id;
            // The second id is added after one space, and only when it is non-null and non-empty.
            if (PdfData.Id2 != null && PdfData.Id2.Length > 0)
            {
                text = text + new string(' ', 1) + PdfData.Id2;
            }

            ParagraphLeft.Blocks.Add(new PdfFormattedTextBlock(text, boldFont));

            text = string.Empty;
            // Only the first exam timestamp is used, and the sequence must not be empty. Without a
            // value, the right block holds only the heart-rate part, which then begins with a
            // space.
            if (PdfData.ExamDateTime.First().HasValue == true)
            {
                DateTime? dateExam = PdfData.ExamDateTime.First();
                // Each speed adds a fixed step per page number. At speed25mms page 2 adds 20,000
                // ms, and at speed5mms it adds 100,000 ms. REST output and a null Speed keep the
                // exam start.
                if (Settings.IsRestOutput == false)
                {
                    switch (Settings.Speed)
                    {
                        case PrintSpeed.speed50mms:
                            dateExam = dateExam.Value.AddMilliseconds(5000 * PageNumber);
                            break;
                        case PrintSpeed.speed25mms:
                            dateExam = dateExam.Value.AddMilliseconds(10000 * PageNumber);
                            break;
                        case PrintSpeed.speed10mms:
                            dateExam = dateExam.Value.AddMilliseconds(25000 * PageNumber);
                            break;
                        case PrintSpeed.speed5mms:
                            dateExam = dateExam.Value.AddMilliseconds(50000 * PageNumber);
                            break;
                    }
                }

                text = Token.DateEnc(dateExam, true, Settings.ShowSecondsInTimestamp.Value);
                // An end time is added only for non-REST output with a layout other than _1x1 and
                // a set Speed. It is the shifted start plus one step, joined by a hyphen, for
                // example start+20 s to start+30 s at speed25mms.
                if (Settings.IsRestOutput == false && Settings.LayoutName != LeadView._1x1 && Settings.Speed != null)
                {
                    switch (Settings.Speed)
                    {
                        case PrintSpeed.speed50mms:
                            dateExam = dateExam.Value.AddMilliseconds(5000);
                            text = text + "-" + Token.DateEnc(dateExam, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                        case PrintSpeed.speed25mms:
                            dateExam = dateExam.Value.AddMilliseconds(10000);
                            text = text + "-" + Token.DateEnc(dateExam, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                        case PrintSpeed.speed10mms:
                            dateExam = dateExam.Value.AddMilliseconds(25000);
                            text = text + "-" + Token.DateEnc(dateExam, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                        case PrintSpeed.speed5mms:
                            dateExam = dateExam.Value.AddMilliseconds(50000);
                            text = text + "-" + Token.DateEnc(dateExam, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                    }
                }
            }

            // Heart rate and average RR are written as "HR/AvgRR bpm/ms". The second argument of
            // each lookup gives the text used if no localized string is found.
            text = text + " " + PdfData.HR + "/" + PdfData.AvgRR + " " + GetLocalizedString(StringtoLocalize.bpm, "bpm") + "/" + GetLocalizedString(StringtoLocalize.ms, "ms");
            ParagraphRight.Blocks.Add(new PdfFormattedTextBlock(text, boldFont));

            PdfFormattedContent formattedContentLeft = new PdfFormattedContent();
            formattedContentLeft.Paragraphs.Add(ParagraphLeft);
            page.Graphics.DrawFormattedContent(formattedContentLeft, sizePatient.Left, sizePatient.Top, sizePatient.Width, sizePatient.Height);
            // The variable is reused for a new content object, so the right paragraph is drawn on
            // its own in the right half.
            formattedContentLeft = new PdfFormattedContent();
            formattedContentLeft.Paragraphs.Add(ParagraphRight);
            page.Graphics.DrawFormattedContent(formattedContentLeft, sizeDateTime.Left, sizeDateTime.Top, sizeDateTime.Width, sizeDateTime.Height);
        }
        #endregion Methods
    }
}
