/*
 * Renders the custom report page in one of two modes: an XML-described layout drawn field by field
 * with System.Drawing, or an HTML template whose {{...}} placeholders are filled from patient data
 * and converted to an image or to PDF pages. CheckFileCustomReportPresent must run first, because
 * it loads CustomReportXML or opens the CustomReportHTML stream that the drawing methods then
 * read. PrintCustomReport calls it and, when IsCustomReportHtml is true, hands off to the
 * Graphics-based HTML method; otherwise it lays out logo, header lines, patient fields,
 * interpretation and signature, then draws the footer. CreateDictionary builds the placeholder map
 * shared by both HTML methods. The PdfFixedDocument overload swaps a given page for the pages the
 * converter produces.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Cyrinor.HtmlToPDF;
using NLog;
using static Cyrinor.PDF.PDFCore;

namespace Cyrinor.PDF
{
    /// <summary>
    /// PDF General settings
    /// </summary>
    internal partial class PDFSettings
    {
        /// <summary>
        /// Picks the template source. CustomReport.xml takes precedence: when it exists it is
        /// deserialized into CustomReportXML and CustomReportHTML is left as it was. Otherwise the
        /// HTML template is opened from the configuration folder, after first being written there
        /// from the embedded resource if it is absent. The opened HTML FileStream stays open as
        /// shared state and is only disposed at the start of the next call that reaches the HTML
        /// branch.
        /// </summary>
        private void CheckFileCustomReportPresent()
        {
            //Check file xml
            string destination = Path.Combine(XmlConfigurationPath, "CustomReport.xml");
            // Only the presence of the XML file is checked; an XML file that does not match
            // CustomReportSettings makes Deserialize throw, and nothing here catches it.
            if (File.Exists(destination))
            {
                // The serializer is built for CustomReportSettings, so the XML root element and
                // member names must match that type for the cast below to succeed.
                XmlSerializer serializer = new XmlSerializer(typeof(CustomReportSettings));
                using (FileStream fs = new FileStream(destination, FileMode.Open, FileAccess.Read))
                {
                    this.CustomReportXML = (CustomReportSettings)serializer.Deserialize(fs);
                }
            }
            else
            {
                //htmlfile
                this.CustomReportHTML?.Dispose();
                // The same variable is reused, so from here on destination points at the HTML
                // template rather than at the XML file.
                destination = Path.Combine(XmlConfigurationPath, "CustomReport.html");
                if (File.Exists(destination))
                {
                    // The stream is opened read-only and kept open, because the HTML converters
                    // read it later through CustomReportHTML.
                    this.CustomReportHTML = File.OpenRead(destination);
                }
                else
                {
                    //Copy file from resource
                    Stream customReportResource = Assembly.GetExecutingAssembly().GetManifestResourceStream(RES_ROOT_PATH + "CustomReport.html");
                    // CreateNew fails if the file already exists, but this branch only runs after
                    // File.Exists has returned false for the same path.
                    using (FileStream fStreamLista = new FileStream(destination, FileMode.CreateNew))
                    {
                        // The resource stream is rewound before copying so the whole embedded
                        // template is written. If the resource name is not found,
                        // GetManifestResourceStream returns null and this call throws.
                        customReportResource.Seek(0, SeekOrigin.Begin);
                        customReportResource.CopyTo(fStreamLista);
                    }
                    // Only the resource stream is disposed here; the file copy has been flushed
                    // and closed by the using block, so it can be reopened for reading next.
                    customReportResource.Dispose();
                    // The freshly written file is reopened rather than reusing the resource
                    // stream, so later calls find it on disk and take the File.Exists branch.
                    this.CustomReportHTML = File.OpenRead(destination);
                }
                // Both branches end with the stream set as the template. It is rewound before
                // the converter reads it.
                this.CustomReportHTML.Position = 0;
            }
        }

        /// <summary>
        /// Renders the HTML template as a bitmap and paints it onto the page graphics. It relies on
        /// CustomReportHTML already being opened by CheckFileCustomReportPresent. The fontNormal
        /// argument is not read here.
        /// </summary>
        public void PrintCustomReportHTML(System.Drawing.Graphics xGraphics, Pdf_PatientData PdfData, PDFPrint print, Font fontNormal)
        {
            // Page placeholders are added after CreateDictionary has HTML-encoded its values, so
            // these two are inserted as plain digit strings. Add would throw on a duplicate key,
            // but CreateDictionary never adds either of them.
            Dictionary<string, string> keyValuePairs = CreateDictionary(PdfData);
            keyValuePairs.Add("{{PAGE_CURRENT}}", print.CurrentPageNumber.ToString());
            keyValuePairs.Add("{{PAGE_TOTAL}}", print.DocumentPages.ToString());

            // The converter writes the rendered image into this in-memory stream, which then
            // serves as the source for Image.FromStream.
            MemoryStream stream = new MemoryStream();
            Core.ConvertToImage(this.CustomReportHTML, stream, keyValuePairs);
            // GDI+ expects the stream behind an image from Image.FromStream to stay open while the
            // image is in use, so the stream is not disposed before the draw.
            Image img = Image.FromStream(stream);
            
            // The image is drawn at its own pixel size from the top-left corner of the graphics
            // surface, and the clipping rectangle equals the image size, so no scaling takes
            // place.
            xGraphics.DrawImageUnscaledAndClipped(img, new Rectangle(0, 0, img.Width, img.Height));
        }

        /// <summary>
        /// Print custom report
        /// </summary>
        public void PrintCustomReport(System.Drawing.Graphics xGraphics, Pdf_PatientData PdfData, PDFPrint print, Font fontNormal)
        {
            myLogger.Info(LOG_BEGIN);
            // Loading must come first: it decides whether CustomReportXML or CustomReportHTML is
            // the source that the rest of this method uses.
            CheckFileCustomReportPresent();
            // The HTML path returns right after drawing, so the XML layout code and the footer
            // below are skipped for HTML templates.
            if(IsCustomReportHtml)
            {
                PrintCustomReportHTML(xGraphics, PdfData, print, fontNormal);
                return;
            }
            
            // Stays at 0×0 when there is no logo file or the logo fails to load; later code
            // compares its height with the header text position.
            Size sizeimg = new Size();
            
            // Path.Combine returns ImageLogo unchanged when it is a rooted path, so both absolute
            // paths and paths relative to the configuration folder work.
            if (File.Exists(Path.Combine(XmlConfigurationPath, this.CustomReportXML.ImageLogo)))
            {
                using (FileStream fStreamLista = new FileStream(Path.Combine(XmlConfigurationPath, this.CustomReportXML.ImageLogo), FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // The logo is scaled into a square 30 mm on each side (30 × PixeXlmm
                        // pixels; with PixeXlmm = 10 that is 300 × 300), whatever its aspect
                        // ratio.
                        Image img = Image.FromStream(fStreamLista);
                        xGraphics.DrawImage(img, this.MarginsTop, this.MarginsLeft, (float)(30.0*print.PixeXlmm), (float)(30.0 * print.PixeXlmm));
                        // The size recorded is the source image's pixel size, not the drawn 30 mm
                        // square; that value decides the body's start height further down.
                        sizeimg = new Size(img.Width, img.Height);
                    }
                    catch (Exception ex)
                    {
                        // A file that is not a readable image is only logged, so a bad logo leaves
                        // sizeimg empty and the rest of the report still prints.
                        myLogger.Warn(ex);
                    }
                }
            }
            // Stays 0×0 without a header image; the custom header lines then start directly at
            // MarginsLeft.
            Size imgheader = new Size();
            if (File.Exists(Path.Combine(XmlConfigurationPath, this.CustomReportXML.ImageHeader.ImagePath)))
            {
                using (FileStream fStreamLista = new FileStream(Path.Combine(XmlConfigurationPath, this.CustomReportXML.ImageHeader.ImagePath), FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        Image img = Image.FromStream(fStreamLista);
                        // AutoSize true keeps this fixed 200 mm × 50 mm box (with PixeXlmm = 10,
                        // 2000 × 500 pixels) and stretches the image into it.
                        imgheader = new Size((int)(200.0*print.PixeXlmm), (int)(50.0 * print.PixeXlmm));
                        // With AutoSize off the image keeps its native pixel size, and that size
                        // is also what pushes the header text down.
                        if (!this.CustomReportXML.ImageHeader.AutoSize)
                        {
                            imgheader.Width = img.Width;
                            imgheader.Height = img.Height;
                        }
                        // If Image.FromStream throws, imgheader has not been set yet and stays
                        // 0×0, so the text is not shifted down.
                        xGraphics.DrawImage(img, this.MarginsTop, this.MarginsLeft, imgheader.Width, imgheader.Height);
                    }
                    catch (Exception ex)
                    {
                        myLogger.Warn(ex);
                    }
                }
            }
            // One black brush is used for every string on the page.
            SolidBrush brushTextHeader = new SolidBrush(Color.Black);
            // This font exists only to measure the fallback line height below; each custom line
            // then replaces it with its own font.
            Font fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontReferto, FontStyle.Regular);
            RectangleF reportHeader = new RectangleF(print.SizePrint.X, print.SizePrint.Y, print.SizePrint.Height, print.SizePrint.Width); 
            // X is half the header width and serves as the centre line. Each custom line is drawn
            // at X minus half its measured width, so it is centred there. The lines start below the
            // drawn header image, whose height stays 0 when there is no header image.
            RectangleF reportHeaderPosition = new RectangleF(reportHeader.Width / 2, this.MarginsLeft + imgheader.Height, reportHeader.Width, reportHeader.Height);
            // The height of "O" is the starting line height, kept whenever a later measurement
            // comes back as a zero size.
            float stringHeight = xGraphics.MeasureString("O", fontTextHeader).Height;
            // The running vertical position of the header lines; each line adds its own measured
            // height.
            float reportheaderpositiony = reportHeaderPosition.Y;
            string tmpString = string.Empty;
            tmpString = this.CustomReportXML.stringcustom1.text;
            FontStyle tmpStyle;
            if( this.CustomReportXML.stringcustom1.underlined)
            {
                // XOR toggles the underline bit rather than setting it: a type of 1 (Bold) gives 5
                // (Bold|Underline), but a type that already contains Underline (4) loses it, so 5
                // gives 1.
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom1.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom1.type;
            }
            // Each custom line carries its own font height and style from the XML, while the font
            // family always comes from fontNormal.
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom1.FontHeight, tmpStyle);
            SizeF sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            // SizeF is compared with the converted Size.Empty. A 0×0 measurement keeps the
            // previous height, so even an empty slot still moves the next line down by the last
            // height.
            if ( sizeTmpString != Size.Empty)
                 stringHeight = sizeTmpString.Height;
            // Subtracting half the measured width centres the text on reportHeaderPosition.X.
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportHeaderPosition.X - sizeTmpString.Width / 2, reportheaderpositiony);
            reportheaderpositiony += stringHeight;
            // The second to sixth header lines repeat the same steps: style from underlined and
            // type, font from FontHeight, measure, draw centred, then advance.
            tmpString = this.CustomReportXML.stringcustom2.text;
            if(this.CustomReportXML.stringcustom2.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom2.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom2.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom2.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportHeaderPosition.X - sizeTmpString.Width / 2, reportheaderpositiony);
            reportheaderpositiony += stringHeight;
            
            tmpString = this.CustomReportXML.stringcustom3.text;
            if (this.CustomReportXML.stringcustom3.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom3.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom3.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom3.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportHeaderPosition.X - sizeTmpString.Width / 2, reportheaderpositiony);
            reportheaderpositiony += stringHeight;
            
            tmpString = this.CustomReportXML.stringcustom4.text;
            if (this.CustomReportXML.stringcustom4.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom4.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom4.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom4.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportHeaderPosition.X - sizeTmpString.Width / 2, reportheaderpositiony);
            reportheaderpositiony += stringHeight;
            
            tmpString = this.CustomReportXML.stringcustom5.text;
            if (this.CustomReportXML.stringcustom5.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom5.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom5.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom5.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportHeaderPosition.X - sizeTmpString.Width / 2, reportheaderpositiony);
            reportheaderpositiony += stringHeight;
            
            tmpString = this.CustomReportXML.stringcustom6.text;
            if (this.CustomReportXML.stringcustom6.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom6.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom6.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom6.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            // The sixth line does not advance the position afterwards, so reportheaderpositiony
            // still holds this line's top when the body start is computed.
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportHeaderPosition.X - sizeTmpString.Width / 2, reportheaderpositiony);
            
            float firstbodyheight = 0;
            // The body starts after whichever is taller. Example: no logo (height 0) with the
            // header text at y = 250 gives 250 + 400 = 650; a 700-pixel-tall logo with text at 250
            // gives 700.
            if (sizeimg.Height >= reportheaderpositiony)
            {
                firstbodyheight = sizeimg.Height;
            }
            else
            {
                firstbodyheight = reportheaderpositiony + 400;
            }
            
            // The body top adds MarginsTop and a further 30 units to firstbodyheight; its height
            // subtracts the same amounts plus CustomReportFooter from the header rectangle's
            // height.
            RectangleF reportBody = new RectangleF(reportHeader.X, this.MarginsTop + firstbodyheight + (float)30.0, reportHeader.Width, reportHeader.Height - firstbodyheight - (float)30.0 - this.CustomReportFooter);
            float stringbodypositiony = reportBody.Y;
            // The seventh custom text is followed directly by the confirmation date, with no
            // separator added, and drawn left-aligned at the body's X.
            tmpString = this.CustomReportXML.stringcustom7.text + PdfData.ConfirmedDate;
            if (this.CustomReportXML.stringcustom7.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom7.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom7.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom7.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            // Advancing twice leaves one empty line before the patient block.
            stringbodypositiony += stringHeight;
            stringbodypositiony += stringHeight;

            //Header
            tmpString = this.GetLocalizedString(StringtoLocalize.PatientData, "Patient Data:");
            // Patient fields use the single FontAnagrafica size and only switch between Regular
            // for labels and Bold for values.
            tmpStyle = FontStyle.Regular;
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            stringbodypositiony += stringHeight;
            // The "ID: " label is measured so the ID value can start right after it on the same
            // line.
            tmpString = this.GetLocalizedString(StringtoLocalize.id, "ID") + ": ";
            tmpStyle = FontStyle.Regular;
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            // The value is not measured; sizeTmpString still holds the label's size, which gives
            // both the value's x offset and the line height.
            tmpString = PdfData.Id;
            tmpStyle = FontStyle.Bold;
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X + sizeTmpString.Width, stringbodypositiony);
            // ID2 is printed only when it is non-null and non-empty, and on the same row as the
            // ID; it does not advance the vertical position.
            if (PdfData.Id2 != null && PdfData.Id2.Length > 0)
            {
                float lastWidthLabel = sizeTmpString.Width;
                tmpString = ", " + this.GetLocalizedString(StringtoLocalize.id2, "ID2") + ": ";
                tmpStyle = FontStyle.Regular;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                sizeTmpString.Width += lastWidthLabel;
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X + sizeTmpString.Width, stringbodypositiony);
                lastWidthLabel = sizeTmpString.Width;
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                sizeTmpString.Width += lastWidthLabel;

                tmpString = PdfData.Id2;
                tmpStyle = FontStyle.Bold;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X + sizeTmpString.Width, stringbodypositiony);
            }

            // One advance moves from the ID row to the name row.
            stringbodypositiony += stringHeight;
            // The name is printed as "LastName, FirstName" in bold. No new measurement is taken,
            // so the row height stays the one from the previous measurement.
            tmpString = PdfData.LastName + ", " + PdfData.FirstName;
            tmpStyle = FontStyle.Bold;
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            stringbodypositiony += stringHeight;

            // Starts from the localized gender text, then appends either a birth date with age or
            // age alone.
            tmpString = GetGender(PdfData.Gender);
            // "---" is treated as the missing-date marker. A real date gives, for example, "M
            // 1980-01-01  (44 y)"; without a date a non-zero age gives "M 44 y", and with age 0
            // the "---" marker itself is printed.
            if (PdfData.BirthDate != "---")
            {
                tmpString = tmpString + " " + PdfData.BirthDate + " ";
                tmpString = tmpString + " (" + PdfData.age + " " + GetAgeUnit(PdfData.ageunit) + ") ";
            }
            else if(PdfData.age!=0)
            {
                tmpString = tmpString + " " + PdfData.age + " " + GetAgeUnit(PdfData.ageunit) + " ";
            }
            else
                tmpString = tmpString + " " + PdfData.BirthDate + " ";

            // A null ShowRace counts as false through GetValueOrDefault, so race is appended only
            // when the setting is explicitly true.
            if (UserSettings.ShowRace.GetValueOrDefault())
            {
                tmpString += GetRace(PdfData.Race);
            }
            tmpStyle = FontStyle.Bold;
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            stringbodypositiony += stringHeight;

            // The extra advance before the address leaves a blank line between the demographics
            // row and the contact rows; the label and the value share one row.
            if (PdfData.Address != "")
            {
                stringbodypositiony += stringHeight;
                tmpString = this.GetLocalizedString(StringtoLocalize.Address, "Address:");
                tmpStyle = FontStyle.Regular;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
                // The address value starts right after the label, offset by the label's measured
                // width, which was taken just before.
                tmpString = PdfData.Address;
                tmpStyle = FontStyle.Bold;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X + sizeTmpString.Width, stringbodypositiony);
            }
            // Phone gets only one advance, so it follows the address row directly, or the blank
            // row when there is no address.
            if (PdfData.Phone != string.Empty)
            {
                stringbodypositiony += stringHeight;
                tmpString = this.GetLocalizedString(StringtoLocalize.Phone, "Phone:");
                tmpStyle = FontStyle.Regular;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
                tmpString = PdfData.Phone;
                tmpStyle = FontStyle.Bold;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X + sizeTmpString.Width, stringbodypositiony);
            }

            // Medical history puts its label on one row and its value on the next row, unlike
            // address and phone.
            if (PdfData.Anamnesi != string.Empty)
            {
                stringbodypositiony += stringHeight;
                tmpString = this.GetLocalizedString(StringtoLocalize.Anamnesi, "Medical History:");
                tmpStyle = FontStyle.Regular;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
                // The value is measured on its own below, so a multi-line history pushes the
                // following content down by its full height.
                stringbodypositiony += stringHeight;
                tmpString = PdfData.Anamnesi;
                tmpStyle = FontStyle.Bold;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            }
            // Reason for study follows the same label-then-value layout on two rows.
            if (PdfData.DiagnosticQuestion != string.Empty)
            {
                stringbodypositiony += stringHeight;
                tmpString = this.GetLocalizedString(StringtoLocalize.DiagnosticQuestion, "Reason For Study:");
                tmpStyle = FontStyle.Regular;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
                stringbodypositiony += stringHeight;
                tmpString = PdfData.DiagnosticQuestion;
                tmpStyle = FontStyle.Bold;
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontAnagrafica, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);
            }


            // Three advances leave a gap of two empty rows before the interpretation text.
            stringbodypositiony += stringHeight;
            stringbodypositiony += stringHeight;
            stringbodypositiony += stringHeight;

            //Refert
            tmpString = PdfData.Interpretation ?? string.Empty;
            // Only carriage returns are replaced; a CRLF pair becomes " \n", so DrawString still
            // breaks lines on the remaining '\n'.
            tmpString = tmpString.Replace('\r', ' ');
            tmpStyle = FontStyle.Regular;
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.FontReferto, tmpStyle);
            // MeasureString without a width limit measures every line of the text, so the height
            // reflects the whole interpretation block.
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            // The interpretation is drawn with FontReferto, the same size used for the fallback
            // line height, and without a bounding rectangle, so long lines are not wrapped.
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);

            // A single advance moves past the whole block, because stringHeight holds its full
            // multi-line height.
            stringbodypositiony += stringHeight;

            // Confirmed reports print the eighth custom text and the confirming name on two rows;
            // unconfirmed ones print one localized "Not confirmed" row in the same position.
            if (PdfData.IsConfirmed)
            {
                tmpString = this.CustomReportXML.stringcustom8.text;
                if (this.CustomReportXML.stringcustom2.underlined)
                {
                    tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom8.type;
                }
                else
                {
                    tmpStyle = (FontStyle)this.CustomReportXML.stringcustom8.type;
                }
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom8.FontHeight, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                // The x position is three quarters of the body width (width 800 gives 400 + 200 =
                // 600) and does not add reportBody.X.
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.Width / 2 + (reportBody.Width / 4), stringbodypositiony);
                stringbodypositiony += stringHeight;
                // The name reuses the eighth custom line's font settings and is placed one row
                // below that label.
                tmpString = PdfData.ConfirmedBy;
                if (this.CustomReportXML.stringcustom2.underlined)
                {
                    tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom8.type;
                }
                else
                {
                    tmpStyle = (FontStyle)this.CustomReportXML.stringcustom8.type;
                }
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom8.FontHeight, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.Width / 2 + (reportBody.Width / 4), stringbodypositiony);
            }
            else//Not confirmed
            {
                // Falls back to the literal English text when no localized string is available.
                tmpString = this.GetLocalizedString(StringtoLocalize.notconfirmed, "Not confirmed");
                if (this.CustomReportXML.stringcustom2.underlined)
                {
                    tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom8.type;
                }
                else
                {
                    tmpStyle = (FontStyle)this.CustomReportXML.stringcustom8.type;
                }
                fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom8.FontHeight, tmpStyle);
                sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
                if (sizeTmpString != Size.Empty)
                    stringHeight = sizeTmpString.Height;
                xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.Width / 2 + (reportBody.Width / 4), stringbodypositiony);
            }

            // Moves past the signature row before the last custom line.
            stringbodypositiony += stringHeight;
            // The ninth custom line is the last text drawn and is left-aligned at the body's X.
            tmpString = this.CustomReportXML.stringcustom9.text;
            if (this.CustomReportXML.stringcustom9.underlined)
            {
                tmpStyle = FontStyle.Underline ^ (FontStyle)this.CustomReportXML.stringcustom9.type;
            }
            else
            {
                tmpStyle = (FontStyle)this.CustomReportXML.stringcustom9.type;
            }
            fontTextHeader = new Font(fontNormal.FontFamily, this.CustomReportXML.stringcustom9.FontHeight, tmpStyle);
            sizeTmpString = xGraphics.MeasureString(tmpString, fontTextHeader);
            if (sizeTmpString != Size.Empty)
                stringHeight = sizeTmpString.Height;
            xGraphics.DrawString(tmpString, fontTextHeader, brushTextHeader, reportBody.X, stringbodypositiony);

            // The footer receives the header rectangle and the last font created, which is the
            // ninth custom line's font.
            DrawCustomReportFooter(xGraphics, XmlConfigurationPath, reportHeader, print, fontTextHeader);
        }
        /// <summary>
        /// Maps every template placeholder, written as {{NAME}}, to a display value from the
        /// patient data, localized labels or the current time. Optional sections always get their
        /// keys, with empty strings when the data is missing, so their placeholders disappear from
        /// the output. Each key is added exactly once, since Add throws on duplicates.
        /// </summary>
        private Dictionary<string, string> CreateDictionary(Pdf_PatientData PdfData)
        {
            // The page placeholders are left to the callers, because only they know the current
            // page and the total.
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            keyValuePairs.Add("{{ACCESSIONNUMBER}}", PdfData.Accession);
            keyValuePairs.Add("{{ACQDEV_ID}}", PdfData.AcquiringDeviceId.ToString());
            keyValuePairs.Add("{{ACQ_SERNUM}}", PdfData.AcquiringSN);
            keyValuePairs.Add("{{AGE}}", PdfData.age.ToString());
            keyValuePairs.Add("{{AGEUNIT}}", GetAgeUnit(PdfData.ageunit));
            keyValuePairs.Add("{{FREETEXTMEDHISTORY}}", PdfData.Anamnesi);
            keyValuePairs.Add("{{AXIS}}", PdfData.Assi);
            keyValuePairs.Add("{{AVGRR}}", PdfData.AvgRR);
            keyValuePairs.Add("{{BP_DIASTOLIC}}", PdfData.BPDiastolic.ToString());
            keyValuePairs.Add("{{BP_SYSTOLIC}}", PdfData.BPSystolic.ToString());
            keyValuePairs.Add("{{INT_DATE}}", PdfData.ConfirmedDate);
            keyValuePairs.Add("{{DEMOMODE}}", PdfData.DemoMode.ToString());
            keyValuePairs.Add("{{ACQ_DEPARTMENT}}", PdfData.Department);
            keyValuePairs.Add("{{ACQDEV_DEP_NUM}}", PdfData.DeviceDepNum.ToString());
            keyValuePairs.Add("{{DRUGS}}", PdfData.Drugs);
            // First() throws when ExamDateTime is empty, so at least one exam time is required;
            // the first one is formatted with the yyyyMMddHHmmss pattern.
            keyValuePairs.Add("{{EXAMHDATE}}", Token.DateEnc(PdfData.ExamDateTime.First(), "yyyyMMddHHmmss"));
            keyValuePairs.Add("{{FILTERINFO}}", PdfData.FilterInfo);
            keyValuePairs.Add("{{FIRSTNAME}}", PdfData.FirstName);
            keyValuePairs.Add("{{FOOTERSTRING}}", PdfData.FooterString);
            keyValuePairs.Add("{{SEX}}", GetGender(PdfData.Gender));
            // Height and weight append the unit text from Token to the number with no space
            // between them.
            keyValuePairs.Add("{{HEIGHT}}", PdfData.height.ToString() + Token.HeightUnitEnc(PdfData.heightunit));
            keyValuePairs.Add("{{HR}}", PdfData.HR);
            keyValuePairs.Add("{{ID}}", PdfData.Id);
            keyValuePairs.Add("{{INT_STATEMENT}}", PdfData.Interpretation);
            keyValuePairs.Add("{{ISCONFIRMED}}", PdfData.IsConfirmed.ToString());
            keyValuePairs.Add("{{LASTNAME}}", PdfData.LastName);
            keyValuePairs.Add("{{MANEDITMEASURES}}", PdfData.ManuallyEditedMeasures.ToString());
            keyValuePairs.Add("{{FREETEXT}}", PdfData.Notes);
            keyValuePairs.Add("{{ORDERSTORE}}", PdfData.OrderStore);
            keyValuePairs.Add("{{PR_INTERVAL}}", PdfData.PR);
            keyValuePairs.Add("{{QRS_DURATION}}", PdfData.QRS);
            keyValuePairs.Add("{{QTC_BAZETT}}", PdfData.Qtcb);
            keyValuePairs.Add("{{QTC_FRIDERICIA}}", PdfData.Qtcf);
            keyValuePairs.Add("{{QTINTERVAL_QTCHODGES}}", PdfData.Qt_Qtc);
            keyValuePairs.Add("{{MAXRV5V6}}", PdfData.RV56.ToString());
            keyValuePairs.Add("{{SOKOLOWLYONINDEX}}", PdfData.SokLyon);
            keyValuePairs.Add("{{MAN_SPO2}}", PdfData.Spo2.ToString());
            keyValuePairs.Add("{{MAXSV1}}", PdfData.Sv1);
            keyValuePairs.Add("{{TECHNICIAN}}", PdfData.Technician);
            keyValuePairs.Add("{{WEIGHT}}", PdfData.weight.ToString() + Token.WeightUnitEnc(PdfData.weightunit));
            keyValuePairs.Add("{{BIRTHDATE}}", PdfData.BirthDate);
            // One DateTime.Now is read so the date and date-time values come from the same
            // instant; "d" and "g" format them in the current culture.
            DateTime time = DateTime.Now;
            // "d" is the culture's short date and "g" below is short date plus short time.
            keyValuePairs.Add("{{DATE_NOW}}", time.ToString("d"));
            keyValuePairs.Add("{{DATETIME_NOW}}", time.ToString("g"));
            keyValuePairs.Add("{{PAGE_LABEL}}", GetLocalizedString(StringtoLocalize.page, "Page"));
            keyValuePairs.Add("{{ID_LABEL}}", GetLocalizedString(StringtoLocalize.id, "ID"));
            keyValuePairs.Add("{{PATIENT_LABEL}}", GetLocalizedString(StringtoLocalize.PatientData, "Patient Data:"));
            // Same rule as the XML layout: ID2 and its label appear only for a non-null, non-empty
            // Id2.
            if (PdfData.Id2 != null && PdfData.Id2.Length > 0)
            {
                keyValuePairs.Add("{{ID2_LABEL}}", GetLocalizedString(StringtoLocalize.id2, "ID2") + ": ");
                keyValuePairs.Add("{{ID2}}", PdfData.Id2);
            }
            else
            {
                keyValuePairs.Add("{{ID2_LABEL}}", string.Empty);
                keyValuePairs.Add("{{ID2}}", string.Empty);
            }
            
            // RACE is always present as a key, empty unless ShowRace is explicitly true.
            if (UserSettings.ShowRace.GetValueOrDefault())
                keyValuePairs.Add("{{RACE}}", GetRace(PdfData.Race));
            else
                keyValuePairs.Add("{{RACE}}", string.Empty);

            // Each optional label is paired with its value, so a template can put both
            // placeholders side by side and both vanish together.
            if (PdfData.Address != string.Empty)
            {
                keyValuePairs.Add("{{ADDRESS_LABEL}}", GetLocalizedString(StringtoLocalize.Address, "Address:"));
                keyValuePairs.Add("{{ADDRESS}}", PdfData.Address);
            }
            else
            {
                keyValuePairs.Add("{{ADDRESS_LABEL}}", string.Empty);
                keyValuePairs.Add("{{ADDRESS}}", string.Empty);
            }
            if (PdfData.Phone != string.Empty)
            {
                keyValuePairs.Add("{{PHONE_LABEL}}", GetLocalizedString(StringtoLocalize.Phone, "Phone Number:"));
                keyValuePairs.Add("{{PHONE}}", PdfData.Phone);
            }
            else
            {
                keyValuePairs.Add("{{PHONE_LABEL}}", string.Empty);
                keyValuePairs.Add("{{PHONE}}", string.Empty);
            }
            if (PdfData.Anamnesi != string.Empty)
            {
                keyValuePairs.Add("{{ANAMNESI_LABEL}}", GetLocalizedString(StringtoLocalize.Anamnesi, "Medical History:"));
                keyValuePairs.Add("{{ANAMNESI}}", PdfData.Anamnesi);
            }
            else
            {
                keyValuePairs.Add("{{ANAMNESI_LABEL}}", string.Empty);
                keyValuePairs.Add("{{ANAMNESI}}", string.Empty);
            }
            if (PdfData.DiagnosticQuestion != string.Empty)
            {
                keyValuePairs.Add("{{DIAGNOSTIC_QUERY_LABEL}}", GetLocalizedString(StringtoLocalize.DiagnosticQuestion, "Reason For Study:"));
                keyValuePairs.Add("{{DIAGNOSTIC_QUERY}}", PdfData.DiagnosticQuestion);
            }
            else
            {
                keyValuePairs.Add("{{DIAGNOSTIC_QUERY_LABEL}}", string.Empty);
                keyValuePairs.Add("{{DIAGNOSTIC_QUERY}}", string.Empty);
            }
            // INDICATION gets the interpretation with carriage returns turned into spaces, as in
            // the XML layout, while INT_STATEMENT above holds it unchanged.
            if (PdfData.Interpretation != null)
            {
                keyValuePairs.Add("{{INDICATION}}", PdfData.Interpretation.Replace('\r', ' '));
            }
            else
            {
                keyValuePairs.Add("{{INDICATION}}", string.Empty);
            }
            // OVERREADING_PHYSICIAN falls back to the localized "Not confirmed" text, so it is
            // filled whether or not the report is confirmed.
            if (PdfData.IsConfirmed)
            {
                keyValuePairs.Add("{{OVERREADING_PHYSICIAN}}", PdfData.ConfirmedBy);
            }
            else
            {
                keyValuePairs.Add("{{OVERREADING_PHYSICIAN}}", GetLocalizedString(StringtoLocalize.notconfirmed, "Not confirmed"));
            }

            // Every value is HTML-encoded as the dictionary is copied, so characters such as < and
            // & in patient text appear literally instead of being read as markup.
            return keyValuePairs.ToDictionary(kv => kv.Key, kv => WebUtility.HtmlEncode(kv.Value));
        }

        /// <summary>
        /// Replaces a page of a PDF document with the pages rendered from the HTML template. It
        /// relies on CustomReportHTML already being loaded; the font, colour and paper-size
        /// arguments are not read here.
        /// </summary>
        private void PrintCustomReportHTML(PdfFixedDocument document, PdfPage page, int pagenumber, int PageTotal, RectangleF size, Pdf_PatientData PdfData, PdfFont fontregular, PdfFont fontbold, bool SupportsColor, PDFPaperDimension paperDimension)
        {
            // The passed page is removed first; the converted pages are then added through
            // Pages.Add rather than being put into that page's slot.
            document.Pages.Remove(page);

            // The ContainsKey checks keep Add from throwing if the dictionary ever holds these
            // keys already; CreateDictionary currently adds neither of them.
            Dictionary<string, string> keyValuePairs = CreateDictionary(PdfData);
            if (!keyValuePairs.ContainsKey("{{PAGE_CURRENT}}"))
            {
                keyValuePairs.Add("{{PAGE_CURRENT}}", pagenumber.ToString());
            }
            if (!keyValuePairs.ContainsKey("{{PAGE_TOTAL}}"))
            {
                keyValuePairs.Add("{{PAGE_TOTAL}}", PageTotal.ToString());
            }

            // The converter writes a complete PDF into this memory stream, which is then opened as
            // a PdfFile.
            MemoryStream stream = new MemoryStream();
            Core.ConvertToPDF(this.CustomReportHTML, stream, keyValuePairs);
            PdfFile custompage = new PdfFile(stream);
            // When the converter produces no pages, the original page is still gone and nothing is
            // added in its place.
            if (custompage.PageCount > 0)
            {
                // Every page of the converted file is extracted and appended to the target
                // document in order.
                PdfPage[] Pages = custompage.ExtractPages(0, custompage.PageCount - 1);
                foreach (PdfPage p in Pages)
                {
                    document.Pages.Add(p);
                }
            }
        }
    }
}
