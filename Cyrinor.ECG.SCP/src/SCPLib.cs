using System;
using System.Collections.Generic;

namespace Cyrinor.ECG
{
    namespace SCPDefs
    {
        /// <summary>
        /// Acquisition Device AC Mains Frequency Definition
        /// </summary>
        public enum ACMAINS
        {
            /// <summary>
            /// Zero means the mains frequency was not given.
            /// </summary>
            SCP_ACMAINS_UNSPEC = 0,
            SCP_ACMAINS_50HZ = 1,
            SCP_ACMAINS_60HZ = 2,
        }

        /// <summary>
        /// Patient Age Units of Measure
        /// </summary>
        public enum AGE_TYPE
        {
            /// <summary>
            /// Age Unspecified
            /// </summary>
            AGE_UNITS_UNSPEC = 0,
            /// <summary>
            /// Age in Years
            /// </summary>
            AGE_UNITS_YEARS = 1,
            /// <summary>
            /// Age in Months
            /// </summary>
            AGE_UNITS_MONTHS = 2,
            /// <summary>
            /// Age in Weeks
            /// </summary>
            AGE_UNITS_WEEKS = 3,
            /// <summary>
            /// Age in Days
            /// </summary>
            AGE_UNITS_DAYS = 4,
            /// <summary>
            /// Age in Hours
            /// </summary>
            AGE_UNITS_HOURS = 5,
            A_YEARS = AGE_UNITS_YEARS,
            Year = AGE_UNITS_YEARS,
            SCP_AGE_YEARS = AGE_UNITS_YEARS,
            A_MONTHS = AGE_UNITS_MONTHS,
            Months = AGE_UNITS_MONTHS,
            SCP_AGE_MONTHS = AGE_UNITS_MONTHS,
            A_WEEKS = AGE_UNITS_WEEKS,
            Weeks = AGE_UNITS_WEEKS,
            SCP_AGE_WEEKS = AGE_UNITS_WEEKS,
            A_DAYS = AGE_UNITS_DAYS,
            Days = AGE_UNITS_DAYS,
            SCP_AGE_DAYS = AGE_UNITS_DAYS,
            A_HOURS = AGE_UNITS_HOURS,
            Hours = AGE_UNITS_HOURS,
            SCP_AGE_HOURS = AGE_UNITS_HOURS,
            A_NOT_DEFINED = AGE_UNITS_UNSPEC,
            SCP_AGE_UNKNOWN = AGE_UNITS_UNSPEC,
        }

        /// <summary>
        /// SCP Character Sets Definition
        /// </summary>
        public enum CHARSET
        {
            /// <summary>
            /// Several names share one value as aliases, e.g. ISO8859_1 and LATIN_1 are both 1.
            /// </summary>
            SCP_CHARSET_ASCII = 0,
            SCP_CHARSET_ISO8859_1 = 1,
            SCP_CHARSET_LATIN_1 = 1,
            SCP_CHARSET_ISO8859_2 = 3,
            SCP_CHARSET_LATIN_2 = 3,
            SCP_CHARSET_ISO8859_4 = 11,
            SCP_CHARSET_LATIN_4 = 11,
            SCP_CHARSET_ISO8859_5 = 19,
            SCP_CHARSET_CYRILLIC = 19,
            SCP_CHARSET_ISO8859_6 = 27,
            SCP_CHARSET_ARABIC = 27,
            SCP_CHARSET_ISO8859_7 = 35,
            SCP_CHARSET_GREEK = 35,
            SCP_CHARSET_ISO8859_8 = 43,
            SCP_CHARSET_HEBREW = 43,
            SCP_CHARSET_ISO8859_11 = 51,
            SCP_CHARSET_THAI = 51,
            SCP_CHARSET_ISO8859_15 = 59,
            SCP_CHARSET_LATIN_9 = 59,
            /// <summary>
            /// The Unicode code 7 lies outside the stepped sequence 1, 3, 11, 19 and onward used by
            /// the ISO 8859 entries.
            /// </summary>
            SCP_CHARSET_ISO60646 = 7,
            SCP_CHARSET_UNICODE = 7,
        }

        /// <summary>
        /// SCP-ECG Compatibility Statements (ECG_COMPATIBILITY)
        /// </summary>
        public enum COMPATIBILITY
        {
            /// <summary>
            /// The compatibility levels occupy the high nibble, so they cannot be told apart from
            /// the capability bits by a plain flag test.
            /// </summary>
            SCP_COMPATIBILITY_I = 0x90,
            SCP_COMPATIBILITY_II = 0xA0,
            SCP_COMPATIBILITY_III = 0xB0,
            SCP_COMPATIBILITY_IV = 0xC0,
            /// <summary>
            /// The capability bits share the high-nibble bits with the compatibility levels, e.g.
            /// RECORD 0x80 is set in every one of them.
            /// </summary>
            SCP_CAPABILITY_PRINT = 0x10,
            SCP_CAPABILITY_INTERP = 0x20,
            SCP_CAPABILITY_STORE = 0x40,
            SCP_CAPABILITY_RECORD = 0x80,
        }

        /// <summary>
        /// Device Infomation 
        /// </summary>
        public enum DEVICE
        {
            /// <summary>
            /// Cart-based
            /// </summary>
            SCP_DEVICE_CART = 0,
            /// <summary>
            /// Host computer
            /// </summary>
            SCP_DEVICE_HOST = 1,
            /// <summary>
            /// ET-12 electro-therapy device
            /// </summary>
            SCP_DEVICE_ET = 0x13, SCP_REVISION_NUMBER = 13
        }

        /// <summary>
        /// Diagnostic summary
        /// </summary>
        public enum DIAGNOSTIC_SUMMARY
        {
            /// <summary>
            /// These values are the codes kept for the DIAGNOSTIC_SUMMARY data tag.
            /// </summary>
            UNSPECIFIED = 0,
            NORMAL = 1,
            BORDERLINE = 2,
            ABNORMAL = 3,
        }

        /// <summary>
        /// Date Of Birth Date Pattern Definition
        /// </summary>
        public enum DOB_DATE_PATTERN
        {
            /// <summary>
            /// DOB Format: YYYYMMDD
            /// </summary>
            DOB_YYYYMMDD = 0,
            /// <summary>
            /// DOB Format: YYYYMM
            /// </summary>
            DOB_YYYYMM = 1,
            /// <summary>
            /// DOB Format: YYYY
            /// </summary>
            DOB_YYYY = 2,
            FULL = DOB_YYYYMMDD,
            FULL_DATE = DOB_YYYYMMDD,
            YEAR_MONTH = DOB_YYYYMM,
            DOB_DATE_YYYYMM = DOB_YYYYMM,
            YEAR = DOB_YYYY,
            YEAR_ONLY = DOB_YYYY,
            DOB_DATE_YYYY = DOB_YYYY,
        }

        /// <summary>
        /// List of available filters to use in Acquisition e Analysis
        /// </summary>
        [Flags]
        public enum FLT
        {
            /// <summary>
            /// These values are single bits, so several filters can be combined in one mask, e.g.
            /// NOTCH50 with BASELINE gives 0x0A.
            /// </summary>
            FLT_NOTCH60 = 0x01,
            FLT_NOTCH50 = 0x02,
            FLT_ARTIFACT = 0x04,
            FLT_BASELINE = 0x08,
        }

        /// <summary>
        /// Patient gender codes, the same values as SEX.
        /// </summary>
        public enum GENDER
        {
            NOT_KNOWN = 0,
            UNSPECIFIED = 9,
        }

        /// <summary>
        /// Index of each axis in SCP2000.Axis (P, QRS, T).
        /// </summary>
        public enum AXIS
        {
            P = 0,
            QRS = 1,
            T = 2,
        }

        /// <summary>
        /// Print lead order stored in the PRINTLDORDER tag.
        /// </summary>
        public enum PRNT_LEADSORDER
        {
            /// <summary>
            /// Zero means no order was given.
            /// </summary>
            TO_PRINT_UNSPEC = 0,
            TO_PRINT_BY_LONGLEAD = 1,
            TO_PRINT_BY_SHORTLEAD = 2,
        }

        /// <summary>
        /// Body Height Unit Definition
        /// </summary>
        public enum HEIGHT
        {
            /// <summary>
            /// Zero means no height unit was given.
            /// </summary>
            HEIGHT_UNITS_UNSPEC = 0,
            HEIGHT_UNITS_CM = 1,
            HEIGHT_UNITS_INCH = 2,
            HEIGHT_UNITS_MM = 3,
            CM = HEIGHT_UNITS_CM,
            CENTIMETERS = HEIGHT_UNITS_CM,
            CentiMeter = HEIGHT_UNITS_CM,
            SCP_HEIGHT_CENTIMETERS = HEIGHT_UNITS_CM,
            INCH = HEIGHT_UNITS_INCH,
            INCHES = HEIGHT_UNITS_INCH,
            Inches = HEIGHT_UNITS_INCH,
            SCP_HEIGHT_INCHES = HEIGHT_UNITS_INCH,
            MM = HEIGHT_UNITS_MM,
            MILLIMETERS = HEIGHT_UNITS_MM,
            MilliMeter = HEIGHT_UNITS_MM,
            SCP_HEIGHT_MILLIMETERS = HEIGHT_UNITS_MM,
            NOT_SPECIFIED = HEIGHT_UNITS_UNSPEC,
            UNSPECIFIED = HEIGHT_UNITS_UNSPEC,
            SCP_HEIGHT_UNKNOWN = HEIGHT_UNITS_UNSPEC,
        }

        /// <summary>
        /// InitSession parameter.
        /// </summary>
        public enum INIT_SESSION
        {
            /// <summary>
            /// This enumerator level is used by the software only to check if 
            /// a database exists on the system.
            /// </summary>
            initSessionDemoOnly = 0,
            /// <summary>
            /// This allows to access only to storage functionalities, using the 
            /// strings functions (tags 100 to 169).
            /// </summary>
            initSessionPartial = 1,
            /// <summary>
            /// This requires the licence for SCP Connect, and allows to read only,
            /// using the ReadSCPCyrinor function.
            /// </summary>
            initSessionConvert = 2,
            /// <summary>
            /// This allows complete access to the library functionalities.
            /// </summary>
            initSessionFull = 3,
            MODE_ALL = initSessionFull,
            /// <summary>
            /// Value not given by the code: next free value.
            /// </summary>
            SCP2000_LITE_AMPLITUDE_MEASURES = 4,
        }

        /// <summary>
        /// Lead Definition
        /// </summary>
        public enum LEAD
        {
            // Aliases are placed so that ToString() still gives the original name of each value.
            UNUSED = UNSPEC,
            LEAD_MF = 94, // value not given by the code: next free value
            /// <summary>
            /// The values are the numeric lead codes stored in the file and marshalled as integers;
            /// they must not be renumbered.
            /// </summary>
            UNSPEC = 0,
            I = 1,
            II = 2,
            V1 = 3,
            V2 = 4,
            V3 = 5,
            LEAD_tFM = 95, // value not given by the code: next free value
            V4 = 6,
            V5 = 7,
            LEAD_aVF = AVF,
            V6 = 8,
            V7 = 9,
            V2R = 10,
            V3R = 11,
            V4R = 12,
            VECTOR_X = X,
            VECTOR_Y = Y,
            V5R = 13,
            V6R = 14,
            V7R = 15,
            X = 16,
            Y = 17,
            Z = 18,
            CC5 = 19,
            LEAD_RHYTHM_V1 = V1,
            LEAD_mFt = 96, // value not given by the code: next free value
            CM5 = 20,
            V_RIGHT = I, // value not given by the code: III lacks the right arm electrode but is not a recorded channel (I, II, V1-V6)
            LEFT_ARM = 21,
            RIGHT_ARM = 22,
            LEFT_LEG = 23,
            FRANK_I = 24,
            LEAD_RHYTHM_V5 = V5,
            VECTOR_Z = Z,
            FRANK_E = 25,
            FRANK_C = 26,
            FRANK_A = 27,
            LEAD_M = 99, // value not given by the code: next free value
            LEAD_FM = 93, // value not given by the code: next free value
            FRANK_M = 28,
            SCP_LEADS = UNSPEC,
            FRANK_F = 29,
            FRANK_H = 30,
            /// <summary>
            /// The calibration leads run from 31 to 60, after the plain leads at 1 to 30.
            /// </summary>
            I_CAL = 31,
            II_CAL = 32,
            V1_CAL = 33,
            V2_CAL = 34,
            V3_CAL = 35,
            V4_CAL = 36,
            V5_CAL = 37,
            V6_CAL = 38,
            V7_CAL = 39,
            V2R_CAL = 40,
            V3R_CAL = 41,
            V4R_CAL = 42,
            V5R_CAL = 43,
            V6R_CAL = 44,
            V7R_CAL = 45,
            X_CAL = 46,
            Y_CAL = 47,
            Z_CAL = 48,
            CC5_CAL = 49,
            CM5_CAL = 50,
            DI_II = 92, // value not given by the code: next free value
            LEFT_ARM_CAL = 51,
            RIGHT_ARM_CAL = 52,
            LEFT_LEG_CAL = 53,
            FRANK_I_CAL = 54,
            FRANK_E_CAL = 55,
            FRANK_C_CAL = 56,
            FRANK_A_CAL = 57,
            FRANK_M_CAL = 58,
            FRANK_F_CAL = 59,
            FRANK_H_CAL = 60,
            /// <summary>
            /// Derived limb leads continue after the calibration block, starting at 61.
            /// </summary>
            III = 61,
            AVR = 62,
            LEAD_R = 97, // value not given by the code: next free value
            AVL = 63,
            AVF = 64,
            aVL = AVL,
            AVR_NEG = 65,
            V8 = 66,
            Abl = 100, // value not given by the code: next free value
            LEAD_S = 98, // value not given by the code: next free value
            V9 = 67,
            V8R = 68,
            V9R = 69,
            D = 70,
            A = 71,
            J = 72,
            LEAD_RHYTHM_II = II,
            aVR = AVR,
            DEFIB_AL = 73,
            EXT_PACING_AP = 74,
            LEAD_aVR = AVR,
            DI = I,
            NEG_AVR = AVR_NEG,
            A1 = 75,
            A2 = 76,
            A3 = 77,
            V_LEFT = II, // the limb lead without the left arm electrode
            A4 = 78,
            aVRneg = AVR_NEG,
            /// <summary>
            /// Calibration variants of the leads added from 66 on continue from 79.
            /// </summary>
            V8_CAL = 79,
            V9_CAL = 80,
            V8R_CAL = 81,
            LEAD_aVL = AVL,
            DII = II,
            V9R_CAL = 82,
            D_CAL = 83,
            A_CAL = 84,
            J_CAL = 85,
            /// <summary>
            /// Leads compared by the resting analysis whose codes the code does not give: next free values.
            /// </summary>
            S3_INV = 86,
            IA = 87,
            IANASCP = 88,
            DB = 89,
            NONE = UNSPEC,
            MaineI = 90,
            MaineII = 91,
            aVF = AVF,
            DIII = III,
        }

        /// <summary>
        /// Automatic Lead Measurement Types
        /// </summary>
        public enum LEADMEAS
        {
            /// <summary>
            /// P-wave duration
            /// </summary>
            Pduration = 0,
            /// <summary>
            /// PR-Interval (LEAD_QUANT)
            /// </summary>
            PRinterval = 1,
            /// <summary>
            /// Qt-interval duration (QRS complex)
            /// </summary>
            QRSinterval = 2,
            /// <summary>
            /// Qt-interval duration (QT complex)
            /// </summary>
            QTinterval = 3,
            /// <summary>
            /// Q-wave duration
            /// </summary>
            Qduration = 4,
            /// <summary>
            /// R-wave duration
            /// </summary>
            Rduration = 5,
            /// <summary>
            /// S-wave duration
            /// </summary>
            Sduration = 6,
            /// <summary>
            /// Second RS complex R-wave duration
            /// </summary>
            R1duration = 7,
            /// <summary>
            /// Second RS complex S-wave duration
            /// </summary>
            S1duration = 8,
            /// <summary>
            /// Q-wave Amplitude
            /// </summary>
            Qamplitude = 9,
            /// <summary>
            /// R-Wave Amplitude
            /// </summary>
            Ramplitude = 10,
            /// <summary>
            /// S-Wave Ampolitude
            /// </summary>
            Samplitude = 11,
            /// <summary>
            /// Second RS complex R-wave Amplitude
            /// </summary>
            R1amplitude = 12,
            /// <summary>
            /// Second RS complex S-wave Amplitude
            /// </summary>
            S1amplitude = 13,
            /// <summary>
            /// J-point Amplitude
            /// </summary>
            Jpointamplitude = 14,
            /// <summary>
            /// P-wave Positive Amplitude
            /// </summary>
            Pplusamplitude = 15,
            /// <summary>
            /// P-Wave Negative amplitude
            /// </summary>
            Pminusamplitude = 16,
            /// <summary>
            /// T-Wave Positive Amplitude
            /// </summary>
            Tplusamplitude = 17,
            /// <summary>
            /// T-Wave Negative Amplitude
            /// </summary>
            Tminusamplitude = 18,
            /// <summary>
            /// ST segment value 80ms after J-Point
            /// </summary>
            STslope = 19,
            /// <summary>
            /// P-Wave Morphology
            /// </summary>
            Pmorph = 20,
            /// <summary>
            /// T-Wave Morphology
            /// </summary>
            Tmorph = 21,
            /// <summary>
            /// I-Segment
            /// </summary>
            ISeg = 22,
            /// <summary>
            /// K-Segment
            /// </summary>
            KSeg = 23,
            /// <summary>
            /// Internal Deflection Time
            /// </summary>
            IntrDeflection = 24,
            /// <summary>
            /// Quality Code
            /// </summary>
            QualityCode = 25,
            /// <summary>
            /// ST Ampl J+20ms
            /// </summary>
            STampJ20 = 26,
            /// <summary>
            /// ST Ampl J+60ms
            /// </summary>
            STampJ60 = 27,
            /// <summary>
            /// ST Ampl J+80ms
            /// </summary>
            STampJ80 = 28,

            /// <summary>
            /// Values 29 is not assigned; these extra entries begin at 30.
            /// </summary>
            LeadId = 30,
            RecordLength = 31,
            STRR16 = 32,
            STRR8 = 33,
            /// <summary>
            /// Names of the rows the GDT measurement table leaves out; QONSET is read to list the lead ids.
            /// </summary>
            QONSET = LeadId,
            ST_Slope = ISeg,
            STLevel = KSeg,
            STLevel_Slope = QualityCode,
            RRInterval = 29,
            Identifier = RecordLength,
        }

        /// <summary>
        /// Patient Race Definition
        /// </summary>
        public enum RACE
        {
            /// <summary>
            /// Zero means no race was given; manufacturer-specific codes start at 20.
            /// </summary>
            RACE_UNSPEC = 0,
            /// <summary>
            /// Europid, White
            /// </summary>
            RACE_CAUCASIAN = 1,
            /// <summary>
            /// Negroid, Black
            /// </summary>
            RACE_BLACK = 2,
            /// <summary>
            /// Mongoloid, Asian
            /// </summary>
            RACE_ORIENTAL = 3,
            /// <summary>
            /// Manufacturer-specific African American
            /// </summary>
            RACE_MFG_AFRICAN_AMERICAN = 20,
            /// <summary>
            /// Manufacturer-specific American Indian
            /// </summary>
            RACE_MFG_AMERICAN_INDIAN = 40,
            /// <summary>
            /// Manufacturer-specific Aleut
            /// </summary>
            RACE_MFG_ALEUT = 41,
            /// <summary>
            /// Manufacturer-specific Eskimo
            /// </summary>
            RACE_MFG_ESKIMO = 42,
            /// <summary>
            /// Manufacturer-specific Hawaiin Native or Pacific Islander
            /// </summary>
            RACE_MFG_HAWAIAN_PACIFIC = 50,
            /// <summary>
            /// Manufacturer-specific Other
            /// </summary>
            RACE_MFG_OTHER = 100,
            CAUCASIAN = RACE_CAUCASIAN,
            Caucasian = RACE_CAUCASIAN,
            SCP_RACE_WHITE = RACE_CAUCASIAN,
            BLACK = RACE_BLACK,
            Black = RACE_BLACK,
            SCP_RACE_BLACK = RACE_BLACK,
            ORIENTAL = RACE_ORIENTAL,
            Oriental = RACE_ORIENTAL,
            SCP_RACE_ASIAN = RACE_ORIENTAL,
            UNSPECIFIED = RACE_UNSPEC,
            Unspecified = RACE_UNSPEC,
            NOT_ASSIGNED = RACE_UNSPEC,
            SCP_RACE_UNKNOWN = RACE_UNSPEC,
            AMERIND = RACE_MFG_AMERICAN_INDIAN,
            OTHER = RACE_MFG_OTHER,
            /// <summary>
            /// Values not given by the code: next free values.
            /// </summary>
            HISPANIC = 4,
            UNSUPPORTED = 5,
        }

        /// <summary>
        /// Print Parameters
        /// </summary>
        public static class SCPMFG
        {
            /// <summary>
            /// Print speeds are in the units of the stored value, 25 or 50.
            /// </summary>
            public const int PRTSPEED_25 = 25;
            public const int PRTSPEED_50 = 50;
            /// <summary>
            /// The gain 2.5 is stored as the integer 2, since these constants are integers.
            /// </summary>
            public const int PRTGAIN_2p5 = 2;
            public const int PRTGAIN_5 = 5;
            public const int PRTGAIN_10 = 10;
            public const int PRTGAIN_20 = 20;
            public const int PRTGAIN_40 = 40;
            public const int PRTLPFLT_25 = 25;
            public const int PRTLPFLT_30 = 30;
            public const int PRTLPFLT_40 = 40;
            public const int PRTLPFLT_150 = 150;
            /// <summary>
            /// 65535 is the largest unsigned 16-bit value and here marks the low-pass filter as
            /// turned off.
            /// </summary>
            public const int PRTLPFLT_OFF = 65535;
            public const int PRTLDORD_STD = 1;
            public const int PRTLDORD_CAB = 2;
            /// <summary>
            /// Zero stands for any print parameter that was not set.
            /// </summary>
            public const int UNDEFINED = 0;
            /// <summary>
            /// The layout names are strings with a leading underscore, unlike the other numeric
            /// print settings.
            /// </summary>
            public const string PRTLAYOUT_12x1 = "_12x1";
            public const string PRTLAYOUT_6x2 = "_6x2";
            public const string PRTLAYOUT_3x4 = "_3x4";
            public const string PRTLAYOUT_3x4P1 = "_3x4P1";
            public const string PRTLAYOUT_3x4P3 = "_3x4P3";
        }

        /// <summary>
        /// SCP Character Sets Definition
        /// </summary>
        public enum SCP_CHARSET
        {
            /// <summary>
            /// These values equal the matching ISO 8859 entries of CHARSET, without aliases and
            /// without the Unicode code.
            /// </summary>
            SCP_CHARSET_ASCII = 0,
            SCP_CHARSET_ISO8859_1 = 1,
            SCP_CHARSET_ISO8859_2 = 3,
            SCP_CHARSET_ISO8859_4 = 11,
            SCP_CHARSET_ISO8859_5 = 19,
            SCP_CHARSET_ISO8859_6 = 27,
            SCP_CHARSET_ISO8859_7 = 35,
            SCP_CHARSET_ISO8859_8 = 43,
            SCP_CHARSET_ISO8859_11 = 51,
            SCP_CHARSET_ISO8859_15 = 59,
        }

        /// <summary>
        /// Patient Sex Definition
        /// </summary>
        public enum SEX
        {
            /// <summary>
            /// Male
            /// </summary>
            SEX_MALE = 1,
            /// <summary>
            /// Female
            /// </summary>
            SEX_FEMALE = 2,
            /// <summary>
            /// Sex Not Known
            /// </summary>
            SEX_NOTKNOWN = 0,
            /// <summary>
            /// Sex Unspecified
            /// </summary>
            SEX_UNSPEC = 9,
            MALE = SEX_MALE,
            Male = SEX_MALE,
            SCP_SEX_MALE = SEX_MALE,
            FEMALE = SEX_FEMALE,
            Female = SEX_FEMALE,
            SCP_SEX_FEMALE = SEX_FEMALE,
            UNKNOWN = SEX_NOTKNOWN,
            Sex_notknow = SEX_NOTKNOWN,
            SCP_SEX_UNKNOWN = SEX_NOTKNOWN,
            Sex_unspecified = SEX_UNSPEC,
            SCP_SEX_NS = SEX_UNSPEC
        }

        /// <summary>
        /// Section data tags Definition.
        /// </summary>
        public enum TAGS
        {
            /// <summary>
            /// Tag values are the numeric keys used when reading and writing data fields, so
            /// existing numbers must stay fixed.
            /// </summary>
            LASTNAME = 100,
            FIRSTNAME = 101,
            /// <summary>
            /// Patient Identification
            /// </summary>
            ID = 102,
            /// <summary>
            /// Patient Gender
            /// </summary>
            SEX = 103,
            /// <summary>
            /// Patient Birthdate
            /// </summary>
            BIRTHDATE = 104,
            /// <summary>
            /// Patient Exam date
            /// </summary>
            EXAMHDATE = 105,
            /// <summary>
            /// Patient Height
            /// </summary>
            HEIGHT = 106,
            /// <summary>
            /// Patient Weight
            /// </summary>
            WEIGHT = 107,
            /// <summary>
            /// Patient Age
            /// </summary>
            AGE = 108,
            /// <summary>
            /// Tags are grouped in ranges of ten or so, with gaps left between groups, e.g. none
            /// from 111 to 119.
            /// </summary>
            SECONDNAME = 109,
            RACE = 110,
            /// <summary>
            /// Tags from 120 describe the rhythm data; those from 130 describe the averaged beat
            /// data.
            /// </summary>
            AVM = 120,
            SAMPLETIME = 121,
            LEADNUM = 122,
            SAMPLELEN = 123,
            MEDIAN_USED = 124,
            DEC_RATIO = 125,
            LEAD_ID = 126,
            AVG_AVM = 130,
            AVG_SAMPLETIME = 131,
            AVG_LEADNUM = 132,
            AVG_SAMPLELEN = 133,
            AVG_LEN_MSEC = 134,
            AVG_FID_SAMPLE = 135,
            /// <summary>
            /// Tags from 140 hold the interpretation statements.
            /// </summary>
            INT_CONFIRMED = 140,
            INT_DATE = 141,
            INT_NUMSTAT = 142,
            INT_STATEMENT = 143,
            STAT = 145,
            SEZCID = 148,
            SEZMANSPEC = 149,
            /// <summary>
            /// SEZ1 to SEZ10 are numbered 150 to 159, one tag per index.
            /// </summary>
            SEZ1 = 150,
            SEZ2 = 151,
            SEZ3 = 152,
            SEZ4 = 153,
            SEZ5 = 154,
            SEZ6 = 155,
            SEZ7 = 156,
            SEZ8 = 157,
            SEZ9 = 158,
            SEZ10 = 159,
            /// <summary>
            /// Tags from 160 hold the QRS location data.
            /// </summary>
            QRS_NUMBER = 160,
            QRS_TYPE = 161,
            QRS_START_SAMPLE = 162,
            QRS_FID_SAMPLE = 163,
            QRS_END_SAMPLE = 164,
            QRS_PROT_START = 165,
            QRS_PROT_END = 166,
            /// <summary>
            /// Tags from 170 hold filter and time zone settings.
            /// </summary>
            BASELINE_FILTER = 170,
            LOWPASS_FILTER = 171,
            FILTER_MAP = 172,
            TIMEZONE = 173,
            /// <summary>
            /// Tags from 180 hold the institution, staff and visit fields.
            /// </summary>
            ACQ_INSTITUTION = 180,
            ANL_INSTITUTION = 181,
            ACQ_DEPARTMENT = 182,
            ANL_DEPARTMENT = 183,
            REFERRING_PHYSICIAN = 184,
            OVERREADING_PHYSICIAN = 185,
            TECHNICIAN = 186,
            ROOM = 187,
            FREETEXT = 188,
            FREETEXTMEDHISTORY = 189,
            BP = 190,
            ECG_SEQUENCE_NUMBER = 191,
            ELECTRODE_CONFIGURATION = 192,
            INDICATION = 193,
            MAN_SPO2 = 194,
            MAN_HR = 195,
            MAN_RR = 196,
            /// <summary>
            /// Tags from 200 hold the manually set wave limits, matching the automatic limits from
            /// 280.
            /// </summary>
            MAN_PON = 200,
            MAN_POFS = 201,
            MAN_QRSON = 202,
            MAN_QRSOFS = 203,
            MAN_TOFS = 204,
            /// <summary>
            /// The acquiring device tags at 208 to 212 mirror the analysing device tags at 213 to
            /// 217.
            /// </summary>
            ACQ_ANLPROG = 208,
            ACQ_SERNUM = 209,
            ACQ_SWID = 210,
            ACQ_SCPID = 211,
            ACQ_MANUFACTURER = 212,
            ANL_ANLPROG = 213,
            ANL_SERNUM = 214,
            ANL_SWID = 215,
            ANL_SCPID = 216,
            ANL_MANUFACTURER = 217,
            /// <summary>
            /// Each ACQDEV tag from 218 to 228 has an ANLDEV match 11 higher, e.g. 228 and 239.
            /// </summary>
            ACQDEV_INST_NUM = 218,
            ACQDEV_DEP_NUM = 219,
            ACQDEV_ID = 220,
            ACQDEV_TYPE = 221,
            ACQDEV_CODE = 222,
            ACQDEV_MODEL = 223,
            ACQDEV_SCPREVNUM = 224,
            ACQDEV_SCPLEVEL = 225,
            ACQDEV_LANGUAGE = 226,
            ACQDEV_CAPABILITY = 227,
            ACQDEV_AC_MAINS = 228,
            ANLDEV_INST_NUM = 229,
            ANLDEV_DEP_NUM = 230,
            ANLDEV_ID = 231,
            ANLDEV_TYPE = 232,
            ANLDEV_CODE = 233,
            ANLDEV_MODEL = 234,
            ANLDEV_SCPREVNUM = 235,
            ANLDEV_SCPLEVEL = 236,
            ANLDEV_LANGUAGE = 237,
            ANLDEV_CAPABILITY = 238,
            ANLDEV_AC_MAINS = 239,
            /// <summary>
            /// Tags from 240 hold stress test data.
            /// </summary>
            STS_FLAG = 240,
            STS_TESTNAME = 241,
            STS_TESTTYPE = 242,
            STS_PHASE = 243,
            STS_STEP = 244,
            STS_TOTALTIMESEC = 245,
            STS_PHASETIMESEC = 246,
            STS_STEPTIMESEC = 247,
            STS_LOAD1_NAME = 248,
            STS_LOAD2_NAME = 249,
            STS_METS_NAME = 250,
            STS_LOAD1_UNIT = 251,
            STS_LOAD2_UNIT = 252,
            STS_METS_UNIT = 253,
            STS_LOAD1_VALUE = 254,
            STS_LOAD2_VALUE = 255,
            STS_METS_VALUE = 256,
            /// <summary>
            /// Tags from 260 hold global measurements.
            /// </summary>
            QRS_TYPES = 260,
            SPIKE_NUMBER = 261,
            RR_INTERVAL = 262,
            PP_INTERVAL = 263,
            VENTR_RATE = 264,
            ATRIAL_RATE = 265,
            QTC = 266,
            QTC_FORMULA = 267,
            /// <summary>
            /// Tags from 270 hold patient contact data.
            /// </summary>
            FISCAL_CODE = 270,
            ADDRESS = 271,
            CITY = 272,
            STATE = 273,
            ZIPCODE = 274,
            PHONE = 275,
            CELLPHONE = 276,
            FAX = 277,
            EMAIL = 278,
            AUTOMATIC_INTERP = 279,
            /// <summary>
            /// Automatic wave limits at 280 to 284 match the manual ones at 200 to 204; axes follow
            /// at 285.
            /// </summary>
            PON = 280,
            POFS = 281,
            QRSON = 282,
            QRSOFS = 283,
            TOFS = 284,
            PAXIS = 285,
            RAXIS = 286,
            TAXIS = 287,
            /// <summary>
            /// Manual statement tags at 290 to 293 follow the layout of the interpretation tags at
            /// 140 to 143.
            /// </summary>
            MAN_CONFIRMED = 290,
            MAN_DATE = 291,
            MAN_NUMSTAT = 292,
            MAN_STATEMENT = 293,
            INT_VECTOR = 300,
            QTCBAZETT = 301,
            QTCFRIDERICIA = 302,
            ACCESSIONNUMBER = 303,
            ORDERSTORE = 304,
            PEDIATRIC_CRITERIA = 305,
            DIAGNOSTIC_SUMMARY = 306,
            VISIT_ID = 307,
            MAN_EDITED_MEAS = 308,
            /// <summary>
            /// Print tags start at 310; 314 and 315 are not assigned.
            /// </summary>
            PRINTLAYOUT = 310,
            PRINTLDRHY1 = 311,
            PRINTLDRHY2 = 312,
            PRINTLDRHY3 = 313,
            PRINTSPEED = 316,
            PRINTGAIN = 317,
            PRINTLPFILTER = 318,
            PRINTLDORDER = 319,
            PRINTLPFILTER_TYPE = 320,
            QA_OVERRIDE = 321,
            J2Tp_INTERVAL = 322,
            Tp2Te_INTEVAL = 323,
            SECOND_PATIENTID = 324,
            RECORD_UID = 325,
            CID_STORE = 330,
            STUDY_PROTOCOL_STEP = 331,
            STUDY_REPETION_FLAG = 332,
            STUDY_REPETION_REASON = 333,
            /// <summary>
            /// The short generic fields run 340 to 349 and the long ones 360 to 362.
            /// </summary>
            CID_GEN_SH_FLD00 = 340,
            CID_GEN_SH_FLD01 = 341,
            CID_GEN_SH_FLD02 = 342,
            CID_GEN_SH_FLD03 = 343,
            CID_GEN_SH_FLD04 = 344,
            CID_GEN_SH_FLD05 = 345,
            CID_GEN_SH_FLD06 = 346,
            CID_GEN_SH_FLD07 = 347,
            CID_GEN_SH_FLD08 = 348,
            CID_GEN_SH_FLD09 = 349,
            CID_GEN_LO_FLD00 = 360,
            CID_GEN_LO_FLD01 = 361,
            CID_GEN_LO_FLD02 = 362,
            /// <summary>
            /// Drug tags run 370 to 375, one tag per drug.
            /// </summary>
            DRUG_1 = 370,
            DRUG_2 = 371,
            DRUG_3 = 372,
            DRUG_4 = 373,
            DRUG_5 = 374,
            DRUG_6 = 375,
            HISTORY = 380,
            DOB_DATE_PATTERN = 390,

            /// <summary>
            /// Tags from 400 hold voltage criteria values.
            /// </summary>
            SOKOLOWLYON_INDEX = 400,
            MAX_ABS_RV5_RV6 = 401,
            ABS_SV1 = 402,
            /// <summary>
            /// Names of the same tags used by the worklist, GDT, report and exam code.
            /// </summary>
            LAST_NAME = LASTNAME,
            HEADER_EXAM_LAST_NAME = LASTNAME,
            PAT_LAST_NAME = LASTNAME,
            SCPTAG_LAST_NAME = LASTNAME,
            FIRST_NAME = FIRSTNAME,
            HEADER_EXAM_FIRST_NAME = FIRSTNAME,
            PAT_FIRST_NAME = FIRSTNAME,
            SCPTAG_FIRST_NAME = FIRSTNAME,
            PATIENT_ID = ID,
            HEADER_EXAM_ID = ID,
            SCPTAG_ID = ID,
            GENDER = SEX,
            PATIENT_SEX = SEX,
            HEADER_EXAM_GENDER = SEX,
            SCPTAG_SEX = SEX,
            DATE_OF_BIRTH = BIRTHDATE,
            HEADER_EXAM_BIRTH_DATE = BIRTHDATE,
            DATE_TIME_OF_BIRTH = BIRTHDATE,
            SCPTAG_BIRTH_DATE = BIRTHDATE,
            ECG_DATE = EXAMHDATE,
            ACQUISITION_DATE_TIME = EXAMHDATE,
            SCPTAG_DATE = EXAMHDATE,
            PATIENT_HEIGHT = HEIGHT,
            HEADER_EXAM_HEIGHT = HEIGHT,
            PATIENT_WEIGHT = WEIGHT,
            HEADER_EXAM_WEIGHT = WEIGHT,
            PATIENT_AGE = AGE,
            HEADER_EXAM_AGE = AGE,
            SCPTAG_AGE = AGE,
            INTERPRETATION = INT_STATEMENT,
            CONCLUSION_JUMBLE_CODE = INT_STATEMENT,
            INTERPRETIVE_STATEMENTS = INT_STATEMENT,
            PATIENT_STAT = STAT,
            SCPTAG_STAT = STAT,
            FILTER_HP = BASELINE_FILTER,
            FILTER_LP = LOWPASS_FILTER,
            DEPARTMENT_STRING = ACQ_DEPARTMENT,
            SCPTAG_DEPARTMENT_NAME = ACQ_DEPARTMENT,
            INSTITUTION_DESCRIPTION = ACQ_DEPARTMENT,
            OVERREADER = OVERREADING_PHYSICIAN,
            CONFIRMING_PHYSICIAN_DESCRIPTION = OVERREADING_PHYSICIAN,
            TECHNICIAN_CODE = TECHNICIAN,
            TECHNICIAN_DESCRIPTION = TECHNICIAN,
            ROOM_NAME = ROOM,
            COMMENT = FREETEXT,
            AUTHOR_inDEPENDENT_INTERPRETIVE_STATEMENTS = FREETEXT,
            MEDICAL_HISTORY = FREETEXTMEDHISTORY,
            BLOOD_PRESSURE = BP,
            MEASURED_BLOOD_PRESSURE = BP,
            REASON_FOR_STUDY = INDICATION,
            DIAGNOSTIC_QUESTIONS = INDICATION,
            SPO2 = MAN_SPO2,
            SP02 = MAN_SPO2,
            ACQUISITION_DEVICE_SERIAL_NUMBER = ACQ_SERNUM,
            ACQ_DEV_SERIAL_NUMBER = ACQ_SERNUM,
            SERIAL_DEPT_INST = ACQ_SERNUM,
            SOFTWARE_DETAILS = ACQ_SWID,
            SOFT_REV = ACQ_SWID,
            COMPANY_SOFTWARE = ACQ_MANUFACTURER,
            MANUFACTURER_SCP = ACQ_MANUFACTURER,
            DEPARTMENT_CODE = ACQDEV_DEP_NUM,
            DEPARTMENT_ID = ACQDEV_DEP_NUM,
            ORIGINAL_DEVICE_DEPARTMENT_NUMBER = ACQDEV_DEP_NUM,
            LOCATION_CODE = ACQDEV_ID,
            SCPTAG_E_CART_ID = ACQDEV_ID,
            SCPTAG_LOCATION_ID = ACQDEV_ID,
            ORIGINAL_DEVICE = ACQDEV_ID,
            ACQUISITION_DEVICE_MODEL = ACQDEV_MODEL,
            MODEL_DESC = ACQDEV_MODEL,
            FILTER_AC = ACQDEV_AC_MAINS,
            REPORT_MAINS_FREQUENCY = ANLDEV_AC_MAINS,
            RESIDENCE = ADDRESS,
            INSTITUTION_ADDRESS = ADDRESS,
            TELEPHONE_NUMBER = PHONE,
            CONFIRM = MAN_CONFIRMED,
            CONFIRM_CODE = MAN_CONFIRMED,
            SCPTAG_CONFIRMED = MAN_CONFIRMED,
            OVERREAD_TIME = MAN_DATE,
            TIME_OF_REVIEW = MAN_DATE,
            SCPTAG_REVIEW_DATE = MAN_DATE,
            ACCESSION_NUMBER = ACCESSIONNUMBER,
            SCPTAG_ACCNO = ACCESSIONNUMBER,
            REFERRING_DEPARTMENT = ACCESSIONNUMBER,
            QUERY_ORDER = ORDERSTORE,
            RESERVED_POINTER_SECTION = ORDERSTORE,
            ACCESSION_NUMBER_2_HIS = VISIT_ID,
            HOSPITAL_ID = VISIT_ID,
            EXAMATTR_ONLINE = DIAGNOSTIC_SUMMARY,
            REFERENCE_ID = MAN_EDITED_MEAS,
            PATIENT_SECOND_ID = SECOND_PATIENTID,
            DRUG_THERAPY = DRUG_1,
            MEDS_1 = DRUG_1,
            MEDS_2 = DRUG_2,
            MEDS_3 = DRUG_3,
            MEDS_4 = DRUG_4,
            MEDS_5 = DRUG_5,
            MEDS_6 = DRUG_6,
            /// <summary>
            /// Values not given by the code: next free values. The HD_ names are also the keys of the start
            /// bundle (SettingsCore.LoadCommandLine reads them with ToString()), so each keeps a value of its own.
            /// </summary>
            TRANSMISSION_ID = 403,
            ACQUISTION_UNIT_CODE = 404,
            HD_ID = 405,
            HD_FIRSTNAME = 406,
            HD_LASTNAME = 407,
            HD_SEX = 408,
            HD_BIRTHDATE = 409,
            HD_RACE = 410,
            HD_WEIGHT = 411,
            HD_HEIGHT = 412,
            HD_TECHNICIAN = 413,
        }

        /// <summary>
        /// Aggregated Measurement Statement Type Definition
        /// </summary>
        public enum WAVE
        {
            /// <summary>
            /// These are marker values put in place of a measurement, so they must not be read as
            /// real results.
            /// </summary>
            SCP_WAVE_NOT_FOUND = 19999,
            SCP_NOT_CALCULATED = 29999,
            SCP_REJECTION_ERR = 29998,
            /// <summary>
            /// The axis marker is 999 because the other markers could not be told apart from large
            /// measured values.
            /// </summary>
            SCP_AXIS_UNDEFINED = 999,
        }

        /// <summary>
        /// Wave Morphology Enum Definition
        /// </summary>
        public enum WAVE_MORPHOLOGY
        {
            /// <summary>
            /// Zero means the morphology was not determined.
            /// </summary>
            UNKNOWN = 0,
            POSITIVE = 1,
            NEGATIVE = 2,
            POSNEG = 3,
            NEGPOS = 4,
            POSNEGPOS = 5,
            NEGPOSNEG = 6,
            M_SHAPED = 7,
            W_SHAPED = 8,
        }

        /// <summary>
        /// Body Weight Unit of Measure
        /// </summary>
        public enum WEIGHT
        {
            /// <summary>
            /// Zero means no weight unit was given.
            /// </summary>
            WEIGHT_UNITS_UNSPEC = 0,
            WEIGHT_UNITS_KG = 1,
            WEIGHT_UNITS_GR = 2,
            WEIGHT_UNITS_PD = 3,
            WEIGHT_UNITS_OZ = 4,
            KG = WEIGHT_UNITS_KG,
            KILOGRAMS = WEIGHT_UNITS_KG,
            Kilogram = WEIGHT_UNITS_KG,
            SCP_WEIGHT_KILOGRAMS = WEIGHT_UNITS_KG,
            GR = WEIGHT_UNITS_GR,
            GRAMS = WEIGHT_UNITS_GR,
            Gram = WEIGHT_UNITS_GR,
            SCP_WEIGHT_GRAMS = WEIGHT_UNITS_GR,
            PD = WEIGHT_UNITS_PD,
            POUNDS = WEIGHT_UNITS_PD,
            Pounds = WEIGHT_UNITS_PD,
            SCP_WEIGHT_POUNDS = WEIGHT_UNITS_PD,
            OZ = WEIGHT_UNITS_OZ,
            OUNCES = WEIGHT_UNITS_OZ,
            Ounces = WEIGHT_UNITS_OZ,
            SCP_WEIGHT_OUNCES = WEIGHT_UNITS_OZ,
            NOT_SPECIFIED = WEIGHT_UNITS_UNSPEC,
            UNSPECIFIED = WEIGHT_UNITS_UNSPEC,
            SCP_WEIGHT_UNKNOWN = WEIGHT_UNITS_UNSPEC,
        }
    }
}
