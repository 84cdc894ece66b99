/*
 * Renders an exam's ECG data into a PDF report and stores the resulting bytes in exam.PdfBlob.
 * Three New overloads cover the inputs: a list of SCP byte arrays, the exam's stored ScpBlob plus
 * a sample buffer, or the ScpBlob alone. The first two share DefaultSettingForReview to build a
 * review-style PDFCore.Settings; the third builds its own settings and uses ParsePDFLeadView to
 * choose the layout. Every overload renders into a MemoryStream through PDFCore.ScpToPDF, copies
 * the bytes out with SerializeToByte, and on an exception inside its try block logs it and returns
 * false with PdfBlob left as it was. All options are read from the static SettingsCore when each
 * call runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Cyrinor.database;
using static Cyrinor.ECG.SCP2000;
using static Cyrinor.Enumeration;
using Cyrinor.ECG.SCPDefs;
using static Cyrinor.PDF.PDFCore;
using NLog;

namespace Cyrinor.pdf
{
    /// <summary>
    /// PDF helper for exams.
    /// </summary>
    public class PDFHelper
    {
        /// <summary>
        /// Shared logger for every method in the class; errors are logged with the full exception
        /// text.
        /// </summary>
        static NLog.Logger myLogger = LogManager.GetLogger("default");

        // Report dimensions
        public const int myWidth = 552;
        public const int myHeight = 723;
        public const int myHeaderHeight = 113;
        public const int myPixelCalibrationMark = 0;

        

        /// <summary>
        /// Build default setting for PDF review
        /// </summary>
        /// <param name="exam"></param>
        /// <returns></returns>
        private static PDF.PDFCore.Settings DefaultSettingForReview(Exam exam)
        {
            // A new settings object is built on every call, and each option is read from
            // SettingsCore at that moment, so a settings change affects the next report.
            PDF.PDFCore.Settings pdfSettings = new PDF.PDFCore.Settings();
            // The language enum name uses underscores, so a value such as "it_IT" becomes "it-IT",
            // the form CultureInfo accepts; an unknown name makes the constructor throw, which the
            // calling New overload catches, logs and turns into false.
            pdfSettings.CultureInfo = new System.Globalization.CultureInfo(SettingsCore.Language.ToString().Replace('_', '-'));
            // Layout f default
            if (SettingsCore.View == LEADS_VIEW.STANDARD_SYNCRONIZED || SettingsCore.View == LEADS_VIEW.STANDARD_RHYTHM) // 15 o 120
            {
                // The layout follows the on-screen SettingsCore.View, not the print view. The
                // branches are tested in order, and any view that no branch names falls through to
                // R11x10 at the end.
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R121x10;
            }
            else if (SettingsCore.View == LEADS_VIEW.EXTENDED_RHYTHM
                    || SettingsCore.View == LEADS_VIEW.NEHB_RHYTHM
                    || SettingsCore.View == LEADS_VIEW.NEHB_NOLUND)
            {
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R241x10;
            }
            else if (SettingsCore.View == LEADS_VIEW.NEHB_SYNCRONIZED
                    || SettingsCore.View == LEADS_VIEW.NEHB_RHYTHM_ASTRAL)
            {
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R361x12;
            }
            else if (SettingsCore.View == LEADS_VIEW.THREE_RANDOM_SYNCRONIZED
                    || SettingsCore.View == LEADS_VIEW.THREE_STANDARD_SYNCRONIZED)
            {
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R371x10;
                // The three rhythm leads come from LeadFacility's configured list, which must hold
                // at least three entries or the indexing throws.
                pdfSettings.RhythmLead = new LEAD?[] {
                    Enumeration.LeadFacility.Instance.RhythmLeads[0],
                    Enumeration.LeadFacility.Instance.RhythmLeads[1],
                    Enumeration.LeadFacility.Instance.RhythmLeads[2]
                };
            }
            else if (SettingsCore.View == LEADS_VIEW.THREE_NCR_SYNCRONIZED
                    || SettingsCore.View == LEADS_VIEW.THREE_ASTRAL_SYNCRONIZED)
            {
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R381x12;
                pdfSettings.RhythmLead = new LEAD?[]{
                    Enumeration.LeadFacility.Instance.RhythmLeads[0],
                    Enumeration.LeadFacility.Instance.RhythmLeads[1],
                    Enumeration.LeadFacility.Instance.RhythmLeads[2]
                };
            }
            else if (SettingsCore.View == LEADS_VIEW.THREE || SettingsCore.View == LEADS_VIEW.THREE_V || SettingsCore.View == LEADS_VIEW.THREE_V1V2 ||
                        SettingsCore.View == LEADS_VIEW.THREE_V3V4 || SettingsCore.View == LEADS_VIEW.RHYTHM || SettingsCore.View == LEADS_VIEW.THREE_V6R)
            {
                // All six of these views share the R31x10 layout and differ only in the three
                // leads shown. For example, THREE_V1V2 prints V1, V2 and V3, and THREE_V3V4 prints
                // V4, V5 and V6.
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R31x10;
                if (SettingsCore.View == LEADS_VIEW.RHYTHM)
                {
                    pdfSettings.RhythmLead = new LEAD?[] {
                        Enumeration.LeadFacility.Instance.RhythmLeads[0],
                        Enumeration.LeadFacility.Instance.RhythmLeads[1],
                        Enumeration.LeadFacility.Instance.RhythmLeads[2]
                    };
                }
                else if (SettingsCore.View == LEADS_VIEW.THREE)
                {
                    pdfSettings.RhythmLead = new LEAD?[] {
                        LEAD.I,
                        LEAD.II,
                        LEAD.III
                    };
                }
                else if (SettingsCore.View == LEADS_VIEW.THREE_V)
                {
                    pdfSettings.RhythmLead = new LEAD?[] {
                        LEAD.aVR,
                        LEAD.aVF,
                        LEAD.aVL
                    };
                }
                else if (SettingsCore.View == LEADS_VIEW.THREE_V1V2)
                {
                    pdfSettings.RhythmLead = new LEAD?[] {
                        LEAD.V1,
                        LEAD.V2,
                        LEAD.V3
                    };
                }
                else if (SettingsCore.View == LEADS_VIEW.THREE_V3V4)
                {
                    pdfSettings.RhythmLead = new LEAD?[] {
                        LEAD.V4,
                        LEAD.V5,
                        LEAD.V6
                    };
                }
                else if (SettingsCore.View == LEADS_VIEW.THREE_V6R)
                {
                    // THREE_V6R takes the first three entries of LeadFacility's extra-lead list
                    // rather than fixed leads.
                    pdfSettings.RhythmLead = new LEAD?[] {
                        Enumeration.LeadFacility.Instance.ExtraLeads[0],
                        Enumeration.LeadFacility.Instance.ExtraLeads[1],
                        Enumeration.LeadFacility.Instance.ExtraLeads[2]
                    };
                }
            }
            else
            {
                pdfSettings.LayoutName = PDF.PDFCore.LeadView.R11x10;
            }

            // The cast keeps the numeric value, so the values of SettingsCore.Rate have to line up
            // with the PrintSpeed members.
            pdfSettings.Speed = (PrintSpeed)SettingsCore.Rate;
            // R241x10 is always rendered at 25 mm/s, whatever rate is configured and on every
            // platform.
            if (pdfSettings.LayoutName == Cyrinor.PDF.PDFCore.LeadView.R241x10)
            {
                if (pdfSettings.Speed != PDF.PDFCore.PrintSpeed.Speed_25mms)
                {
                    pdfSettings.Speed = PDF.PDFCore.PrintSpeed.Speed_25mms;
                }
            }

            // Only non-Unix platforms lower 50 mm/s here. On Unix the configured rate is kept
            // unless the R241x10 rule above has already replaced it.
            if (SettingsCore.OSVersion.Platform != PlatformID.Unix)
            {
                // Cyrinor.PDF non supporta 50 mm/s
                if (pdfSettings.Speed == PDF.PDFCore.PrintSpeed.Speed_50mms)
                {
                    pdfSettings.Speed = PDF.PDFCore.PrintSpeed.Speed_25mms;
                }
            }
            // Grid and Gain are plain numeric casts too, so their settings enums must share values
            // with the PDFCore enums.
            pdfSettings.Grid = (GridSettings)SettingsCore.PDFGrid;

            pdfSettings.Gain = (PDF.PDFCore.PrintGain)((int)SettingsCore.Gain);
            // Any AccessionNumber setting other than NO shows the field.
            if (SettingsCore.AccessionNumber == ACCESSION_NUMBER.NO)
            {
                pdfSettings.ShowAccessionNumber = false;
            }
            else pdfSettings.ShowAccessionNumber = true;
            pdfSettings.ShowQTcB = SettingsCore.QTcB;
            pdfSettings.ShowQTcF = SettingsCore.QTcF;
            pdfSettings.ShowRace = SettingsCore.DisplayRace;
            if (SettingsCore.Order == LEADS_ORDER.STANDARD)
            {
                pdfSettings.StandardLeadOrder = true;
            }
            else pdfSettings.StandardLeadOrder = false;
            // The grid colors are stored as ARGB integers. COLOR selects the print palette for
            // both grid spacings; any other value selects the black-and-white wallpaper grid
            // colors.
            if (SettingsCore.GridColor == GRID_COLOR.COLOR)
            {
                pdfSettings.ColorGrid1mm = Color.FromArgb(SettingsCore.PrintColorGrid);
                pdfSettings.ColorGrid5mm = Color.FromArgb(SettingsCore.PrintColorGridHi);
            }
            else
            {
                pdfSettings.ColorGrid1mm = Color.FromArgb(SettingsCore.WallpaperBWGrid);
                pdfSettings.ColorGrid5mm = Color.FromArgb(SettingsCore.WallpaperBWGridHi);
            }
            // These review options are fixed rather than read from settings: no median page,
            // SCP-embedded settings ignored, no interpretation, no report status, and only global
            // measurements with intervals. The Auto10sec overload reads several of these from
            // SettingsCore instead.
            pdfSettings.AttachMedianPage = false;

            pdfSettings.IgnoreSCPSettings = true;
            pdfSettings.Font = SettingsCore.FontPDF;
            pdfSettings.BoldFont = SettingsCore.FontBoldPDF;
            pdfSettings.LPFilterFreq = (LPPrint)SettingsCore.FilterMuscolar;
            pdfSettings.CopiesNumber = (short)SettingsCore.ExtraCopies;
            String m_strAppPath = System.Configuration.ConfigurationManager.AppSettings["PATH_CONF"];
            SettingsCore.CheckPath(ref m_strAppPath, PATH_TYPE_OUTPUT.PRINT);
            pdfSettings.Decimation = false;
            pdfSettings.CompressAndClose = true;
            pdfSettings.ShowInterp = false;
            pdfSettings.ShowReportStatus = false;
            pdfSettings.MeasBlockContent = Cyrinor.PDF.PDFCore.MeasurementBlockContent.OnlyGlobalMeasurementsWithIntervals;
            pdfSettings.ShowSecondsInTimestamp = true;

            // The exam's own date-of-birth pattern is turned into a format string, so the birth
            // date is printed the way this exam records it.
            pdfSettings.DobDatePattern = Exam.GetDobDatePatternFormat(exam.DobDatePattern);

            pdfSettings.RemoveEmptyFields = SettingsCore.RemoveEmptyFieldsPdf;
            return pdfSettings;
        }

        /// <summary>
        /// Genera il PDF a partire dall'SCP dell'esame.
        /// Usato in modalita' registrazione e in modalita' editing comparazione.
        /// </summary>
        /// <param name="exam"></param>
        public static bool New(Exam exam, List<byte[]> listOfSCP)
        {
            // An empty list, or an empty first blob, is logged and rejected before any rendering,
            // and PdfBlob is left untouched. Only the first element is checked. A null list throws
            // here, outside the try, so the exception reaches the caller.
            if (listOfSCP.Count == 0 || listOfSCP.First().Length == 0)
            {
                myLogger.Warn("list of scp is empty");
                return false;
            }

            try
            {

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    PDF.PDFCore.Settings pdfSettings = DefaultSettingForReview(exam);

                    // Only this overload asks for the short header, and only on Unix.
                    if(SettingsCore.OSVersion.Platform == PlatformID.Unix)
                    {
                        pdfSettings.ShortHeader = true;
                    }

                    // ScpToPDF receives the whole list and writes the rendered document into
                    // memoryStream.
                    PDF.PDFCore.ScpToPDF(listOfSCP, memoryStream, pdfSettings);

                    // SerializeToByte closes the stream after copying it. The later Dispose from
                    // the using block has no further effect on a closed MemoryStream.
                    exam.PdfBlob = SerializeToByte(memoryStream);
                }
            }
            catch (PDF.PDFCore.PDFException pdfe)
            {
                // Both handlers do the same thing: they log the full exception text and report
                // failure by returning false, with nothing rethrown.
                myLogger.Error(pdfe.ToString());
                return false;
            }
            catch (Exception e)
            {
                myLogger.Error(e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Genera il PDF a partire dagli array di dati dell'esame.
        /// Usato in modalia' confronto exam con exam
        /// </summary>
        /// <param name="exam"></param>
        public static bool New(Exam exam, Cyrinor.ECG.SCP2000.SamplesLead[] buffer)
        {
            // No input check is made here. A null buffer or ScpBlob is handed to ScpToPDF, and
            // anything it throws is caught below and becomes false.
            myLogger.Debug("BEGIN");

            try
            {

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    PDF.PDFCore.Settings pdfSettings = DefaultSettingForReview(exam);

                    // This ScpToPDF overload takes the exam's stored SCP blob together with the
                    // caller's sample buffer, with the same review settings as the list-based
                    // overload.
                    PDF.PDFCore.ScpToPDF(exam.ScpBlob, buffer, memoryStream, pdfSettings);

                    exam.PdfBlob = SerializeToByte(memoryStream);
                }
            }
            catch (PDF.PDFCore.PDFException pdfe)
            {
                myLogger.Error(pdfe.ToString());
                return false;
            }
            catch (Exception e)
            {
                myLogger.Error(e.ToString());
                return false;
            }
            myLogger.Debug("END");

            return true;
        }

        /// <summary>
        /// Maps a leads view to the corresponding PDF layout.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        internal static PDF.PDFCore.LeadView ParsePDFLeadView(LEADS_VIEW view)
        {
            // The default case sets a value too, so this starting value is always overwritten by
            // the switch.
            PDF.PDFCore.LeadView pdfLeadView = PDF.PDFCore.LeadView.R121x10;

            // This mapping is separate from the one in DefaultSettingForReview. For example, THREE
            // gives R3x10Limb here but R31x10 there, and DOLAND gives R11Dolans here but R11x10
            // there. Views not listed, such as NEHB_RHYTHM, get R241x10 from the default case.
            switch (view)
            {
                case LEADS_VIEW.DOLAND: // 100
                    pdfLeadView = PDF.PDFCore.LeadView.R11Dolans;
                    break;
                case LEADS_VIEW.STANDARD_SYNCRONIZED: // 15
                    pdfLeadView = PDF.PDFCore.LeadView.R121x10;
                    break;
                case LEADS_VIEW.STANDARD_RHYTHM: // 120
                    pdfLeadView = PDF.PDFCore.LeadView.R121x10;
                    break;
                case LEADS_VIEW.NEHB_ASTRAL: // 1
                    pdfLeadView = PDF.PDFCore.LeadView.R11x10;
                    break;
                case LEADS_VIEW.RHYTHM: // 31
                    pdfLeadView = PDF.PDFCore.LeadView.R31x10;
                    break;
                case LEADS_VIEW.THREE_NCR_SYNCRONIZED: // 38
                    pdfLeadView = PDF.PDFCore.LeadView.R381x12;
                    break;
                case LEADS_VIEW.THREE_ASTRAL_SYNCRONIZED: // 41
                    pdfLeadView = PDF.PDFCore.LeadView.R381x12;
                    break;
                case LEADS_VIEW.THREE: // 0
                    pdfLeadView = PDF.PDFCore.LeadView.R3x10Limb;
                    break;
                case LEADS_VIEW.THREE_V: // 3
                    pdfLeadView = PDF.PDFCore.LeadView.R3x10Augmented;
                    break;
                case LEADS_VIEW.THREE_V1V2: // 6
                    pdfLeadView = PDF.PDFCore.LeadView.R3x10V1V3;
                    break;
                case LEADS_VIEW.THREE_V3V4: // 9
                    pdfLeadView = PDF.PDFCore.LeadView.R3x10V4V6;
                    break;
                case LEADS_VIEW.THREE_V6R: // 12
                    pdfLeadView = PDF.PDFCore.LeadView.R3x10V4V6;
                    break;
                case LEADS_VIEW.EXTENDED_RHYTHM: // 24
                    pdfLeadView = PDF.PDFCore.LeadView.R241x10;
                    break;
                case LEADS_VIEW.THREE_RANDOM_SYNCRONIZED: // 37
                    pdfLeadView = PDF.PDFCore.LeadView.R371x10;
                    break;
                case LEADS_VIEW.NEHB_SYNCRONIZED: // 36
                    pdfLeadView = PDF.PDFCore.LeadView.R361x12;
                    break;
                case LEADS_VIEW.NEHB_NOLUND: // 48
                    pdfLeadView = PDF.PDFCore.LeadView.R241x10;
                    break;
                case LEADS_VIEW.THREE_STANDARD_SYNCRONIZED: // 40
                    pdfLeadView = PDF.PDFCore.LeadView.R371x10;
                    break;
                case LEADS_VIEW.NEHB_RHYTHM_ASTRAL: // 39
                    pdfLeadView = PDF.PDFCore.LeadView.R361x12;
                    break;
                default: // STANDARD
                    pdfLeadView = Cyrinor.PDF.PDFCore.LeadView.R241x10;
                    break;
            }
            return pdfLeadView;
        }

        /// <summary>
        /// Renders the full report from exam.ScpBlob. When Auto10sec is true, the layout and rate
        /// come from the screen settings View and Rate; when false, they come from PrintView and
        /// PrintRate. Unlike the review path, it shows the interpretation, always uses the
        /// configured rhythm leads, and takes the median-page, report-status and
        /// seconds-in-timestamp options from SettingsCore.
        /// </summary>
        public static bool New(Exam exam, bool Auto10sec)
        {
            myLogger.Debug("BEGIN");

            // Everything up to the try block runs unguarded. An unknown culture name, or fewer
            // than three configured rhythm leads, throws to the caller instead of returning false.
            PDF.PDFCore.Settings pdfSettings = new PDF.PDFCore.Settings();

            pdfSettings.CultureInfo = new System.Globalization.CultureInfo(SettingsCore.Language.ToString().Replace('_', '-'));

            if (Auto10sec)
            {
                pdfSettings.LayoutName = ParsePDFLeadView(SettingsCore.View);
                pdfSettings.Speed = (PrintSpeed)SettingsCore.Rate;
            }
            else
            {
                pdfSettings.LayoutName = ParsePDFLeadView(SettingsCore.PrintView);
                pdfSettings.Speed = (PrintSpeed)SettingsCore.PrintRate;
            }


            // Here 50 mm/s is lowered on every platform, but only for the six listed views. For
            // example, PrintView EXTENDED_RHYTHM at 50 mm/s prints at 25 mm/s, while
            // STANDARD_RHYTHM at 50 mm/s keeps 50.
            if (pdfSettings.Speed == Cyrinor.PDF.PDFCore.PrintSpeed.Speed_50mms)
            {
                // Cyrinor.PDF non supporta 50 mm/s, 25
                if (Auto10sec)
                {
                    // The auto branch tests View, because the layout above was also taken from
                    // View; the other branch tests PrintView for the same reason.
                    if (SettingsCore.View == LEADS_VIEW.EXTENDED_RHYTHM
                            || SettingsCore.View == LEADS_VIEW.DOLAND
                            || SettingsCore.View == LEADS_VIEW.NEHB_RHYTHM
                            || SettingsCore.View == LEADS_VIEW.NEHB_RHYTHM_ASTRAL
                            || SettingsCore.View == LEADS_VIEW.THREE_STANDARD_SYNCRONIZED
                            || SettingsCore.View == LEADS_VIEW.THREE_ASTRAL_SYNCRONIZED)
                    {
                        myLogger.Debug("set to 25mm/s for compatibility with Cyrinor.PDF");
                        pdfSettings.Speed = PDF.PDFCore.PrintSpeed.Speed_25mms;
                    }
                }
                else
                {
                    if (SettingsCore.PrintView == LEADS_VIEW.EXTENDED_RHYTHM
                        || SettingsCore.PrintView == LEADS_VIEW.DOLAND
                        || SettingsCore.PrintView == LEADS_VIEW.NEHB_RHYTHM
                        || SettingsCore.PrintView == LEADS_VIEW.NEHB_RHYTHM_ASTRAL
                        || SettingsCore.PrintView == LEADS_VIEW.THREE_STANDARD_SYNCRONIZED
                        || SettingsCore.PrintView == LEADS_VIEW.THREE_ASTRAL_SYNCRONIZED)
                    {
                        myLogger.Debug("set to 25mm/s for compatibility with Cyrinor.PDF");
                        pdfSettings.Speed = PDF.PDFCore.PrintSpeed.Speed_25mms;
                    }
                }
            }

            pdfSettings.Grid = (GridSettings)SettingsCore.PDFGrid;

            pdfSettings.Gain = (PDF.PDFCore.PrintGain)((int)SettingsCore.Gain);
            // The rhythm leads are set to the first three configured rhythm leads whatever layout
            // was chosen.
            pdfSettings.RhythmLead = new LEAD?[] {
                Enumeration.LeadFacility.Instance.RhythmLeads[0],
                Enumeration.LeadFacility.Instance.RhythmLeads[1],
                Enumeration.LeadFacility.Instance.RhythmLeads[2]
            };
            pdfSettings.ShowInterp = true;

            if (SettingsCore.AccessionNumber == ACCESSION_NUMBER.NO)
            {
                pdfSettings.ShowAccessionNumber = false;
            }
            else pdfSettings.ShowAccessionNumber = true;

            pdfSettings.ShowQTcB = SettingsCore.QTcB;
            pdfSettings.ShowQTcF = SettingsCore.QTcF;
            pdfSettings.ShowRace = SettingsCore.DisplayRace;
            if (SettingsCore.Order == LEADS_ORDER.STANDARD)
            {
                pdfSettings.StandardLeadOrder = true;
            }
            else pdfSettings.StandardLeadOrder = false;
            if (SettingsCore.GridColor == GRID_COLOR.COLOR)
            {
                pdfSettings.ColorGrid1mm = Color.FromArgb(SettingsCore.PrintColorGrid);
                pdfSettings.ColorGrid5mm = Color.FromArgb(SettingsCore.PrintColorGridHi);
            }
            else
            {
                pdfSettings.ColorGrid1mm = Color.FromArgb(SettingsCore.WallpaperBWGrid);
                pdfSettings.ColorGrid5mm = Color.FromArgb(SettingsCore.WallpaperBWGridHi);
            }
            // Median page and report status follow the user's settings here, while the review
            // settings always turn both off.
            pdfSettings.AttachMedianPage = SettingsCore.AttachMedianPage;
            pdfSettings.ShowReportStatus = SettingsCore.PrintRecordStatus;

            pdfSettings.Font = SettingsCore.FontPDF;
            pdfSettings.BoldFont = SettingsCore.FontBoldPDF;
            pdfSettings.LPFilterFreq = (LPPrint)SettingsCore.FilterMuscolar;
            pdfSettings.CopiesNumber = (short)SettingsCore.ExtraCopies;
            // The PATH_CONF value from the application configuration is passed by ref, so
            // CheckPath can replace it with the print output path. The result is handed to
            // ScpToPDF as its fourth argument.
            String m_strAppPath = System.Configuration.ConfigurationManager.AppSettings["PATH_CONF"];
            SettingsCore.CheckPath(ref m_strAppPath, PATH_TYPE_OUTPUT.PRINT);
            pdfSettings.ShowSecondsInTimestamp = SettingsCore.ShowSecondsInTimestamp;
            pdfSettings.RemoveEmptyFields = SettingsCore.RemoveEmptyFieldsPdf;
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // This ScpToPDF overload reads only the exam's stored SCP blob, with no
                    // separate sample buffer.
                    PDF.PDFCore.ScpToPDF(exam.ScpBlob, memoryStream, pdfSettings, m_strAppPath);

                    exam.PdfBlob = SerializeToByte(memoryStream);
                }
            }
            catch (PDF.PDFCore.PDFException pdfe)
            {
                myLogger.Error(pdfe.ToString());
                return false;
            }
            catch (Exception e)
            {
                myLogger.Error(e.ToString());
                return false;
            }
            myLogger.Debug("END");

            return true;
        }

        /// <summary>
        /// Copies the whole stream into a new array with ToArray, which ignores the current
        /// Position, and then closes the stream. The caller must not use the stream after this
        /// returns.
        /// </summary>
        private static byte[] SerializeToByte(System.IO.MemoryStream outputStream)
        {
            byte[] bytearray = new byte[outputStream.Length];
            bytearray = outputStream.ToArray();
            outputStream.Flush();
            outputStream.Close();
            return bytearray;
        }
    }
}
