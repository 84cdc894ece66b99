/*
 * Draws the header, footer and lead plot of a printed ECG page onto a GDI+ Graphics surface.
 * PrintFullHeader lays out patient data, measurements and the interpretation in fixed-width
 * columns beside an optional logo. It tracks position with two running values: _topUpperBound
 * moves down one row at a time, and the width in _MeasStringSize moves right within a row.
 * PrintFooter centres a settings line at the bottom of the page and right-aligns the page counter.
 * SetPrintLeads creates the LeadPDFDrawing that PrintLeads later resets and uses to draw the grid
 * and the traces.
 */
using Cyrinor.ECG;
using Cyrinor.PDF;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Mivoza.Pdf;

namespace Cyrinor.PDF
{
    internal partial class PDFSettings
    {
        #region Private Methods

        /// <summary>
        /// Draws the header from top to bottom, column by column, using values from PdfData and the
        /// options in Settings and UserSettings. Labels are drawn in font and values in boldFont;
        /// fontsmall is used for subscripts and the warning line. PageNumber only changes the
        /// timestamp range shown in column 2.
        /// </summary>
        private void PrintFullHeader(System.Drawing.Graphics xGraphics, PDFCore.Pdf_PatientData PdfData, PDFPrint print, System.Drawing.Font font, System.Drawing.Font boldFont, System.Drawing.Font fontsmall, System.Drawing.RectangleF sizeOfLogo, int PageNumber)
        {
            myLogger.Info(LOG_BEGIN);

            RectangleF _sizePrint = print.SizePrint;
            SolidBrush _black = new SolidBrush(Color.Black);

            // The logo's top is MarginsTop plus Settings.OffSetHeader, or plus 0 when that offset
            // is null. Every column copies this Y, so the logo and the first row of every column
            // share one top edge.
            RectangleF _logo = new RectangleF(sizeOfLogo.X, MarginsTop+(Settings.OffSetHeader == null ? 0 : (float)Settings.OffSetHeader), sizeOfLogo.Width, sizeOfLogo.Height);

            // Widths are percentages of the print width left after the logo: 35, 20, 8, 8, 5 and
            // 39. For example, a print width of 2000 and a logo width of 400 leave 1600, so
            // column1 is 560 wide, column2 is 320, columns 3 and 4 are 128 each, column5 is 80 and
            // column6 is 624. Heights are the print height with any fraction cut off.
            RectangleF _column1 = new RectangleF(_sizePrint.X+sizeOfLogo.Width, _logo.Y, (_sizePrint.Width - sizeOfLogo.Width) / 100 * 35, (float)(int)_sizePrint.Height);
            // Column2 starts 280 units after the right edge of column1.
            RectangleF _column2 = new RectangleF(_column1.X + _column1.Width+280, _column1.Y, (_sizePrint.Width - sizeOfLogo.Width) / 100 * 20, (float)(int)_sizePrint.Height);
            // Column3 has the same X as column2, so the exam date in column2 and the measurement
            // labels under it share one left edge; columns 4 to 6 then follow one after another.
            RectangleF _column3 = new RectangleF(_column2.X, _column1.Y, (_sizePrint.Width - sizeOfLogo.Width) / 100 *  8, (float)(int)_sizePrint.Height);
            RectangleF _column4 = new RectangleF(_column3.X+_column3.Width, _column1.Y, (_sizePrint.Width - sizeOfLogo.Width) / 100 *  8, (float)(int)_sizePrint.Height);
            RectangleF _column5 = new RectangleF(_column4.X+_column4.Width, _column1.Y, (_sizePrint.Width - sizeOfLogo.Width) / 100 *  5, (float)(int)_sizePrint.Height);
            RectangleF _column6 = new RectangleF(_column5.X+_column5.Width, _column1.Y, (_sizePrint.Width - sizeOfLogo.Width) / 100 * 39, (float)(int)_sizePrint.Height);

            float _topUpperBound = 0;
            SizeF _MeasStringSize = SizeF.Empty;
            String _printingString = string.Empty;
            // The row step is 80% of the measured height of "O". For example, a measured height of
            // 25 gives a step of 20 between rows.
            float _charHeight = xGraphics.MeasureString("O",font).Height / 100 * 80;

            if (!sizeOfLogo.IsEmpty)
            {
                // Only column1 moves by the logo's X. Columns 2 to 6 were already computed from
                // the unshifted value, so they keep their positions.
                _column1.X += sizeOfLogo.X;
                // The logo file is read from UserSettings.PathFileLogo. DrawImage runs inside the
                // using block because an Image built by Image.FromStream needs its stream to stay
                // open while it is read.
                using (FileStream fs = new FileStream(UserSettings.PathFileLogo, FileMode.Open, FileAccess.Read))
                {
                    xGraphics.DrawImage(Image.FromStream(fs), _logo.X, _logo.Y, _logo.Width, _logo.Height);
                }
            }

            // Column1 starts at the shared top edge; each later row moves _topUpperBound down by
            // _charHeight.
            _topUpperBound = _column1.Y;
            //Column1 patient data
            if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Id != String.Empty)))
            {
                //Print Id
                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.id, "ID") + ": ";
                // This pattern repeats through the header: draw the label in the regular font,
                // measure it, then draw the bold value starting at the label's width.
                xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                _printingString = PdfData.Id;
                xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
            }

            // The second ID goes on the same row as the first and starts from the width values
            // left by the ID block above.
            if (UserSettings.ShowSecondPatientID == true && PdfData.Id2 != null && PdfData.Id2.Length > 0)
            {
                float MeasWidth = _MeasStringSize.Width;
                // _printingString still holds the ID value here. Its width is added to the saved
                // label width to find where ", ID2: " starts. For example, a label width of 40 and
                // an ID width of 90 put the text at 130.
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);
                _MeasStringSize.Width += MeasWidth;

                _printingString = ", " + GetLocalizedString(PDFCore.StringtoLocalize.id2, "ID2") + ": ";
                xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                MeasWidth = _MeasStringSize.Width;
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);
                _MeasStringSize.Width += MeasWidth;

                _printingString = PdfData.Id2;
                xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
            }


            // The row advances even when both ID parts were skipped, so the name always sits on
            // the second row.
            _topUpperBound += _charHeight;




            //Print Last First name
            if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && (PdfData.LastName != String.Empty || PdfData.FirstName != String.Empty))))
            {
                // When only one of the names is empty, the comma separator is still printed.
                _printingString = PdfData.LastName + ", " + PdfData.FirstName;
                xGraphics.DrawString(_printingString, boldFont, _black, _column1.X, _topUpperBound);
            }

            _topUpperBound += _charHeight;


            _printingString = string.Empty;
            // A Gender of 0 counts as not set; it is left out only when RemoveEmptyFields is on.
            if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Gender != 0)))
                _printingString = GetGender(PdfData.Gender);

            // A BirthDate of "---" marks a missing date. A known date prints with the age and its
            // unit in parentheses. Without a date, a non-zero age prints on its own. With neither,
            // "---" is printed only when empty fields are kept.
            if (PdfData.BirthDate != "---")
            {
                _printingString = _printingString + " " + PdfData.BirthDate + " ";
                _printingString = _printingString + " (" + PdfData.age.ToString() + " " + GetAgeUnit(PdfData.ageunit) + ") ";

            }
            else if (PdfData.age != 0)
            {
                _printingString = _printingString + " " + PdfData.age.ToString() + " " + GetAgeUnit(PdfData.ageunit) + " ";
            }
            else
            {
                if (Settings.RemoveEmptyFields == false)
                    _printingString = _printingString + " " + PdfData.BirthDate + " ";
            }

            // Race is added straight after the birth and age text, with no separator added by this
            // code, and only when ShowRace is on and the race is assigned or empty fields are
            // kept.
            if (UserSettings.ShowRace == true)
            {
                if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Race != SCPDefs.RACE.NOT_ASSIGNED)))
                    _printingString += GetRace(PdfData.Race);
            }


            // Gender, birth data and race are drawn as a single bold string and are not split into
            // label and value.
            xGraphics.DrawString(_printingString, boldFont, _black, _column1.X, _topUpperBound);
            _topUpperBound += _charHeight;
            //Height - weight - bp
            _printingString = string.Empty;
            // The height block can run with a height of 0 or less only when RemoveEmptyFields is
            // off. In that case the VUOTO placeholder is printed before the unit instead of a
            // number.
            if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.height > 0)))
            {
                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.height, "Height") + ": ";

                xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                if (PdfData.height <= 0)
                {
                    _printingString = VUOTO;
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);

                    // Adding SizeF values adds both widths and heights; only the width is used, to
                    // place the next piece on this row.
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);

                    _printingString = GetHeightUnit(PdfData.heightunit) + " ";
                    xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);
                }
                else
                {
                    _printingString = PdfData.height.ToString();
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);

                    _printingString = GetHeightUnit(PdfData.heightunit);
                    xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);
                }
            }


            _printingString = string.Empty;
            // Weight and blood pressure continue on the same row as height, starting from the
            // width that the height block built up in _MeasStringSize.
            if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.weight > 0)))
            {
                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.weight, "Weight") + ": ";

                xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                _MeasStringSize = _MeasStringSize + (xGraphics.MeasureString(_printingString, font));

                if (PdfData.weight <= 0)
                {
                    _printingString = VUOTO;
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);

                    _printingString = GetWeightUnit(PdfData.weightunit);
                    xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);
                }
                else
                {
                    _printingString = PdfData.weight.ToString();
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);

                    _printingString = GetWeightUnit(PdfData.weightunit);
                    xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);
                }
            }


            _printingString = string.Empty;
            // The blood-pressure label prints when either pressure is positive or empty fields are
            // kept. Reading is "systolic/diastolic mmHg" when either value is above 0; otherwise
            // the placeholder "---/---" is printed without a unit.
            if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && (0 < PdfData.BPSystolic || 0 < PdfData.BPDiastolic))))
            {
                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.bp, "PA") + ": ";

                xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);
                if (0 < PdfData.BPSystolic || 0 < PdfData.BPDiastolic)
                {
                    _printingString = PdfData.BPSystolic.ToString() + "/" + PdfData.BPDiastolic.ToString() + " ";
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);

                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.mmHg, "mmHg");
                    xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);
                }
                else
                {
                    _printingString = "---/---";
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                    _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);
                }
            }

            //****************************************//
            // Column 1 - Spo2
            //****************************************//
            _printingString = string.Empty;
            if (PdfData.Spo2 != 0)
            {
                // The check runs before SpO2 is drawn: if the row is already wider than column1,
                // SpO2 starts a new row at the left edge. For example, a row width of 600 in a
                // 560-wide column wraps, while 500 does not, even if SpO2 then runs past the edge.
                if (_MeasStringSize.Width > _column1.Width)
                {
                    _MeasStringSize.Width = 0;
                    _topUpperBound += _charHeight;
                }

                _printingString = "SpO2:";
                xGraphics.DrawString(_printingString, font, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);

                _printingString = PdfData.Spo2.ToString() + "%";
                xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);
            }

            // The row width grows by the measured size of "\n", the row advances, and the size is
            // then reset to that of "\n". The next rows start from the column's left edge, not
            // from the end of the vitals row.
            _printingString = "\n";
            _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, boldFont);
            _topUpperBound += _charHeight;
            xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
            _MeasStringSize = xGraphics.MeasureString(_printingString, boldFont);

            // The drugs row advances _topUpperBound even when its text was left out, as long as
            // ShowDrugs is on.
            if (UserSettings.ShowDrugs == true)
            {
                _printingString = string.Empty;
                if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Drugs != String.Empty)))
                {
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.drugs, "Drugs") + ": ";
                    xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                    _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                    _printingString = PdfData.Drugs;
                    float MeasWidth = _MeasStringSize.Width;
                    SizeF _MeasStringSize2 = xGraphics.MeasureString(_printingString, boldFont);

                    // If the label plus the drugs text would be wider than column1, the text moves
                    // to the next row at the left edge. The text is drawn on one line and is not
                    // wrapped further.
                    if (MeasWidth + _MeasStringSize2.Width > _column1.Width)
                    {
                        _MeasStringSize.Width = 0;
                        _topUpperBound += _charHeight;
                    }

                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                }

                _topUpperBound += _charHeight;
            }

            // The technician row uses the current row without advancing first. The accession,
            // diagnostic-query and notes rows below each advance before they draw.
            if (UserSettings.ShowTechnician == true)
            {
                _printingString = string.Empty;
                if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Technician != String.Empty)))
                {
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.technician, "Technician") + ": ";
                    xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                    _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                    _printingString = PdfData.Technician;
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                }
            }

            if (UserSettings.ShowAccessionNumber == true)
            {
                _printingString = string.Empty;
                if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Accession != String.Empty)))
                {
                    _topUpperBound += _charHeight;
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.accession, "Accession number") + ": ";
                    xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                    _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                    _printingString = PdfData.Accession;
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                }

            }

            _printingString = string.Empty;

            // The diagnostic query is skipped when it is null or empty, whatever RemoveEmptyFields
            // is set to. Its label ends with a space rather than ": ".
            if (UserSettings.ShowDiagnosticQuery == true && (PdfData.DiagnosticQuestion != null && PdfData.DiagnosticQuestion != string.Empty))
            {
                _topUpperBound += _charHeight;
                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.DiagnosticQuestion, "Diagnos. query") + " ";
                xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                _printingString = PdfData.DiagnosticQuestion;
                xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);

            }
            if (UserSettings.ShowNotes == true)
            {
                _printingString = string.Empty;
                if ((Settings.RemoveEmptyFields == false || (Settings.RemoveEmptyFields == true && PdfData.Notes != String.Empty)))
                {
                    _topUpperBound += _charHeight;
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.notes, "Notes") + ": ";
                    xGraphics.DrawString(_printingString, font, _black, _column1.X, _topUpperBound);
                    _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                    _printingString = PdfData.Notes;
                    xGraphics.DrawString(_printingString, boldFont, _black, _column1.X + _MeasStringSize.Width, _topUpperBound);
                }
            }


            // Column 2

            _topUpperBound = _column2.Y;
            // First() throws on an empty sequence, so ExamDateTime must hold at least one entry.
            // Only a null first entry leads to the empty-string branch.
            if (PdfData.ExamDateTime.First() != null)
            {
                DateTime? _examDate = PdfData.ExamDateTime.First();
                // For non-rest output the start time moves forward by a fixed number of seconds
                // per page: 5 at 50 mm/s, 10 at 25, 25 at 10 and 50 at 5. In each case the speed
                // times the seconds is 250. For example, page 2 at 25 mm/s adds 20 seconds. A
                // speed not listed leaves the time unchanged.
                if (Settings.IsRestOutput == false)
                {
                    switch (Settings.Speed)
                    {
                        case PDFCore.PrintSpeed.speed50mms:
                            _examDate = _examDate.Value.AddMilliseconds(5 * 1000 * PageNumber);
                            break;
                        case PDFCore.PrintSpeed.speed25mms:
                            _examDate = _examDate.Value.AddMilliseconds(10 * 1000 * PageNumber);
                            break;
                        case PDFCore.PrintSpeed.speed10mms:
                            _examDate = _examDate.Value.AddMilliseconds(25 * 1000 * PageNumber);
                            break;
                        case PDFCore.PrintSpeed.speed5mms:
                            _examDate = _examDate.Value.AddMilliseconds(50 * 1000 * PageNumber);
                            break;
                    }
                    _printingString = Token.DateEnc(_examDate, true, (Boolean)Settings.ShowSecondsInTimestamp);

                    // For layouts other than _1x1 an end time is added, one page's span after the
                    // start. For example, page 2 at 25 mm/s shows start plus 20 s, then a dash,
                    // then start plus 30 s.
                    if (Settings.LayoutName != PDFCore.LeadView._1x1)
                    {
                        DateTime _examDateMod2 = _examDate.Value;

                        switch (Settings.Speed)
                        {
                            case PDFCore.PrintSpeed.speed50mms:
                                _examDateMod2 = _examDateMod2.AddMilliseconds(5 * 1000);
                                _printingString = _printingString + "-" + Token.DateEnc(_examDateMod2, false, (Boolean)Settings.ShowSecondsInTimestamp);
                                break;
                            case PDFCore.PrintSpeed.speed25mms:
                                _examDateMod2 = _examDateMod2.AddMilliseconds(10 * 1000);
                                _printingString = _printingString + "-" + Token.DateEnc(_examDateMod2, false, (Boolean)Settings.ShowSecondsInTimestamp);
                                break;
                            case PDFCore.PrintSpeed.speed10mms:
                                _examDateMod2 = _examDateMod2.AddMilliseconds(25 * 1000);
                                _printingString = _printingString + "-" + Token.DateEnc(_examDateMod2, false, (Boolean)Settings.ShowSecondsInTimestamp);
                                break;
                            case PDFCore.PrintSpeed.speed5mms:
                                _examDateMod2 = _examDateMod2.AddMilliseconds(50 * 1000);
                                _printingString = _printingString + "-" + Token.DateEnc(_examDateMod2, false, (Boolean)Settings.ShowSecondsInTimestamp);
                                break;
                        }
                    }
                }
                else
                    _printingString = Token.DateEnc(_examDate, true, (Boolean)Settings.ShowSecondsInTimestamp);

            }
            else _printingString = "";

            // The timestamp takes the first row of column2. The measurement rows below start one
            // _charHeight lower.
            xGraphics.DrawString(_printingString, font, _black, _column2.X, _topUpperBound);
            _MeasStringSize = xGraphics.MeasureString(_printingString, font);

            _topUpperBound += _charHeight;

            // Each measurement row uses three columns: the label at column3.X, the value at
            // column4.X and the unit at column5.X.
            _printingString = GetLocalizedString(PDFCore.StringtoLocalize.hr, "HR") + "/" + GetLocalizedString(PDFCore.StringtoLocalize.AvgRR, "AvgRR") + ":";
            xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

            _printingString = PdfData.HR + "/" + PdfData.AvgRR;
            xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

            _printingString = GetLocalizedString(PDFCore.StringtoLocalize.bpm, "bpm") + "/" + GetLocalizedString(PDFCore.StringtoLocalize.ms, "ms");
            xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

            // The rows from PR to axis are printed only for the RestingFull measurement block;
            // other settings stop after HR/AvgRR.
            if (UserSettings.MeasBlockContent == PDFCore.MeasurementBlockContent.RestingFull)
            {
                _topUpperBound += _charHeight;

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.pr, "PR") + ":";
                xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                _printingString = PdfData.PR;
                xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.ms, "ms");
                xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

                _topUpperBound += _charHeight;

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.qrs, "QRS") + ":";
                xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                _printingString = PdfData.QRS;
                xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.ms, "ms");
                xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

                _topUpperBound += _charHeight;

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.qt_qtc, "QT/QTC") + ":";
                xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                _printingString = PdfData.Qt_Qtc;
                xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.ms, "ms");
                xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

                _topUpperBound += _charHeight;

                if (UserSettings.ShowQTcB == true)
                {
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.qtcb, "QTcB") + ":";
                    xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                    _printingString = PdfData.Qtcb;
                    xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.ms, "ms");
                    xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);
                }

                // The row advances whether or not QTcB was printed, so a hidden QTcB leaves a
                // blank row; the same happens for QTcF below.
                _topUpperBound += _charHeight;

                if (UserSettings.ShowQTcF == true)
                {
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.qtcf, "QTcF") + ":";
                    xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                    _printingString = PdfData.Qtcf;
                    xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.ms, "ms");
                    xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);
                }

                _topUpperBound += _charHeight;

                // The label is built from pieces, with "v5-6" and "v1" in the smaller font as
                // subscripts. Each piece starts at the summed widths of the pieces before it.
                _printingString = "R";
                xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                _printingString = "v5-6";
                xGraphics.DrawString(_printingString, fontsmall, _black, _column3.X + _MeasStringSize.Width, _topUpperBound);
                _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, fontsmall);

                _printingString = "/S";
                xGraphics.DrawString(_printingString, font, _black, _column3.X + _MeasStringSize.Width, _topUpperBound);
                _MeasStringSize = _MeasStringSize + xGraphics.MeasureString(_printingString, font);

                _printingString = "v1";
                xGraphics.DrawString(_printingString, fontsmall, _black, _column3.X + _MeasStringSize.Width, _topUpperBound);

                _printingString = PdfData.RV56 + "/" + PdfData.Sv1;
                xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.mV, "mV");
                xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

                _topUpperBound += _charHeight;

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.SokLyon, "Sok-Lyon") + ":";
                xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                _printingString = PdfData.SokLyon;
                xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.mV, "mV");
                xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

                _topUpperBound += _charHeight;

                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.axis, "Axis") + ":";
                xGraphics.DrawString(_printingString, font, _black, _column3.X, _topUpperBound);

                _printingString = PdfData.Assi;
                xGraphics.DrawString(_printingString, font, _black, _column4.X, _topUpperBound);

                _printingString = "°";
                xGraphics.DrawString(_printingString, font, _black, _column5.X, _topUpperBound);

            }
            _topUpperBound = _column6.Y;

            // The interpretation is drawn into the whole column6 rectangle, so DrawString wraps it
            // inside that width.
            if (UserSettings.ShowInterp == true && ShowMeasureAndDiagno)
            {
                _printingString = PdfData.Interpretation;
                xGraphics.DrawString(_printingString, font, _black, _column6, StringFormat.GenericDefault);
                _MeasStringSize = xGraphics.MeasureString(_printingString, font);

                // Height is estimated as the unwrapped height scaled by how many column widths the
                // text spans. For example, a width of 1248 in a 624-wide column doubles the
                // height.
                if (_MeasStringSize.Width > _column6.Width)
                    _MeasStringSize.Height = _MeasStringSize.Height * (_MeasStringSize.Width / _column6.Width);
            }

            // This position is set directly to two rows from the page origin, not from _column6.Y.
            // The status line then goes below it by _MeasStringSize.Height, which holds the
            // interpretation's estimated height when that block ran.
            _topUpperBound = _charHeight * 2;

            if (UserSettings.ShowReportStatus == true && ShowMeasureAndDiagno)
            {
                if (PdfData.IsConfirmed == true)
                {
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.confirmedby, "Confirmed by") + ":";
                    _printingString = _printingString + "  " + PdfData.ConfirmedBy;
                    _printingString = _printingString + "  " + PdfData.ConfirmedDate;
                    xGraphics.DrawString(_printingString, font, _black, _column6.X, _topUpperBound + _MeasStringSize.Height);
                }
                else
                {
                    _printingString = GetLocalizedString(PDFCore.StringtoLocalize.notconfirmed, "Not confirmed");
                    xGraphics.DrawString(_printingString, font, _black, _column6.X, _topUpperBound + _MeasStringSize.Height);
                }
            }
            // The manual-edit warning is drawn at three row heights from the origin and does not
            // depend on the interpretation's height.
            _topUpperBound += _charHeight;
            if (PdfData.ManuallyEditedMeasures)
            {
                _printingString = GetLocalizedString(PDFCore.StringtoLocalize.ManualEditWarning, "User edited ECG global measures");
                xGraphics.DrawString(_printingString, fontsmall, _black, _column6.X, _topUpperBound);
            }
        }

        /// <summary>
        /// Draws two lines at the same height near the bottom of the print area: a centred line
        /// with department, speed, gain, filter and footer text, and the page counter to its right.
        /// </summary>
        private void PrintFooter(System.Drawing.Graphics xGraphics, int pageNumber, int PageTotal, PDFCore.Pdf_PatientData PdfData, PDFPrint print, System.Drawing.Font streamFont)
        {
            myLogger.Info(LOG_BEGIN);
            RectangleF _sizePrint = print.SizePrint;
            SolidBrush _black = new SolidBrush(Color.Black);

            //Draw footer
            string _footerString = string.Empty;
            string _department = string.Empty;
            // Only an empty Department is replaced with spaces, which keeps the other footer parts
            // from shifting left.
            if (PdfData.Department == "") _department = "              ";
            else _department = PdfData.Department;
            _footerString = _footerString + _department + "   ";
            // Speed and gain are the UserSettings enum values cast to int and followed by their
            // localized units.
            _footerString = _footerString + ((int)UserSettings.Speed).ToString() + GetLocalizedString(PDFCore.StringtoLocalize.mm_sec, "mm/s");
            _footerString = _footerString + "     " + ((int)UserSettings.Gain).ToString() + GetLocalizedString(PDFCore.StringtoLocalize.mm_mV, "mm/mV");
            _footerString = _footerString + "   " + PdfData.FilterInfo;
            _footerString = _footerString + "      " + PdfData.FooterString;

            SizeF _MeasStringSize = xGraphics.MeasureString(_footerString, streamFont);

            //Middle of the footer
            float _footerTop = _sizePrint.Width / 2 - _MeasStringSize.Width / 2;

            // The line's top sits 1.5 text heights above the bottom of the print area.
            xGraphics.DrawString(_footerString, streamFont, _black, _footerTop, _sizePrint.Height - _MeasStringSize.Height * 1.5F);


            _footerString = GetPageNumberString(pageNumber) + "/" + PageTotal.ToString();
            _MeasStringSize = xGraphics.MeasureString(_footerString, streamFont);

            // The counter is right-aligned and pulled in from the right edge by a fixed distance
            // in inches times DpiX, so the gap scales with the device resolution.
            _footerTop = (float)(_sizePrint.Width - _MeasStringSize.Width - 0.31496062992125984 * xGraphics.DpiX);

            xGraphics.DrawString(_footerString, streamFont, _black, _footerTop, _sizePrint.Height - _MeasStringSize.Height * 1.5F);
        }

        /// <summary>
        /// Prepares lead drawing for one page. It replaces LeadPDFDrawing with a new LeadDrawing
        /// and sets up print's sizes before the plot is initialised.
        /// </summary>
        private void SetPrintLeads(System.Drawing.Printing.PrintPageEventArgs printPage, PDFPrint print, PDFCore.Pdf_LeadsData leadsData)
        {

            LeadPDFDrawing = new LeadDrawing(false);

            // Pixel dimensions come from the graphics device, the user settings and the rhythm's
            // sample duration. They must be set first, because SampleDimension is read on the next
            // line.
            LeadPDFDrawing.SetPixelDimension(printPage.Graphics, UserSettings, (double)leadsData.Rhythm.SamplesDuration_us);

            // The pixels-per-mm value is copied into print before Initialize, and the grid and
            // plot sizes are set after it. Both read ShortHeader.Value, so ShortHeader must not be
            // null.
            print.PixeXlmm = LeadPDFDrawing.SampleDimension.Pixelmm;
            print.Initialize(printPage);
            print.SetGridSize(Settings.ShortHeader.Value);
            print.SetPlotSize(Settings.ShortHeader.Value);

            // setPageToPrint is called only when print is on page 0.
            if (print.CurrentPageNumber == 0)
            {
                LeadPDFDrawing.setPageToPrint(print, leadsData);
            }
            // The plot is initialised with the plot area, the lead data, the current page number
            // and the print speed.
            LeadPDFDrawing.InitializePrint(print.SizePrintPlot, leadsData, false, print.CurrentPageNumber, Settings.Speed);
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Draws the grid and then the leads, so the traces paint over the grid. It uses
        /// LeadPDFDrawing as it was left by SetPrintLeads.
        /// </summary>
        public void PrintLeads(System.Drawing.Graphics graphics, PDFPrint print, PDFCore.Pdf_LeadsData LeadsData, AutoPrintLayout Layout, bool SupportColor, bool smoothingFilter, System.Drawing.Font streamFont, System.Drawing.Font streamBoldFont, System.Drawing.Font streamsmallFont)
        {
            myLogger.Info(LOG_BEGIN);
            // The drawing state is reset for the given layout before anything is drawn.
            LeadPDFDrawing.ResetPdf(Layout);

            // The grid uses the grid and colour settings from UserSettings, which must have
            // values, together with the SupportColor flag.
            LeadPDFDrawing.setGridPrint(graphics, print.SizeGridPlot, UserSettings.Grid.Value, UserSettings.ColorGrid5mm.Value, UserSettings.ColorGrid1mm.Value, SupportColor);
            // The lead plot receives an empty rectangle together with the fonts and Settings.
            LeadPDFDrawing.Plot(graphics, print, Layout, LeadsData, streamFont, streamsmallFont, Settings, RectangleF.Empty);
        }

        #endregion Public Methods

    }
}
