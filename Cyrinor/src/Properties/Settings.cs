/*
 * Exposes one Android shared-preferences store as typed properties: each getter reads a single key
 * and falls back to a hard-coded default, and each setter writes that key through a new editor and
 * Apply. The static Settings class holds one shared Default instance, which stays null until
 * SetPreferences runs, so that call must come before any access through Settings.Default.
 * Enum-backed options are stored as the enum member's name text, and most numeric options are
 * stored as strings, so readers must parse them back. One list-valued option is flattened into a
 * single string joined by a separator character, and split again on read.
 */
namespace Cyrinor.Properties {
    /// <summary>
    /// Keeps no cached copies of values, so each get queries the preferences object directly. Apply
    /// updates the in-memory preferences map at once and writes to disk later. As a result, a value
    /// assigned through a setter is returned by the next get, even before the disk write has
    /// finished.
    /// </summary>
    public class Default {
        /// <summary>
        /// Assigned only by the constructor and never replaced afterwards. A null store is not
        /// rejected here, so the failure is deferred: the first property read or write would throw
        /// NullReferenceException.
        /// </summary>
        private Android.Content.ISharedPreferences prefs;
        public Default(Android.Content.ISharedPreferences preferences) {
            // The constructor stores the reference as given and reads nothing yet, so creating an
            // instance does no I/O; loading happens lazily per property.
            prefs = preferences;
        }
        public string LEAD_EXTRA_E1 {
            get {
                // The second argument to GetString is returned only when the key is absent from
                // the store. A key that was stored with an empty string keeps that empty string
                // and does not fall back to "V7".
                return  prefs.GetString("LEAD_EXTRA_E1", "V7");
            }
            set {
                // Each setter opens its own editor and applies one key, so setting three
                // properties means three separate Apply calls. For PutString, a null value removes
                // the key, so assigning null here makes the next get return "V7" again.
                prefs.Edit().PutString("LEAD_EXTRA_E1", value).Apply();
            }
        }
        public string LEAD_EXTRA_E2 {
            get {
                return  prefs.GetString("LEAD_EXTRA_E2", "V8");
            }
            set {
                prefs.Edit().PutString("LEAD_EXTRA_E2", value).Apply();
            }
        }
        public string LEAD_EXTRA_E3 {
            get {
                return  prefs.GetString("LEAD_EXTRA_E3", "V9");
            }
            set {
                prefs.Edit().PutString("LEAD_EXTRA_E3", value).Apply();
            }
        }
        public string LEADS_EXTRA_PRESET {
            get {
                // Stored and returned as raw text with no check against any list of presets, so
                // any string assigned is read back unchanged.
                return  prefs.GetString("LEADS_EXTRA_PRESET", "POSTERIOR");
            }
            set {
                prefs.Edit().PutString("LEADS_EXTRA_PRESET", value).Apply();
            }
        }
        public string PRINT_MAN_OUTPUT {
            get {
                return  prefs.GetString("PRINT_MAN_OUTPUT", "PDF");
            }
            set {
                prefs.Edit().PutString("PRINT_MAN_OUTPUT", value).Apply();
            }
        }
        public bool ATTACH_MEDIAN_PAGE {
            get {
                return  prefs.GetBoolean("ATTACH_MEDIAN_PAGE", false);
            }
            set {
                prefs.Edit().PutBoolean("ATTACH_MEDIAN_PAGE", value).Apply();
            }
        }
        public bool SCP_LP_FILTER {
            get {
                return  prefs.GetBoolean("SCP_LP_FILTER", false);
            }
            set {
                prefs.Edit().PutBoolean("SCP_LP_FILTER", value).Apply();
            }
        }
        public bool VIRTUAL_KEYBOARD {
            get {
                return  prefs.GetBoolean("VIRTUAL_KEYBOARD", true);
            }
            set {
                prefs.Edit().PutBoolean("VIRTUAL_KEYBOARD", value).Apply();
            }
        }
        public string GRID {
            get {
                // The default is the enum member's name as produced by ToString, not its numeric
                // value. Renaming that member changes the default for new installs, but values
                // already stored keep the old name text.
                return  prefs.GetString("GRID", Cyrinor.Enumeration.GRID.All_Leads.ToString());
            }
            set {
                prefs.Edit().PutString("GRID", value).Apply();
            }
        }
        public string HDPLUS_SN {
            get {
                return  prefs.GetString("HDPLUS_SN", "DEMO");
            }
            set {
                prefs.Edit().PutString("HDPLUS_SN", value).Apply();
            }
        }
        public bool SEND_STATISTICS {
            get {
                return  prefs.GetBoolean("SEND_STATISTICS", false);
            }
            set {
                prefs.Edit().PutBoolean("SEND_STATISTICS", value).Apply();
            }
        }
        public bool PEDIATRIC {
            get {
                return  prefs.GetBoolean("PEDIATRIC", false);
            }
            set {
                prefs.Edit().PutBoolean("PEDIATRIC", value).Apply();
            }
        }
        public bool QTCB {
            get {
                // QTCB and QTCF are independent keys that both default to true, so nothing here
                // prevents both being on or both being off at the same time.
                return  prefs.GetBoolean("QTCB", true);
            }
            set {
                prefs.Edit().PutBoolean("QTCB", value).Apply();
            }
        }
        public bool QTCF {
            get {
                return  prefs.GetBoolean("QTCF", true);
            }
            set {
                prefs.Edit().PutBoolean("QTCF", value).Apply();
            }
        }
        public bool DISPLAY_RACE {
            get {
                return  prefs.GetBoolean("DISPLAY_RACE", true);
            }
            set {
                prefs.Edit().PutBoolean("DISPLAY_RACE", value).Apply();
            }
        }
        public string FILTER_AC {
            get {
                // The default comes from the int 50 via ToString, giving the text "50". Values are
                // kept as strings with no range or format check, so assigning "60" stores exactly
                // "60" and callers must parse it.
                return  prefs.GetString("FILTER_AC", 50.ToString());
            }
            set {
                prefs.Edit().PutString("FILTER_AC", value).Apply();
            }
        }
        public string FILTER_HP {
            get {
                // Same enum-name scheme as GRID: the stored text is a member name of the high-pass
                // enum, and readers must map it back with the same enum type.
                return  prefs.GetString("FILTER_HP", Cyrinor.Enumeration.HPFreq._005Hz.ToString());
            }
            set {
                prefs.Edit().PutString("FILTER_HP", value).Apply();
            }
        }
        public string FILTER_MUSCOLAR {
            get {
                // The default is the text "0", produced from the int literal. Like FILTER_AC, it
                // is stored as a string rather than a number.
                return  prefs.GetString("FILTER_MUSCOLAR", 0.ToString());
            }
            set {
                prefs.Edit().PutString("FILTER_MUSCOLAR", value).Apply();
            }
        }
        public string LANGUAGE {
            get {
                return  prefs.GetString("LANGUAGE", string.Empty);
            }
            set {
                prefs.Edit().PutString("LANGUAGE", value).Apply();
            }
        }
        public string PASSWORD {
            get {
                return  prefs.GetString("PASSWORD", string.Empty);
            }
            set {
                prefs.Edit().PutString("PASSWORD", value).Apply();
            }
        }
        public bool PDF {
            get {
                return  prefs.GetBoolean("PDF", false);
            }
            set {
                prefs.Edit().PutBoolean("PDF", value).Apply();
            }
        }
        public bool SCP {
            get {
                return  prefs.GetBoolean("SCP", false);
            }
            set {
                prefs.Edit().PutBoolean("SCP", value).Apply();
            }
        }
        public string PATH_PDF {
            get {
                // The C# literal "pdf\\" is the text pdf followed by one backslash. By contrast,
                // the DATABASE_PATH default uses a forward slash, and each value is returned
                // exactly as stored.
                return  prefs.GetString("PATH_PDF", "pdf\\");
            }
            set {
                prefs.Edit().PutString("PATH_PDF", value).Apply();
            }
        }
        public string PDF_LOGO_PATHFILE {
            get {
                return  prefs.GetString("PDF_LOGO_PATHFILE", string.Empty);
            }
            set {
                prefs.Edit().PutString("PDF_LOGO_PATHFILE", value).Apply();
            }
        }
        public bool PDF_SHORTHEADER {
            get {
                return  prefs.GetBoolean("PDF_SHORTHEADER", false);
            }
            set {
                prefs.Edit().PutBoolean("PDF_SHORTHEADER", value).Apply();
            }
        }
        public string PATH_SCP {
            get {
                return  prefs.GetString("PATH_SCP", "scp\\");
            }
            set {
                prefs.Edit().PutString("PATH_SCP", value).Apply();
            }
        }
        public string PATTERN {
            get {
                // The default is a template of brace-enclosed tokens separated by underscores.
                // This class only stores and returns the text; no token substitution happens here.
                return  prefs.GetString("PATTERN", "{ID}_{PATIENTID}_{FIRSTNAME}_{LASTNAME}_{GENDER}_{BIRTHDATE}_{AGE}_{TIMEOFACQUISITION}_{ACCESSIONNUMBER}_{CART}_{CONFIRMED}");
            }
            set {
                prefs.Edit().PutString("PATTERN", value).Apply();
            }
        }
        public string INTERPRETATION_TYPE {
            get {
                return  prefs.GetString("INTERPRETATION_TYPE", Cyrinor.Enumeration.INTERPRETATION_TYPE.MUSE.ToString());
            }
            set {
                prefs.Edit().PutString("INTERPRETATION_TYPE", value).Apply();
            }
        }
        public string PROGRESSBAR_LEAD {
            get {
                // A lead selection kept as the text "3" rather than an int key, so it is read with
                // GetString and must be parsed by the caller.
                return  prefs.GetString("PROGRESSBAR_LEAD", 3.ToString());
            }
            set {
                prefs.Edit().PutString("PROGRESSBAR_LEAD", value).Apply();
            }
        }
        public string PRINT_RATE {
            get {
                // PRINT_RATE and RATE are separate keys that both default to "25", so changing one
                // leaves the other unchanged.
                return  prefs.GetString("PRINT_RATE", 25.ToString());
            }
            set {
                prefs.Edit().PutString("PRINT_RATE", value).Apply();
            }
        }
        public string PRINT_LEADS_VIEW {
            get {
                return  prefs.GetString("PRINT_LEADS_VIEW", Cyrinor.Enumeration.LEADS_VIEW.MEDIAN_3_X_4_R.ToString());
            }
            set {
                prefs.Edit().PutString("PRINT_LEADS_VIEW", value).Apply();
            }
        }
        public string PRINT_GRID {
            get {
                // GRID, PRINT_GRID and PDF_GRID are three independent keys sharing the same
                // default member name, so each output can carry its own grid choice.
                return  prefs.GetString("PRINT_GRID", Cyrinor.Enumeration.GRID.All_Leads.ToString());
            }
            set {
                prefs.Edit().PutString("PRINT_GRID", value).Apply();
            }
        }
        public string PDF_GRID {
            get {
                return  prefs.GetString("PDF_GRID", Cyrinor.Enumeration.GRID.All_Leads.ToString());
            }
            set {
                prefs.Edit().PutString("PDF_GRID", value).Apply();
            }
        }
        public string GRID_COLOR {
            get {
                return  prefs.GetString("GRID_COLOR", Cyrinor.Enumeration.GRID_COLOR.Black.ToString());
            }
            set {
                prefs.Edit().PutString("GRID_COLOR", value).Apply();
            }
        }
        public string DEPARTMENT {
            get {
                return  prefs.GetString("DEPARTMENT", "Cyrinor Dept.");
            }
            set {
                prefs.Edit().PutString("DEPARTMENT", value).Apply();
            }
        }
        public string HEADER_LOGO_PATH {
            get {
                return  prefs.GetString("HEADER_LOGO_PATH", string.Empty);
            }
            set {
                prefs.Edit().PutString("HEADER_LOGO_PATH", value).Apply();
            }
        }
        public string DEPARTMENT_ID {
            get {
                return  prefs.GetString("DEPARTMENT_ID", string.Empty);
            }
            set {
                prefs.Edit().PutString("DEPARTMENT_ID", value).Apply();
            }
        }
        public bool AUTO_PRINT {
            get {
                return  prefs.GetBoolean("AUTO_PRINT", false);
            }
            set {
                prefs.Edit().PutBoolean("AUTO_PRINT", value).Apply();
            }
        }
        public string PRINT_RHYTHM_LEAD_1 {
            get {
                // The default is the member name of a lead enum from the ECG namespace, so with
                // the default the stored text is "II". The other two rhythm leads default to "V1"
                // and "V5" in the same way.
                return  prefs.GetString("PRINT_RHYTHM_LEAD_1", Cyrinor.ECG.SCPDefs.LEAD.II.ToString());
            }
            set {
                prefs.Edit().PutString("PRINT_RHYTHM_LEAD_1", value).Apply();
            }
        }
        public string PRINT_RHYTHM_LEAD_2 {
            get {
                return  prefs.GetString("PRINT_RHYTHM_LEAD_2", Cyrinor.ECG.SCPDefs.LEAD.V1.ToString());
            }
            set {
                prefs.Edit().PutString("PRINT_RHYTHM_LEAD_2", value).Apply();
            }
        }
        public string PRINT_RHYTHM_LEAD_3 {
            get {
                return  prefs.GetString("PRINT_RHYTHM_LEAD_3", Cyrinor.ECG.SCPDefs.LEAD.V5.ToString());
            }
            set {
                prefs.Edit().PutString("PRINT_RHYTHM_LEAD_3", value).Apply();
            }
        }
        public string PRINT_EXTRA_COPIES {
            get {
                // The copy count is kept as text, with "0" as the default. Nothing here rejects
                // non-numeric or negative text.
                return  prefs.GetString("PRINT_EXTRA_COPIES", "0" );
            }
            set {
                prefs.Edit().PutString("PRINT_EXTRA_COPIES", value).Apply();
            }
        }
        public bool PRINT_RECORD_STATUS {
            get {
                return  prefs.GetBoolean("PRINT_RECORD_STATUS", true);
            }
            set {
                prefs.Edit().PutBoolean("PRINT_RECORD_STATUS", value).Apply();
            }
        }
        public string INTERPRETATION {
            get {
                return  prefs.GetString("INTERPRETATION", Cyrinor.Enumeration.INTERPRETATION.Comparisonstring.ToString());
            }
            set {
                prefs.Edit().PutString("INTERPRETATION", value).Apply();
            }
        }
        public string RATE {
            get {
                return  prefs.GetString("RATE", 25.ToString());
            }
            set {
                prefs.Edit().PutString("RATE", value).Apply();
            }
        }
        public string GAIN {
            get {
                return  prefs.GetString("GAIN", Cyrinor.Enumeration.GAIN.GAIN10MM_MV.ToString());
            }
            set {
                prefs.Edit().PutString("GAIN", value).Apply();
            }
        }
        public string LEADS_VIEW {
            get {
                return  prefs.GetString("LEADS_VIEW", Cyrinor.Enumeration.LEADS_VIEW.THREECHANNELS_3_X_4_R.ToString());
            }
            set {
                prefs.Edit().PutString("LEADS_VIEW", value).Apply();
            }
        }
        public string LEADS_ORDER {
            get {
                return  prefs.GetString("LEADS_ORDER", Cyrinor.Enumeration.LEADS_ORDER.ClinicalOrder.ToString());
            }
            set {
                prefs.Edit().PutString("LEADS_ORDER", value).Apply();
            }
        }
        public string CART {
            get {
                // Like the other numeric-looking options, the default "0" is stored as a string.
                return  prefs.GetString("CART", "0");
            }
            set {
                prefs.Edit().PutString("CART", value).Apply();
            }
        }
        public string CONNECTIVITY {
            get {
                return  prefs.GetString("CONNECTIVITY", Cyrinor.Enumeration.CONNECTIVITY.None.ToString());
            }
            set {
                prefs.Edit().PutString("CONNECTIVITY", value).Apply();
            }
        }
        public bool ANTIALIAS {
            get {
                return  prefs.GetBoolean("ANTIALIAS", false);
            }
            set {
                prefs.Edit().PutBoolean("ANTIALIAS", value).Apply();
            }
        }
        public string DATABASE_PATH {
            get {
                return  prefs.GetString("DATABASE_PATH", "database/");
            }
            set {
                prefs.Edit().PutString("DATABASE_PATH", value).Apply();
            }
        }
        public string PATIENT_HEIGHT {
            get {
                // PATIENT_HEIGHT and PATIENT_WEIGHT each store a unit enum name, and default to
                // the centimetre and kilogram members respectively.
                return  prefs.GetString("PATIENT_HEIGHT", Cyrinor.Enumeration.PATIENT_HEIGHT.Centimeters_cm.ToString());
            }
            set {
                prefs.Edit().PutString("PATIENT_HEIGHT", value).Apply();
            }
        }
        public string PATIENT_WEIGHT {
            get {
                return  prefs.GetString("PATIENT_WEIGHT", Cyrinor.Enumeration.PATIENT_WEIGHT.Kilograms_kg.ToString());
            }
            set {
                prefs.Edit().PutString("PATIENT_WEIGHT", value).Apply();
            }
        }
        public bool AUTO_SAVE_LOCAL {
            get {
                return  prefs.GetBoolean("AUTO_SAVE_LOCAL", true);
            }
            set {
                prefs.Edit().PutBoolean("AUTO_SAVE_LOCAL", value).Apply();
            }
        }
        public bool QRS_SOUND {
            get {
                return  prefs.GetBoolean("QRS_SOUND", false);
            }
            set {
                prefs.Edit().PutBoolean("QRS_SOUND", value).Apply();
            }
        }
        public string ACCESSION_NUMBER {
            get {
                return  prefs.GetString("ACCESSION_NUMBER", Cyrinor.Enumeration.ACCESSION_NUMBER.Manual.ToString());
            }
            set {
                prefs.Edit().PutString("ACCESSION_NUMBER", value).Apply();
            }
        }
        public int HDPLUS_POWEROFF {
            get {
                // Stored with GetInt and PutInt, unlike most numeric options here. Android throws
                // ClassCastException when a key holds a different type, so this key must stay an
                // int on both the read and write sides.
                return  prefs.GetInt("HDPLUS_POWEROFF", 5);
            }
            set {
                prefs.Edit().PutInt("HDPLUS_POWEROFF", value).Apply();
            }
        }
        public string AUTO_BOOKMARK {
            get {
                // AUTO_BOOKMARK is a string key defaulting to "0", while BOOKMARK further down is
                // a separate boolean key; the two share no storage.
                return  prefs.GetString("AUTO_BOOKMARK", "0");
            }
            set {
                prefs.Edit().PutString("AUTO_BOOKMARK", value).Apply();
            }
        }
        public bool AUTO_STAT {
            get {
                return  prefs.GetBoolean("AUTO_STAT", false);
            }
            set {
                prefs.Edit().PutBoolean("AUTO_STAT", value).Apply();
            }
        }
        public bool AUTO_HIDE_TOOLBAR {
            get {
                return  prefs.GetBoolean("AUTO_HIDE_TOOLBAR", false);
            }
            set {
                prefs.Edit().PutBoolean("AUTO_HIDE_TOOLBAR", value).Apply();
            }
        }
        public bool AUTO_SEND {
            get {
                return  prefs.GetBoolean("AUTO_SEND", false);
            }
            set {
                prefs.Edit().PutBoolean("AUTO_SEND", value).Apply();
            }
        }
        /// <summary>
        /// A list option that is packed into one string preference. The getter and setter must use
        /// the same separator for a round trip to return the same entries.
        /// </summary>
        public global::System.Collections.Specialized.StringCollection TOUCHPLUG_SETTINGS {
            get {
                // A new collection is built on each get. Editing the returned collection therefore
                // changes nothing in storage until the whole collection is assigned back through
                // the setter.
                global::System.Collections.Specialized.StringCollection returnValue = new global::System.Collections.Specialized.StringCollection();
                // Reading with a null default lets the getter tell an absent key apart from a
                // stored value; an absent key or null yields an empty collection.
                string toconvert = prefs.GetString("TOUCHPLUG_SETTINGS", null);
                if ((toconvert == null)) {
                    return returnValue;
                }
                // A stored empty string also yields an empty collection rather than one empty
                // entry, which matches what the setter writes for an empty collection.
                if ((toconvert == string.Empty)) {
                    return returnValue;
                }
                // For example, "a§b§" splits into "a", "b" and "": a trailing separator produces a
                // trailing empty entry, so that string reads back as three entries.
                string[] array = toconvert.Split(new char[] {
                            '§'});
                // Copies the split parts in their original order, so entry positions match the
                // order in which they were stored.
                for (int i = 0; (i < System.Linq.Enumerable.Count(array)); i = (i + 1)) {
                    returnValue.Add(array[i]);
                }
                return returnValue;
            }
            set {
                // The value must not be null, because reading Count on null throws
                // NullReferenceException before anything is written.
                string[] array = new string[value.Count];
                for (int i = 0; (i < System.Linq.Enumerable.Count(array)); i = (i + 1)) {
                    array[i] = value[i];
                }
                // For example, ["x","y"] is stored as "x§y". An empty collection, or one holding a
                // single empty string, is stored as "" and reads back as an empty collection. An
                // entry containing the separator comes back split into extra entries.
                string tostore = string.Join("§", array);
                prefs.Edit().PutString("TOUCHPLUG_SETTINGS", tostore).Apply();
            }
        }
        public string TOUCHPLUG_GET {
            get {
                return  prefs.GetString("TOUCHPLUG_GET", string.Empty);
            }
            set {
                prefs.Edit().PutString("TOUCHPLUG_GET", value).Apply();
            }
        }
        public string TOUCHPLUG_SEND {
            get {
                return  prefs.GetString("TOUCHPLUG_SEND", string.Empty);
            }
            set {
                prefs.Edit().PutString("TOUCHPLUG_SEND", value).Apply();
            }
        }
        public string RUN_COMMAND {
            get {
                return  prefs.GetString("RUN_COMMAND", "");
            }
            set {
                prefs.Edit().PutString("RUN_COMMAND", value).Apply();
            }
        }
        public string SAMPLE_RESOLUTION {
            get {
                // Unlike most option defaults here, which come from enum members, this default is
                // a plain literal, and the stored text is not validated.
                return  prefs.GetString("SAMPLE_RESOLUTION", "HZ500");
            }
            set {
                prefs.Edit().PutString("SAMPLE_RESOLUTION", value).Apply();
            }
        }
        public bool DPI_AUTO {
            get {
                return  prefs.GetBoolean("DPI_AUTO", true);
            }
            set {
                prefs.Edit().PutBoolean("DPI_AUTO", value).Apply();
            }
        }
        public string UNIQUEID {
            get {
                return  prefs.GetString("UNIQUEID", string.Empty);
            }
            set {
                prefs.Edit().PutString("UNIQUEID", value).Apply();
            }
        }
        public bool LEADFAIL_MASK {
            get {
                return  prefs.GetBoolean("LEADFAIL_MASK", false);
            }
            set {
                prefs.Edit().PutBoolean("LEADFAIL_MASK", value).Apply();
            }
        }
        public bool SIMPLE_UI {
            get {
                return  prefs.GetBoolean("SIMPLE_UI", true);
            }
            set {
                prefs.Edit().PutBoolean("SIMPLE_UI", value).Apply();
            }
        }
        public bool SECURITY {
            get {
                return  prefs.GetBoolean("SECURITY", false);
            }
            set {
                prefs.Edit().PutBoolean("SECURITY", value).Apply();
            }
        }
        public string PIN {
            get {
                return  prefs.GetString("PIN", string.Empty);
            }
            set {
                prefs.Edit().PutString("PIN", value).Apply();
            }
        }
        public bool FULLSCREEN {
            get {
                return  prefs.GetBoolean("FULLSCREEN", true);
            }
            set {
                prefs.Edit().PutBoolean("FULLSCREEN", value).Apply();
            }
        }
        public bool KIOSK {
            get {
                return  prefs.GetBoolean("KIOSK", true);
            }
            set {
                prefs.Edit().PutBoolean("KIOSK", value).Apply();
            }
        }
        public bool BOOKMARK {
            get {
                return  prefs.GetBoolean("BOOKMARK", true);
            }
            set {
                prefs.Edit().PutBoolean("BOOKMARK", value).Apply();
            }
        }
        public bool BOOTSCREEN {
            get {
                return  prefs.GetBoolean("BOOTSCREEN", false);
            }
            set {
                prefs.Edit().PutBoolean("BOOTSCREEN", value).Apply();
            }
        }
        public bool NO_HISTORY {
            get {
                return  prefs.GetBoolean("NO_HISTORY", false);
            }
            set {
                prefs.Edit().PutBoolean("NO_HISTORY", value).Apply();
            }
        }
        public bool SMOOTHING_FILTER {
            get {
                return  prefs.GetBoolean("SMOOTHING_FILTER", true);
            }
            set {
                prefs.Edit().PutBoolean("SMOOTHING_FILTER", value).Apply();
            }
        }
        public float DPI {
            get {
                // A float key: the int literal 160 converts to 160f. This key is read
                // independently of DPI_AUTO; the two are not linked in this class.
                return  prefs.GetFloat("DPI", 160);
            }
            set {
                prefs.Edit().PutFloat("DPI", value).Apply();
            }
        }
        public string HDPLUS_MACADDRESS {
            get {
                // The only string property here whose getter can return null, which happens when
                // the key was never set or was removed. Callers must handle null instead of
                // relying on a text fallback.
                return  prefs.GetString("HDPLUS_MACADDRESS", null);
            }
            set {
                prefs.Edit().PutString("HDPLUS_MACADDRESS", value).Apply();
            }
        }
        public bool REQUIRED_FIELDS {
            get {
                return  prefs.GetBoolean("REQUIRED_FIELDS", false);
            }
            set {
                prefs.Edit().PutBoolean("REQUIRED_FIELDS", value).Apply();
            }
        }
        public bool DISABLE_PATIENT_EXT_DATA {
            get {
                return  prefs.GetBoolean("DISABLE_PATIENT_EXT_DATA", false);
            }
            set {
                prefs.Edit().PutBoolean("DISABLE_PATIENT_EXT_DATA", value).Apply();
            }
        }
        public bool ALARMS {
            get {
                return  prefs.GetBoolean("ALARMS", false);
            }
            set {
                prefs.Edit().PutBoolean("ALARMS", value).Apply();
            }
        }
        public bool ARRHYTHMIA_MODE {
            get {
                return  prefs.GetBoolean("ARRHYTHMIA_MODE", false);
            }
            set {
                prefs.Edit().PutBoolean("ARRHYTHMIA_MODE", value).Apply();
            }
        }
        public bool LEAD_REVERSE {
            get {
                // Defaults to true, so a fresh store reports this option as on until it is
                // explicitly set to false.
                return  prefs.GetBoolean("LEAD_REVERSE", true);
            }
            set {
                prefs.Edit().PutBoolean("LEAD_REVERSE", value).Apply();
            }
        }
        public bool PACEMAKER {
            get {
                return  prefs.GetBoolean("PACEMAKER", false);
            }
            set {
                prefs.Edit().PutBoolean("PACEMAKER", value).Apply();
            }
        }
        public string DOB_DATE_PATTERN {
            get {
                return  prefs.GetString("DOB_DATE_PATTERN", "d");
            }
            set {
                prefs.Edit().PutString("DOB_DATE_PATTERN", value).Apply();
            }
        }
        public bool SHOW_SECONDS_IN_TIMESTAMP {
            get {
                return  prefs.GetBoolean("SHOW_SECONDS_IN_TIMESTAMP", false);
            }
            set {
                prefs.Edit().PutBoolean("SHOW_SECONDS_IN_TIMESTAMP", value).Apply();
            }
        }
        public bool REMOVE_EMPTY_FIELDS_PDF {
            get {
                return  prefs.GetBoolean("REMOVE_EMPTY_FIELDS_PDF", false);
            }
            set {
                prefs.Edit().PutBoolean("REMOVE_EMPTY_FIELDS_PDF", value).Apply();
            }
        }
        public void Save() {
        }
    }
    
    /// <summary>
    /// The static entry point the rest of the program reads settings through. It holds no logic of
    /// its own beyond creating the instance.
    /// </summary>
    public static class Settings {
        
        /// <summary>
        /// A public mutable field with no guard: it is null before the first SetPreferences call,
        /// and any property access through it at that point throws NullReferenceException.
        /// </summary>
        public static Cyrinor.Properties.Default Default;
        /// <summary>
        /// Each call creates a new wrapper and replaces the shared instance, so later calls switch
        /// every reader of Settings.Default to the new store. Values live in the preferences
        /// object, not the wrapper, so nothing is lost when the wrapper is replaced.
        /// </summary>
        public static void SetPreferences(Android.Content.ISharedPreferences pref) {
            Default = new Cyrinor.Properties.Default(pref);
        }
    }
}
