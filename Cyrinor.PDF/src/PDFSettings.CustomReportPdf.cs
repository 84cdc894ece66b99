/*
 * Builds a custom report from the CustomReportXML settings and one patient's Pdf_PatientData,
 * unless an HTML template applies, in which case it hands everything to the HTML method. It draws
 * an optional logo and header image, then a centered block of six configured strings beside the
 * logo. Below that comes a left-aligned patient block: confirmation date, demographics, history,
 * reason for study and interpretation. While the patient block has text left, the footer is drawn
 * and a new page is added. A right-aligned confirmation block, a last configured string and the
 * footer then go on whichever page is current at the end. The shared fontregular and fontbold
 * objects are resized and underlined in place for every block, so their starting values are saved
 * first and put back before the final footer.
 */
using System;
using System.Drawing;
using Cyrinor.ECGXmlLibrary;
using Cyrinor.PDF_I18N;
using NLog;
using static Cyrinor.PDF.PDFCore;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.Text;

namespace Cyrinor.PDF
{
    internal partial class PDFSettings
    {
        #region Custom Report

        #region Portrait
        /// <summary>
        /// page and pagenumber are reassigned when the patient text runs over, but only inside this
        /// method; the caller keeps its own page reference and number. paperDimension is only
        /// passed on to the HTML path, and continuation pages use sizes built inside the loop
        /// below.
        /// </summary>
        private void PrintCustomReport(PdfFixedDocument document, PdfPage page, int pagenumber, int PageTotal, System.Drawing.RectangleF size, Pdf_PatientData PdfData, PdfFont fontregular, PdfFont fontbold, bool SupportsColor, PDFPaperDimension paperDimension)
        {
            myLogger.Info(LOG_BEGIN);
            // Runs before the IsCustomReportHtml test below, which alone decides between the HTML
            // path and the layout drawn in this method.
            CheckFileCustomReportPresent();
            if (IsCustomReportHtml) //if custom report html exist -> we use html to pdf method
            {
                PrintCustomReportHTML(document, page, pagenumber, PageTotal, size, PdfData, fontregular, fontbold, SupportsColor, paperDimension);
                // Returning here happens before any font property or MarginsTop is changed, so the
                // HTML path needs no restoring.
                return;
            }
            // Both sizes start at 0x0 and stay so when an image file is missing, has an
            // unsupported extension or fails to load. The text layout then takes the full width or
            // adds no header height.
            PdfSize LogoImageSize = new PdfSize(0, 0);
            PdfSize ImageHeaderSize = new PdfSize(0, 0);

            //salvo stato di default di tutti parametri che cambiano per dopo
            bool fontbold_bold = fontregular.Bold;
            // The fontbold_ names hold fontregular's values. For fontbold only Size and Underline
            // are saved, as those are the only fontbold properties set below. Both fonts are
            // changed in place for every block, so all of these are written back at the end.
            bool fontbold_italic = fontregular.Italic;
            double fontbold_size = fontregular.Size;
            bool fontbold_underline = fontregular.Underline;
            bool fontbold_Strikethrough = fontregular.Strikethrough;
            double fontbold_StrikethroughOffset = fontregular.StrikethroughOffset;
            PdfTextRenderingMode fontbold_TextRenderingMode = fontregular.TextRenderingMode;
            double fontboldSavedSize = fontbold.Size;
            bool fontboldSavedUnderline = fontbold.Underline;

            //if logo exist
            string path = System.IO.Path.Combine(XmlConfigurationPath, CustomReportXML.ImageLogo);

            if (System.IO.File.Exists(path))
            {
                // The stream is opened for reading with FileShare.Read and is disposed when the
                // using block ends, after the image has been drawn from it.
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    // Lowercasing makes the extension tests case-insensitive. It happens after the
                    // path is built and it changes the stored CustomReportXML.ImageLogo itself.
                    // Only .jpg, .png, .tif and .tiff are drawn; any other extension, .jpeg
                    // included, leaves LogoImageSize at 0x0.
                    CustomReportXML.ImageLogo = CustomReportXML.ImageLogo.ToLower();
                    if (CustomReportXML.ImageLogo.EndsWith(".jpg"))
                    {
                        try
                        {
                            PdfJpegImage ImageLogo = new PdfJpegImage(fileStream);
                            // Drawn at the top-left margins with width 90. The returned size, not
                            // the file's pixel size, becomes LogoImageSize. It later gives both
                            // the left offset of the custom strings box and a lower bound for the
                            // space above the patient block.
                            LogoImageSize = page.Graphics.DrawImage(ImageLogo, MarginsLeft, MarginsTop, 90, 0);
                        } 
                        catch (Exception ex) 
                        {
                            // A decoding or drawing failure is only logged; the report goes on
                            // without the logo and with LogoImageSize at 0x0.
                            myLogger.Warn(ex);
                        }
                    }
                    else if (CustomReportXML.ImageLogo.EndsWith(".png"))
                    {
                        try
                        {
                            PdfPngImage ImageLogo = new PdfPngImage(fileStream);
                            LogoImageSize = page.Graphics.DrawImage(ImageLogo, MarginsLeft, MarginsTop, 90, 0);
                        } 
                        catch (Exception ex) 
                        {
                            myLogger.Warn(ex);
                        }
                    }
                    else if (CustomReportXML.ImageLogo.EndsWith(".tif") || CustomReportXML.ImageLogo.EndsWith(".tiff"))
                    {
                        try
                        {
                            PdfTiffImage ImageLogo = new PdfTiffImage(fileStream);
                            LogoImageSize = page.Graphics.DrawImage(ImageLogo, MarginsLeft, MarginsTop, 90, 0);
                        } 
                        catch (Exception ex) 
                        {
                            myLogger.Warn(ex);
                        }
                    }
                }
            }

            // Default header box is the full text width by 50 units, used as is when AutoSize is
            // true; for example, with size.Width 500 the header image is stretched to 500x50.
            System.Drawing.SizeF ImageHeaderSizeForIF = new System.Drawing.SizeF(size.Width, 50);

            // The header path is built from ImageHeader.ImagePath the same way as the logo path,
            // and the same three formats and lowercasing rule apply.
            path = System.IO.Path.Combine(XmlConfigurationPath, CustomReportXML.ImageHeader.ImagePath);
            if (System.IO.File.Exists(path))
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    CustomReportXML.ImageHeader.ImagePath = CustomReportXML.ImageHeader.ImagePath.ToLower();
                    if (CustomReportXML.ImageHeader.ImagePath.EndsWith(".jpg"))
                    {
                        try
                        {
                            PdfJpegImage ImageHeader = new PdfJpegImage(fileStream);
                            // With AutoSize false, the image's own Width and Height replace the
                            // default box, so a 600x80 image is drawn at 600x80.
                            if (CustomReportXML.ImageHeader.AutoSize == false)
                            {
                                ImageHeaderSizeForIF.Width = (float)ImageHeader.Width;
                                ImageHeaderSizeForIF.Height = (float)ImageHeader.Height;
                            }
                            // The header's top sits at a quarter of MarginsTop, for example y 10
                            // when MarginsTop is 40. The logo was drawn at MarginsTop itself.
                            ImageHeaderSize = page.Graphics.DrawImage(ImageHeader, MarginsLeft, MarginsTop / 4, ImageHeaderSizeForIF.Width, ImageHeaderSizeForIF.Height);
                        } 
                        catch (Exception ex) 
                        {
                            // On failure ImageHeaderSize stays 0x0, so MarginsTop is not moved
                            // down below.
                            myLogger.Warn(ex);
                        }
                    }
                    else if (CustomReportXML.ImageHeader.ImagePath.EndsWith(".png"))
                    {
                        try
                        {
                            PdfPngImage ImageHeader = new PdfPngImage(fileStream);
                            if (CustomReportXML.ImageHeader.AutoSize == false)
                            {
                                ImageHeaderSizeForIF.Width = (float)ImageHeader.Width;
                                ImageHeaderSizeForIF.Height = (float)ImageHeader.Height;
                            }
                            ImageHeaderSize = page.Graphics.DrawImage(ImageHeader, MarginsLeft, MarginsTop / 4, ImageHeaderSizeForIF.Width, ImageHeaderSizeForIF.Height);
                        } 
                        catch (Exception ex) 
                        {
                            myLogger.Warn(ex);
                        }
                    }
                    else if (CustomReportXML.ImageHeader.ImagePath.EndsWith(".tif") || CustomReportXML.ImageHeader.ImagePath.EndsWith(".tiff"))
                    {
                        try
                        {
                            PdfTiffImage ImageHeader = new PdfTiffImage(fileStream);
                            if (CustomReportXML.ImageHeader.AutoSize == false)
                            {
                                ImageHeaderSizeForIF.Width = (float)ImageHeader.Width;
                                ImageHeaderSizeForIF.Height = (float)ImageHeader.Height;
                            }
                            ImageHeaderSize = page.Graphics.DrawImage(ImageHeader, MarginsLeft, MarginsTop / 4, ImageHeaderSizeForIF.Width, ImageHeaderSizeForIF.Height);
                        } 
                        catch (Exception ex) 
                        {
                            myLogger.Warn(ex);
                        }
                    }
                }
            }

            // Everything after this is placed from MarginsTop once it grows by the drawn header
            // height, for example 40 + 50 = 90. MarginsTop is not a local and is not put back in
            // this method, and continuation pages also start their text at the grown value.
            PdfFormattedParagraph formattedparagraph = new PdfFormattedParagraph();

            //Marginstop after images
            MarginsTop += (float)ImageHeaderSize.Height;

            // AtLeast spacing with factor 0.85 and no space after the paragraph; the same four
            // settings are repeated for the patient, confirmation and last-string paragraphs.
            formattedparagraph.LineSpacingMode = PdfFormattedParagraphLineSpacing.AtLeast;
            formattedparagraph.LineSpacing = 0.85;
            formattedparagraph.SpacingAfter = 0;
            formattedparagraph.HorizontalAlign = PdfStringHorizontalAlign.Center;
            // The custom strings box starts right of the logo and narrows by its width. For
            // example, with size.X 30, width 535 and a 90-wide logo it spans X 120 and width 445.
            // The int casts drop any fraction, and its height is the whole size.Height.
            System.Drawing.RectangleF textBoxCustomStringsRectangle =
                    new System.Drawing.RectangleF((int)(size.X + LogoImageSize.Width), MarginsTop, (int)(size.Width - LogoImageSize.Width), (int)size.Height);

            // textFont is only ever set to fontregular or fontbold, never a new font. Because
            // PdfFont can hold null it is a reference type, so setting textFont.Size or Underline
            // changes the shared font itself.
            PdfFont textFont = null;
            String blockText;

            //custom1
            if (CustomReportXML.stringcustom1.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                // Every FontType other than regular falls here and uses fontbold.
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom1.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom1.underlined;
            blockText = CustomReportXML.stringcustom1.text + "\n";
            // Each string ends with a newline, so the six stay on separate centered lines even
            // when a text is empty.
            formattedparagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            //custom2
            if (CustomReportXML.stringcustom2.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom2.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom2.underlined;
            blockText = CustomReportXML.stringcustom2.text + "\n";
            formattedparagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            //custom3
            if (CustomReportXML.stringcustom3.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom3.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom3.underlined;
            blockText = CustomReportXML.stringcustom3.text + "\n";
            formattedparagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            //custom4
            if (CustomReportXML.stringcustom4.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom4.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom4.underlined;
            blockText = CustomReportXML.stringcustom4.text + "\n";
            formattedparagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            //custom5
            if (CustomReportXML.stringcustom5.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom5.FontHeight;
            blockText = CustomReportXML.stringcustom5.text + "\n";
            textFont.Underline = CustomReportXML.stringcustom5.underlined;
            formattedparagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            //custom6
            if (CustomReportXML.stringcustom6.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom6.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom6.underlined;
            blockText = CustomReportXML.stringcustom6.text + "\n";
            formattedparagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            PdfFormattedContent formattedContent = new PdfFormattedContent();
            formattedContent.Paragraphs.Add(formattedparagraph);
            // Drawn without splitting. formattedContent.Height is read next as the height these
            // six lines took.
            page.Graphics.DrawFormattedContent(formattedContent, textBoxCustomStringsRectangle.Left, textBoxCustomStringsRectangle.Top, textBoxCustomStringsRectangle.Width, textBoxCustomStringsRectangle.Height);

            //stampo paziente sotto alle immagine
            PdfFormattedParagraph patientParagraph = new PdfFormattedParagraph();
            double CustomLogoHeight = 0;
            // The patient block starts below whichever is taller, logo or custom strings; logo 60
            // and strings 45 give 60.
            if (LogoImageSize.Height >= formattedContent.Height)
            {
                CustomLogoHeight = LogoImageSize.Height;
            }
            else { CustomLogoHeight = formattedContent.Height; }

            patientParagraph.LineSpacingMode = PdfFormattedParagraphLineSpacing.AtLeast;
            patientParagraph.LineSpacing = 0.85;
            patientParagraph.SpacingAfter = 0;
            patientParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            // Patient box: 30 units under that height, full width, with room kept for
            // CustomReportFooter. For example, MarginsTop 90, CustomLogoHeight 60, size.Height 700
            // and footer 40 give Y 180 and height 570.
            System.Drawing.RectangleF textBoxPatientRectangle =
                    new System.Drawing.RectangleF((int)size.X, (int)(MarginsTop + CustomLogoHeight + 30), (int)size.Width, (int)(size.Height - CustomLogoHeight - 30 - CustomReportFooter));

            //custom7
            if (CustomReportXML.stringcustom7.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom7.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom7.underlined;
            // String 7 is followed directly by the confirmation date; no separator is added here.
            blockText = CustomReportXML.stringcustom7.text + PdfData.ConfirmedDate + "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            // Two empty lines in the regular font separate the date line from the demographics.
            blockText = "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontregular));
            blockText = "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontregular));

            //stampo anagrafica
            PdfFont fontBold = fontbold;
            // fontBold is the same object as fontbold, so this sets fontbold's Size too. From here
            // labels use the regular font and values the bold one, both at FontAnagrafica size.
            fontBold.Size = CustomReportXML.FontAnagrafica;
            textFont = fontregular;
            textFont.Size = CustomReportXML.FontAnagrafica;

            blockText = GetLocalizedString(StringtoLocalize.PatientData, "Patient Data:") + "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
            blockText = GetLocalizedString(StringtoLocalize.id, "ID") + ": ";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
            // ID2 is shown only when it is non-null and non-empty, giving "ID: <Id>, ID2: <Id2>"
            // on one line; otherwise the line ends after Id.
            if (PdfData.Id2 != null && PdfData.Id2.Length > 0)
            {
                blockText = PdfData.Id;
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = ", " + GetLocalizedString(StringtoLocalize.id2, "ID2") + ": ";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
                blockText = PdfData.Id2 + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            }
            else
            {
                blockText = PdfData.Id + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            }

            blockText = PdfData.LastName + ", " + PdfData.FirstName + "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));

            // A birth date of "---" means no date is known. With a date, the line reads gender,
            // date, then age and unit in parentheses. Without a date but with a non-zero age, only
            // age and unit follow. With neither, the "---" itself is printed after the gender.
            blockText = GetGender(PdfData.Gender);
            if (PdfData.BirthDate != "---")
            {
                blockText = blockText + " " + PdfData.BirthDate + " ";
                blockText = blockText + " (" + PdfData.age.ToString() + " " + GetAgeUnit(PdfData.ageunit) + ") ";
            }
            else if (PdfData.age != 0)
            {
                blockText = blockText + " " + PdfData.age.ToString() + " " + GetAgeUnit(PdfData.ageunit) + " ";
            }
            else
            {
                blockText = blockText + " " + PdfData.BirthDate + " ";
            }
            // Race is appended to the same line only when UserSettings.ShowRace is true, before
            // the line's newline.
            if (UserSettings.ShowRace == true)
            {
                blockText += GetRace(PdfData.Race);
            }
            blockText += "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            blockText = "\n";
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));

            // Address, phone, medical history and reason for study each appear only when their
            // value differs from the empty string. Address and phone keep label and value on one
            // line with no space added between them; the other two put the value on the next line.
            // Phone, history and reason add two empty lines after; address adds none.
            if (PdfData.Address != "")
            {
                blockText = GetLocalizedString(StringtoLocalize.Address, "Address:");
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
                blockText = PdfData.Address + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            }

            if (PdfData.Phone != "")
            {
                blockText = GetLocalizedString(StringtoLocalize.Phone, "Phone Number:");
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
                blockText = PdfData.Phone + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            }

            if (PdfData.Anamnesi != "")
            {
                blockText = GetLocalizedString(StringtoLocalize.Anamnesi, "Medical History:") + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
                blockText = PdfData.Anamnesi + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            }

            if (PdfData.DiagnosticQuestion != "")
            {
                blockText = GetLocalizedString(StringtoLocalize.DiagnosticQuestion, "Reason For Study:") + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));
                blockText = PdfData.DiagnosticQuestion + "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
                blockText = "\n";
                patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontBold));
            }

            //interpretation
            blockText = string.Empty;
            // A null interpretation becomes a single empty line. Carriage returns become spaces,
            // so CRLF text keeps one break per line; "A\r\nB" becomes "A \nB".
            if (PdfData.Interpretation != null)
            {
                blockText = PdfData.Interpretation;
                blockText = blockText.Replace('\r', ' ');
            }
            blockText += "\n";
            // The interpretation uses the regular font at FontReferto size, which differs from the
            // FontAnagrafica size set above.
            textFont = fontregular;
            textFont.Size = CustomReportXML.FontReferto;
            patientParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            formattedContent = new PdfFormattedContent();
            formattedContent.Paragraphs.Add(patientParagraph);

            // SplitByBox gives the part that fits the patient box, and that part is drawn on the
            // current page. Its height is kept for placing the confirmation block when no further
            // page is needed.
            PdfFormattedContent splitContent = formattedContent.SplitByBox(textBoxPatientRectangle.Width, textBoxPatientRectangle.Height);
            page.Graphics.DrawFormattedContent(splitContent, textBoxPatientRectangle.Left, textBoxPatientRectangle.Top, textBoxPatientRectangle.Width, textBoxPatientRectangle.Height);
            double patientContentHeight = splitContent.Height;

            // The loop ends only when formattedContent's height reaches zero, so it relies on each
            // SplitByBox call taking the drawn part out of formattedContent. When all text fits
            // the first box, the body never runs.
            while (formattedContent.Height != 0)
            {
                // Each added page takes its pixel size from paperdimension_B6Land, built from the
                // A4 millimetre constants, while SetCustomReportPrintPageSize receives
                // paperdimension_A5Land.
                PDFPaperDimension paperdimension_B6Land = new PDFPaperDimension(A4_WIDTH_MM, A4_HEIGHT_MM);
                PDFPaperDimension paperdimension_A5Land = new PDFPaperDimension(195, 282);

                // The footer for the page being left is drawn with its current number before page
                // and pagenumber move on.
                DrawCustomReportFooter(page, XmlConfigurationPath, size, pagenumber, fontregular);

                // page is replaced, so the confirmation, last string and final footer land on the
                // last page created.
                page = new PdfPage();
                page.Height = paperdimension_B6Land.PixelSize.Height;
                page.Width = paperdimension_B6Land.PixelSize.Width;
                pagenumber++;
                document.Pages.Add(page);

                SetCustomReportPrintPageSize(page, paperdimension_A5Land);
                // Continuation pages carry no logo or custom strings, so the box starts at
                // MarginsTop and may use all of size.Height except the footer; X and width stay as
                // on the first page.
                textBoxPatientRectangle.Height = size.Height - CustomReportFooter;
                textBoxPatientRectangle.Y = (int)MarginsTop;

                splitContent = formattedContent.SplitByBox(textBoxPatientRectangle.Width, textBoxPatientRectangle.Height);
                page.Graphics.DrawFormattedContent(splitContent, textBoxPatientRectangle.Left, textBoxPatientRectangle.Top, textBoxPatientRectangle.Width, textBoxPatientRectangle.Height);

                patientContentHeight = splitContent.Height;
                // CustomLogoHeight is zeroed so the confirmation block below is placed from
                // MarginsTop plus this page's patient text height.
                CustomLogoHeight = 0;
            }

            //confirmation
            PdfFormattedParagraph confirmParagraph = new PdfFormattedParagraph();
            confirmParagraph.LineSpacingMode = PdfFormattedParagraphLineSpacing.AtLeast;
            confirmParagraph.LineSpacing = 0.85;
            confirmParagraph.SpacingAfter = 0;
            // Right-aligned; the name line is added first and the label line goes under it.
            confirmParagraph.HorizontalAlign = PdfStringHorizontalAlign.Right;

            String confirmLabel;
            if (PdfData.IsConfirmed)
            {
                if (CustomReportXML.stringcustom8.type == FontType.regular)
                {
                    textFont = fontregular;
                }
                else
                {
                    textFont = fontbold;
                }
                textFont.Size = CustomReportXML.stringcustom8.FontHeight;
                textFont.Underline = CustomReportXML.stringcustom8.underlined;
                confirmLabel = CustomReportXML.stringcustom8.text + "\n";
                blockText = PdfData.ConfirmedBy;
                // The shorter of name and label gets half the length difference as spaces on each
                // side; integer division drops an odd space. For example, a 12-character name and
                // a 7-character label "Signed\n" differ by 5, so 2 spaces go on each side of the
                // label. The label's newline counts in its length, and its right padding comes
                // after that newline.
                if (blockText.Length > confirmLabel.Length)
                {
                    int lengthDifference = blockText.Length - confirmLabel.Length;
                    confirmLabel = confirmLabel.PadRight(confirmLabel.Length + lengthDifference / 2);
                    confirmLabel = confirmLabel.PadLeft(confirmLabel.Length + lengthDifference / 2);
                }
                else
                {
                    int lengthDifference = confirmLabel.Length - blockText.Length;
                    blockText = blockText.PadRight(blockText.Length + lengthDifference / 2);
                    blockText = blockText.PadLeft(blockText.Length + lengthDifference / 2);
                }
                blockText += "\n";
            }
            else
            {
                // When not confirmed, the localized "Not confirmed" line is shown and the label
                // block is only a newline.
                blockText = GetLocalizedString(StringtoLocalize.notconfirmed, "Not confirmed");
                blockText += "\n";
                confirmLabel = "\n";
            }
            confirmParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, fontbold));
            confirmParagraph.Blocks.Add(new PdfFormattedTextBlock(confirmLabel, fontbold));

            formattedContent = new PdfFormattedContent();
            formattedContent.Paragraphs.Add(confirmParagraph);
            // Placed right after the patient text. On the first page, MarginsTop 90, logo 60 and
            // patient text 300 give 90 + 60 + 300 + 30 = 480. After a page break CustomLogoHeight
            // is 0, giving 90 + 300 + 30 = 420.
            System.Drawing.RectangleF textBoxconfermatodaRectangle = new System.Drawing.RectangleF((int)size.X,
                (int)(MarginsTop + CustomLogoHeight + patientContentHeight + 30),
                (int)size.Width, (int)(size.Height - CustomLogoHeight - patientContentHeight - 30));
            page.Graphics.DrawFormattedContent(formattedContent, textBoxconfermatodaRectangle.Left, textBoxconfermatodaRectangle.Top, textBoxconfermatodaRectangle.Width, textBoxconfermatodaRectangle.Height);
            // The confirmation height is added to the Y of the last string's box, so the two
            // blocks stack without a gap.
            double confermatodaHeight = formattedContent.Height;

            //custom9
            System.Drawing.RectangleF textBoxLastStringRectangle = new System.Drawing.RectangleF((int)size.X,
                (int)(MarginsTop + CustomLogoHeight + patientContentHeight + confermatodaHeight + 30),
                (int)size.Width, (int)(size.Height - CustomLogoHeight - patientContentHeight - confermatodaHeight - 30));

            // String 9 sits directly under the confirmation, and its box reaches the bottom of
            // size. Its font is chosen and set the same way as for the other custom strings.
            if (CustomReportXML.stringcustom9.type == FontType.regular)
            {
                textFont = fontregular;
            }
            else
            {
                textFont = fontbold;
            }
            textFont.Size = CustomReportXML.stringcustom9.FontHeight;
            textFont.Underline = CustomReportXML.stringcustom9.underlined;

            PdfFormattedParagraph lastStringParagraph = new PdfFormattedParagraph();
            lastStringParagraph.LineSpacingMode = PdfFormattedParagraphLineSpacing.AtLeast;
            lastStringParagraph.LineSpacing = 0.85;
            lastStringParagraph.SpacingAfter = 0;
            lastStringParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            blockText = CustomReportXML.stringcustom9.text + "\n";
            lastStringParagraph.Blocks.Add(new PdfFormattedTextBlock(blockText, textFont));

            formattedContent = new PdfFormattedContent();
            formattedContent.Paragraphs.Add(lastStringParagraph);
            page.Graphics.DrawFormattedContent(formattedContent, textBoxLastStringRectangle.Left, textBoxLastStringRectangle.Top, textBoxLastStringRectangle.Width, textBoxLastStringRectangle.Height);

            // Restore all properties change
            fontregular.Bold = fontbold_bold;
            // Writes back the values saved at the start, so both fonts leave this method with the
            // properties they came in with. The footer below is drawn with the restored
            // fontregular.
            fontregular.Italic = fontbold_italic;
            fontregular.Size = fontbold_size;
            fontregular.Underline = fontbold_underline;
            fontregular.Strikethrough = fontbold_Strikethrough;
            fontregular.StrikethroughOffset = fontbold_StrikethroughOffset;
            fontregular.TextRenderingMode = fontbold_TextRenderingMode;
            fontbold.Size = fontboldSavedSize;
            fontbold.Underline = fontboldSavedUnderline;

            // The last page's footer uses the pagenumber reached after any page breaks.
            DrawCustomReportFooter(page, XmlConfigurationPath, size, pagenumber, fontregular);
        }
        #endregion

        #endregion
    }
}
