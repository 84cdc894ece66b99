/*
 * Holds record-level constants for SCP2000: clinical history codes and the maximum lengths of text
 * and list fields. These members only hold values that other parts of the partial class use. For
 * example, the wrapper also uses DICOM_SHORTSTRING_LEN as the bit shift when packing dates and
 * times.
 */
namespace Cyrinor.ECG
{
	// This class gathers all the constants/structs/enums described in scpdll_e.inc
	// as static members
	public partial class SCP2000
	{
		/// <summary>
		/// Numeric codes for clinical history entries. The values are sparse, so casting an integer
		/// outside this list still gives a value, but one with no name.
		/// </summary>
		public enum HISTORY_CODES : int
		{
			/// <summary>
			/// 0 means that no history was given.
			/// </summary>
			NOT_SPECIFIED = 0,
			/* CLINICAL HISTORY */
			APPARENTLY_HEALTHY = 1,
			ACUTE_MYOCARDIAL_INFARCTION = 10,
			MYOCARDIAL_INFARCTION = 11,
			PREVIOUS_MYOCARDIAL_INFARCTION = 12,
			ISCHEMIC_HEART_DISEASE = 15,
			PERIPHERAL_VASCULAR_DISEASE = 18,
			CYANOTIC_CONGENITAL_HEART = 20,
			ACYANOTIC_CONGENITAL_HEART = 21,
			VALVULAR_HEART = 22,
			HYPERTENSION = 25,
			CEREBROVASCULAR_ACCIDENT = 27,
			CARDIOMYOPATHY = 30,
			PERICARDITIS = 35,
			MYOCARDITIS = 36,
			POST_OPERATIVE_CARDIAC_SURGERY = 40,
			IMPLANTED_CARDIAC_PACEMAKER = 42,
			PULMONARY_EMBOLISM = 45,
			RESPIRATORY_DISEASE = 50,
			ENDOCRINE_DISEASE = 55,
			NEUROLOGICAL_DISEASE = 60,
			ALIMENTARY_DISEASE = 65,
			RENAL_DISEASE = 70,
			PRE_OPERATIVE_GEN_SURGERY = 80,
			POST_OPERATIVE_GEN_SURGERY = 81,
			GENERAL_MEDICAL = 90,
		};
	}

	public partial class SCP2000
	{
		/* ******************************** Defines **********************************
		   ***************************************************************************/
		public const int MAX_NAME_LEN = 40;
		public const int MAX_FULL_NAME_LEN = 60;  /* first & last name */
		public const int MAX_ID_LEN = 40;
		public const int MAX_INSTITUTE_LEN = 40;
		public const int MAX_FREETXT_LEN = 4096;
		public const int MAX_SEQUENCE_NUMBER_LEN = 12;
		public const int MAX_ITEM_MEDICATION = 4;
		public const int MAX_ITEM_HISTORY = 20;
		public const int MAX_DIAGNOSIS_LEN = 256;  /* for 1024 strings */
		public const int MAX_DEVICE_ANLPROG = 20;
		public const int MAX_DEVICE_SERNUM = 20;
		public const int MAX_DEVICE_SWID = 20;
		public const int MAX_DEVICE_SCP_SWID = 20;
		public const int MAX_DEVICE_MANUFACTURER = 40;
		public const int MAX_SHORT_INTERP_LEN = 256;  /* 128 for 1024 strings */
		public const int MAX_ZIPCODE_LEN = 8;
		public const int MAX_PHONE_LEN = 32;
		public const int MAX_MAIL_LEN = 64;
		public const int MAX_INTERP_LEN = 8192;
		public const int MAX_SUPPORTED_SECTIONS = 13;

		/* ********************************* Dicom *********************************
		   ************************************************************************/

		public const int DICOM_SHORTSTRING_LEN = 16;
		public const int MAX_ORDERSTORE_LEN = 128;            /* see SCP_TAG_STUDYENTRY_PATID */
		/// <summary>
		/// One more than the short-string length, which gives 17.
		/// </summary>
		public const int MAX_ACCESSION_NUMBER_LEN = DICOM_SHORTSTRING_LEN + 1;

		/* description of historical and current drug treatment */
		public const int MAX_FIRSTNAME_LEN = 40;
		public const int MAX_LASTNAME_LEN = 40;
		public const int MAX_DRUG_LEN = 40;
		public const int MAX_TECHNICIAN_LEN = 60;
		public const int MAX_ADDRESS_LEN = 4096;
		public const int MAX_DEPARTMENT_LEN = 40;
		public const int MAX_HEIGHT_LEN = 4;
		public const int MAX_WEIGHT_LEN = 4;
		public const int MAX_SYSTOLIC_LEN = 3;
		public const int MAX_DYSTOLIC_LEN = 3;
		public const int MAX_RECORDUID_LEN = 128;
		public const int MAX_CUSTOMID_DEF_LEN = 16384;
		public const int MAX_REPETITION_REASON_LEN = 1024;
		public const int MAX_GENERIC_FIELD_LEN = 64; /* enough to contain typical human names and so */
	}
}
