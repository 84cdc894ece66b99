/*
 * Builds the PDF/A document for a resting ECG recording, and holds the settings, page-geometry and
 * localized-text helpers that the rest of the partial class uses while drawing. PrintSCPToPDF is
 * the main path. It creates the document with an embedded sRGB output intent and writes patient
 * and exam fields into the information dictionary. It then adds landscape lead pages and an
 * optional median page, an optional A4 custom report page that can be moved to the front, a demo
 * watermark, and per-page compression. The margin and draw-size fields are shared, so margins
 * computed by one sizing method are read by the next, and Settings must be assigned before any
 * drawing because the setter fills UserSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using static Cyrinor.PDF.PDFCore;
using System.Drawing;

namespace Cyrinor.PDF
{
    internal partial class PDFSettings
    {
        public const string LOG_BEGIN = "BEGIN";
        public const string LOG_END = "END";
        public const string VUOTO = "--- ";
        /// <summary>
        /// Millimetres per inch, so a millimetre length divided by this gives inches.
        /// </summary>
        public const double MM_TO_INCH_CONVERSION_FACTOR = 25.4d;
        /// <summary>
        /// PDF user space has 72 points per inch.
        /// </summary>
        public const int PDF_DPI = 72;
        /// <summary>
        /// 842 matches 297 mm times PDF_DPM (about 841.9), so this pair holds the A4 long side as
        /// the width.
        /// </summary>
        public const int A4_WIDTH = 842;
        public const int A4_HEIGHT = 596;
        public const int LOGO_WIDTH_MM = 40;
        public const int LOGO_HEIGHT_MM = 25;
        public const int CUSTOM_WIDTH_MM = 202;
        public const int CUSTOM_HEIGHT_MM = 270;
        public const int A4_WIDTH_MM = 210;
        public const int A4_HEIGHT_MM = 297;
        // pixel
        public const float A4_WIDTH_HINCH = 826.77167f;
        /// <summary>
        /// 826.77167 is 210 / 25.4 × 100 and 1169.2914 is 297 / 25.4 × 100, so this pair is the A4
        /// size in hundredths of an inch.
        /// </summary>
        public const float A4_HEIGHT_HINCH = 1169.2914f;
        public const int DRAW_SIZE_WIDTH_MM = 196;
        public const int DRAW_SIZE_HEIGHT_MM = 255;
        /// <summary>
        /// Written by SetLeadsPrintPageSize and SetGridSize; whichever of them ran last decides the
        /// values.
        /// </summary>
        private float WidthToDraw;
        private float HeightToDraw;
        /// <summary>
        /// Header offset added below the top margin by the lead and grid rectangles; it depends on
        /// the font size and ShortHeader.
        /// </summary>
        private float myHeaderHeight;
        /// <summary>
        /// Replaced with a new instance on every PrintSCPToPDF call.
        /// </summary>
        private LeadDrawing LeadPDFDrawing;
        /// <summary>
        /// About 2.8346 points per millimetre; for example 210 mm × 72 / 25.4 gives 595.3 points.
        /// </summary>
        public const double PDF_DPM = 72d / MM_TO_INCH_CONVERSION_FACTOR;
        private PDFCore.Settings UserSettings;
        private PDFCore.CustomReportSettings CustomReportXML;
        private Stream CustomReportHTML;


        #region PDF Settings Properties
        public PDFCore.Settings Settings
        {
            get
            {
                return UserSettings;
            }
            // The setter does not keep the caller's object; it copies the values into an instance
            // this class owns.
            set
            {
                this.SetUserSettings(value);
            }
        }

        public PDFCore.CustomReportSettings CustomReportSettings
        {
            get
            {
                return CustomReportXML;
            }
            set { this.CustomReportXML = value; }
        }

        /// <summary>
        /// True whenever no XML custom report settings are held, so having no XML settings is read
        /// as an HTML report.
        /// </summary>
        public bool IsCustomReportHtml
        {
            get
            {
                if (CustomReportSettings == null)
                    return true;
                return false;
            }

        }

        /// <summary>
        /// Creates UserSettings on first use, then copies the incoming values into it, so later
        /// changes to the caller's object are not seen here.
        /// </summary>
        private void SetUserSettings(PDFCore.Settings Settings)
        {
            if (this.UserSettings == null)
                this.UserSettings = new PDFCore.Settings();

            this.UserSettings.CopyFrom(Settings, false);
            // ShowMeasureAndDiagno stays true only when the custom report is off and the
            // measurement block content is RestingFull; either condition alone clears it.
            this.ShowMeasureAndDiagno = true;
            if (this.UserSettings.ReportCustom == true)
                this.ShowMeasureAndDiagno = false;
            if (this.UserSettings.MeasBlockContent != MeasurementBlockContent.RestingFull)
                this.ShowMeasureAndDiagno = false;

        }

        /// <summary>
        /// These Check methods read Nullable.Value, so they throw InvalidOperationException if the
        /// flag has no value, and they need Settings to have been assigned first.
        /// </summary>
        public bool CheckAVGAttachment()
        {
            return this.UserSettings.AttachMedianPage.Value;
        }

        public bool CheckCustomReport()
        {
            return this.UserSettings.ReportCustom.Value;
        }

        public bool CheckSmoothingFilter()
        {
            return this.UserSettings.SmoothingFilter.Value;
        }

        public bool CheckCompressPDF()
        {
            return this.UserSettings.CompressPDF.Value;
        }
        #endregion PDF Settings Properties


        /// <summary>
        /// Centres a content box of paperDimension's pixel size on the page and stores all four
        /// margins in the shared fields.
        /// </summary>
        private RectangleF SetCustomReportPrintPageSize(PdfPage page, PDFPaperDimension paperDimension)
        {
            #region Pdf Page Size
            // The page size is truncated to whole units before the margins are computed.
            Size paperSize = new Size((int)page.Width, (int)page.Height);

            MarginsLeft = ((float)paperSize.Width - paperDimension.PixelSize.Width) / 2;
            // The right margin is the remainder rather than a second halving, so left + content +
            // right always adds up to the truncated page width. For example, page 595 and content
            // 553 give a left margin of 21 and a right margin of 21.
            MarginsRight = (float)paperSize.Width - paperDimension.PixelSize.Width - MarginsLeft;
            MarginsTop = ((float)paperSize.Height - paperDimension.PixelSize.Height) / 2;
            MarginsBottom = (float)paperSize.Height - paperDimension.PixelSize.Height - MarginsTop;

            return new RectangleF(MarginsLeft, MarginsTop, paperDimension.PixelSize.Width, paperDimension.PixelSize.Height);
            #endregion               

        }
        /// <summary>
        /// Uses the paper and draw Height values for the horizontal margins and the Width values
        /// for the vertical ones, which matches the landscape pages whose width is set from
        /// PixelSize.Height.
        /// </summary>
        internal RectangleF SetHeaderPrintPageSize(PDFPaperDimension paperDimension, PDFPaperDimension drawDimension)
        {
            MarginsLeft = (((float)paperDimension.PixelSize.Height - (float)drawDimension.PixelSize.Height) / 2);
            MarginsRight = (float)paperDimension.PixelSize.Height - (float)drawDimension.PixelSize.Height - MarginsLeft;
            MarginsTop = (((float)paperDimension.PixelSize.Width - (float)drawDimension.PixelSize.Width) / 2);

            MarginsBottom = (float)paperDimension.PixelSize.Width - (float)drawDimension.PixelSize.Width - MarginsTop;

            // The rectangle's height is the draw Width minus the bottom margin just computed.
            return new RectangleF(MarginsLeft, MarginsTop, drawDimension.PixelSize.Height, ((float)drawDimension.PixelSize.Width - MarginsBottom));
        }

        /// <summary>
        /// Reads the margin fields, so a sizing method that sets them must have run first.
        /// </summary>
        private RectangleF SetLeadsPrintPageSize(PDFPaperDimension paperDimension, int fontSize)
        {
            // OneMM holds five millimetres in pixels, so the 51 × 36 box spans 255 × 180 mm and
            // the 51 × 32 box spans 255 × 160 mm.
            float OneMM = (float)(paperDimension.PixelInOneMm * 5);
            if (UserSettings.ShortHeader.GetValueOrDefault() == true)
            {

                WidthToDraw = (float)OneMM * 51;
                HeightToDraw = (float)OneMM * 36;
                // With an 8-point font, the short header offset is 24 and the full header offset
                // is 92.
                myHeaderHeight = fontSize * 3;
            }
            else
            {

                WidthToDraw = (float)OneMM * 51;
                HeightToDraw = (float)OneMM * 32;
                myHeaderHeight = fontSize * 11.5f;
            }


            // The lead area is shifted one OneMM unit (5 mm) right of the left margin and sits
            // below the header.
            return new RectangleF(MarginsLeft + (float)OneMM, MarginsTop + myHeaderHeight, WidthToDraw, HeightToDraw);
        }

        /// <summary>
        /// Width and height are taken from PixelSize.Height and PixelSize.Width respectively, the
        /// same swap used for the page sizes.
        /// </summary>
        private RectangleF SetLogoPrintPageSize(PDFPaperDimension drawDimension)
        {
            return new RectangleF(MarginsLeft, MarginsTop, drawDimension.PixelSize.Height, drawDimension.PixelSize.Width);
        }

        /// <summary>
        /// Same sizes as SetLeadsPrintPageSize, but the rectangle starts at the left margin with no
        /// 5 mm shift.
        /// </summary>
        private RectangleF SetGridSize(PDFPaperDimension paperDimension, int fontSize)
        {
            double OneMM = paperDimension.PixelInOneMm * 5;
            if (UserSettings.ShortHeader.GetValueOrDefault() == true)
            {
                WidthToDraw = (float)(OneMM * 51);
                HeightToDraw = (float)(OneMM * 36);
                myHeaderHeight = fontSize * 3;
            }
            else
            {
                WidthToDraw = (float)(OneMM * 51);
                HeightToDraw = (float)(OneMM * 32);
                myHeaderHeight = fontSize * 11.5f;
            }

            return new RectangleF(MarginsLeft, MarginsTop + myHeaderHeight, WidthToDraw, HeightToDraw);
        }


        /// <summary>
        /// Any value not matched here falls back to the not-known text; the unknown and unspecified
        /// cases default to two spaces when no translation exists.
        /// </summary>
        private string GetGender(SCPDefs.SEX gender)
        {
            if (gender == SCPDefs.SEX.Male)
                return GetLocalizedString(StringtoLocalize.male, "Male");
            if (gender == SCPDefs.SEX.Female)
                return GetLocalizedString(StringtoLocalize.female, "Female");
            if (gender == SCPDefs.SEX.Sex_notknow)
                return GetLocalizedString(StringtoLocalize.sexnotknow, "  ");
            if (gender == SCPDefs.SEX.Sex_unspecified)
                return GetLocalizedString(StringtoLocalize.sexunspecified, "  ");
            return GetLocalizedString(StringtoLocalize.sexnotknow, "  ");
        }

        private string GetAgeUnit(SCPDefs.AGE_TYPE ageunit)
        {
            if (ageunit == SCPDefs.AGE_TYPE.Year)
                return GetLocalizedString(StringtoLocalize.years, "Y");
            if (ageunit == SCPDefs.AGE_TYPE.Months)
                return GetLocalizedString(StringtoLocalize.months, "M");
            if (ageunit == SCPDefs.AGE_TYPE.Weeks)
                return GetLocalizedString(StringtoLocalize.weeks, "W");
            if (ageunit == SCPDefs.AGE_TYPE.Days)
                return GetLocalizedString(StringtoLocalize.days, "D");
            if (ageunit == SCPDefs.AGE_TYPE.Hours)
                return GetLocalizedString(StringtoLocalize.hours, "H");
            
            // Unmatched units give the localized not-specified text, or two spaces as the default.
            return GetLocalizedString(StringtoLocalize.ageunitnotspecified, "  "); 

        }

        private string GetHeightUnit(SCPDefs.HEIGHT heightunit)
        {
            if (heightunit == SCPDefs.HEIGHT.CentiMeter)
                return GetLocalizedString(StringtoLocalize.cm, "cm");
            if (heightunit == SCPDefs.HEIGHT.Inches)
                return GetLocalizedString(StringtoLocalize.inch, "in");
            if (heightunit == SCPDefs.HEIGHT.MilliMeter)
                return GetLocalizedString(StringtoLocalize.mm, "mm");
            
            return GetLocalizedString(StringtoLocalize.heightunitnotspecified, "  "); 

        }

        private string GetWeightUnit(SCPDefs.WEIGHT weightunit)
        {
            if (weightunit == SCPDefs.WEIGHT.Kilogram)
                return GetLocalizedString(StringtoLocalize.kg, "kg");
            if (weightunit == SCPDefs.WEIGHT.Gram)
                return GetLocalizedString(StringtoLocalize.gr, "gr");
            if (weightunit == SCPDefs.WEIGHT.Pounds)
                return GetLocalizedString(StringtoLocalize.pd, "lb");
            if (weightunit == SCPDefs.WEIGHT.Ounces)
                return GetLocalizedString(StringtoLocalize.oz, "oz");
 
            return GetLocalizedString(StringtoLocalize.weightunitnotspecified, "  "); 
        }

        private string GetRace(SCPDefs.RACE race)
        {
            if (race == SCPDefs.RACE.Caucasian)
                return GetLocalizedString(StringtoLocalize.race_caucasian, "Caucasian");
            if (race == SCPDefs.RACE.Black)
                return GetLocalizedString(StringtoLocalize.race_black, "Black");
            if (race == SCPDefs.RACE.Oriental)
                return GetLocalizedString(StringtoLocalize.race_oriental, "Oriental");
            else
            {
                // Only when ShowUndefinedValues is false and the race is Unspecified is the
                // localized lookup skipped; every other unmatched value goes through race_unspec.
                if (Settings.ShowUndefinedValues == false && race == SCPDefs.RACE.Unspecified)
                    return "  ";
                else
                    return GetLocalizedString(StringtoLocalize.race_unspec, "  ");
            }
        }

        public LocalizationHandler LocalizationLookupHandler
        {
            get
            {
                // Read through from the current Settings on each access, so it needs Settings to
                // have been assigned.
                return this.Settings.LocalizationLookupHandler;
            }
        }

        public string GetLocalizedString(StringtoLocalize stringHeader, string defaultString)
        {
            // A null or empty translation falls back to the caller's default, so a missing key
            // never leaves a blank where a default was given.
            string returnValue = LocalizationLookupHandler(stringHeader);
            if (string.IsNullOrEmpty(returnValue))
                return defaultString;
            return returnValue;
        }



        #region SCP-ECG To Print Settings
        public void PrintSCPToPrint(PrintPageEventArgs printPage, PDFPrint print, Pdf_PatientData PdfData, Pdf_LeadsData leadsData)
        {
            myLogger.Info(LOG_BEGIN);
            // Only the lead drawing is done on the print path; the patient data argument is not
            // read here.
            SetPrintLeads(printPage, print, leadsData);
        }
        #endregion SCP-ECG To Print Settings

        #region SCP-ECG To PDF Settings
        public PdfFixedDocument PrintSCPToPDF(Pdf_PatientData PdfPatienData, Pdf_LeadsData LeadsData, PdfFont normalFont, PdfFont boldFont, PdfFont smallFont, PdfFont watermarkFont)
        {
            myLogger.Info(LOG_BEGIN);
            
            // The 202 × 270 mm paper and the 196 × 255 mm drawing area are used for the lead
            // pages.
            PDFPaperDimension paperDimension = new PDFPaperDimension(CUSTOM_WIDTH_MM, CUSTOM_HEIGHT_MM);
            
            PDFPaperDimension drawDimension = new PDFPaperDimension(DRAW_SIZE_WIDTH_MM, DRAW_SIZE_HEIGHT_MM);
            // The logo dimension is built with the height constant first and the width constant
            // second.
            PDFPaperDimension logoDimension = new PDFPaperDimension(LOGO_HEIGHT_MM, LOGO_WIDTH_MM);            

            // Create a fixed PDF document
            PdfFixedDocument pdfDocument = new PdfFixedDocument();

            //====Create the color profile=============================================== 
            PdfIccColorSpace colorSpace = new PdfIccColorSpace();
            //set color profile
            Stream st = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(RES_ROOT_PATH + "icc.rgb.icc");
            // The embedded ICC profile is copied into memory because the color space takes its
            // bytes as an array.
            MemoryStream ms = new MemoryStream();
            st.CopyTo(ms);
            colorSpace.IccProfile = ms.ToArray();
            //set the output intent
            PdfOutputIntent outputIntent = new PdfOutputIntent();
            // The output intent ties the sRGB profile to the document, as PDF/A requires for
            // device-dependent color.
            outputIntent.Type = Mivoza.Pdf.PdfOutputIntentType.PdfA;
            outputIntent.Info = "sRGB IEC61966-2.1";
            outputIntent.OutputConditionIdentifier = "Custom";
            outputIntent.DestinationOutputProfile = colorSpace;
            //set the output intent for the document             
            pdfDocument.OutputIntents = new Mivoza.Pdf.PdfOutputIntentCollection();
            pdfDocument.OutputIntents.Add(outputIntent);
            //==========================================================================
            
            pdfDocument.DocumentInformation = new PdfDocumentInformation();
            pdfDocument.DocumentInformation.Author = "Example Medical Ltd";
            pdfDocument.DocumentInformation.Title = "ECG";
            pdfDocument.DocumentInformation.Creator = "Cyrinor.PDF";
            pdfDocument.DocumentInformation.Producer = "Example Medical Ltd";
            pdfDocument.DocumentInformation.Keywords = "RESTING,ECG";
            pdfDocument.DocumentInformation.Subject = "Resting ECG";
            
            // Each custom information key is "/" plus the enum name, for example "/Firstname", so
            // readers of the file can find patient fields by these names.
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Firstname.ToString()] = new PdfCosString(PdfPatienData.FirstName);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Lastname.ToString()] = new PdfCosString(PdfPatienData.LastName);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.PatientId.ToString()] = new PdfCosString(PdfPatienData.Id);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.PatientId2.ToString()] = new PdfCosString(PdfPatienData.Id2);

            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Gender.ToString()] = new PdfCosString(Token.GenderEnc(PdfPatienData.Gender));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Race.ToString()] = new PdfCosString(Token.RaceEnc(PdfPatienData.Race));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Birthdate.ToString()] = new PdfCosString(Token.DateShortEnc(PdfPatienData.BirthTime, "yyyyMMdd"));

            // Age, weight and height are written as the number followed directly by the encoded
            // unit, with no separator between them.
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Age.ToString()] = new PdfCosString(PdfPatienData.age.ToString() + Token.AgeUnitEnc(PdfPatienData.ageunit));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Weight.ToString()] = new PdfCosString(PdfPatienData.weight.ToString() + Token.WeightUnitEnc(PdfPatienData.weightunit));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Height.ToString()] = new PdfCosString(PdfPatienData.height.ToString() + Token.HeightUnitEnc(PdfPatienData.heightunit));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Notes.ToString()] = new PdfCosString(PdfPatienData.Notes);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Location.ToString()] = new PdfCosString(PdfPatienData.DeviceDepNum.ToString());
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.ExtraInfo.ToString()] = new PdfCosString(PdfPatienData.OrderStore);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.AccessionNumber.ToString()] = new PdfCosString(PdfPatienData.Accession);
            // Enumerable.First throws InvalidOperationException when ExamDateTime is empty, so at
            // least one exam time must be present.
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.TimeOfAcquisition.ToString()] = new PdfCosString(Token.DateEnc(PdfPatienData.ExamDateTime.First(), "yyyyMMddHHmmss"));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.TimeOfReview.ToString()] = new PdfCosString(Token.DateEnc(PdfPatienData.ConfirmedDate, "yyyyMMddHHmmss"));
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Physician.ToString()] = new PdfCosString(PdfPatienData.ConfirmedBy);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.OrderStore.ToString()] = new PdfCosString(PdfPatienData.OrderStore);
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.AcquiringDeviceID.ToString()] = new PdfCosString(PdfPatienData.AcquiringDeviceId.ToString());
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.AcquiringSN.ToString()] = new PdfCosString(PdfPatienData.AcquiringSN.ToString());
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Department.ToString()] = new PdfCosString(PdfPatienData.Department);
            // The modality is always written as RESTING, whatever the input data holds.
            pdfDocument.DocumentInformation.CosDictionary["/" + Token.FIELDS.Modality.ToString()] = new PdfCosString("RESTING");
            pdfDocument.XmpMetadata = new PdfXmpMetadata();
            // PDF/A-3a (level A) needs a tagged document with a structure tree and a language, as
            // 007 sets them for its custom page.
            pdfDocument.Language = Settings.CultureInfo.Name;
            // Marking the PDF as tagged and giving it a Document root element goes together with
            // the Language set above.
            pdfDocument.MarkInformation = new Mivoza.Pdf.LogicalStructure.PdfMarkInformation();
            pdfDocument.MarkInformation.IsTaggedPdf = true;
            pdfDocument.StructureTree = new Mivoza.Pdf.LogicalStructure.PdfStructureTree();
            pdfDocument.StructureTree.StructureElements = new Mivoza.Pdf.LogicalStructure.PdfStructureElement("Document");
            #region Lead Drawing

            LeadPDFDrawing = new LeadDrawing(false);
            LeadPDFDrawing.SetPixelDimension(paperDimension, UserSettings, LeadsData.Rhythm.SamplesDuration_us);
            // The sample count comes from the rhythm samples of the first lead in the layout;
            // First throws if no sample carries that lead ID.
            int LeadSampleCount = (from l in LeadsData.Rhythm.Samples
                                   where l.LeadID == LeadsData.ScpLayout.Leads.First<SCPDefs.LEAD>()
                                   select l).First().LeadData.Length;
            
            int numberofPage = LeadPDFDrawing.CalculateNumberOfPages(LeadSampleCount, LeadsData.ScpLayout);
            // The 12COMPLEX layout always fits on one page, whatever the sample count.
            if (LeadsData.ScpLayout.Name == LeadView._12COMPLEX)
                numberofPage = 1;
            #endregion Lead Drawing

            #region Initialize the pages
            int fontSize = (int)(normalFont.Size);
            // The median page is counted here, before the pages are created, so it gets its own
            // page in the loop.
            if (UserSettings.AttachMedianPage.GetValueOrDefault() == true)
                numberofPage++;

            // Without DrawRestPage no lead pages are added, and numberofPage only matters later
            // for the custom report.
            if (UserSettings.DrawRestPage.GetValueOrDefault() == true)
            {
                for (int Page = 0; Page < numberofPage; Page++)
                {
                    PdfPage page = new PdfPage();
                    // Height and width are swapped from the 202 × 270 mm dimension, which gives
                    // landscape pages.
                    page.Height = paperDimension.PixelSize.Width;
                    page.Width = paperDimension.PixelSize.Height;
                    pdfDocument.Pages.Add(page);
                }

                PrintPages(pdfDocument, paperDimension, drawDimension, logoDimension, fontSize, LeadsData, normalFont, boldFont, smallFont, Settings.ColorRender.Value
                    , PdfPatienData);
            }
            
            #region Garbage collector calling
            GC.Collect();
            GC.WaitForPendingFinalizers();
            #endregion Garbage collector calling
            #endregion Initialize the pages

            #region Print Custom Report

            if (UserSettings.ReportCustom.GetValueOrDefault())
            {
                // The custom report uses an upright A4 page, with a 195 × 267 mm content box
                // centred on it by SetCustomReportPrintPageSize.
                PDFPaperDimension pageDimensionCustomReport = new PDFPaperDimension(A4_WIDTH_MM, A4_HEIGHT_MM);
                PDFPaperDimension customReportDimension = new PDFPaperDimension(195, 267);
                
                // create the new page with 210 X 297 size of A4 paper
                PdfPage page = new PdfPage();
                page.Height = pageDimensionCustomReport.PixelSize.Height;
                page.Width = pageDimensionCustomReport.PixelSize.Width;
                pdfDocument.Pages.Add(page);

                // Count is taken after the add, so the new custom page sits at index
                // currentPageIndex - 1.
                int currentPageIndex = pdfDocument.Pages.Count;

                RectangleF CustomReportSize = SetCustomReportPrintPageSize(page, customReportDimension);

                // With lead pages present, the number handed to PrintCustomReport becomes 1 when
                // the report goes first, and otherwise one more than the lead count. For example,
                // 2 lead pages and a median page give 3, which becomes 4.
                if (UserSettings.CustomReportFirstPage.GetValueOrDefault())
                {
                    if (UserSettings.DrawRestPage.GetValueOrDefault())
                        numberofPage = 1;
                }
                else
                {
                    if (UserSettings.DrawRestPage.GetValueOrDefault())
                        numberofPage++;
                }
                // The current page count is passed as the total, and PrintCustomReport may add
                // further pages after this one.
                PrintCustomReport(pdfDocument, pdfDocument.Pages[currentPageIndex - 1], numberofPage, pdfDocument.Pages.Count, CustomReportSize, PdfPatienData, normalFont, boldFont
                    , Settings.ColorRender.Value, paperDimension);

                #region Move Analysis page to FIRST PAGE
                
                if (UserSettings.CustomReportFirstPage.GetValueOrDefault())
                {
                    if (UserSettings.DrawRestPage.GetValueOrDefault())
                    {
                        // The custom pages were appended last (an HTML template may give several).
                        // They are moved to the front, in their order, only when lead pages exist;
                        // otherwise they are already the first pages.
                        for (int customPageIndex = currentPageIndex - 1; customPageIndex < pdfDocument.Pages.Count; customPageIndex++)
                        {
                            // Each page is removed and reinserted, so Count does not change during
                            // the loop. For example, with lead pages at 0–2 and custom pages at 3
                            // and 4, page 3 moves to 0 and page 4 moves to 1.
                            PdfPage customPage = pdfDocument.Pages[customPageIndex];
                            pdfDocument.Pages.RemoveAt(customPageIndex);
                            pdfDocument.Pages.Insert(customPageIndex - (currentPageIndex - 1), customPage);
                        }
                    }
                }  
                #endregion Move Analysis page to FIRST PAGE
            }
            #endregion Print Custom Report

            #region Print Watermark
            // The watermark runs after the reordering, so it is applied to every page, custom
            // pages included.
            if (PdfPatienData.DemoMode == true)
                PrintWaterMark(pdfDocument, watermarkFont);
            #endregion Print Watermark
            
            // Compression runs last, after the watermark, so no drawing follows this call on any
            // page.
            if(this.Settings.CompressAndClose == true)
            {
                foreach (PdfPage pdfPage in pdfDocument.Pages)
                {
                    pdfPage.Graphics.CompressAndClose();                    
                }
            }

            return pdfDocument;
        }

        #region Print Footer

        internal void PrintFooter(PdfPage page, RectangleF size, int pageNumber, int pageTotal, Pdf_PatientData PdfData, PdfFont streamFont)
        {
            // When footers are off, nothing is drawn at all, not even the page number.
            if (this.Settings.PrintFooter == false)
                return;
            // With a custom report enabled, the total shown is one higher than the caller's count.
            if (Settings.ReportCustom.GetValueOrDefault())
                pageTotal++;
            PdfBrush Brush = new PdfBrush(PdfRgbColor.Black);
           
           
            int fontSize = (int)(streamFont.Size);
            string textToprint = "";
            string department = "";
            // An empty department is replaced by a run of spaces so the rest of the footer keeps
            // its position.
            if (PdfData.Department == "")
                department = "              ";
            else
                department = PdfData.Department;
            textToprint += department + "   ";
            // Speed and gain are truncated to integers before the unit is added; for example 25.0
            // becomes "25" followed by the mm/s text.
            textToprint += ((int)this.UserSettings.Speed.Value).ToString() + GetLocalizedString(StringtoLocalize.mm_sec, "mm/s");
            textToprint += "     " + ((int)this.UserSettings.Gain.Value).ToString() + GetLocalizedString(StringtoLocalize.mm_mV, "mm/mV");
            textToprint += "   " + PdfData.FilterInfo;
            textToprint += "      " + PdfData.FooterString;

            PdfPen pen = new PdfPen(PdfRgbColor.Black, 0.1f);
            PdfStringAppearanceOptions StringOption = new PdfStringAppearanceOptions(streamFont, pen, Brush);
            PdfStringLayoutOptions layoutoption = new PdfStringLayoutOptions();
            layoutoption.HorizontalAlign = PdfStringHorizontalAlign.Center;
            layoutoption.X = page.Width / 2;
            // The baseline sits the rectangle's Y offset plus one font size above the bottom edge.
            // For example, with height 595, Y 20 and font 8, the baseline is at 567.
            layoutoption.Y = page.Height - size.Y - fontSize;
            PdfPage fPage = page.Document.Pages[0];
            page.Graphics.DrawString(textToprint, StringOption, layoutoption);

            // pageNumber is zero-based; with pageNumber 0 and pageTotal 3 the text is
            // GetPageNumberString(1) followed by "/3".
            textToprint = GetPageNumberString(pageNumber + 1) + "/" + pageTotal.ToString();
            layoutoption = new PdfStringLayoutOptions();
            layoutoption.HorizontalAlign = PdfStringHorizontalAlign.Right;
            PDFPaperDimension drawDimension = new PDFPaperDimension(8, 1);
            // The right-aligned page number is inset from the right edge by the pixel width of a
            // PDFPaperDimension(8, 1).
            layoutoption.X = page.Width - drawDimension.PixelSize.Width;
            layoutoption.Y = page.Height - size.Y - fontSize;
            page.Graphics.DrawString(textToprint, StringOption, layoutoption); 
        }
        #endregion Print Footer

        #region Print Watermark
        /// <summary>
        /// Method to print watermark
        /// </summary>
        private void PrintWaterMark(System.Drawing.Graphics xGraphics, PDFPrint print, System.Drawing.Font font)
        {
            myLogger.Info(LOG_BEGIN);
            System.Drawing.RectangleF Size = print.SizePrint;
            // Alpha 128 makes the text half-transparent black.
            System.Drawing.SolidBrush Bsh = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(128, System.Drawing.Color.Black));
            string DemoString = GetLocalizedString(StringtoLocalize.Demo, "Demo");
            System.Drawing.SizeF StringSize = xGraphics.MeasureString(DemoString, font);
            
            xGraphics.RotateTransform(35);
            // The text is drawn after a 35-degree rotation of the graphics, starting half the
            // string height from the rotated origin.
            xGraphics.DrawString(DemoString, font, Bsh, StringSize.Height / 2, 0);

            xGraphics.RotateTransform(0);
            myLogger.Debug(LOG_END);
        }

        private void PrintWaterMark(PdfFixedDocument document, PdfFont watermarkFont)
        {
            myLogger.Info(LOG_BEGIN);
            PdfBrush Brush = new PdfBrush();

            // A new semi-transparent state is applied between save and restore on each page, so
            // the 0.5 alpha does not carry over to drawing made later.
            for (int Page = 0; Page < document.Pages.Count; Page++)
            {
                // Create semi-transparent graphic state.
                PdfExtendedGraphicState semiTransparentGraphicState = new PdfExtendedGraphicState();
                semiTransparentGraphicState.FillAlpha = 0.5;
                semiTransparentGraphicState.StrokeAlpha = 0.5;

                // Save graphics state.
                document.Pages[Page].Graphics.SaveGraphicsState();

                // Set semi-transparent graphic state.
                document.Pages[Page].Graphics.SetExtendedGraphicState(semiTransparentGraphicState);

                PdfStringAppearanceOptions ObjPdfCS = new PdfStringAppearanceOptions();
                ObjPdfCS.Brush = new PdfBrush();
                ObjPdfCS.Font = watermarkFont;
                PdfStringLayoutOptions ObjPL = new PdfStringLayoutOptions();
                // Landscape pages get -35 degrees and portrait pages get -55 degrees, both drawn
                // from (50, 50).
                if (document.Pages[Page].Width > document.Pages[Page].Height)
                {
                    ObjPL.X = 50;
                    ObjPL.Y = 50;
                    ObjPL.Rotation = -35;   //Diagonal text
                }
                else
                {
                    ObjPL.X = 50;
                    ObjPL.Y = 50;
                    ObjPL.Rotation = -55;   //Diagonal text
                }
                
                document.Pages[Page].Graphics.DrawString(GetLocalizedString(StringtoLocalize.Demo,"Demo"), ObjPdfCS, ObjPL);

                // Restore graphics state.
                document.Pages[Page].Graphics.RestoreGraphicsState();
            }
        }
        #endregion Print Watermark
        #endregion SCP-ECG To PDF Settings

    }
}
