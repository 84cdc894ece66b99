/*
 * Builds a file-name string from a pattern of {FIELD} placeholders filled with values read from an
 * SCP record. ParseToken decodes the buffer and asks ComputeToken for each FIELDS member. It
 * formats dates in the short or long form depending on whether there is a time of day, then
 * replaces characters not allowed in file names with '#'. The Enc helpers turn SCP enums into
 * short letter codes and dates into strings; unmatched enum values give '?' and missing dates give
 * an empty string.
 */
using System;
using System.IO;
using Cyrinor.ECG;

namespace Cyrinor.PDF
{
	internal class Token
	{
		/// <summary>
		/// Each member's name, upper-cased and wrapped in braces, is a placeholder, so PatientId2
		/// matches {PATIENTID2} and is not touched by {PATIENTID}. Members with no case in
		/// ComputeToken resolve to an empty string.
		/// </summary>
		public enum FIELDS
		{
			Id,
			PatientId,
			PatientId2,
			Firstname,
			Lastname,
			Birthdate,
			Age,
			AgeUnit,
			TimeOfAcquisition,
			AccessionNumber,
			Cart,
			Confirmed,
			Stat,
			Gender,
			Race,
			Weight,
			Height,
			Notes,
			Location,
			ExtraInfo,
			Department,
			AcquiringDeviceID,
			Physician,
			Modality,
			TimeOfReview,
			AcquiringSN,
			OrderStore
		}

		private const string DEFAULT_PATTERN = "{PATIENTID}_{FIRSTNAME}_{LASTNAME}_{GENDER}_{BIRTHDATE}_{AGE}_{TIMEOFACQUISITION}_{ACCESSIONNUMBER}_{CART}_{CONFIRMED}_{DEPARTMENT}";

		public const string DATE_FORMAT_LONG = "yyyyMMddHHmmss";

		public const string DATE_FORMAT_SHORT = "yyyyMMdd";

		public const string DOB_FORMAT_PATTERN = "d";

		public static string ParseToken(string sToken, byte[] buffer_scp, string DateFormatShort = "yyyyMMdd", string DateFormatLong = "yyyyMMddHHmmss")
		{
			// Only an exact empty string selects the default pattern. A null pattern is not
			// replaced and fails at the first Replace.
			if (sToken == string.Empty)
			{
				sToken = "{PATIENTID}_{FIRSTNAME}_{LASTNAME}_{GENDER}_{BIRTHDATE}_{AGE}_{TIMEOFACQUISITION}_{ACCESSIONNUMBER}_{CART}_{CONFIRMED}_{DEPARTMENT}";
			}
			if (DateFormatShort == null)
			{
				DateFormatShort = "yyyyMMdd";
			}
			if (DateFormatLong == null)
			{
				DateFormatLong = "yyyyMMddHHmmss";
			}
			// The decoded record is disposed when this block ends, so all values are read inside
			// it.
			using (SCP2000 sCP = SCP2000.SCPDecode(buffer_scp, false))
			{
				Array values = Enum.GetValues(typeof(FIELDS));
				foreach (FIELDS item in values)
				{
					object obj = ComputeToken(item, sCP);
					// A missing value becomes an empty string, so its placeholder is removed
					// rather than left in the name.
					if (obj == null)
					{
						obj = string.Empty;
					}
					// A boxed DateTime? is either null or a plain DateTime, so this test catches
					// dates. A time of exactly midnight counts as date-only and uses the short
					// format; any other time uses the long format.
					if (obj.GetType() == typeof(DateTime))
					{
						if (((DateTime)obj).TimeOfDay.TotalMilliseconds == 0.0)
						{
							sToken = sToken.Replace("{" + item.ToString().ToUpper() + "}", DateShortEnc((DateTime?)obj, DateFormatShort));
						}
						else
						{
							sToken = sToken.Replace("{" + item.ToString().ToUpper() + "}", DateLongEnc((DateTime?)obj, DateFormatLong));
						}
					}
					else
					{
						// Replace is case-sensitive, so only upper-case placeholders match, and
						// unknown ones stay as written. For example, {LASTNAME}_{AGE} with last
						// name ABC and age 45 in years becomes ABC_45Y.
						sToken = sToken.Replace("{" + item.ToString().ToUpper() + "}", obj.ToString());
					}
				}
			}
			// Runs after all substitution, so separators from a date format or from record text
			// also become '#'.
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			foreach (char oldChar in invalidFileNameChars)
			{
				sToken = sToken.Replace(oldChar, '#');
			}
			return sToken;
		}

		/// <summary>
		/// Maps the four listed race values to letters; any other value gives '?', as in the unit
		/// and gender encoders below.
		/// </summary>
		public static string RaceEnc(SCPDefs.RACE Race)
		{
			switch (Race)
			{
			case SCPDefs.RACE.SCP_RACE_BLACK:
				return "B";
			case SCPDefs.RACE.SCP_RACE_WHITE:
				return "C";
			case SCPDefs.RACE.SCP_RACE_ASIAN:
				return "O";
			case SCPDefs.RACE.SCP_RACE_UNKNOWN:
				return "U";
			default:
				return "?";
			}
		}

		public static string HeightUnitEnc(SCPDefs.HEIGHT heightunit)
		{
			switch (heightunit)
			{
			case SCPDefs.HEIGHT.SCP_HEIGHT_CENTIMETERS:
				return "cm";
			case SCPDefs.HEIGHT.SCP_HEIGHT_INCHES:
				return "in";
			case SCPDefs.HEIGHT.SCP_HEIGHT_MILLIMETERS:
				return "mm";
			case SCPDefs.HEIGHT.SCP_HEIGHT_UNKNOWN:
				return "U";
			default:
				return "?";
			}
		}

		public static string WeightUnitEnc(SCPDefs.WEIGHT weightunit)
		{
			switch (weightunit)
			{
			case SCPDefs.WEIGHT.SCP_WEIGHT_GRAMS:
				return "gr";
			case SCPDefs.WEIGHT.SCP_WEIGHT_KILOGRAMS:
				return "kg";
			case SCPDefs.WEIGHT.SCP_WEIGHT_OUNCES:
				return "oz";
			case SCPDefs.WEIGHT.SCP_WEIGHT_POUNDS:
				return "pd";
			case SCPDefs.WEIGHT.SCP_WEIGHT_UNKNOWN:
				return "U";
			default:
				return "?";
			}
		}

		public static string AgeUnitEnc(SCPDefs.AGE_TYPE ageunit)
		{
			switch (ageunit)
			{
			case SCPDefs.AGE_TYPE.SCP_AGE_DAYS:
				return "D";
			case SCPDefs.AGE_TYPE.SCP_AGE_HOURS:
				return "H";
			case SCPDefs.AGE_TYPE.SCP_AGE_MONTHS:
				return "M";
			case SCPDefs.AGE_TYPE.SCP_AGE_UNKNOWN:
				return "U";
			case SCPDefs.AGE_TYPE.SCP_AGE_WEEKS:
				return "W";
			case SCPDefs.AGE_TYPE.SCP_AGE_YEARS:
				return "Y";
			default:
				return "?";
			}
		}

		public static string GenderEnc(SCPDefs.SEX Gender)
		{
			switch (Gender)
			{
			case SCPDefs.SEX.SCP_SEX_FEMALE:
				return "F";
			case SCPDefs.SEX.SCP_SEX_MALE:
				return "M";
			case SCPDefs.SEX.SCP_SEX_NS:
				return "N";
			case SCPDefs.SEX.SCP_SEX_UNKNOWN:
				return "U";
			default:
				return "?";
			}
		}

		public static string DateEnc(DateTime? sValue, string Format)
		{
			// Returns empty for a missing value or an empty format; a null Format is passed
			// straight to ToString.
			if (!sValue.HasValue || Format == string.Empty)
			{
				return string.Empty;
			}
			return sValue.Value.ToString(Format);
		}

		public static string DateEnc(DateTime? sValue, bool showDMY, bool showTimeInSeconds)
		{
			string str = string.Empty;
			if (!sValue.HasValue)
			{
				return string.Empty;
			}
			if (showDMY)
			{
				// d, T and t are current-culture standard patterns: the short date, then the long
				// time with seconds or the short time without.
				str = sValue.Value.ToString("d") + " ";
			}
			if (showTimeInSeconds)
			{
				return str + sValue.Value.ToString("T");
			}
			return str + sValue.Value.ToString("t");
		}

		public static string DateEnc(string sValue, string Format = "")
		{
			DateTime? dateTime = null;
			DateTime value;
			// Parsing uses the current culture; text that cannot be parsed gives an empty string.
			if (DateTime.TryParse(sValue, out value))
			{
				dateTime = value;
			}
			else
			{
				return string.Empty;
			}
			if (Format != string.Empty)
			{
				if (!dateTime.HasValue)
				{
					return string.Empty;
				}
				return dateTime.Value.ToString(Format);
			}
			// With no explicit format, a midnight time gives the yyyyMMdd form and any other time
			// the yyyyMMddHHmmss form.
			if (dateTime.Value.TimeOfDay.TotalMilliseconds == 0.0)
			{
				return DateShortEnc(dateTime, DATE_FORMAT_SHORT);
			}
			return DateLongEnc(dateTime, DATE_FORMAT_LONG);
		}

		public static string DateShortEnc(DateTime? BirthDate, string Format = "yyyyMMdd")
		{
			if (!BirthDate.HasValue)
			{
				return string.Empty;
			}
			return BirthDate.Value.ToString(Format);
		}

		public static string DateLongEnc(DateTime? ExamDateTime, string Format = "yyyyMMddHHmmss")
		{
			if (!ExamDateTime.HasValue)
			{
				return string.Empty;
			}
			return ExamDateTime.Value.ToString(Format);
		}

		private static object ComputeToken(FIELDS field, SCP2000 scp_record)
		{
			// Shared out target for the integer reads. Each call runs just one case, so it starts
			// at 0 in every branch.
			int newValue = default(int);
			switch (field)
			{
			case FIELDS.AccessionNumber:
				return scp_record.SCPGetString(SCPDefs.TAGS.SCPTAG_ACCNO);
			case FIELDS.Age:
			{
				newValue = 0;
				int newValue2 = 0;
				// The first out value holds the age and the second its unit code. 45 with the
				// years unit becomes "45Y" through AgeUnitEnc.
				scp_record.SCPGetInteger(SCPDefs.TAGS.SCPTAG_AGE, out newValue, out newValue2);
				string arg = AgeUnitEnc((SCPDefs.AGE_TYPE)newValue2);
				return string.Concat(newValue, arg);
			}
			case FIELDS.Birthdate:
				return scp_record.SCPGetDate(SCPDefs.TAGS.SCPTAG_BIRTH_DATE);
			case FIELDS.Cart:
				// Integer fields are returned boxed, and ParseToken writes them out with ToString.
				scp_record.SCPGetInteger(SCPDefs.TAGS.SCPTAG_E_CART_ID, out newValue);
				return newValue;
			case FIELDS.Confirmed:
				newValue = 0;
				scp_record.SCPGetInteger(SCPDefs.TAGS.SCPTAG_CONFIRMED, out newValue);
				return newValue;
			case FIELDS.Firstname:
				return scp_record.SCPGetString(SCPDefs.TAGS.SCPTAG_FIRST_NAME);
			case FIELDS.Lastname:
				return scp_record.SCPGetString(SCPDefs.TAGS.SCPTAG_LAST_NAME);
			case FIELDS.PatientId:
				return scp_record.SCPGetString(SCPDefs.TAGS.SCPTAG_ID);
			case FIELDS.Stat:
				newValue = 0;
				scp_record.SCPGetInteger(SCPDefs.TAGS.SCPTAG_STAT, out newValue);
				return newValue;
			case FIELDS.TimeOfAcquisition:
				return scp_record.SCPGetDate(SCPDefs.TAGS.SCPTAG_DATE);
			case FIELDS.TimeOfReview:
				return scp_record.SCPGetDate(SCPDefs.TAGS.SCPTAG_REVIEW_DATE);
			case FIELDS.Location:
				scp_record.SCPGetInteger(SCPDefs.TAGS.SCPTAG_LOCATION_ID, out newValue);
				return newValue;
			case FIELDS.Department:
				return scp_record.SCPGetString(SCPDefs.TAGS.SCPTAG_DEPARTMENT_NAME);
			case FIELDS.Gender:
				newValue = 0;
				scp_record.SCPGetInteger(SCPDefs.TAGS.SCPTAG_SEX, out newValue);
				return GenderEnc((SCPDefs.SEX)newValue);
			// Fields without a case, such as Race or Weight, give an empty string.
			default:
				return string.Empty;
			}
		}
	}
}
