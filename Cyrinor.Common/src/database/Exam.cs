/*
 * Holds one ECG exam's patient demographics, acquisition settings and stored SCP recording, and
 * builds the SQLite statements that persist it in the EXAM table. The FIELDS enum drives the
 * database side: its member names serve as column names, @-parameter names, reflected property
 * names and {NAME} tokens. ParseFieldSQL walks FIELDS in declaration order to build the INSERT
 * column list, so Insert's VALUES list must follow the same order. Measurement properties such as
 * HR or QTCB call Decode on each read while a blob is present, and Decode writes formatted strings
 * into private fields. Age and AgeUnit are recomputed from BirthDate whenever it is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Cyrinor.ECG;
using Cyrinor.ECG.SCPDefs;
using Cyrinor.Localization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Cyrinor.database
{
    /// <summary>
    /// Exam record shared by the data layer and display code. It must stay binary-serializable for
    /// Clone, so every field it holds has to be of a serializable type.
    /// </summary>
    [Serializable]
    public class Exam : ICloneable, IExam
    {
        #region UTILITY CLASS
        /// <summary>
        /// Placeholder for a missing or invalid measurement. Decode writes it for each invalid
        /// point, and the measurement getters return it when no SCP blob is held.
        /// </summary>
        private const string EMPTY = "-";        
        public const String TABLE_NAME = "EXAM";
        public enum FIELDS
        {
            Id,
            PatientId,
            Firstname,
            Lastname,
            Gender,
            BirthDate,
            Age,
            AgeUnit,
            TimeOfAcquisition,
            ScpPath,
            ScpDocument,
            ScpBlob,
            AccessionNumber,
            Cart,
            Confirmed,
            Connectivity,
            Stat,
            Trasmitted,
            Interpretation,
            Type,
            SampleIndexFrom,
            SampleIndexTo,
            Artifact,
            AcquisitionSerialNumber
        }
        #endregion

        /// <summary>
        /// SQLite DDL for the EXAM table. SampleIndexFrom, SampleIndexTo and
        /// AcquisitionSerialNumber have no column here; ParseFieldSQL(false) skips the same three
        /// names. Id is an INTEGER primary key, so SQLite treats it as the rowid, and
        /// last_insert_rowid() after Insert returns the new Id. Rows inserted without Type or
        /// Artifact get 'SHORT' and False.
        /// </summary>
        public static readonly string TABLE_CREATE = "CREATE TABLE `EXAM`(`" + FIELDS.Id.ToString() + "` INTEGER NOT NULL, `" + FIELDS.PatientId.ToString() + "` TEXT, `" + FIELDS.Firstname.ToString() + "` TEXT, `" + FIELDS.Lastname.ToString() + "` TEXT, `" + FIELDS.Gender.ToString() + "` TEXT, `" + FIELDS.BirthDate.ToString() + "` INT, `" + FIELDS.Age.ToString() + "` INT, `" + FIELDS.AgeUnit.ToString() + "` TEXT, " + "`" + FIELDS.TimeOfAcquisition.ToString() + "` INT, `" + FIELDS.ScpPath.ToString() + "` TEXT, `" + FIELDS.ScpDocument.ToString() + "` TEXT, `" + FIELDS.ScpBlob.ToString() + "` BLOB,`" + FIELDS.AccessionNumber.ToString() + "` TEXT, `" + FIELDS.Cart.ToString() + "` INTEGER, `" + FIELDS.Confirmed.ToString() + "` TEXT, `" + FIELDS.Connectivity.ToString() + "` TEXT, `" + FIELDS.Stat.ToString() + "` TEXT, `" + FIELDS.Trasmitted.ToString() + "` TEXT, `" + FIELDS.Interpretation.ToString() + "` TEXT, `" + FIELDS.Type.ToString() + "` TEXT DEFAULT 'SHORT', `" + FIELDS.Artifact.ToString() + "` BOOL DEFAULT False, PRIMARY KEY(" + FIELDS.Id.ToString() + "));";        

        #region varaiabili private
        private string patientId = string.Empty;
        private string firstname = string.Empty;
        private string lastname = string.Empty;
        private string address = string.Empty;
        private string mail = string.Empty;
        /// <summary>
        /// Default of 12 leads. It can be changed only through SetLeadsCount.
        /// </summary>
        private int _leadsCount = 12;
        /// <summary>
        /// Starts at 500. The SampleResolution setter accepts only 500 or 1000.
        /// </summary>
        private int sampleResolution = 500;
        private Enumeration.PATIENT_WEIGHT weightUM = Enumeration.PATIENT_WEIGHT.KG;
        private Enumeration.PATIENT_HEIGHT heightUM = Enumeration.PATIENT_HEIGHT.CM;
        private string drugTherapy = string.Empty;
        private string note = string.Empty;
        /// <summary>
        /// Set when the object is constructed, so an exam that is never assigned an acquisition
        /// time carries its creation time.
        /// </summary>
        private DateTime timeOfAcquisition = DateTime.Now;
        private string scpPath = string.Empty;
        private string scpDocument = string.Empty;
        /// <summary>
        /// When true, Decode returns at once, and the measurement getters return whatever their
        /// fields already hold instead of reading the blob again.
        /// </summary>
        private bool isLoadSCP;
        private string indication = string.Empty;
        private string accessionNumber = string.Empty;
        private string conclusion = string.Empty;
        private string departmentHeader = string.Empty;
        private string technician = string.Empty;
        private string physician = string.Empty;
        private string mobile = string.Empty;
        private bool isQAOverride;
        private string filenameScp = string.Empty;
        private Cyrinor.ECG.SCP2000.PrintoutInfo printOutInfo = new ECG.SCP2000.PrintoutInfo();
        private long? idWorkingList;
        private bool isSaved;
        private bool isArchived;
        public string AcquisitionModel = string.Empty;
        public string AcquisitionSerialNumber { get; set; } = string.Empty;
        public string CompanySoftware = string.Empty;
        public string SoftwareName = string.Empty;
        public string VersionSoftware = string.Empty;
        #endregion

        #region loadscp variable
        /// <summary>
        /// new on an enum type gives the member whose value is zero. The same holds for the other
        /// enum fields initialised this way below.
        /// </summary>
        private Enumeration.PATIENT_GENDER gender = new Enumeration.PATIENT_GENDER();
        private DateTime? birthDate = null;
        private DateTime? confirmDate = null;
        private int age;
        private Enumeration.AGE_TYPE ageUnit = new Enumeration.AGE_TYPE();
        private int? weight = null;
        public Enumeration.ACFreq AcquisitionAC = Enumeration.ACFreq.acfreq50Hz;
        public Enumeration.HPFreq FilterHP;
        public Enumeration.LPFreq FilterMuscolar;
        private ReadOnlyCollection<LEAD> _leadsExtra;
        private int? height = null;
        private int? systolic = null;
        private int? distolic = null;
        private Enumeration.PATIENT_RACE race = new Enumeration.PATIENT_RACE();
        private long id;
        private Enumeration.EXAM_STATUS confirmed = new Enumeration.EXAM_STATUS();
        private byte[] scpBlob;
        private int cart;
        private int? spO2;
        private Enumeration.PATIEN_STAT stat = new Enumeration.PATIEN_STAT();
        private Enumeration.TRASMITTED trasmitted = new Enumeration.TRASMITTED();
        private int departmentId = 0;
        private Enumeration.EXAM_OVERALL overall = new Enumeration.EXAM_OVERALL();
        private Enumeration.EXAM_TYPE type = new Enumeration.EXAM_TYPE();
        private Enumeration.CONNECTIVITY connectivity;
        private Enumeration.INTERPRETATION_TYPE interpretation;
        #endregion

        #region sample variables
        public bool IsSaved
        {
            get { return isSaved; }
            set { this.isSaved = value; }
        }
        public bool IsSavedLongExam { get; set; }
        public bool IsArchived
        {
            get { return isArchived; }
            set { this.isArchived = value; }
        }
        #endregion

        #region loadscp fields
        public bool IsQAOverride
        {
            get { return isQAOverride; }
            set { this.isQAOverride = value; }
        }
        public long? IdWorkingList
        {
            get { return idWorkingList; }
            set { idWorkingList = value; }
        }
        /// <summary>
        /// The setter below throws on purpose. The attribute suppresses the analyzer rule against
        /// exceptions in property accessors.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public bool IsWorkingList
        {
            get 
            {
                // An exam counts as coming from a working list exactly when it has a working-list
                // id.
                if (idWorkingList == null) 
                    return false;
                return true;
            }
            set 
            {
                // Assigning false clears the id. Assigning true is rejected because there is no id
                // to set; assign IdWorkingList instead.
                if (value == false)
                {
                    this.idWorkingList = null;
                    return;
                }
                throw new ArgumentException("Cannot set true in IsWorkingList use set IdWorkingList");
            }
        }

        public string PatientId
        {
            get { return patientId; }
            set
            {
                this.patientId = value;
            }
        }
        public string Firstname
        {
            get { return firstname; }
            set
            {
                this.firstname = value;
            }
        }
        public string Lastname
        {
            get { return lastname; }
            set
            {
                this.lastname = value;
            }
        }

        public Enumeration.PATIENT_GENDER Gender
        {
            get { return gender; }
            set
            {
                this.gender = value;
            }
        }
        /// <summary>
        /// Builds the resource key from the lower-cased enum name, for example
        /// "enumeration.patient_gender.u" for gender U. Renaming an enum member changes the key
        /// that is looked up. The other *_localize properties follow the same scheme with their own
        /// prefix.
        /// </summary>
        public string Gender_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.patient_gender." + this.gender.ToString().ToLowerInvariant());
            }
        }

        public string Address
        {
            get { return address; }
            set
            {
                this.address = value;
            }
        }
        public DateTime? BirthDate
        {
            get { return birthDate; }
            set
            {
                this.birthDate = value;
            }
        }

        public DOB_DATE_PATTERN DobDatePattern { get; set; }

        /// <summary>
        /// Returns a DateTime format string for showing a birth date at the chosen precision. FULL
        /// and any unlisted value fall back to "d", which is the culture's short date pattern.
        /// </summary>
        public static string GetDobDatePatternFormat(DOB_DATE_PATTERN dobDatePattern) {
            switch (dobDatePattern) {
                    case DOB_DATE_PATTERN.YEAR:
                        return "yyyy";
                    case DOB_DATE_PATTERN.YEAR_MONTH:
                        return "yyyy/MM";
                    case DOB_DATE_PATTERN.FULL:
                    default:
                        return "d";
            }
        }

        public DateTime? ConfirmDate
        {
            get { return confirmDate; }
            set
            {
                this.confirmDate = value;
            }
        }

        /// <summary>
        /// Reading Age has side effects. When BirthDate is set, the getter recomputes both age and
        /// ageUnit from it through SCPUtilsCalcAge, which overwrites any value assigned earlier.
        /// Without a BirthDate, the stored value is returned.
        /// </summary>
        public int Age
        {
            get
            {
                if (BirthDate != null)
                {
                    SCP2000.Age age = SCP2000.SCPUtilsCalcAge((DateTime)BirthDate);
                    this.age = age.value;
                    this.ageUnit = (Enumeration.AGE_TYPE)age.type;
                }
                return age;
            }
            set
            {
                this.age = value;
            }
        }

        /// <summary>
        /// Age in whole days. With a BirthDate it is the span from that date to now. Otherwise it
        /// is derived from the stored age and unit; for example, an age of 3 in AGE_UNITS_WEEKS
        /// gives CalculateBirthDate a date 21 days back, so about 21 is returned. It returns -1
        /// when the unit is unspecified.
        /// </summary>
        public int AgeDays {
            get {
                if (BirthDate != null) {
                    return (int)(DateTime.Now - (DateTime)BirthDate).TotalDays;
                } else {
                    if (ageUnit == Enumeration.AGE_TYPE.AGE_UNITS_UNSPEC) {
                        return -1;
                    }
                    return (int)(DateTime.Now - CalculateBirthDate(ageUnit, age)).TotalDays;
                }
            }
        }

        /// <summary>
        /// Recomputes the same way as the Age getter when BirthDate is set, so the unit and the
        /// value it returns always belong together.
        /// </summary>
        public Enumeration.AGE_TYPE AgeUnit
        {
            get
            {
                if (BirthDate != null)
                {
                    SCP2000.Age age=SCP2000.SCPUtilsCalcAge((DateTime)BirthDate);
                    this.age = age.value;
                    this.ageUnit = (Enumeration.AGE_TYPE)age.type;
                }
                return ageUnit;
            }
            set
            {
                this.ageUnit = value;
            }
        }

        /// <summary>
        /// Reads the ageUnit field directly, without recomputing it from BirthDate. The shown value
        /// is current only if Age or AgeUnit was read first.
        /// </summary>
        public string AgeUnit_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.age_type." + this.ageUnit.ToString().ToLowerInvariant());
            }
        }

        public string Mail
        {
            get { return mail; }
            set
            {
                this.mail = value;
            }
        }
        public int? Weight
        {
            get { return weight; }
            set
            {
                this.weight = value;
            }
        }

        /// <summary>
        /// Public callers cannot set this property; the count changes only through SetLeadsCount.
        /// </summary>
        public int LeadsCount
        {
            get { return _leadsCount; }
            private set { _leadsCount = value; }
        }

        /// <summary>
        /// Gets the extra leads available.
        /// </summary>
        /// <value>The leads extra.</value>
        public ReadOnlyCollection<LEAD> LeadsExtra
        {
            get { return _leadsExtra; }
            private set { _leadsExtra = value; }
        }

        /// <summary>
        /// Sampling resolution. Any value other than 500 or 1000 throws ApplicationException, and
        /// the previous value is kept.
        /// </summary>
        public int SampleResolution
        {
            get { return sampleResolution; }
            set
            {
                if (value != 500 && value != 1000)
                    throw new ApplicationException("resolution not valid");

                this.sampleResolution = value;
            }
        }
        /// <summary>
        /// Taking a byte limits the lead count to 0-255.
        /// </summary>
        public void SetLeadsCount(byte leadsCount)
        {
            _leadsCount = leadsCount;
        }       

        /// <summary>
        /// A null array leaves the previous extra leads unchanged. ReadOnlyCollection wraps the
        /// array without copying it, so later changes to the caller's array show up in LeadsExtra.
        /// </summary>
        public void SetLeadsExtra(LEAD[] leads) 
        {
            if (leads == null)
                return;
            
            _leadsExtra = new ReadOnlyCollection<LEAD>(leads);
        }

        public Enumeration.PATIENT_WEIGHT WeightUM
        {
            get { return weightUM; }
            set
            {
                this.weightUM = value;
            }
        }

        public string WeightUM_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.patient_weight." + this.weightUM.ToString().ToLowerInvariant());

            }
        }

        public int? Height
        {
            get { return height; }
            set
            {
                this.height = value;
            }
        }
        public Enumeration.PATIENT_HEIGHT HeightUM
        {
            get { return heightUM; }
            set
            {
                this.heightUM = value;
            }
        }
        public string HeightUM_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.patient_height." + this.heightUM.ToString().ToLowerInvariant());

            }
        }
        public int? Systolic
        {
            get { return systolic; }
            set
            {
                this.systolic = value;
            }
        }

        public int? Distolic
        {
            get { return distolic; }
            set
            {
                this.distolic = value;
            }
        }

        public string DrugTherapy
        {
            get { return drugTherapy; }
            set
            {
                this.drugTherapy = value;
            }
        }

        public string Note
        {
            get { return note; }
            set
            {
                this.note = value;
            }
        }

        public Enumeration.PATIENT_RACE Race
        {
            get { return race; }
            set
            {
                this.race = value;
            }
        }
        public string Race_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.patient_race." + this.race.ToString().ToLowerInvariant());

            }
        }

        public long Id
        {
            get { return id; }
            set
            {
                id = value;
            }
        }
        public int SampleIndexFrom { get; set; }

        public int SampleIndexTo { get; set; }
        

        public DateTime TimeOfAcquisition
        {
            get { return timeOfAcquisition; }
            set
            {
                this.timeOfAcquisition = value;
            }
        }
        public DateTime TimeOfPrint { get; set; }
        public Enumeration.EXAM_STATUS Confirmed
        {
            get { return confirmed; }
            set
            {
                this.confirmed = value;
            }
        }
        public string Confirmed_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.exam_status." + this.confirmed.ToString().ToLowerInvariant());

            }
        }
        public string ScpPath
        {
            get { return scpPath; }
            set
            {
                this.scpPath = value;
            }
        }
        public string ScpDocument
        {
            get { return scpDocument; }
            set
            {
                this.scpDocument = value;
            }
        }

        public byte[] ScpBlob
        {
            get { return scpBlob; }
            set
            {
                this.scpBlob = value;
            }
        }

        public int Cart
        {
            get { return cart; }
            set
            {
                this.cart = value;
            }
        }

        public int? SPO2
        {
            get { return spO2; }
            set
            {
                this.spO2 = value;
            }
        }

        public string Indication
        {
            get { return indication; }
            set
            {
                indication = value;
            }
        }

        public string AccessionNumber
        {
            get { return accessionNumber; }
            set
            {
                accessionNumber = value;
            }
        }

        public Enumeration.PATIEN_STAT Stat
        {
            get { return stat; }
            set
            {
                this.stat = value;
            }
        }

        public string Stat_localize {
            get {
                return ResourceLocalizer.LocalizeString("enumeration.patient_stat." + this.stat.ToString().ToLowerInvariant());

            }
        }

        public Enumeration.TRASMITTED Trasmitted
        {
            get { return trasmitted; }
            set
            {
                this.trasmitted = value;
            }
        }
        public string Trasmitted_localize {
            get {
                return ResourceLocalizer.LocalizeString("enumeration.trasmitted." + this.trasmitted.ToString().ToLowerInvariant());

            }
        }

        public bool Artifact { get; set; }

        /// <summary>
        /// Uses the "trasmitted" yes/no resource keys to show the boolean Artifact flag.
        /// </summary>
        public string Artifact_localize
        {
            get
            {
                if (!Artifact)
                    return ResourceLocalizer.LocalizeString("enumeration.trasmitted.no");
                return ResourceLocalizer.LocalizeString("enumeration.trasmitted.yes");
            }
        }
        public string Conclusion
        {
            get { return conclusion; }
            set
            {
                this.conclusion = value;
            }
        }
        public int DepartmentId
        {
            get { return departmentId; }
            set
            {
                this.departmentId = value;
            }
        }
        public string DepartmentHeader
        {
            get { return departmentHeader; }
            set
            {
                this.departmentHeader = value;
            }
        }

        public Enumeration.EXAM_OVERALL Overall
        {
            get { return overall; }
            set
            {
                this.overall = value;
            }
        }

        public string Technician
        {
            get { return technician; }
            set
            {
                technician = value;
            }
        }
        public string Physician
        {
            get { return physician; }
            set
            {
                physician = value;
            }
        }

        public Enumeration.EXAM_TYPE Type
        {
            get { return type; }
            set
            {
                this.type = value;
            }
        }

        public string Type_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.exam_type." + this.type.ToString().ToLowerInvariant());

            }
        }
        public string Mobile
        {
            get { return mobile; }
            set
            {
                mobile = value;
            }
        }

        public string FilenameScp
        {
            get { return filenameScp; }
            set
            {
                filenameScp = value;
            }
        }

        public ECG.SCP2000.PrintoutInfo PrintOutInfo
        {
            get { return this.printOutInfo; }
            set { this.printOutInfo = value; }
        }
        #endregion
        #region report
        /* File Pdf */
        private byte[] pdfBlob;
        /// <summary>
        /// Stored report PDF bytes. No SQL statement in this class reads or writes this property.
        /// </summary>
        public byte[] PdfBlob
        {
            get { return pdfBlob; }
            set
            {
                this.pdfBlob = value;
            }
        }
        #endregion

        /// <summary>
        /// True only when PatientId, Firstname and Lastname are non-empty, the age is non-zero and
        /// the gender is not U. Reading Age here can recompute age and ageUnit from BirthDate.
        /// </summary>
        public bool IsRequiredFieldsCompleted()
        {
            if (PatientId == null || this.patientId == string.Empty) return false;
            if (Firstname == null || this.firstname == string.Empty) return false;
            if (Lastname == null || this.lastname == string.Empty) return false;
            if (Age == 0) return false;
            if (Gender == Enumeration.PATIENT_GENDER.U) return false;
            return true;
        }

        /// <summary>
        /// Last name first, separated by one space. When both names are empty the result is a
        /// single space.
        /// </summary>
        public string FullName
        {
            get { return (lastname + " " + firstname); }
        }

        public string SoftwareDetails
        {
            get { return SoftwareName + "," + VersionSoftware; }
        }

        /// <summary>
        /// Shows "yyyy/MM/dd (age unit)" when a birth date exists, otherwise "(age unit)"; for
        /// example, an age of 45 in years gives "(45 " plus the localized years text and ")". Age
        /// is read before AgeUnit_localize in the concatenation, so the unit field has already been
        /// refreshed from BirthDate by the time it is localized.
        /// </summary>
        public string BirthDateComplete
        {
            get
            {
                string birthdate = string.Empty;
                if (BirthDate != null)
                    birthdate = ((DateTime)BirthDate).ToString("yyyy/MM/dd") + " (" + Age.ToString() + " " + AgeUnit_localize + ")";
                else
                    birthdate = "(" + Age.ToString() + " " + AgeUnit_localize + ")";
                return (birthdate);
            }
        }

        /// <summary>
        /// Estimates a birth date by subtracting the age from the current time in the given unit;
        /// for example, 2 in AGE_UNITS_MONTHS gives now minus two months. AGE_UNITS_UNSPEC and any
        /// unlisted unit return the current time unchanged.
        /// </summary>
        public DateTime CalculateBirthDate(Enumeration.AGE_TYPE ageType, int ageValue)
        {
            DateTime bDate = DateTime.Now;
            switch (ageType)
            {
                case Enumeration.AGE_TYPE.AGE_UNITS_YEARS:
                    bDate = bDate.AddYears(-ageValue);
                    break;
                case Enumeration.AGE_TYPE.AGE_UNITS_MONTHS:
                    bDate = bDate.AddMonths(-ageValue);
                    break;
                case Enumeration.AGE_TYPE.AGE_UNITS_WEEKS:
                    bDate = bDate.AddDays(-(ageValue * 7));
                    break;
                case Enumeration.AGE_TYPE.AGE_UNITS_DAYS:
                    bDate = bDate.AddDays(-ageValue);
                    break;
                case Enumeration.AGE_TYPE.AGE_UNITS_HOURS:
                    bDate = bDate.AddHours(-ageValue);
                    break;
                case Enumeration.AGE_TYPE.AGE_UNITS_UNSPEC:
                    break;
            }
            return bDate;
        }

        public Enumeration.CONNECTIVITY Connectivity
        {
            get { return connectivity; }
            set
            {
                connectivity = value;
            }
        }
        public string Connectivity_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.connectivity." + this.connectivity.ToString().ToLowerInvariant());

            }
        }
        public Enumeration.INTERPRETATION_TYPE Interpretation
        {
            get { return interpretation; }
            set
            {
                interpretation = value;
            }
        }
        public string Interpretation_localize
        {
            get
            {
                return ResourceLocalizer.LocalizeString("enumeration.interpretation_type." + this.interpretation.ToString().ToLowerInvariant());

            }
        }
        #region SCM_INFO
        /// <summary>
        /// Starts as the "-" placeholder. HR and AvgRR are the only measurements with setters, so
        /// they can hold a value assigned directly when no SCP blob is present.
        /// </summary>
        private string hr = EMPTY;
        public string HR
        {
            get
            {
                // When a blob is present, Decode overwrites any value assigned through the setter.
                // Without a blob, the stored value (possibly "-") is returned.
                if (scpBlob != null)
                {
                    Decode();
                    return hr;
                }
                else
                {
                    if (hr != EMPTY)
                        return hr;
                    else
                        return EMPTY;
                }
            }
            set
            {
                hr = value;
            }
        }
        private string pr = EMPTY;
        /// <summary>
        /// Unlike HR and AvgRR, this getter and the other read-only measurement getters return "-"
        /// whenever no blob is held, regardless of the field's contents.
        /// </summary>
        public string PR
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return pr;
                }
                else
                    return EMPTY;
            }
        }
        private string qrs = EMPTY;
        public string QRS
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return qrs;
                }
                else
                    return EMPTY;
            }
        }
        private string qt = EMPTY;
        public string QT
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return qt;
                }
                else
                    return EMPTY;
            }
        }
        private string qtcb = EMPTY;
        public string QTCB
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return qtcb;
                }
                else
                    return EMPTY;
            }
        }
        private string qtch = EMPTY;
        public string QTCH
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return qtch;
                }
                else
                    return EMPTY;
            }
        }
        private string avgRr = EMPTY;
        public string AvgRR
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return avgRr;
                }
                else
                    if (avgRr != EMPTY)
                        return avgRr;
                    else
                        return EMPTY;
            }
            set
            {
                avgRr = value;
            }
        }
        private string qtcf = EMPTY;
        public string QTCF
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return qtcf;
                }
                else
                    return EMPTY;
            }
        }

        private string axys = EMPTY;
        public string AXYS
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return axys;
                }
                else
                    return EMPTY;
            }
        }

        private string sokLyon = EMPTY;
        public string SokLyon
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return sokLyon;
                }
                else
                    return EMPTY;
            }
        }

        private string sv = EMPTY;
        public string Sv
        {
            get
            {
                if (scpBlob != null)
                {
                    Decode();
                    return sv;
                }
                else
                    return EMPTY;
            }
        }
        
        /// <summary>
        /// Decodes the stored SCP blob and formats every measurement into its string field: each
        /// invalid point becomes "-", and each valid point uses its own ToString. It runs on every
        /// measurement read unless IsLoadSCP is true. All fields are filled in one pass, so a
        /// single property read refreshes every measurement.
        /// </summary>
        private void Decode()
        {
            if (isLoadSCP == true)
                return;

            if (scpBlob == null)
                return;

            bool flagErr = false;
            // The decoded object is disposed when the using block ends, so only the formatted
            // strings outlive this method.
            using (Cyrinor.ECG.SCP2000 scpExam = ECG.SCP2000.SCPDecode(scpBlob, true))
            {
                SCP2000.MeasurePoint[] axysPoint = scpExam.Axis;            
                axys = string.Empty;
                // Joins the axis points with "/", using "-" for each invalid point. For example,
                // three points whose second is invalid produce "a/-/c", where a and c are the
                // other two points' strings.
                for (UInt16 i = 0; i < axysPoint.Length; i++)
                {
                    if (axysPoint[i].Valid != true)
                        axys += EMPTY;
                    else
                        axys += axysPoint[i].ToString();

                    if (i != axysPoint.Length - 1)
                        axys += "/";
                }
                flagErr = false;
                ECG.SCP2000.MeasurePoint _pointToEval = scpExam.RRInterval;
                if (_pointToEval.Valid != true)
                {
                    avgRr = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    avgRr = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.QTC_Fridericia;
                if (_pointToEval.Valid != true)
                {
                    qtcf = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    qtcf = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.QTC_Hodges;
                if (_pointToEval.Valid != true)
                {
                    qtch = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    qtch = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.QTC_Bazett;
                if (_pointToEval.Valid != true)
                {
                    qtcb = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    qtcb = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.QTInterval;
                if (_pointToEval.Valid != true)
                {
                    qt = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    qt = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.QRSDuration;
                if (_pointToEval.Valid != true)
                {
                    qrs = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    qrs = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.PRInterval;
                if (_pointToEval.Valid != true)
                {
                    pr = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    pr = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.HeartRate;
                if (_pointToEval.Valid != true)
                {
                    hr = EMPTY;
                    flagErr = true;
                }
                if (flagErr != true)
                    hr = _pointToEval.ToString();

                flagErr = false;
                _pointToEval = scpExam.SokolowLyonIndex;

                if (_pointToEval.Valid != true)
                {
                    sokLyon = EMPTY;
                    flagErr = true;
                }
                // Divides the raw value by 1000 and rounds to two decimals; for example, 3456
                // becomes 3.46. The result is formatted with the current culture.
                if (flagErr != true)
                    sokLyon = Math.Round((decimal)(_pointToEval.Value / 1000f),2).ToString();

                flagErr = false;
                // Sv combines two values as "first/second". MaxAbsRv5Rv6 is written first, then
                // AbsSv1 is appended after a slash. For example, 1200 and 800 give 1.2 and 0.8
                // joined by "/", and an invalid second value gives "x/-".
                _pointToEval = scpExam.MaxAbsRv5Rv6;
                if (_pointToEval.Valid != true)
                {
                    sv = EMPTY;
                    flagErr = true;
                }
                else
                    sv = Math.Round((decimal)(_pointToEval.Value / 1000f), 2).ToString();

                _pointToEval = scpExam.AbsSv1;
                if (_pointToEval.Valid != true)
                {
                    sv += "/" + EMPTY;
                    flagErr = true;
                }
                else
                    sv = sv + "/" + Math.Round((decimal)(_pointToEval.Value / 1000f),2).ToString();       
            }
        }

        #endregion

        /// <summary>
        /// Leaves every field at its initializer, so the units are KG and CM.
        /// </summary>
        public Exam()
        {
        }

        /// <summary>
        /// Same as the default constructor except that the height and weight units come from the
        /// caller.
        /// </summary>
        public Exam(Enumeration.PATIENT_HEIGHT HeightUM, Enumeration.PATIENT_WEIGHT WeightUM)
        {
            this.heightUM = HeightUM;
            this.weightUM = WeightUM;
        }

        #region FUNZIONI STATICHE DAO
        /// <summary>
        /// Turns an empty string into null and returns any other value, including null, unchanged.
        /// </summary>
        public static object IsNull(String value)
        {
            if (value == string.Empty) return null;
            return (value);
        }

        #region creazione query string
        /// <summary>
        /// The Parse field sql.
        /// </summary>
        /// <param name="getIdentity">The get identity.</param>
        /// <returns>The System.string.</returns>
        public static string ParseFieldSQL(bool getIdentity)
        {
            // Builds a comma-separated list of backtick-quoted column names in FIELDS declaration
            // order. With getIdentity false it omits Id, SampleIndexFrom, SampleIndexTo and
            // AcquisitionSerialNumber, which leaves 20 columns, from PatientId to Artifact.
            string sSql = string.Empty;
            foreach (FIELDS f in Enum.GetValues(typeof(FIELDS)))
            {
                if (!getIdentity)
                {
                    if (f.ToString() == FIELDS.Id.ToString()) continue;
                    if (f.ToString() == FIELDS.SampleIndexFrom.ToString()) continue;
                    if (f.ToString() == FIELDS.SampleIndexTo.ToString()) continue;
                    if (f.ToString() == FIELDS.AcquisitionSerialNumber.ToString()) continue;
                }

                sSql = sSql + "`" + f.ToString() + "`,";
            }
            // Removes the trailing comma added after the last name.
            sSql = sSql.Substring(0, sSql.Length - 1);
            return (sSql);
        }
        #endregion

        #region query string
        /// <summary>
        /// Returns the exam to an uninterpreted state: status NONE, empty conclusion, overall
        /// NORMAL, and not saved. Dropping scpBlob makes the read-only measurement getters return
        /// "-", while HR and AvgRR keep their last values.
        /// </summary>
        public void ResetInterpretation()
        {
            this.confirmed = Enumeration.EXAM_STATUS.NONE;
            this.Conclusion = string.Empty;
            this.Overall = Enumeration.EXAM_OVERALL.NORMAL;
            this.scpBlob = null;
            this.isSaved = false;
        }

        /// <summary>
        /// The id is written into the SQL text as a number, so no parameter binding is needed for
        /// this query.
        /// </summary>
        public string Select()
        {
            string SqlString = "SELECT * FROM `" + TABLE_NAME + "` WHERE " + FIELDS.Id.ToString() + "=" + id.ToString() + ";";
            return SqlString;
        }
        public string Insert()
        {
            string SqlString = "INSERT INTO `" + TABLE_NAME + "` " +
                    "(" + ParseFieldSQL(false) + ")" +
                    " VALUES (" +
                    "@" + FIELDS.PatientId.ToString() + "," +
                    "@" + FIELDS.Firstname.ToString() + "," +
                    "@" + FIELDS.Lastname.ToString() + "," +
                    "@" + FIELDS.Gender.ToString() + "," +
                    "@" + FIELDS.BirthDate.ToString() + "," +
                    "@" + FIELDS.Age.ToString() + "," +
                    "@" + FIELDS.AgeUnit.ToString() + "," +
                    "@" + FIELDS.TimeOfAcquisition.ToString() + "," +
                    "@" + FIELDS.ScpPath.ToString() + "," +
                    "@" + FIELDS.ScpDocument.ToString() + "," +
                    "@" + FIELDS.ScpBlob.ToString() + "," +
                    "@" + FIELDS.AccessionNumber.ToString() + "," +                    
                    "@" + FIELDS.Cart.ToString() + "," +
                    "@" + FIELDS.Confirmed.ToString() + "," +
                    "@" + FIELDS.Connectivity.ToString() + "," +
                    "@" + FIELDS.Stat.ToString() + "," +
                    "@" + FIELDS.Trasmitted.ToString() + "," +
                    "@" + FIELDS.Interpretation.ToString() + "," +
                    "@" + FIELDS.Type.ToString() + "," +
                    "@" + FIELDS.Artifact.ToString() +
                    ");" +
                    "SELECT last_insert_rowid();";
            return SqlString;
        }
        /// <summary>
        /// Counts all rows in the table, with no filter.
        /// </summary>
        public string Count()
        {
            string SqlString = "SELECT COUNT(1) FROM `" + TABLE_NAME + "` ;";
            return SqlString;
        }

        public string Update()
        {
            string SqlString = string.Empty;
            SqlString += "UPDATE `" + TABLE_NAME + "` ";
            SqlString += "SET ";
            SqlString = SqlString + FIELDS.PatientId.ToString() + "=@" + FIELDS.PatientId.ToString() + ",";
            SqlString = SqlString + FIELDS.Firstname.ToString() + "=@" + FIELDS.Firstname.ToString() + ",";
            SqlString = SqlString + FIELDS.Lastname.ToString() + "=@" + FIELDS.Lastname.ToString() + ",";
            SqlString = SqlString + FIELDS.Gender.ToString() + "=@" + FIELDS.Gender.ToString() + ",";
            SqlString = SqlString + FIELDS.BirthDate.ToString() + "=@" + FIELDS.BirthDate.ToString() + ",";
            SqlString = SqlString + FIELDS.Age.ToString() + "=@" + FIELDS.Age.ToString() + ",";
            SqlString = SqlString + FIELDS.AgeUnit.ToString() + "=@" + FIELDS.AgeUnit.ToString() + ",";
            SqlString = SqlString + FIELDS.ScpPath.ToString() + "=@" + FIELDS.ScpPath.ToString() + ",";
            SqlString = SqlString + FIELDS.ScpDocument.ToString() + "=@" + FIELDS.ScpDocument.ToString() + ",";
            SqlString = SqlString + FIELDS.ScpBlob.ToString() + "=@" + FIELDS.ScpBlob.ToString() + ",";
            SqlString = SqlString + FIELDS.Confirmed.ToString() + "=@" + FIELDS.Confirmed.ToString() + ",";
            SqlString = SqlString + FIELDS.Connectivity.ToString() + "=@" + FIELDS.Connectivity.ToString() + ",";
            SqlString = SqlString + FIELDS.Stat.ToString() + "=@" + FIELDS.Stat.ToString() + ",";
            SqlString = SqlString + FIELDS.Trasmitted.ToString() + "=@" + FIELDS.Trasmitted.ToString() + ",";
            SqlString = SqlString + FIELDS.Interpretation.ToString() + "=@" + FIELDS.Interpretation.ToString() + ",";
            SqlString = SqlString + FIELDS.Type.ToString() + "=@" + FIELDS.Type.ToString() + ",";
            SqlString = SqlString + FIELDS.Artifact.ToString() + "=@" + FIELDS.Artifact.ToString();
            SqlString = SqlString + " WHERE " + FIELDS.Id.ToString() + "=" + id.ToString() + ";";
            return SqlString;
        }

        #endregion

        #endregion

        #region FUNZIONI NON STATICHE DAO

        /// <summary>
        /// The explicit ICloneable implementation forwards to the typed Clone.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Makes a deep copy through a serialization round trip, so byte arrays such as ScpBlob and
        /// PdfBlob are separate copies. The stream must be rewound before Deserialize, which
        /// otherwise starts reading at the end.
        /// </summary>
        public Exam Clone()
        {
            Exam copy;
            using (System.IO.Stream stream = new System.IO.MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();

                // costruisco uno stream written into memory stream.
                formatter.Serialize(stream, this);    
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                copy = (Exam)formatter.Deserialize(stream);
            }
            return copy;
        }

        /// <summary>
        /// Copies Firstname, Lastname, Id and PatientId from any object that exposes properties
        /// with those names, using reflection. A missing property or an Id that is not a long makes
        /// the call throw, and any fields already assigned stay changed.
        /// </summary>
        public void SettingObject(object exam)
        {
            this.firstname = (string)exam.GetType().GetProperty(FIELDS.Firstname.ToString()).GetValue(exam, null);
            this.lastname = (string)exam.GetType().GetProperty(FIELDS.Lastname.ToString()).GetValue(exam, null);
            this.id = (long)exam.GetType().GetProperty(FIELDS.Id.ToString()).GetValue(exam, null);
            this.patientId = (string)exam.GetType().GetProperty(FIELDS.PatientId.ToString()).GetValue(exam, null);
        }

        /// <summary>
        /// Copies patient identity and demographics from another exam, typically for a new exam of
        /// the same patient. Blood pressure is set to 0, and technician, accession number and
        /// working-list link are cleared, so nothing from the source's acquisition carries over.
        /// Exam-specific fields such as Id, blob and status are left as they are.
        /// </summary>
        public void CopyIdentity(Exam exam)
        {
            this.patientId = exam.patientId;
            this.firstname = exam.firstname;
            this.lastname = exam.lastname;            
            this.gender = exam.gender;
            this.address = exam.address;
            this.birthDate = exam.birthDate;
            this.age = exam.age;
            this.ageUnit = exam.ageUnit;
            this.race = exam.race;
            this.weight = exam.Weight;
            this.weightUM = exam.weightUM;
            this.height = exam.Height;
            this.heightUM = exam.heightUM;
            this.Mobile = exam.Mobile;
            this.systolic = 0;
            this.distolic = 0;
            this.drugTherapy = exam.DrugTherapy;
            this.note = exam.Note;
            this.technician = string.Empty;
            this.mail = exam.Mail;
            this.address = exam.address;
            this.accessionNumber = string.Empty;
            this.idWorkingList = null;
        }
        #endregion

        #region FUNZIONI STATICHE DI UTILITY
        /// <summary>
        /// Creates a new exam with CM and KG units and fills its four identity fields from the
        /// given object through SettingObject.
        /// </summary>
        public static Exam SettingObjectStatic(object exam)
        {
            Exam obj = new Exam(Enumeration.PATIENT_HEIGHT.CM, Enumeration.PATIENT_WEIGHT.KG);
            obj.SettingObject(exam);
            return obj;
        }

        /// <summary>
        /// Replaces each "{FIELDNAME}" placeholder (the FIELDS name upper-cased) with the matching
        /// property of the given object. For example, "{PATIENTID}-{CART}" with PatientId "A12" and
        /// Cart 3 becomes "A12-3". DateTime values are written as digits in yyyyMMddHHmmss form.
        /// Placeholders with no matching property, or whose value is null, stay in the text.
        /// Finally, characters invalid in file or path names are removed.
        /// </summary>
        public static string ParseToken(string sToken, object exam)
        {
            foreach (FIELDS f in System.Enum.GetValues(typeof(FIELDS)))
            {
                System.Reflection.PropertyInfo pInfo = exam.GetType().GetProperty(f.ToString());
                if (pInfo == null) continue;
                object objValue = pInfo.GetValue(exam, null);
                if (objValue == null) continue;
                if (objValue.GetType() == typeof(DateTime))
                {
                    if (f.ToString().ToUpperInvariant().Contains("DateTime"))
                        sToken = sToken.Replace("{" + f.ToString().ToUpperInvariant() + "}", ((DateTime)objValue).ToString("yyyyMMddHHmmssfffffff"));
                    else
                        sToken = sToken.Replace("{" + f.ToString().ToUpperInvariant() + "}", ((DateTime)objValue).ToString("yyyyMMddHHmmss"));
                }
                else
                    sToken = sToken.Replace("{" + f.ToString().ToUpperInvariant() + "}", objValue.ToString());
            }
            sToken = RemoveSpecialChar(sToken);
            return sToken;
        }
        /// <summary>
        /// Removes every character that the platform reports as invalid in file names or paths; for
        /// example, "a/b" becomes "ab". The characters are escaped before being placed in a regex
        /// character class.
        /// </summary>
        public static string RemoveSpecialChar(string sz)
        {

            // caratteri da rimuovere (quelli non validi per il path file/directory)
            string strRegex = new string(System.IO.Path.GetInvalidFileNameChars()) + new string(System.IO.Path.GetInvalidPathChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(strRegex)));

            return r.Replace(sz, string.Empty);
        }
        #endregion               

        /// <summary>
        /// Set externally. While true, Decode does nothing, so the measurement getters return their
        /// last stored strings.
        /// </summary>
        public bool IsLoadSCP {
            get { return this.isLoadSCP; }
            set { this.isLoadSCP = value; }
        }

    }
}
