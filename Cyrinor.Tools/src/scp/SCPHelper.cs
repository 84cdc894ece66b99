using System;
using System.Globalization;
using System.Text;
using Cyrinor.ECG;
using Plugins.Entity;

namespace Cyrinor.scp
{
  /// <summary>
  /// Builds an SCP2000 ECG record from one worklist item. Only fields present on the item are
  /// written; the department id is always written.
  /// </summary>
  public class SCPHelper
  {
    private static readonly System.Text.RegularExpressions.Regex regex_digit = new System.Text.RegularExpressions.Regex(@"(\d+)");

    private static byte[] GetBytes(string str)
    {
      return System.Text.Encoding.UTF8.GetBytes(str);
    }

    public static SCP2000 Create(MwlItem mwlItem, ushort DepartmentId)
    {
      SCP2000 scp = new SCP2000(0);
      if (mwlItem.AccessionNumber != null)
      {
        //the idea here is to set the Accession number
        scp.SCPPutString(SCPDefs.TAGS.ACCESSION_NUMBER, mwlItem.AccessionNumber);
      }
      if (mwlItem.Age != null && mwlItem.Age.Length > 2)
      {
        //get the ecg age - the idea here is to set the age and the age type, supposing by the age string that it is like "52 Y" or "42 M" etc...
        string[] values = regex_digit.Split(mwlItem.Age);
        if (values != null && values.Length == 3)
        {
          AGE_TYPE age_type = AGE_TYPE.U;
          // The unit is taken from the last character only. If it matches no AGE_TYPE name,
          // TryParse leaves the default 0, which is U.
          Enum.TryParse<AGE_TYPE>(mwlItem.Age[mwlItem.Age.Length - 1].ToString(), out age_type);
          int ecgAge = 0;
          int.TryParse(values[1], out ecgAge);
          scp.SCPPutInteger(SCPDefs.TAGS.PATIENT_AGE, ecgAge, (int)age_type);
        }
      }
      if (mwlItem.Birthdate != null && mwlItem.Birthdate.Length == 8)
      {
        //get the Birthdate from the string data
        DateTime birthdate;
        if (DateTime.TryParseExact(mwlItem.Birthdate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthdate))
          scp.SCPPutDateTime(SCPDefs.TAGS.DATE_OF_BIRTH, birthdate);
      }
      if ((mwlItem.ExtraInfo != null) && (mwlItem.ExtraInfo.Length != 0))
      {
        //get the extrainfo
        scp.SCPPutBuffer(SCPDefs.TAGS.TRANSMISSION_ID, GetBytes(mwlItem.ExtraInfo));
      }
      if ((mwlItem.FirstName != null) && (mwlItem.FirstName.Length != 0))
      {
        //the idea here is to set the patients first name
        scp.SCPPutString(SCPDefs.TAGS.FIRST_NAME, mwlItem.FirstName.ToString());
      }
      if ((mwlItem.Gender != null) && (mwlItem.Gender.Length != 0))
      {
        //the idea here is to set the patients gender
        PATIENT_GENDER gender = PATIENT_GENDER.X;
        // Parsing is case sensitive here. A value that is neither a name nor a number gives 0 (U),
        // not the X set above, because TryParse overwrites its out value.
        Enum.TryParse<PATIENT_GENDER>(mwlItem.Gender, out gender);
        scp.SCPPutInteger(SCPDefs.TAGS.PATIENT_SEX, (int)gender);
      }
      if (mwlItem.Height != null && mwlItem.Height.Length >= 1) //this value is optional
      {
        //get the patient height
        string[] values = regex_digit.Split(mwlItem.Height);
        if (values != null)
        {
          PATIENT_HEIGHT patient_height = PATIENT_HEIGHT.U;
          if (values.Length == 3)
            Enum.TryParse<PATIENT_HEIGHT>(values[2], true, out patient_height);

          int ecgHeight = 0;
          // A string with no digits splits to a single part, so height 0 with unit U is still
          // written.
          if (values.Length >= 2)
            int.TryParse(values[1], out ecgHeight);

          scp.SCPPutInteger(SCPDefs.TAGS.PATIENT_HEIGHT, ecgHeight, (int)patient_height);
        }
      }
      if (mwlItem.Weight != null && mwlItem.Weight.Length >= 1) //this value is optional
      {
        //get the patient weight
        string[] values = regex_digit.Split(mwlItem.Weight);
        if (values != null)
        {
          PATIENT_WEIGHT patient_weight = PATIENT_WEIGHT.U;
          if (values.Length == 3)
            Enum.TryParse<PATIENT_WEIGHT>(values[2], true, out patient_weight);

          int ecgWeight = 0;
          if (values.Length >= 2)
            int.TryParse(values[1], out ecgWeight);

          scp.SCPPutInteger(SCPDefs.TAGS.PATIENT_WEIGHT, ecgWeight, (int)patient_weight);
        }
      }
      if (mwlItem.LastName != null)
      {
        //the idea is to set the patient last name
        scp.SCPPutString(SCPDefs.TAGS.LAST_NAME, mwlItem.LastName.ToString());
      }
      if (mwlItem.Location != null)
      {
        scp.SCPPutString(SCPDefs.TAGS.ROOM_NAME, mwlItem.Location.ToString());
      }
      if (mwlItem.Notes != null)
      {
        //the idea here is to set the patients notes
        scp.SCPPutString(SCPDefs.TAGS.COMMENT, mwlItem.Notes);
      }
      if (mwlItem.PatientID != null)
      {
        //the idea here is to set the patients id
        scp.SCPPutString(SCPDefs.TAGS.PATIENT_ID, mwlItem.PatientID);
      }
      if (mwlItem.Race != null && mwlItem.Race.Length != 0)
      {
        //the idea here is to set the patients race
        PATIENT_RACE race = PATIENT_RACE.U;
        // An unrecognised value falls back to 0 (U), and a numeric string is accepted as is, even
        // outside the defined values.
        Enum.TryParse<PATIENT_RACE>(mwlItem.Race, out race);
        scp.SCPPutInteger(SCPDefs.TAGS.RACE, (int)race);
      }
      if (!String.IsNullOrEmpty(mwlItem.ReasonForStudy))
        scp.SCPPutString(SCPDefs.TAGS.REASON_FOR_STUDY, mwlItem.ReasonForStudy);
      if (!String.IsNullOrEmpty(mwlItem.ScheduledDate))
      {
        if (!String.IsNullOrEmpty(mwlItem.ScheduledTime))
        {
          // A date and time such as "20240101" plus "093000" is parsed as "yyyyMMdd HHmmss";
          // fractional seconds or hours and minutes only are also accepted. Any other layout is
          // not written.
          DateTime birthdate;
          if (DateTime.TryParseExact(mwlItem.ScheduledDate + " " + mwlItem.ScheduledTime, new[] { "yyyyMMdd HHmmss", "yyyyMMdd HHmmss.FFFFFF", "yyyyMMdd HHmm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out birthdate))
            scp.SCPPutDateTime(SCPDefs.TAGS.ECG_DATE, birthdate);
        }
        else
        {
          DateTime birthdate;
          if (DateTime.TryParseExact(mwlItem.ScheduledDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthdate))
            scp.SCPPutDateTime(SCPDefs.TAGS.ECG_DATE, birthdate);
        }
      }
      if (!String.IsNullOrEmpty(mwlItem.VisitId))
        scp.SCPPutString(SCPDefs.TAGS.HOSPITAL_ID, mwlItem.VisitId);

      scp.SCPPutInteger(SCPDefs.TAGS.DEPARTMENT_ID, DepartmentId);
      return scp;
    }

    /// <summary>
    /// The numeric values are what gets written into the record, so they must not be renumbered.
    /// </summary>
    public enum AGE_TYPE
    {
      U = 0, // unkown
      Y = 1, // year
      M = 2, // month
      W = 3, // week
      D = 4, // day
      H = 5 // hour
    }

    public enum PATIENT_GENDER
    {
      M = 1, // male
      F = 2, // female
      U = 0, // unknown
      X = 9 // not specified
    }

    public enum PATIENT_HEIGHT
    {
      CM = 1,
      IN = 2,
      MM = 3,
      U = 0
    }

    public enum PATIENT_RACE
    {
      U = 0, // Unknown
      C = 1, // Caucasian
      B = 2, // Black
      O = 3  // Other
    }

    public enum PATIENT_WEIGHT
    {
      KG = 1,
      GR = 2,
      PD = 3,
      OZ = 4,
      U = 0
    }
  }
}
