/*
 * Keeps every application setting as static state and moves it between three places:
 * ConfigurationManager.AppSettings and the stored preferences read by Load, the properties the
 * rest of the app reads, and the settings page controls that Save copies back before SaveToDefault
 * persists them. Most fields keep only their initial defaults until Load replaces them, so
 * LoadAsync has to finish before other members are relied on. Setting SampleResolution recomputes
 * the sample time and rebuilds the display, progress bar, print and PDF dimension sets, so every
 * sample count follows it. Plugin parameters sit in one flat key/value dictionary that is
 * translated to and from each plugin's SETTINGS. Device option bits, intent bundles and storage
 * folders are resolved here too.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using Xamarin.Forms;
using NLog;
using NLog.Config;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Globalization;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Mono.Data.Sqlite;
using System.Text;
using Cyrinor.plugin;
using Cyrinor.ECG;
using Cyrinor.HDplus.Manager;
using Cyrinor.HDplus.Manager.Config;
using Cyrinor.HDplus.Manager.Sample;
using Cyrinor.Localization;
using Cyrinor.Properties;
using Cyrinor.database;
using Cyrinor.PDF;

namespace Cyrinor
{

    /// <summary>
    /// Only the four dimension sets are guarded by locks; every other field is read and written
    /// without synchronization. LoadAsync runs Load on a thread-pool thread, so callers need to
    /// await it before reading settings that Load fills in.
    /// </summary>
    public static class SettingsCore
    {

        #region Constant
        /// <summary>
        /// Shared logger for the whole class; CheckSendStatistics replaces this reference after it
        /// changes the NLog rules, so the field is not readonly.
        /// </summary>
        private static Logger myLogger = LogManager.GetLogger("default");
        /// <summary>
        /// Fallback returned by CompanySoftware and CompanyCopyright when the calling assembly
        /// carries no matching attribute.
        /// </summary>
        private const string CYRINOR_COMPANY = "Cyrinor S.p.A.";
        /// <summary>
        /// Fallback returned by SoftwareName and VersionSoftware when the attribute lookup throws.
        /// </summary>
        private const string TOUCHECG_VERSION = "PREVIEW";
        /// <summary>
        /// Initial root folder name, already ending in a slash; Load replaces dirRootDocuments with
        /// DIR_ROOT_DOCUMENTS and CheckPath inserts it between the storage folder and every
        /// relative path.
        /// </summary>
        private const string APPNAME = "touchECG/";
        /// <summary>
        /// Sample period in milliseconds used for every resolution other than the 500 one; see the
        /// SampleResolution setter.
        /// </summary>
        private const short SAMPLE_ONE_MS = 1;
        /// <summary>
        /// Sample period in milliseconds for the 500 resolution, which is also the initial value of
        /// sampletime.
        /// </summary>
        private const short SAMPLE_TWO_MS = 2;
        /// <summary>
        /// Asset folder of the simple UI set; Load also uses the same relative name to look for
        /// user override files in shared storage.
        /// </summary>
        private const string UI_SIMPLE = "ui/simple";
        /// <summary>
        /// Asset folder of the normal UI set, loaded into dContentXamlNormal.
        /// </summary>
        private const string UI_NORMAL = "ui/normal";

        /// <summary>
        /// Evaluates to 8000 milliseconds.
        /// </summary>
        internal const int STOP_WAIT_MILLISECONDS = 800 * 10;
        internal const Int16 BATTERY_PERCENTAGE_MIN = 30;
        internal const string LOG_BEGIN = "BEGIN";
        internal const string LOG_END = "END";

        //----------------------------------------------
        internal const int CONNECT_TIME_OUT = 800 * 10;
        /// <summary>
        /// Evaluates to 1000; SampleIn1Second and CampioniPerSeconds also divide it by sampletime,
        /// so changing it changes those sample counts, not only the USB wait used during device
        /// detection in Load.
        /// </summary>
        internal const int CONNECT_TIME_OUT_USB = 100 * 10;
        //----------------------------------------------
        internal const string SHELL_TOUCH = "touchECG.cmd";
        #endregion

        #region static variable

        //DEBUG
        public static bool QuitAfterSend { get; set; } = false;
        /// <summary>
        /// Copied into the printer settings built by ParseTouchPlugSetting and persisted through
        /// SHOW_SECONDS_IN_TIMESTAMP.
        /// </summary>
        public static bool ShowSecondsInTimestamp { get; set; } = false;
        /// <summary>
        /// Copied into the printer settings as RemoveEmptyFields and persisted through
        /// REMOVE_EMPTY_FIELDS_PDF.
        /// </summary>
        public static bool RemoveEmptyFieldsPdf { get; set; } = false;

        /// <summary>
        /// Set only by Load from ONLY_DEVICE_CRYPT; bool.TryParse leaves false when the key is
        /// missing or not a boolean.
        /// </summary>
        public static bool OnlyDeviceCrypt { get; private set; } = false;
        /// <summary>
        /// True until Load reads DISABLE_MAC_ADDRESS_CONN; while it is true the HDplusMacAddress
        /// getter returns null, which then flows into the device dictionary and into the saved
        /// settings.
        /// </summary>
        public static bool DisableMacAddressConn { get; private set; } = true;
        /// <summary>
        /// Load overwrites this from DEMO_CHANNELS; a missing or invalid value yields 0, not 8.
        /// </summary>
        public static byte DemoChannels { get; set; } = 8;
        private static bool noHistory = false;
        /// <summary>
        /// Replaced in Load from DPI_PRINT_TO_IMAGE; a failed ushort parse leaves 0.
        /// </summary>
        private static ushort dpiPrintToImage = 600; //print2Image
        /// <summary>
        /// Replaced in Load from LIMIT_SHOW_LOSTING_PACKET; a failed parse leaves 0.
        /// </summary>
        private static Int16 limitShowLostingPacket = 1;
        /// <summary>
        /// short.MaxValue until Load; Int16.TryParse writes 0 into it when QAOVER_MAX_PKG_WRONG is
        /// missing or out of range, and the same holds for the next field.
        /// </summary>
        private static Int16 qaOverMaxPkgWrong = short.MaxValue;
        private static Int16 qaOverMaxPkgWrongSeq = short.MaxValue;

        private static bool simpleUI = true;
        private static bool security = false;
        private static string pinCyrinor = string.Empty;
        /// <summary>
        /// Persisted through PIN by SaveToDefault; Load logs only a mask or an empty string, never
        /// the value.
        /// </summary>
        private static string pin = string.Empty;
        private static bool leadFailMask = false;

        /// <summary>
        /// Computed in Load from the screen diagonal by CalculateFontNamedSize.
        /// </summary>
        private static NamedSize fontNamedSize = NamedSize.Small;
        /// <summary>
        /// Read once when the type initializes; CheckPath compares it with the Kitkat level to pick
        /// the shared folder.
        /// </summary>
        private static int sdkVersion = (int)Build.VERSION.SdkInt;
        /// <summary>
        /// ReadHDplusOptions uses its Platform to decide whether the device's Android or Windows
        /// flag applies.
        /// </summary>
        private static OperatingSystem oSVersion = System.Environment.OSVersion;
        private static bool previewMode = false;
        private static bool fullScreen = false;
        private static bool bootScreen = true;
        private static bool bookmark = false;
        private static bool kiosk = false;
        private static string runCommand = string.Empty;
        private static uint previousExecutionState = 0;
        private static bool autoHideToolbar = false;
        /// <summary>
        /// Load and Save keep autoSaveLocal true whenever this is true.
        /// </summary>
        private static bool autoSend;
        private static bool smoothingFilter;
        private static bool autoStat;

        /// <summary>
        /// Lazy cache filled by the Culture getter; null means not built yet.
        /// </summary>
        private static CultureInfo culture = null;
        /// <summary>
        /// Font choices for PDF output, left to callers; Load does not change them.
        /// </summary>
        private static PDFCore.FontTTF fontPDF = PDFCore.FontTTF.ARIAL;
        private static PDFCore.FontTTF fontBoldPDf = PDFCore.FontTTF.ARIAL_BOLD;

        /// <summary>
        /// Stored by callers through MainThreadId; nothing here reads it.
        /// </summary>
        private static int mainThreadId = 0;
        private static string emailAddress = "noreply@yourdomain.com";
        private static string pathRecovery = "recovery";
        /// <summary>
        /// Every non-absolute path resolved by CheckPath is placed below this folder.
        /// </summary>
        private static string dirRootDocuments = SettingsCore.APPNAME;

        /// <summary>
        /// Name of the selected receiving plugin, loaded from TOUCHPLUG_GET and taken from the
        /// picker tag in Save.
        /// </summary>
        private static string touchPlugGet;
        private static string touchPlugSend;
        /// <summary>
        /// Flat store of plugin parameters keyed as plugin name, dot, field name. It is null until
        /// Load builds it, so ParseTouchPlugSetting, ReParseTouchPlugSetting and SaveToDefault need
        /// Load to have run.
        /// </summary>
        private static Dictionary<string, string> touchPlugSettings;
        /// <summary>
        /// Struct whose string fields start as null; LoadCommandLine replaces it as a whole, and
        /// OverridePluginSettings reads it.
        /// </summary>
        private static COMMANDLINE commandLine = new COMMANDLINE();
        /// <summary>
        /// Struct, so changes must be made on a copy and assigned back through AcquisitionDevice,
        /// as ResetHDplusOptions and ReadHDplusOptions do.
        /// </summary>
        private static ACQUISITION_DEVICE acquisitionDevice = new ACQUISITION_DEVICE();
        /// <summary>
        /// Assigned directly by Load and through the PrintGrid setter, which also updates PDFGrid.
        /// </summary>
        private static Enumeration.GRID printGrid = Enumeration.GRID.FPC;
        private static Enumeration.LEADS_ORDER order = Enumeration.LEADS_ORDER.LINE;
        private static Enumeration.LEADS_VIEW view = Enumeration.LEADS_VIEW.S1S2S3;
        /// <summary>
        /// Grid layout for printing; PrintView and PrintLeadsView both write here, and
        /// ParseTouchPlugSetting copies it to the printer settings.
        /// </summary>
        private static Enumeration.LEADS_VIEW printView = Enumeration.LEADS_VIEW.S3;
        private static int displayecgSelectColor = 0;
        private static bool displayecgShowArrow = true;
        private static int displayecgSeparatorWidth = 15;
        private static int displayecgSeparatorColor = 0;

        private static int progressbarScrolling = 0;
        private static int progressbarBackgroundColor = 0;
        private static int progressbarPlotColor = 0;
        private static int progressbarScrollingZoneColor = 0;
        private static int progressbarSelectZoneColor = 0;
        private static int progressbarSecondZoneColor = 0;
        /// <summary>
        /// Parsed from AUTO_BOOKMARK; a non-numeric value leaves 0.
        /// </summary>
        private static int autoBookmark = 0;

        private static bool arrhythmiaMode = false;
        private static bool leadReverse = true;
        private static bool paceMaker = false;

        /// <summary>
        /// ParseTouchPlugSetting picks the colour grid values when this is NEW and the
        /// black-and-white ones otherwise.
        /// </summary>
        private static Enumeration.GRID_COLOR gridColor = Enumeration.GRID_COLOR.NEW;
        /// <summary>
        /// ParseTouchPlugSetting shows the accession number whenever this is anything other than
        /// NOT_DISPLAYED.
        /// </summary>
        private static Enumeration.ACCESSION_NUMBER accessionNumber = Enumeration.ACCESSION_NUMBER.NOT_DISPLAYED;
        /// <summary>
        /// Persisted as its integer value, and Load parses it back from that number.
        /// </summary>
        private static Enumeration.HDPLUS_POWEROFF hdPlusPowerOff = Enumeration.HDPLUS_POWEROFF.AUTOOFF; //iOS
        /// <summary>
        /// Load and Save both force this to true whatever was stored.
        /// </summary>
        private static bool autoSaveLocal = true;							//iOS
        private static bool printRecordStatus = true;
        private static bool qrsSound = false;								//iOS
        private static Enumeration.PATIENT_HEIGHT patientHeight = Enumeration.PATIENT_HEIGHT.cm;//iOS
        private static Enumeration.PATIENT_WEIGHT patientWeight = Enumeration.PATIENT_WEIGHT.kg;//iOS
        /// <summary>
        /// Read from GUID_APP in Load; UniqueId is a separate value.
        /// </summary>
        private static string guidApp = string.Empty;

        /// <summary>
        /// Chosen by the detection sequence in Load; the setter logs every change.
        /// </summary>
        private static TypeDevice connectionType = TypeDevice.BLUETOOTHV1;
        /// <summary>
        /// Keyed by device name with a fixed prefix removed, valued by the ASCII text of the device
        /// bytes; Load also adds the stored serial with its MAC address.
        /// </summary>
        private static Dictionary<string, string> bluetoothDevices = new Dictionary<string, string>();
        /// <summary>
        /// Null until Load; Save clears it whenever the selected device serial changes.
        /// </summary>
        private static string hdplusMacAddress = null;
        private static string hdplusSN = string.Empty;
        /// <summary>
        /// Change it through SampleResolution, not directly, because sampletime and the counts in
        /// samples are derived in that setter.
        /// </summary>
        private static Sample.SAMPLE_RESOLUTION sampleResolution = Sample.SAMPLE_RESOLUTION.RES_500;
        private static bool antialias = true;
        /// <summary>
        /// FILE_HEARTBEAT_WRITE is parsed with Boolean.Parse, so Load throws if it is missing.
        /// </summary>
        private static bool fileHeartBeatWrite = false;
        private static Stream streamHeartBeatSamples = null;
        private static string fileHeartBeatSamples = string.Empty;
        private static string fileHeartBeatFlags = string.Empty;
        private static string pathHeartBeat = string.Empty;

        /// <summary>
        /// This and the following colour fields hold signed ARGB integers; ParseTouchPlugSetting
        /// turns them into colours with Color.FromArgb.
        /// </summary>
        private static int printColorGrid = 0;
        private static int printColorGridHi = 0;
        private static int wallpaperColorBackground = 0;
        private static int wallpaperColorGrid = 0;
        private static int wallpaperColorGridHi = 0;
        private static int wallpaperBWBackground = 0;
        private static int wallpaperBWGrid = 0;
        private static int wallpaperBWGridHi = 0;
        /// <summary>
        /// Stored as a string in CART; Save accepts only values that fit in a ushort.
        /// </summary>
        private static int cart = 0;
        private static bool demoModeOff = false;
        private static string department = string.Empty;
        private static string headerLogoPath = string.Empty;
        private static string theme = string.Empty;
        private static string appIcon = "touchecgnet.ico";
        private static string iconsPath = string.Empty;
        /// <summary>
        /// Raw separated text of department ids; departmentIdList holds the parsed numbers.
        /// </summary>
        private static string departmentId = "0";
        /// <summary>
        /// Filled by SetDepartmentIdList; the same list object is handed to plugin settings, so
        /// later edits are visible there.
        /// </summary>
        private static List<int> departmentIdList = new List<int>();
        private static bool displayRace = true;
        private static bool qTcB = true;
        private static bool qTcF = false;
        private static Enumeration.EXTRA_COPIES extraCopies = Enumeration.EXTRA_COPIES.ZERO;
        private static ECG.SCPDefs.LEAD printRhythmLead1 = ECG.SCPDefs.LEAD.II;
        private static ECG.SCPDefs.LEAD printRhythmLead2 = ECG.SCPDefs.LEAD.V1;
        private static ECG.SCPDefs.LEAD printRhythmLead3 = ECG.SCPDefs.LEAD.V5;

        /// <summary>
        /// Screen density used for the display and progress bar math; the DpiAuto setter replaces
        /// it during Load.
        /// </summary>
        private static float dpi = 160f;
        private static bool dpiAuto = true;
        private static string databaseName = "touchECG.db3";
        private static string databasePath = "database";
        /// <summary>
        /// Parsed from DATABASE_LIMIT; a failed parse leaves 0, not 500.
        /// </summary>
        private static int databaseLimit = 500;
        private static Enumeration.INTERPRETATION interpretation = Enumeration.INTERPRETATION.SHORT;
        private static bool privacy = false;
        /// <summary>
        /// Set from the device option bits by ReadHDplusOptions, or from the settings page in Save.
        /// </summary>
        private static Enumeration.INTERPRETATION_TYPE interpretationType = Enumeration.INTERPRETATION_TYPE.NO_AMI;
        private static bool sendStatistics = false;

        private static string softwareName = string.Empty;
        private static string companySoftware = string.Empty;
        private static string companyCopyright = string.Empty;

        private static string uniqueId = string.Empty;
        private static string versionSoftware = string.Empty;

        /// <summary>
        /// These three defaults match Preset0 in the LeadsExtraPreset setter.
        /// </summary>
        private static ECG.SCPDefs.LEAD _LeadExtraE1 = ECG.SCPDefs.LEAD.V7; //Preset0
        private static ECG.SCPDefs.LEAD _LeadExtraE2 = ECG.SCPDefs.LEAD.V8; //Preset0
        private static ECG.SCPDefs.LEAD _LeadExtraE3 = ECG.SCPDefs.LEAD.V9; //Preset0
        private static Enumeration.LEAD_EXTRA_PRESET _LeadsExtraPreset = Enumeration.LEAD_EXTRA_PRESET.Preset0;

        /// <summary>
        /// Set by ReadHDplusOptions from the device options and mapped by name into the plugin
        /// SETTINGS.
        /// </summary>
        private static Enumeration.CONNECTIVITY connectivity = Enumeration.CONNECTIVITY.OFF;
        private static bool autoPrint = false;
        private static bool realtimePrint = false;
        /// <summary>
        /// Nullable; it stays null until Load reads PDF_SHORTHEADER.
        /// </summary>
        private static bool? pdfShortHeader = null;
        private static string pdfLogoPathFile = null;

        /// <summary>
        /// CheckPathScpAndPdf switches this off when the PDF folder does not exist.
        /// </summary>
        private static bool pdf = false;

        /// <summary>
        /// CheckPathScpAndPdf switches this off when the SCP folder does not exist.
        /// </summary>
        private static bool scp = false;

        public static bool SCPLpFilter { get; set; } = false;
        public static bool AttachMedianPage { get; set; } = false;
        public static bool RequiredFields { get; set; } = false;
        public static bool Alarms { get; set; } = false;
        public static bool DisablePatientExtraData { get; set; } = false;
        /// <summary>
        /// Parsed with Enum.Parse in Load and Save, so an unknown stored name throws.
        /// </summary>
        public static Enumeration.PRINT_MAN_OUTPUT PrintManOutput { get; set; } = Enumeration.PRINT_MAN_OUTPUT.PDF;

        private static bool pediatric = false;

        /// <summary>
        /// Config value at first; the SampleResolution setter rescales it into samples by dividing
        /// by sampletime.
        /// </summary>
        private static Int16 filterSampleCutOff = (Int16)525;

        /// <summary>
        /// Resolved in Load as an ABSOLUTE path and forced to end in a slash.
        /// </summary>
        private static string pathLanguage = string.Empty;
        private static string fileLanguage = string.Empty;
        private static string pathPlugins = string.Empty;
        private static string pathPdf = string.Empty;
        private static string pathScp = string.Empty;

        /// <summary>
        /// ParseTouchPlugSetting uses it for any plugin field named FilePatternOut instead of the
        /// stored plugin value.
        /// </summary>
        private static string pattern = string.Empty;

        /// <summary>
        /// Replaced by a new dictionary in Load; the getters return this live instance.
        /// </summary>
        private static Dictionary<string, object> dContentRes = new Dictionary<string, object>();
        /// <summary>
        /// Keyed by the upper-case asset file name without extension.
        /// </summary>
        private static Dictionary<string, object> dContentXamlNormal = new Dictionary<string, object>();
        /// <summary>
        /// Built from the simple assets and then overlaid with user files of the same name in Load.
        /// </summary>
        private static Dictionary<string, object> dContentXamlSimple = new Dictionary<string, object>();

        /// <summary>
        /// Slot 0 holds the current screen and slot 1 the previous one; both start at the enum's
        /// zero value.
        /// </summary>
        private static Enumeration.SCREEN[] screen = new Enumeration.SCREEN[2];
        private static bool stop = true;
        private static bool virtualKeyboard = false;
        /// <summary>
        /// Its numeric value is used as the rate in the dimension math.
        /// </summary>
        private static Enumeration.RATE rate = Enumeration.RATE.R_25;

        //realtime
        private static Enumeration.RATE_PRINT printRate = Enumeration.RATE_PRINT.R_25;

        /// <summary>
        /// Replaced in Load from PROGRESSBAR_RATE; a failed parse leaves 0.
        /// </summary>
        private static int progressbarRate = 2;
        private static Enumeration.GAIN gain = Enumeration.GAIN.G_10;
        /// <summary>
        /// Load stores 100 divided by PROGRESSBAR_GAIN here.
        /// </summary>
        private static double progressbarGain = 50;

        /// <summary>
        /// 1 or 2 milliseconds; every count expressed in samples divides by it, and only the
        /// SampleResolution setter changes it.
        /// </summary>
        private static int sampletime = SettingsCore.SAMPLE_TWO_MS;
        /// <summary>
        /// Replaced in Load from PROGRESSBAR_DECIMATION; a failed parse leaves 0.
        /// </summary>
        private static int progressbarDecimation = 5;
        private static ECG.SCPDefs.LEAD progressbarLead = ECG.SCPDefs.LEAD.II;
        /// <summary>
        /// Not read from configuration here; only exposed through BtBufferSize.
        /// </summary>
        private static Int16 btBufferSize = 5;
        /// <summary>
        /// Ends up as a count of samples once the SampleResolution setter has run.
        /// </summary>
        private static int heartTimeLimit = 900000;
        /// <summary>
        /// Config milliseconds at first, then a count of samples after the SampleResolution setter
        /// divides it by sampletime.
        /// </summary>
        private static int heartTimeAuto = 6000;
        private static Enumeration.LPFreq filterMuscolar = Enumeration.LPFreq.F_Off;
        private static Enumeration.ACFreq filterAC = Enumeration.ACFreq.F_50VAL;
        private static Enumeration.HPFreq filterHP = Enumeration.HPFreq.F_05;
        private static Enumeration.GRID gridStyle = Enumeration.GRID.FPC;

        //DIMENSION
        private static DIMENSIONANDTIME _dimAndTimeProgressBar = new DIMENSIONANDTIME();
        /// <summary>
        /// Guards only the read and the swap of the stored set; the values are computed outside the
        /// lock.
        /// </summary>
        private static object _dimAndTimeLockerProgressBar = new object();
        /// <summary>
        /// Progress bar dimensions. The setter takes only rate from the assigned value and derives
        /// the other numbers from sampletime, Dpi and Utilities.CalculateDecimation.
        /// </summary>
        public static DIMENSIONANDTIME DimAndTimeProgressBar
        {
            get
            {
                lock(_dimAndTimeLockerProgressBar)
                {
                    return _dimAndTimeProgressBar;
                }
            }
            set
            {
                DIMENSIONANDTIME dimAndTime = new DIMENSIONANDTIME();

                // Starts from the current set, so fields this setter does not compute keep their
                // present values; only rate comes from the assigned value.
                dimAndTime = _dimAndTimeProgressBar;
                dimAndTime.rate = value.rate;

                //nominale
                dimAndTime.campioniX1mm = ((1000.0 / sampletime) / dimAndTime.rate);
                // campioniX1mm, computed just above, is samples per second divided by rate: 2 ms
                // and rate 25 give 500 / 25 = 20 samples per mm. pixelX1mm is the reciprocal of
                // Utilities.WidthXmm for one unit at Dpi, and campioniX1pixel is the ratio of the
                // two.
                dimAndTime.pixelX1mm = (1.0 / Utilities.WidthXmm(1.0, SettingsCore.Dpi));
                dimAndTime.campioniX1pixel = (dimAndTime.campioniX1mm / dimAndTime.pixelX1mm);

                //Grid template 
                int[] decimation = Utilities.CalculateDecimation(dimAndTime.rate, sampletime, Dpi);
                // Only the first element of the decimation result is used for the progress bar;
                // the display set also keeps the second.
                dimAndTime.decimation = decimation[0];

                lock(_dimAndTimeLockerProgressBar)
                {
                    // The finished set is published under the lock, so a reader sees either the
                    // old set or the new one.
                    _dimAndTimeProgressBar = dimAndTime;
                }
            }
        }

        private static SampleDimension _samplePrintDimension = null;
        private static DIMENSIONANDTIME _dimAndTimePrint = new DIMENSIONANDTIME();
        private static object _dimAndTimeLockerPrint = new object();

        /// <summary>
        /// Print dimensions. The setter takes only rate from the assigned value; the PrintRate
        /// setter also writes rate straight into the stored set without recomputing the rest.
        /// </summary>
        public static DIMENSIONANDTIME DimAndTimePrint
        {
            get
            {
                lock(_dimAndTimeLockerPrint)
                {
                    return _dimAndTimePrint;
                }
            }
            set
            {
                DIMENSIONANDTIME dimAndTime = new DIMENSIONANDTIME();

                dimAndTime = _dimAndTimePrint;
                // The other fields of the assigned value are ignored.
                dimAndTime.rate = value.rate;

                //in base alla resoluzione della stampante
                float dpi = _samplePrintDimension == null ? 600 : _samplePrintDimension.ResolutionDpi.X;
                dpi = 72;
                dimAndTime.pixelX1mm = (1.0 / Utilities.WidthXmm(1.0, dpi));
                // Same samples-per-mm formula as the display: at 1 ms and rate 50, 1000 / 50 = 20
                // samples per mm.
                dimAndTime.campioniX1mm = ((1000.0 / sampletime) / dimAndTime.rate);
                dimAndTime.campioniX1pixel = (dimAndTime.campioniX1mm / dimAndTime.pixelX1mm);

                lock(_dimAndTimeLockerPrint)
                {
                    // Published under the lock once all fields are computed.
                    _dimAndTimePrint = dimAndTime;
                }
            }
        }

        private static DIMENSIONANDTIME _dimAndTimePdf = new DIMENSIONANDTIME();
        private static object _dimAndTimeLockerPdf = new object();

        /// <summary>
        /// PDF dimensions, built from rate, sampletime and a fixed 72 dpi.
        /// </summary>
        public static DIMENSIONANDTIME DimAndTimePdf
        {
            get
            {
                lock(_dimAndTimeLockerPdf)
                {
                    return _dimAndTimePdf;
                }
            }
            set
            {
                DIMENSIONANDTIME dimAndTime = new DIMENSIONANDTIME();

                //nominale
                dimAndTime = _dimAndTimePrint;
                dimAndTime.rate = value.rate;

                // 72 dots per inch matches the PDF point of 1/72 inch, so the PDF set does not
                // depend on the screen Dpi.
                dimAndTime.pixelX1mm = (1.0 / Utilities.WidthXmm(1.0, 72));
                dimAndTime.campioniX1mm = ((1000.0 / sampletime) / dimAndTime.rate);
                dimAndTime.campioniX1pixel = (dimAndTime.campioniX1mm / dimAndTime.pixelX1mm);

                lock(_dimAndTimeLockerPdf)
                {
                    // Published under the lock once computed.
                    _dimAndTimePdf = dimAndTime;
                }
            }
        }

        private static DIMENSIONANDTIME _dimAndTimeDisplay = new DIMENSIONANDTIME();
        private static object _dimAndTimeLockerDisplay = new object();
        /// <summary>
        /// Display dimensions. The setter derives samples per mm and per pixel, the decimation pair
        /// and the buffer sizes from rate, sampletime and Dpi.
        /// </summary>
        public static DIMENSIONANDTIME DimAndTimeDisplay
        {
            get
            {
                lock(_dimAndTimeLockerDisplay)
                {
                    return _dimAndTimeDisplay;
                }
            }
            set
            {
                DIMENSIONANDTIME dimAndTime = new DIMENSIONANDTIME();

                // Starts from the current set, so threadHeartSleep, which Load parses straight
                // into this field, survives a rebuild.
                dimAndTime = _dimAndTimeDisplay;
                dimAndTime.rate = value.rate;

                dimAndTime.campioniX1mm = ((1000.0 / sampletime) / dimAndTime.rate);
                dimAndTime.pixelX1mm = (1.0 / Utilities.WidthXmm(1.0, SettingsCore.Dpi));
                dimAndTime.campioniX1pixel = (dimAndTime.campioniX1mm / dimAndTime.pixelX1mm);

                //Grid template 
                int[] decimation = Utilities.CalculateDecimation(dimAndTime.rate, sampletime, Dpi);
                dimAndTime.decimation = decimation[0];
                // Just below, filterBufferSize is 30 / sampletime in integer math, giving 15 at 2
                // ms or 30 at 1 ms, and displayBufferSize divides that by decimation: decimation 3
                // at 2 ms gives 5. A decimation of 0 would throw on that integer division.
                dimAndTime.decimationCycle = decimation[1];

                //Filter buffer
                dimAndTime.filterBufferSize = (Int16)(30 / sampletime);

                //Display buffer
                dimAndTime.displayBufferSize = (Int16)(dimAndTime.filterBufferSize / dimAndTime.decimation);

                lock(_dimAndTimeLockerDisplay)
                {
                    // Published under the lock after all derived fields are set.
                    _dimAndTimeDisplay = dimAndTime;
                }
            }
        }

        #endregion

        #region public static variable

        /// <summary>
        /// Persisted through NO_HISTORY by SaveToDefault.
        /// </summary>
        public static bool NoHistory
        {
            get { return noHistory; }
            set { noHistory = value; }
        }

        public static ushort DpiPrintToImage
        {
            get { return dpiPrintToImage; }
        }

        public static Int16 LimitShowLostingPacket
        {
            get { return limitShowLostingPacket; }
        }

        public static Int16 QAOverMaxPkgWrong
        {
            get { return SettingsCore.qaOverMaxPkgWrong; }
        }
        public static Int16 QAOverMaxPkgWrongSeq
        {
            get { return SettingsCore.qaOverMaxPkgWrongSeq; }
        }
        /// <summary>
        /// Loaded from SIMPLE_UI and taken from the settings page switch in Save.
        /// </summary>
        public static bool SimpleUI
        {
            get { return SettingsCore.simpleUI; }
            set { SettingsCore.simpleUI = value; }
        }

        public static bool Security
        {
            get { return security; }
            set { security = value; }
        }
        public static string PinCyrinor
        {
            get { return pinCyrinor; }
            set { pinCyrinor = value; }
        }

        public static string Pin
        {
            get { return pin; }
            set { pin = value; }
        }
        /// <summary>
        /// Compared with the settings page switch by IsChangedDisableLeadFailMask.
        /// </summary>
        public static bool LeadFailMask
        {
            get { return SettingsCore.leadFailMask; }
            set { SettingsCore.leadFailMask = value; }
        }

        /// <summary>
        /// Read-only; Load computes it once.
        /// </summary>
        public static NamedSize FontNamedSize
        {
            get { return SettingsCore.fontNamedSize; }
        }

        public static int SdkVersion
        {
            get { return SettingsCore.sdkVersion; }
        }

        public static OperatingSystem OSVersion
        {
            get { return oSVersion; }
        }

        public static bool PreviewMode
        {
            get { return previewMode; }
            set { previewMode = value; }
        }

        public static bool FullScreen
        {
            get { return fullScreen; }
            set { fullScreen = value; }
        }

        public static bool BootScreen
        {
            get { return bootScreen; }
            set { bootScreen = value; }
        }

        public static bool Bookmark
        {
            get { return bookmark; }
            set { bookmark = value; }
        }

        public static bool Kiosk
        {
            get { return kiosk; }
            set { kiosk = value; }
        }

        public static string RunCommand
        {
            get { return runCommand; }
            set { runCommand = value; }
        }

        public static uint PreviousExecutionState
        {
            get { return previousExecutionState; }
            set { previousExecutionState = value; }
        }

        public static bool AutoHideToolbar
        {
            get { return autoHideToolbar; }
        }

        public static bool AutoSend
        {
            get { return SettingsCore.autoSend; }
            set { SettingsCore.autoSend = value; }
        }

        public static bool SmoothingFilter
        {
            get { return SettingsCore.smoothingFilter; }
            set { SettingsCore.smoothingFilter = value; }
        }

        public static bool AutoStat
        {
            get { return SettingsCore.autoStat; }
            set { SettingsCore.autoStat = value; }
        }
        /// <summary>
        /// Built once from Language, with underscores turned into hyphens, so en_US becomes
        /// "en-US". Later Language changes do not rebuild it because the cached object is returned.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                if(culture == null)
                {
                    culture = new CultureInfo(Language.ToString().Replace('_', '-'));
                }
                return culture;
            }
        }

        public static PDFCore.FontTTF FontPDF
        {
            get { return fontPDF; }
            set { fontPDF = value; }
        }
        public static PDFCore.FontTTF FontBoldPDF
        {
            get { return fontBoldPDf; }
            set { fontBoldPDf = value; }
        }
        public static string TouchPlugGet
        {
            get { return touchPlugGet; }
            set { touchPlugGet = value; }
        }

        public static string TouchPlugSend
        {
            get { return touchPlugSend; }
            set { touchPlugSend = value; }
        }

        /// <summary>
        /// Exposes the live dictionary; the setter replaces it as a whole.
        /// </summary>
        public static Dictionary<string, string> TouchPlugSettings
        {
            get { return touchPlugSettings; }
            set { touchPlugSettings = value; }
        }

        /// <summary>
        /// Returns a copy of the struct, so changes to the returned value must be assigned back
        /// through the setter.
        /// </summary>
        public static COMMANDLINE CommandLine
        {
            get { return commandLine; }
            set { commandLine = value; }
        }

        public static int MainThreadId
        {
            get { return mainThreadId; }
            set { mainThreadId = value; }
        }


        public static string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }
        /// <summary>
        /// Resolved in Load under the DOCUMENTS storage root, so the folder is created when
        /// missing.
        /// </summary>
        public static string PathRecovery
        {
            get { return pathRecovery; }
        }

        /// <summary>
        /// Path radice dei documenti (fisso touchECG) vedi app.config DIR_ROOT_DOCUMENT
        /// </summary>
        public static string DirRootDocuments
        {
            get { return dirRootDocuments; }
        }

        /// <summary>
        /// Returns a copy of the struct; ResetHDplusOptions and ReadHDplusOptions modify a copy and
        /// assign it back.
        /// </summary>
        public static ACQUISITION_DEVICE AcquisitionDevice
        {
            get { return acquisitionDevice; }
            set { acquisitionDevice = value; }
        }

        public static int DisplayecgSelectColor
        {
            get { return displayecgSelectColor; }
        }

        public static bool DisplayecgShowArrow
        {
            get { return SettingsCore.displayecgShowArrow; }
        }
        public static int DisplayecgSeparatorWidth
        {
            get { return displayecgSeparatorWidth; }
        }

        public static int DisplayecgSeparatorColor
        {
            get { return displayecgSeparatorColor; }
        }



        public static int AutoBookmark
        {
            get { return SettingsCore.autoBookmark; }
            set { SettingsCore.autoBookmark = value; }
        }


        public static bool ArrhytmiaMode
        {
            get { return SettingsCore.arrhythmiaMode; }
            set { SettingsCore.arrhythmiaMode = value; }
        }

        public static bool LeadReverse
        {
            get { return SettingsCore.leadReverse; }
            set
            {
                SettingsCore.leadReverse = value;
            }
        }

        public static bool PaceMaker
        {
            get { return SettingsCore.paceMaker; }
            set { SettingsCore.paceMaker = value; }
        }

        public static Enumeration.ACCESSION_NUMBER AccessionNumber
        {
            get { return SettingsCore.accessionNumber; }
            set { SettingsCore.accessionNumber = value; }
        }
        public static Enumeration.HDPLUS_POWEROFF HdPlusPowerOff
        {
            get { return SettingsCore.hdPlusPowerOff; }
            set { SettingsCore.hdPlusPowerOff = value; }
        }

        public static bool AutoSaveLocal
        {
            get { return SettingsCore.autoSaveLocal; }
            set { SettingsCore.autoSaveLocal = value; }
        }
        public static bool PrintRecordStatus
        {
            get { return SettingsCore.printRecordStatus; }
            set { SettingsCore.printRecordStatus = value; }
        }
        public static bool QrsSound
        {
            get { return SettingsCore.qrsSound; }
            set { SettingsCore.qrsSound = value; }
        }
        public static Enumeration.PATIENT_HEIGHT PatientHeight
        {
            get { return SettingsCore.patientHeight; }
            set { SettingsCore.patientHeight = value; }
        }

        public static Enumeration.PATIENT_WEIGHT PatientWeight
        {
            get { return SettingsCore.patientWeight; }
            set { SettingsCore.patientWeight = value; }
        }

        /// <summary>
        /// Every change is logged with the new type name.
        /// </summary>
        public static TypeDevice ConnectionType
        {
            get { return connectionType; }
            set
            {
                myLogger.Info(value.ToString());
                connectionType = value; 
            }
        }
        /// <summary>
        /// Returns the live dictionary that Load fills during device detection.
        /// </summary>
        public static Dictionary<string, string> BluetoothDevices
        {
            get { return bluetoothDevices; }
        }
        /// <summary>
        /// Loaded from ANTIALIAS and persisted by SaveToDefault.
        /// </summary>
        public static bool Antialias //Remove??
        {
            get { return SettingsCore.antialias; }
            set { SettingsCore.antialias = value; }
        }
        public static bool FileHeartBeatWrite
        {
            get { return fileHeartBeatWrite; }
        }

        public static Stream StreamHeartBeatSamples
        {
            get { return streamHeartBeatSamples; }
        }
        public static string FileHeartBeatSamples
        {
            get { return fileHeartBeatSamples; }
        }

        public static string FileHeartBeatFlags
        {
            get { return fileHeartBeatFlags; }
        }
        public static string PathHeartBeat
        {
            get { return pathHeartBeat; }
        }
        public static int PrintColorGrid
        {
            get { return SettingsCore.printColorGrid; }
        }

        public static int PrintColorGridHi
        {
            get { return SettingsCore.printColorGridHi; }
        }

        public static int WallpaperColorBackground
        {
            get { return SettingsCore.wallpaperColorBackground; }
        }

        public static int WallpaperColorGrid
        {
            get { return SettingsCore.wallpaperColorGrid; }
        }
        public static int WallpaperColorGridHi
        {
            get { return SettingsCore.wallpaperColorGridHi; }
        }

        public static int WallpaperBWBackground
        {
            get { return SettingsCore.wallpaperBWBackground; }
        }

        public static int WallpaperBWGrid
        {
            get { return SettingsCore.wallpaperBWGrid; }
        }

        public static int WallpaperBWGridHi
        {
            get { return SettingsCore.wallpaperBWGridHi; }
        }
        public static int Cart
        {
            set { SettingsCore.cart = value; }
            get { return SettingsCore.cart; }
        }

        public static bool DemoModeOff
        {
            get { return SettingsCore.demoModeOff; }
        }

        /// <summary>
        /// The setter changes only the text; call SetDepartmentIdList to refresh DepartmentIdList
        /// as well.
        /// </summary>
        public static string DepartmentId
        {
            get { return SettingsCore.departmentId; }
            set { SettingsCore.departmentId = value; }
        }

        /// <summary>
        /// The same list instance is assigned to plugin settings by ReParseTouchPlugSetting and
        /// OverridePluginSettings.
        /// </summary>
        public static List<int> DepartmentIdList
        {
            get { return SettingsCore.departmentIdList; }
        }

        /// <summary>
        /// Parse di departmentId
        /// </summary>
        public static bool SetDepartmentIdList(string sValue)
        {
            // The raw text is stored first and then split; the list is cleared before parsing, so
            // on failure it holds only the ids parsed before the bad token.
            try
            {
                departmentId = sValue;

                departmentIdList.Clear();
                // Commas, backslashes, newlines, spaces, vertical bars and semicolons all separate
                // ids and empty pieces are skipped, so "3, 7;9" gives [3, 7, 9].
                foreach(string item in departmentId.Split(new char[] { ',', '\\', '\n', ' ', '|', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = 0;
                    // Each piece must be a plain invariant-culture integer; "3,x" keeps [3] and
                    // returns false.
                    if(int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    {
                        departmentIdList.Add(i);
                    }
                    else
                    {
                        return false;
                    }
                }
                // Blank or separator-only text leaves the list empty, so it is given a single 0.
                if(departmentIdList.Count == 0) departmentIdList.Add(0);
            }
            catch(Exception ex)
            {
                myLogger.Error(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns 0 when the list is empty, otherwise the first parsed id.
        /// </summary>
        public static int FirstDepartmentId()
        {
            if(departmentIdList.Count == 0) return 0;
            return departmentIdList[0];
        }

        /// <summary>
        /// display race
        /// </summary>
        public static bool DisplayRace
        {
            set { SettingsCore.displayRace = value; }
            get { return SettingsCore.displayRace; }
        }

        /// <summary>
        /// qTcB
        /// </summary>
        public static bool QTcB
        {
            set { SettingsCore.qTcB = value; }
            get { return SettingsCore.qTcB; }
        }

        /// <summary>
        /// qTcF
        /// </summary>
        public static bool QTcF
        {
            set { SettingsCore.qTcF = value; }
            get { return SettingsCore.qTcF; }
        }

        public static Enumeration.EXTRA_COPIES ExtraCopies
        {
            set { extraCopies = value; }
            get { return extraCopies; }
        }
        /// <summary>
        /// Write-only alias that stores into the same field as ExtraCopies.
        /// </summary>
        public static Enumeration.EXTRA_COPIES PrintExtraCopies
        {
            set { extraCopies = value; }
        }

        /// <summary>
        /// Returns the enum names of the three rhythm leads in order, for example II, V1 and V5
        /// with the initial values.
        /// </summary>
        public static string[] PrintRhythmLeads
        {
            get
            {
                return new string[] { printRhythmLead1.ToString(), printRhythmLead2.ToString(), printRhythmLead3.ToString() };
            }
        }

        /// <summary>
        /// printRhythmLead
        /// </summary>
        public static ECG.SCPDefs.LEAD PrintRhythmLead1
        {
            set { SettingsCore.printRhythmLead1 = value; }
            get { return SettingsCore.printRhythmLead1; }
        }

        /// <summary>
        /// printRhythmLead
        /// </summary>
        public static ECG.SCPDefs.LEAD PrintRhythmLead2
        {
            set { SettingsCore.printRhythmLead2 = value; }
            get { return SettingsCore.printRhythmLead2; }
        }

        /// <summary>
        /// printRhythmLead
        /// </summary>
        public static ECG.SCPDefs.LEAD PrintRhythmLead3
        {
            set { SettingsCore.printRhythmLead3 = value; }
            get { return SettingsCore.printRhythmLead3; }
        }

        /// <summary>
        /// dpi
        /// </summary>
        public static float Dpi
        {
            // Changing Dpi does not rebuild the display or progress bar sets; they pick it up the
            // next time their setters run, as in the SampleResolution setter.
            set { SettingsCore.dpi = value; }
            get { return SettingsCore.dpi; }
        }

        /// <summary>
        /// dpiAuto
        /// </summary>
        public static bool DpiAuto
        {
            // Turning the flag on takes Dpi from the measured screen density; turning it off
            // restores the stored DPI setting, so a manual value must be applied after this
            // setter, as Save does.
            set
            {
                SettingsCore.dpiAuto = value;
                if(dpiAuto) Dpi = Utilities.ScreenDpi.X;
                else
                    Dpi = Properties.Settings.Default.DPI;
            }
            get { return SettingsCore.dpiAuto; }
        }

        /// <summary>
        /// DatabaseName
        /// </summary>
        public static string DatabaseName
        {
            get { return SettingsCore.databaseName; }
            set { SettingsCore.databaseName = value; }
        }
        /// <summary>
        /// DatabasePath
        /// </summary>
        public static string DatabasePath
        {
            get { return SettingsCore.databasePath; }
            set { SettingsCore.databasePath = value; }
        }

        /// <summary>
        /// Read-only; Load sets it from DATABASE_LIMIT.
        /// </summary>
        public static int DatabaseLimit
        {
            get { return SettingsCore.databaseLimit; }
        }

        /// <summary>
        /// interpretation
        /// </summary>
        public static Enumeration.INTERPRETATION Interpretation
        {
            set { SettingsCore.interpretation = value; }

            get { return SettingsCore.interpretation; }
        }

        public static bool Privacy
        {
            get { return SettingsCore.privacy; }
        }

        public static Enumeration.INTERPRETATION_TYPE InterpretationType
        {
            get { return SettingsCore.interpretationType; }
            set { SettingsCore.interpretationType = value; }
        }
        /// <summary>
        /// Queried from Utilities on every read; nothing is cached.
        /// </summary>
        public static string IpAddress
        {
            get { return Utilities.GetLocalIp(); }
        }

        public static bool SendStatistics
        {
            get { return sendStatistics; }
            set { sendStatistics = value; }
        }

        #region application info

        /// <summary>
        /// Get the name of software
        /// </summary>
        public static string SoftwareName
        {
            // Reads the title attribute of the assembly that calls this getter; a missing
            // attribute makes the [0] index throw, and the fallback is returned after logging. The
            // value is looked up again on every read.
            get
            {
                try
                {
                    softwareName = ((AssemblyTitleAttribute[])Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), true))[0].Title;
                }
                catch(Exception ex)
                {
                    softwareName = TOUCHECG_VERSION;
                    myLogger.Error(ex.ToString());
                }
                return softwareName;
            }
        }

        /// <summary>
        /// Get the company of software
        /// </summary>
        public static string CompanySoftware
        {
            get
            {
                try
                {
                    // Looked up on every read; a missing attribute falls back to the fixed company
                    // text.
                    companySoftware = ((AssemblyCompanyAttribute[])Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), true))[0].Company;
                }
                catch(Exception ex)
                {
                    companySoftware = CYRINOR_COMPANY;
                    myLogger.Error(ex.ToString());
                }
                return companySoftware;
            }
        }

        /// <summary>
        /// Get the CompanyCopyright of software
        /// </summary>
        public static string CompanyCopyright
        {
            get
            {
                try
                {
                    companyCopyright = ((AssemblyCopyrightAttribute[])Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true))[0].Copyright;
                }
                catch(Exception ex)
                {
                    companyCopyright = CYRINOR_COMPANY;
                    myLogger.Error(ex.ToString());
                }
                return companyCopyright;
            }
        }

        /// <summary>
        /// Get the SoftwareDetails of software
        /// </summary>
        public static string SoftwareDetails
        {
            get
            {
                return (SoftwareName + " (build " + VersionSoftware + ")");
            }
        }

        /// <summary>
        /// Get the SoftwareGuid of software
        /// </summary>
        public static string UniqueId
        {
            // Lazily created: an empty stored UNIQUEID produces a new GUID that is saved once;
            // later reads return the cached value. The setter changes only the in-memory copy.
            get
            {
                if(uniqueId == string.Empty)
                {
                    if(Cyrinor.Properties.Settings.Default.UNIQUEID == String.Empty)
                    {
                        // The "N" format is 32 hexadecimal digits with no hyphens.
                        uniqueId = Guid.NewGuid().ToString("N");
                        Cyrinor.Properties.Settings.Default.UNIQUEID = uniqueId;
                        Cyrinor.Properties.Settings.Default.Save();
                    }
                    else
                    {
                        uniqueId = Cyrinor.Properties.Settings.Default.UNIQUEID;
                    }
                }

                return uniqueId;
            }
            set { uniqueId = value; }
        }

        /// <summary>
        /// Get the VersionSoftware of software
        /// </summary>
        public static string VersionSoftware
        {
            get
            {
                try
                {
                    // Uses the file version attribute, not the assembly version.
                    versionSoftware = ((AssemblyFileVersionAttribute[])Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true))[0].Version;
                }
                catch(Exception ex)
                {
                    versionSoftware = TOUCHECG_VERSION;
                    myLogger.Error(ex.ToString());
                }
                return versionSoftware;
            }
        }

        /// <summary>
        /// LeadExtraE1
        /// </summary>
        public static ECG.SCPDefs.LEAD LeadExtraE1
        {
            set
            {
                _LeadExtraE1 = value;
            }
            get { return _LeadExtraE1; }
        }

        public static ECG.SCPDefs.LEAD LeadExtraE2
        {
            set
            {
                _LeadExtraE2 = value;
            }
            get { return _LeadExtraE2; }
        }

        public static ECG.SCPDefs.LEAD LeadExtraE3
        {
            set
            {
                _LeadExtraE3 = value;
            }
            get { return _LeadExtraE3; }
        }

        /// <summary>
        /// Each preset assigns three leads through the individual setters; any other value, such as
        /// Custom, leaves the current leads untouched and only records the preset.
        /// </summary>
        public static Enumeration.LEAD_EXTRA_PRESET LeadsExtraPreset
        {
            set
            {
                switch(value)
                {
                    case Enumeration.LEAD_EXTRA_PRESET.Preset2:
                        LeadExtraE1 = SCPDefs.LEAD.V3R;
                        LeadExtraE2 = SCPDefs.LEAD.V4R;
                        LeadExtraE3 = SCPDefs.LEAD.V7;
                        break;
                    case Enumeration.LEAD_EXTRA_PRESET.Preset1:
                        LeadExtraE1 = SCPDefs.LEAD.V3R;
                        LeadExtraE2 = SCPDefs.LEAD.V4R;
                        LeadExtraE3 = SCPDefs.LEAD.V5R;
                        break;
                    case Enumeration.LEAD_EXTRA_PRESET.Preset0:
                        LeadExtraE1 = SCPDefs.LEAD.V7;
                        LeadExtraE2 = SCPDefs.LEAD.V8;
                        LeadExtraE3 = SCPDefs.LEAD.V9;
                        break;
                }
                // Recorded after the leads, so Load can still override the preset leads with the
                // stored LEAD_EXTRA values right after setting the preset.
                _LeadsExtraPreset = value;
            }
            get { return _LeadsExtraPreset; }
        }

        public static Enumeration.CONNECTIVITY Connectivity
        {
            get { return SettingsCore.connectivity; }
        }

        public static bool AutoPrint
        {
            set { SettingsCore.autoPrint = value; }
            get { return SettingsCore.autoPrint; }
        }

        public static bool RealtimePrint
        {
            set { SettingsCore.realtimePrint = value; }
            get { return SettingsCore.realtimePrint; }
        }

        public static bool? PDFShortHeader
        {
            set { SettingsCore.pdfShortHeader = value; }
            get { return SettingsCore.pdfShortHeader; }
        }

        public static string PDFLogoPathFile
        {
            set { SettingsCore.pdfLogoPathFile = value; }
            get { return SettingsCore.pdfLogoPathFile; }
        }

        /// <summary>
        /// pdf
        /// </summary>
        public static bool PDF
        {
            set { SettingsCore.pdf = value; }
            get { return SettingsCore.pdf; }
        }

        /// <summary>
        /// scp
        /// </summary>
        public static bool SCP
        {
            set { SettingsCore.scp = value; }
            get { return SettingsCore.scp; }
        }

        /// <summary>
        /// pediatric
        /// </summary>
        public static bool Pediatric
        {
            get { return pediatric; }
        }

        public static Int16 FilterSampleCutOff
        {
            get { return filterSampleCutOff; }
        }

        public static string PathLanguage
        {
            get { return SettingsCore.pathLanguage; }
        }

        public static string FileLanguage
        {
            get { return SettingsCore.fileLanguage; }
        }

        public static string PathPlugins
        {
            get { return SettingsCore.pathPlugins; }
        }


        /// <summary>
        /// pathPdf
        /// </summary>
        public static string PathPdf
        {
            set { SettingsCore.pathPdf = value; }
            get { return SettingsCore.pathPdf; }
        }

        /// <summary>
        /// pathScp
        /// </summary>
        public static string PathScp
        {
            set { SettingsCore.pathScp = value; }
            get { return SettingsCore.pathScp; }
        }

        /// <summary>
        /// Pattern
        /// </summary>
        public static string Pattern
        {
            set { SettingsCore.pattern = value; }
            get { return SettingsCore.pattern; }
        }

        public static Dictionary<string, object> DContentRes
        {
            get { return dContentRes; }
        }

        public static Dictionary<string, object> DContentXamlNormal
        {
            get { return dContentXamlNormal; }
        }

        public static Dictionary<string, object> DContentXamlSimple
        {
            get { return dContentXamlSimple; }
        }

        /// <summary>
        /// Assigning the current screen again is ignored, so the previous screen is not overwritten
        /// by a repeat.
        /// </summary>
        public static Enumeration.SCREEN Screen
        {
            get
            {
                return screen[0];
            }
            set
            {
                if(screen[0] == value) return;
                // Shifts the current screen into the previous slot before storing the new one.
                screen[1] = screen[0];
                screen[0] = value;
            }
        }
        public static Enumeration.SCREEN ScreenPrevious
        {
            get { return screen[1]; }
        }


        /// <summary>
        /// The setter changes the culture of the calling thread and the localizer language; the
        /// getter parses the localizer's language name back into the enum.
        /// </summary>
        public static Enumeration.LANGUAGE Language
        {
            set
            {
                // Underscores become hyphens, so it_IT becomes the culture name "it-IT".
                Thread.CurrentThread.CurrentCulture = new CultureInfo(value.ToString().Replace('_', '-'));
                ResourceLocalizer.Language = value.ToString();
            }
            get
            {
                Enumeration.LANGUAGE language = Enumeration.LANGUAGE.UNSPECIFIED;
                // On failure TryParse overwrites the initial UNSPECIFIED with the enum's zero
                // value.
                Enum.TryParse(ResourceLocalizer.Language, out language);
                return language;
            }
        }

        public static bool Stop
        {
            get { return stop; }
            set { stop = value; }
        }

        public static bool VirtualKeyboard
        {
            get { return virtualKeyboard; }
            set { virtualKeyboard = value; }
        }

        /// <summary>
        /// rate  Scrivere value int
        /// </summary>
        public static int Rate
        {
            // The integer is cast without validation, so an undefined number is stored as is.
            set { rate = (Enumeration.RATE)value; }
            get { return (int)SettingsCore.rate; }
        }

        /// <summary>
        /// printRate
        /// </summary>
        public static int PrintRate
        {
            // Also writes the rate into the stored print set, but the samples-per-mm fields are
            // recomputed only when DimAndTimePrint is assigned, as Save does after reading the
            // print rate.
            set
            {
                printRate = (Enumeration.RATE_PRINT)value;
                _dimAndTimePrint.rate = value;
            }
            get { return (int)SettingsCore.printRate; }
        }

        /// <summary>
        /// rate
        /// </summary>
        public static int ProgressbarRate
        {
            get { return SettingsCore.progressbarRate; }
        }

        /// <summary>
        /// gain
        /// </summary>
        public static double Gain
        {
            // Only 5, 10 and 20 are accepted; any other value leaves the current gain unchanged
            // without an error.
            set
            {
                if(value == 20)
                {
                    gain = Enumeration.GAIN.G_20;
                    return;
                }
                if(value == 10)
                {
                    gain = Enumeration.GAIN.G_10;
                    return;
                }
                if(value == 5)
                {
                    gain = Enumeration.GAIN.G_5;
                    return;
                }
            }
            get
            {
                switch(gain)
                {
                    case Enumeration.GAIN.G_5: return 5;
                    case Enumeration.GAIN.G_10: return 10;
                    case Enumeration.GAIN.G_20: return 20;
                    // An unknown enum value reads as 10.
                    default: return 10;

                }
            }
        }

        /// <summary>
        /// rate
        /// </summary>
        public static double ProgressbarGain
        {
            get { return SettingsCore.progressbarGain; }
        }
        public static int Sampletime
        {
            get { return sampletime; }
        }

        public static ECG.SCPDefs.LEAD ProgressbarLead
        {
            set { SettingsCore.progressbarLead = value; }
            get { return SettingsCore.progressbarLead; }
        }

        public static Int16 BtBufferSize
        {
            get { return btBufferSize; }
        }

        public static int HeartTimeLimit
        {
            get { return SettingsCore.heartTimeLimit; }
        }

        /// <summary>
        /// Fixed at 60000, not configurable.
        /// </summary>
        public static int PrintRealtimeInterval
        {
            get { return 60000; }
        }

        public static int HeartTimeAuto
        {
            set { SettingsCore.heartTimeAuto = value; }
            get { return SettingsCore.heartTimeAuto; }
        }

        public static Enumeration.LPFreq FilterMuscolar
        {
            set { SettingsCore.filterMuscolar = value; }
            get { return SettingsCore.filterMuscolar; }
        }

        public static Enumeration.ACFreq FilterAC
        {
            set { SettingsCore.filterAC = value; }
            get { return SettingsCore.filterAC; }
        }

        public static Enumeration.HPFreq FilterHP
        {
            set { SettingsCore.filterHP = value; }
            get { return SettingsCore.filterHP; }
        }

        public static Enumeration.GRID GridStyle
        {
            set { SettingsCore.gridStyle = value; }
            get { return SettingsCore.gridStyle; }
        }

        /// <summary>
        /// Also writes PDFGrid, so in Save the print grid choice, applied after the PDF grid
        /// choice, decides PDFGrid whenever the print grid radio has a value.
        /// </summary>
        public static Enumeration.GRID PrintGrid //Remove??
        {
            set
            {
                SettingsCore.printGrid = value;
                PDFGrid = value;
            }
            get { return SettingsCore.printGrid; }
        }
        /// <summary>
        /// Load assigns it after writing printGrid directly to the field, so the stored PDF_GRID is
        /// kept at startup.
        /// </summary>
        public static Enumeration.GRID PDFGrid { get; private set; } = Enumeration.GRID.FPC;

        public static Enumeration.LEADS_ORDER Order
        {
            set { SettingsCore.order = value; }
            get { return SettingsCore.order; }
        }

        public static Enumeration.LEADS_VIEW View
        {
            set { SettingsCore.view = value; }
            get { return SettingsCore.view; }
        }
        /// <summary>
        /// Write-only alias that goes through View.
        /// </summary>
        public static Enumeration.LEADS_VIEW LeadsView
        {
            set { SettingsCore.View = value; }
        }

        public static Enumeration.LEADS_VIEW PrintView
        {
            set { SettingsCore.printView = value; }
            get { return SettingsCore.printView; }
        }
        /// <summary>
        /// Write-only alias that goes through PrintView.
        /// </summary>
        public static Enumeration.LEADS_VIEW PrintLeadsView
        {
            set { SettingsCore.PrintView = value; }
        }

        public static int ProgressbarScrolling
        {
            get { return SettingsCore.progressbarScrolling; }
        }

        public static int ProgressbarBackgroundColor
        {
            get { return SettingsCore.progressbarBackgroundColor; }
        }

        public static int ProgressbarPlotColor
        {
            get { return SettingsCore.progressbarPlotColor; }
        }

        public static int ProgressbarScrollingZoneColor
        {
            get { return SettingsCore.progressbarScrollingZoneColor; }
        }

        public static int ProgressbarSelectZoneColor
        {
            get { return SettingsCore.progressbarSelectZoneColor; }
        }

        public static int ProgressbarSecondZoneColor
        {
            get { return SettingsCore.progressbarSecondZoneColor; }
        }

        public static Enumeration.GRID_COLOR GridColor
        {
            set { gridColor = value; }
            get { return SettingsCore.gridColor; }
        }

        public static string GuidApp
        {
            get { return SettingsCore.guidApp; }
        }

        /// <summary>
        /// Returns null while DisableMacAddressConn is true, whatever value is stored; the setter
        /// always stores.
        /// </summary>
        public static string HDplusMacAddress
        {
            get
            {
                if(DisableMacAddressConn)
                    return null;
                else
                    return SettingsCore.hdplusMacAddress;
            }
            set { SettingsCore.hdplusMacAddress = value; }
        }

        public static string HDplusSN
        {
            get { return SettingsCore.hdplusSN; }
            set { SettingsCore.hdplusSN = value; }
        }

        /// <summary>
        /// The setter is the one place that keeps sampletime, the cutoff, the heart times and all
        /// four dimension sets consistent, so Load, Save and Load_SampleResolution_Default all
        /// assign through it.
        /// </summary>
        public static Sample.SAMPLE_RESOLUTION SampleResolution
        {
            get { return SettingsCore.sampleResolution; }
            set
            {
                SettingsCore.sampleResolution = value;
                // RES_500 gives 2 ms per sample; every other resolution gives 1 ms.
                if(((int)sampleResolution) == 500) { sampletime = SettingsCore.SAMPLE_TWO_MS; }
                else { sampletime = SettingsCore.SAMPLE_ONE_MS; }

                // Parse rather than TryParse: a missing or non-numeric FILTER_SAMPLE_CUTOFF,
                // HEART_TIME_LIMIT or HEART_TIME_AUTO throws out of the setter, and so out of Load
                // or Save. The cutoff must also fit in a short.
                short filter = Int16.Parse(ConfigurationManager.AppSettings["FILTER_SAMPLE_CUTOFF"]);
                int limit = Int32.Parse(ConfigurationManager.AppSettings["HEART_TIME_LIMIT"]);
                limit = 120 * 1000;
                int hearttimeauto = Int32.Parse(ConfigurationManager.AppSettings["HEART_TIME_AUTO"]);

                // With FILTER_SAMPLE_CUTOFF 1000 and HEART_TIME_AUTO 6000, 2 ms gives 500 and 3000
                // samples, while 1 ms keeps 1000 and 6000.
                filterSampleCutOff = (short)(filter / sampletime);
                // limit is 120000 at this point, so heartTimeLimit is 60000 samples at 2 ms or
                // 120000 at 1 ms, replacing the value Load set earlier.
                heartTimeLimit = limit / sampletime;
                heartTimeAuto = hearttimeauto / sampletime;

                // Rebuilds all four sets from the current rates, so Rate, ProgressbarRate,
                // PrintRate and Dpi must already hold their final values. The PDF set uses the
                // display Rate, not PrintRate.
                DimAndTimeDisplay = new DIMENSIONANDTIME { rate = Rate };
                DimAndTimeProgressBar = new DIMENSIONANDTIME { rate = ProgressbarRate };
                DimAndTimePrint = new DIMENSIONANDTIME { rate = PrintRate };
                DimAndTimePdf = new DIMENSIONANDTIME { rate = Rate };
            }
        }

        /// <summary>
        /// Campioni in 10 secondi
        /// </summary>
        public static int SampleIn10Seconds
        {
            // Samples in ten seconds: 10000 / 2 = 5000 at 2 ms, 10000 at 1 ms.
            get { return (10 * 1000) / sampletime; }
        }

        /// <summary>
        /// Campioni in 1 secondo
        /// </summary>
        public static int SampleIn1Second
        {
            // CONNECT_TIME_OUT_USB is 1000, so this is samples per second: 500 at 2 ms, 1000 at 1
            // ms.
            get { return CONNECT_TIME_OUT_USB / sampletime; }
        }

        public static string Department
        {
            get { return department; }
            set { department = value; }
        }

        public static string HeaderLogoPath
        {
            get { return headerLogoPath; }
            set { headerLogoPath = value; }
        }


        public static string Theme
        {
            get { return theme; }
        }

        public static string AppIcon
        {
            get { return appIcon; }
        }

        public static string IconsPath
        {
            get { return iconsPath; }
        }



        /// <summary>
        /// Load XML file from content folder
        /// </summary>
        private static Dictionary<string, T> LoadContentXaml<T>(string contentFolder)
        {
            // File-system variant used for user override files: every top-level .xml file is read
            // into a MemoryStream keyed by its upper-case name without extension.
            Dictionary<string, T> dic_content = new Dictionary<string, T>();
            string key = string.Empty;

            var dir = new DirectoryInfo(contentFolder);

            // A missing folder is logged and then throws, so callers check the folder first.
            if(!dir.Exists)
            {
                myLogger.Error(":DirNotExists:" + contentFolder);
                throw new DirectoryNotFoundException();
            }

            // Only files directly in the folder are read; subfolders are ignored.
            foreach(var file in Directory.EnumerateFiles(contentFolder, "*.xml", SearchOption.TopDirectoryOnly).Select(f => new { file = f }).ToList())
            {
                key = string.Empty;
                string file_key = file.ToString().Replace('\\', '/');
                // The anonymous object's ToString gives "{ file = path }"; starting two characters
                // after '=' and taking the length minus 11 strips the 9-character prefix and the
                // 2-character suffix, leaving the path.
                file_key = file_key.Substring(file_key.LastIndexOf('=') + 2, file_key.Length - 11);
                MemoryStream memoryStream = new MemoryStream();
                // The whole file is copied into memory so the file handle is closed at once and
                // the stream can be read from position 0 later.
                using(Stream stream = File.OpenRead(file_key))
                { stream.CopyTo(memoryStream); }
                memoryStream.Position = 0;

                // The cast through object only succeeds when T accepts a MemoryStream; Load always
                // uses object.
                T t_content = (T)(object)memoryStream;

                int dot = file_key.LastIndexOf(".");
                if(dot >= 0)
                {
                    file_key = file_key.Substring(0, dot);
                }
                // LastIndexOf returns -1 when there is no slash, so seperator becomes 0 and the
                // whole name is kept; "ui/simple/Main" yields "MAIN".
                int seperator = file_key.LastIndexOf('/') + 1;
                if(seperator >= 0)
                {
                    key = file_key.Substring(seperator).ToUpperInvariant();
                }

                // Keys are upper case, so two files differing only in letter case leave the last
                // one read.
                dic_content[key.ToUpperInvariant()] = t_content;
            }

            return dic_content;
        }

        /// <summary>
        /// Load data from content folder
        /// </summary>
        private static Dictionary<string, T> LoadContent<T>(string contentFolder, AssetManager assetManager)
        {
            // Builds one image source for each IMAGELIST member from its lower-case name plus
            // ".png", so a member Foo maps to "foo.png".
            Dictionary<string, T> dic_content = new Dictionary<string, T>();
            string key = string.Empty;

            foreach(Enumeration.IMAGELIST item in Enum.GetValues(typeof(Enumeration.IMAGELIST)))
            {
                key = string.Empty;
                string file_key = (item).ToString().ToLowerInvariant() + ".png";

                // ImageSource.FromFile only records the file name; the image is resolved when it
                // is displayed.
                object t_content = ImageSource.FromFile(file_key);

                int dot = file_key.LastIndexOf(".");
                if(dot >= 0)
                {
                    file_key = file_key.Substring(0, dot);
                }
                int seperator = file_key.LastIndexOf('/') + 1;
                if(seperator >= 0)
                {
                    key = file_key.Substring(seperator).ToUpperInvariant();
                }

                // Keyed by the member name, as the callers look the images up.
                dic_content[item.ToString()] = (T)t_content;
            }

            return dic_content;
        }

        /// <summary>
        /// Load data from Assets folder
        /// </summary>
        private static Dictionary<string, T> LoadContentXaml<T>(string contentFolder, AssetManager assetManager)
        {
            // If no folder specified, we will use root for this
            string[] files = assetManager.List(contentFolder);

            // Asset variant used for the built-in UI: every name listed under the asset folder is
            // opened and copied into memory, keyed by its upper-case name without extension.
            Dictionary<string, T> dic_content = new Dictionary<string, T>();
            string key = string.Empty;

            foreach(var file in files)
            {
                key = string.Empty;
                // Lower-cased first and upper-cased for the key, so "MainPage.xml" becomes
                // "MAINPAGE".
                string file_key = file.ToString().ToLowerInvariant();
                MemoryStream memoryStream = new MemoryStream();
                // AssetManager.List returns bare names, so the folder is put back in front before
                // opening.
                var stream = assetManager.Open(contentFolder + "/" + file, Android.Content.Res.Access.Streaming);
                stream.CopyTo(memoryStream);
                // Rewound so the consumer reads from the start of the copy.
                memoryStream.Position = 0;

                T t_content = (T)(object)memoryStream;

                int dot = file_key.LastIndexOf(".");
                if(dot >= 0)
                {
                    file_key = file_key.Substring(0, dot);
                }
                int seperator = file_key.LastIndexOf('/') + 1;
                if(seperator >= 0)
                {
                    key = file_key.Substring(seperator).ToUpperInvariant();
                }

                dic_content[key.ToUpperInvariant()] = t_content;
            }

            return dic_content;
        }

        #endregion

        #endregion

        #region static method
        /// <summary>
        /// Runs before the first access to any member of the class, after the static field
        /// initializers.
        /// </summary>
        static SettingsCore()
        {
            myLogger.Info("\r===== APPLICATION START =====");
        }

        /// <summary>
        /// Calculate named size
        /// </summary>
        private static NamedSize CalculateFontNamedSize()
        {
            // Screens with a diagonal below 7.0 get Micro text; all others get Small.
            if(Utilities.ScreenDiagonal < 7.0) { return NamedSize.Micro; }
            return NamedSize.Small;
        }

        public static Task LoadAsync(ISharedPreferences prefs, AssetManager assetManager)
        {
            // Load runs on a thread-pool thread; the returned task completes only after every
            // field below is set.
            return Task.Run(() => Load(prefs, assetManager));
        }

        private static void Load(ISharedPreferences prefs, AssetManager assetManager)
        {
            // Order matters below: DIR_ROOT_DOCUMENTS is read before any CheckPath call because
            // CheckPath puts it in front of relative paths, Dpi and the rates are read before
            // SampleResolution rebuilds the dimension sets, and CheckPathScpAndPdf runs last, once
            // both output paths are resolved.
            myLogger.Debug(LOG_BEGIN);
            // SetPreferences receives prefs before the first stored value is read from
            // Properties.Settings.Default below.
            Cyrinor.Properties.Settings.SetPreferences(prefs);
            fontNamedSize = CalculateFontNamedSize();

            sendStatistics = Cyrinor.Properties.Settings.Default.SEND_STATISTICS;
            // Applies the stored statistics choice to the NLog rules before the rest of the
            // loading is logged.
            CheckSendStatistics(SettingsCore.sendStatistics);

            myLogger.Info("sendStatistics=" + sendStatistics.ToString());

            //Settings
            bool val = true;
            // bool.TryParse writes false on failure, so the initial true does not survive a
            // missing ONLY_DEVICE_CRYPT key; the same val is reused for the next key.
            bool.TryParse(ConfigurationManager.AppSettings["ONLY_DEVICE_CRYPT"], out val);
            SettingsCore.OnlyDeviceCrypt = val;
            myLogger.Info("OnlyDeviceCrypt=" + SettingsCore.OnlyDeviceCrypt.ToString());

            // A missing DISABLE_MAC_ADDRESS_CONN leaves false here, turning MAC-address use on.
            bool.TryParse(ConfigurationManager.AppSettings["DISABLE_MAC_ADDRESS_CONN"], out val);
            SettingsCore.DisableMacAddressConn = val;
            myLogger.Info("DisableMacAddressConn=" + SettingsCore.DisableMacAddressConn.ToString());


            theme = ConfigurationManager.AppSettings["THEME"];
            myLogger.Info("theme=" + theme);

            iconsPath = ConfigurationManager.AppSettings["ICONS_PATH"];
            myLogger.Info("iconsPath=" + iconsPath);

            appIcon = ConfigurationManager.AppSettings["APP_ICON"];
            myLogger.Info("appIcon=" + appIcon);

            theme = ConfigurationManager.AppSettings["THEME"];
            myLogger.Info("theme=" + theme);


            //demo mode
            bool.TryParse(ConfigurationManager.AppSettings["DEMO_MODE_OFF"], out demoModeOff);
            myLogger.Info("demoModeOff=" + demoModeOff.ToString());

            // Taken straight from AppSettings and never saved back.
            pinCyrinor = ConfigurationManager.AppSettings["PIN_CYRINOR"];

            //0=PATH_TYPE_OUTPUT.ABSOLUTE | 1=PATH_TYPE_OUTPUT.DOWNLOAD | 2=PATH_TYPE_OUTPUT.DOCUMENTS |3=PATH_TYPE_OUTPUT.SPECIFIC
            dirRootDocuments = ConfigurationManager.AppSettings["DIR_ROOT_DOCUMENTS"];
            // Calling Replace on a missing key throws, so DIR_ROOT_DOCUMENTS must be present;
            // backslashes become slashes and a trailing slash is ensured, as CheckPath relies on.
            dirRootDocuments = dirRootDocuments.Replace('\\', '/');
            if(!dirRootDocuments.EndsWith("/")) { dirRootDocuments += "/"; }
            myLogger.Info("dirRootDocument=" + dirRootDocuments.ToString());

            fileHeartBeatSamples = ConfigurationManager.AppSettings["FILE_HEARTBEAT_SAMPLES"];
            myLogger.Info("fileHeartBeatSamples=" + fileHeartBeatSamples.ToString());

            pathHeartBeat = string.Empty;
            // Built as the configured name plus a slash, then resolved as ABSOLUTE.
            pathHeartBeat = pathHeartBeat + ConfigurationManager.AppSettings["PATH_HEARTBEAT"] + "/";
            // ABSOLUTE keeps a relative name relative to the process folder and only checks that
            // it exists; nothing is created.
            CheckPath(ref pathHeartBeat, Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE);
            pathHeartBeat = CheckLastBackSlash(pathHeartBeat);
            myLogger.Info("pathHeartBeat=" + pathHeartBeat.ToString());

            // Boolean.Parse throws when FILE_HEARTBEAT_WRITE is missing or not a boolean.
            fileHeartBeatWrite = Boolean.Parse(ConfigurationManager.AppSettings["FILE_HEARTBEAT_WRITE"]);
            myLogger.Info("fileHeartBeatWrite=" + fileHeartBeatWrite.ToString());

            // The image dictionary does not depend on the folder name passed here.
            dContentRes = LoadContent<object>("resources", assetManager);
            myLogger.Debug("dContentRes.Count=" + dContentRes.Count);

            // Built-in normal UI files from the APK assets.
            dContentXamlNormal = LoadContentXaml<object>(SettingsCore.UI_NORMAL, assetManager);
            myLogger.Trace("found ui in BaseDirectory count:" + dContentXamlNormal.Count());

            //
            //UI_SIMPLE
            string path = string.Empty;

            // Built-in simple UI files; user overrides are merged into this set just below.
            dContentXamlSimple = LoadContentXaml<object>(SettingsCore.UI_SIMPLE, assetManager);
            myLogger.Trace("found ui simple in BaseDirectory count:" + dContentXamlSimple.Count());

            //User Custom UI
            path = SettingsCore.UI_SIMPLE;
            // Holds user override files. After the lookup, dContentXamlSimple is rebuilt from its
            // own keys: a custom file with the same upper-case name replaces the built-in one, and
            // custom files with new names are dropped.
            Dictionary<string, object> dContentXamlCustom = new Dictionary<string, object>();
            // CheckPath resolves the relative simple-UI folder under the shared storage root,
            // creating it when missing and rewriting path to the full location, before the folder
            // is searched for .xml files.
            if(CheckPath(ref path, Enumeration.PATH_TYPE_OUTPUT.DOWNLOAD) && Directory.EnumerateFileSystemEntries(path).Any(file => file.EndsWith(".xml")))//test se ci sono xml in cartella
            {
                dContentXamlCustom = LoadContentXaml<object>(path);
                myLogger.Debug("found ui simple in Enumeration.PATH_TYPE_OUTPUT.DOCUMENTS count:" + dContentXamlSimple.Count());
            }
            else if(CheckPath(ref path, Enumeration.PATH_TYPE_OUTPUT.DOCUMENTS) && Directory.EnumerateFileSystemEntries(path).Any(file => file.EndsWith(".xml")))//test se ci sono xml in cartella
            {
                dContentXamlCustom = LoadContentXaml<object>(path);
                myLogger.Debug("found ui simple in Enumeration.PATH_TYPE_OUTPUT.APP_DATA_LOCAL count:" + dContentXamlSimple.Count());
            }

            //
            dContentXamlSimple = dContentXamlSimple.ToDictionary(kvp => kvp.Key,
                 kvp => dContentXamlCustom.ContainsKey(kvp.Key) ? dContentXamlCustom[kvp.Key] : kvp.Value);

            // TryParse writes 0 into the field when PROGRESSBAR_DECIMATION is missing or not an
            // integer; the same holds for every field parsed this way below.
            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_DECIMATION"], NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.progressbarDecimation);
            myLogger.Info("progressbarDecimation =" + SettingsCore.progressbarDecimation.ToString());

            double gain = 0;
            // NumberStyles.Integer rejects decimals, so only whole numbers are read.
            double.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_GAIN"], NumberStyles.Integer, CultureInfo.InvariantCulture, out gain);
            // PROGRESSBAR_GAIN 20 gives 100 / 20 = 5.0; a missing value leaves gain at 0, and the
            // double division then yields positive infinity.
            SettingsCore.progressbarGain = (100.0 / gain);
            myLogger.Info("progressbarGain =" + SettingsCore.progressbarGain.ToString());

            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_RATE"], NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.progressbarRate);
            myLogger.Info("progressbarRate =" + SettingsCore.progressbarRate.ToString());

            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_SCROLLING"], NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.progressbarScrolling);
            // AllowLeadingSign accepts an optional sign and digits, so the colours are written as
            // signed decimal ARGB integers; ARGB values with a high alpha byte are negative as
            // int.
            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_BACKGROUND_COLOR"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.progressbarBackgroundColor);
            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_PLOT_COLOR"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.progressbarPlotColor);
            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_SCROLLINGZONE_COLOR"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.progressbarScrollingZoneColor);
            int.TryParse(ConfigurationManager.AppSettings["PROGRESSBAR_SELECTZONE_COLOR"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.progressbarSelectZoneColor);
            int.TryParse(ConfigurationManager.AppSettings["PRINT_COLOR_GRID"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.printColorGrid);
            int.TryParse(ConfigurationManager.AppSettings["PRINT_COLOR_GRID_HI"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.printColorGridHi);
            int.TryParse(ConfigurationManager.AppSettings["WALLPAPER_COLOR_BACKGROUND"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.wallpaperColorBackground);
            int.TryParse(ConfigurationManager.AppSettings["WALLPAPER_COLOR_GRID"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.wallpaperColorGrid);
            int.TryParse(ConfigurationManager.AppSettings["WALLPAPER_COLOR_GRID_HI"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.wallpaperColorGridHi);
            int.TryParse(ConfigurationManager.AppSettings["WALLPAPER_BW_BACKGROUND"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.wallpaperBWBackground);
            int.TryParse(ConfigurationManager.AppSettings["WALLPAPER_BW_GRID"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.wallpaperBWGrid);
            int.TryParse(ConfigurationManager.AppSettings["WALLPAPER_BW_GRID_HI"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out SettingsCore.wallpaperBWGridHi);
            // Parsed straight into the display set; it survives later rebuilds because the display
            // setter starts from the current set.
            int.TryParse(ConfigurationManager.AppSettings["THREAD_HEART_SLEEP"], NumberStyles.Integer, CultureInfo.InvariantCulture, out _dimAndTimeDisplay.threadHeartSleep);
            myLogger.Info("threadHeartSleep=" + _dimAndTimeDisplay.threadHeartSleep.ToString());

            guidApp = ConfigurationManager.AppSettings["GUID_APP"];
            myLogger.Info("guidApp=" + guidApp.ToString());

            // Config units here; the SampleResolution setter near the end of Load replaces it with
            // the config value divided by sampletime.
            Int16.TryParse(ConfigurationManager.AppSettings["FILTER_SAMPLE_CUTOFF"], NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.filterSampleCutOff);
            myLogger.Info("filterSampleCutOff =" + SettingsCore.filterSampleCutOff.ToString());

            // Also replaced later by the SampleResolution setter, which reads HEART_TIME_AUTO
            // again and divides it by sampletime.
            int.TryParse(ConfigurationManager.AppSettings["HEART_TIME_AUTO"], NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.heartTimeAuto);
            myLogger.Info("heartTimeAuto=" + SettingsCore.heartTimeAuto.ToString());

            // Replaced later when the SampleResolution setter recomputes heartTimeLimit.
            SettingsCore.heartTimeLimit = 300000; //5 minuti
            myLogger.Info("heartTimeLimit=" + SettingsCore.heartTimeLimit.ToString());

            SettingsCore.pathLanguage = ConfigurationManager.AppSettings["PATH_LANGUAGE"];
            // ABSOLUTE: a relative name stays relative to the process folder and is only checked,
            // not created.
            CheckPath(ref pathLanguage, Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE);
            SettingsCore.pathLanguage = CheckLastBackSlash(SettingsCore.pathLanguage);
            myLogger.Info("pathLanguage=" + pathLanguage.ToString());

            fileLanguage = ConfigurationManager.AppSettings["FILE_LANGUAGE"];
            myLogger.Info("fileLanguage=" + fileLanguage.ToString());

            databaseName = ConfigurationManager.AppSettings["DATABASE_NAME"];
            myLogger.Info("databaseName=" + SettingsCore.databaseName.ToString());

            // Boolean.Parse throws on a missing or non-boolean DISPLAYECG_SHOW_ARROW.
            displayecgShowArrow = Boolean.Parse(ConfigurationManager.AppSettings["DISPLAYECG_SHOW_ARROW"]);
            myLogger.Info("displayecgShowArrow=" + SettingsCore.displayecgShowArrow.ToString());

            int.TryParse(ConfigurationManager.AppSettings["DISPLAYECG_SEPARATOR_WIDTH"], NumberStyles.Integer, CultureInfo.InvariantCulture, out displayecgSeparatorWidth);
            myLogger.Info("displayecgSeparatorWidth=" + displayecgSeparatorWidth.ToString());

            int.TryParse(ConfigurationManager.AppSettings["DISPLAYECG_SEPARATOR_COLOR"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out displayecgSeparatorColor);
            myLogger.Info("displayecgSeparatorColor=" + displayecgSeparatorColor.ToString());

            int.TryParse(ConfigurationManager.AppSettings["DISPLAYECG_SELECT_COLOR"], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out displayecgSelectColor);
            myLogger.Info("displayecgSelectColor=" + displayecgSelectColor.ToString());

            // Resolved under DOCUMENTS, so a relative name is created below the documents root.
            pathRecovery = ConfigurationManager.AppSettings["PATH_RECOVERY"];
            CheckPath(ref pathRecovery, Enumeration.PATH_TYPE_OUTPUT.DOCUMENTS);
            pathRecovery = CheckLastBackSlash(pathRecovery);
            myLogger.Info("pathRecovery=" + pathRecovery.ToString());

            pathPlugins = ConfigurationManager.AppSettings["PATH_PLUGINS"];
            CheckPath(ref pathPlugins, Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE);
            pathPlugins = CheckLastBackSlash(pathPlugins);
            myLogger.Info("pathPlugins=" + SettingsCore.pathPlugins.ToString());

            Int16.TryParse(ConfigurationManager.AppSettings["LIMIT_SHOW_LOSTING_PACKET"], NumberStyles.Integer, CultureInfo.InvariantCulture, out limitShowLostingPacket);
            myLogger.Info("limitShowLostinPacket=" + limitShowLostingPacket.ToString());
            Int16.TryParse(ConfigurationManager.AppSettings["QAOVER_MAX_PKG_WRONG"], NumberStyles.Integer, CultureInfo.InvariantCulture, out qaOverMaxPkgWrong);
            myLogger.Info("qaOverMaxPkgWrong=" + qaOverMaxPkgWrong.ToString());
            Int16.TryParse(ConfigurationManager.AppSettings["QAOVER_MAX_PKG_WRONGSEQ"], NumberStyles.Integer, CultureInfo.InvariantCulture, out qaOverMaxPkgWrongSeq);
            myLogger.Info("qaOverMaxPkgWrongSeq=" + qaOverMaxPkgWrongSeq.ToString());

            // A failed ushort parse leaves 0 in dpiPrintToImage.
            ushort.TryParse(ConfigurationManager.AppSettings["DPI_PRINT_TO_IMAGE"], NumberStyles.Integer, CultureInfo.InvariantCulture, out dpiPrintToImage);
            myLogger.Info("dpiPrintToImage=" + dpiPrintToImage.ToString());


            //simulatore
            byte.TryParse(ConfigurationManager.AppSettings["DEMO_CHANNELS"], NumberStyles.Integer, CultureInfo.InvariantCulture, out byte Demo_channels);
            // A missing or invalid DEMO_CHANNELS gives 0, which replaces the initial 8.
            DemoChannels = Demo_channels;
            myLogger.Info("DEMO_CHANNELS=" + DemoChannels.ToString());

            //load ui
            simpleUI = Cyrinor.Properties.Settings.Default.SIMPLE_UI;
            myLogger.Info("simpleUI=" + simpleUI.ToString());

            // Enum.Parse throws on an unknown stored name, which stops Load; the same holds for
            // every Enum.Parse below.
            SettingsCore.GridStyle = (Enumeration.GRID)(Enum.Parse(typeof(Enumeration.GRID), Cyrinor.Properties.Settings.Default.GRID));
            myLogger.Info("grid=" + gridStyle.ToString());

            SettingsCore.HDplusSN = Cyrinor.Properties.Settings.Default.HDPLUS_SN;
            myLogger.Info("hdplusSN=" + SettingsCore.HDplusSN.ToString());

            // Goes through the property, but the getter returns null while DisableMacAddressConn
            // is true, and that null is what the log and the device dictionary receive.
            SettingsCore.HDplusMacAddress = Cyrinor.Properties.Settings.Default.HDPLUS_MACADDRESS;
            myLogger.Info("hdplusMacAddress=" + HDplusMacAddress);

            //Connection type              
            var conType = TypeDevice.BLUETOOTHV1;

            // Detection order: a V1 dongle wins, then a V2 dongle, then a V2 USB device, each
            // probed with the 1000 ms USB timeout; only when none answers are paired V1 devices
            // queried.
            if(Factory.IsDongleV1Connected())
            {
                conType = TypeDevice.USBV1;
            }
            else
            if(Factory.IsDongleV2Connected(SettingsCore.CONNECT_TIME_OUT_USB))
            {
                conType = TypeDevice.USBV2;
            }
            else
            if(Factory.IsHDV2USBConnected(SettingsCore.CONNECT_TIME_OUT_USB))
            {
                // A V2 USB device is recorded as BLUETOOTHV2, not as a USB type.
                conType = TypeDevice.BLUETOOTHV2;
            }
            else
            {
                // When no V1 device is paired, the type falls back to BLUETOOTHV2.
                Dictionary<string, Byte[]> devices = Factory.QueryDevicesHDV1();
                if(devices.Count > 0)
                {
                    conType = TypeDevice.BLUETOOTHV1;

                    foreach(var item in devices)
                    {
                        // Dictionary.Add throws on a repeated key, so two devices whose names
                        // match after the prefix is removed would stop Load.
                        BluetoothDevices.Add(item.Key.Replace("HDplus", string.Empty), Encoding.ASCII.GetString(item.Value));
                    }
                }
                else
                {
                    conType = TypeDevice.BLUETOOTHV2;
                }
            }

            // Assigned through the property so the chosen type is logged.
            ConnectionType = conType;

            foreach(var item in bluetoothDevices)
            {
                string str = item.Key;
                if(item.Value != null) { str = str + "_" + item.Value; }
                myLogger.Debug("bluetoothDevice=" + str);
            }

            // Adds the stored serial with its MAC address, or null, so the device picker can offer
            // the saved device even when it was not found.
            if(!bluetoothDevices.ContainsKey(HDplusSN))
                bluetoothDevices.Add(SettingsCore.HDplusSN, SettingsCore.HDplusMacAddress);

            pediatric = Cyrinor.Properties.Settings.Default.PEDIATRIC;
            myLogger.Info("pediatric=" + SettingsCore.pediatric.ToString());

            QTcB = Properties.Settings.Default.QTCB;
            myLogger.Info("qTcB =" + QTcB.ToString());

            QTcF = Properties.Settings.Default.QTCF;
            myLogger.Info("qTcF =" + QTcF.ToString());

            DisplayRace = Cyrinor.Properties.Settings.Default.DISPLAY_RACE;
            myLogger.Info("displayRace=" + displayRace.ToString());

            SettingsCore.filterAC = (Enumeration.ACFreq)(Enum.Parse(typeof(Enumeration.ACFreq), Properties.Settings.Default.FILTER_AC));
            myLogger.Info("filterAC=" + filterAC.ToString());
            SettingsCore.filterHP = (Enumeration.HPFreq)(Enum.Parse(typeof(Enumeration.HPFreq), Properties.Settings.Default.FILTER_HP));
            myLogger.Info("filterHP =" + filterHP.ToString());
            SettingsCore.filterMuscolar = (Enumeration.LPFreq)(Enum.Parse(typeof(Enumeration.LPFreq), Properties.Settings.Default.FILTER_MUSCOLAR));
            myLogger.Info("filterMuscolar=" + filterMuscolar.ToString());


            // With no stored language, the thread culture is used: "it-IT" becomes it_IT. A name
            // the enum lacks, or one that parses to the zero member, falls back to en_US.
            if(Properties.Settings.Default.LANGUAGE == string.Empty)
            {
                CultureInfo theCurrentCulture = Thread.CurrentThread.CurrentCulture;
                myLogger.Info("thread culture=" + theCurrentCulture);


                Enumeration.LANGUAGE language;
                Enum.TryParse(theCurrentCulture.Name.Replace('-', '_'), out language); //DEFAULT
                if(language == default(Enumeration.LANGUAGE))
                {
                    language = Enumeration.LANGUAGE.en_US;
                    myLogger.Info("language default english");
                }
                // Through the setter, so the thread culture and the localizer follow the choice.
                Language = language;
            }
            else
            {
                Language = (Enumeration.LANGUAGE)(Enum.Parse(typeof(Enumeration.LANGUAGE), Properties.Settings.Default.LANGUAGE));
            }
            myLogger.Info("language=" + SettingsCore.Language.ToString());

            SettingsCore.pdf = Properties.Settings.Default.PDF;
            myLogger.Info("pdf=" + SettingsCore.pdf.ToString());

            pdfLogoPathFile = Cyrinor.Properties.Settings.Default.PDF_LOGO_PATHFILE;
            myLogger.Info("pdfLogoPathFile=" + pdfLogoPathFile.ToString());

            pdfShortHeader = Cyrinor.Properties.Settings.Default.PDF_SHORTHEADER;
            // Nullable ToString gives an empty string when the value is null.
            myLogger.Info("pdfShortHeader=" + pdfShortHeader.ToString());

            SettingsCore.scp = Properties.Settings.Default.SCP;
            myLogger.Info("scp=" + SettingsCore.scp.ToString());

            SettingsCore.pathPdf = Properties.Settings.Default.PATH_PDF;
            // DOWNLOAD resolves a relative name under the shared documents root and creates it;
            // absolute names are only checked.
            CheckPath(ref pathPdf, Enumeration.PATH_TYPE_OUTPUT.DOWNLOAD);
            SettingsCore.pathPdf = CheckLastBackSlash(pathPdf);
            myLogger.Info("pathPdf=" + SettingsCore.pathPdf.ToString());

            SettingsCore.pathScp = Properties.Settings.Default.PATH_SCP;
            CheckPath(ref pathScp, Enumeration.PATH_TYPE_OUTPUT.DOWNLOAD);
            SettingsCore.pathScp = CheckLastBackSlash(pathScp);
            myLogger.Info("pathScp=" + SettingsCore.pathScp.ToString());

            SettingsCore.pattern = Properties.Settings.Default.PATTERN;
            myLogger.Info("pattern=" + SettingsCore.pattern.ToString());

            SettingsCore.interpretationType = (Enumeration.INTERPRETATION_TYPE)Enum.Parse(typeof(Enumeration.INTERPRETATION_TYPE), Properties.Settings.Default.INTERPRETATION_TYPE);
            SettingsCore.progressbarLead = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.PROGRESSBAR_LEAD);
            myLogger.Info("progressbarLead=" + SettingsCore.progressbarLead.ToString());

            printRate = (Enumeration.RATE_PRINT)Enum.Parse(typeof(Enumeration.RATE_PRINT), Properties.Settings.Default.PRINT_RATE);
            myLogger.Info("printRate=" + printRate.ToString());

            // The stored value is turned into its string form before parsing, so both a name and a
            // number are accepted.
            printView = (Enumeration.LEADS_VIEW)Enum.Parse(typeof(Enumeration.LEADS_VIEW), Properties.Settings.Default.PRINT_LEADS_VIEW.ToString());
            myLogger.Info("printView=" + printView.ToString());

            // Written to the field rather than through PrintGrid, so PDFGrid is not overwritten
            // before the stored PDF grid is read.
            printGrid = (Enumeration.GRID)Enum.Parse(typeof(Enumeration.GRID), Properties.Settings.Default.PRINT_GRID.ToString());
            myLogger.Info("printGrid=" + printGrid.ToString());

            PDFGrid = (Enumeration.GRID)Enum.Parse(typeof(Enumeration.GRID), Properties.Settings.Default.PDF_GRID);
            myLogger.Info("pdfGrid=" + PDFGrid.ToString());

            gridColor = (Enumeration.GRID_COLOR)Enum.Parse(typeof(Enumeration.GRID_COLOR), Properties.Settings.Default.GRID_COLOR.ToString());
            myLogger.Info("gridColor=" + gridColor.ToString());

            department = Cyrinor.Properties.Settings.Default.DEPARTMENT;
            myLogger.Info("department=" + department.ToString());

            headerLogoPath = Cyrinor.Properties.Settings.Default.HEADER_LOGO_PATH;
            myLogger.Info("headerLogoPath=" + headerLogoPath.ToString());

            // An empty stored id becomes "0" so the list always has at least one entry.
            SettingsCore.departmentId = Cyrinor.Properties.Settings.Default.DEPARTMENT_ID;
            if(SettingsCore.departmentId == string.Empty) SettingsCore.departmentId = "0";
            myLogger.Info("departmentId=" + SettingsCore.departmentId.ToString());

            // An unparsable list is only logged; the ids read before the bad token stay in
            // departmentIdList.
            if(!SettingsCore.SetDepartmentIdList(SettingsCore.departmentId))
            {
                myLogger.Warn("SetDepartmentIdList=" + SettingsCore.departmentId);
            }

            SettingsCore.autoPrint = Cyrinor.Properties.Settings.Default.AUTO_PRINT;
            myLogger.Info("autoPrint=" + SettingsCore.autoPrint.ToString());

            // Through the properties, which only store the value.
            SettingsCore.PrintRhythmLead1 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.PRINT_RHYTHM_LEAD_1);
            myLogger.Info("rhythmLead1=" + SettingsCore.PrintRhythmLead1.ToString());

            SettingsCore.PrintRhythmLead2 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.PRINT_RHYTHM_LEAD_2);
            myLogger.Info("rhythmLead2=" + SettingsCore.PrintRhythmLead2.ToString());

            SettingsCore.PrintRhythmLead3 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.PRINT_RHYTHM_LEAD_3);
            myLogger.Info("rhythmLead3=" + SettingsCore.PrintRhythmLead3.ToString());

            extraCopies = (Enumeration.EXTRA_COPIES)Enum.Parse(typeof(Enumeration.EXTRA_COPIES), Properties.Settings.Default.PRINT_EXTRA_COPIES);
            myLogger.Info("extraCopies=" + SettingsCore.ExtraCopies.ToString());

            printRecordStatus = Cyrinor.Properties.Settings.Default.PRINT_RECORD_STATUS;
            myLogger.Info("printRecordStatus=" + printRecordStatus.ToString());

            SettingsCore.interpretation = (Enumeration.INTERPRETATION)Enum.Parse(typeof(Enumeration.INTERPRETATION), Cyrinor.Properties.Settings.Default.INTERPRETATION);
            // Stored in the field only; the dimension sets using it are rebuilt later by the
            // SampleResolution setter.
            SettingsCore.rate = (Enumeration.RATE)Enum.Parse(typeof(Enumeration.RATE), Cyrinor.Properties.Settings.Default.RATE);
            myLogger.Info("rate=" + SettingsCore.rate.ToString());

            // A failed parse writes the GAIN member with value 0 rather than keeping G_10.
            Enum.TryParse<Enumeration.GAIN>(Cyrinor.Properties.Settings.Default.GAIN, out SettingsCore.gain);
            myLogger.Info("gain=" + SettingsCore.gain.ToString());

            SettingsCore.view = (Enumeration.LEADS_VIEW)Enum.Parse(typeof(Enumeration.LEADS_VIEW), Cyrinor.Properties.Settings.Default.LEADS_VIEW);
            myLogger.Info("view=" + SettingsCore.view.ToString());

            SettingsCore.order = (Enumeration.LEADS_ORDER)Enum.Parse(typeof(Enumeration.LEADS_ORDER), Cyrinor.Properties.Settings.Default.LEADS_ORDER);
            myLogger.Info("order =" + SettingsCore.order.ToString());

            // The stored cart is a string; a non-integer value becomes 0.
            if(!int.TryParse(Cyrinor.Properties.Settings.Default.CART, NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.cart))
            {
                SettingsCore.cart = 0;
            }
            myLogger.Info("cart=" + cart.ToString());

            SettingsCore.connectivity = (Enumeration.CONNECTIVITY)Enum.Parse(typeof(Enumeration.CONNECTIVITY), Properties.Settings.Default.CONNECTIVITY.ToString());
            myLogger.Info("connectivity=" + SettingsCore.connectivity.ToString());

            SettingsCore.antialias = Properties.Settings.Default.ANTIALIAS;
            myLogger.Info("antialias=" + SettingsCore.antialias.ToString());

            SettingsCore.databasePath = Properties.Settings.Default.DATABASE_PATH;
            // DOCUMENTS resolves a relative name under the documents root and creates it.
            CheckPath(ref databasePath, Enumeration.PATH_TYPE_OUTPUT.DOCUMENTS);
            SettingsCore.databasePath = CheckLastBackSlash(databasePath);
            myLogger.Info("databasePath=" + SettingsCore.databasePath.ToString());

            int.TryParse(ConfigurationManager.AppSettings["DATABASE_LIMIT"], NumberStyles.Integer, CultureInfo.InvariantCulture, out databaseLimit);
            myLogger.Info("databaseLimit=" + SettingsCore.databaseLimit.ToString());

            SettingsCore.patientHeight = (Enumeration.PATIENT_HEIGHT)Enum.Parse(typeof(Enumeration.PATIENT_HEIGHT), Properties.Settings.Default.PATIENT_HEIGHT);
            myLogger.Info("patientHeight=" + SettingsCore.patientHeight.ToString());

            SettingsCore.patientWeight = (Enumeration.PATIENT_WEIGHT)Enum.Parse(typeof(Enumeration.PATIENT_WEIGHT), Properties.Settings.Default.PATIENT_WEIGHT);
            myLogger.Info("patientWeight=" + SettingsCore.patientWeight.ToString());

            // Forced true whatever was stored.
            SettingsCore.autoSaveLocal = true;
            myLogger.Info("autoSaveLocal=" + SettingsCore.autoSaveLocal.ToString());

            SettingsCore.qrsSound = Cyrinor.Properties.Settings.Default.QRS_SOUND;
            myLogger.Info("qrsSound=" + SettingsCore.qrsSound.ToString());

            SettingsCore.accessionNumber = (Enumeration.ACCESSION_NUMBER)Enum.Parse(typeof(Enumeration.ACCESSION_NUMBER), Cyrinor.Properties.Settings.Default.ACCESSION_NUMBER);
            myLogger.Info("accessionNumber=" + SettingsCore.accessionNumber.ToString());

            // HDPLUS_POWEROFF is stored as an integer; Enum.TryParse accepts its decimal text as a
            // numeric value.
            Enum.TryParse<Enumeration.HDPLUS_POWEROFF>(Properties.Settings.Default.HDPLUS_POWEROFF.ToString(), out SettingsCore.hdPlusPowerOff);
            myLogger.Info("hdPlusPowerOff=" + SettingsCore.hdPlusPowerOff.ToString());

            int.TryParse(Properties.Settings.Default.AUTO_BOOKMARK, NumberStyles.Integer, CultureInfo.InvariantCulture, out SettingsCore.autoBookmark);
            myLogger.Info("autoBookmark=" + SettingsCore.autoBookmark.ToString());

            SettingsCore.autoStat = Properties.Settings.Default.AUTO_STAT;
            myLogger.Info("autoStat=" + SettingsCore.autoStat.ToString());

            SettingsCore.autoHideToolbar = Properties.Settings.Default.AUTO_HIDE_TOOLBAR;
            myLogger.Info("autoHideToolbar=" + SettingsCore.autoHideToolbar.ToString());

            // Overwritten straight after by the DpiAuto setter, which takes either the measured
            // screen density or this same stored DPI.
            Dpi = Properties.Settings.Default.DPI;
            myLogger.Info("dpi=" + SettingsCore.Dpi.ToString());

            DpiAuto = Properties.Settings.Default.DPI_AUTO;
            myLogger.Info("dpiAuto=" + DpiAuto.ToString());

            SettingsCore.autoSend = Properties.Settings.Default.AUTO_SEND;
            myLogger.Info("autoSend=" + SettingsCore.autoSend.ToString());//requires autoSaveLocal = true
            if(SettingsCore.autoSend)
            {
                myLogger.Info("autoSend=true=autoSaveLocal");
                SettingsCore.autoSaveLocal = true;
            }

            // TOUCHPLUG_SETTINGS is a flat list of alternating keys and values, as SaveToDefault
            // writes it; an odd count would make list[j + 1] throw.
            List<string> list = Properties.Settings.Default.TOUCHPLUG_SETTINGS.Cast<string>().ToList();
            SettingsCore.touchPlugSettings = new Dictionary<string, string>();
            for(int j = 0; j < list.Count(); j += 2)
            {
                SettingsCore.touchPlugSettings.Add(list[j], list[j + 1]);
                // Values whose key ends in ".Password" are masked in the log.
                myLogger.Info("touchplug_settings=" + list[j] + " " + (list[j].EndsWith(".Password") ? "****" : list[j + 1]));
            }

            touchPlugGet = Properties.Settings.Default.TOUCHPLUG_GET;
            myLogger.Info("touchPlugGet=" + SettingsCore.touchPlugGet);

            touchPlugSend = Properties.Settings.Default.TOUCHPLUG_SEND;
            myLogger.Info("touchPlugSend=" + SettingsCore.touchPlugSend);


            runCommand = Properties.Settings.Default.RUN_COMMAND;
            myLogger.Info("runCommand=" + SettingsCore.runCommand.ToString());

            // A failed parse writes the enum's zero value. This step comes after Dpi, the display
            // rate, the print rate and the progress bar rate are loaded, because the setter
            // rebuilds the dimension sets from them and replaces the cutoff and heart times read
            // earlier.
            Enum.TryParse<Sample.SAMPLE_RESOLUTION>(Properties.Settings.Default.SAMPLE_RESOLUTION, out Sample.SAMPLE_RESOLUTION storedResolution);
            // Through the setter, so the sample time and the counts kept in samples follow the stored rate.
            SettingsCore.SampleResolution = storedResolution;
            myLogger.Info("SampleResolution=" + SettingsCore.sampleResolution.ToString());
            myLogger.Info("sampletime=" + SettingsCore.sampletime.ToString());

            SettingsCore.leadFailMask = Properties.Settings.Default.LEADFAIL_MASK;
            myLogger.Info("leadFailMask=" + SettingsCore.leadFailMask.ToString());

            SettingsCore.security = Properties.Settings.Default.SECURITY;
            myLogger.Info("security=" + SettingsCore.security.ToString());

            SettingsCore.pin = Properties.Settings.Default.PIN;
            // Only a mask is logged, never the PIN.
            myLogger.Info("pin=" + (string.IsNullOrEmpty(SettingsCore.pin) ? string.Empty : "****"));

            SettingsCore.bookmark = Properties.Settings.Default.BOOKMARK;
            myLogger.Info("bookmark=" + SettingsCore.bookmark.ToString());

            SettingsCore.bootScreen = Properties.Settings.Default.BOOTSCREEN;
            myLogger.Info("bootScreen=" + SettingsCore.bootScreen.ToString());

            SettingsCore.fullScreen = Properties.Settings.Default.FULLSCREEN;
            myLogger.Info("fullScreen=" + SettingsCore.fullScreen.ToString());

            SettingsCore.kiosk = Properties.Settings.Default.KIOSK;
            myLogger.Info("kiosk=" + SettingsCore.kiosk.ToString());

            SettingsCore.virtualKeyboard = Properties.Settings.Default.VIRTUAL_KEYBOARD;
            myLogger.Info("virtualKeyboard=" + SettingsCore.virtualKeyboard.ToString());

            SettingsCore.noHistory = Properties.Settings.Default.NO_HISTORY;
            myLogger.Info("noHistory=" + SettingsCore.noHistory.ToString());

            SettingsCore.smoothingFilter = Properties.Settings.Default.SMOOTHING_FILTER;
            myLogger.Info("smoothingFilter=" + SettingsCore.smoothingFilter.ToString());

            SettingsCore.SCPLpFilter = Properties.Settings.Default.SCP_LP_FILTER;
            myLogger.Info("SCPLpFilter=" + SettingsCore.SCPLpFilter.ToString());

            SettingsCore.AttachMedianPage = Properties.Settings.Default.ATTACH_MEDIAN_PAGE;
            myLogger.Info("AttachMedianPage=" + SettingsCore.AttachMedianPage.ToString());

            SettingsCore.PrintManOutput = (Enumeration.PRINT_MAN_OUTPUT)Enum.Parse(typeof(Enumeration.PRINT_MAN_OUTPUT), Properties.Settings.Default.PRINT_MAN_OUTPUT);
            myLogger.Info("PrintManOutput=" + SettingsCore.PrintManOutput.ToString());

            // Applying the preset assigns its three leads, but the explicit LEAD_EXTRA values read
            // right after replace them, so the stored leads always win.
            SettingsCore.LeadsExtraPreset = (Enumeration.LEAD_EXTRA_PRESET)Enum.Parse(typeof(Enumeration.LEAD_EXTRA_PRESET), Properties.Settings.Default.LEADS_EXTRA_PRESET);
            myLogger.Info("LeadsExtraPreset=" + SettingsCore.LeadsExtraPreset.ToString());

            SettingsCore.LeadExtraE1 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.LEAD_EXTRA_E1);
            myLogger.Info("LeadExtraE1=" + SettingsCore.LeadExtraE1.ToString());

            SettingsCore.LeadExtraE2 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.LEAD_EXTRA_E2);
            myLogger.Info("LeadExtraE2=" + SettingsCore.LeadExtraE2.ToString());

            SettingsCore.LeadExtraE3 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Properties.Settings.Default.LEAD_EXTRA_E3);
            myLogger.Info("LeadExtraE3=" + SettingsCore.LeadExtraE3.ToString());

            SettingsCore.RequiredFields = Properties.Settings.Default.REQUIRED_FIELDS;
            myLogger.Info("RequiredFields=" + SettingsCore.RequiredFields.ToString());

            SettingsCore.Alarms = Properties.Settings.Default.ALARMS;
            myLogger.Info("Alarms=" + SettingsCore.Alarms.ToString());

            SettingsCore.DisablePatientExtraData = Properties.Settings.Default.DISABLE_PATIENT_EXT_DATA;
            myLogger.Info("DisablePatientExtraData=" + SettingsCore.DisablePatientExtraData.ToString());


            SettingsCore.ArrhytmiaMode = Cyrinor.Properties.Settings.Default.ARRHYTHMIA_MODE;
            myLogger.Info("ArrhytmiaMode=" + SettingsCore.ArrhytmiaMode.ToString());


            SettingsCore.LeadReverse = Cyrinor.Properties.Settings.Default.LEAD_REVERSE;
            myLogger.Info("LeadReverse=" + SettingsCore.LeadReverse.ToString());


            SettingsCore.PaceMaker = Cyrinor.Properties.Settings.Default.PACEMAKER;
            myLogger.Info("PaceMaker=" + SettingsCore.PaceMaker.ToString());

            SettingsCore.RemoveEmptyFieldsPdf = Cyrinor.Properties.Settings.Default.REMOVE_EMPTY_FIELDS_PDF;
            myLogger.Info("RemoveEmptyFieldsPdf=" + RemoveEmptyFieldsPdf.ToString());

            SettingsCore.ShowSecondsInTimestamp = Cyrinor.Properties.Settings.Default.SHOW_SECONDS_IN_TIMESTAMP;
            myLogger.Info("ShowSecondsInTimestamp=" + ShowSecondsInTimestamp.ToString());

            myLogger.Debug(LOG_END);

            // Runs after both output paths are resolved, switching off SCP or PDF output when its
            // folder does not exist.
            CheckPathScpAndPdf();
        }

        private static void ReParseTouchPlugSetting(ITouchPlug plugin)
        {
            // Copies every plugin parameter into the shared store, replacing keys already there,
            // then gives the plugin the current cart and department list.
            SETTINGS setting = plugin.Settings;
            foreach(KeyValuePair<string, string> item in setting.Parameters)
            {
                // Remove before Add, because Dictionary.Add throws on an existing key.
                if(touchPlugSettings.ContainsKey(item.Key))
                {
                    touchPlugSettings.Remove(item.Key);
                }
                touchPlugSettings.Add(item.Key, item.Value);
            }
            setting.Cart = Cart;
            // Hands over the same list instance, so later changes to departmentIdList show up in
            // the plugin settings.
            setting.DepartmentIdList = DepartmentIdList;
        }

        public static void OverridePluginSettings(ITouchPlug plug, bool createNew = false)
        {

            // Each of seven keys, the plugin name plus ".PathFolderIn", ".PathFileIn",
            // ".PathFolderOut", ".PathFileOut", ".Username", ".Password" and ".Url", follows one
            // rule: with createNew a missing key is added empty, and an existing key is replaced
            // by the matching non-empty command-line value. Keys absent without createNew stay
            // absent.
            myLogger.Trace(LOG_BEGIN);
            SETTINGS setting = plug.Settings;

            //PathFileIn
            if(!setting.Parameters.ContainsKey(plug.Name + ".PathFolderIn") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".PathFolderIn", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".PathFolderIn;string.Empty");
            }
            if(setting.Parameters.ContainsKey(plug.Name + ".PathFolderIn"))
            {
                // The single & evaluates both comparisons; a null or empty PathFolder leaves the
                // stored value as it was.
                if((CommandLine.PathFolder != null) & (CommandLine.PathFolder != string.Empty))
                {
                    setting.Parameters.Remove(plug.Name + ".PathFolderIn");
                    setting.Parameters.Add(plug.Name + ".PathFolderIn", CommandLine.PathFolder);
                    myLogger.Trace("Add=" + plug.Name + ".PathFolderIn;PathFolder=" + CommandLine.PathFolder);
                }
                // The key is known to exist here, so the indexer cannot throw.
                myLogger.Trace("View=" + plug.Name + ".PathFolderIn;PathFolderIn=" + plug.Settings.Parameters[plug.Name + ".PathFolderIn"]);
            }

            if(!setting.Parameters.ContainsKey(plug.Name + ".PathFileIn") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".PathFileIn", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".PathFileIn;string.Empty");
            }
            if(setting.Parameters.ContainsKey(plug.Name + ".PathFileIn"))
            {
                if((CommandLine.PathFile != null) & (CommandLine.PathFile != string.Empty))
                {
                    setting.Parameters.Remove(plug.Name + ".PathFileIn");
                    setting.Parameters.Add(plug.Name + ".PathFileIn", CommandLine.PathFile);
                    myLogger.Trace("Add=" + plug.Name + ".PathFileIn;PathFile=" + CommandLine.PathFile);
                }
                myLogger.Trace("View=" + plug.Name + ".PathFileIn;PathFileIn=" + plug.Settings.Parameters[plug.Name + ".PathFileIn"]);
            }

            //PathFileOut
            if(!setting.Parameters.ContainsKey(plug.Name + ".PathFolderOut") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".PathFolderOut", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".PathFolderOut;string.Empty");
            }
            if(setting.Parameters.ContainsKey(plug.Name + ".PathFolderOut"))
            {
                // The same command-line folder fills both the input and output folder keys.
                if((CommandLine.PathFolder != null) & (CommandLine.PathFolder != string.Empty))
                {
                    setting.Parameters.Remove(plug.Name + ".PathFolderOut");
                    setting.Parameters.Add(plug.Name + ".PathFolderOut", CommandLine.PathFolder);
                    myLogger.Trace("Add=" + plug.Name + ".PathFolderOut;PathFolder=" + CommandLine.PathFolder);
                }
                myLogger.Trace("View=" + plug.Name + ".PathFolderOut;PathFolderOut=" + plug.Settings.Parameters[plug.Name + ".PathFolderOut"]);
            }

            //
            if(!setting.Parameters.ContainsKey(plug.Name + ".PathFileOut") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".PathFileOut", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".PathFileOut;string.Empty");
            }
            // The same command-line file path fills both the input and output file keys.
            if((setting.Parameters.ContainsKey(plug.Name + ".PathFileOut")) && (CommandLine.PathFile != null) && (CommandLine.PathFile != string.Empty))
            {
                setting.Parameters.Remove(plug.Name + ".PathFileOut");
                setting.Parameters.Add(plug.Name + ".PathFileOut", CommandLine.PathFile);
                myLogger.Trace("Add=" + plug.Name + ".PathFileOut;PathFile=" + CommandLine.PathFile);
            }

            if(!setting.Parameters.ContainsKey(plug.Name + ".Username") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".Username", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".Username;string.Empty");
            }
            if((setting.Parameters.ContainsKey(plug.Name + ".Username")) && (CommandLine.Username != null) && (CommandLine.Username != string.Empty))
            {
                setting.Parameters.Remove(plug.Name + ".Username");
                setting.Parameters.Add(plug.Name + ".Username", CommandLine.Username);
                myLogger.Trace("Add=" + plug.Name + ".Username;Username=" + CommandLine.Username);
            }

            if(!setting.Parameters.ContainsKey(plug.Name + ".Password") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".Password", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".Password;string.Empty");
            }
            if((setting.Parameters.ContainsKey(plug.Name + ".Password")) && (CommandLine.Password != null) && (CommandLine.Password != string.Empty))
            {
                setting.Parameters.Remove(plug.Name + ".Password");
                setting.Parameters.Add(plug.Name + ".Password", CommandLine.Password);
                // The password is masked in the log.
                myLogger.Trace("Add=" + plug.Name + ".Password;Password=****");
            }

            if(!setting.Parameters.ContainsKey(plug.Name + ".Url") & createNew)
            {
                setting.Parameters.Add(plug.Name + ".Url", string.Empty);
                myLogger.Trace("New=" + plug.Name + ".Url;string.Empty");
            }
            if((setting.Parameters.ContainsKey(plug.Name + ".Url")) && (CommandLine.Url != null) && (CommandLine.Url != string.Empty))
            {
                setting.Parameters.Remove(plug.Name + ".Url");
                setting.Parameters.Add(plug.Name + ".Url", CommandLine.Url);
                myLogger.Trace("Add=" + plug.Name + ".Url;Url=" + CommandLine.Url);
            }

            // Cart, department list and culture are always refreshed, whether or not any key
            // changed.
            setting.Cart = SettingsCore.Cart;
            myLogger.Trace("setting.Cart=" + setting.Cart.ToString());
            setting.DepartmentIdList = SettingsCore.DepartmentIdList;
            myLogger.Trace("setting.DepartmentId=" + setting.DepartmentIdList);
            // Built from Language with underscores turned into hyphens, as Culture does.
            setting.CultureInfo = new CultureInfo(SettingsCore.Language.ToString().Replace('_', '-'));
            myLogger.Trace("setting.CultureInfo=" + setting.CultureInfo);

            // The adjusted settings are assigned back to the plugin.
            plug.Settings = setting;

            myLogger.Trace(LOG_END);
        }

        /// <summary>
        /// Restituisce un oggetto Settings
        /// </summary>
        public static SETTINGS ParseTouchPlugSetting(ITouchPlug plugin)
        {
            // Builds a fresh SETTINGS for one plugin from the shared store and the current print
            // options; nothing in the shared store is changed.
            SETTINGS setting = new SETTINGS();
            setting.Parameters = new Dictionary<string, string>();
            setting.Translation = new Dictionary<string, string>();

            SETTINGS.CONNECTIVITY connState;
            // Mapped by enum name; a name missing from SETTINGS.CONNECTIVITY leaves its zero
            // value.
            Enum.TryParse<SETTINGS.CONNECTIVITY>(Connectivity.ToString(), out connState);
            setting.Connectivity = connState; //Internet active/not active

            // plugin.FieldsType is an enum type whose member names are the plugin's field names.
            foreach(System.Enum preference in System.Enum.GetValues(plugin.FieldsType))
            {
                string key = plugin.Name + "." + preference.ToString();
                string str = ResourceLocalizer.LocalizeString(key);
                // A translation is recorded only when the localizer returns text different from
                // the key itself.
                if(key != str) { setting.Translation.Add(key, str); } //letto il contenuto delle risorse

                // Only fields present in the shared store get a parameter; others are left out.
                if(touchPlugSettings.ContainsKey(key))
                {
                    setting.Parameters.Remove(key);
                    // A field named FilePatternOut always takes the current Pattern instead of its
                    // stored value.
                    if(preference.ToString() == "FilePatternOut") { setting.Parameters.Add(key, Pattern); }
                    else { setting.Parameters.Add(key, touchPlugSettings[key]); }
                }
            }

            setting.Printer = new PrinterSettings();
            // Both attachment options are set to false here regardless of AttachMedianPage.
            setting.Printer.AttachMeasurementMatrix = false;
            setting.Printer.AttachMedianPage = false;
            // NEW uses the colour wallpaper grid colours; every other grid colour uses the
            // black-and-white ones.
            if(gridColor == Enumeration.GRID_COLOR.NEW)
            {
                setting.Printer.ColorGrid1mm = System.Drawing.Color.FromArgb(wallpaperColorGrid);
                setting.Printer.ColorGrid5mm = System.Drawing.Color.FromArgb(wallpaperColorGridHi);
            }
            else
            {
                setting.Printer.ColorGrid1mm = System.Drawing.Color.FromArgb(wallpaperBWGrid);
                setting.Printer.ColorGrid5mm = System.Drawing.Color.FromArgb(wallpaperBWGridHi);
            }
            setting.Printer.CopiesNumber = 1;
            // These casts map by numeric value, so each printer enum must use the same numbers as
            // the matching setting: Gain passes 5, 10 or 20.
            setting.Printer.Gain = (PrinterSettings.GAIN)((int)Gain);
            setting.Printer.Grid = (PrinterSettings.GRID)PDFGrid;
            setting.Printer.LPFilterFreq = (PrinterSettings.LPFreq)FilterMuscolar;
            ECG.SCPDefs.LEAD[] rythm = { PrintRhythmLead1, PrintRhythmLead2, PrintRhythmLead3 };
            setting.Printer.RhythmLead = rythm;

            // Any accession number mode other than NOT_DISPLAYED shows it.
            if(accessionNumber == Enumeration.ACCESSION_NUMBER.NOT_DISPLAYED) { setting.Printer.ShowAccessionNumber = false; }
            else { setting.Printer.ShowAccessionNumber = true; }

            setting.Printer.ShowInterp = true;
            setting.Printer.ShowQTcB = QTcB;
            setting.Printer.ShowQTcF = QTcF;
            setting.Printer.ShowRace = DisplayRace;
            setting.Printer.ShowReportStatus = PrintRecordStatus;
            setting.Printer.Speed = (PrinterSettings.RATE_PRINT)PrintRate;
            setting.Printer.LeadsOrder = (PrinterSettings.LEADS_ORDER)SettingsCore.Order;
            setting.Printer.View = (PrinterSettings.LEADS_VIEW)SettingsCore.PrintView;
            setting.Printer.ShowSecondsInTimestamp = SettingsCore.ShowSecondsInTimestamp;
            setting.Printer.RemoveEmptyFields = SettingsCore.RemoveEmptyFieldsPdf;
            return setting;
        }

        public static void Load_SampleResolution_Default()
        {
            // Uses Enum.Parse, so an unknown stored name throws, and goes through the setter so
            // every derived count and dimension set is rebuilt.
            SettingsCore.SampleResolution = (Sample.SAMPLE_RESOLUTION)Enum.Parse(typeof(Sample.SAMPLE_RESOLUTION), Cyrinor.Properties.Settings.Default.SAMPLE_RESOLUTION);
        }

        public static void Load_Arrhythmia_Default()
        {
            // Discards an unsaved change by reading the stored value again; the following Load_
            // methods do the same for their settings.
            SettingsCore.ArrhytmiaMode = Cyrinor.Properties.Settings.Default.ARRHYTHMIA_MODE;
        }

        public static void Load_LeadReverse_Default()
        {
            SettingsCore.LeadReverse = Cyrinor.Properties.Settings.Default.LEAD_REVERSE;
        }

        public static void Load_RemoveEmptyFieldsPdf_Default()
        {
            SettingsCore.RemoveEmptyFieldsPdf = Cyrinor.Properties.Settings.Default.REMOVE_EMPTY_FIELDS_PDF;
        }

        public static void Load_ShowSecondsInTimestamp_Default()
        {
            SettingsCore.ShowSecondsInTimestamp = Cyrinor.Properties.Settings.Default.SHOW_SECONDS_IN_TIMESTAMP;
        }

        public static void Load_Rate_Default()
        {
            // Writes the field only; the dimension sets keep the old rate until one of their
            // setters runs again.
            SettingsCore.rate = (Enumeration.RATE)(Enum.Parse(typeof(Enumeration.RATE), Cyrinor.Properties.Settings.Default.RATE));
        }

        public static void Load_Muscle_Default()
        {
            SettingsCore.filterMuscolar = (Enumeration.LPFreq)(Enum.Parse(typeof(Enumeration.LPFreq), Cyrinor.Properties.Settings.Default.FILTER_MUSCOLAR));
        }

        public static void Load_Gain_Default()
        {
            SettingsCore.gain = (Enumeration.GAIN)(Enum.Parse(typeof(Enumeration.GAIN), Cyrinor.Properties.Settings.Default.GAIN));
        }

        public static void Load_View_Default()
        {
            // Resets both the screen and the print layout to their stored values.
            view = (Enumeration.LEADS_VIEW)(Enum.Parse(typeof(Enumeration.LEADS_VIEW), Cyrinor.Properties.Settings.Default.LEADS_VIEW));
            printView = (Enumeration.LEADS_VIEW)(Enum.Parse(typeof(Enumeration.LEADS_VIEW), Cyrinor.Properties.Settings.Default.PRINT_LEADS_VIEW));
        }

        public static bool IsChangedDpiMan()
        {
            float newDpi = 0;
            // Commas are read as decimal points; unparsable text gives 0, which counts as a change
            // unless Dpi is 0.
            float.TryParse(Cyrinor.views.PageSettingsView.txtDpi.Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out newDpi);
            if(SettingsCore.dpi != newDpi) { return true; }
            else { return false; }
        }

        public static bool IsChangedDpiAuto()
        {
            if(SettingsCore.dpiAuto != Cyrinor.views.PageSettingsView.slideDpiAuto.isChecked) { return true; }
            else { return false; }
        }

        public static bool IsChangedDisableLeadFailMask()
        {
            if(SettingsCore.leadFailMask != Cyrinor.views.PageSettingsView.slideLeadFailMask.isChecked) { return true; }
            else { return false; }
        }

        /// <summary>
        /// Enum.Parse throws when the selected tag is not a SAMPLE_RESOLUTION name.
        /// </summary>
        public static bool IsChangedSampleResolution()
        {
            if(SettingsCore.sampleResolution != (Sample.SAMPLE_RESOLUTION)Enum.Parse(typeof(Sample.SAMPLE_RESOLUTION), Cyrinor.views.PageSettingsView.rdoSampleResolution.SelectedTag)) { return true; }
            else { return false; }
        }
        public static bool IsChangedHdPlus()
        {
            // Compares the raw picker text, so a serial with a resolution suffix or in a different
            // letter case counts as changed.
            if(SettingsCore.hdplusSN != Cyrinor.views.PageSettingsView.pickBluetoothDevices.Text) { return true; }
            else { return false; }
        }
        public static bool CheckDirectory(string sDirPath, bool isNotFoundCreate)
        {
            // Returns true for an existing folder, false for a missing one unless creation is
            // allowed and succeeds; a creation error is logged and returns false.
            bool bValid = false;

            if(Directory.Exists(sDirPath))
            {
                return true;
            }

            if(!isNotFoundCreate) return bValid;

            try
            {
                Directory.CreateDirectory(sDirPath);
                bValid = true;
                myLogger.Trace(sDirPath);
            }
            catch(Exception ex)
            {
                bValid = false;
                myLogger.Error(ex.ToString());
            }

            return bValid;
        }

        public static bool CheckPath(ref string sPath, Enumeration.PATH_TYPE_OUTPUT pathTypeOutput)
        {
            // Turns a relative name into a full folder path under the shared documents root, or
            // under the process folder for ABSOLUTE, rewriting sPath by reference. The return
            // value says whether the folder exists afterwards.
            bool ret = false;     // return value
            bool bAbsSingle = false;  // single "/" at start of path
            bool bAbsDouble = false;  // double "//" at start of path, originating network share ()
            bool bAbsMono = false;  // single "/" at start of path, absolute 
            bool bAbsMonoRemove = false; // absolute path, start with "/" to be removed
            bool bslash = false; // end with "/"
            string sExtStorageDir = String.Empty;
            bool result;
            // Blank input returns false before sPath is touched.
            if(sPath.Trim() == string.Empty) { return false; }
            sPath = sPath.Replace('\\', '/');

            // Because bAbsSingle is set whenever the path starts with a slash, any name beginning
            // with "/", including network "//" names, takes the final else branch and is only
            // checked for existence.
            if(sPath.StartsWith("/")) { bAbsSingle = true; }   // is this: /
            if(sPath.IndexOf("//") == 0) { bAbsDouble = true; }   // is this: //
            if(sPath.StartsWith("/") & (!bAbsSingle & !bAbsDouble)) { bAbsMono = true; bAbsMonoRemove = true; }   // is this: /path/
            // A name without a leading slash is treated as relative and resolved below.
            if(!sPath.StartsWith("/") & (!bAbsSingle & !bAbsDouble) & !bAbsMonoRemove) { bAbsMono = true; bAbsMonoRemove = false; }   // is this: path/
            if(sPath.EndsWith("/") & (!bAbsSingle & !bAbsDouble)) { bslash = true; }   // is this: /xxx/

            if(bAbsMono & (!bAbsSingle & !bAbsDouble))
            {
                if(bAbsMonoRemove) { sPath = sPath.Remove(0, 1); }
                // Relative names always leave this branch ending in a slash, even when the method
                // returns false.
                if(!bslash) { sPath = sPath + "/"; }

                // ABSOLUTE keeps the name relative to the process folder; DOWNLOAD and DOCUMENTS
                // both use the public Documents folder from Kitkat on and Downloads before it,
                // falling back to the personal folder when StorageHelper reports external storage
                // unusable.
                switch(pathTypeOutput)
                {
                    case Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE:
                        sExtStorageDir = "/";//non serve tanto riassegno il path e controllo
                        break;
                    case Enumeration.PATH_TYPE_OUTPUT.DOWNLOAD:
                        result = StorageHelper.isExternalStorageReadableAndWritable();
                        if(SdkVersion >= ((int)BuildVersionCodes.Kitkat)) //4.4
                        {
                            if(result) { sExtStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path; }
                            else { sExtStorageDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); }
                        }
                        else
                        {
                            if(result) { sExtStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path; }
                            else { sExtStorageDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); }
                        }
                        // The chosen storage folder is created when missing.
                        if(!Directory.Exists(sExtStorageDir)) { Directory.CreateDirectory(sExtStorageDir); }
                        break;
                    case Enumeration.PATH_TYPE_OUTPUT.DOCUMENTS:
                    default:
                        result = StorageHelper.isExternalStorageReadableAndWritable();
                        if(SdkVersion >= ((int)BuildVersionCodes.Kitkat)) //4.4
                        {
                            if(result) { sExtStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path; }
                            else { sExtStorageDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); }
                        }
                        else
                        {
                            if(result) { sExtStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path; }
                            else { sExtStorageDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); }
                        }
                        if(!Directory.Exists(sExtStorageDir)) { Directory.CreateDirectory(sExtStorageDir); }
                        break;
                }

                sExtStorageDir = sExtStorageDir.Replace('\\', '/');
                // The storage folder itself must exist; it is never created here.
                result = CheckDirectory(sExtStorageDir, false);
                if(!result) { return false; }
                // A trailing slash is ensured so the root name can be appended directly.
                if(!sExtStorageDir.EndsWith("/")) { sExtStorageDir += "/"; }

                //cartella radice di documenti
                if(pathTypeOutput != Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE) { result = CheckDirectory(sExtStorageDir + dirRootDocuments, true); }
                if(!result) { return false; }

                if(pathTypeOutput == Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE)
                {
                    sPath = string.Empty + sPath;
                }
                else
                {
                    // With storage "/storage/Documents", root "app/" and name "pdf", the result is
                    // "/storage/Documents/app/pdf/".
                    sPath = sExtStorageDir + dirRootDocuments + sPath;
                }

                bool restriceted = false;
                if(pathTypeOutput != Enumeration.PATH_TYPE_OUTPUT.ABSOLUTE) { restriceted = true; }

                // Only DOWNLOAD and DOCUMENTS create the final folder; an ABSOLUTE relative name
                // must already exist.
                result = CheckDirectory(sPath, restriceted);
                if(!result) { return false; }
                ret = true;
            }
            else
            {
                // Names beginning with a slash are kept as given and never created.
                result = CheckDirectory(sPath, false);
                if(!result) { return false; }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Disable scp/pdf output if their path does not exist
        /// </summary>
        private static void CheckPathScpAndPdf()
        {
            // Turns off each output whose folder is missing, without creating it.
            if(!CheckDirectory(pathScp, false)) { scp = false; }
            if(!CheckDirectory(pathPdf, false)) { pdf = false; }
        }

        /// <summary>
        /// Assambla path nella forma /
        /// </summary>
        private static string CheckLastBackSlash(string sPath)
        {
            // Backslashes become slashes and one trailing slash is ensured, so "a\\b" becomes
            // "a/b/" and an empty string becomes "/".
            sPath = sPath.Replace('\\', '/');
            if(!sPath.EndsWith("/")) { sPath += "/"; }
            return sPath;
        }

        /// <summary>
        /// Check fields path/maschere in settings/pagesettings.xaml
        /// </summary>
        private static bool CheckFields()
        {
            // Validates the three folder fields on the settings page, writing back the resolved
            // paths; a failure returns false after all three are checked.
            bool bValid = true;
            string sPath = string.Empty;

            //chek pathScp
            sPath = Cyrinor.views.PageSettingsView.txtPathScp.Text.Trim();
            // An empty field falls back to an "scp/" folder under the shared documents root.
            if(sPath == string.Empty)
            {
                sPath = "scp/";
                SettingsCore.CheckPath(ref sPath, Enumeration.PATH_TYPE_OUTPUT.DOWNLOAD);
            }
            // The folder is created when missing; if that fails the SCP switch is turned off.
            if(SettingsCore.CheckDirectory(sPath, true))
            {
                Cyrinor.views.PageSettingsView.txtPathScp.Text = sPath;
            }
            else
            {
                Cyrinor.views.PageSettingsView.slideSCP.isChecked = false;
                bValid = false;
            }
            // The text always ends in a slash, even when validation failed.
            Cyrinor.views.PageSettingsView.txtPathScp.Text = SettingsCore.CheckLastBackSlash(Cyrinor.views.PageSettingsView.txtPathScp.Text);

            //check pathPdf
            sPath = Cyrinor.views.PageSettingsView.txtPathPdf.Text.Trim();
            if(sPath == string.Empty)
            {
                sPath = "pdf/";
                SettingsCore.CheckPath(ref sPath, Enumeration.PATH_TYPE_OUTPUT.DOWNLOAD);
            }
            if(SettingsCore.CheckDirectory(sPath, true))
            {
                Cyrinor.views.PageSettingsView.txtPathPdf.Text = sPath;
            }
            else
            {
                Cyrinor.views.PageSettingsView.slidePDF.isChecked = false;
                bValid = false;
            }

            Cyrinor.views.PageSettingsView.txtPathPdf.Text = SettingsCore.CheckLastBackSlash(Cyrinor.views.PageSettingsView.txtPathPdf.Text);

            //cheackpatma databasepath
            sPath = Cyrinor.views.PageSettingsView.txtDatabasePath.Text.Trim();
            // An empty database field falls back to a "database" folder under the documents root;
            // there is no switch to turn off on failure.
            if(sPath == string.Empty)
            {
                sPath = "database";
                SettingsCore.CheckPath(ref sPath, Enumeration.PATH_TYPE_OUTPUT.DOCUMENTS);
            }

            if(SettingsCore.CheckDirectory(sPath, true))
            {
                Cyrinor.views.PageSettingsView.txtDatabasePath.Text = sPath;
            }
            else
            {
                bValid = false;
            }
            Cyrinor.views.PageSettingsView.txtDatabasePath.Text = SettingsCore.CheckLastBackSlash(Cyrinor.views.PageSettingsView.txtDatabasePath.Text);

            return bValid;
        }

        public static bool Save()
        {
            // Copies the settings page controls into the fields in a fixed order. Every early
            // return false leaves the fields assigned before it already changed; nothing is rolled
            // back.
            myLogger.Debug(LOG_BEGIN);
            // Folder checks come first, so an invalid folder stops Save before any field is
            // touched.
            if(!SettingsCore.CheckFields()) { return false; }

            // An empty radio selection keeps the current grid style; the same rule applies to the
            // order and grid radios below.
            if(Cyrinor.views.PageSettingsView.rdoGrid.SelectedValue != string.Empty)
            {
                SettingsCore.GridStyle = (Enumeration.GRID)Enum.Parse(typeof(Enumeration.GRID), Cyrinor.views.PageSettingsView.rdoGrid.SelectedTag);
            }
            SettingsCore.view = (Enumeration.LEADS_VIEW)Enum.Parse(typeof(Enumeration.LEADS_VIEW), Cyrinor.views.PageSettingsView.pickView.SelectedTag.ToString());
            if(Cyrinor.views.PageSettingsView.rdoOrder.SelectedValue != string.Empty)
            {
                SettingsCore.order = (Enumeration.LEADS_ORDER)Enum.Parse(typeof(Enumeration.LEADS_ORDER), Cyrinor.views.PageSettingsView.rdoOrder.SelectedTag);
            }
            SettingsCore.Department = Cyrinor.views.PageSettingsView.txtDepartment.Text;
            SettingsCore.headerLogoPath = Cyrinor.views.PageSettingsView.txtHeaderLogo.Text;

            SettingsCore.filterAC = (Enumeration.ACFreq)Enum.Parse(typeof(Enumeration.ACFreq), Cyrinor.views.PageSettingsView.pickFilterAC.SelectedTag);
            SettingsCore.filterMuscolar = (Enumeration.LPFreq)Enum.Parse(typeof(Enumeration.LPFreq), Cyrinor.views.PageSettingsView.pickFilterMUSCOLAR.SelectedTag);

            SettingsCore.gain = (Enumeration.GAIN)Enum.Parse(typeof(Enumeration.GAIN), Cyrinor.views.PageSettingsView.pickGain.SelectedTag);
            SettingsCore.rate = (Enumeration.RATE)Enum.Parse(typeof(Enumeration.RATE), Cyrinor.views.PageSettingsView.pickRate.SelectedTag);
            // Through the setter, so the thread culture and the localizer change at once.
            SettingsCore.Language = (Enumeration.LANGUAGE)Enum.Parse(typeof(Enumeration.LANGUAGE), Cyrinor.views.PageSettingsView.pickLanguage.SelectedTag);

            // Through the setter, so sampletime and all dimension sets are rebuilt; a resolution
            // suffix on the device serial can override this just below.
            SettingsCore.SampleResolution = (Sample.SAMPLE_RESOLUTION)Enum.Parse(typeof(Sample.SAMPLE_RESOLUTION), Cyrinor.views.PageSettingsView.rdoSampleResolution.SelectedTag);


            string sn = string.Empty;
            sn = Cyrinor.views.PageSettingsView.pickBluetoothDevices.Text.ToUpperInvariant();
            // Choosing a different device clears the stored MAC address.
            if(SettingsCore.hdplusSN != Cyrinor.views.PageSettingsView.pickBluetoothDevices.Text.ToUpperInvariant())
            {
                SettingsCore.hdplusMacAddress = null;
            }

            // A serial written as "SN@500" keeps "SN" and applies resolution 500; a suffix that is
            // not a defined resolution number is ignored and the current resolution kept.
            if(sn.Contains("@"))
            {
                var tmp = sn.Split('@');
                sn = tmp[0];
                Sample.SAMPLE_RESOLUTION res = SettingsCore.sampleResolution;
                try
                {
                    ushort tmpRes = 0;
                    if(ushort.TryParse(tmp[1], out tmpRes))
                    {
                        if(!Enum.IsDefined(typeof(Sample.SAMPLE_RESOLUTION), tmpRes)) { throw new ArgumentException(); }
                        res = (Sample.SAMPLE_RESOLUTION)tmpRes;
                    }
                    else { throw new ArgumentException(); }
                }
                catch { };
                // Applied through the setter again so the derived counts follow the suffix.
                SampleResolution = res;
            }
            SettingsCore.hdplusSN = sn;
            SettingsCore.pediatric = Cyrinor.views.PageSettingsView.slidePediatric.isChecked;
            SettingsCore.qTcB = Cyrinor.views.PageSettingsView.slideQTcB.isChecked;
            SettingsCore.qTcF = Cyrinor.views.PageSettingsView.slideQTcF.isChecked;
            SettingsCore.displayRace = Cyrinor.views.PageSettingsView.slideDisplayRace.isChecked;
            SettingsCore.pattern = Cyrinor.views.PageSettingsView.txtPattern.Text;
            SettingsCore.pathPdf = Cyrinor.views.PageSettingsView.txtPathPdf.Text;
            SettingsCore.pathScp = Cyrinor.views.PageSettingsView.txtPathScp.Text;
            SettingsCore.autoPrint = Cyrinor.views.PageSettingsView.slideAutoPrint.isChecked;
            SettingsCore.pdf = Cyrinor.views.PageSettingsView.slidePDF.isChecked;
            SettingsCore.scp = Cyrinor.views.PageSettingsView.slideSCP.isChecked;

            SettingsCore.interpretationType = (Enumeration.INTERPRETATION_TYPE)Enum.Parse(typeof(Enumeration.INTERPRETATION_TYPE), Cyrinor.views.PageSettingsView.lblInterpretationType.Tag.ToString());
            SettingsCore.interpretation = (Enumeration.INTERPRETATION)Enum.Parse(typeof(Enumeration.INTERPRETATION), Cyrinor.views.PageSettingsView.pickInterpretation.SelectedTag);
            SettingsCore.printRate = (Enumeration.RATE_PRINT)Enum.Parse(typeof(Enumeration.RATE_PRINT), Cyrinor.views.PageSettingsView.pickPrintRate.SelectedTag);

            // Rebuilds the print dimensions with the rate chosen just above.
            SettingsCore.DimAndTimePrint = new DIMENSIONANDTIME { rate = SettingsCore.PrintRate };

            // The PDF grid is set before the print grid because the PrintGrid setter also writes
            // PDFGrid.
            if(Cyrinor.views.PageSettingsView.rdoPDFGrid.SelectedValue != string.Empty)
            {
                SettingsCore.PDFGrid = (Enumeration.GRID)Enum.Parse(typeof(Enumeration.GRID), Cyrinor.views.PageSettingsView.rdoPDFGrid.SelectedTag);
            }
            if(Cyrinor.views.PageSettingsView.rdoPrintGrid.SelectedValue != string.Empty)
            {
                SettingsCore.PrintGrid = (Enumeration.GRID)Enum.Parse(typeof(Enumeration.GRID), Cyrinor.views.PageSettingsView.rdoPrintGrid.SelectedTag);
            }
            SettingsCore.printView = (Enumeration.LEADS_VIEW)Enum.Parse(typeof(Enumeration.LEADS_VIEW), Cyrinor.views.PageSettingsView.pickPrintView.SelectedTag);

            ushort iValue = 0;
            // The cart must fit in a ushort; a negative, too large or non-numeric entry resets it
            // to 0 and makes Save return false.
            if(ushort.TryParse(Cyrinor.views.PageSettingsView.txtCart.Text, out iValue)) { SettingsCore.Cart = iValue; }
            else
            {
                SettingsCore.Cart = 0;
                Cyrinor.views.PageSettingsView.txtCart.Text = SettingsCore.Cart.ToString();
                return false;
            }

            SettingsCore.departmentId = Cyrinor.views.PageSettingsView.txtDepartmentId.Text;
            // An invalid department list resets the id to "0" and fails Save; departmentIdList
            // still holds the ids parsed before the bad token.
            if(!SettingsCore.SetDepartmentIdList(SettingsCore.departmentId))
            {
                SettingsCore.departmentId = "0";
                Cyrinor.views.PageSettingsView.txtDepartmentId.Text = SettingsCore.departmentId;
                return false;
            }

            // Unboxes the label tag, so it must hold a CONNECTIVITY value.
            SettingsCore.connectivity = (Enumeration.CONNECTIVITY)Cyrinor.views.PageSettingsView.lblConnectivity.Tag;

            SettingsCore.gridColor = (Enumeration.GRID_COLOR)Enum.Parse(typeof(Enumeration.GRID_COLOR), Cyrinor.views.PageSettingsView.rdoGridColor.SelectedTag);
            SettingsCore.printRate = (Enumeration.RATE_PRINT)Enum.Parse(typeof(Enumeration.RATE_PRINT), Cyrinor.views.PageSettingsView.pickPrintRate.SelectedTag);

            SettingsCore.printRhythmLead1 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickRhythmLead1.SelectedTag);
            SettingsCore.printRhythmLead2 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickRhythmLead2.SelectedTag);
            SettingsCore.printRhythmLead3 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickRhythmLead3.SelectedTag);

            SettingsCore.extraCopies = (Enumeration.EXTRA_COPIES)Enum.Parse(typeof(Enumeration.EXTRA_COPIES), Cyrinor.views.PageSettingsView.pickCopies.SelectedTag);

            SettingsCore.antialias = Cyrinor.views.PageSettingsView.slideAntialias.isChecked;
            SettingsCore.patientWeight = (Enumeration.PATIENT_WEIGHT)Enum.Parse(typeof(Enumeration.PATIENT_WEIGHT), Cyrinor.views.PageSettingsView.pickPatientWeight.SelectedTag);
            SettingsCore.patientHeight = (Enumeration.PATIENT_HEIGHT)Enum.Parse(typeof(Enumeration.PATIENT_HEIGHT), Cyrinor.views.PageSettingsView.pickPatientHeight.SelectedTag);

            SettingsCore.printRecordStatus = Cyrinor.views.PageSettingsView.slidePrintRecordStatus.isChecked;
            SettingsCore.qrsSound = Cyrinor.views.PageSettingsView.slideQrsSound.isChecked;
            SettingsCore.autoStat = Cyrinor.views.PageSettingsView.slideAutoStat.isChecked;
            SettingsCore.sendStatistics = Cyrinor.views.PageSettingsView.slideSendStatistics.isChecked;//needed before logconfig
            // The statistics rule in NLog follows the switch immediately.
            SettingsCore.CheckSendStatistics(sendStatistics);

            SettingsCore.autoHideToolbar = Cyrinor.views.PageSettingsView.slideAutoHideToolbar.isChecked;

            // Auto-send is changed only when a send plugin is selected or the switch is off, so it
            // cannot be switched on without a plugin.
            if((Cyrinor.views.PageSettingsView.pickTouchPlugSend.SelectedValue != string.Empty) | (Cyrinor.views.PageSettingsView.slideAutoSend.isChecked == false))
            {
                SettingsCore.autoSend = Cyrinor.views.PageSettingsView.slideAutoSend.isChecked;
                if(SettingsCore.autoSend) { SettingsCore.autoSaveLocal = true; }
            }
            SettingsCore.autoSaveLocal = true;//FORZA TRUE XKE SEMPRE TRUE

            SettingsCore.accessionNumber = (Enumeration.ACCESSION_NUMBER)Enum.Parse(typeof(Enumeration.ACCESSION_NUMBER), Cyrinor.views.PageSettingsView.pickAccessionNumber.SelectedTag);
            SettingsCore.hdPlusPowerOff = (Enumeration.HDPLUS_POWEROFF)Enum.Parse(typeof(Enumeration.HDPLUS_POWEROFF), Cyrinor.views.PageSettingsView.pickHdPlusPowerOff.SelectedTag);
            SettingsCore.progressbarLead = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickProgressBarLead.SelectedTag);
            int autoBookmarkValue = 0;
            // A non-numeric entry gives 0.
            int.TryParse(Cyrinor.views.PageSettingsView.txtAutoBookmark.Text, out autoBookmarkValue);
            SettingsCore.autoBookmark = autoBookmarkValue;

            SettingsCore.touchPlugGet = Cyrinor.views.PageSettingsView.pickTouchPlugGet.SelectedTag.ToString();
            SettingsCore.touchPlugSend = Cyrinor.views.PageSettingsView.pickTouchPlugSend.SelectedTag.ToString();

            // Runs after the cart and department list are updated, so each plugin receives the new
            // values.
            foreach(var item in Cyrinor.views.MainFormView.myTouchPlugins)
            {
                ReParseTouchPlugSetting(item);
            }

            SettingsCore.databasePath = Cyrinor.views.PageSettingsView.txtDatabasePath.Text;

            SettingsCore.runCommand = Cyrinor.views.PageSettingsView.txtRunCommand.Text;

            // The DpiAuto setter resets Dpi to the measured or stored value; a manual value typed
            // on the page is applied at the end of Save.
            SettingsCore.DpiAuto = Cyrinor.views.PageSettingsView.slideDpiAuto.isChecked;

            SettingsCore.simpleUI = Cyrinor.views.PageSettingsView.slideSimpleUI.isChecked;
            SettingsCore.leadFailMask = Cyrinor.views.PageSettingsView.slideLeadFailMask.isChecked;
            SettingsCore.security = Cyrinor.views.PageSettingsView.slideSecurity.isChecked;
            SettingsCore.pin = Cyrinor.views.PageSettingsView.txtPin.Text;
            SettingsCore.fullScreen = Cyrinor.views.PageSettingsView.slideFullScreen.isChecked;
            SettingsCore.kiosk = Cyrinor.views.PageSettingsView.slideKiosk.isChecked;
            SettingsCore.bookmark = Cyrinor.views.PageSettingsView.slideManBookmark.isChecked;
            SettingsCore.bootScreen = Cyrinor.views.PageSettingsView.slideBootScreen.isChecked;
            SettingsCore.noHistory = Cyrinor.views.PageSettingsView.slideNoHistory.isChecked;
            SettingsCore.SCPLpFilter = Cyrinor.views.PageSettingsView.slideECGLpFilter.isChecked;
            SettingsCore.AttachMedianPage = Cyrinor.views.PageSettingsView.slideAttachMedianPage.isChecked;
            SettingsCore.PrintManOutput = (Enumeration.PRINT_MAN_OUTPUT)Enum.Parse(typeof(Enumeration.PRINT_MAN_OUTPUT), Cyrinor.views.PageSettingsView.rdoPrintManOutput.SelectedTag);
            SettingsCore.RequiredFields = Cyrinor.views.PageSettingsView.slideRequiredFields.isChecked;

            SettingsCore.Alarms = Cyrinor.views.PageSettingsView.slideAlarms.isChecked;
            SettingsCore.DisablePatientExtraData = Cyrinor.views.PageSettingsView.slideDisablePatientExtData.isChecked;

            // Any preset other than Custom has already assigned its leads in the setter; only
            // Custom reads the three lead pickers.
            SettingsCore.LeadsExtraPreset = (Enumeration.LEAD_EXTRA_PRESET)Enum.Parse(typeof(Enumeration.LEAD_EXTRA_PRESET), Cyrinor.views.PageSettingsView.pickLeadExtraPreset.SelectedTag);
            if(SettingsCore.LeadsExtraPreset == Enumeration.LEAD_EXTRA_PRESET.Custom)
            {
                SettingsCore.LeadExtraE1 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickLeadExtraE1.SelectedTag);
                SettingsCore.LeadExtraE2 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickLeadExtraE2.SelectedTag);
                SettingsCore.LeadExtraE3 = (ECG.SCPDefs.LEAD)Enum.Parse(typeof(ECG.SCPDefs.LEAD), Cyrinor.views.PageSettingsView.pickLeadExtraE3.SelectedTag);
            }
            // Rebuilds the lead layout with the current lead count, the extra and rhythm leads,
            // the progress bar lead, and true when the order is ASCH.
            Enumeration.LeadFacility.Create(
                Enumeration.LeadFacility.Instance.NumOfLeads,
                new ECG.SCPDefs.LEAD[] { SettingsCore.LeadExtraE1, SettingsCore.LeadExtraE2, SettingsCore.LeadExtraE3 },
                new ECG.SCPDefs.LEAD[] { SettingsCore.PrintRhythmLead1, SettingsCore.PrintRhythmLead2, SettingsCore.PrintRhythmLead3 },
                SettingsCore.ProgressbarLead,
                SettingsCore.Order == Enumeration.LEADS_ORDER.ASCH ? true : false);



            SettingsCore.ArrhytmiaMode = Cyrinor.views.PageSettingsView.slideArrhythmiaMode.isChecked;

            SettingsCore.LeadReverse = Cyrinor.views.PageSettingsView.slideLeadReverse.isChecked;

            SettingsCore.PaceMaker = Cyrinor.views.PageSettingsView.slidePaceMaker.isChecked;


            // A manual DPI is applied only when auto DPI is off and the field is neither blank nor
            // "0"; "96,5" is read as 96.5.
            if(!SettingsCore.DpiAuto && (Cyrinor.views.PageSettingsView.txtDpi.Text.Trim() != string.Empty) && (Cyrinor.views.PageSettingsView.txtDpi.Text.Trim() != "0"))
            {
                float newDPI = 0;
                float.TryParse(Cyrinor.views.PageSettingsView.txtDpi.Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out newDPI);
                if((SettingsCore.Dpi != newDPI) && (newDPI != 0))
                {
                    SettingsCore.Dpi = newDPI;
                }
            }

            myLogger.Debug(LOG_END);
            return true;
        }

        public static void CheckSendStatistics(bool sendStats)
        {
            // When enabled and the NLog configuration has a target named "ws", a rule sending
            // every logger at Info level to it is added, unless a rule already uses that target.
            if(sendStats)
            {
                var config = LogManager.Configuration;
                var target = config.FindTargetByName("ws"); //gets target logger from config
                if(target != null)
                {
                    bool found = false;
                    foreach(var item in config.LoggingRules)
                    {
                        foreach(var item2 in item.Targets)
                        {
                            if(item2.Name == "ws") { found = true; break; }
                        }
                        if(found) { break; }

                    }
                    if(!found)
                    {
                        // The rule matches every logger name with the "*" pattern.
                        LoggingRule rule = new LoggingRule("*", LogLevel.Info, target); //creates a rule from target
                        config.LoggingRules.Add(rule);
                        // Reassigning the configuration makes NLog apply the changed rules, and
                        // the shared logger is fetched again afterwards.
                        LogManager.Configuration = config;
                        myLogger = LogManager.GetLogger("default");
                    }
                }
            }
            else
            {
                // When disabled, only the first rule using the "ws" target is removed.
                bool found = false;
                LoggingRule rule = null;
                var config = LogManager.Configuration;
                foreach(var item in config.LoggingRules)
                {
                    foreach(var item2 in item.Targets)
                    {
                        if(item2.Name == "ws")
                        {
                            found = true;
                            break;
                        }
                    }
                    if(found)
                    {
                        rule = item;
                        break;
                    }
                }
                if((rule != null) & found)
                {
                    config.LoggingRules.Remove(rule); //remove the Rule which contains target

                    LogManager.Configuration = config;
                    myLogger = LogManager.GetLogger("default");
                }
            }
        }

        public static void SaveDepartmentId()
        {
            // Saves only the department id text, without the other settings.
            Cyrinor.Properties.Settings.Default.DEPARTMENT_ID = SettingsCore.departmentId;
            Cyrinor.Properties.Settings.Default.Save();
        }

        public static bool SaveDeviceInfo()
        {
            Cyrinor.Properties.Settings.Default.HDPLUS_SN = SettingsCore.hdplusSN;
            // Goes through the property, so null is stored while DisableMacAddressConn is true.
            Cyrinor.Properties.Settings.Default.HDPLUS_MACADDRESS = SettingsCore.HDplusMacAddress;
            Cyrinor.Properties.Settings.Default.Save();
            return true;
        }
        public static bool SaveToDefault()
        {
            // Validates and applies the page through Save first; when Save fails nothing is
            // written to the stored settings.
            myLogger.Debug(LOG_BEGIN);
            if(!SettingsCore.Save()) { return false; }
            Cyrinor.Properties.Settings.Default.GRID = SettingsCore.gridStyle.ToString();
            Cyrinor.Properties.Settings.Default.LEADS_VIEW = SettingsCore.view.ToString();
            Cyrinor.Properties.Settings.Default.LEADS_ORDER = SettingsCore.order.ToString();
            Cyrinor.Properties.Settings.Default.DEPARTMENT = SettingsCore.department.ToString();
            Cyrinor.Properties.Settings.Default.HEADER_LOGO_PATH = SettingsCore.headerLogoPath.ToString();
            Cyrinor.Properties.Settings.Default.FILTER_AC = SettingsCore.filterAC.ToString();
            Cyrinor.Properties.Settings.Default.FILTER_HP = SettingsCore.filterHP.ToString();
            Cyrinor.Properties.Settings.Default.FILTER_MUSCOLAR = SettingsCore.filterMuscolar.ToString();
            Cyrinor.Properties.Settings.Default.GAIN = SettingsCore.gain.ToString();
            Cyrinor.Properties.Settings.Default.RATE = SettingsCore.rate.ToString();
            Cyrinor.Properties.Settings.Default.LANGUAGE = SettingsCore.Language.ToString();
            Cyrinor.Properties.Settings.Default.HDPLUS_SN = SettingsCore.hdplusSN.ToString();
            // Also read through the property, so the stored MAC address is null while
            // DisableMacAddressConn is true.
            Cyrinor.Properties.Settings.Default.HDPLUS_MACADDRESS = SettingsCore.HDplusMacAddress;
            Cyrinor.Properties.Settings.Default.PEDIATRIC = SettingsCore.pediatric;
            Cyrinor.Properties.Settings.Default.QTCB = SettingsCore.QTcB;
            Cyrinor.Properties.Settings.Default.QTCF = SettingsCore.QTcF;
            Cyrinor.Properties.Settings.Default.DISPLAY_RACE = SettingsCore.displayRace;
            Cyrinor.Properties.Settings.Default.INTERPRETATION_TYPE = SettingsCore.interpretationType.ToString();
            Cyrinor.Properties.Settings.Default.INTERPRETATION = SettingsCore.interpretation.ToString();
            Cyrinor.Properties.Settings.Default.PATTERN = SettingsCore.pattern.ToString();
            Cyrinor.Properties.Settings.Default.PATH_PDF = SettingsCore.pathPdf.ToString();
            Cyrinor.Properties.Settings.Default.PATH_SCP = SettingsCore.pathScp.ToString();
            Cyrinor.Properties.Settings.Default.AUTO_PRINT = SettingsCore.autoPrint;
            Cyrinor.Properties.Settings.Default.SCP = SettingsCore.scp;
            Cyrinor.Properties.Settings.Default.PDF = SettingsCore.pdf;
            Cyrinor.Properties.Settings.Default.PRINT_GRID = SettingsCore.printGrid.ToString();
            Cyrinor.Properties.Settings.Default.PDF_GRID = SettingsCore.PDFGrid.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_LEADS_VIEW = SettingsCore.printView.ToString();
            Cyrinor.Properties.Settings.Default.CART = SettingsCore.Cart.ToString();
            Cyrinor.Properties.Settings.Default.DEPARTMENT_ID = SettingsCore.departmentId.ToString();
            Cyrinor.Properties.Settings.Default.CONNECTIVITY = SettingsCore.connectivity.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_RATE = SettingsCore.printRate.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_RHYTHM_LEAD_1 = SettingsCore.printRhythmLead1.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_RHYTHM_LEAD_2 = SettingsCore.printRhythmLead2.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_RHYTHM_LEAD_3 = SettingsCore.printRhythmLead3.ToString();
            Cyrinor.Properties.Settings.Default.GRID_COLOR = SettingsCore.gridColor.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_EXTRA_COPIES = SettingsCore.extraCopies.ToString();
            Cyrinor.Properties.Settings.Default.ANTIALIAS = SettingsCore.antialias;
            Cyrinor.Properties.Settings.Default.PATIENT_HEIGHT = SettingsCore.patientHeight.ToString();
            Cyrinor.Properties.Settings.Default.PATIENT_WEIGHT = SettingsCore.patientWeight.ToString();
            Cyrinor.Properties.Settings.Default.PRINT_RECORD_STATUS = SettingsCore.printRecordStatus;
            Cyrinor.Properties.Settings.Default.AUTO_SAVE_LOCAL = SettingsCore.autoSaveLocal;
            Cyrinor.Properties.Settings.Default.QRS_SOUND = SettingsCore.qrsSound;
            Cyrinor.Properties.Settings.Default.AUTO_STAT = SettingsCore.autoStat;
            Cyrinor.Properties.Settings.Default.SEND_STATISTICS = SettingsCore.sendStatistics;
            Cyrinor.Properties.Settings.Default.ACCESSION_NUMBER = SettingsCore.accessionNumber.ToString();

            Cyrinor.Properties.Settings.Default.PROGRESSBAR_LEAD = SettingsCore.progressbarLead.ToString();

            Cyrinor.Properties.Settings.Default.AUTO_BOOKMARK = SettingsCore.autoBookmark.ToString();
            // The plugin store is flattened into alternating keys and values, the layout Load
            // reads back in pairs.
            StringCollection strCol = new StringCollection();
            foreach(var item in SettingsCore.touchPlugSettings)
            {
                strCol.Add(item.Key);
                strCol.Add(item.Value);
            }
            Cyrinor.Properties.Settings.Default.TOUCHPLUG_SETTINGS = strCol;
            Cyrinor.Properties.Settings.Default.AUTO_SEND = SettingsCore.autoSend;
            Cyrinor.Properties.Settings.Default.AUTO_HIDE_TOOLBAR = SettingsCore.autoHideToolbar;
            Cyrinor.Properties.Settings.Default.TOUCHPLUG_GET = SettingsCore.touchPlugGet;
            Cyrinor.Properties.Settings.Default.TOUCHPLUG_SEND = SettingsCore.touchPlugSend;

            Cyrinor.Properties.Settings.Default.DATABASE_PATH = SettingsCore.databasePath;

            Cyrinor.Properties.Settings.Default.VIRTUAL_KEYBOARD = SettingsCore.virtualKeyboard;
            // Saved as its integer value; Load parses that number back.
            Cyrinor.Properties.Settings.Default.HDPLUS_POWEROFF = (int)SettingsCore.hdPlusPowerOff;
            Cyrinor.Properties.Settings.Default.RUN_COMMAND = SettingsCore.runCommand;
            Cyrinor.Properties.Settings.Default.SAMPLE_RESOLUTION = SettingsCore.sampleResolution.ToString();
            Cyrinor.Properties.Settings.Default.DPI_AUTO = SettingsCore.dpiAuto;
            Cyrinor.Properties.Settings.Default.SIMPLE_UI = SettingsCore.simpleUI;
            Cyrinor.Properties.Settings.Default.LEADFAIL_MASK = SettingsCore.leadFailMask;
            Cyrinor.Properties.Settings.Default.SECURITY = SettingsCore.Security;
            Cyrinor.Properties.Settings.Default.PIN = SettingsCore.Pin;
            Cyrinor.Properties.Settings.Default.FULLSCREEN = SettingsCore.FullScreen;
            Cyrinor.Properties.Settings.Default.KIOSK = SettingsCore.Kiosk;
            Cyrinor.Properties.Settings.Default.BOOKMARK = SettingsCore.bookmark;
            Cyrinor.Properties.Settings.Default.BOOTSCREEN = SettingsCore.bootScreen;
            Cyrinor.Properties.Settings.Default.NO_HISTORY = SettingsCore.noHistory;
            Cyrinor.Properties.Settings.Default.SCP_LP_FILTER = SettingsCore.SCPLpFilter;
            Cyrinor.Properties.Settings.Default.ATTACH_MEDIAN_PAGE = SettingsCore.AttachMedianPage;
            Cyrinor.Properties.Settings.Default.PRINT_MAN_OUTPUT = SettingsCore.PrintManOutput.ToString();
            Cyrinor.Properties.Settings.Default.LEADS_EXTRA_PRESET = SettingsCore.LeadsExtraPreset.ToString();
            Cyrinor.Properties.Settings.Default.LEAD_EXTRA_E1 = SettingsCore.LeadExtraE1.ToString();
            Cyrinor.Properties.Settings.Default.LEAD_EXTRA_E2 = SettingsCore.LeadExtraE2.ToString();
            Cyrinor.Properties.Settings.Default.LEAD_EXTRA_E3 = SettingsCore.LeadExtraE3.ToString();


            Cyrinor.Properties.Settings.Default.REQUIRED_FIELDS = SettingsCore.RequiredFields;
            Cyrinor.Properties.Settings.Default.ALARMS = SettingsCore.Alarms;
            Cyrinor.Properties.Settings.Default.DISABLE_PATIENT_EXT_DATA = SettingsCore.DisablePatientExtraData;

            Cyrinor.Properties.Settings.Default.ARRHYTHMIA_MODE = SettingsCore.ArrhytmiaMode;

            Cyrinor.Properties.Settings.Default.LEAD_REVERSE = SettingsCore.LeadReverse;

            Cyrinor.Properties.Settings.Default.PACEMAKER = SettingsCore.PaceMaker;

            Cyrinor.Properties.Settings.Default.DPI = SettingsCore.Dpi;

            // All values above are persisted in one save.
            Cyrinor.Properties.Settings.Default.Save();

            myLogger.Debug(LOG_END);
            return true;
        }

        /// <summary>
        /// Reset AcquisitionDevice and Options Acquisition. HDPlus V2.18 Appendix 1
        /// </summary>
        public static void ResetHDplusOptions()
        {
            // The device record is a struct, so a copy is edited and assigned back. All options
            // start switched off, so a device that reports none leaves these defaults.
            ACQUISITION_DEVICE ad = SettingsCore.AcquisitionDevice;
            ad.Windows = false;
            ad.Android = false;
            SettingsCore.AcquisitionDevice = ad;
            SettingsCore.interpretationType = Enumeration.INTERPRETATION_TYPE.NO_AMI;
            SettingsCore.connectivity = Enumeration.CONNECTIVITY.OFF;
            SettingsCore.privacy = false;
        }

        //byte[6] value = Options in memory 40,FF 0,c8 0,23 0,00 0,50
        /// <summary>
        /// Read Options of HDPlus. HDPlus V2.18 Appendix 1
        /// </summary>
        private static Enumeration.OPTION_HDPLUS GetOptions(string memory, bool virtualDevice)
        {
            //0 00101000 1 11111111 2 00000000 3 11001000 4 00000000 5 00100011 6 00000000 7 01010000
            memory = memory.Replace("\0", string.Empty);
            // Starts from no options; NUL characters are removed first so only the digit text is
            // parsed.
            Enumeration.OPTION_HDPLUS status = (Enumeration.OPTION_HDPLUS)0;

            //Virtual Device
            if(virtualDevice)
            {
                // A virtual device always reports all five options.
                status = (Enumeration.OPTION_HDPLUS)(Enumeration.OPTION_HDPLUS.WINDOWS | Enumeration.OPTION_HDPLUS.INTERPRETATION_DANISH | Enumeration.OPTION_HDPLUS.CONNECTIVITY | Enumeration.OPTION_HDPLUS.ANDROID | Enumeration.OPTION_HDPLUS.PRIVACY);
                return status;
            }

            //real acquisition device   
            int d = 0;
            try
            {
                // Convert.ToInt32 with base 2 reads the text as binary digits, so "101" gives 5; a
                // character other than 0 or 1, or more than 32 digits, throws and the method
                // reports no options.
                d = Convert.ToInt32(memory, 2);
            }
            catch(Exception)
            {
                return (Enumeration.OPTION_HDPLUS)0;
            }

            Enumeration.OPTION_HDPLUS status1 = (Enumeration.OPTION_HDPLUS)d;

            // Only the five known flags are copied, so other set bits are dropped; the first test
            // assigns instead of ORing, which is the same because status is still zero there.
            if(status1.HasFlag(Enumeration.OPTION_HDPLUS.WINDOWS)) { status = Enumeration.OPTION_HDPLUS.WINDOWS; }
            if(status1.HasFlag(Enumeration.OPTION_HDPLUS.INTERPRETATION_DANISH)) { status = status | Enumeration.OPTION_HDPLUS.INTERPRETATION_DANISH; }
            if(status1.HasFlag(Enumeration.OPTION_HDPLUS.CONNECTIVITY)) { status = status | Enumeration.OPTION_HDPLUS.CONNECTIVITY; }
            if(status1.HasFlag(Enumeration.OPTION_HDPLUS.ANDROID)) { status = status | Enumeration.OPTION_HDPLUS.ANDROID; }
            if(status1.HasFlag(Enumeration.OPTION_HDPLUS.PRIVACY)) { status = status | Enumeration.OPTION_HDPLUS.PRIVACY; }
            return status;
        }

        /// <summary>
        /// Read Options of HDPlus. HDPlus V2.18 Appendix 1
        /// </summary>
        public static void ReadHDplusOptions(IHDplus hdplus)
        {
            // Reset first, so a missing memory block or an empty option set leaves every option
            // switched off.
            ResetHDplusOptions();

            Enumeration.OPTION_HDPLUS status = (Enumeration.OPTION_HDPLUS)0;
            if(hdplus.Device.Memory == null) { return; }
            // The memory bytes are read as ASCII text before parsing.
            status = GetOptions(Encoding.ASCII.GetString(hdplus.Device.Memory), hdplus.IsDemo());
            if(status == (Enumeration.OPTION_HDPLUS)0) { return; }

            ACQUISITION_DEVICE ad = SettingsCore.AcquisitionDevice;
            ad.Model = hdplus.TypeDevice.ToString();
            ad.SerialNumber = SettingsCore.HDplusSN;
            // When the platform reports Unix the device's Android flag is used; otherwise its
            // Windows flag.
            if(SettingsCore.oSVersion.Platform == PlatformID.Unix) { ad.Android = status.HasFlag(Enumeration.OPTION_HDPLUS.ANDROID) ? true : false; }
            else { ad.Windows = status.HasFlag(Enumeration.OPTION_HDPLUS.WINDOWS) ? true : false; }
            SettingsCore.AcquisitionDevice = ad;

            if(status.HasFlag(Enumeration.OPTION_HDPLUS.INTERPRETATION_DANISH)) { SettingsCore.interpretationType = Enumeration.INTERPRETATION_TYPE.DANISH_MODIFIED; }
            else { SettingsCore.interpretationType = Enumeration.INTERPRETATION_TYPE.NO_AMI; }

            if(status.HasFlag(Enumeration.OPTION_HDPLUS.CONNECTIVITY)) { SettingsCore.connectivity = Enumeration.CONNECTIVITY.ON; }
            else { SettingsCore.connectivity = Enumeration.CONNECTIVITY.OFF; }

            // Privacy is switched on only when the device reports that option.
            SettingsCore.privacy = (status.HasFlag(Enumeration.OPTION_HDPLUS.PRIVACY)) ? true : false;
        }
        /// <summary>
        /// Restituisce la Se4condi in Milli corrispondenti a campioni
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static double CampioniPerSeconds(int seconds)
        {
            // seconds times samples per second: 3 seconds at 2 ms gives 3 * (1000 / 2) = 1500.
            if(seconds == 0) { return 0; }
            return seconds * (CONNECT_TIME_OUT_USB / SettingsCore.sampletime);
        }
        /// <summary>
        /// Load command line parameter
        /// </summary>
        public static database.Exam LoadCommandLine(Android.OS.Bundle args)
        {
            // Reads patient data and output choices from the intent bundle, each with a default,
            // builds a new exam and replaces the output paths, pattern, output flags and
            // command-line settings.
            myLogger.Info(LOG_BEGIN);

            string valueID = args.GetString(ECG.SCPDefs.TAGS.HD_ID.ToString(), string.Empty);
            string valueFNAME = args.GetString(ECG.SCPDefs.TAGS.HD_FIRSTNAME.ToString(), string.Empty);
            string valueLNAME = args.GetString(ECG.SCPDefs.TAGS.HD_LASTNAME.ToString(), string.Empty);
            int valueSEX = args.GetInt(ECG.SCPDefs.TAGS.HD_SEX.ToString(), 0);
            string valueBIRTHDATE = args.GetString(ECG.SCPDefs.TAGS.HD_BIRTHDATE.ToString(), string.Empty);
            int valueRACE = args.GetInt(ECG.SCPDefs.TAGS.HD_RACE.ToString(), 0);
            int valueWEIGHT = args.GetInt(ECG.SCPDefs.TAGS.HD_WEIGHT.ToString(), 0);
            // Units travel under the tag name followed by "UM".
            int valueWEIGHTUM = args.GetInt(ECG.SCPDefs.TAGS.HD_WEIGHT.ToString() + "UM", 0);
            int valueHEIGHT = args.GetInt(ECG.SCPDefs.TAGS.HD_HEIGHT.ToString(), 0);
            int valueHEIGHTUM = args.GetInt(ECG.SCPDefs.TAGS.HD_HEIGHT.ToString() + "UM", 0);
            string valueTECHNICIAN = args.GetString(ECG.SCPDefs.TAGS.HD_TECHNICIAN.ToString(), string.Empty);
            // Output settings default to the current values, so an absent key leaves them
            // unchanged.
            string valuePATTERN = args.GetString("PATTERN", Pattern);
            string valuePATH_SCP = args.GetString("PATH_SCP", PathScp);
            string valuePATH_PDF = args.GetString("PATH_PDF", PathPdf);
            int valueAPPLICATION = args.GetInt("APPLICATION", 0);
            bool valueSaveSCP = args.GetBoolean("SCP", SCP);
            bool valueSavePDF = args.GetBoolean("PDF", PDF);
            string valueACCESSIONNUMBER = args.GetString(ECG.SCPDefs.TAGS.ACCESSIONNUMBER.ToString(), string.Empty);

            //loggin ricezi valori
            myLogger.Info("ID:" + valueID);
            myLogger.Info("FIRSTNAME:" + valueFNAME);
            myLogger.Info("LASTNAME:" + valueLNAME);
            myLogger.Info("SEX:" + valueSEX.ToString());
            myLogger.Info("Birthdate:" + valueBIRTHDATE);
            myLogger.Info("RACE:" + valueRACE.ToString());
            myLogger.Info("WEIGHT:" + valueWEIGHT.ToString());
            myLogger.Info("WEIGHTUM:" + valueWEIGHTUM.ToString());
            myLogger.Info("HEIGHT:" + valueHEIGHT.ToString());
            myLogger.Info("HEIGHTUM:" + valueHEIGHTUM.ToString());
            myLogger.Info("TECHNICIAN:" + valueTECHNICIAN);
            myLogger.Info("PATTERN:" + valuePATTERN);
            myLogger.Info("PATH_SCP:" + valuePATH_SCP);
            myLogger.Info("PATH_PDF:" + valuePATH_PDF);
            myLogger.Info("APPLICATION:" + valueAPPLICATION.ToString());
            myLogger.Info("valueACCESSIONNUMBER:" + valueACCESSIONNUMBER);
            myLogger.Info("valueSaveSCP:" + valueSaveSCP.ToString());
            myLogger.Info("valueSavePDF:" + valueSavePDF.ToString());
            myLogger.Info("Bundle read complete");

            //Create Exam
            database.Exam exam = Cyrinor.views.MainFormView.ResetExam(new database.Exam(patientHeight, patientWeight), false, false);
            // Marks the exam as not coming from the working list.
            exam.IdWorkingList = -1;
            //set pti
            exam.PatientId = valueID;
            exam.Firstname = valueFNAME;
            exam.Lastname = valueLNAME;
            exam.Gender = (Enumeration.PATIENT_GENDER)valueSEX;
            DateTime dateOfBirth = DateTime.MinValue;
            // Birth dates must be in yyyyMMdd form, such as "19800131"; any other text leaves the
            // exam's birth date as it was.
            DateTime.TryParseExact(valueBIRTHDATE, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateOfBirth);
            if(dateOfBirth != DateTime.MinValue) { exam.BirthDate = dateOfBirth; }
            // Integer codes are cast to the enums without range checks.
            exam.Race = (Enumeration.PATIENT_RACE)valueRACE;
            exam.Weight = valueWEIGHT;
            exam.WeightUM = (Enumeration.PATIENT_WEIGHT)valueWEIGHTUM;
            exam.Height = valueHEIGHT;
            exam.HeightUM = (Enumeration.PATIENT_HEIGHT)valueHEIGHTUM;
            exam.Technician = valueTECHNICIAN;
            exam.AccessionNumber = valueACCESSIONNUMBER;

            //pattern/path
            //questi path (se presenti) sostituiscono quelli in cfg appena viene aperta appforms.cs
            pathScp = CheckLastBackSlash(valuePATH_SCP);
            // Both paths are normalized to end with a slash, but they are not resolved or checked
            // here.
            pathPdf = CheckLastBackSlash(valuePATH_PDF);
            pattern = valuePATTERN;

            //valueScp
            SCP = valueSaveSCP;
            //valuePdf
            PDF = valueSavePDF;

            //application type
            SettingsCore.COMMANDLINE commandLine = new SettingsCore.COMMANDLINE();
            Enumeration.APPLICATION applicationType = Enumeration.APPLICATION.TOUCHECG; //default
            // A numeric string always parses, even to an undefined value; the default applies only
            // if the text is not numeric.
            Enum.TryParse(valueAPPLICATION.ToString(), out applicationType);
            commandLine.Application = applicationType;
            // The whole command-line struct is replaced, so any path, URL or credentials set
            // earlier become null.
            SettingsCore.CommandLine = commandLine;

            myLogger.Debug(LOG_END);
            return exam;
        }

        #endregion

        #region public static class
        /// <summary>
        ///Descrizione generali del ECG
        ///
        /// </summary>
        public struct ACQUISITION_DEVICE //Previous SAMPECG ECGSN MODE
        {
            /// <summary>
            /// A struct, so every read through AcquisitionDevice returns a copy.
            /// </summary>
            public string Model; //Descrizione codifica con due cifre solo tipo onestro o commerciale
            public string SerialNumber; // name - 00 01 02 dd
            public bool Windows;
            public bool Android;

            public string DetailHardware
            {
                // Combines model and serial with a slash, for example "Model/SN123".
                get { return Model + "/" + SerialNumber; }
            }
            public string Detail
            {
                // Localized label followed by the serial number.
                get { return Cyrinor.Localization.ResourceLocalizer.LocalizeString("hdplus_commercial") + " " + SerialNumber; }
            }
        }

        /// <summary>
        /// Settings command line touchECG
        /// </summary>
        public struct COMMANDLINE
        {
            /// <summary>
            /// String fields stay null unless set; OverridePluginSettings treats null and empty the
            /// same.
            /// </summary>
            public Enumeration.APPLICATION Application;
            public string PathFile;
            public string PathFolder;
            public string Url;
            public string Username;
            public string Password;
            public string PluginGet;
            public string PluginSend;
            public string PathUserConfig;
        }
        #endregion
    }
}
