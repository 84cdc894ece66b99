/*
 * Maps the MASTER SQLite table, which holds a counter and a software version string. Static
 * methods build CREATE, INSERT, UPDATE and SELECT text from the FIELDS enum, so column names
 * follow the enum member names. INSERT and UPDATE use @-prefixed parameters named after those
 * members, which the caller must bind. Instances carry the two values and start with the version
 * taken from settings.
 */
using System;
using Mono.Data.Sqlite;

namespace Cyrinor.database
{
    public class Master
    {
        public enum FIELDS
        {
            Counter,
            VersionSoftware,
        }

        /// <summary>
        /// Nome tabella
        /// </summary>
        public const String TABLE_NAME = "MASTER";

        /// <summary>
        /// Built at run time from enum names, hence static readonly rather than const; yields
        /// CREATE TABLE `MASTER`(`Counter` INTEGER,`VersionSoftware` TEXT).
        /// </summary>
        public static readonly String TABLE_CREATE = "CREATE TABLE `" + TABLE_NAME + "`(`" +
                                                    FIELDS.Counter.ToString() + "` INTEGER," + "`" +
                                                    FIELDS.VersionSoftware.ToString() + "` TEXT)";

        private long iCounter;
        private String sVersionSoftware = String.Empty;

        public Master()
        {
            // Counter keeps its default of zero until set.
            sVersionSoftware = Cyrinor.SettingsCore.VersionSoftware;
        }

        public String VersionSoftware
        {
            get { return sVersionSoftware; }
            set { sVersionSoftware = value; }
        }

        public long Counter
        {
            get { return iCounter; }
            set { iCounter = value; }
        }

        /// <summary>
        /// Appends each quoted field name plus a comma, then drops the final comma, giving
        /// "`Counter`,`VersionSoftware`".
        /// </summary>
        public static String ParseFieldSQL()
        {
            String output = String.Empty;

            foreach (FIELDS field in Enum.GetValues(typeof(FIELDS)))
            {
                output += "`" + field.ToString() + "`" + ",";
            }

            return output.Substring(0, output.Length - 1);
        }

        public static String Insert()
        {
            String output = String.Empty;

            output += "INSERT INTO `" + TABLE_NAME + "` ";
            output += "(" + ParseFieldSQL() + ")";
            output += " VALUES ";
            output += "(";
            output += "@" + FIELDS.Counter.ToString();
            output += "," + "@" + FIELDS.VersionSoftware.ToString();
            output += ");";

            return output;
        }

        public static String Update()
        {
            String output = String.Empty;

            // There is no WHERE clause, so both values are written into every row of the table.
            output += "UPDATE `" + TABLE_NAME + "` ";
            output += "SET ";
            output += FIELDS.Counter.ToString() + "=@" + FIELDS.Counter.ToString() + ",";
            output += FIELDS.VersionSoftware.ToString() + "=@" + FIELDS.VersionSoftware.ToString();
            output += ";";

            return output;
        }

        public static String Select()
        {
            return "SELECT * FROM `" + TABLE_NAME + "`;";
        }

        /// <summary>
        /// Turns an empty string into null so the column stores NULL; any other value, including
        /// null, is returned as is.
        /// </summary>
        public static object IsNull(string value)
        {
            if (value == String.Empty)
                return null;
            else
                return value;
        }

        /// <summary>
        /// Shallow copy; both fields are a long and an immutable string, so the copy can be changed
        /// independently.
        /// </summary>
        public Master Clone()
        {
            return (Master)(this.MemberwiseClone());
        }
    }
}
