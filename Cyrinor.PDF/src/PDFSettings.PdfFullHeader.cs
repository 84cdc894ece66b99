/*
 * Draws the header band of one PDF report page. It places a logo image, then a patient column, an
 * acquisition-time column, three aligned columns of measurement labels, values and units, and an
 * interpretation and report-status column. Each column is a formatted paragraph built from text
 * blocks, with regular-font labels and bold values, and is then drawn into its own rectangle. The
 * column rectangles are sized as percentages of the header width left after the logo.
 * Settings.RemoveEmptyFields and the UserSettings show flags decide which lines appear. The shared
 * Settings, UserSettings, MarginsTop, ShowMeasureAndDiagno and myLogger values are read but never
 * changed here.
 */
using System;
using System.Drawing;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics.FormattedContent;
using System.Timers;
using Cyrinor.ECG;
using System.Linq;
using xm = Cyrinor.ECGXmlLibrary;
using System.Collections.ObjectModel;
using System.IO;
using System.Drawing.Imaging;
using static Cyrinor.PDF.PDFCore;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Content;
using Cyrinor.PDF_I18N;
using NLog;

namespace Cyrinor.PDF
{
    internal partial class PDFSettings
    {
        /// <summary>
        /// Fills and draws the whole header on the given page in one pass, with no return value.
        /// size is the header area and sizeOfLogo supplies the logo's X, width and height; its Y is
        /// not used, because the top comes from MarginsTop. PageNumber only shifts the printed
        /// acquisition time. font is used for labels, boldFont for patient values and fontsmall for
        /// subscripts and the manual-edit warning.
        /// </summary>
        private void PrintFullHeader(PdfPage page, RectangleF size, Pdf_PatientData PdfData, PdfFont font, PdfFont boldFont, PdfFont fontsmall, RectangleF sizeOfLogo, int PageNumber)
        {

            // One paragraph per column: col1 patient data, col2 acquisition time, col3 measurement
            // labels, col4 values, col5 units, col6 interpretation and status.
            PdfFormattedParagraph paragraphcol1 = new PdfFormattedParagraph();
            PdfFormattedParagraph paragraphcol2 = new PdfFormattedParagraph();
            PdfFormattedParagraph paragraphcol3 = new PdfFormattedParagraph();
            PdfFormattedParagraph paragraphcol4 = new PdfFormattedParagraph();
            PdfFormattedParagraph paragraphcol5 = new PdfFormattedParagraph();
            PdfFormattedParagraph paragraphcol6 = new PdfFormattedParagraph();

            // Every paragraph gets the same custom line spacing of 0.85 and no space after it, so
            // the six columns keep matching line heights. Only col1 is left-aligned; the others
            // are justified.
            paragraphcol1.LineSpacingMode = PdfFormattedParagraphLineSpacing.Custom;
            paragraphcol1.LineSpacing = 0.85;
            paragraphcol1.SpacingAfter = 0;
            paragraphcol1.HorizontalAlign = PdfStringHorizontalAlign.Left;

            paragraphcol2.LineSpacingMode = PdfFormattedParagraphLineSpacing.Custom;
            paragraphcol2.LineSpacing = 0.85;
            paragraphcol2.SpacingAfter = 0;
            paragraphcol2.HorizontalAlign = PdfStringHorizontalAlign.Justified;

            paragraphcol3.LineSpacingMode = PdfFormattedParagraphLineSpacing.Custom;
            paragraphcol3.LineSpacing = 0.85;
            paragraphcol3.SpacingAfter = 0;
            paragraphcol3.HorizontalAlign = PdfStringHorizontalAlign.Justified;

            paragraphcol4.LineSpacingMode = PdfFormattedParagraphLineSpacing.Custom;
            paragraphcol4.LineSpacing = 0.85;
            paragraphcol4.SpacingAfter = 0;
            paragraphcol4.HorizontalAlign = PdfStringHorizontalAlign.Justified;

            paragraphcol5.LineSpacingMode = PdfFormattedParagraphLineSpacing.Custom;
            paragraphcol5.LineSpacing = 0.85;
            paragraphcol5.SpacingAfter = 0;
            paragraphcol5.HorizontalAlign = PdfStringHorizontalAlign.Justified;


            paragraphcol6.LineSpacingMode = PdfFormattedParagraphLineSpacing.Custom;
            paragraphcol6.LineSpacing = 0.85;
            paragraphcol6.SpacingAfter = 0;
            paragraphcol6.HorizontalAlign = PdfStringHorizontalAlign.Justified;

            // The logo's top is MarginsTop plus the optional OffSetHeader, with a null offset
            // treated as 0. Every column uses this same Y.
            float xx = sizeOfLogo.X;
            float yy = MarginsTop;
            RectangleF rlogo = new RectangleF(xx, (yy + (Settings.OffSetHeader ?? 0.0f)), sizeOfLogo.Width, sizeOfLogo.Height);

            // Column widths are percentages of (size.Width - logo width): col1 40, col2 20, col3
            // 8, col4 8, col5 5, col6 39. Example: 600 wide with a 100-wide logo leaves 500,
            // giving col1 200, col2 100, col3 40, col4 40, col5 25 and col6 195. col1 starts at
            // size.X plus the logo width, not at the logo's own X.
            RectangleF rcol1 = new RectangleF(size.X + rlogo.Width, rlogo.Y, ((size.Width - rlogo.Width) / 100.0f * 40.0f), size.Height);
            // col2 and col3 both start at col1's right edge, so the time text overlaps the
            // measurement columns. The measurement columns begin with an empty line, which leaves
            // the first row to the time.
            RectangleF rcol2 = new RectangleF(rcol1.X + rcol1.Width, rcol1.Y, ((size.Width - rlogo.Width) / 100.0f * 20.0f), size.Height);
            RectangleF rcol3 = new RectangleF(rcol1.X + rcol1.Width, rcol1.Y, ((size.Width - rlogo.Width) / 100.0f * 8.0f), size.Height);
            RectangleF rcol4 = new RectangleF(rcol3.X + rcol3.Width, rcol1.Y, ((size.Width - rlogo.Width) / 100.0f * 8.0f), size.Height);
            RectangleF rcol5 = new RectangleF(rcol4.X + rcol4.Width, rcol1.Y, ((size.Width - rlogo.Width) / 100.0f * 5.0f), size.Height);
            // col1, col3, col4, col5 and col6 add up to 100% of the width after the logo. col2 is
            // not counted because it shares space with col3 to col5.
            RectangleF rcol6 = new RectangleF(rcol5.X + rcol5.Width, rcol1.Y, ((size.Width - rlogo.Width) / 100.0f * 39.0f), size.Height);
            string TestBlock = string.Empty;
            //Draw Logo

            if (!rlogo.IsEmpty)
            {
                // Only col1 moves right, by half the logo's X. For example, an X of 20 shifts it
                // by 10. RectangleF is a struct and col2 to col6 were already built from the old
                // values, so they keep their positions and col1 can reach into col2 by that
                // amount.
                rcol1.X = rcol1.X + (sizeOfLogo.X / 2);

                PdfImage img = null;
                try
                {
                    // The decoder is picked from the lower-cased file extension of
                    // UserSettings.PathFileLogo. Any extension not listed falls through to
                    // PdfImage.Load.
                    switch (Path.GetExtension(UserSettings.PathFileLogo).ToLower())
                    {
                        case ".png":
                            img = new PdfPngImage(File.OpenRead(UserSettings.PathFileLogo));
                            break;
                        case ".jpg":
                        case ".jpeg":
                            img = new PdfJpegImage(File.OpenRead(UserSettings.PathFileLogo));
                            break;
                        case ".raw":
                            img = new PdfRawImage(File.OpenRead(UserSettings.PathFileLogo));
                            break;
                        case ".tif":
                        case ".tiff":
                            img = new PdfTiffImage(File.OpenRead(UserSettings.PathFileLogo));
                            break;
                        default:
                            img = PdfImage.Load(UserSettings.PathFileLogo);
                            break;
                    }
                }
                catch(Exception ex)
                {
                   
                    // Any failure in the typed decoders is logged and then retried through
                    // PdfImage.Load. That retry is outside the try, so an exception from it leaves
                    // this method.
                    myLogger.Error(ex);
                    img = PdfImage.Load(UserSettings.PathFileLogo);

                }
                // The image is scaled into the logo rectangle's width and height.
                if (img != null)
                    page.Graphics.DrawImage(img, rlogo.X, rlogo.Y, rlogo.Width, rlogo.Height);
            }

            //ID

            if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Id != string.Empty)))
            {
                // The ID label is left out only when empty fields are being removed and Id is
                // empty. The value block below is added in every case, so the line is still ended
                // with a newline.
                TestBlock = GetLocalizedString(StringtoLocalize.id, "ID") + ": ";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

            }

            // With the second ID enabled and present, both IDs share one line as "ID: <Id>, ID2:
            // <Id2>". Otherwise only Id is printed. Id2 is checked for null, but Id is only
            // compared with string.Empty.
            if (UserSettings.ShowSecondPatientID == true && (PdfData.Id2 != null && PdfData.Id2.Length > 0))
            {
                TestBlock = PdfData.Id;
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                TestBlock = ", " + GetLocalizedString(StringtoLocalize.id2, "ID2") + ": ";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.Id2 + "\n";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));
            }
            else
            {
                TestBlock = PdfData.Id + "\n";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));
            };
            //LAST NAME, NAME

            if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && 
                ((PdfData.LastName != string.Empty) || (PdfData.FirstName != string.Empty))))
                TestBlock = PdfData.LastName + ", " + PdfData.FirstName + "\n";
            else
                TestBlock = "\n";

                // This block sits outside the if/else, so the name line always takes one row, even
                // when it is only a newline because both names are empty.
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

            //DATE OF BIRTH    

            TestBlock = string.Empty;

            // The gender text is skipped only when empty fields are removed and gender is UNKNOWN.
            // The birth date, age and race below are appended to the same bold line.
            if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Gender != ECG.SCPDefs.SEX.UNKNOWN)))
                TestBlock = GetGender(PdfData.Gender);

            // "---" marks a missing birth date. When a date is present the line reads "<gender>
            // <birth date>  (<age> <unit>) ", so a known date always brings the age with it.
            if (PdfData.BirthDate != "---")
            {
                TestBlock += " " + PdfData.BirthDate + " ";
                TestBlock += " (" + PdfData.age.ToString() + " " + GetAgeUnit(PdfData.ageunit) + ") ";

            }
            else
            {
                // Without a birth date, a nonzero age is printed alone. Otherwise the "---"
                // placeholder appears only when empty fields are kept.
                if (PdfData.age != 0)
                    TestBlock += " " + PdfData.age.ToString() + " " + GetAgeUnit(PdfData.ageunit) + " ";
                else if (Settings.RemoveEmptyFields == false)
                    TestBlock += " " + PdfData.BirthDate + " ";
            }
            // RACE
            if (UserSettings.ShowRace == true)
            {
                // The race text is appended with no separator of its own. It relies on the
                // trailing space that the date or age parts add when they are present.
                if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Race != ECG.SCPDefs.RACE.UNSPECIFIED)))
                    TestBlock += GetRace(PdfData.Race);
            }


            // The gender, birth and race line always ends here, so it takes one row even when it
            // is empty.
            TestBlock += "\n";

            paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

            //HEIGHT

            TestBlock = string.Empty;

            // Height, weight, blood pressure and SpO2 share one line, which is closed by the
            // newline block after SpO2. The height <= 0 branch below runs only when empty fields
            // are kept, and it prints the VUOTO placeholder in place of a number.
            if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.height > 0)))
            {
                if (PdfData.height <= 0)
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.height, "Height") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = VUOTO;
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                    // The unit follows the value in the regular font, with a trailing space that
                    // separates it from the weight that follows.
                    TestBlock = GetHeightUnit(PdfData.heightunit) + " ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }
                else
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.height, "Height") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.height.ToString() + " ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                    TestBlock = GetHeightUnit(PdfData.heightunit) + " ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }
            }

            //WEIGHT
            TestBlock = string.Empty;

            // Weight follows the same rule as height. A missing weight is shown as the VUOTO
            // placeholder only when empty fields are kept.
            if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.weight > 0)))
            {

                if (PdfData.weight <= 0)
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.weight, "Weight") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = VUOTO;
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                    // The weight unit has no trailing space, which is why the BP label below
                    // starts with a space.
                    TestBlock = GetWeightUnit(PdfData.weightunit);
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }
                else
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.weight, "Weight") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.weight.ToString() + " ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                    TestBlock = GetWeightUnit(PdfData.weightunit);
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }


            }

            // BP

            TestBlock = string.Empty;

            // BP is hidden only when empty fields are removed and neither value is above 0.
            if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.BPSystolic > 0 || PdfData.BPDiastolic > 0)))
            {
                TestBlock = " " + GetLocalizedString(StringtoLocalize.bp, "PA") + ": ";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                // If either value is nonzero, both are printed with the unit. For example, 120 and
                // 80 give "120/80 mmHg". When both are 0, "---/---" is printed with no unit.
                if (PdfData.BPSystolic != 0 || PdfData.BPDiastolic != 0)
                {
                    TestBlock = PdfData.BPSystolic.ToString() + "/" + PdfData.BPDiastolic.ToString() + " ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                    TestBlock = GetLocalizedString(StringtoLocalize.mmHg, "mmHg");
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
                }
                else
                {

                    TestBlock = "---/---";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));
                }
            }
            //SpO2

            TestBlock = string.Empty;
            // SpO2 depends only on a nonzero value and ignores RemoveEmptyFields. For example, 98
            // prints " SpO2:98%".
            if (PdfData.Spo2 != 0)
            {
                TestBlock = " SpO2:";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.Spo2.ToString() + "%";
                paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

            }
            // This closes the vitals line in every case, so the row stays even when all four
            // vitals are suppressed.
            TestBlock = "\n";
            paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

            // DRUGS

            if (UserSettings.ShowDrugs == true)
            {
                // Drugs, technician, accession and notes each need their show flag and then follow
                // the RemoveEmptyFields rule. Each one takes its own line.
                TestBlock = string.Empty;

                if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Drugs != string.Empty)))
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.drugs, "Drugs") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.Drugs + "\n";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                }
            }

            // TECHNICIAN

            if (UserSettings.ShowTechnician == true)
            {
                TestBlock = string.Empty;

                if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Technician != string.Empty)))
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.technician, "Technician") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.Technician + "\n";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                }
            }
            //ACCESION

            if (UserSettings.ShowAccessionNumber == true)
            {
                TestBlock = string.Empty;

                if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Accession != string.Empty)))
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.accession, "Accession number") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.Accession + "\n";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                }
            }

            //DQ

            TestBlock = string.Empty;

            // The diagnostic question ignores RemoveEmptyFields. It appears only when it is
            // enabled and non-empty, and its label is followed by a space with no colon.
            if (UserSettings.ShowDiagnosticQuery == true)
            {
                if (PdfData.DiagnosticQuestion != null && PdfData.DiagnosticQuestion != string.Empty)
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.DiagnosticQuestion, "Diagnos. query") + " ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.DiagnosticQuestion + "\n";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                }
            }

            // NOTES

            if (UserSettings.ShowNotes == true)
            {
                TestBlock = string.Empty;

                if ((Settings.RemoveEmptyFields == false) || ((Settings.RemoveEmptyFields == true) && (PdfData.Notes != string.Empty)))
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.notes, "Notes") + ": ";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.Notes + "\n";
                    paragraphcol1.Blocks.Add(new PdfFormattedTextBlock(TestBlock, boldFont));

                }
            }

            // col1 is drawn now, in its possibly shifted rectangle, before the time and
            // measurement text is built.
            PdfFormattedContent formattedContent_pat = new PdfFormattedContent();
            formattedContent_pat.Paragraphs.Add(paragraphcol1);
            page.Graphics.DrawFormattedContent(formattedContent_pat, rcol1.Left, rcol1.Top, rcol1.Width, rcol1.Height);

            //ACQ DATE

            DateTime?[] ExamDT = PdfData.ExamDateTime;
            // Only the first timestamp in the collection is used. First() throws if the collection
            // is empty. When the first timestamp is null, col2 gets an empty time line.
            TestBlock = string.Empty;
            if (ExamDT.First() != null)
            {
                var ExamDateTime = ExamDT.First();

                // For non-rest output, the start time moves forward by PageNumber times one page's
                // duration at the print speed: 5 s at 50 mm/s, 10 s at 25, 25 s at 10 and 50 s at
                // 5. Each is 250 mm of trace per page. For example, page 2 at 25 mm/s adds 20 s. A
                // speed not listed leaves the time unchanged.
                if (Settings.IsRestOutput == false)
                {
                    switch (Settings.Speed)
                    {
                        case PrintSpeed.speed50mms:
                            ExamDateTime = ExamDateTime.Value.AddMilliseconds(5000 * PageNumber);
                            break;
                        case PrintSpeed.speed25mms:
                            ExamDateTime = ExamDateTime.Value.AddMilliseconds(10000 * PageNumber);
                            break;
                        case PrintSpeed.speed10mms:
                            ExamDateTime = ExamDateTime.Value.AddMilliseconds(25000 * PageNumber);
                            break;
                        case PrintSpeed.speed5mms:
                            ExamDateTime = ExamDateTime.Value.AddMilliseconds(50000 * PageNumber);
                            break;
                    }
                };

                // The start uses true and the end uses false for the second argument of
                // Token.DateEnc. Settings.ShowSecondsInTimestamp must have a value here, or
                // reading .Value throws.
                TestBlock = Token.DateEnc(ExamDateTime, true, Settings.ShowSecondsInTimestamp.Value);
                // A "start-end" range is added only for non-rest output with a layout other than
                // 1x1. The end is the shifted start plus one page duration. For example, page 2 at
                // 25 mm/s shows start+20 s to start+30 s.
                if ((Settings.IsRestOutput == false) && (Settings.LayoutName != LeadView._1x1))
                {
                    var ExamDateTimestampEnd = ExamDateTime.Value;
                    switch (Settings.Speed)
                    {
                        case PrintSpeed.speed50mms:
                            ExamDateTimestampEnd = ExamDateTimestampEnd.AddMilliseconds(5000);
                            TestBlock = TestBlock + "-" + Token.DateEnc(ExamDateTimestampEnd, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                        case PrintSpeed.speed25mms:
                            ExamDateTimestampEnd = ExamDateTimestampEnd.AddMilliseconds(10000);
                            TestBlock = TestBlock + "-" + Token.DateEnc(ExamDateTimestampEnd, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                        case PrintSpeed.speed10mms:
                            ExamDateTimestampEnd = ExamDateTimestampEnd.AddMilliseconds(25000);
                            TestBlock = TestBlock + "-" + Token.DateEnc(ExamDateTimestampEnd, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                        case PrintSpeed.speed5mms:
                            ExamDateTimestampEnd = ExamDateTimestampEnd.AddMilliseconds(50000);
                            TestBlock = TestBlock + "-" + Token.DateEnc(ExamDateTimestampEnd, false, Settings.ShowSecondsInTimestamp.Value);
                            break;
                    }
                };

            }
            // col2 receives the time text, or an empty string when the first timestamp is null.
            paragraphcol2.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

            // With no measurement block, col3 to col5 each get a single space. Otherwise each
            // starts with an empty line, then an HR/AvgRR row such as "72/833" in col4 and
            // "bpm/ms" in col5.
            if (UserSettings.MeasBlockContent == MeasurementBlockContent.Nothing)
            {
                TestBlock = " ";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
            }
            else
            {
                TestBlock = "\n";
                TestBlock = TestBlock + GetLocalizedString(StringtoLocalize.hr, "HR") + "/" + GetLocalizedString(StringtoLocalize.AvgRR, "AvgRR") + ":";
                TestBlock += "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = "\n";
                TestBlock = TestBlock + PdfData.HR + "/" + PdfData.AvgRR;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = "\n";
                TestBlock = TestBlock + GetLocalizedString(StringtoLocalize.bpm, "bpm") + "/" + GetLocalizedString(StringtoLocalize.ms, "ms");
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));


            }

            // Each row below adds exactly one newline-ended block to each of col3, col4 and col5,
            // so the label, value and unit rows line up. Any change must keep the three appends
            // together. Block settings other than Nothing and RestingFull show only the HR row.
            if (UserSettings.MeasBlockContent == MeasurementBlockContent.RestingFull)
            {

                TestBlock = GetLocalizedString(StringtoLocalize.pr, "PR") + ":";
                TestBlock += "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.PR;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.ms, "ms");
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.qrs, "QRS") + ":";
                TestBlock += "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.QRS;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.ms, "ms");
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.qt_qtc, "QT/QTC") + ":";
                TestBlock += "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.Qt_Qtc;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.ms, "ms");
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));


                //QTcB
                if (UserSettings.ShowQTcB == true)
                {
                    // The QTcB and QTcF rows are optional, and the rows after them shift up when
                    // either is hidden.
                    TestBlock = GetLocalizedString(StringtoLocalize.qtcb, "QTcB") + ":";
                    TestBlock += "\n";
                    paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.Qtcb;
                    TestBlock += "\n";
                    paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = GetLocalizedString(StringtoLocalize.ms, "ms");
                    TestBlock += "\n";
                    paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }

                //QTcF
                if (UserSettings.ShowQTcF == true)
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.qtcf, "QTcF") + ":";
                    TestBlock += "\n";
                    paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = PdfData.Qtcf;
                    TestBlock += "\n";
                    paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                    TestBlock = GetLocalizedString(StringtoLocalize.ms, "ms");
                    TestBlock += "\n";
                    paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }

                // The RV5-6/SV1 label is split into four blocks so the lead names use the small
                // font, with the newline in a separate block. The value is RV56 and Sv1 joined by
                // "/".
                TestBlock = "R";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = "v5-6";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, fontsmall));

                TestBlock = "/S";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = "v1";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, fontsmall));

                TestBlock = "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.RV56 + "/" + PdfData.Sv1;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.mV, "mV");
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.SokLyon, "Sok-Lyon") + ":";
                TestBlock += "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.SokLyon;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.mV, "mV");
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = GetLocalizedString(StringtoLocalize.axis, "Axis") + ":";
                TestBlock += "\n";
                paragraphcol3.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                TestBlock = PdfData.Assi;
                TestBlock += "\n";
                paragraphcol4.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                // Axis values get a degree sign in the unit column.
                TestBlock = "°";
                TestBlock += "\n";
                paragraphcol5.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

            }
            // col2 to col5 are drawn only after every row has been collected, each into its own
            // rectangle.
            PdfFormattedContent formattedContent_col2 = new PdfFormattedContent();
            formattedContent_col2.Paragraphs.Add(paragraphcol2);
            page.Graphics.DrawFormattedContent(formattedContent_col2, rcol2.Left, rcol2.Top, rcol2.Width, rcol2.Height);

            PdfFormattedContent formattedContent_col3 = new PdfFormattedContent();
            formattedContent_col3.Paragraphs.Add(paragraphcol3);
            page.Graphics.DrawFormattedContent(formattedContent_col3, rcol3.Left, rcol3.Top, rcol3.Width, rcol3.Height);

            PdfFormattedContent formattedContent_col4 = new PdfFormattedContent();
            formattedContent_col4.Paragraphs.Add(paragraphcol4);
            page.Graphics.DrawFormattedContent(formattedContent_col4, rcol4.Left, rcol4.Top, rcol4.Width, rcol4.Height);

            PdfFormattedContent formattedContent_col5 = new PdfFormattedContent();
            formattedContent_col5.Paragraphs.Add(paragraphcol5);
            page.Graphics.DrawFormattedContent(formattedContent_col5, rcol5.Left, rcol5.Top, rcol5.Width, rcol5.Height);

            // The interpretation needs both ShowInterp and ShowMeasureAndDiagno. It is followed by
            // a blank line; when it is hidden, a single space takes its place.
            if (UserSettings.ShowInterp == true && ShowMeasureAndDiagno)
            {
                TestBlock = PdfData.Interpretation + "\n";
                TestBlock += "\n";
                paragraphcol6.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
            }
            else
            {
                TestBlock = " ";
                paragraphcol6.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
            }
            // The confirmed status reads "Confirmed by:  <name>  <date>". Otherwise the localized
            // not-confirmed text is shown. When the interpretation is hidden, this text follows
            // the placeholder space on the same line.
            if (UserSettings.ShowReportStatus == true && ShowMeasureAndDiagno)
            {

                if (PdfData.IsConfirmed)
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.confirmedby, "Confirmed by") + ":";
                    TestBlock = TestBlock + "  " + PdfData.ConfirmedBy;
                    TestBlock = TestBlock + "  " + PdfData.ConfirmedDate;

                    paragraphcol6.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
                }
                else
                {
                    TestBlock = GetLocalizedString(StringtoLocalize.notconfirmed, "Not confirmed");

                    paragraphcol6.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));

                }
            }
            else
            {
                TestBlock = " ";
                paragraphcol6.Blocks.Add(new PdfFormattedTextBlock(TestBlock, font));
            }

            // The manual-edit warning goes into the same paragraph, in the small font, right after
            // the status text with no line break of its own.
            if (PdfData.ManuallyEditedMeasures)
            {
                TestBlock = GetLocalizedString(StringtoLocalize.ManualEditWarning, "User edited ECG global measures");
                paragraphcol6.Blocks.Add(new PdfFormattedTextBlock(TestBlock, fontsmall));

            }
            // col6 is drawn last, into its rectangle at the right of the measurement columns.
            PdfFormattedContent formattedContent_col7 = new PdfFormattedContent();
            formattedContent_col7.Paragraphs.Add(paragraphcol6);
            page.Graphics.DrawFormattedContent(formattedContent_col7, rcol6.Left, rcol6.Top, rcol6.Width, rcol6.Height);
        }
    }
}
