/*
 * Decorates each page of a finished PDF report with the ECG grid, a header and a footer, then
 * draws the lead curves into the document and, if the user asked for it, a median (average) beat
 * page. PrintPages drives the flow: it computes page rectangles through the Set*Size helpers and
 * hands the drawing to the shared LeadPDFDrawing object, which each Print method reads. Settings
 * and UserSettings are shared state read throughout. PrintAVG also writes to that state: it
 * replaces LeadPDFDrawing and can force UserSettings.Speed to 25 mm/s, and both changes stay after
 * the call. The remaining helpers build the page label, spacing strings and a short header drawn
 * through System.Drawing.
 */
using System;
using System.Drawing;
using System.Linq;
using Mivoza.Pdf;
using static Cyrinor.PDF.PDFCore;
using NLog;
using Mivoza.Pdf.Graphics;

namespace Cyrinor.PDF
{
    partial class PDFSettings
    {
        private void PrintPages(PdfFixedDocument document, PDFPaperDimension paperDimension, PDFPaperDimension drawDimension, PDFPaperDimension logoDimension, int fontSizeHeight, Pdf_LeadsData LeadsData, PdfFont streamFont, PdfFont streamBoldFont, PdfFont streamsmallFont, bool SupportsColor,Pdf_PatientData PDFPatientData)
        {
            // The footer rectangle is computed once from the header sizing and reused for every
            // page, since it does not depend on the page.
            RectangleF footerPrintSize = SetHeaderPrintPageSize(paperDimension, drawDimension);
            // The page count is read once before any drawing, so the loop decorates exactly the
            // pages that exist at this point.
            int pagenumbertotal = document.Pages.Count;
            int pagenumbercounter = 0;
            // A custom report with its own first page shifts the printed numbers by one, so page
            // index 0 is labelled as page 1 and its footer follows it.
            if (Settings.ReportCustom == true)
                if (Settings.CustomReportFirstPage == true)
                    pagenumbercounter = 1;

            for (int i = 0; i < pagenumbertotal; i++)
            {
                // Order per page is grid, then header, then footer, so the text is drawn on top of
                // the grid pattern.
                PrintGrid(document.Pages[i], paperDimension, fontSizeHeight, streamFont, streamBoldFont, streamsmallFont, SupportsColor);

                PrintHeader(document.Pages[i], paperDimension, drawDimension, logoDimension, fontSizeHeight, streamFont, streamBoldFont, streamsmallFont, PDFPatientData, i,Settings);

                PrintFooter(document.Pages[i], footerPrintSize, i + pagenumbercounter, pagenumbertotal, PDFPatientData, streamFont);
            }
            // Curves are drawn only after every page is decorated; the false flag selects the
            // normal lead drawing rather than the average one.
            PrintLeads(document, paperDimension, fontSizeHeight, LeadsData, streamFont, streamBoldFont, streamsmallFont);

            // The median page takes its colour choice from Settings.ColorRender, not from the
            // SupportsColor argument used for the grid.
            if (UserSettings.AttachMedianPage == true)
                PrintAVG(document, paperDimension, drawDimension, logoDimension, fontSizeHeight, LeadsData, streamFont, streamBoldFont, streamsmallFont, Settings.ColorRender.Value, PDFPatientData);
        }

        private void PrintGrid(PdfPage page, PDFPaperDimension paperDimension, int fontSizeHeight, PdfFont streamFont, PdfFont streamBoldFont, PdfFont streamsmallFont, bool SupportsColor)
        {
            RectangleF pgrid = SetGridSize(paperDimension, fontSizeHeight);
            // Grid style, both grid colours and the pattern switch all come from UserSettings, so
            // the same grid appears on every page.
            LeadPDFDrawing.setGridPrint(page, pgrid, UserSettings.Grid.Value, UserSettings.ColorGrid5mm.Value, UserSettings.ColorGrid1mm.Value, SupportsColor, UserSettings.DrawGridPattern.Value);
        }
        private void PrintHeader(PdfPage page, PDFPaperDimension paperDimension, PDFPaperDimension drawDimension, PDFPaperDimension logoDimension, int fontSizeHeight, PdfFont streamFont, PdfFont streamBoldFont, PdfFont streamsmallFont, Pdf_PatientData PDFPatientData,int PageNumber,Settings settings)
        {
            RectangleF pheadersize = SetHeaderPrintPageSize(paperDimension, drawDimension);
            RectangleF plogosize = new RectangleF();
            // Without a report logo the logo rectangle stays a default empty RectangleF.
            if (UserSettings.IsReportLogo == true)
                plogosize = SetLogoPrintPageSize(logoDimension);

            if (UserSettings.ShortHeader == true)
                PrintShortHeader(page, pheadersize, PDFPatientData, streamFont, streamBoldFont, streamsmallFont, plogosize, PageNumber);
            else
                PrintFullHeader(page, pheadersize, PDFPatientData, streamFont, streamBoldFont, streamsmallFont, plogosize, PageNumber);
        }
        private void PrintLeads(PdfFixedDocument document, PDFPaperDimension paperDimension, int fontSizeHeight, Pdf_LeadsData LeadsData, PdfFont streamFont, PdfFont streamBoldFont, PdfFont streamsmallFont)
        {
            RectangleF pleadprint = SetLeadsPrintPageSize(paperDimension, fontSizeHeight);
            LeadPDFDrawing.DrawingPDF(document, pleadprint, LeadsData, streamFont, streamsmallFont, UserSettings, false);
        }
        /// <summary>
        /// Redraws the averaged beats on a fresh drawing object, using the same sizing helpers as
        /// the normal pages.
        /// </summary>
        private void PrintAVG(PdfFixedDocument document, PDFPaperDimension paperDimension, PDFPaperDimension drawDimension, PDFPaperDimension logoDimension, int fontSizeHeight, Pdf_LeadsData LeadsData, PdfFont streamFont, PdfFont streamBoldFont, PdfFont streamsmallFont, bool SupportsColor, Pdf_PatientData PDFPatientData)
        {
            myLogger.Info(LOG_BEGIN);

            /*forced del speed*/
            if (UserSettings.Speed != PrintSpeed.speed25mms)
            {
                myLogger.Warn("Forced AVG to speed from " + UserSettings.Speed.ToString() + " to 25mm/s");
                UserSettings.Speed = PrintSpeed.speed25mms;
            }

            // Replaces the shared drawing object and recalibrates its pixel scale from the
            // rhythm's sample duration before checking whether any average data exists.
            LeadPDFDrawing = new LeadDrawing(false);
            LeadPDFDrawing.SetPixelDimension(paperDimension, UserSettings, LeadsData.Rhythm.SamplesDuration_us);
            // With no average samples nothing is drawn, but the replaced drawing object and the
            // forced speed remain in effect.
            if (LeadsData.Avg.SamplesCount == 0)
            {
                myLogger.Warn("Avg samples not found");
                return;
            }

            RectangleF pheadersize = SetHeaderPrintPageSize(paperDimension, drawDimension);
            RectangleF pleadsize = SetLeadsPrintPageSize(paperDimension, fontSizeHeight);
            RectangleF pgrid = SetGridSize(paperDimension, fontSizeHeight);

            RectangleF plogosize = new RectangleF();
            if (UserSettings.IsReportLogo == true)
                plogosize = SetLogoPrintPageSize(logoDimension);

            // The true flag asks DrawingPDF for the average rendering.
            LeadPDFDrawing.DrawingPDF(document, pleadsize, LeadsData, streamFont, streamsmallFont, UserSettings, true);
        }

        /// <summary>
        /// Returns an empty label when FirstPageNumber is 0; otherwise it shifts the page by the
        /// configured start. Example: FirstPageNumber 3 and pagenumber 1 give 1 + (3 - 1) = 3, so
        /// the label is "Page 3".
        /// </summary>
        private string GetPageNumberString(int pagenumber)
        {
            if (UserSettings.FirstPageNumber == 0) return String.Empty;

            int? dPage;
            dPage = (int?)pagenumber + (UserSettings.FirstPageNumber - 1);

            return String.Format("{0} {1}", GetLocalizedString(StringtoLocalize.page, "Page"), dPage);
        }
        /// <summary>
        /// Builds a run of spaces roughly as wide as InputS in the given font. Example: a 50-unit
        /// name with 4-unit spaces gives 12 + 1 = 13 appended spaces, plus the initial one, for 14
        /// in all.
        /// </summary>
        string GetStringSpace(System.Drawing.Graphics xGraphics, string InputS, Font xFont)
        {
            string StringSpace = " ";
            SizeF printSize = new SizeF();
            // Measure a space
            printSize = xGraphics.MeasureString(" ", xFont);
            SizeF patName = new SizeF();
            // Measure the name of the patient.
            patName = xGraphics.MeasureString(InputS, xFont);

            // Add a certain number of spaces.
            int spaces = (int)(patName.Width / printSize.Width) + 1;
            for (int i = 0; i < spaces; i++)
                StringSpace = StringSpace + " ";

            return StringSpace;
        }
        /// <summary>
        /// Splits the header area into two halves: patient name and IDs are drawn on the left, and
        /// the time range and heart rate are drawn right-aligned.
        /// </summary>
        private void PrintShortHeader(System.Drawing.Graphics xGraphics, Pdf_PatientData PdfData, PDFPrint print, Font font, Font boldFont, Font fontsmall, RectangleF sizeOfLogo, int PageNumber)
        {
            myLogger.Info(LOG_BEGIN);

            RectangleF printerSize = print.SizePrint;
            SolidBrush blackBrush = new SolidBrush(Color.Black);

            // The top edge is the page margin plus the optional header offset, treated as 0 when
            // unset.
            RectangleF firstRect = new RectangleF(printerSize.X, MarginsTop + (Settings.OffSetHeader ?? 0), printerSize.Width / 2, printerSize.Height);
            RectangleF secondRect = new RectangleF(printerSize.X + firstRect.Width, firstRect.Y, printerSize.Width / 2, printerSize.Height);

            float height = 0;

            string outString = string.Empty;

            height = firstRect.Y;
            outString = string.Empty;
            // The "Last, First" part is skipped only when RemoveEmptyFields is on and both names
            // are empty; five spaces separate it from the Id.
            if (Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && (PdfData.LastName != string.Empty || PdfData.FirstName != string.Empty)))
            {
                outString = PdfData.LastName + ", " + PdfData.FirstName + new string(' ', 5);
            }
            outString = outString + PdfData.Id;
            if (PdfData.Id2 != null && PdfData.Id2.Length > 0)
                outString = outString + new string(' ', 1) + PdfData.Id2;

            xGraphics.DrawString(outString, font, blackBrush, firstRect.X, height);

            height = secondRect.Y;
            // First() throws if ExamDateTime is empty; only a null first entry skips the timestamp
            // block.
            if (PdfData.ExamDateTime.First() != null)
            {
                DateTime? myTime = PdfData.ExamDateTime.First();
                // Outside rest output each page covers a fixed time span per speed, so the start
                // time advances by page. Example: at 25 mm/s page 2 starts 2 × 10000 ms = 20 s
                // after the exam time.
                if (Settings.IsRestOutput == false)
                switch (Settings.Speed)
                {
                    case PrintSpeed.speed50mms: myTime = myTime.Value.AddMilliseconds(5000 * (PageNumber)); break;
                    case PrintSpeed.speed25mms: myTime = myTime.Value.AddMilliseconds(10000 * (PageNumber)); break;
                    case PrintSpeed.speed10mms: myTime = myTime.Value.AddMilliseconds(25000 * (PageNumber)); break;
                    case PrintSpeed.speed5mms: myTime = myTime.Value.AddMilliseconds(50000 * (PageNumber)); break;
                }
                outString = Token.DateEnc(myTime, true, Settings.ShowSecondsInTimestamp.Value);

                // For multi-lead layouts the end of the displayed span is appended. Example: a
                // 10:00:20 start at 25 mm/s ends at 10:00:30, formatted with DateEnc's second
                // argument false.
                if (Settings.IsRestOutput == false && Settings.LayoutName != LeadView._1x1 && Settings.Speed != null)
                {
                    DateTime endTimeCurve = (DateTime)myTime;
                    switch (Settings.Speed)
                    {
                        case PrintSpeed.speed50mms: endTimeCurve = endTimeCurve.AddMilliseconds((5000)); outString = outString + "-" + Token.DateEnc(endTimeCurve, false, Settings.ShowSecondsInTimestamp.Value); break;
                        case PrintSpeed.speed25mms: endTimeCurve = endTimeCurve.AddMilliseconds((10000)); outString = outString + "-" + Token.DateEnc(endTimeCurve, false, Settings.ShowSecondsInTimestamp.Value); break;
                        case PrintSpeed.speed10mms: endTimeCurve = endTimeCurve.AddMilliseconds((25000)); outString = outString + "-" + Token.DateEnc(endTimeCurve, false, Settings.ShowSecondsInTimestamp.Value); break;
                        case PrintSpeed.speed5mms: endTimeCurve = endTimeCurve.AddMilliseconds((50000)); outString = outString + "-" + Token.DateEnc(endTimeCurve, false, Settings.ShowSecondsInTimestamp.Value); break;
                        default: break;
                    }
                }
            }
            outString = outString + " " + PdfData.HR + '/' + PdfData.AvgRR + " " + GetLocalizedString(StringtoLocalize.bpm, "bpm") + "/" + GetLocalizedString(StringtoLocalize.ms, "ms");

            SizeF leftSpaceSize = xGraphics.MeasureString(outString, font);
            // Right alignment subtracts the measured text width from the print width, not from X +
            // Width, so the text ends at printerSize.Width.
            xGraphics.DrawString(outString, font, blackBrush, printerSize.Width - leftSpaceSize.Width, height);
        }
    }
}
