namespace Cyrinor.plugin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.Globalization;
    using Cyrinor.ECG.SCPDefs;

    /// <summary>
    /// Bit flags, so a plug-in can declare both GET and SEND by combining them; test with a bitwise
    /// AND rather than equality.
    /// </summary>
    [Flags]
    public enum INTERFACE : Int32
    {
        GET = 0x01 << 0,  // 0x001
        SEND = 0x01 << 1, // 0x002
        ExtensionSCP = GET | SEND,  // web worklist: gets orders, sends SCP records
        EXPORTGDT = GET | SEND,     // GDT exchange: gets requests, sends results
    }

    /// <summary>
    /// Error categories for plug-in failures; the order sets the underlying values, so add new
    /// codes at the end.
    /// </summary>
    public enum PluginExceptionCode
    {
        FileNotFound,
        DirectoryNotFound,
        DirectoryDenied,
        UncompatibleFileFormat,
        UncompatibleSettings,
        GenericError,

        // Names the plug-ins use for the codes above (same values, so the host's
        // "touchplugmanager." + code texts cover them).
        FILE_NOT_FOUND = FileNotFound,
        DIRECTORY_NOT_FOUND = DirectoryNotFound,
        FILE_WRITE_PROTECTED = DirectoryDenied,
        FILE_FORMAT = UncompatibleFileFormat,
        GENERIC_ERROR = GenericError,
        GENERIC = GenericError,
    }

    /// <summary>
    /// PrinterSettings 
    /// </summary>
    public class PrinterSettings
    {
        public enum GRID
        {
            /// <summary>
            /// Empty
            /// </summary>
            EMPTY = 0,

            /// <summary>
            /// Semi
            /// </summary>
            SEMI = 1,

            /// <summary>
            /// Full
            /// </summary>
            FULL = 2
        }

        /// <summary>
        /// The values are the paper speed in millimetres per second, so the enum can be cast to an
        /// integer and used directly.
        /// </summary>
        public enum RATE_PRINT
        {
            /// <summary>
            /// 25 mm
            /// </summary>
            R_25 = 25,

            /// <summary>
            /// 50 mm
            /// </summary>
            R_50 = 50
        }

        /// <summary>
        /// The values are the gain in millimetres per millivolt, usable directly after a cast to an
        /// integer.
        /// </summary>
        public enum GAIN
        {
            /// <summary>
            /// 5
            /// </summary>
            G_5 = 5,

            /// <summary>
            /// 10
            /// </summary>
            G_10 = 10,

            /// <summary>
            /// 20
            /// </summary>
            G_20 = 20
        }

        /// <summary>
        /// The values are not sequential and VIEW_1X1 sits between others, so code that persists or
        /// compares views must use the numbers rather than declaration order.
        /// </summary>
        public enum LEADS_VIEW
        {
            VIEW_3X1_1 = 0,
            VIEW_3X1_2 = 3,
            VIEW_3X1_3 = 6,
            VIEW_3X1_4 = 9,
            VIEW_3X1_5 = 12,
            VIEW_12X1 = 120,
            VIEW_15X1 = 15,
            VIEW_6X2 = 24,
            VIEW_3X1 = 31,
            /// <summary>
            /// 3 X 4 con ritmo 0
            /// </summary>
            VIEW_3X4P0 = 36,

            /// <summary>
            /// 3 X 4 con ritmo 1
            /// </summary>
            VIEW_3X4P1 = 37,

            /// <summary>
            /// 3 X 4 con ritmo 3
            /// </summary>
            VIEW_3X4P3 = 38,

            /// <summary>
            /// 3 X 5 con ritmo 0
            /// </summary>
            VIEW_3X5P0 = 39,

            /// <summary>
            /// 3 X 5 con ritmo 1
            /// </summary>
            VIEW_3X5P1 = 40,

            /// <summary>
            /// 3 X 5 con ritmo 3
            /// </summary>
            VIEW_3X5P3 = 41,
            VIEW_6P6 = 48,
            VIEW_6X3 = 49,
            VIEW_1X1 = 1,
            VIEW_12COMPLEX = 100,

            // Names the GDT plug-in uses for these views: n_COL is n columns; plain, AUTO and
            // HR_AVG_DIFF_AUTO are the layouts with 0, 1 and 3 rhythm leads; HR_AVG_DIFF_AUTO alone
            // is the averaged complexes.
            LEADS_1 = VIEW_1X1,
            LEADS_12 = VIEW_12X1,
            LEADS_4_COL = VIEW_3X4P0,
            LEADS_4_AUTO_COL = VIEW_3X4P1,
            HR_AVG_DIFF_AUTO_4_COL = VIEW_3X4P3,
            LEADS_5_COL = VIEW_3X5P0,
            LEADS_5_AUTO_COL = VIEW_3X5P1,
            HR_AVG_DIFF_AUTO_5_COL = VIEW_3X5P3,
            LEADS_6_COL = VIEW_6X2,
            LEADS_6_COL_ALT = VIEW_6P6,
            HR_AVG_DIFF_AUTO_6_COL = VIEW_6X3,
            HR_AVG_DIFF_AUTO_15_COL = VIEW_15X1,
            HR_AVG_DIFF_AUTO = VIEW_12COMPLEX,
            // Values not given by the code (no such view here): next free values.
            LEADS_1_FOUR_CH = 121,
            LEADS_1B_F = 122,
            LEADS_3_COL = 123,
            LEADS_3_AUTO_COL = 124,
            HR_AVG_DIFF_AUTO_3_COL = 125,
            HR_AVG_DIFF_AUTO_12_COL = 126,
        }

        /// <summary>
        /// Part of LEAD_ORDER
        /// </summary>
        public enum LEADS_ORDER
        {
            STANDARD = 0,
            CABRERA = 1,
            STANDARD_ORDER = STANDARD,
        }

        /// <summary>
        /// LPFFreq
        /// </summary>
        public enum LPFreq
        {
            /// <summary>
            /// 150 Hz
            /// </summary>
            lpfreq150Hz = 150,

            /// <summary>
            /// 40 Hz
            /// </summary>
            lpfreq40Hz = 40,

            /// <summary>
            /// 25 Hz
            /// </summary>
            lpfreq25Hz = 25,

            /// <summary>
            /// Filter disable
            /// </summary>
            lpfreqOff = 0,
        }

        /// <summary>
        /// Only Grid carries an inline comment, but each public field here is read by plug-ins as
        /// print configuration, so renaming one changes the shared contract.
        /// </summary>
        public GRID Grid;       //Get/set print grid
        public RATE_PRINT Speed;
        public GAIN Gain;
        public LEADS_VIEW View;
        public Int16 CopiesNumber;
        /// <summary>
        /// Array of leads used for the rhythm strip; layouts with more rhythm rows read more
        /// entries.
        /// </summary>
        public LEAD[] RhythmLead;
        public String FooterString;

        /// <summary>
        /// Get or set the leads order; Standard or Cabrera.
        /// </summary>
        public LEADS_ORDER LeadsOrder;

        /// <summary>
        /// Get or set the LowPass filter.
        /// </summary>
        public LPFreq LPFilterFreq;

        /// <summary>
        /// Tell if show or not Patient Accession Number in the report.
        /// </summary>
        public Boolean ShowAccessionNumber;

        /// <summary>
        /// Tell if show or not Patient Race.
        /// </summary>
        public Boolean ShowRace;

        /// <summary>
        /// Tell if show or not QTc(B)
        /// </summary>
        public Boolean ShowQTcB;

        /// <summary>
        /// Tell if show or not QTc(F)
        /// </summary>
        public Boolean ShowQTcF;

        /// <summary>
        /// Tell if show or not interpretation in the report
        /// </summary>
        public Boolean ShowInterp;

        /// <summary>
        /// Tell if show report status or not
        /// </summary>
        public Boolean ShowReportStatus;

        /// <summary>
        /// Tell if show or not patient measurement matrix in the report.
        /// </summary>
        public Boolean AttachMeasurementMatrix;

        /// <summary>
        /// Tell if show or not the Median page in the report
        /// </summary>
        public Boolean AttachMedianPage;

        /// <summary>
        /// Get or set the 1mm grid color
        /// </summary>
        public Color ColorGrid1mm;

        /// <summary>
        /// Get or set the 5mm grid color
        /// </summary>
        public Color ColorGrid5mm;

        /// <summary>
        /// Tell if show seconds in timestamp or not in the report.
        /// </summary>
        public Boolean ShowSecondsInTimestamp;

        /// <summary>
        /// Tell if remove or not empty fields in the report.
        /// </summary>
        public Boolean RemoveEmptyFields;
    }

    /// <summary>
    /// Contract every add-on exports; the manager collects all implementations through ImportMany.
    /// </summary>
    public interface ITouchPlug
    {
        /// <summary>
        /// The host checks this against GET and SEND to decide whether to call Get, Send or both.
        /// </summary>
        INTERFACE Interface { get; }

        String Name { get; }

        String Description { get; }

        String Version { get; }

        /// <summary>
        /// Type of the fields object the plug-in works with, exposed so the host can inspect it by
        /// reflection.
        /// </summary>
        Type FieldsType { get; }

        List<IPluginContext> Get();

        void Send(IPluginContext scp);

        /// <summary>
        /// The host sets this so the plug-in can translate its labels through the host's lookup.
        /// </summary>
        LocalizationHandler LocalizationLookupHandler { get; set; }

        SETTINGS Settings { get; set; }

        IPluginContext Context { get; }

        Xamarin.Forms.View UserControl { get; }
    }

    /// <summary>
    /// InheritedExport makes every implementer of IHost, including TouchPlugManager, an MEF export
    /// without its own attribute.
    /// </summary>
    [InheritedExport]
    public interface IHost
    {
        String Version { get; }
    }

    public interface IPluginContext
    {
        byte[] scp { get; set; }
    }

    /// <summary>
    /// Takes a key and returns the translated text supplied by the host.
    /// </summary>
    public delegate String LocalizationHandler(String type);

    /// <summary>
    /// Holds a generic Settings
    /// </summary>
    public struct SETTINGS
    {
        /// <summary>
        /// Connectivity to external Systems
        /// </summary>
        public enum CONNECTIVITY
        {
            /// <summary>
            /// Plugin for standard connectivity e.g. serial comm port, USB drive, etc.
            /// </summary>
            STANDARD = 0,

            /// <summary>
            /// Plugin for DICOM connectivity
            /// </summary>
            DICOM = 1,

            /// <summary>
            /// Plugin for HTTP connectivity (web worklist server)
            /// </summary>
            http = 2,

            /// <summary>
            /// No connectivity
            /// </summary>
            NONE = 3,
        }

        /// <summary>Connectivity to external Systems</summary>
        public CONNECTIVITY Connectivity;

        /// <summary>Parameters that can change with the type of device</summary>
        public Dictionary<String, String> Parameters;

        /// <summary>Translation</summary>
        public Dictionary<String, String> Translation;

        /// <summary>Printer settings</summary>
        public PrinterSettings Printer;

        /// <summary>Cart number: if &lt; 0: disabled</summary>
        public Int32 Cart;

        /// <summary>List of Department Ids that have been configured</summary>
        public List<Int32> DepartmentIdList;

        /// <summary>
        /// Culture passed to plug-ins for formatting; being a struct field it can be null when
        /// SETTINGS is default-constructed.
        /// </summary>
        public CultureInfo CultureInfo;
    }
}
