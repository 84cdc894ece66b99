/*
 * Builds the SQL text for storing working-list exam records in a single SQLite-style table. The
 * FIELDS enum is the single list of column names: the CREATE statement, the column list from
 * ParseFieldSQL and the named parameters in Insert and Update are all built from its member names.
 * Callers run Insert or Update and bind one @name parameter for each column used. Insert returns
 * the new row id, which a caller can put into Id. Update needs Id to be set first.
 */
namespace Cyrinor.database
{
    using System;

    [Serializable]
    public class WorkingList : Exam
    {
        /// <summary>
        /// Table name used by Insert and Update. TABLE_CREATE writes the same name as literal text.
        /// </summary>
        public const string TABLE_NAME = "WORKINGLIST";
        /// <summary>
        /// Columns are declared in FIELDS order, and Id is the integer primary key.
        /// </summary>
        public static readonly string TABLE_CREATE = "CREATE TABLE `WORKINGLIST`(`" + FIELDS.Id.ToString() + "` INTEGER NOT NULL," +
                                                     "`" + FIELDS.PatientId.ToString() + "` TEXT," +
                                                     "`" + FIELDS.Firstname.ToString() + "` TEXT," +
                                                     "`" + FIELDS.Lastname.ToString() + "` TEXT," +
                                                     "`" + FIELDS.Gender.ToString() + "` TEXT," +
                                                     "`" + FIELDS.BirthDate.ToString() + "` INT," +
                                                     "`" + FIELDS.Age.ToString() + "` INT, " +
                                                     "`" + FIELDS.AgeUnit.ToString() + "` TEXT," +
                                                     "`" + FIELDS.TimeOfAcquisition.ToString() + "` INT," +
                                                     "`" + FIELDS.ScpPath.ToString() + "` TEXT," +
                                                     "`" + FIELDS.ScpDocument.ToString() + "` TEXT," +
                                                     "`" + FIELDS.ScpBlob.ToString() + "` BLOB," +
                                                     "`" + FIELDS.AccessionNumber.ToString() + "` TEXT," +
                                                     "`" + FIELDS.Cart.ToString() + "` INTEGER," +
                                                     "`" + FIELDS.Connectivity.ToString() + "` TEXT," +
                                                     "`" + FIELDS.Stat.ToString() + "` TEXT," +
                                                     "`" + FIELDS.Trasmitted.ToString() + "` TEXT," +
                                                     "PRIMARY KEY(" + FIELDS.Id.ToString() + "))";

        /// <summary>
        /// The order matters: ParseFieldSQL lists the members in declaration order, so the VALUES
        /// list in Insert must follow the same order.
        /// </summary>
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
            Connectivity,
            Stat,
            Trasmitted
        };

        /// <summary>
        /// Returns the backtick-quoted column names, separated by commas. With false, Id is left
        /// out, so the result starts "`PatientId`,`Firstname`" and holds 16 names. With true,
        /// "`Id`," comes first.
        /// </summary>
        public static string ParseFieldSQL(bool getIdentity)
        {
            string field = string.Empty;

            // Enum.GetValues returns the members in value order, which here is declaration order.
            foreach (FIELDS entry in Enum.GetValues(typeof(FIELDS)))
                if ((getIdentity) || (entry.ToString() != FIELDS.Id.ToString()))
                    field += "`" + entry + "`,";

            // Removes the trailing comma left after the last name.
            return field.Substring(0, field.Length - 1);
        }

        /// <summary>
        /// Id is not in the column list, so the database assigns it.
        /// </summary>
        public string Insert()
        {
            string query = string.Empty;

            //
            // INSERT
            //
            query = string.Empty + "INSERT INTO `" + TABLE_NAME + "` ";
            // The 16 columns named here pair up with the 16 parameters below by position.
            query += "(" + ParseFieldSQL(false) + ")";
            query += " VALUES (";
            // Each @name must be bound by the caller before the command runs.
            query += "@" + FIELDS.PatientId.ToString() + ",";
            query += "@" + FIELDS.Firstname.ToString() + ",";
            query += "@" + FIELDS.Lastname.ToString() + ",";
            query += "@" + FIELDS.Gender.ToString() + ",";
            query += "@" + FIELDS.BirthDate.ToString() + ",";
            query += "@" + FIELDS.Age.ToString() + ",";
            query += "@" + FIELDS.AgeUnit.ToString() + ",";
            query += "@" + FIELDS.TimeOfAcquisition.ToString() + ",";
            query += "@" + FIELDS.ScpPath.ToString() + ",";
            query += "@" + FIELDS.ScpDocument.ToString() + ",";
            query += "@" + FIELDS.ScpBlob.ToString() + ",";
            query += "@" + FIELDS.AccessionNumber.ToString() + ",";
            query += "@" + FIELDS.Cart.ToString() + ",";
            query += "@" + FIELDS.Connectivity.ToString() + ",";
            query += "@" + FIELDS.Stat.ToString() + ",";
            query += "@" + FIELDS.Trasmitted.ToString();
            query += ");";
            // Run in the same command, this returns the rowid of the row just inserted.
            query += "SELECT last_insert_rowid();";

            return query;
        }

        /// <summary>
        /// Builds an UPDATE for the row whose key equals the current Id.
        /// </summary>
        public string Update()
        {
            string query = string.Empty;

            //
            // UPDATE
            //
            query += "UPDATE `" + TABLE_NAME + "` ";
            query += "SET ";

            query += FIELDS.PatientId.ToString() + "=@" + FIELDS.PatientId.ToString() + ",";
            query += FIELDS.Firstname.ToString() + "=@" + FIELDS.Firstname.ToString() + ",";
            query += FIELDS.Lastname.ToString() + "=@" + FIELDS.Lastname.ToString() + ",";
            query += FIELDS.Gender.ToString() + "=@" + FIELDS.Gender.ToString() + ",";
            query += FIELDS.BirthDate.ToString() + "=@" + FIELDS.BirthDate.ToString() + ",";
            query += FIELDS.Age.ToString() + "=@" + FIELDS.Age.ToString() + ",";
            query += FIELDS.AgeUnit.ToString() + "=@" + FIELDS.AgeUnit.ToString() + ",";
            // TimeOfAcquisition, AccessionNumber and Cart are not in this SET list, so an update
            // leaves those columns unchanged.
            query += FIELDS.ScpPath.ToString() + "=@" + FIELDS.ScpPath.ToString() + ",";
            query += FIELDS.ScpDocument.ToString() + "=@" + FIELDS.ScpDocument.ToString() + ",";
            query += FIELDS.ScpBlob.ToString() + "=@" + FIELDS.ScpBlob.ToString() + ",";
            query += FIELDS.Connectivity.ToString() + "=@" + FIELDS.Connectivity.ToString() + ",";
            query += FIELDS.Stat.ToString() + "=@" + FIELDS.Stat.ToString() + ",";
            query += FIELDS.Trasmitted.ToString() + "=@" + FIELDS.Trasmitted.ToString();

            // The Id value is written into the text here, not bound as a parameter.
            query += " WHERE " + FIELDS.Id.ToString() + "=" + Id.ToString() + ";";

            return query;
        }

        /// <summary>
        /// Setting Id through the new setter also sets IdWorkingList to 0.
        /// </summary>
        public WorkingList()
        {
            Id = 0;
        }

        /// <summary>
        /// Hides the base Id so that every assignment also sets IdWorkingList.
        /// </summary>
        public new long Id
        {
            get { return base.Id; }
            set
            {
                base.Id = value;
                // Keeps IdWorkingList equal to the value last assigned through this property.
                IdWorkingList = value;
            }
        }

        /// <summary>
        /// Shallow copy: reference-type fields are shared between the copy and the original.
        /// </summary>
        public WorkingList Clone()
        {
            return (WorkingList)this.MemberwiseClone();
        }
    }
}
