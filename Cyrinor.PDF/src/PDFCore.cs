/*
 * Turns an ECG record into a report. The record can be an SCP-ECG byte buffer or a single-lead XML
 * exam, and the report can be a PDF/A-3a stream, a rasterized image sent to a printer, or a
 * printed job. Each public entry point creates a private PDFCore and calls ProcessSettings, which
 * merges the caller's Settings with values stored in the record and an optional XML settings file,
 * validates them, and builds Pdf_LeadsData from the waveforms. A PatientDataToPdf overload then
 * fills Pdf_PatientData, and both are handed to PDFSettings for drawing. That order is required,
 * because PatientDataToPdf reads the effective settings that ProcessSettings stores in
 * PdfSettings. Multi-record entry points join every record's samples lead by lead, render in
 * chunks of ten records that are merged and then given page footers, while printing drains a queue
 * of page job types one page per print event.
 */
using Cyrinor.ECG;
using Cyrinor.ECGXmlLibrary;
using Cyrinor.PDF_I18N;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Standards;
using static Cyrinor.ECG.SCP2000;
using SizeF = System.Drawing.SizeF;

namespace Cyrinor.PDF
{
    /// <summary>
    /// Conversion component between SCP and PDF format
    /// </summary>
    public class PDFCore
    {
        /// <summary>
        /// Patient and measurement text for the report. Each PatientDataToPdf call replaces it, and
        /// the PDF drawing code and PrintPage read it.
        /// </summary>
        internal PDFCore.Pdf_PatientData PdfData;
        /// <summary>
        /// Waveforms and resolved layouts, set by LeadsToAutoPrintFormat during ProcessSettings.
        /// The multi-record paths later overwrite its sample arrays with the samples of all records
        /// joined together.
        /// </summary>
        internal PDFCore.Pdf_LeadsData PdfLeads;
        /// <summary>
        /// Print job state, created only by ScpToPrintImage and the ScpToPrint entry points.
        /// DoPrint and PrintPage dereference it, so it must be set before either runs.
        /// </summary>
        internal PDFPrint Print;

        /// <summary>
        /// Drawing helper that also holds the effective Settings once ProcessSettings has run. The
        /// private constructor creates it, so it is set for every PDFCore instance.
        /// </summary>
        private PDFSettings PdfSettings { get; set; }

        /// <summary>
        /// One shared logger for the class. ProcessSettings uses it to trace the culture chosen for
        /// the localized resources.
        /// </summary>
        private static NLog.Logger myLogger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Prefix of the embedded resource names. Font streams are looked up as this prefix +
        /// "fonts." + the FontTTF name with '_' replaced by '-' + ".ttf", so NotoSans_Bold becomes
        /// "Cyrinor.PDF.resources.fonts.NotoSans-Bold.ttf".
        /// </summary>
        internal static string RES_ROOT_PATH = "Cyrinor.PDF.resources.";

        #region Inner types

        /// <summary>
        /// Waveforms of one report and the layouts they are drawn with. ScpLayout and
        /// AvgAttachmentLayout are clones, so the lead slots in them can be changed without
        /// touching the shared layout tables.
        /// </summary>
        internal class Pdf_LeadsData
        {
            /// <summary>
            /// Stores the original raw data from scp
            /// </summary>
            public AutoPrintLayout ScpLayout;

            /// <summary>
            /// Always the _12COMPLEX layout, taken from the same candidate list as ScpLayout. It is
            /// used when a median or average page is attached.
            /// </summary>
            public AutoPrintLayout AvgAttachmentLayout;

            /// <summary>
            /// Full rhythm lead set of the record. In the multi-record paths, each lead that the
            /// layout uses is replaced by the samples of all records placed end to end.
            /// </summary>
            public Cyrinor.ECG.SCP2000.LeadSet Rhythm;

            /// <summary>
            /// Averaged leads of the record. SamplesCount can be 0, and VectorAVG is then left
            /// null.
            /// </summary>
            public Cyrinor.ECG.SCP2000.LeadSet Avg;

            /// <summary>
            /// XYZ leads derived from Rhythm by SCPDeriveXYZ. The multi-record paths replace each
            /// of its leads with the joined data.
            /// </summary>
            public Cyrinor.ECG.SCP2000.LeadSet VectorRhythm;

            /// <summary>
            /// XYZ leads derived from Avg. It stays null when the record has no averaged samples.
            /// </summary>
            public Cyrinor.ECG.SCP2000.LeadSet VectorAVG;

            /// <summary>
            /// Leads to draw as rhythm strips. Its length equals ScpLayout.Rhythm, and it is copied
            /// from Settings.RhythmLead in order. It stays null when the layout has no rhythm
            /// strip.
            /// </summary>
            public Cyrinor.ECG.SCPDefs.LEAD[] RhythmLead;

            public bool IsAlreadyFiltered;

            /// <summary>
            /// One heart-rate measure per record, in the order the records were given. Only the
            /// multi-record PDF path sets it.
            /// </summary>
            public Cyrinor.ECG.SCP2000.MeasurePoint[] MeasurePoints10s;

            /// <summary>
            /// Pacemaker spike data of a single SCP record, set by the SCP overload of
            /// LeadsToAutoPrintFormat.
            /// </summary>
            public Spikes SpikesInfo;

            /// <summary>
            /// Read-only triple of spike times in milliseconds, spike widths in microseconds, and a
            /// count. The count is stored as the record reports it, separately from the two array
            /// lengths.
            /// </summary>
            public struct Spikes
            {
                public readonly ushort[] TimeMs;
                public readonly ushort[] WidthUs;
                public readonly int Count;

                public Spikes(ushort[] timeMs, ushort[] widthUs, int count)
                {
                    this.TimeMs = timeMs;
                    this.WidthUs = widthUs;
                    this.Count = count;
                }
            }
        }

        /// <summary>
        /// Report fields read from one record. Most strings start empty and are then overwritten by
        /// the source, so a field can also end up holding whatever the source returns.
        /// </summary>
        internal class Pdf_PatientData
        {
            /// <summary>
            /// Birth date when the record has one. It stays null otherwise, and BirthDate then
            /// holds "---".
            /// </summary>
            public DateTime? BirthTime;
            public int age;
            public SCPDefs.AGE_TYPE ageunit;
            public SCPDefs.RACE Race;
            public int height;
            public int weight;
            public SCPDefs.HEIGHT heightunit;
            public SCPDefs.WEIGHT weightunit;
            public int BPSystolic;
            public int BPDiastolic;
            public bool IsConfirmed;
            public bool DemoMode;
            public bool ManuallyEditedMeasures;
            public int Spo2;
            public int DeviceDepNum;
            public int AcquiringDeviceId;
            public string Id = string.Empty;
            public string Id2 = string.Empty;
            public string FirstName = string.Empty;
            public string LastName = string.Empty;
            /// <summary>
            /// Acquisition time of each record shown. It holds one entry by default, and the
            /// multi-record PDF path replaces it with one entry per record, leaving null where a
            /// record has no date.
            /// </summary>
            public DateTime?[] ExamDateTime = new DateTime?[1];
            public SCPDefs.SEX Gender = SCPDefs.SEX.UNKNOWN;
            public string BirthDate = string.Empty;
            public string Drugs = string.Empty;
            public string Technician = string.Empty;
            public string Notes = string.Empty;
            public string Accession = string.Empty;
            /// <summary>
            /// Measurement fields hold text ready to print, not numbers. Both PatientDataToPdf
            /// overloads format them.
            /// </summary>
            public string HR = string.Empty;
            public string AvgRR = string.Empty;
            public string PR = string.Empty;
            public string QRS = string.Empty;
            /// <summary>
            /// QT and corrected QT joined by '/'. For example, 400 and 420 give "400/420".
            /// </summary>
            public string Qt_Qtc = string.Empty;
            public string Qtcb = string.Empty;
            public string Qtcf = string.Empty;
            /// <summary>
            /// P, QRS and T axes in that order, joined by '/'.
            /// </summary>
            public string Assi = string.Empty;
            public string Sv1 = string.Empty;
            public string RV56 = string.Empty;
            public string SokLyon = string.Empty;
            public string Interpretation = string.Empty;
            public string ConfirmedBy = string.Empty;
            public string ConfirmedDate = string.Empty;
            /// <summary>
            /// Filter text built in the SCP overload of PatientDataToPdf, for example "0.05-40
            /// Hz/500 Hz".
            /// </summary>
            public string FilterInfo = string.Empty;
            public string Department = string.Empty;
            /// <summary>
            /// Footer line of the report. It is either the caller's FooterString or a line built
            /// from the manufacturer, model, serial number and software revision of the record.
            /// </summary>
            public string FooterString = string.Empty;
            public string Address = string.Empty;
            public string Phone = string.Empty;
            public string Anamnesi = string.Empty;
            public string DiagnosticQuestion = string.Empty;
            public string OrderStore = string.Empty;
            public string AcquiringSN = string.Empty;
        }

        /// <summary>
        /// Supported TTF font
        /// </summary>
        public enum FontTTF
        {
            /// <summary>
            /// Each member name, with '_' replaced by '-', is the base name of an embedded .ttf
            /// resource under RES_ROOT_PATH + "fonts.". Renaming a member therefore breaks the font
            /// lookup in every conversion.
            /// </summary>
            NotoSans_Bold,
            NotoSans_Condensed,
            NotoSans_Italic,
            NotoSans_Light,
            NotoSans_Medium,
            NotoSans_Regular,
            NotoSans_Thin,
            DejaVuSans,
            DejaVuSans_Bold,
            // The app's default report fonts; the face is not to be had here, so they stand for the Noto Sans faces.
            ARIAL = NotoSans_Regular,
            ARIAL_BOLD = NotoSans_Bold
        }

        /// <summary>
        /// Font types avaible list
        /// </summary>
        public enum FontType
        {
            /// <summary>
            /// Style selector for the custom report text lines: regular or bold weight.
            /// </summary>
            regular,
            bold
        }

        public enum GridSettings
        {
            /// <summary>
            /// Background grid choice. CheckSettingsParameters accepts all three values.
            /// </summary>
            gridNone = 0,
            grid5mm = 1,
            grid1mm = 2
        }

        public enum LPPrint
        {
            /// <summary>
            /// Low-pass cutoff in Hz, with LPOff as 0. The SCP overload of PatientDataToPdf casts
            /// the value straight to int to print it, so LP40Hz prints as 40.
            /// </summary>
            LPOff = 0,
            LP25Hz = 25,
            LP40Hz = 40,
            LP150Hz = 150
        }

        public enum LeadView
        {
            // The other names callers give these layouts (the app's report settings by the numbers of its views,
            // the GDT plug-in's printer views by their rows per column) are aliases placed so that ToString() and
            // the XML settings still give the original name of each value.
            _12x1 = 12,
            /// <summary>
            /// Layouts are compared by numeric value, both in FindLayout and in
            /// CheckSettingsParameters. An alias therefore selects exactly the layout whose value
            /// it shares, and GetSCPSettings can parse any alias name from a record.
            /// </summary>
            _6x2 = 24,
            V6Col = _6x2,
            _3x1_1 = 0,
            R121x10 = _12x1,
            R241x10 = _6x2,
            _3x1_2 = 3,
            _3x1_3 = 6,
            V6avFHR = _6x2,
            R3x10Augmented = _3x1_2,
            V1BF = _12x1,
            _3x1_4 = 9,
            _3x4 = 36,
            _3x4P1 = 37,
            V6 = _6x2,
            R3x10V4V6 = _3x1_4,
            R3x10V1V3 = _3x1_3,
            _3x4P3 = 38,
            V4avF = _3x4P1,
            _12COMPLEX = 100,
            R371x10 = _3x4P1,
            R361x12 = _3x4,
            V4 = _3x4,
            _1x1 = 1,
            R3x10Limb = _3x1_1,
            R381x12 = _3x4P3,
            V5 = _3x4,
            R11x10 = _1x1,
            V5avF = _3x4P1,
            V3 = _3x4,
            _3x1 = 31,
            LF = _3x1,
            R31x10 = _3x1,
            L = _1x1,
            R11Dolans = _12COMPLEX,
            V3avF = _3x4P1
        }

        /// <summary>
        /// Returns the text for one StringtoLocalize key. LoadDefault installs a handler that
        /// forwards to DefaultLocalizer.
        /// </summary>
        public delegate string LocalizationHandler(PDFCore.StringtoLocalize StringHeader);

        public delegate void LogHandler(string message);

        public enum MeasurementBlockContent
        {
            /// <summary>
            /// Content of the measurement block. Only RestingFull has an alias, with the same
            /// value.
            /// </summary>
            RestingFull = 0,
            HROnly = 1,
            Nothing = 2,
            // The app's name for the full block of global measurements with their intervals.
            OnlyGlobalMeasurementsWithIntervals = RestingFull
        }

        /// <summary>
        /// PDF exception codes
        /// </summary>
        public enum PDFExceptionCode
        {
            /// <summary>
            /// Reason codes carried by PDFException. CheckSettingsParameters raises most of them,
            /// and DoPrint raises PrinterError.
            /// </summary>
            LayoutNotSupported,
            SpeedNotSupported,
            GridNotSupported,
            GainNotSupported,
            FilterNotSupported,
            RhythmLeadNotSupported,
            PrinterError,
            GenericError,
            LanguageNotSupported
        }

        public enum PdfType
        {
            /// <summary>
            /// Intended output of a report run: print, save or none.
            /// </summary>
            print = 0,
            save = 1,
            none = 2
        }

        public enum PrintGain
        {
            /// <summary>
            /// Gain in mm per mV. CheckSettingsParameters rejects gain2_5mm_mV, so only 5, 10 and
            /// 20 reach the drawing code.
            /// </summary>
            gain2_5mm_mV = 2,
            gain5mm_mV = 5,
            gain10mm_mV = 10,
            gain20mm_mV = 20
        }

        public enum PrintSpeed
        {
            /// <summary>
            /// Paper speed in mm/s. GetSCPSettings casts a record's raw number to this type, so 25
            /// becomes speed25mms, and an unlisted number is rejected later by
            /// CheckSettingsParameters.
            /// </summary>
            speed5mms = 5,
            speed10mms = 10,
            speed25mms = 25,
            speed50mms = 50,
            // Names the app and the GDT plug-in give these speeds.
            Speed_25mms = speed25mms,
            Speed_50mms = speed50mms,
            SPEED_25 = speed25mms,
            SPEED_50 = speed50mms,
            S25 = speed25mms,
            S50 = speed50mms
        }

        public enum StringtoLocalize
        {
            /// <summary>
            /// Keys of the localized strings. DefaultLocalizer looks up the resource named by
            /// ToString() of the value, so every key needs a resource entry with the matching name.
            /// </summary>
            id = 0,
            id2 = 1,
            firstname = 2,
            lastname = 3,
            male = 4,
            female = 5,
            sexnotknow = 6,
            sexunspecified = 7,
            race_unspec = 8,
            race_caucasian = 9,
            race_black = 10,
            race_oriental = 11,
            hours = 12,
            days = 13,
            weeks = 14,
            months = 15,
            years = 16,
            ageunitnotspecified = 17,
            height = 18,
            weight = 19,
            heightunitnotspecified = 20,
            cm = 21,
            inch = 22,
            mm = 23,
            weightunitnotspecified = 24,
            kg = 25,
            gr = 26,
            pd = 27,
            oz = 28,
            drugs = 29,
            technician = 30,
            accession = 31,
            hr = 32,
            pr = 33,
            bpm = 34,
            ms = 35,
            qrs = 36,
            qt_qtc = 37,
            qtcb = 38,
            qtcf = 39,
            GLOBAL_PROGRESS_MEASURE_21 = axis,
            bp = 41,
            confirmedby = 42,
            notconfirmed = 43,
            mm_sec = 44,
            mm_mV = 45,
            mmHg = 46,
            Herz = 47,
            off = 48,
            department = 49,
            GLOBAL_LEADTIMES_50 = Pduration,
            PRinterval = 51,
            QRSinterval = 52,
            GLOBAL_LEADTIMES_53 = QTinterval,
            Qduration = 54,
            GLOBAL_LEADTIMES_55 = Rduration,
            Sduration = 56,
            R1duration = 57,
            S1duration = 58,
            Qamplitude = 59,
            Ramplitude = 60,
            GLOBAL_LEADTIMES_61 = Samplitude,
            GLOBAL_LEADTIMES_62 = R1amplitude,
            S1amplitude = 63,
            Jpointamplitude = 64,
            Pplusamplitude = 65,
            Pminusamplitude = 66,
            Tplusamplitude = 67,
            Tminusamplitude = 68,
            STslope = 69,
            Pmorph = 70,
            GLOBAL_LEADTIMES_71 = Tmorph,
            IntrDeflection = 72,
            NotUsed3 = 73,
            STampJ20 = 74,
            STampJ60 = 75,
            STampJ80 = 76,
            NotUsed = 77,
            NotUsed1 = 78,
            NotUsed2 = 79,
            GLOBAL_LEADTIMES_80 = STRR16,
            STRR8 = 81,
            page = 82,
            notes = 83,
            Sv1R56 = 84,
            SokLyon = 85,
            mV = 86,
            PatientData = 87,
            Address = 88,
            Phone = 89,
            ManualEditWarning = 90,
            Anamnesi = 91,
            DiagnosticQuestion = 92,
            Demo = 93,
            AvgRR = 94,
            // The names the GDT result writer gives these strings (GLOBAL_LEADTIMES_n = n, GLOBAL_PROGRESS_MEASURE_13..21 =
            // hr..axis). The resource key is ToString(), so the names are placed for it to give the original name.
            GLOBAL_LEADTIMES_60 = Ramplitude,
            GLOBAL_PROGRESS_MEASURE_18 = qt_qtc,
            GLOBAL_PROGRESS_MEASURE_14 = pr,
            GLOBAL_PROGRESS_MEASURE_16 = ms,
            Samplitude = 61,
            GLOBAL_LEADTIMES_76 = STampJ80,
            GLOBAL_LEADTIMES_81 = STRR8,
            GLOBAL_LEADTIMES_65 = Pplusamplitude,
            Rduration = 55,
            GLOBAL_PROGRESS_MEASURE_19 = qtcb,
            GLOBAL_LEADTIMES_52 = QRSinterval,
            GLOBAL_LEADTIMES_54 = Qduration,
            GLOBAL_LEADTIMES_68 = Tminusamplitude,
            GLOBAL_LEADTIMES_66 = Pminusamplitude,
            GLOBAL_LEADTIMES_67 = Tplusamplitude,
            GLOBAL_LEADTIMES_69 = STslope,
            GLOBAL_LEADTIMES_70 = Pmorph,
            GLOBAL_PROGRESS_MEASURE_15 = bpm,
            GLOBAL_LEADTIMES_72 = IntrDeflection,
            GLOBAL_LEADTIMES_75 = STampJ60,
            GLOBAL_LEADTIMES_56 = Sduration,
            Pduration = 50,
            GLOBAL_PROGRESS_MEASURE_13 = hr,
            GLOBAL_LEADTIMES_57 = R1duration,
            GLOBAL_LEADTIMES_59 = Qamplitude,
            QTinterval = 53,
            GLOBAL_LEADTIMES_63 = S1amplitude,
            GLOBAL_LEADTIMES_64 = Jpointamplitude,
            GLOBAL_PROGRESS_MEASURE_17 = qrs,
            GLOBAL_LEADTIMES_58 = S1duration,
            GLOBAL_PROGRESS_MEASURE_20 = qtcf,
            Tmorph = 71,
            STRR16 = 80,
            R1amplitude = 62,
            axis = 40,
            GLOBAL_LEADTIMES_51 = PRinterval
        }

        /// <summary>
        /// PDF exception
        /// </summary>
        [Serializable]
        public class PDFException : System.Exception
        {
            /// <summary>
            /// Stays GenericError when the parameterless constructor is used.
            /// </summary>
            public PDFExceptionCode ErrorCode { get; private set; } = PDFExceptionCode.GenericError;

            public PDFException() { }
            /// <summary>
            /// Keeps the message and records which setting or stage failed.
            /// </summary>
            public PDFException(string message, PDFExceptionCode exceptionCode) : base(message)
            {
                this.ErrorCode = exceptionCode;

            }
            /// <summary>
            /// Same as the two-argument constructor, with the underlying exception kept as
            /// InnerException. DoPrint uses it to wrap printer failures.
            /// </summary>
            public PDFException(string message, PDFExceptionCode exceptionCode, Exception inner) : base(message, inner)
            {
                this.ErrorCode = exceptionCode;
            }
            /// <summary>
            /// Deserialization constructor. It restores ErrorCode from the "ErrorCode" integer
            /// written by GetObjectData, so both must use the same key.
            /// </summary>
            protected PDFException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
                if (info != null)
                {
                    this.ErrorCode = (PDFExceptionCode)info.GetInt32("ErrorCode");
                }
            }
            /// <summary>
            /// Adds the error code as an int under "ErrorCode" after the base exception data, so
            /// the code survives serialization.
            /// </summary>
            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
                if (info != null)
                {
                    info.AddValue("ErrorCode", (int)ErrorCode);
                }
            }
        }

        /// <summary>
        /// Header image of the custom report. By default it has no path, AutoSize is on and Size is
        /// empty.
        /// </summary>
        [Serializable]
        public class ImageCustom
        {
            /// <summary>
            /// Path of the header image file; empty when no image is set.
            /// </summary>
            public string ImagePath;
            public bool AutoSize;
            public Size Size;

            public ImageCustom()
            {
                ImagePath = string.Empty;
                AutoSize = true;
                Size = Size.Empty;
            }
        }

        /// <summary>
        /// One text line of the custom report, with its font height, weight and underline flag.
        /// </summary>
        [Serializable]
        public class StringCustom
        {
            public string text;
            public int FontHeight;
            public PDFCore.FontType type;
            public bool underlined;

            /// <summary>
            /// Takes text, font height, weight and underline flag in that order, as the defaults in
            /// CustomReportSettings use it.
            /// </summary>
            public StringCustom(string text1, int font1, PDFCore.FontType fonttype1, bool underlined1)
            {
                text = text1;
                FontHeight = font1;
                type = fonttype1;
                underlined = underlined1;
            }

            /// <summary>
            /// Parameterless form needed for serialization. It gives empty text at height 8,
            /// regular weight, and leaves underlined false.
            /// </summary>
            public StringCustom()
            {
                text = string.Empty;
                FontHeight = 8;
                type = PDFCore.FontType.regular;
            }
        }

        /// <summary>
        /// Layout of the custom report page: logo, header image, nine text lines and footer image.
        /// The first four lines default to bold 10, then bold 9, three lines of bold 8, and an
        /// underlined regular 14 last line.
        /// </summary>
        [Serializable]
        public class CustomReportSettings
        {
            public string ImageLogo = "logo.jpg";
            public PDFCore.ImageCustom ImageHeader = new PDFCore.ImageCustom();
            public PDFCore.StringCustom stringcustom1 = new PDFCore.StringCustom("LINE 1", 10, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom2 = new PDFCore.StringCustom("LINE 2", 10, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom3 = new PDFCore.StringCustom("LINE 3", 10, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom4 = new PDFCore.StringCustom("LINE 4", 10, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom5 = new PDFCore.StringCustom("LINE 5", 9, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom6 = new PDFCore.StringCustom("LINE 6", 8, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom7 = new PDFCore.StringCustom("LINE 7", 8, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom8 = new PDFCore.StringCustom("LINE 8", 8, PDFCore.FontType.bold, false);
            public PDFCore.StringCustom stringcustom9 = new PDFCore.StringCustom("LINE 9", 14, PDFCore.FontType.regular, true);
            public string ImageFooter = "footer.png";
            public int FontAnagrafica = 10;
            public int FontReferto = 8;
        }

        /// <summary>
        /// ScpToPDF Settings
        /// </summary>
        [Serializable]
        public sealed class Settings
        {
            /// <summary>
            /// Name of the settings file that LoadSettings reads and WriteSettings creates,
            /// combined with a folder path.
            /// </summary>
            [XmlIgnore]
            public const string FILE_SETTINGS_XML = "Cyrinor.PDF.xml";

            #region Properties

            /// <summary>
            /// The culture is not written to XML directly; CultureName carries it through
            /// serialization and through CopyFrom.
            /// </summary>
            [XmlIgnore]
            public System.Globalization.CultureInfo CultureInfo;

            /// <summary>
            /// Culture name (ex. en-US)
            /// </summary>
            public string CultureName
            {
                // Gives the culture name, or null when no culture is set.
                get
                {
                    if (null != CultureInfo)
                    {
                        return CultureInfo.Name;
                    }
                    return null;
                }
                // An empty or null name clears the culture. Any other name builds a new
                // CultureInfo, which throws for names the platform does not know.
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        CultureInfo = new System.Globalization.CultureInfo(value);
                    }
                    else
                    {
                        CultureInfo = null;
                    }
                }
            }

            /// <summary>
            /// Print/Save report as Color (true) / Grayscale (false)
            /// </summary>
            public bool? ColorRender { get; set; }

            /// <summary>
            /// Type of grid
            /// </summary>
            public GridSettings? Grid { get; set; }

            /// <summary>
            /// Rhythm strip paper speed
            /// </summary>
            public PrintSpeed? Speed { get; set; }

            /// <summary>
            /// Rhythm strip
            /// </summary>
            public PrintGain? Gain { get; set; }

            /// <summary>
            /// Layout to print. CheckSettingsParameters accepts only eight values, and FindLayout
            /// throws when the record's layout table lacks the chosen one.
            /// </summary>
            public PDFCore.LeadView? LayoutName { get; set; }

            /// <summary>
            /// Extra copies to print. DoPrint prints this value plus one, so 0 means a single copy.
            /// </summary>
            public short? CopiesNumber { get; set; }

            public bool? ReportCustom { get; set; }

            /// <summary>
            /// true selects the standard lead order tables. false or null makes
            /// LeadsToAutoPrintFormat choose the Cabrera tables.
            /// </summary>
            public bool? StandardLeadOrder { get; set; }

            /// <summary>
            /// Resolution used when ScpToPrintImage rasterizes the PDF for printing; the default is
            /// 300.
            /// </summary>
            public ushort? DpiPrintToImage { get; set; }

            public bool? ShortHeader { get; set; }

            /// <summary>
            /// Digital second Low Pass filter
            /// </summary>
            public PDFCore.LPPrint? LPFilterFreq { get; set; }


            /// <summary>
            /// Print "Accession number" field in patient data
            /// </summary>
            public bool? ShowAccessionNumber { get; set; }

            /// <summary>
            /// Print the Rest Page (rythm strip) in PDF file
            /// </summary>
            public bool? DrawRestPage { get; set; }

            /// <summary>
            /// Internal var used to determine if report should be generated in rest or multi layout
            /// </summary>
            [XmlIgnore]
            public bool? IsRestOutput { get; internal set; }
            /// <summary>
            /// Whether the custom report page comes before the ECG pages (true) or after them. It
            /// drives both the print queue order and which chunk of a multi-record PDF carries the
            /// report.
            /// </summary>
            public bool? CustomReportFirstPage { get; set; }
            public bool? ShowSecondPatientID { get; set; }
            public bool? ShowDiagnosticQuery { get; set; }
            public bool? ShowNotes { get; set; }
            public bool? ShowTechnician { get; set; }
            public bool? ShowDrugs { get; set; }
            public bool? ShowRace { get; set; }
            public bool? ShowUndefinedValues { get; set; }
            public bool? ShowQTcB { get; set; }
            public bool? ShowQTcF { get; set; }
            public bool? ShowInterp { get; set; }
            public bool? ShowReportStatus { get; set; }
            public bool? ShowSecondsInTimestamp { get; set; }
            public bool? ShowTimeInReviewTimestamp { get; set; }
            public bool? ShowHipassFilterValue { get; set; }
            /// <summary>
            /// Adds the median page. CheckSettingsParameters forces it off for the _1x1 and
            /// _12COMPLEX layouts.
            /// </summary>
            public bool? AttachMedianPage { get; set; }
            public MeasurementBlockContent? MeasBlockContent { get; set; }

            /// <summary>
            /// XML text form of ColorGrid1mm, written with ColorTranslator.ToHtml and read back
            /// with FromHtml. The getter gives null when no color is set.
            /// </summary>
            [XmlElement("ColorGrid1mm")]
            public string ColorGrid1mmHtml
            {
                get
                {
                    if (ColorGrid1mm != null)
                        return ColorTranslator.ToHtml(ColorGrid1mm.Value);
                    return null;
                }
                set
                {
                    ColorGrid1mm = ColorTranslator.FromHtml(value);
                }
            }
            [XmlIgnore]
            public Color? ColorGrid1mm { get; set; }

            /// <summary>
            /// XML text form of ColorGrid5mm, handled the same way as the 1 mm grid color.
            /// </summary>
            [XmlElement("ColorGrid5mm")]
            public string ColorGrid5mmHtml
            {
                get
                {
                    if (ColorGrid5mm != null)
                        return ColorTranslator.ToHtml(ColorGrid5mm.Value);
                    return null;
                }
                set
                {
                    ColorGrid5mm = ColorTranslator.FromHtml(value);
                }
            }


            [XmlIgnore]
            public Color? ColorGrid5mm { get; set; }
            /// <summary>
            /// Rhythm lead per strip. LeadsToAutoPrintFormat reads .Value from as many entries as
            /// the layout has rhythm strips, and from as many entries as the layout has slots when
            /// every slot is a placeholder, so the array must be at least that long and those
            /// entries non-null.
            /// </summary>
            public SCPDefs.LEAD?[] RhythmLead { get; set; }
            /// <summary>
            /// Replaces the footer line built from the device data when it is not empty.
            /// </summary>
            public string FooterString { get; set; }

            #region Additional Members

            /// <summary>
            /// Handler that is passed the StringtoLocalize item and must return a translated string
            /// </summary>
            [XmlIgnore]
            public LocalizationHandler LocalizationLookupHandler { get; set; }


            /// <summary>
            /// The TTF font
            /// </summary>
            [XmlIgnore]
            public PDFCore.FontTTF? Font { get; set; }

            /// <summary>
            /// The TTF font for bold style
            /// </summary>
            [XmlIgnore]
            public PDFCore.FontTTF? BoldFont { get; set; }

            /// <summary>
            /// Sets a digital smoothing filter
            /// </summary>
            public bool? SmoothingFilter { get; set; }

            /// <summary>
            /// Compress PDF
            /// </summary>
            public bool? CompressPDF { get; set; }

            /// <summary>
            /// Name of generated PDF file (supports tokens)
            /// </summary>
            public string PDFFileName { get; set; }

            /// <summary>
            /// Format for short date
            /// </summary>
            public string DateFormatShort { get; set; }

            /// <summary>
            /// Format for long date
            /// </summary>
            public string DateFormatLong { get; set; }

            /// <summary>
            /// Page number of first page (default:1)
            /// </summary>
            [XmlIgnore]
            public int? FirstPageNumber { get; set; }

            /// <summary>
            /// Display a small page footer with page number
            /// </summary>
            [XmlIgnore]
            public bool? PrintFooter { get; set; }

            /// <summary>
            /// Compress and close the page
            /// </summary>
            [XmlIgnore]
            public bool? CompressAndClose { get; set; }

            /// <summary>
            /// Offset for header
            /// </summary>
            public float? OffSetHeader { get; set; }

            /// <summary>
            /// Print grid pattern
            /// </summary>
            public bool? DrawGridPattern { get; set; }

            /// <summary>
            /// The Windows printer name
            /// </summary>
            public string WindowsPrinterName { get; set; }

            /// <summary>
            /// Excluded from XML; LoadDefault sets it to false.
            /// </summary>
            [XmlIgnore]
            public bool? Decimation { get; set; }

            /// <summary>
            /// Ignore SCP settings
            /// </summary>
            [XmlIgnore]
            public bool IgnoreSCPSettings { get; set; }

            /// <summary>
            /// Remove empty fields
            /// </summary>
            public bool? RemoveEmptyFields { get; set; }

            /// <summary>
            /// Date format to show dob/birth date
            /// </summary>
            public string DobDatePattern { get; set; }

            /// <summary>
            /// Footer logo png or jpg file path
            /// </summary>
            public string PathFileLogo { get; set; }

            /// <summary>
            /// Get if report page have logo as readonly.
            /// </summary>
            [XmlIgnore]
            public bool? IsReportLogo
            {
                // true only when the path is not empty and the file exists. With a null path,
                // PathFileLogo?.Length is null, which differs from 0, so File.Exists(null) decides
                // and returns false.
                get
                {
                    if ((PathFileLogo?.Length != 0) && (File.Exists(PathFileLogo)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            #endregion

            #endregion

            #region Methods
            /// <summary>
            /// Writes one "Name=value" line, ending in CRLF, for every property that EnumerateProps
            /// returns. Null values print as an empty value.
            /// </summary>
            public override string ToString()
            {
                string t = string.Empty;
                foreach (var p in EnumerateProps())
                    t += p.Name + "=" + (p.GetValue(this) != null ? p.GetValue(this).ToString() : "") + "\r\n";
                return t;
            }

            /// <summary>
            /// Empty constructor
            /// </summary>
            public Settings()
            { }

            /// <summary>
            /// Load a setting with zero arguments
            /// </summary>
            /// <returns></returns>
            internal static Settings GetDefault()
            {
                // A Settings object with every property set by LoadDefault. NullAndFix takes its
                // values from here.
                var s = new Settings();
                s.LoadDefault();
                return s;
            }

            /// <summary>
            /// Set all properties to public class can be referenced by reflection
            /// </summary>
            /// <returns></returns>
            private static System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> EnumerateProps()
            {
                // All public properties that have a public getter and any setter, including ones
                // with an internal setter such as IsRestOutput. IsReportLogo has no setter and is
                // left out. CultureInfo is a field, so copying moves the culture through
                // CultureName instead.
                return typeof(Settings).GetProperties().Where(pi => pi.GetGetMethod() != null && pi.GetSetMethod(true) != null);
            }

            /// <summary>
            /// Copies one property from `from` to `to`. A null source value never overwrites
            /// anything. With preserve_dest_value, a destination whose value has non-empty text is
            /// kept: Speed speed25mms stays against a source speed50mms, and false stays too
            /// because its text is "False", but an empty FooterString takes the source's "X".
            /// </summary>
            private static void AssignNotNullProp(Settings from, Settings to, System.Reflection.PropertyInfo p, bool preserve_dest_value)
            {
                try
                {
                    var newVal = p.GetValue(from);
                    if (preserve_dest_value)
                    {
                        var destValue = p.GetValue(to);
                        if (destValue != null && !string.IsNullOrEmpty(destValue.ToString()))
                        {
                            newVal = null;
                        }
                    }

                    if (null == newVal) return;

                    // Assigns by reflection. Reference values such as the RhythmLead array are
                    // shared between the two objects rather than duplicated.
                    p.SetValue(to, newVal);
                }
                catch (PlatformNotSupportedException)
                {
                    // Properties that cannot be read or written on this platform are skipped and
                    // the copy goes on.
                    return;
                }
            }

            /// <summary>
            /// Applies AssignNotNullProp to every enumerated property. With preserveDestValues
            /// false, source values win; with it true, the source only fills gaps.
            /// </summary>
            internal void CopyFrom(Settings s, bool preserveDestValues)
            {
                foreach (var p in EnumerateProps())
                {
                    AssignNotNullProp(s, this, p, preserveDestValues);
                }
            }

            /// <summary>
            /// Complete default set. Every property that EnumerateProps returns gets a value here,
            /// so NullAndFix leaves no gaps.
            /// </summary>
            private void LoadDefault()
            {
                CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
                ColorRender = true;
                Grid = GridSettings.grid1mm;
                Speed = PrintSpeed.speed25mms;
                Gain = PrintGain.gain10mm_mV;
                // Zero extra copies, so one page set is printed.
                CopiesNumber = 0;
                ReportCustom = false;
                StandardLeadOrder = true;
                DpiPrintToImage = 300;
                ShortHeader = false;
                PathFileLogo = string.Empty;

                // Default grid colors, fully opaque, for the 1 mm and 5 mm lines.
                ColorGrid1mm = Color.FromArgb(255, 247, 189, 167);
                ColorGrid5mm = Color.FromArgb(255, 239, 107, 27);

                // Default rhythm strips, in order: II, V1, V5. GetSCPSettings starts from the same
                // three leads.
                RhythmLead = new SCPDefs.LEAD?[]{
                    SCPDefs.LEAD.II,
                    SCPDefs.LEAD.V1,
                    SCPDefs.LEAD.V5
                };
                FooterString = string.Empty;
                LPFilterFreq = LPPrint.LPOff;
                ShowAccessionNumber = true;
                ShowDiagnosticQuery = true;
                ShowNotes = true;
                ShowTechnician = true;
                ShowDrugs = true;
                ShowUndefinedValues = false;
                ShowRace = false;
                ShowQTcB = true;
                ShowQTcF = true;
                ShowInterp = true;
                ShowReportStatus = true;
                ShowSecondsInTimestamp = false;
                ShowTimeInReviewTimestamp = true;
                ShowHipassFilterValue = false;
                MeasBlockContent = MeasurementBlockContent.RestingFull;
                AttachMedianPage = false;
                LayoutName = LeadView._3x4;
                Font = FontTTF.NotoSans_Regular;
                BoldFont = FontTTF.NotoSans_Bold;
                SmoothingFilter = true;
                CompressPDF = true;
                PDFFileName = string.Empty;
                DateFormatShort = "yyyyMMdd";
                DateFormatLong = "yyyyMMddHHmmss";
                OffSetHeader = 0F;
                DrawGridPattern = false;
                WindowsPrinterName = string.Empty;
                FirstPageNumber = 1;
                PrintFooter = true;
                CompressAndClose = true;
                Decimation = false;
                IgnoreSCPSettings = false;
                ShowSecondPatientID = true;
                // Assigns true to both properties; IsRestOutput is settable here because its
                // setter is internal.
                DrawRestPage = IsRestOutput = true;
                CustomReportFirstPage = false;
                RemoveEmptyFields = false;
                // "d" is the culture's short date pattern. The SCP overload of PatientDataToPdf
                // may replace it with the pattern stored in the record.
                DobDatePattern = "d";

                // The handler ignores any culture argument and passes none, so lookups follow
                // PDF_I18N.Resources.Culture as set by ProcessSettings.
                LocalizationLookupHandler += s => DefaultLocalizer(s);
            }

            /// <summary>
            /// Looks up the resource named by the key's text. With no culture given it uses
            /// PDF_I18N.Resources.Culture, and the result is null when the resource is missing.
            /// </summary>
            internal static string DefaultLocalizer(StringtoLocalize s, System.Globalization.CultureInfo culture = null)
            {
                if (culture == null)
                {
                    return PDF_I18N.Resources.ResourceManager.GetString(s.ToString(), PDF_I18N.Resources.Culture);
                }
                else
                {
                    return PDF_I18N.Resources.ResourceManager.GetString(s.ToString(), culture);
                }
            }

            /// <summary>
            /// Fills every null or empty-text property from the defaults and keeps the values
            /// already set. It then switches both fonts to DejaVu for culture names starting with
            /// "ka"; since Font is never null after the fill, this overrides any font the caller
            /// chose.
            /// </summary>
            internal void NullAndFix()
            {
                var s = GetDefault();
                CopyFrom(s, true);
                if (CultureName != null)
                {
                    if (this.CultureName.StartsWith("ka"))
                    {
                        this.Font = FontTTF.DejaVuSans;
                        this.BoldFont = FontTTF.DejaVuSans_Bold;
                    }
                }
            }

            /// <summary>
            /// Calls to this method exist only in builds that define DEBUG. It throws for the first
            /// property left null and skips properties the platform cannot read.
            /// </summary>
            [System.Diagnostics.Conditional("DEBUG")]
            internal void CheckInitialized()
            {
                foreach (var p in EnumerateProps())
                {
                    try
                    {
                        if (p.GetValue(this) == null)
                            throw new InvalidDataException("Property " + p.Name + " is null");
                    }
                    catch (PlatformNotSupportedException)
                    {
                        continue;
                    }
                }
            }

            /// <summary>
            /// Copies every non-null property into a new object; null properties stay null. Arrays
            /// such as RhythmLead are shared, so an in-place change to the clone's array is also
            /// seen through the source object.
            /// </summary>
            public Settings Clone()
            {
                Settings s = new Settings();
                s.CopyFrom(this, false);
                return s;
            }

            #endregion
        }

        #endregion

        #region Methods

        #region Internal implementation

        /// <summary>
        /// GDI call that registers font bytes with the system. LoadFontFamilyNew uses it after
        /// adding the same bytes to a PrivateFontCollection.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern IntPtr AddFontMemResourceEx(IntPtr pbFont, uint cbFont, IntPtr pdv, [In] ref uint pcFonts);

        /// <summary>
        /// Constructor: initialize class members
        /// </summary>
        private PDFCore()
        {
            // Only the static entry points construct PDFCore. They then fill PdfData, PdfLeads
            // and, for printing, Print.
            PdfSettings = new PDFSettings();
        }



        /// <summary>
        /// Check settings parameters
        /// </summary>
        /// <param name="s"></param>
        private void CheckSettingsParameters(PDFCore.Settings s)
        {
            // Rejects only the exact name "zh"; region names such as "zh-CN" fail this equality
            // test and pass.
            if (s.CultureName == "zh")
            { 
                throw new PDFException("Chinese language (zh) isnt supported", PDFExceptionCode.LanguageNotSupported);
            }
            // Loop index for the rhythm lead loop below.
            int i;
            // A null Speed differs from every listed value and is rejected as well. NullAndFix
            // runs first, so the value comes at worst from the defaults.
            if (s.Speed != PrintSpeed.speed25mms && s.Speed != PrintSpeed.speed50mms && s.Speed != PrintSpeed.speed5mms && s.Speed != PrintSpeed.speed10mms)
                throw new PDFException("Speed not supported", PDFCore.PDFExceptionCode.SpeedNotSupported);
            if (s.Grid != GridSettings.grid1mm && s.Grid != GridSettings.gridNone && s.Grid != GridSettings.grid5mm)
                throw new PDFException("Grid type not supported", PDFCore.PDFExceptionCode.GridNotSupported);
            // The 2.5 mm/mV gain is missing from this list, so it raises GainNotSupported.
            if (s.Gain != PrintGain.gain10mm_mV && s.Gain != PrintGain.gain20mm_mV && s.Gain != PrintGain.gain5mm_mV)
                throw new PDFException("Gain not supported", PDFCore.PDFExceptionCode.GainNotSupported);
            if (s.LPFilterFreq != LPPrint.LP25Hz && s.LPFilterFreq != LPPrint.LP40Hz && s.LPFilterFreq != LPPrint.LP150Hz && s.LPFilterFreq != LPPrint.LPOff)
                throw new PDFException("Filtering not supported", PDFCore.PDFExceptionCode.FilterNotSupported);
            // 6x2 on the rest output accepts only 25 mm/s; the multi-record check further down
            // gives the same limit with its own message.
            if (s.LayoutName == PDFCore.LeadView._6x2 && s.IsRestOutput == true && s.Speed != PrintSpeed.speed25mms)
                throw new PDFException("Speed not supported for 6x2 (only 25mm/s is available)", PDFCore.PDFExceptionCode.LayoutNotSupported);
            // The eight accepted layouts, compared by value, so an alias passes whenever its base
            // value is listed.
            if (s.LayoutName != PDFCore.LeadView._12COMPLEX && s.LayoutName != PDFCore.LeadView._12x1 && s.LayoutName != PDFCore.LeadView._3x4 && s.LayoutName != PDFCore.LeadView._3x4P1 && s.LayoutName != PDFCore.LeadView._3x4P3 && s.LayoutName != PDFCore.LeadView._6x2 && s.LayoutName != PDFCore.LeadView._3x1 && s.LayoutName != PDFCore.LeadView._1x1)
                throw new PDFException("Layout not supported", PDFCore.PDFExceptionCode.LayoutNotSupported);
            // Rewrites aVRneg to aVR in place. Because Clone shares the array, the array the
            // caller passed in changes too.
            for (i = 0; i < s.RhythmLead.GetLength(0); i++)
            {
                if (s.RhythmLead[i] == SCPDefs.LEAD.aVRneg) // common setting
                    s.RhythmLead[i] = SCPDefs.LEAD.aVR;
            }
            // The 12-complex layout needs 25 mm/s in every output mode.
            if (s.LayoutName == PDFCore.LeadView._12COMPLEX && s.Speed != PrintSpeed.speed25mms)
            {
                throw new PDFException("Speed not supported for 12 complex (only 25mm/s is available)", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }

            // IsRestOutput false marks the multi-record PDF path, which sets it before
            // ProcessSettings. There the three 3x4 variants cannot run at 50 mm/s. With
            // IsRestOutput true or null these three tests pass.
            if (s.LayoutName == PDFCore.LeadView._3x4 && s.Speed == PrintSpeed.speed50mms && s.IsRestOutput == false)
            {
                throw new PDFException("Speed not supported in multi scp for 3x4 (only 25mm/s is available)", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }
            if (s.LayoutName == PDFCore.LeadView._3x4P1 && s.Speed == PrintSpeed.speed50mms && s.IsRestOutput == false)
            {
                throw new PDFException("Speed not supported in multi scp for 3x4P1 (only 25mm/s is available)", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }
            if (s.LayoutName == PDFCore.LeadView._3x4P3 && s.Speed == PrintSpeed.speed50mms && s.IsRestOutput == false)
            {
                throw new PDFException("Speed not supported in multi scp for 3x4P3 (only 25mm/s is available)", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }
            // 6x2 in the multi-record path also needs 25 mm/s.
            if (s.LayoutName == PDFCore.LeadView._6x2 && s.IsRestOutput == false && s.Speed != PrintSpeed.speed25mms)
            {
                throw new PDFException("Speed not supported in multi scp for 6x2 (only 25mm/s is available)", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }
            // Neither the single-lead nor the 12-complex layout gets a median page, so the flag is
            // cleared instead of raising an error.
            if (s.LayoutName == PDFCore.LeadView._1x1 && s.AttachMedianPage == true)
            {
                s.AttachMedianPage = false;
            }

            if (s.LayoutName == PDFCore.LeadView._12COMPLEX && s.AttachMedianPage == true)
            {
                s.AttachMedianPage = false;
            }
        }

        /// <summary>
        /// Find layout to use in printing
        /// </summary>
        /// <param name="rhytm">Rhythm lead data</param>
        /// <param name="cabrera">Cabrea layout present or not</param>
        /// <returns>Array of AutoPrintLayout struct</returns>
        private AutoPrintLayout[] FindAvailableLayoutType(LeadSet rhytm, bool cabrera)
        {
            // Chooses the 15-lead or 12-lead table from the record's lead count; any count other
            // than 15 takes the 12-lead tables. The cabrera flag picks the Cabrera or standard
            // variant.
            AutoPrintLayout[] ret;

            if (rhytm.LeadsCount == 15)
                ret = cabrera ? SupportedLayouts.Cabrera15AdultLayout : SupportedLayouts.Standard15AdultLayout;
            else
                ret = cabrera ? SupportedLayouts.Cabrera12AdultLayout : SupportedLayouts.Standard12AdultLayout;
            // Clone layout to inplace modify
            var r = ret.Select(e => e.Clone()).ToArray();
            // In every non-continuous layout, placeholder SCP_LEADS slots are filled in order with
            // the record's lead IDs, starting at lead index 6. A 12-lead record fills at most six
            // placeholders (indices 6 to 11) and a 15-lead record at most nine. Placeholders
            // beyond that keep SCP_LEADS.
            foreach (var l in r)
            {
                if (!l.ContinuousPrintLayout)
                {
                    for (int i = 6, j = 0; j < l.LeadCount && (i < rhytm.LeadsCount); j++)
                    {
                        if (l.Leads[j] == ECG.SCPDefs.LEAD.SCP_LEADS)
                        {
                            l.Leads[j] = rhytm.Samples[i++].LeadID;
                        }
                    }
                }
            }
            return r;
        }


        #endregion

        /// <summary>
        /// Text of a measure as MeasurePoint.ToString gives it.
        /// </summary>
        private String FormatMeasure(MeasurePoint value1)
        {
            return value1.ToString();
        }
        /// <summary>
        /// Scales the value down by 1000 and rounds to two decimals; 1234 gives "1.23". A leading
        /// "*" marks a manually edited value, and an invalid measure prints "---", or "*---" when
        /// it was edited.
        /// </summary>
        private String FormatDecimalMeasure(MeasurePoint value1)
        {
            String v = value1.ManuallyEdited ? "*" : string.Empty;
            if (value1.Valid) v += Decimal.Round((Decimal)(value1.Value / 1000f), 2).ToString(); else v += "---";
            return v;
        }

        /// <summary>
        /// Get the date format for the date of birth pattern
        /// </summary>
        /// <param name="dobDatePattern">Date of birth pattern</param>
        /// <returns>Date format string</returns>
        public static string GetDobDatePatternFormat(SCPDefs.DOB_DATE_PATTERN dobDatePattern)
        {
            // Maps the record's birth-date precision to a format string. Full dates and unknown
            // values fall back to "d", the culture's short date.
            switch (dobDatePattern)
            {
                case SCPDefs.DOB_DATE_PATTERN.YEAR_ONLY:
                    return "yyyy";
                case SCPDefs.DOB_DATE_PATTERN.YEAR_MONTH:
                    return "yyyy/MM";
                case SCPDefs.DOB_DATE_PATTERN.FULL_DATE:
                default:
                    return "d";
            }
        }

        /// <summary>
        /// Convert a SCP ECG structure into a structure compatibile with Autoprint
        /// </summary>
        /// <param name="scp_record">SCP-ECG record</param>
        /// <param name="LPFilterFreq"></param>
        /// <param name="FooterHeader"></param>
        private void PatientDataToPdf(Cyrinor.ECG.SCP2000 scp_record, PDFCore.LPPrint? LPFilterFreq, string FooterHeader)
        {
            // Must run after ProcessSettings, because it reads PdfSettings.Settings for the
            // birth-date pattern and the timestamp flags.
            PdfData = new PDFCore.Pdf_PatientData();

            PdfData.Id = scp_record.SCPGetString(SCPDefs.TAGS.PATIENT_ID);
            PdfData.Id2 = scp_record.SCPGetString(SCPDefs.TAGS.PATIENT_SECOND_ID);
            // Only the first ExamDateTime entry is filled; it stays null when the record has no
            // acquisition time.
            var dt = scp_record.SCPGetDate(SCPDefs.TAGS.ACQUISITION_DATE_TIME);
            if (dt.HasValue)
            {
                PdfData.ExamDateTime[0] = dt.Value;
            }

            PdfData.FirstName = scp_record.SCPGetString(SCPDefs.TAGS.PAT_FIRST_NAME);
            PdfData.LastName = scp_record.SCPGetString(SCPDefs.TAGS.PAT_LAST_NAME);

            // The record's integer sex code is cast directly to SCPDefs.SEX.
            Int32 gender; scp_record.SCPGetInteger(SCPDefs.TAGS.SEX, out gender);
            PdfData.Gender = (SCPDefs.SEX)gender;

            var dob = scp_record.SCPGetDate(SCPDefs.TAGS.DATE_TIME_OF_BIRTH);

            if (dob.HasValue)
            {
                // populate DateOfBirth when available.................................
                PdfData.BirthTime = dob;

                // Set default format
                int pattern_format=0;
                // Reads the birth-date precision stored in the record.
                scp_record.SCPGetInteger(SCPDefs.TAGS.DOB_DATE_PATTERN, out pattern_format);

                // Unless SCP settings are ignored, the record's precision replaces DobDatePattern
                // in the shared settings object. Later formatting in the same PDFCore therefore
                // uses it too.
                if (!PdfSettings.Settings.IgnoreSCPSettings)
                {
                    PdfSettings.Settings.DobDatePattern = GetDobDatePatternFormat((SCPDefs.DOB_DATE_PATTERN)pattern_format);
                }
                // With YEAR_ONLY, for example, a birth date in any month prints only as its
                // four-digit year.
                PdfData.BirthDate = dob.Value.ToString(PdfSettings.Settings.DobDatePattern);
            }
            else
            {
                PdfData.BirthDate = "---";
            }

            int ageType = 0;
            // The age tag yields both the number and its unit code, and the unit code is cast to
            // AGE_TYPE.
            scp_record.SCPGetInteger(SCPDefs.TAGS.AGE, out PdfData.age, out ageType);
            PdfData.ageunit = (SCPDefs.AGE_TYPE)ageType;
            int race;
            // The race code is cast directly to SCPDefs.RACE.
            scp_record.SCPGetInteger(SCPDefs.TAGS.RACE, out race);
            PdfData.Race = (SCPDefs.RACE)race;

            int heightUnit = 0, weightUnit = 0;
            // Height, weight and blood pressure each come as a value pair: value and unit for the
            // first two, systolic and diastolic for the last.
            scp_record.SCPGetInteger(SCPDefs.TAGS.HEIGHT, out PdfData.height, out heightUnit);
            scp_record.SCPGetInteger(SCPDefs.TAGS.WEIGHT, out PdfData.weight, out weightUnit);
            scp_record.SCPGetInteger(SCPDefs.TAGS.MEASURED_BLOOD_PRESSURE, out PdfData.BPSystolic, out PdfData.BPDiastolic);

            PdfData.weightunit = (SCPDefs.WEIGHT)weightUnit;
            PdfData.heightunit = (SCPDefs.HEIGHT)heightUnit;

            // Builds the drug list from up to six medication slots, each trimmed. The first slot
            // is added as is, and each later non-empty slot is preceded by ", ".
            PdfData.Drugs = String.Empty;
            if (String.IsNullOrEmpty(scp_record.SCPGetString(SCPDefs.TAGS.MEDS_1)) != true)
            {
                PdfData.Drugs += scp_record.SCPGetString(SCPDefs.TAGS.MEDS_1).Trim();
            }
            if (String.IsNullOrEmpty(scp_record.SCPGetString(SCPDefs.TAGS.MEDS_2)) != true)
            {
                PdfData.Drugs += ", " + scp_record.SCPGetString(SCPDefs.TAGS.MEDS_2).Trim();
            }
            if (String.IsNullOrEmpty(scp_record.SCPGetString(SCPDefs.TAGS.MEDS_3)) != true)
            {
                PdfData.Drugs += ", " + scp_record.SCPGetString(SCPDefs.TAGS.MEDS_3).Trim();
            }
            if (String.IsNullOrEmpty(scp_record.SCPGetString(SCPDefs.TAGS.MEDS_4)) != true)
            {
                PdfData.Drugs += ", " + scp_record.SCPGetString(SCPDefs.TAGS.MEDS_4).Trim();
            }
            if (String.IsNullOrEmpty(scp_record.SCPGetString(SCPDefs.TAGS.MEDS_5)) != true)
            {
                PdfData.Drugs += ", " + scp_record.SCPGetString(SCPDefs.TAGS.MEDS_5).Trim();
            }
            if (String.IsNullOrEmpty(scp_record.SCPGetString(SCPDefs.TAGS.MEDS_6)) != true)
            {
                PdfData.Drugs += ", " + scp_record.SCPGetString(SCPDefs.TAGS.MEDS_6).Trim();
            }

            PdfData.Technician = scp_record.SCPGetString(SCPDefs.TAGS.TECHNICIAN_DESCRIPTION);
            // The accession field is taken from the referring-department tag of the record.
            PdfData.Accession = scp_record.SCPGetString(SCPDefs.TAGS.REFERRING_DEPARTMENT);
            PdfData.Notes = scp_record.SCPGetString(SCPDefs.TAGS.AUTHOR_inDEPENDENT_INTERPRETIVE_STATEMENTS);
            scp_record.SCPGetInteger(SCPDefs.TAGS.SP02, out PdfData.Spo2);
            // Interval and rate fields are printed as MeasurePoint text. QT is paired with the
            // Hodges correction, and Bazett and Fridericia get separate fields.
            PdfData.HR = FormatMeasure(scp_record.HeartRate);
            PdfData.AvgRR = FormatMeasure(scp_record.RRInterval);
            PdfData.PR = FormatMeasure(scp_record.PRInterval);
            PdfData.QRS = FormatMeasure(scp_record.QRSDuration);
            PdfData.Qt_Qtc = FormatMeasure(scp_record.QTInterval) + "/" + FormatMeasure(scp_record.QTC_Hodges);
            PdfData.Qtcb = FormatMeasure(scp_record.QTC_Bazett);
            PdfData.Qtcf = FormatMeasure(scp_record.QTC_Fridericia);
            PdfData.Assi = FormatMeasure(scp_record.Axis[(int)SCPDefs.AXIS.P]) + "/" + FormatMeasure(scp_record.Axis[(int)SCPDefs.AXIS.QRS]) + "/" + FormatMeasure(scp_record.Axis[(int)SCPDefs.AXIS.T]);
            // Amplitude indices go through FormatDecimalMeasure, so they print with two decimals
            // after dividing by 1000.
            PdfData.RV56 = FormatDecimalMeasure(scp_record.MaxAbsRv5Rv6);
            PdfData.Sv1 = FormatDecimalMeasure(scp_record.AbsSv1);
            PdfData.SokLyon = FormatDecimalMeasure(scp_record.SokolowLyonIndex);
            PdfData.Interpretation = scp_record.SCPGetString(SCPDefs.TAGS.INTERPRETIVE_STATEMENTS);
            int confirmCode;
            scp_record.SCPGetInteger(SCPDefs.TAGS.CONFIRM_CODE, out confirmCode);
            // Any nonzero confirm code marks the report as confirmed and brings in the reviewer
            // and review time.
            if (confirmCode != 0)
            {
                PdfData.IsConfirmed = true;
                PdfData.ConfirmedBy = scp_record.SCPGetString(SCPDefs.TAGS.CONFIRMING_PHYSICIAN_DESCRIPTION);
                var confirmDate = scp_record.SCPGetDate(SCPDefs.TAGS.TIME_OF_REVIEW);

                if (confirmDate.HasValue)
                {
                    // The date uses "d". When time is enabled, a space is added followed by "T"
                    // (with seconds) or "t" (without), both culture patterns. A missing review
                    // time prints "---/---/---".
                    string confirmationDateStr = confirmDate.Value.ToString("d");
                    if (PdfSettings.Settings.ShowTimeInReviewTimestamp == true)
                    {
                        confirmationDateStr += " ";
                        if (PdfSettings.Settings.ShowSecondsInTimestamp == true)
                        {
                            confirmationDateStr += confirmDate.Value.ToString("T");
                        }
                        else
                        {
                            confirmationDateStr += confirmDate.Value.ToString("t");
                        }
                    }
                    PdfData.ConfirmedDate = confirmationDateStr;
                }
                else
                {
                    PdfData.ConfirmedDate = "---/---/---";
                }
            }

            float hp = 0;
            int sps = 0, lp_scp = 0;
            bool m = false;
            // Reads the high-pass cutoff, sampling rate, low-pass cutoff and a flag from the
            // record.
            scp_record.SCPGetFilterInfo(out hp, out sps, out lp_scp, out m);

            // When the flag is false, a configured low-pass setting other than LPOff replaces the
            // record's value. When it is true, the record's value is kept.
            if (!m)
            {
                // UI LP value has priority over SCP LP parameter
                if (LPFilterFreq != PDFCore.LPPrint.LPOff)
                {
                    lp_scp = (int)LPFilterFreq.Value;
                }
            }

            var locData = PdfSettings.GetLocalizedString(PDFCore.StringtoLocalize.Herz, "Hz");
            // Sampling-rate suffix: "/--" when the rate is 0, otherwise for example "/500 Hz".
            var fs = (0 == sps) ? "/--" : string.Format("/{0} {1}", sps, locData);

            if (PdfSettings.Settings.ShowHipassFilterValue == true)
            {
                // For example, hp 0.05 and lp 40 give "0.05-40 Hz"; "0.##" drops trailing zeros,
                // so hp 0.5 prints "0.5".
                PdfData.FilterInfo = String.Format("{0:0.##}-{1} {2}", hp, lp_scp, locData);
            }
            else
            {
                // Without the high-pass value, five spaces lead the low-pass text, for example "
                // 40 Hz".
                PdfData.FilterInfo = String.Format("     {1} {2}", hp, lp_scp, locData);
            }

            PdfData.FilterInfo += fs;

            PdfData.Department = scp_record.SCPGetString(SCPDefs.TAGS.INSTITUTION_DESCRIPTION);
            // Without a caller footer, the line reads manufacturer, model, "SN:" plus serial and
            // software revision, separated by single spaces; the model code "HDplu" is shown as
            // "HD+".
            if (string.IsNullOrEmpty(FooterHeader))
            {
                PdfData.FooterString = scp_record.SCPGetString(SCPDefs.TAGS.MANUFACTURER_SCP) + " ";
                var model = scp_record.SCPGetString(SCPDefs.TAGS.MODEL_DESC);
                if (model == "HDplu")
                {
                    model = "HD+";
                }
                PdfData.FooterString += model + " ";
                PdfData.FooterString += "SN:" + scp_record.SCPGetString(SCPDefs.TAGS.SERIAL_DEPT_INST) + " ";
                PdfData.FooterString += scp_record.SCPGetString(SCPDefs.TAGS.SOFT_REV);
            }
            else
            {
                PdfData.FooterString = FooterHeader;
            }

            PdfData.Address = scp_record.SCPGetString(SCPDefs.TAGS.INSTITUTION_ADDRESS);
            PdfData.Phone = scp_record.SCPGetString(SCPDefs.TAGS.TELEPHONE_NUMBER);

            PdfData.DemoMode = false;
            // Demo mode is set only when the model or the serial field equals "DEMO" exactly
            // (ordinal, case-sensitive).
            if (String.CompareOrdinal(scp_record.SCPGetString(SCPDefs.TAGS.MODEL_DESC), "DEMO") == 0 ||
                String.CompareOrdinal(scp_record.SCPGetString(SCPDefs.TAGS.SERIAL_DEPT_INST), "DEMO") == 0)
            {
                PdfData.DemoMode = true;
            }

            PdfData.Anamnesi = scp_record.SCPGetString(SCPDefs.TAGS.MEDICAL_HISTORY);
            PdfData.DiagnosticQuestion = scp_record.SCPGetString(SCPDefs.TAGS.DIAGNOSTIC_QUESTIONS);

            Int32 isManuallyEdited;
            // A positive value of this tag is read as "measurements were edited manually"; an absent
            // tag reads as -1.
            scp_record.SCPGetInteger(SCPDefs.TAGS.REFERENCE_ID, out isManuallyEdited);
            PdfData.ManuallyEditedMeasures = (isManuallyEdited > 0);
            scp_record.SCPGetInteger(SCPDefs.TAGS.ORIGINAL_DEVICE_DEPARTMENT_NUMBER, out PdfData.DeviceDepNum);
            // The order store text comes from the reserved-pointer-section tag.
            PdfData.OrderStore = scp_record.SCPGetString(SCPDefs.TAGS.RESERVED_POINTER_SECTION);
            int origDev = 0;
            // Identifier of the acquiring device, stored as an integer alongside its serial number
            // text.
            scp_record.SCPGetInteger(SCPDefs.TAGS.ORIGINAL_DEVICE, out origDev);
            PdfData.AcquiringDeviceId = origDev;
            PdfData.AcquiringSN = scp_record.SCPGetString(SCPDefs.TAGS.ACQ_DEV_SERIAL_NUMBER);
        }

        /// <summary>
        /// Find a particular layout
        /// </summary>
        /// <param name="Name">Name of layout</param>
        /// <param name="LayoutType">Array of AutoPrintLayout struct</param>
        /// <returns>Layout without the superfluous lead (in accordance with the number of rhythm to print)</returns>
        private AutoPrintLayout FindLayout(PDFCore.LeadView? Name, AutoPrintLayout[] LayoutType)
        {
            // Linear search by layout value. It returns a clone so the caller can rewrite lead
            // slots without changing the shared table. A null name and a value missing from the
            // table both raise LayoutNotSupported.
            Int32 n_layout = 0;

            if (!Name.HasValue)
            {
                throw new PDFException("Layout not initialized", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }

            while ((n_layout < LayoutType.Length) && (LayoutType[n_layout].Name != Name)) n_layout++;

            // Found a layout
            if (n_layout < LayoutType.Length)
            {
                // Remove supernumerary leads
                return LayoutType[n_layout].Clone();
            }
            else
            {
                // not found
                throw new PDFException("Layout not supported", PDFCore.PDFExceptionCode.LayoutNotSupported);
            }
        }


        /// <summary>
        /// Convert a XML ECG structure into a structure compatibile with Autoprint
        /// </summary>
        /// <param name="xml_record">XML record</param>
        /// <param name="s"></param>
        private void LeadsToAutoPrintFormat(SingleLeadExam xml_record, PDFCore.Settings s)
        {
            // Builds the lead data from a single-lead XML exam. Only Lead[0] is read, and every
            // layout slot that ends up filled with placeholders shows that one lead.
            byte[] source;
            short[] data;

            int leadsCount = xml_record.Ecg.NumberOfLeads.Value;
            int leadCount = xml_record.Ecg.LeadData.LeadSamplesCount.Value;
            source = xml_record.Ecg.LeadData.Lead[0].WaveFormData;
            // The waveform must hold exactly two bytes per sample; 5000 samples need 10000 bytes.
            // The long cast keeps the product from overflowing for large counts.
            if (source == null || leadCount < 0 || (long)leadCount * sizeof(short) != source.Length)
            {
                throw new InvalidDataException("Invalid number of samples in EcgXmlExam");
            }
            data = new short[leadCount];
            // Copies the raw bytes into 16-bit samples in the machine's byte order.
            Buffer.BlockCopy(source, 0, data, 0, source.Length);

            leadsCount = xml_record.Ecg.NumberOfLeads.Value;
            leadCount = xml_record.Ecg.LeadData.LeadSamplesCount.Value;

            //STEADYECG-466
            //scp_sample = 1e9 * 1/fs/1000
            //fs is in HZ
            float numerator = (float)1;
            // Sample interval in microseconds = 1 / fs × 1,000,000. At 500 Hz this gives 2000; at
            // 300 Hz, 3333.33 is truncated to 3333 by the int cast.
            float? denominator = xml_record.Ecg.SamplingFrequency.Value;
            float timeFactor = 1000000;
            float? microVoltsPerBit = numerator / (denominator) * timeFactor;

            int sample = (int)microVoltsPerBit; //the result is into microseconds chek scp standard

            // The units-per-bit value is converted to int before scaling by 1000, so a value of 1
            // becomes 1000.
            int voltAmplitude = (int)xml_record.Ecg.LeadData.LeadAmplitudeUnitsPerBit.Value * 1000;
            // The XML lead Id's text must match an SCPDefs.LEAD member name, or Enum.Parse throws
            // ArgumentException.
            SCPDefs.LEAD leadID = (SCPDefs.LEAD)System.Enum.Parse(typeof(SCPDefs.LEAD), xml_record.Ecg.LeadData.Lead[0].Id.Value.ToString());


            PdfLeads = new PDFCore.Pdf_LeadsData();
            // The set is sized for NumberOfLeads slots, but only slot 0 gets samples.
            PdfLeads.Rhythm = new LeadSet(leadsCount, leadCount, sample, voltAmplitude);
            PdfLeads.Rhythm.Samples[0] = new SamplesLead(leadID, data);

            // Cabrera tables are chosen whenever StandardLeadOrder is not exactly true.
            AutoPrintLayout[] autoPrintLayouts =
                FindAvailableLayoutType(PdfLeads.Rhythm, s.StandardLeadOrder == true ? false : true);

            PdfLeads.ScpLayout = FindLayout(s.LayoutName, autoPrintLayouts);

            PdfLeads.AvgAttachmentLayout = FindLayout(LeadView._12COMPLEX, autoPrintLayouts);

            // Settings.RhythmLead must have at least ScpLayout.Rhythm entries, all with values, or
            // the copy below throws.
            if (PdfLeads.ScpLayout.Rhythm != 0)
            {
                PdfLeads.RhythmLead = new Cyrinor.ECG.SCPDefs.LEAD[PdfLeads.ScpLayout.Rhythm];
            }

            for (int i = 0; i < PdfLeads.ScpLayout.Rhythm; i++)
            {
                PdfLeads.RhythmLead[i] = s.RhythmLead[i].Value;
            }

            // A layout whose slots are all placeholders has no fixed leads, so every slot shows
            // the single lead of the exam.
            bool allEquals = true;
            for (int i = 0; i < PdfLeads.ScpLayout.LeadCount; i++)
            {
                if (PdfLeads.ScpLayout.Leads[i] != SCPDefs.LEAD.SCP_LEADS)
                {
                    allEquals = false;
                    break;
                }
            }

            //verify specific case for principal layouts of 12x1 or 3x4
            if (allEquals)
            {
                for (int i = 0; i < PdfLeads.ScpLayout.LeadCount; i++)
                {
                    PdfLeads.ScpLayout.Leads[i] = leadID;
                }
            }



        }

        /// <summary>
        /// Convert a SCP ECG structure into a structure compatibile with Autoprint
        /// </summary>
        /// <param name="scp_record">SCP-ECG record</param>
        /// <param name="s"></param>
        private void LeadsToAutoPrintFormat(Cyrinor.ECG.SCP2000 scp_record, PDFCore.Settings s)
        {
            // Fetches the averaged and rhythm lead sets, derives their XYZ forms and reads the
            // spike data, then resolves the chosen layout and the 12-complex layout from the same
            // candidate table.
            PdfLeads = new PDFCore.Pdf_LeadsData();

            PdfLeads.Avg = scp_record.SCPFetchAVGLeadsSet();
            PdfLeads.Rhythm = scp_record.SCPFetchRhythmLeadsSet();
            PdfLeads.VectorRhythm = Cyrinor.ECG.SCP2000.SCPDeriveXYZ(PdfLeads.Rhythm);
            PdfLeads.SpikesInfo = new PDFCore.Pdf_LeadsData.Spikes(
                scp_record.SCPGetSpikesTime_ms(),
                scp_record.SCPGetSpikesWidth_us(),
                scp_record.SCPGetSpikesCount());
            // A record without averaged samples leaves VectorAVG null, and the drawing code sees
            // no XYZ average.
            if (PdfLeads.Avg.SamplesCount != 0)
            {
                PdfLeads.VectorAVG = Cyrinor.ECG.SCP2000.SCPDeriveXYZ(PdfLeads.Avg);
            }
            // Passing the rhythm set lets FindAvailableLayoutType fill placeholder slots with this
            // record's lead IDs before the chosen layout is cloned out.
            var lay = FindAvailableLayoutType(PdfLeads.Rhythm, s.StandardLeadOrder == true ? false : true);

            PdfLeads.ScpLayout = FindLayout(s.LayoutName, lay);
            PdfLeads.AvgAttachmentLayout = FindLayout(LeadView._12COMPLEX, lay);
            // PdfLeads.RhythmLead must be an array with same len of layout rhyhtm

            if (PdfLeads.ScpLayout.Rhythm != 0)
            {
                PdfLeads.RhythmLead = new Cyrinor.ECG.SCPDefs.LEAD[PdfLeads.ScpLayout.Rhythm];
            }
            // Copies the configured strips in order; with the defaults and three strips, this
            // gives II, V1, V5.
            for (int i = 0; i < PdfLeads.ScpLayout.Rhythm; i++)
            {
                PdfLeads.RhythmLead[i] = s.RhythmLead[i].Value;
            }

            // If necessary make a copy of the rhythm leads into the layout
            bool allEquals = true;
            for (int i = 0; i < PdfLeads.ScpLayout.LeadCount; i++)
            {
                if (PdfLeads.ScpLayout.Leads[i] != SCPDefs.LEAD.SCP_LEADS)
                {
                    allEquals = false;
                    break;
                }
            }

            //verify specific case for principal layouts of 12x1 or 3x4
            if (allEquals)
            {
                // When every slot is a placeholder, slot i takes Settings.RhythmLead[i].
                // RhythmLead must then have at least LeadCount non-null entries; a three-slot
                // layout with the defaults gets II, V1 and V5.
                for (int i = 0; i < PdfLeads.ScpLayout.LeadCount; i++)
                {
                    PdfLeads.ScpLayout.Leads[i] = s.RhythmLead[i].Value;
                }
            }
        }







        #region SUPPORT_METHODS


        /// <summary>
        /// Creates the settings file only when none exists and never overwrites it. A null setting
        /// writes an empty Settings object. Returns false when creating or serializing fails, true
        /// otherwise.
        /// </summary>
        private static bool WriteSettings(PDFCore.Settings setting, string path)
        {

            string filename = Path.Combine(path, Settings.FILE_SETTINGS_XML);

            if (null == setting)
            {
                setting = new Settings();
            }
            // file does not exist: create one
            if (!File.Exists(filename))
            {
                try
                {
                    // Create an XmlSerializer instance.
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));

                    // Serialize the object
                    using (FileStream f = new FileStream(filename, FileMode.Create))
                        serializer.Serialize(f, setting);
                }
                catch (Exception)
                {
                    return false; //no access rights?
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the settings file from the given folder, or from the folder of the executing
        /// assembly when no folder is given. Returns null when the file is missing or cannot be
        /// read or deserialized, and the caller then keeps its own values.
        /// </summary>
        private static Settings LoadSettings(string config)
        {
            Settings SettingsObject;
            string filename = string.Empty;
            if (!string.IsNullOrEmpty(config)) filename = Path.Combine(config, Settings.FILE_SETTINGS_XML); else filename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Settings.FILE_SETTINGS_XML);
            if (File.Exists(filename))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    using (FileStream f = new FileStream(filename, FileMode.Open))
                        SettingsObject = (Settings)serializer.Deserialize(f);
                }
                catch (Exception)
                {
                    return null; //no access rights?
                }
                return SettingsObject;
            }

            return null; // file does not exist, default will be used
        }
        /// <summary>
        /// XML exam variant. It works on a clone, so the caller's object is untouched and receives
        /// the clone through ref. Neither record values nor a settings file are merged here; it
        /// fills defaults, validates and builds the lead data.
        /// </summary>
        private void ProcessSettings(ref Settings s, string customSettingPath, SingleLeadExam xml_record)
        {
            var s2 = s.Clone();
            s = s2;
            // Set some default
            s.NullAndFix();
            CheckSettingsParameters(s);
            LeadsToAutoPrintFormat(xml_record, s);


            PdfSettings.Settings = s;
            PDF_I18N.Resources.Culture = s.CultureInfo;
            // CultureInfo is never null here, because NullAndFix copies the current culture into
            // any object that lacks one.
            myLogger.Trace("PDF_I18N.Resources.Culture=" + s.CultureInfo.EnglishName);
        }

        /// <summary>
        /// Overload download from local settings in addition from the xml configuration settings file
        /// </summary>
        /// <param name="s"></param>
        /// <param name="customSettingPath"></param>
        /// <param name="scp_record"></param>
        private void ProcessSettings(ref Settings s, string customSettingPath, Cyrinor.ECG.SCP2000 scp_record)
        {
            // Precedence: the caller's values first. Then values stored in the record overwrite
            // them unless IgnoreSCPSettings is set. Then the settings file fills only the
            // remaining gaps, and the defaults fill the rest. The caller receives the clone
            // through ref.
            var s2 = s.Clone();
            s = s2;
            // Get some settings from scp if not ignoring them
            if (scp_record != null && scp_record.SCPPrintoutInfo != null && s.IgnoreSCPSettings == false)
            {
                Settings sd = GetSCPSettings(scp_record.SCPPrintoutInfo);
                if (sd != null)
                {
                    s.CopyFrom(sd, false);
                }
            }
            if (customSettingPath != null && customSettingPath != String.Empty)
            {
                // Records the custom folder on the drawing helper before the file is read.
                PdfSettings.XmlConfigurationPath = customSettingPath;
                Settings csd = LoadSettings(customSettingPath);
                if (csd != null)
                {
                    s.CopyFrom(csd, true);
                }

            }

            // Check for null and set default if somewhere the user didnt set attribute
            s.NullAndFix();

            // Validation runs after all merging, so values taken from the record or the file are
            // checked as well.
            CheckSettingsParameters(s);
            // Leads are converted only after validation, so LayoutName and RhythmLead are final
            // when the layout is resolved.
            LeadsToAutoPrintFormat(scp_record, s);

            // The drawing helper and the localized resources both take the merged settings.
            // Localized strings therefore follow the culture chosen here from this point on.
            PdfSettings.Settings = s;
            PDF_I18N.Resources.Culture = s.CultureInfo;
            myLogger.Trace("PDF_I18N.Resources.Culture=" + s.CultureInfo.EnglishName);
        }

        /// <summary>
        /// Print a SCP record as image
        /// </summary>
        /// <param name="in_scp"></param>
        /// <param name="s"></param>
        /// <param name="customSettingPath"></param>
        public static void ScpToPrintImage(Stream in_scp, Settings s, string customSettingPath = null)
        {
            //convert stream resource to byte []
            byte[] data = null;
            using (var ms = new System.IO.MemoryStream())
            {
                in_scp.CopyTo(ms);
                data = ms.GetBuffer();
            }

            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(data))
            {

                // Needs a PDFPrint instance before ProcessSettings, like the print paths, although
                // here the output goes through PrintPDFToImage.
                PDFCore pdf = new PDFCore();
                pdf.Print = new PDFPrint();
                pdf.ProcessSettings(ref s, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, s.LPFilterFreq, s.FooterString);

                var factory = Assembly.GetExecutingAssembly();
                // Each PdfUnicodeTrueTypeFont is built from its own resource stream, with sizes 8
                // for header and body and 35 for the custom report. The three streams are disposed
                // once the fonts exist, and a fresh stream is opened for the size-6 footer font.
                Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.BoldFont.ToString().Replace('_', '-') + ".ttf");
                PdfUnicodeTrueTypeFont fontHeader = new PdfUnicodeTrueTypeFont(fontBold, 8, true);
                PdfUnicodeTrueTypeFont fontRegular = new PdfUnicodeTrueTypeFont(fontRegular1, 8, true);
                PdfUnicodeTrueTypeFont fontReportCustom = new PdfUnicodeTrueTypeFont(fontRegular2, 35, true);
                fontRegular1.Dispose();
                fontRegular2.Dispose();
                fontBold.Dispose();
                fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
                PdfUnicodeTrueTypeFont fontFooter = new PdfUnicodeTrueTypeFont(fontRegular1, 6, true);

                //check if color print supported otherwise result in grayscale
                bool colorRender = s.ColorRender.Value;
                // Color output requires both the setting and a printer that reports color support;
                // otherwise the image is printed in grayscale.
                if (colorRender)
                    colorRender = Printer.SupportsColor(s.WindowsPrinterName);


                // Renders the full PDF, saves it as PDF/A-3a into memory, and rasterizes that
                // stream to the printer with the configured copies and DPI.
                PdfFixedDocument document = pdf.PdfSettings.PrintSCPToPDF(pdf.PdfData, pdf.PdfLeads, fontRegular, fontHeader, fontFooter, fontReportCustom);

                using (var tempStream = new MemoryStream())
                {
                    PdfAFormatter.Save(document, tempStream, PdfAFormat.PdfA3a);
                    pdf.PdfSettings.PrintPDFToImage(tempStream, pdf.PdfSettings.Settings.CopiesNumber.Value, colorRender, pdf.PdfSettings.Settings.DpiPrintToImage.Value);
                }
            }
        }
        #endregion



        /// <summary>
        /// Report conversion in XML format for Steady ECG
        /// </summary>
        /// <param name="xml_exam"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        private PDFCore.Pdf_PatientData PatientDataToPdf(SingleLeadExam xml_exam, PDFCore.Settings s)
        {
            // XML exam variant. It takes the Show* flags from the settings passed in, but the
            // birth-date format from PdfSettings.Settings, so it must run after ProcessSettings.
            PdfData = new PDFCore.Pdf_PatientData();

            // The second ID is read only when ShowSecondPatientID is true, and otherwise stays
            // empty.
            PdfData.Id = xml_exam.PatientDemographics.PatientId != null ? xml_exam.PatientDemographics.PatientId : string.Empty;
            if (s.ShowSecondPatientID == true)
            {
                PdfData.Id2 = xml_exam.PatientDemographics.PatientSecondId != null ? xml_exam.PatientDemographics.PatientSecondId : string.Empty;
            }
            // Converts the acquisition time to local time; the conversion always yields a value
            // here.
            DateTime? dt = xml_exam.ExamData.AcquisitionDateTime.Value.ToLocalTime() as DateTime?;
            if (dt.HasValue)
            {
                PdfData.ExamDateTime[0] = dt.Value;
            }
            PdfData.FirstName = xml_exam.PatientDemographics.FirstName;
            PdfData.LastName = xml_exam.PatientDemographics.LastName;

            DateTime? dob = xml_exam.PatientDemographics.DateOfBirth;
            if (dob.HasValue)
            {
                // populate DateOfBirth when available.................................
                PdfData.BirthTime = dob;
                PdfData.BirthDate = dob.Value.ToString(PdfSettings.Settings.DobDatePattern);
            }
            else
            {
                PdfData.BirthDate = "---";
            }

            // Female and Male map directly; every other gender value becomes UNKNOWN.
            if (xml_exam.PatientDemographics.Gender.Value == GenderAttribute.Female)
            {
                PdfData.Gender = SCPDefs.SEX.FEMALE;
            }
            else if (xml_exam.PatientDemographics.Gender.Value == GenderAttribute.Male)
            {
                PdfData.Gender = SCPDefs.SEX.MALE;
            }
            else
            {
                PdfData.Gender = SCPDefs.SEX.UNKNOWN;
            }

            // Age and unit are set only when the age has a value. Unmapped units become
            // A_NOT_DEFINED, and without an age the fields keep 0 and the enum default.
            if (xml_exam.PatientDemographics.Age != null && xml_exam.PatientDemographics.Age.Value.HasValue)
            {
                if (xml_exam.PatientDemographics.Age.Units == AgeUnits.Days)
                {
                    PdfData.ageunit = SCPDefs.AGE_TYPE.A_DAYS;
                }
                else if (xml_exam.PatientDemographics.Age.Units == AgeUnits.Hours)
                {
                    PdfData.ageunit = SCPDefs.AGE_TYPE.A_HOURS;
                }
                else if (xml_exam.PatientDemographics.Age.Units == AgeUnits.Weeks)
                {
                    PdfData.ageunit = SCPDefs.AGE_TYPE.A_WEEKS;
                }
                else if (xml_exam.PatientDemographics.Age.Units == AgeUnits.Months)
                {
                    PdfData.ageunit = SCPDefs.AGE_TYPE.A_MONTHS;
                }
                else if (xml_exam.PatientDemographics.Age.Units == AgeUnits.Years)
                {
                    PdfData.ageunit = SCPDefs.AGE_TYPE.A_YEARS;
                }
                else
                {
                    PdfData.ageunit = SCPDefs.AGE_TYPE.A_NOT_DEFINED;
                }
                PdfData.age = xml_exam.PatientDemographics.Age.Value.Value;
            }

            // Race is filled only when ShowRace is true. Asian and PacificIslander both map to
            // ORIENTAL, Indian to AMERIND, and Undefined and unlisted values to UNSPECIFIED.
            if (s.ShowRace == true && xml_exam.PatientDemographics != null)
            {
                if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Asian)
                {
                    PdfData.Race = SCPDefs.RACE.ORIENTAL;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Black)
                {
                    PdfData.Race = SCPDefs.RACE.BLACK;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Caucasian)
                {
                    PdfData.Race = SCPDefs.RACE.CAUCASIAN;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Indian)
                {
                    PdfData.Race = SCPDefs.RACE.AMERIND;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Hispanic)
                {
                    PdfData.Race = SCPDefs.RACE.HISPANIC;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Other)
                {
                    PdfData.Race = SCPDefs.RACE.OTHER;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.PacificIslander)
                {
                    PdfData.Race = SCPDefs.RACE.ORIENTAL;
                }
                else if (xml_exam.PatientDemographics.Race == ECGXmlLibrary.RaceAttribute.Undefined)
                {
                    PdfData.Race = SCPDefs.RACE.UNSPECIFIED;
                }
                else
                {
                    PdfData.Race = SCPDefs.RACE.UNSPECIFIED;
                }
            }

            // The weight is truncated to an int, so 72.8 prints as 72, and the unit is mapped to
            // the SCP weight units.
            if (xml_exam.Measures.Weight != null)
            {
                PdfData.weight = (int)xml_exam.Measures.Weight.Value.Value;
                if (xml_exam.Measures.Weight.Units == WeightUnits.Grams)
                {
                    PdfData.weightunit = SCPDefs.WEIGHT.GR;
                }
                else if (xml_exam.Measures.Weight.Units == WeightUnits.ImperialStone)
                {
                    // Stones and Meters have no SCP unit here and are reported as NOT_SPECIFIED.
                    PdfData.weightunit = SCPDefs.WEIGHT.NOT_SPECIFIED;
                }
                else if (xml_exam.Measures.Weight.Units == WeightUnits.Kilogram)
                {
                    PdfData.weightunit = SCPDefs.WEIGHT.KG;
                }
                else if (xml_exam.Measures.Weight.Units == WeightUnits.Ounce)
                {
                    PdfData.weightunit = SCPDefs.WEIGHT.OZ;
                }
                else if (xml_exam.Measures.Weight.Units == WeightUnits.Pound)
                {
                    PdfData.weightunit = SCPDefs.WEIGHT.PD;
                }
                else
                {
                    PdfData.weightunit = SCPDefs.WEIGHT.NOT_SPECIFIED;
                }
            }

            // Height is truncated the same way. Centimeters, Inch and Millimeters map directly,
            // Meter and unlisted units become NOT_SPECIFIED.
            if (xml_exam.Measures.Height != null)
            {
                PdfData.height = (int)xml_exam.Measures.Height.Value.Value;
                if (xml_exam.Measures.Height.Units == HeightUnits.Centimeters)
                {
                    PdfData.heightunit = SCPDefs.HEIGHT.CM;
                }
                else if (xml_exam.Measures.Height.Units == HeightUnits.Inch)
                {
                    PdfData.heightunit = SCPDefs.HEIGHT.INCH;
                }
                else if (xml_exam.Measures.Height.Units == HeightUnits.Meter)
                {
                    PdfData.heightunit = SCPDefs.HEIGHT.NOT_SPECIFIED;
                }
                else if (xml_exam.Measures.Height.Units == HeightUnits.Millimeters)
                {
                    PdfData.heightunit = SCPDefs.HEIGHT.MM;
                }
                else
                {
                    PdfData.heightunit = SCPDefs.HEIGHT.NOT_SPECIFIED;
                }
            }
            // Joins the drug names with "," and then cuts the trailing comma, so ["A", "B"] gives
            // "A,B". An empty or missing list leaves Drugs empty.
            List<string> dx = xml_exam.ExamData.Drugs;
            if (dx != null && dx.Count > 0)
            {
                foreach (string dr in dx)
                {
                    PdfData.Drugs += dr + ",";
                }
                PdfData.Drugs = PdfData.Drugs.Substring(0, PdfData.Drugs.Length - 1);
            }

            if (xml_exam.ExamData.Technician != null)
            {
                PdfData.Technician = xml_exam.ExamData.Technician.UserName;
            }
            // Accession and notes are filled only when their Show flags are true.
            if (s.ShowAccessionNumber == true)
            {
                PdfData.Accession = xml_exam.OrderInformation != null ? xml_exam.OrderInformation.AccessionNumber.ToString() : string.Empty;
            }
            if (s.ShowNotes == true)
            {
                PdfData.Notes = xml_exam.ExamData.Notes;
            }
            // Each optional measure keeps the field's current value (0 or empty) when the exam
            // lacks it.
            PdfData.Spo2 = xml_exam.Measures.SP02 == null ? PdfData.Spo2 : xml_exam.Measures.SP02.Value.Value;
            PdfData.BPSystolic = xml_exam.Measures.SystolicBP == null ? PdfData.BPSystolic : xml_exam.Measures.SystolicBP.Value.Value;
            PdfData.BPDiastolic = xml_exam.Measures.DiastolicBP == null ? PdfData.BPDiastolic : xml_exam.Measures.DiastolicBP.Value.Value;
            PdfData.HR = xml_exam.Annotations.Measures.HeartRate == null ? PdfData.HR : ((EcgMeasureNoUnits<int>)xml_exam.Annotations.Measures.HeartRate).Value.ToString();
            PdfData.PR = xml_exam.Annotations.Measures.PRInterval == null ? PdfData.PR : ((EcgMeasureNoUnits<int>)xml_exam.Annotations.Measures.PRInterval).Value.ToString();
            PdfData.QRS = xml_exam.Annotations.Measures.QRSDuration == null ? PdfData.QRS : ((EcgMeasureNoUnits<int>)xml_exam.Annotations.Measures.QRSDuration).Value.ToString();

            // Only the Fridericia QTc is taken; when several are present, the last one wins.
            int? qtc_value = null;

            if (xml_exam.Annotations.Measures.QTC != null)
            {
                foreach (EcgMeasureWithAlgorithm<Int32, Cyrinor.ECGXmlLibrary.EcgIntervalUnits, Cyrinor.ECGXmlLibrary.QTCAlgorithm> qtc in xml_exam.Annotations.Measures.QTC)
                {
                    if (qtc.Algorithm == ECGXmlLibrary.QTCAlgorithm.Fridericia)
                    {
                        qtc_value = ((EcgMeasureNoUnits<int>)qtc).Value;
                    }
                }
            }

            // "-/-" remains unless both QT and QTc are present and positive; QT 400 with QTc 420
            // gives "400/420".
            PdfData.Qt_Qtc = "-/-"; //default
            if (xml_exam.Annotations.Measures.QTInterval != null && qtc_value != null)
            {
                if (((EcgMeasureNoUnits<int>)xml_exam.Annotations.Measures.QTInterval).Value > 0 && qtc_value > 0)
                {
                    PdfData.Qt_Qtc = ((EcgMeasureNoUnits<int>)xml_exam.Annotations.Measures.QTInterval).Value + "/" + qtc_value;
                }
            }
            // Placeholder review date, replaced below only for reviewed exams.
            PdfData.ConfirmedDate = "---/---/---";
            PdfData.Department = xml_exam.ExamData.DepartmentName != null ? xml_exam.ExamData.DepartmentName.ToString() : string.Empty;
            // Footer is vendor then model, each followed by a space. This variant has no serial or
            // software revision, and the caller's FooterString is not used.
            PdfData.FooterString = xml_exam.ExamData.Device.Vendor.Value.ToString() + " ";
            PdfData.FooterString += xml_exam.ExamData.Device.Model + " ";
            PdfData.DemoMode = false;

            // The anamnesis field repeats the exam notes, and the diagnostic question comes from
            // the reason for study.
            PdfData.Anamnesi = xml_exam.ExamData.Notes;
            PdfData.DiagnosticQuestion = xml_exam.ExamData.ReasonForStudy;
            PdfData.DeviceDepNum = xml_exam.ExamData.DepartmentId == null ? PdfData.DeviceDepNum : xml_exam.ExamData.DepartmentId.Value;
            PdfData.OrderStore = xml_exam.OrderInformation != null && xml_exam.OrderInformation.OrderStore != null ? xml_exam.OrderInformation.OrderStore : PdfData.OrderStore;

            PdfData.AcquiringDeviceId = xml_exam.ExamData.Device.DeviceId == null ? PdfData.AcquiringDeviceId : xml_exam.ExamData.Device.DeviceId.Value;
            PdfData.AcquiringSN = xml_exam.ExamData.Device.Serial != null ? xml_exam.ExamData.Device.Serial : PdfData.AcquiringSN;
            PdfData.Interpretation = xml_exam.Annotations != null ? xml_exam.Annotations.Conclusion : PdfData.Interpretation;

            // A missing Annotations block counts as Pending, so no reviewer data is shown.
            Status? statusExam = xml_exam.Annotations != null ? xml_exam.Annotations.Status : Status.Pending;
            if (statusExam.HasValue)
            {
                // Reviewer data is shown only for statuses other than Pending and Edited.
                if (statusExam != Status.Pending && statusExam != Status.Edited) // display confirm info only when exam has been reviewed and not closed with automatic status
                {
                    PdfData.IsConfirmed = true;
                    // Reviewer name is prefix, family name, given name and suffix joined by single
                    // spaces. The review time uses the culture's "g" (short date and short time)
                    // pattern, or is left empty when missing.
                    PdfData.ConfirmedBy = xml_exam.Annotations.ReviewerPhysician != null ? xml_exam.Annotations.ReviewerPhysician.Prefix + " " + xml_exam.Annotations.ReviewerPhysician.FamilyName + " " + xml_exam.Annotations.ReviewerPhysician.GivenName + " " + xml_exam.Annotations.ReviewerPhysician.Suffix : string.Empty;
                    PdfData.ConfirmedDate = xml_exam.Annotations.TimeOfReview == null ? string.Empty : ((DateTime)xml_exam.Annotations.TimeOfReview).ToString("g");
                }
            }
            return PdfData;
        }

        /// <summary>
        /// Convert XML record of Steady ECG in a PDF file
        /// </summary>
        /// <param name="buffer_xml">Buffer XML of Steady ECG</param>
        /// <param name="out_pdf">Stream output to create</param>
        /// <param name="s">Preliminary settings of PDF possible</param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void XMLToPDF(Byte[] buffer_xml, Stream out_pdf, PDFCore.Settings s = null, string customSettingPath = null)
        {


            // The buffer is decoded as UTF-8 before parsing.
            SingleLeadExam xml_exam =
            SingleLeadExam.FromXml(System.Text.Encoding.UTF8.GetString(buffer_xml));

            // Rejects an exam whose waveform byte count differs from two bytes per sample, before
            // any settings work is done.
            int leadCount = xml_exam.Ecg.LeadData.LeadSamplesCount.Value;
            byte[] source = xml_exam.Ecg.LeadData.Lead[0].WaveFormData;
            if (source == null || leadCount < 0 || (long)leadCount * sizeof(short) != source.Length)
            {
                throw new InvalidDataException("Invalid number of samples in EcgXmlExam");
            }
            short[] data = new short[leadCount];
            Buffer.BlockCopy(source, 0, data, 0, source.Length);

            PdfFixedDocument document = null;
            // A null argument becomes an empty Settings object, which NullAndFix fills entirely
            // from the defaults.
            if (s == null)
                s = new PDFCore.Settings();

            PDFCore pdf = new PDFCore();

            // Combine data with further settings from settings file
            pdf.ProcessSettings(ref s, customSettingPath, xml_exam);

            // Load settings in settings file
            Settings saveSettings = LoadSettings(customSettingPath);
            // LoadSettings falls back to the folder of the executing assembly when no custom path
            // is given, so this path can pick up a settings file the other conversions would not
            // read. When a file is found, its values take precedence over the processed ones.
            if (saveSettings != null)
            {
                // The file holds no fonts ([XmlIgnore]): its gaps are filled from the processed settings.
                saveSettings.CopyFrom(s, true);
                s = saveSettings;
                // Fixed, checked and handed to the report like the settings of the other conversions.
                pdf.ProcessSettings(ref s, customSettingPath, xml_exam);
            }

            // Patient data is filled from the final settings object, so its Show flags decide
            // which optional fields appear.
            pdf.PatientDataToPdf(xml_exam, s);

            var factory = Assembly.GetExecutingAssembly();
            // Separate resource streams feed each PdfUnicodeTrueTypeFont: bold 8 for the header,
            // regular 8 for the body, 6 for the footer, and 35 for the custom report.
            Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
            Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");

            Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.BoldFont.ToString().Replace('_', '-') + ".ttf");
            Stream fontFooter1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");

            PdfUnicodeTrueTypeFont fontHeader = new PdfUnicodeTrueTypeFont(fontBold, 8, true);
            PdfUnicodeTrueTypeFont fontRegular = new PdfUnicodeTrueTypeFont(fontRegular1, 8, true);
            PdfUnicodeTrueTypeFont fontFooter = new PdfUnicodeTrueTypeFont(fontFooter1, 6, true);
            PdfUnicodeTrueTypeFont fontReportCustom = new PdfUnicodeTrueTypeFont(fontRegular2, 35, true);

            // The document is always rendered. It is saved as PDF/A-3a only when an output stream
            // is given.
            document = pdf.PdfSettings.PrintSCPToPDF(pdf.PdfData, pdf.PdfLeads, fontRegular, fontHeader, fontFooter, fontReportCustom);
            if (out_pdf != null)
            {
                PdfAFormatter.Save(document, out_pdf, PdfAFormat.PdfA3a);
            }
        }

        /// <summary>
        /// Convert SCP format record in sinlge PDF file
        /// </summary>
        /// <param name="scp">Source of SCP format to print</param>
        /// <param name="rawBuffer">Samples array to overide samples values of SCP format to print</param>
        /// <param name="out_stream">Stream output to create</param>
        /// <param name="settings">Settings</param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void ScpToPDF(Byte[] scp, SamplesLead[] rawBuffer, Stream out_stream, Settings settings, string customSettingPath = null)
        {
            // Uses the record for settings, patient data and layout, then replaces its rhythm
            // samples with the caller's. rawBuffer needs at least one entry per rhythm lead, in
            // the record's lead order, and the layout is not re-resolved from the new lead IDs.
            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(scp))
            {
                PDFCore pdf = new PDFCore();
                pdf.ProcessSettings(ref settings, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, settings.LPFilterFreq, settings.FooterString);

                var factory = Assembly.GetExecutingAssembly();
                Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.BoldFont.ToString().Replace('_', '-') + ".ttf");
                Stream fontFooter1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
                PdfUnicodeTrueTypeFont fontHeader = new PdfUnicodeTrueTypeFont(fontBold, 8, true);
                PdfUnicodeTrueTypeFont fontRegular = new PdfUnicodeTrueTypeFont(fontRegular1, 8, true);
                PdfUnicodeTrueTypeFont fontFooter = new PdfUnicodeTrueTypeFont(fontFooter1, 6, true);
                PdfUnicodeTrueTypeFont fontReportCustom = new PdfUnicodeTrueTypeFont(fontRegular2, 35, true);

                PdfFixedDocument document;
                for (int i = 0; i < pdf.PdfLeads.Rhythm.LeadsCount; i++)
                {
                    pdf.PdfLeads.Rhythm.Samples[i] = rawBuffer[i];
                }
                document = pdf.PdfSettings.PrintSCPToPDF(pdf.PdfData, pdf.PdfLeads, fontRegular, fontHeader, fontFooter, fontReportCustom);
                // Writes nothing when the drawing helper returns no document.
                if (null != document)
                {
                    PdfAFormatter.Save(document, out_stream, PdfAFormat.PdfA3a);
                }
            }

        }

        /// <summary>
        /// Convert SCP format record in single PDF file with the possibility of conserving the name of the file
        /// </summary>
        /// <param name="buffer_scp">Source of SCP format to print</param>
        /// <param name="out_pdf_filename">Effective (actual) pdf file name</param>
        /// <param name="s">Settings to apply</param>
        /// <param name="filename_overwrite"></param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void ScpToPDFFile(Byte[] buffer_scp, out string out_pdf_filename, Settings s, bool filename_overwrite, string customSettingPath =null)
        {
            // PDFFileName is a full path whose file-name part may contain tokens, and its folder
            // must already exist. The overwrite test here looks at the name before token
            // expansion.
            if (string.IsNullOrEmpty(s.PDFFileName))
            {
                throw new PDFException("PDF FileName not supplied", PDFExceptionCode.GenericError);
            }

            if (false == Directory.Exists(Path.GetDirectoryName(s.PDFFileName)))
            {
                throw new DirectoryNotFoundException("PDF file name directory does not exist: " + s.PDFFileName);
            }

            if (!filename_overwrite && File.Exists(s.PDFFileName))
            {
                throw new FileLoadException("File already present");
            }

            // Tokens are expanded only in the file-name part, using the short and long date
            // formats of the settings.
            string newName = Path.GetFileName(s.PDFFileName);

            // TOKENIZING
            newName = Token.ParseToken(newName, buffer_scp, s.DateFormatShort, s.DateFormatLong);

            // A name without an extension gets ".pdf": for example, folder "C:\reports" and name
            // "exam" give "C:\reports\exam.pdf".
            out_pdf_filename = Path.Combine(Path.GetDirectoryName(s.PDFFileName), newName);
            if (!Path.HasExtension(out_pdf_filename))
            {
                out_pdf_filename = Path.ChangeExtension(out_pdf_filename, ".pdf");
            }

            // Without overwrite an existing expanded name is kept: CreateNew throws on it.
            var docName = new FileStream(out_pdf_filename, filename_overwrite ? FileMode.Create : FileMode.CreateNew);
            try
            {
                // Goes through the single-record PDF conversion, which writes the document into
                // the open file. The file is closed in every case, so a failed conversion can
                // leave a partial file behind.
                PDFCore.ScpToPDF(buffer_scp, docName, s, customSettingPath);
            }
            finally
            {
                if (docName != null)
                    docName.Close();
            }
        }

        /// <summary>
        /// Convert SCP record to PDF and appending all results in one file and set output stream to file
        /// </summary>
        /// <param name="array_scp">Input list of SCP records</param>
        /// <param name="out_stream">Output stream name</param>
        /// <param name="settings">Settings</param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void ScpToPDF(List<byte[]> array_scp, Stream out_stream, PDFCore.Settings settings, string customSettingPath = null)
        {
            // Multi-record PDF in chunks. Each chunk of up to ten records becomes its own
            // temporary PDF, the chunks are merged, and page footers are added to the merged
            // document. The caller's settings object is changed along the way.
            if (array_scp.Count < 1)
                throw new ArgumentException("List of byte cannot be empty");

            if (array_scp.First().Length == 0)
                throw new ArgumentException("First element is corrupted or empty");

            List<string> files = new List<string>();
            // Chunk documents carry no footer, because their page numbers would restart in every
            // chunk; PrintFooterPagesForSplit adds the footers after the merge.
            settings.PrintFooter = false;
            // Ten records per chunk.
            int maximum_file = 300 / 30;

            List<byte[]> temp = new List<byte[]>();
            // Number of full chunks; 23 records give two full chunks of ten plus a remainder of
            // three.
            int divisione_intera = array_scp.Count / maximum_file;

            // The custom report is printed once: with the first chunk when it goes in front, with
            // the last chunk otherwise.
            bool? reportCustom = settings.ReportCustom;
            // The custom report goes into chunk 0 when it comes first, otherwise into the chunk
            // holding the last record: with 23 records (22 / 10) = 2, the remainder chunk; with 20
            // records (19 / 10) = 1, the last full chunk.
            int customChunk = settings.CustomReportFirstPage == true ? 0 : (array_scp.Count - 1) / maximum_file;

            //split in multiple merge
            for (int k = 0; k < divisione_intera; k++)
            {
                // Every other chunk renders with ReportCustom false, so the report appears only
                // once in the merged file.
                settings.ReportCustom = k == customChunk ? reportCustom : false;
                temp = new List<byte[]>();
                temp.AddRange(array_scp.GetRange(k * maximum_file, maximum_file));
                // A new temporary file per chunk. It is opened for writing, and it is deleted
                // after the merge.
                string file = Path.GetTempFileName();
                using (FileStream f = File.OpenWrite(file))
                {
                    ScpToPDF_internal(temp, f, settings, customSettingPath);
                }
                files.Add(file);
            }

            //manage rest
            int rest_files = array_scp.Count % maximum_file;
            if (rest_files != 0)
            {
                // The remainder chunk has index divisione_intera and gets the report only when
                // that index equals customChunk.
                settings.ReportCustom = divisione_intera == customChunk ? reportCustom : false;
                temp = new List<byte[]>();
                temp.AddRange(array_scp.GetRange(divisione_intera * maximum_file, rest_files));
                string file = Path.GetTempFileName();
                using (FileStream f = File.OpenWrite(file))
                {
                    ScpToPDF_internal(temp, f, settings, customSettingPath);
                }
                files.Add(file);
            }

            //merge all
            string file_to_merge = Path.GetTempFileName();
            // Merges the chunk files in order into another temporary file, then deletes the chunk
            // files.
            Mivoza.Pdf.Utilities.PdfMerger.MergeFiles(file_to_merge, files.ToArray());
            files.ForEach(File.Delete);

            PdfFixedDocument document = new PdfFixedDocument(file_to_merge);

            // Footers are drawn over the merged pages, so page numbers and the total count span
            // all chunks.
            PrintFooterPagesForSplit(array_scp, document, settings, customSettingPath);

            // After saving, the merged temporary file is deleted. The caller's settings come back
            // with PrintFooter false and ReportCustom as set for the last chunk.
            document.Save(out_stream);
            File.Delete(file_to_merge);

        }

        /// <summary>
        /// Convert if possibile multiple scp, in single pdf
        /// </summary>
        /// <param name="array_scp">Input list of SCP records</param>
        /// <param name="out_stream">Output stream name</param>
        /// <param name="settings">Settings</param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        private static void ScpToPDF_internal(List<byte[]> array_scp, Stream out_stream, PDFCore.Settings settings, string customSettingPath = null)
        {

            // Renders one chunk. Every record's rhythm, XYZ rhythm and XYZ average samples are
            // joined end to end per lead, while patient data, settings and layout come from the
            // first record.
            if (array_scp.Count < 1)
                throw new ApplicationException("List of byte cannot be empty");

            byte[] tmpFirstScp = array_scp.First();

            if (tmpFirstScp.Length == 0)
                throw new ApplicationException("First element is corrupted or empty");

            List<LeadSet> leadRawData = new List<LeadSet>();
            List<LeadSet> leadVectorRhythm = new List<LeadSet>();
            List<LeadSet> leadVectorAVG = new List<LeadSet>();
            List<MeasurePoint> measurePoints10s = new List<MeasurePoint>();
            List<PDFCore.Pdf_LeadsData.Spikes> spikesInfo = new List<PDFCore.Pdf_LeadsData.Spikes>();

            /* merge scp lead, need to load lead one by one otherwise can raise out of memory exception due to fragmentation
             * of memory pinned in scp2000 class
             */
            foreach (var oneScp in array_scp)
            {
                // Each record is decoded and disposed inside the loop, so only the extracted lead
                // sets stay in memory.
                using (var scpData = Cyrinor.ECG.SCP2000.SCPDecode(oneScp))
                {
                    var rhythmSet = scpData.SCPFetchRhythmLeadsSet();
                    leadRawData.Add(rhythmSet);
                    measurePoints10s.Add(scpData.HeartRate);
                    // Records without averaged samples add nothing here, so the joined average
                    // holds only the records that have averages, in order.
                    if (scpData.SCPFetchAVGLeadsSet().SamplesCount != 0)
                    {
                        leadVectorAVG.Add(Cyrinor.ECG.SCP2000.SCPDeriveXYZ(scpData.SCPFetchAVGLeadsSet()));
                    }
                    leadVectorRhythm.Add(Cyrinor.ECG.SCP2000.SCPDeriveXYZ(rhythmSet));

                    PDFCore.Pdf_LeadsData.Spikes spike =
                        new PDFCore.Pdf_LeadsData.Spikes(
                            scpData.SCPGetSpikesTime_ms(),
                            scpData.SCPGetSpikesWidth_us(),
                            scpData.SCPGetSpikesCount());
                    spikesInfo.Add(spike);
                }
            }

            /* Reformat data ordering multiple lead in single array
             */
            short[][] leadMerged = null;
            // leadMerged[k] holds lead k of record 0, then of record 1, and so on. With 5000
            // samples and ten records, that is 50000 samples, and record i starts at sample i ×
            // 5000. BlockCopy offsets count bytes, hence the factor 2.
            if (leadRawData.Count != 0)
            {
                int traceSamples = leadRawData[0].SamplesCount;
                int nScp = leadRawData.Count();
                int leadsCount = leadRawData[0].LeadsCount;
                leadMerged = new short[leadsCount][];

                for (int k = 0; k < leadMerged.Length; k++)
                {
                    leadMerged[k] = new short[traceSamples * nScp];
                }

                //copy
                for (int i = 0; i < nScp; i++)
                {
                    for (int k = 0; k < leadMerged.Length; k++)
                    {
                        // All records must have the same number of leads as the first one; mixing
                        // 12-lead and 15-lead records throws.
                        if (leadRawData[i].LeadsCount != leadsCount)
                        {
                            throw new ApplicationException("list of scp file will have same leads count, you cannont mix 12 leads with 15 leads.");
                        }
                        Buffer.BlockCopy(leadRawData[i].Samples[k].LeadData, 0, leadMerged[k], i * traceSamples * 2, traceSamples * 2);
                    }
                }
            }

            /* Reformat data ordering multiple lead in single array
             */
            short[][] leadVectorAVGarray = null;
            // Same joining for the XYZ averages, sized from the first record that had averages.
            if (leadVectorAVG.Count != 0)
            {
                int traceSamples = leadVectorAVG[0].SamplesCount;
                int nScp = leadVectorAVG.Count();
                leadVectorAVGarray = new short[leadVectorAVG[0].LeadsCount][];


                for (int k = 0; k < leadVectorAVGarray.Length; k++)
                {
                    leadVectorAVGarray[k] = new short[traceSamples * nScp];
                }

                //copy
                for (int i = 0; i < nScp; i++)
                {
                    for (int k = 0; k < leadVectorAVGarray.Length; k++)
                    {
                        Buffer.BlockCopy(leadVectorAVG[i].Samples[k].LeadData, 0, leadVectorAVGarray[k], i * traceSamples * 2, traceSamples * 2);
                    }
                }
            }

            /* Reformat data ordering multiple lead in single array
             */
            short[][] leadVectorRhythmArray = null;
            // Same joining for the XYZ rhythm leads, one entry per record.
            if (leadVectorRhythm.Count != 0)
            {
                int traceSamples = leadVectorRhythm[0].SamplesCount;
                int nScp = leadVectorRhythm.Count();
                leadVectorRhythmArray = new short[leadVectorRhythm[0].LeadsCount][];

                for (int k = 0; k < leadVectorRhythmArray.Length; k++)
                {
                    leadVectorRhythmArray[k] = new short[traceSamples * nScp];
                }

                //copy
                for (int i = 0; i < nScp; i++)
                {
                    for (int k = 0; k < leadVectorRhythmArray.Length; k++)
                    {
                        Buffer.BlockCopy(leadVectorRhythm[i].Samples[k].LeadData, 0, leadVectorRhythmArray[k], i * traceSamples * 2, traceSamples * 2);
                    }
                }
            }

            //copy scp raw data
            byte[] test_scp = new byte[tmpFirstScp.Length];
            // The first record's bytes are copied into a separate array before decoding; that copy
            // supplies the settings, patient data and layout of the whole chunk.
            Array.Copy(tmpFirstScp, test_scp, tmpFirstScp.Length);

            PDFCore pdf = new PDFCore();
            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(test_scp))
            {
                // Marks multi-record output before ProcessSettings. The clone keeps false, because
                // NullAndFix does not replace "False", so CheckSettingsParameters applies its
                // multi-record speed limits.
                settings.IsRestOutput = false;

                // Combine data with further settings from settings file
                pdf.ProcessSettings(ref settings, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, settings.LPFilterFreq, settings.FooterString);
                // One acquisition time per record; records without a date leave a null entry.
                pdf.PdfData.ExamDateTime = new DateTime?[array_scp.Count];
                for (int i = 0; i < array_scp.Count; i++)
                {
                    // Each record is decoded again only to read its acquisition time.
                    using (var temp_scp = Cyrinor.ECG.SCP2000.SCPDecode(array_scp[i]))
                    {
                        var tmp_dt = temp_scp.SCPGetDate(SCPDefs.TAGS.ACQUISITION_DATE_TIME);
                        if (tmp_dt.HasValue)
                        {
                            pdf.PdfData.ExamDateTime[i] = tmp_dt.Value;
                        }
                    }
                }
            }
            var factory = Assembly.GetExecutingAssembly();

            Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
            Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
            Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.BoldFont.ToString().Replace('_', '-') + ".ttf");
            Stream fontFooter1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
            PdfUnicodeTrueTypeFont fontHeader = new PdfUnicodeTrueTypeFont(fontBold, 8, true);
            PdfUnicodeTrueTypeFont fontRegular = new PdfUnicodeTrueTypeFont(fontRegular1, 8, true);
            PdfUnicodeTrueTypeFont fontFooter = new PdfUnicodeTrueTypeFont(fontFooter1, 6, true);
            PdfUnicodeTrueTypeFont fontReportCustom = new PdfUnicodeTrueTypeFont(fontRegular2, 35, true);

            // Rhythm leads that the layout uses are replaced with their joined samples, while
            // other leads keep only the first record's samples. Index i of leadMerged matches
            // Samples[i], because both follow the lead order of SCPFetchRhythmLeadsSet.
            for (int i = 0; i < pdf.PdfLeads.Rhythm.LeadsCount; i++)
            {
                if (pdf.PdfLeads.ScpLayout.Leads.Contains(pdf.PdfLeads.Rhythm.Samples[i].LeadID))
                {
                    pdf.PdfLeads.Rhythm.Samples[i] = new SamplesLead(pdf.PdfLeads.ScpLayout.Leads.First(LeadID => LeadID == pdf.PdfLeads.Rhythm.Samples[i].LeadID), leadMerged[i]);
                }
            }

            // The XYZ average and XYZ rhythm sets of the first record keep their lead IDs, and
            // their samples are replaced with the joined arrays.
            if (pdf.PdfLeads.VectorAVG != null)
            {
                for (int i = 0; i < pdf.PdfLeads.VectorAVG.LeadsCount; i++)
                {
                    pdf.PdfLeads.VectorAVG.Samples[i] = new SamplesLead(pdf.PdfLeads.VectorAVG.Samples[i].LeadID, leadVectorAVGarray[i]);
                }
            }

            if (pdf.PdfLeads.VectorRhythm != null)
            {
                for (int i = 0; i < pdf.PdfLeads.VectorRhythm.LeadsCount; i++)
                {
                    pdf.PdfLeads.VectorRhythm.Samples[i] = new SamplesLead(pdf.PdfLeads.VectorRhythm.Samples[i].LeadID, leadVectorRhythmArray[i]);
                }
            }

            // Heart rate of each record in order, for the per-record measures on the multi-record
            // pages.
            pdf.PdfLeads.MeasurePoints10s = measurePoints10s.ToArray();

            // --- reduces fragmentation ---
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // --- reduces fragmentation ---

            PdfFixedDocument document = pdf.PdfSettings.PrintSCPToPDF(pdf.PdfData, pdf.PdfLeads, fontRegular, fontHeader, fontFooter, fontReportCustom);
            if (null != document)
            {
                PdfAFormatter.Save(document, out_stream, PdfAFormat.PdfA3a);
            }

            // --- reduces fragmentation ---
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // --- reduces fragmentation ---

        }

        /// <summary>
        /// Draws a footer on every page of the merged document. Settings and patient data are
        /// processed again from the first record, and the page index i starts at 0 and is passed
        /// with the total page count; three pages give calls with 0, 1 and 2 out of 3.
        /// </summary>
        private static void PrintFooterPagesForSplit(List<byte[]> array_scp, PdfFixedDocument document, Settings settings, string customSettingPath = null)
        {
            int i = 0;
            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(array_scp.First()))
            {
                PDFCore pdf = new PDFCore();
                settings.IsRestOutput = false;

                // Combine data with further settings from settings file
                pdf.ProcessSettings(ref settings, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, settings.LPFilterFreq, settings.FooterString);

                var factory = Assembly.GetExecutingAssembly();

                // Only the size-8 regular font is used below for the footer text. The other fonts
                // are built the same way as in the conversions.
                Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.BoldFont.ToString().Replace('_', '-') + ".ttf");
                Stream fontFooter1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + settings.Font.ToString().Replace('_', '-') + ".ttf");
                PdfUnicodeTrueTypeFont fontHeader = new PdfUnicodeTrueTypeFont(fontBold, 8, true);
                PdfUnicodeTrueTypeFont fontRegular = new PdfUnicodeTrueTypeFont(fontRegular1, 8, true);
                PdfUnicodeTrueTypeFont fontFooter = new PdfUnicodeTrueTypeFont(fontFooter1, 6, true);
                PdfUnicodeTrueTypeFont fontReportCustom = new PdfUnicodeTrueTypeFont(fontRegular2, 35, true);

                // The footer flag is forced back on for this pass. The caller's settings had it
                // switched off while the chunks were rendered. The merged page count already holds
                // the custom report pages, so the footer must not add one for them.
                pdf.PdfSettings.Settings.PrintFooter = true;
                pdf.PdfSettings.Settings.ReportCustom = false;
                foreach (var page in document.Pages)
                {
                    // Every page uses the same custom paper size and drawing area, so the footer
                    // lands at the same position on each page.
                    var paper = new PDFPaperDimension(PDFSettings.CUSTOM_WIDTH_MM, PDFSettings.CUSTOM_HEIGHT_MM);

                    var paperRect = new PDFPaperDimension(PDFSettings.DRAW_SIZE_WIDTH_MM, PDFSettings.DRAW_SIZE_HEIGHT_MM);
                    RectangleF pageRect = pdf.PdfSettings.SetHeaderPrintPageSize(paper, paperRect);
                    pdf.PdfSettings.PrintFooter(page, pageRect, i++, document.Pages.Count, pdf.PdfData, fontRegular);
                    // Each page's graphics are compressed and closed once its footer is drawn.
                    page.Graphics.CompressAndClose();
                }
            }
        }



        /// <summary>
        /// Convert a SCP record into a PDF 
        /// </summary>
        /// <param name="buffer_scp">Source of SCP format to print</param>
        /// <param name="out_pdf">Stream output to create</param>
        /// <param name="s">Settings</param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void ScpToPDF(Byte[] buffer_scp, Stream out_pdf, Settings s, string customSettingPath = null)
        {
            // Single-record PDF. A null settings argument becomes an empty object that the
            // defaults fill. The document is built inside the using block and saved after the
            // record is disposed, and only when an output stream is given.
            PdfFixedDocument document = null;
            if (s == null)
                s = new Settings();

            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(buffer_scp))
            {
                PDFCore pdf = new PDFCore();
                pdf.ProcessSettings(ref s, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, s.LPFilterFreq, s.FooterString);

                var factory = Assembly.GetExecutingAssembly();

                Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
                Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.BoldFont.ToString().Replace('_', '-') + ".ttf");
                Stream fontFooter1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + s.Font.ToString().Replace('_', '-') + ".ttf");
                PdfUnicodeTrueTypeFont fontHeader = new PdfUnicodeTrueTypeFont(fontBold, 8, true);
                PdfUnicodeTrueTypeFont fontRegular = new PdfUnicodeTrueTypeFont(fontRegular1, 8, true);
                PdfUnicodeTrueTypeFont fontFooter = new PdfUnicodeTrueTypeFont(fontFooter1, 6, true);
                PdfUnicodeTrueTypeFont fontReportCustom = new PdfUnicodeTrueTypeFont(fontRegular2, 35, true);

                document = pdf.PdfSettings.PrintSCPToPDF(pdf.PdfData, pdf.PdfLeads, fontRegular, fontHeader, fontFooter, fontReportCustom);
            }
            if (out_pdf != null)
            {
                PdfAFormatter.Save(document, out_pdf, PdfAFormat.PdfA3a);
            }
        }

        /// <summary>
        /// Convert SCP record information to PDF document Settings
        /// </summary>
        /// <param name="SCPPrintoutInfo">SCP printout information</param>
        private Settings GetSCPSettings(Cyrinor.ECG.SCP2000.PrintoutInfo SCPPrintoutInfo)
        {
            // Settings stored in the SCP record. Only fields that the record actually holds are
            // set, and the rest stay null, so CopyFrom leaves the matching caller values in place.
            if (null == SCPPrintoutInfo) return null;

            Settings s = new Settings();
            
            SCPDefs.LEAD?[] rlead = new SCPDefs.LEAD?[] { SCPDefs.LEAD.II, SCPDefs.LEAD.V1, SCPDefs.LEAD.V5 };
            bool no_rhy_lead = false;

            // Gain and speed numbers are cast straight to the enums: a speed of 25 becomes
            // speed25mms, and an unlisted number reaches CheckSettingsParameters, which rejects
            // it.
            if (SCPPrintoutInfo.Gain_mmmV != null)
                s.Gain = (PrintGain)SCPPrintoutInfo.Gain_mmmV;

            if (SCPPrintoutInfo.Speed_mms != null)
                s.Speed = (PrintSpeed)SCPPrintoutInfo.Speed_mms;

            if (SCPPrintoutInfo.LeadOrder != null)
                s.StandardLeadOrder = (bool)SCPPrintoutInfo.LeadOrder;

            if (null != SCPPrintoutInfo.LPFlt_Hz)
            {
                var ll = SCPPrintoutInfo.LPFlt_Hz;
                // 0xffff in the record means no low-pass filter; any other number is cast to
                // LPPrint, so 40 becomes LP40Hz.
                if (null == ll || ll == 0xffff)
                {
                    s.LPFilterFreq = LPPrint.LPOff;
                }
                else
                    s.LPFilterFreq = (LPPrint)SCPPrintoutInfo.LPFlt_Hz;
            }
            
            // If any rhythm lead is stored, the whole three-entry array replaces the setting, and
            // the positions not stored keep II, V1, V5; only RhyLead2 = V2 gives II, V2, V5.
            if (SCPPrintoutInfo.RhyLead1 != null)
            {
                rlead[0] = SCPPrintoutInfo.RhyLead1.Value;
                no_rhy_lead = true;
            }
            if (SCPPrintoutInfo.RhyLead2 != null)
            {
                rlead[1] = SCPPrintoutInfo.RhyLead2.Value;
                no_rhy_lead = true;
            }
            if (SCPPrintoutInfo.RhyLead3 != null)
            {
                rlead[2] = SCPPrintoutInfo.RhyLead3.Value;
                no_rhy_lead = true;
            }

            if (null != SCPPrintoutInfo.Layout)
            {
                // The record holds the layout name as text. Any LeadView member name, alias or
                // not, parses, and an unknown name throws ArgumentException.
                s.LayoutName = (PDFCore.LeadView)(System.Enum.Parse(typeof(PDFCore.LeadView), SCPPrintoutInfo.Layout));
            }

            if (no_rhy_lead) s.RhythmLead = rlead;
            // The filter type is converted with Convert.ToBoolean, so any nonzero number turns
            // smoothing on.
            s.SmoothingFilter = Convert.ToBoolean(SCPPrintoutInfo.LPFlt_Type);
            return s;
        }

        /// <summary>
        /// Get localized strings from resources
        /// </summary>
        /// <param name="stringHeader">token of string to localize</param>
        /// <param name="defaultString">defaultString string to return if not loc string is found</param>
        /// <param name="culture">Culture of localized string</param>
        /// <returns>Null or zero or localized string</returns>
        public static string GetLocalizedString(StringtoLocalize stringHeader, string defaultString, System.Globalization.CultureInfo culture = null)
        {
            // Falls back to defaultString when the resource is missing or empty.
            string ret = Settings.DefaultLocalizer(stringHeader, culture);
            if (null == ret || ret == string.Empty) return defaultString;
            return ret;
        }

        #region Support method

        /// <summary>
        /// Parse a token
        /// </summary>
        /// <param name="sToken"></param>
        /// <param name="buffer_scp"></param>
        /// <returns></returns>
        public static string ParseToken(string sToken, byte[] buffer_scp)
        {
            // Uses fixed date formats equal to the LoadDefault defaults, with no Settings object
            // involved.
            return Token.ParseToken(sToken, buffer_scp, "yyyyMMdd", "yyyyMMddHHmmss");
        }

        /// <summary>
        /// Print a PDF file from a SCP record file
        /// </summary>
        /// <param name="array_scp">Big raw buffer of scp</param>
        /// <param name="settings">Parameter for pdf</param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void ScpToPrint(List<byte[]> array_scp, PDFCore.Settings settings, string customSettingPath = null)
        {
            // Prints several records as one job. Their leads are decoded and joined as in the
            // multi-record PDF path, and the first record supplies settings, patient data and
            // layout.
            List<LeadSet> leadRawData = new List<LeadSet>();
            List<LeadSet> leadVectorRhythm = new List<LeadSet>();
            List<LeadSet> leadVectorAVG = new List<LeadSet>();
            List<MeasurePoint> measurePoints10s = new List<MeasurePoint>();
            List<PDFCore.Pdf_LeadsData.Spikes> spikesInfo = new List<PDFCore.Pdf_LeadsData.Spikes>();

            /* merge scp lead, need to load lead one by one otherwise can raise out of memory exception due to fragmentation
             * of memory pinned in scp2000 class
             */
            foreach (var oneScp in array_scp)
            {
                using (var scpData = Cyrinor.ECG.SCP2000.SCPDecode(oneScp))
                {
                    var rhythmSet = scpData.SCPFetchRhythmLeadsSet();
                    leadRawData.Add(rhythmSet);
                    measurePoints10s.Add(scpData.HeartRate);
                    if (scpData.SCPFetchAVGLeadsSet().SamplesCount != 0)
                    {
                        leadVectorAVG.Add(Cyrinor.ECG.SCP2000.SCPDeriveXYZ(scpData.SCPFetchAVGLeadsSet()));
                    }
                    leadVectorRhythm.Add(Cyrinor.ECG.SCP2000.SCPDeriveXYZ(rhythmSet));

                    PDFCore.Pdf_LeadsData.Spikes spike =
                        new PDFCore.Pdf_LeadsData.Spikes(
                            scpData.SCPGetSpikesTime_ms(),
                            scpData.SCPGetSpikesWidth_us(),
                            scpData.SCPGetSpikesCount());
                    spikesInfo.Add(spike);
                }
            }

            /* Reformat data ordering multiple lead in single array
             */
            short[][] leadMerged = null;
            if (leadRawData.Count != 0)
            {
                int traceSamples = leadRawData[0].SamplesCount;
                int nScp = leadRawData.Count();
                int leadsCount = leadRawData[0].LeadsCount;
                leadMerged = new short[leadsCount][];

                for (int k = 0; k < leadMerged.Length; k++)
                {
                    leadMerged[k] = new short[traceSamples * nScp];
                }

                //copy
                for (int i = 0; i < nScp; i++)
                {
                    for (int k = 0; k < leadMerged.Length; k++)
                    {
                        Buffer.BlockCopy(leadRawData[i].Samples[k].LeadData, 0, leadMerged[k], i * traceSamples * 2, traceSamples * 2);
                    }
                }
            }

            /* Reformat data ordering multiple lead in single array
             */
            short[][] leadVectorAVGarray = null;
            if (leadVectorAVG.Count != 0)
            {
                int traceSamples = leadVectorAVG[0].SamplesCount;
                int nScp = leadVectorAVG.Count();
                leadVectorAVGarray = new short[leadVectorAVG[0].LeadsCount][];


                for (int k = 0; k < leadVectorAVGarray.Length; k++)
                {
                    leadVectorAVGarray[k] = new short[traceSamples * nScp];
                }

                //copy
                for (int i = 0; i < nScp; i++)
                {
                    for (int k = 0; k < leadVectorAVGarray.Length; k++)
                    {
                        Buffer.BlockCopy(leadVectorAVG[i].Samples[k].LeadData, 0, leadVectorAVGarray[k], i * traceSamples * 2, traceSamples * 2);
                    }
                }
            }

            /* Reformat data ordering multiple lead in single array
             */
            short[][] leadVectorRhythmArray = null;
            if (leadVectorRhythm.Count != 0)
            {
                int traceSamples = leadVectorRhythm[0].SamplesCount;
                int nScp = leadVectorRhythm.Count();
                leadVectorRhythmArray = new short[leadVectorRhythm[0].LeadsCount][];

                for (int k = 0; k < leadVectorRhythmArray.Length; k++)
                {
                    leadVectorRhythmArray[k] = new short[traceSamples * nScp];
                }

                //copy
                for (int i = 0; i < nScp; i++)
                {
                    for (int k = 0; k < leadVectorRhythmArray.Length; k++)
                    {
                        Buffer.BlockCopy(leadVectorRhythm[i].Samples[k].LeadData, 0, leadVectorRhythmArray[k], i * traceSamples * 2, traceSamples * 2);
                    }
                }
            }

            // The first record decides the settings, patient data and layout of the whole print
            // job.
            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(array_scp[0]))
            {
                PDFCore pdf = new PDFCore();
                pdf.Print = new PDFPrint();

                // Combine data with further settings from settings file
                pdf.ProcessSettings(ref settings, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, settings.LPFilterFreq, settings.FooterString);

                // A configured printer name replaces the default printer; otherwise DoPrint prints
                // without a status dialog.
                if (!String.IsNullOrEmpty(pdf.PdfSettings.Settings.WindowsPrinterName))
                {
                    pdf.Print.PrintDoc.PrinterSettings.PrinterName = pdf.PdfSettings.Settings.WindowsPrinterName;
                }

                // Builds the page queue: report first when requested, then one rest page, plus a
                // second one at 50 mm/s unless the layout is _1x1, then the median page, and
                // finally the report when it goes last. With report last, rest page on, 50 mm/s,
                // 3x4 and median on, the queue is REST, REST, AVG, REPORT.
                if (settings.ReportCustom == true)
                {
                    if (settings.CustomReportFirstPage == true)
                    {
                        pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REPORT);
                    }
                }

                if (settings.DrawRestPage == true)
                {
                    pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REST);

                    if (settings.Speed == PrintSpeed.speed50mms)
                    {
                        if (settings.LayoutName != LeadView._1x1)
                        {
                            pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REST);
                        }
                    }
                }

                if (settings.AttachMedianPage == true)
                {
                    pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.AVG);
                }

                if (settings.ReportCustom == true)
                {
                    if (settings.CustomReportFirstPage == false)
                    {
                        pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REPORT);
                    }
                }


                // Without the rest page, the queue is reset to a single report page, even when the
                // custom report is off.
                if (settings.DrawRestPage == false)
                {
                    pdf.Print.PrintQueue.Clear();
                    pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REPORT);
                }

                // Total pages equal the queue length before printing starts.
                pdf.Print.DocumentPages = pdf.Print.PrintQueue.Count;
                pdf.DoPrint();
            }
        }

        /// <summary>
        /// Print a PDF file from a SCP record file
        /// </summary>
        /// <param name="in_scp"> File path SCP file </param>
        /// <param name="s"> Parameters for PDF printout </param>
        /// <param name="customSettingPath">Specifies any custom path of configuration file</param>
        public static void ScpToPrint(Stream in_scp, Settings s, string customSettingPath = null)
        {
            //convert stream resource to byte []
            byte[] data = null;
            using (var ms = new System.IO.MemoryStream())
            {
                in_scp.CopyTo(ms);
                data = ms.GetBuffer();
            }

            using (var scp_file = Cyrinor.ECG.SCP2000.SCPDecode(data))
            {
                // Single-record print. The queue is built from the processed settings in
                // PdfSettings.Settings, not from the caller's object.
                PDFCore pdf = new PDFCore();
                pdf.Print = new PDFPrint();
                pdf.ProcessSettings(ref s, customSettingPath, scp_file);
                pdf.PatientDataToPdf(scp_file, s.LPFilterFreq, s.FooterString);

                if (!String.IsNullOrEmpty(pdf.PdfSettings.Settings.WindowsPrinterName))
                {
                    pdf.Print.PrintDoc.PrinterSettings.PrinterName = pdf.PdfSettings.Settings.WindowsPrinterName;
                }

                if (pdf.PdfSettings.Settings.ReportCustom == true)
                {
                    if (pdf.PdfSettings.Settings.CustomReportFirstPage == true)
                    {
                        pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REPORT);
                    }
                }

                // Unlike the multi-record version, this adds the second rest page at 50 mm/s for
                // every layout, including _1x1.
                if (pdf.PdfSettings.Settings.DrawRestPage == true)
                {
                    pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REST);

                    if (pdf.PdfSettings.Settings.Speed == PrintSpeed.speed50mms)
                    {
                        pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REST);
                    }
                }

                if (pdf.PdfSettings.Settings.AttachMedianPage == true)
                {
                    pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.AVG);
                }

                if (pdf.PdfSettings.Settings.ReportCustom == true)
                {
                    if (pdf.PdfSettings.Settings.CustomReportFirstPage == false)
                    {
                        pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REPORT);
                    }
                }

                // Without the rest page, only a report page is printed.
                if (pdf.PdfSettings.Settings.DrawRestPage == false)
                {
                    pdf.Print.PrintQueue.Clear();
                    pdf.Print.PrintQueue.Enqueue(PDFPrint.PRINT_JOB_TYPE.REPORT);
                }

                pdf.Print.DocumentPages = pdf.Print.PrintQueue.Count;
                pdf.DoPrint();
            }
        }

        /// <summary>
        /// Handle the print event
        /// </summary>
        private void DoPrint()
        {
            // Wires PrintPage to the print document and starts the job. Any failure, including one
            // raised while pages are drawn, is rethrown as a PDFException with code PrinterError
            // and the original as inner exception.
            try
            {
                Print.PrintDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintPage);

                // With no printer name set, StandardPrintController prints without showing a
                // progress dialog.
                if (String.IsNullOrEmpty(Print.PrintDoc.PrinterSettings.PrinterName))
                {
                    var printController = new System.Drawing.Printing.StandardPrintController();
                    Print.PrintDoc.PrintController = printController;
                }
                // Copies are CopiesNumber plus one: 0 prints one copy, 2 prints three.
                var m = (short)PdfSettings.Settings.CopiesNumber + 1;
                Print.PrintDoc.PrinterSettings.Copies = (short)m;
                Print.PrintAVGAttachment = false;

                // The first page is portrait only when it is the report page; an empty queue or an
                // ECG page starts in landscape.
                if (Print.PrintQueue.Count() == 0 || ((int)Print.PrintQueue.First() != (int)PDFPrint.PRINT_JOB_TYPE.REPORT))
                {
                    Print.PrintDoc.DefaultPageSettings.Landscape = true;
                }
                else
                {
                    Print.PrintDoc.DefaultPageSettings.Landscape = false;
                }

                Print.PrintDoc.Print();
            }
            catch (System.Exception ee)
            {
                throw new PDFCore.PDFException(ee.Message, PDFExceptionCode.PrinterError, ee);
            }
        }


        /// <summary>
        /// Get font resources
        /// </summary>
        /// <returns></returns>
        public static Font FontNew()
        {
            var fnt = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "resources/fonts/#Noto Sans");

            return null;
        }

        /// <summary>
        /// Get font resources
        /// </summary>
        /// <param name="streamFont"></param>
        /// <param name="size"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Font LoadFontFamilyNew2(Stream streamFont, int size, FontStyle style)
        {
            // Copies the font stream into unmanaged memory, adds it to a PrivateFontCollection,
            // closes the stream, and builds a Font from the first family in the collection.
            var dataPointer = Marshal.AllocCoTaskMem((int)streamFont.Length);
            var data = new byte[streamFont.Length];
            streamFont.Read(data, 0, (int)streamFont.Length);
            Marshal.Copy(data, 0, dataPointer, (int)streamFont.Length);

            var privateFonts = new PrivateFontCollection();
            privateFonts.AddMemoryFont(dataPointer, (int)streamFont.Length);

            streamFont.Close();
            return new Font(privateFonts.Families[0], size, style);
        }
        /// <summary>
        /// Get font resources
        /// </summary>
        /// <param name="streamFont"></param>
        /// <param name="size"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Font LoadFontFamilyNew(Stream streamFont, int size, FontStyle style)
        {
            // Copies the font bytes into unmanaged memory, adds them to a PrivateFontCollection
            // and also registers them with GDI through AddFontMemResourceEx. The Font is built
            // from the first family of the collection.
            byte[] fr = new byte[streamFont.Length];
            streamFont.Read(fr, 0, fr.Length);
            IntPtr fontPtr = Marshal.AllocCoTaskMem(fr.Length);
            Marshal.Copy(fr, 0, fontPtr, fr.Length);
            uint cFonts = 0;

            PrivateFontCollection collection = new PrivateFontCollection();
            collection.AddMemoryFont(fontPtr, fr.Length);

            AddFontMemResourceEx(fontPtr, (uint)fr.Length, IntPtr.Zero, ref cFonts);
            return new Font(collection.Families[0], size, style);
        }

        /// <summary>
        /// Get font resources
        /// </summary>
        /// <param name="streamFont"></param>
        /// <param name="size"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static unsafe Font LoadFontFamily(Stream streamFont, int size, FontStyle style)
        {
            // Reads the whole stream and closes it. The byte array stays pinned only while
            // AddMemoryFont runs, and the first family of the collection builds the Font.
            byte[] fr = new byte[streamFont.Length];
            streamFont.Read(fr, 0, (int)streamFont.Length);
            streamFont.Close();

            PrivateFontCollection collection = new PrivateFontCollection();
            fixed (Byte* pFontData = fr)
            {
                collection.AddMemoryFont((System.IntPtr)pFontData, fr.Length);
            }
            return new Font(collection.Families[0], size, style);
        }

        /// <summary>
        /// Get font resources
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static FontFamily LoadFontFamily(string fileName)
        {
            // Loads a font file from disk and returns the first family it contains.
            var pfc = new PrivateFontCollection();
            pfc.AddFontFile(fileName);
            return pfc.Families[0];
        }
        /// <summary>
        ///  Get font resources
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static FontFamily LoadFontFamily(Stream stream)
        {
            // Reads the whole stream into a byte array and hands it to the byte-array overload;
            // the stream is left open.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return LoadFontFamily(bytes);
        }

        /// <summary>
        /// Get font resources
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static FontFamily LoadFontFamily(byte[] buffer)
        {
            // Pins the buffer so its address stays fixed during AddMemoryFont, and releases the
            // pin in finally even when adding fails.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var ptr = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);
                var pfc = new PrivateFontCollection();
                pfc.AddMemoryFont(ptr, buffer.Length);
                return pfc.Families[0];
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Manage print page event of a printer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"> Args </param>
        public void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Called once per printed page. An empty queue ends the job at once.
            if (Print.PrintQueue.Count == 0)
            {
                e.HasMorePages = false;
                return;
            }

            var factory = Assembly.GetExecutingAssembly();

            // The font resource streams are opened and closed without being used; the page is
            // drawn with GDI Arial fonts. The header font is regular Arial 8 and the body font
            // bold Arial 8.
            Stream fontRegular1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + PdfSettings.Settings.Font.ToString().Replace('_', '-') + ".ttf");
            Stream fontRegular2 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + PdfSettings.Settings.Font.ToString().Replace('_', '-') + ".ttf");
            Stream fontBold = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + PdfSettings.Settings.BoldFont.ToString().Replace('_', '-') + ".ttf");
            Stream fontFooter1 = factory.GetManifestResourceStream(RES_ROOT_PATH + "fonts." + PdfSettings.Settings.Font.ToString().Replace('_', '-') + ".ttf");
            Font fontHeader = new System.Drawing.Font("Arial", 8F, FontStyle.Regular);
            Font fontRegular = new System.Drawing.Font("Arial", 8F, FontStyle.Bold);
            Font fontFooter = new System.Drawing.Font("Arial", 6F, FontStyle.Regular);
            Font fontReportCustom = new System.Drawing.Font("Arial", 35F, FontStyle.Regular);

            if (fontRegular1 != null)
            {
                fontRegular1.Close();
                fontRegular1.Dispose();
            }

            if (fontRegular2 != null)
            {
                fontRegular2.Close();
                fontRegular2.Dispose();
            }

            if (fontBold != null)
            {
                fontBold.Close();
                fontBold.Dispose();
            }

            if (fontFooter1 != null)
            {
                fontFooter1.Close();
                fontFooter1.Dispose();
            }
            // Prepares the page for the print job, and the page number is increased before the
            // page content is drawn.
            PdfSettings.PrintSCPToPrint(e, Print, PdfData, PdfLeads);

            Print.CurrentPageNumber++;

            // Removes the next job and draws it: REPORT is the custom report, AVG the median page,
            // REST or any other value the ECG page.
            switch (Print.PrintQueue.Dequeue())
            {
                case PDFPrint.PRINT_JOB_TYPE.REPORT:
                    PdfSettings.PrintCustomReport(e.Graphics, PdfData, Print, fontHeader);
                    break;
                case PDFPrint.PRINT_JOB_TYPE.AVG:
                    PdfSettings.PrintAVG(e.Graphics, PdfLeads, 10, fontHeader, fontRegular, fontFooter, fontReportCustom, PdfData, Print, Print.CurrentPageNumber);
                    break;
                case PDFPrint.PRINT_JOB_TYPE.REST:
                default:
                    PdfSettings.PrintPage(e.Graphics, PdfLeads, PdfData, fontHeader, fontRegular, fontFooter, fontReportCustom, Print, PdfSettings.CheckSmoothingFilter(), Print.CurrentPageNumber);
                    break;

            }


            // Sets the next page's orientation from the job now at the front of the queue,
            // portrait only for REPORT, and asks for another page while jobs remain.
            if (Print.PrintQueue.Count != 0) // has page
            {
                if ((int)Print.PrintQueue.First() == (int)PDFPrint.PRINT_JOB_TYPE.REPORT)
                {
                    e.PageSettings.Landscape = false;
                }
                else
                {
                    e.PageSettings.Landscape = true;
                }
                e.HasMorePages = true;
            }
            else
            {
                e.HasMorePages = false;
            }
        }
        #endregion

        #endregion

    }
}
