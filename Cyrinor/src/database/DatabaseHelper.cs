/*
 * Stores records in one SQLite file with three tables, MASTER, EXAM and WORKINGLIST. Every static
 * method opens its own pooled connection from ConnectionString, runs one statement and closes it.
 * The file location is shared static state, so setting DatabasePath and DatabaseName, directly or
 * through the constructor, redirects every later call and has to happen before Create builds the
 * folder, the file and any missing tables. Data reaches the tables through named parameters on
 * insert and update, and comes back through CheckDBNull, CheckDateDBNull and enum parsing, with
 * dates kept as eight- or fourteen-digit numbers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using static Cyrinor.Enumeration;
using Mono.Data.Sqlite;
using NLog;

namespace Cyrinor.database
{
    /// <summary>
    /// All members that touch the database are static, so every call works on the file that
    /// databasePath and databaseName point to at the moment of the call. An instance exists only to
    /// set those two values.
    /// </summary>
    public class DatabaseHelper
    {
        /// <summary>
        /// Row-count thresholds for the EXAM table, used by IsFull. EMPTY is 0 and is added to each
        /// threshold as a base, so the effective bounds are the listed numbers themselves: 950,
        /// 1050 and 1100.
        /// </summary>
        public enum DB_LIMIT
        {
            EMPTY = 0,
            NEARFULL = 950,
            FULL = 1050,
            OVERLIMIT = 1100
        }
        /// <summary>
        /// NLog logger named "default". The write methods send caught exceptions here and still
        /// return false, and CheckDateDBNull logs date strings it cannot parse.
        /// </summary>
        private static Logger myLogger = LogManager.GetLogger("default");

        /// <summary>
        /// Mutable file name used by ConnectionString and Create. The DatabaseName setter or the
        /// constructor overwrites it for all callers.
        /// </summary>
        public static string databaseName = "touchECG.db3";
        public const string DATABASE_NAME = "touchECG.db3";
        /// <summary>
        /// Folder prefix joined directly in front of databaseName with no separator added, so a
        /// non-empty value has to end with a slash. The default "database/" plus "touchECG.db3"
        /// gives "database/touchECG.db3".
        /// </summary>
        private static string databasePath = "database/";
        private const string DATABASE_PATH = "database/";
        /// <summary>
        /// Value compared with ExecuteNonQuery results throughout the class; a return equal to it
        /// counts as a failed statement.
        /// </summary>
        private const short SQL_ERROR = -1;
        private const short SQL_FETCH_ONE = 1;

        /// <summary>
        /// Built fresh on every read from the current static path and name, so a change to either
        /// takes effect on the next connection. Pooling is on with at most 100 connections, which
        /// keeps the open-per-call pattern used by every method cheap.
        /// </summary>
        public static string ConnectionString
        {
            get { return "Version=3;Compress=True;Pooling=True;Max Pool Size=100;Data Source="
                    + databasePath + databaseName ; }
        }

        /// <summary>
        /// Write-only setter. Nothing in the class reads a name back except through
        /// ConnectionString and Create.
        /// </summary>
        public static string DatabaseName
        {
            set { databaseName = value; }
        }

        /// <summary>
        /// Write-only setter for the folder prefix. An empty string makes Create skip the folder
        /// step and places the file in the working directory.
        /// </summary>
        public static string DatabasePath
        {
            set { databasePath = value; }
        }

        /// <summary>
        /// Both arguments go into static fields, so constructing a second helper with other values
        /// moves every existing caller to the new file as well.
        /// </summary>
        public DatabaseHelper(string databasePath, string databaseName)
        {
            DatabasePath = databasePath;
            DatabaseName = databaseName;
        }

        /// <summary>
        /// Makes sure the folder, the file and all three tables exist, and returns true when they
        /// do. With replace set, each table that already exists is dropped and then created again,
        /// which empties it. Without replace, a call where all three tables are found returns true
        /// at once, and only missing tables are created. A CREATE statement that returns SQL_ERROR
        /// stops the method with false, and any tables created before that point remain. Exceptions
        /// from the file system or SQLite are not caught here and reach the caller.
        /// </summary>
        public static bool Create(bool replace = false)
        {
            bool isExamtable = false;
            bool isWLtable = false;
            bool isMastertable = false;
            bool returnValue = false;

            // ---- create folder if not exists ---
            if (databasePath != string.Empty)
            {
                // Directory.CreateDirectory also creates any missing parent folders, so a nested
                // path such as "a/b/" works in one step.
                if (!Directory.Exists(databasePath))
                {
                    Directory.CreateDirectory(databasePath);
                }
            }

            // SQLite needs the file to exist before the table checks below can open a connection
            // to it.
            if (!File.Exists(databasePath + databaseName))
                SqliteConnection.CreateFile(databasePath + databaseName);

            // Each flag ends up true only for a table that exists and is being kept. A missing
            // table leaves its flag false, and so does a dropped one, which sends both cases to
            // the create blocks further down.
            if (IsExistTable("MASTER"))
            {
                if (replace)
                {
                    DeleteTable("MASTER");
                }
                // A replaced table is dropped above and created again below.
                isMastertable = !replace;
            }

            if (IsExistTable("EXAM"))
            {
                if (replace)
                {
                    DeleteTable("EXAM");
                }
                isExamtable = !replace;
            }

            if (IsExistTable("WORKINGLIST"))
            {
                if (replace)
                {
                    DeleteTable("WORKINGLIST");
                }
                isWLtable = !replace;
            }

            // The early return is reached only when no table needed work. One missing or dropped
            // table makes it fall through, and the blocks below then skip the tables whose flag is
            // true.
            if (isExamtable && isWLtable && isMastertable)
            {
                returnValue = true;
                return returnValue;
            }

            SqliteConnection sCon;
            // This first command object serves the MASTER block only. The EXAM and WORKINGLIST
            // blocks each create their own command because the previous one has been disposed by
            // then.
            SqliteCommand sCmd = new SqliteCommand();

            // The CREATE statement text comes from the Master type. Its connection is opened and
            // closed around this single statement, matching the rest of the class.
            if (!isMastertable)
            {
                sCon = new SqliteConnection(ConnectionString);
                sCmd.Connection = sCon;
                sCmd.CommandType = CommandType.Text;
                sCmd.CommandText = Cyrinor.database.Master.TABLE_CREATE;
                sCon.Open();
                int sReturn = sCmd.ExecuteNonQuery();
                sCon.Close();
                sCon.Dispose();
                sCmd.Dispose();

                // The result is checked only after the connection and command are disposed, so an
                // early return here leaves nothing open.
                if (sReturn == SQL_ERROR)
                    return false;
            }

            if (!isExamtable)
            {
                sCon = new SqliteConnection(ConnectionString);
                sCmd = new SqliteCommand();
                sCmd.Connection = sCon;
                sCmd.CommandType = CommandType.Text;
                sCmd.CommandText = Cyrinor.database.Exam.TABLE_CREATE;
                sCon.Open();
                int sReturn = sCmd.ExecuteNonQuery();
                sCon.Close();
                sCon.Dispose();
                sCmd.Dispose();

                if (sReturn == SQL_ERROR)
                    return false;
            }

            if (!isWLtable)
            {
                sCon = new SqliteConnection(ConnectionString);
                sCmd = new SqliteCommand();
                sCmd.Connection = sCon;
                sCmd.CommandType = CommandType.Text;
                sCmd.CommandText = Cyrinor.database.WorkingList.TABLE_CREATE;
                sCon.Open();
                int sReturn = sCmd.ExecuteNonQuery();
                sCon.Close();
                sCon.Dispose();
                sCmd.Dispose();

                if (sReturn == SQL_ERROR)
                    return false; 
            }

            return true;
        }
        
        /// <summary>
        /// Removes a table with all its rows. The name is placed between backticks in the SQL text
        /// rather than bound as a parameter, so only known table names are passed in, as Create
        /// does. It returns false only when ExecuteNonQuery returns SQL_ERROR; SQLite errors
        /// surface as exceptions instead.
        /// </summary>
        private static bool DeleteTable (string sTableName)
	    {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "DROP TABLE `" + sTableName + "`";
            int sReturn = sCmd.ExecuteNonQuery();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            if (sReturn == SQL_ERROR)
                return false;

            if (sReturn != SQL_ERROR)
                return true;

            return false;
	    }

        public static bool IsExistsColumn(string tableName, string columnName)
        {
            bool isExsist = false;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "pragma table_info('" + tableName + "');";

            try
            {
                SqliteDataReader sdr = sCmd.ExecuteReader();
                while(sdr.Read())
                {
                    if(sdr["name"].ToString() == columnName)
                    {
                        isExsist = true;
                        break;
                    }
                }
                sdr.Close();
                sdr.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
            }

            // Stays false when the table has no such column, when the table does not exist, and
            // when the read threw.
            return isExsist;
        }

        private static bool IsExistTable(string sTableName)
	    {	
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "SELECT tbl_name FROM sqlite_master WHERE type='table' AND name=@tableName;";
            SqliteParameter sParam = sCmd.Parameters.Add("@tableName", DbType.String);
            sParam.Value = sTableName;
            SqliteDataReader sdr = sCmd.ExecuteReader();
            // Read returns true when at least one row came back, and a table name occurs at most
            // once in sqlite_master, so this is a plain existence flag.
            bool isExsist = sdr.Read();

            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return isExsist;
	    }

        /// <summary>
        /// Inserts the MASTER row using the statement text from Master.Insert. Counter is
        /// incremented on the passed object before it is bound, so after a successful call the
        /// object and the stored row agree: a Counter of 0 goes in as 1. VersionSoftware must not
        /// be null, because its Length sizes the parameter. The method returns what Read reports on
        /// the statement's result, so it is true only when the statement produces a row. Exceptions
        /// are logged and turn into false.
        /// </summary>
        public static bool New(Cyrinor.database.Master systemApp)
        {
            bool returnValue = false;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = Cyrinor.database.Master.Insert();

            SqliteParameter sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Master.FIELDS.Counter.ToString(), DbType.Int64);
            // The compound assignment changes systemApp.Counter and also supplies the new value to
            // the parameter. The increment stays on the object even if the insert then fails.
            sParam.Value = systemApp.Counter += 1;

            // The parameter name is "@" followed by the enum member name, and it has to match the
            // placeholder in Master.Insert's text exactly.
            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Master.FIELDS.VersionSoftware.ToString(), DbType.String, systemApp.VersionSoftware.Length);
            sParam.Value = Cyrinor.database.Master.IsNull(systemApp.VersionSoftware);

            // Only the execute and read steps are guarded. Failures while opening the connection
            // or building parameters above happen before the try block and are not caught here.
            try
            {
                SqliteDataReader sdr = sCmd.ExecuteReader();
                returnValue = sdr.Read();
                sdr.Close();
                sdr.Dispose();
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the single MASTER row into systemApp and reports whether its stored software
        /// version equals SettingsCore.VersionSoftware. When the table is empty, it inserts a first
        /// row through New and returns true without comparing anything. When a row exists, the
        /// stored Counter and VersionSoftware overwrite the values on the object, so a later
        /// Update(Master) carries on from the stored counter.
        /// </summary>
        public static bool CheckMaster(Cyrinor.database.Master systemApp)
        {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = Cyrinor.database.Master.Select();

            SqliteDataReader sdr = sCmd.ExecuteReader();

            // The reader and connection are released before New runs, because New opens its own
            // connection to the same file.
            if (!sdr.Read())
            {
                sdr.Close();
                sdr.Dispose();
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();

                // New's result is not checked; the caller gets true whether or not the insert
                // succeeded.
                New(systemApp);
                return true;
            }

            // GetInt64 needs the stored Counter to be a non-null integer. VersionSoftware goes
            // through CheckDBNull, so a stored NULL becomes an empty string, which then differs
            // from any non-empty setting below.
            systemApp.Counter = sdr.GetInt64(sdr.GetOrdinal(Cyrinor.database.Master.FIELDS.Counter.ToString()));
            systemApp.VersionSoftware = CheckDBNull(sdr[Master.FIELDS.VersionSoftware.ToString()]);

            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();


            // Plain string equality, so the comparison is exact and case-sensitive.
            if (systemApp.VersionSoftware == Cyrinor.SettingsCore.VersionSoftware)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills an existing Exam object from the first row returned by the query text
        /// exam.Select() builds, and returns false with the object untouched when no row matches.
        /// Each enum column is stored as the member name and parsed with Enum.TryParse; an unknown
        /// or empty name leaves that property at the enum's zero value. Age, TimeOfAcquisition and
        /// ScpBlob are read without a null check, so a stored NULL in any of them throws instead of
        /// defaulting.
        /// </summary>
        public static bool Load(Cyrinor.database.Exam exam)
        {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = exam.Select();

            SqliteDataReader sdr = sCmd.ExecuteReader();

            // When no row is found, everything is released before returning, since no other
            // cleanup path exists in this method.
            if (!sdr.Read())
            {
                sdr.Close();
                sdr.Dispose();
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
                return false;
            }

            // GetInt64 reads Id as a 64-bit integer; a stored NULL here would throw.
            exam.Id = sdr.GetInt64(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.Id.ToString()));
            exam.PatientId = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.PatientId.ToString()]);
            exam.Firstname = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Firstname.ToString()]);
            exam.Lastname = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Lastname.ToString()]);

            // Enum.TryParse sets the out value to the enum's zero value when parsing fails, so the
            // starting 0 and a failed parse give the same result.
            Enumeration.PATIENT_GENDER gender = 0;
            Enum.TryParse<Enumeration.PATIENT_GENDER>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Gender.ToString()]), out gender);
            exam.Gender = gender;

            // BirthDate is read only when the column is not NULL. A NULL leaves exam.BirthDate as
            // it was before the call rather than clearing it. The stored value is an integer such
            // as an eight-digit yyyyMMdd number, which fits GetInt32 because the largest such
            // value, 99991231, is below 2147483647.
            if (CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.BirthDate.ToString()]) != string.Empty)
            {
                Int32 birthDate = sdr.GetInt32(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.BirthDate.ToString()));
                exam.BirthDate = CheckDateDBNull(birthDate);
            }

            // DBNull turns into an empty string here, and int.Parse then throws a FormatException,
            // so Age has to be stored for every row.
            exam.Age = int.Parse(sdr[Cyrinor.database.Exam.FIELDS.Age.ToString()].ToString());

            Enumeration.AGE_TYPE age = 0;
            Enum.TryParse<Enumeration.AGE_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.AgeUnit.ToString()]), out age);
            exam.AgeUnit = age;

            // Acquisition times are stored as fourteen-digit yyyyMMddHHmmss numbers, which need 64
            // bits. CheckDateDBNull picks the long format because the text is not eight characters
            // long. If parsing fails it returns null, and the cast to DateTime then throws.
            Int64 timeOfAcquisition = sdr.GetInt64(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString()));
            exam.TimeOfAcquisition = (DateTime)CheckDateDBNull(timeOfAcquisition);

            Enumeration.EXAM_STATUS confirmed = 0;
            Enum.TryParse<Enumeration.EXAM_STATUS>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Confirmed.ToString()]), out confirmed);
            exam.Confirmed = confirmed;

            exam.ScpPath = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.ScpPath.ToString()]);
            exam.ScpDocument = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.ScpDocument.ToString()]);
            // The cast needs the column to hold a blob. A NULL column comes back as DBNull and the
            // cast throws InvalidCastException.
            exam.ScpBlob = (byte[])sdr[Cyrinor.database.Exam.FIELDS.ScpBlob.ToString()];
            int cart = 0;
            // int.TryParse leaves cart at 0 for an empty or non-numeric value.
            int.TryParse(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Cart.ToString()]), out cart);
            exam.Cart = cart;

            exam.AccessionNumber = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.AccessionNumber.ToString()]);

            Enumeration.CONNECTIVITY conn = 0;
            Enum.TryParse<Enumeration.CONNECTIVITY>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Connectivity.ToString()]), out conn);
            exam.Connectivity = conn;

            Enumeration.INTERPRETATION_TYPE inter = 0;
            Enum.TryParse<Enumeration.INTERPRETATION_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Interpretation.ToString()]), out inter);
            exam.Interpretation = inter;

            Enumeration.PATIEN_STAT pStat = 0;
            Enum.TryParse<Enumeration.PATIEN_STAT>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Stat.ToString()]), out pStat);
            exam.Stat = pStat;

            Enumeration.TRASMITTED pStatus = 0;
            Enum.TryParse<Enumeration.TRASMITTED>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Trasmitted.ToString()]), out pStatus);
            exam.Trasmitted = pStatus;

            Enumeration.EXAM_TYPE exType = 0;
            Enum.TryParse<Enumeration.EXAM_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Type.ToString()]), out exType);
            exam.Type = exType;

            bool artifact = false;
            // bool.TryParse accepts "True" or "False" in any letter case and gives false for
            // anything else, including the empty string a NULL becomes.
            bool.TryParse(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Artifact.ToString()]), out artifact);
            exam.Artifact = artifact;


            // Both flags mark the object as matching a stored row. Update(Exam) and the Delete
            // overloads change them later.
            exam.IsArchived = true;
            exam.IsSaved = true;

            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return true;
        }

        /// <summary>
        /// Counts EXAM rows whose Trasmitted column holds the text of TRASMITTED.TOSEND. This works
        /// because the write methods store enum values by their member name.
        /// </summary>
        public static int CountExamsToSend()
        {
            int result = 0;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            // The status name is built into the SQL text, not bound as a parameter. It comes from
            // an enum, so the text is fixed.
            sCmd.CommandText = "SELECT COUNT(0) FROM "
                + "EXAM"
                + " WHERE "
                + Cyrinor.database.Exam.FIELDS.Trasmitted.ToString()
                + "='"
                + TRASMITTED.TOSEND.ToString()
                + "';";
            SqliteDataReader sdr = sCmd.ExecuteReader();

            // COUNT always yields exactly one row, so the loop runs once and result takes that
            // count. An empty table gives 0.
            while (sdr.Read())
            {
                result = int.Parse(sdr[0].ToString());
            }
            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return result;
        }

        /// <summary>
        /// Returns the number of rows in the named table. The name goes straight into the SQL text,
        /// so callers pass fixed table names, as IsFull does with "EXAM". A table that does not
        /// exist makes ExecuteReader throw.
        /// </summary>
        public static int Count(string tableName)
        {
            int result = 0;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "SELECT COUNT(0) FROM " + tableName + ";";

            SqliteDataReader sdr = sCmd.ExecuteReader();

            while (sdr.Read())
            {
                result = int.Parse(sdr[0].ToString());
            }
            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return result;
        }

        /// <summary>
        /// Sorts the current EXAM row count into a DB_LIMIT band by comparing it with the enum's
        /// numeric values. For example, 949 rows gives EMPTY, 950 to 1049 gives NEARFULL, 1050 to
        /// 1099 gives FULL, and 1100 or more gives OVERLIMIT.
        /// </summary>
        public static DB_LIMIT IsFull()
        {
            int examCounter = Count("EXAM");

            // Each band's lower bound is inclusive and its upper bound exclusive, so the bands do
            // not overlap. A count of exactly 950 is the first NEARFULL value.
            if (examCounter < (int)DB_LIMIT.EMPTY + (int)DB_LIMIT.NEARFULL)
            {
                return DB_LIMIT.EMPTY;
            }

            if (examCounter >= (int)DB_LIMIT.EMPTY + (int)DB_LIMIT.NEARFULL 
                && examCounter < (int)DB_LIMIT.EMPTY + (int)DB_LIMIT.FULL)
            {
                return DB_LIMIT.NEARFULL;
            }

            if (examCounter >= (int)DB_LIMIT.EMPTY + (int)DB_LIMIT.FULL 
                && examCounter < (int)DB_LIMIT.EMPTY + (int)DB_LIMIT.OVERLIMIT)
            {
                return DB_LIMIT.FULL;
            }

            // Only counts of 1100 and above reach this line, because every smaller count returned
            // in one of the bands above.
            return DB_LIMIT.OVERLIMIT;
        }

        /// <summary>
        /// Inserts an Exam as a new EXAM row using the statement text from exam.Insert and binds
        /// one named parameter per column. The string properties PatientId, Firstname, Lastname,
        /// ScpPath, ScpDocument and AccessionNumber, and the ScpBlob array, must be non-null, since
        /// their Length sizes the parameters. On success the generated Id is copied onto the object
        /// and IsSaved and IsArchived become true. Exceptions are logged and give false.
        /// </summary>
        public static bool New(Exam exam)
        {
            bool returnValue = false;
            // Every exam inserted through this method is stored as SHORT, whatever Type the caller
            // set. This also matters because Update(Exam) refuses LONG exams.
            exam.Type = Enumeration.EXAM_TYPE.SHORT;
            
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = exam.Insert();
                        
            var sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.PatientId.ToString(), DbType.String, exam.PatientId.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.PatientId);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Firstname.ToString(), DbType.String, exam.Firstname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.Firstname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Lastname.ToString(), DbType.String, exam.Lastname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.Lastname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Gender.ToString(), DbType.String, exam.Gender.ToString().Length);
            sParam.Value = exam.Gender.ToString();

            // A birth date is bound as an eight-character yyyyMMdd string in the invariant
            // culture, so the column gets a number such as 19991231 that Load later reads with
            // GetInt32. A missing birth date is bound as null.
            if (exam.BirthDate.HasValue)
            {
                sParam = sCmd.Parameters.Add("@"
                    + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.String, exam.BirthDate.Value.ToString("yyyyMMdd").Length);
                sParam.Value = exam.BirthDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            else
            {
                // This branch runs when BirthDate has no value. The size comes from the empty
                // string a null Nullable gives for ToString, and the value null makes the column
                // NULL, which the read methods skip.
                sParam = sCmd.Parameters.Add("@"
                            + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.Int32, exam.BirthDate.ToString().Length);
                sParam.Value = null;
            }

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Age.ToString(), DbType.Int32, exam.Age.ToString().Length);
            sParam.Value = exam.Age;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AgeUnit.ToString(), DbType.String, exam.Age.ToString().Length);
            sParam.Value = exam.AgeUnit;

            // The time is formatted to fourteen digits in the invariant culture and bound as
            // Int64, which gives the numeric form that the read methods pass to GetInt64 and
            // CheckDateDBNull.
            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString(), DbType.Int64, exam.TimeOfAcquisition.ToString("yyyyMMddHHmmss").Length);
            sParam.Value = exam.TimeOfAcquisition.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpPath.ToString(), DbType.String, exam.ScpPath.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.ScpPath);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpDocument.ToString(), DbType.String, exam.ScpDocument.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.ScpDocument);

            // ScpBlob is bound as binary data. A null array throws here, before the statement
            // runs.
            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpBlob.ToString(), DbType.Binary, exam.ScpBlob.Length);
            sParam.Value = exam.ScpBlob;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AccessionNumber.ToString(), DbType.String, exam.AccessionNumber.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.AccessionNumber);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Cart.ToString(), DbType.Int32, exam.Cart.ToString().Length);
            sParam.Value = exam.Cart;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Confirmed.ToString(), DbType.String, exam.Confirmed.ToString().Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.Confirmed.ToString());

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Connectivity.ToString(), DbType.String, exam.Connectivity.ToString().Length);
            sParam.Value = exam.Connectivity;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Stat.ToString(), DbType.String, exam.Stat.ToString().Length);
            sParam.Value = exam.Stat;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Trasmitted.ToString(), DbType.String, exam.Trasmitted.ToString().Length);
            sParam.Value = exam.Trasmitted;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Interpretation.ToString(), DbType.String, exam.Interpretation.ToString().Length);
            sParam.Value = exam.Interpretation;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Type.ToString(), DbType.String, exam.Type.ToString().Length);
            sParam.Value = exam.Type;

            // No size is given for a Boolean parameter. Load reads this column back through
            // bool.TryParse on its text.
            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Artifact.ToString(), DbType.Boolean);
            sParam.Value = exam.Artifact;

            // The insert statement is run through a reader, so its text has to return the new
            // row's Id as the first column of a row. No row leaves returnValue false. An Id of 0
            // is logged and also counts as a failure.
            try
            {
                SqliteDataReader sdr = sCmd.ExecuteReader();
                if(sdr.Read())
                {
                    // The Id is copied onto the object before it is checked, so a failed insert
                    // can still leave exam.Id set to 0.
                    exam.Id = sdr.GetInt64(0);
                    if (exam.Id == 0)
                    {
                        returnValue = false;
                        myLogger.Error("exam.Id == 0" );
                    }
                    else
                    {
                        returnValue = true;
                    }
                }
                
                sdr.Close();
                sdr.Dispose();
                // These flags follow returnValue only when no exception occurs. If the statement
                // throws, the catch block logs it and both flags keep their earlier values.
                exam.IsSaved = returnValue;
                exam.IsArchived = returnValue;
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();     
            }


            return returnValue;
        }

        /// <summary>
        /// Inserts a WorkingList entry with the statement text from workingList.Insert. It binds
        /// the patient, date, SCP and cart fields and the Connectivity, Stat and Trasmitted
        /// statuses. Confirmed, Interpretation, Type and Artifact are not bound, so the insert text
        /// must not expect them. Success, Id handling and the IsSaved and IsArchived flags follow
        /// the same rules as New(Exam).
        /// </summary>
        public static bool New(WorkingList workingList)
        {
            bool returnValue = false;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = workingList.Insert();

            // Parameter names are taken from Exam.FIELDS, so those member names must match the
            // placeholders in workingList.Insert's text. The same null rules apply: each string
            // property and ScpBlob need a value.
            SqliteParameter sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.PatientId.ToString(), DbType.String, workingList.PatientId.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.PatientId);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Firstname.ToString(), DbType.String, workingList.Firstname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.Firstname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Lastname.ToString(), DbType.String, workingList.Lastname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.Lastname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Gender.ToString(), DbType.String, workingList.Gender.ToString().Length);
            sParam.Value = workingList.Gender.ToString();

            if (workingList.BirthDate.HasValue)
            {
                sParam = sCmd.Parameters.Add("@"
                    + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.String, workingList.BirthDate.Value.ToString("yyyyMMdd").Length);
                sParam.Value = workingList.BirthDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            else
            {
                sParam = sCmd.Parameters.Add("@"
                            + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.Int32, workingList.BirthDate.ToString().Length);
                sParam.Value = null;
            }

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Age.ToString(), DbType.Int32, workingList.Age.ToString().Length);
            sParam.Value = workingList.Age;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AgeUnit.ToString(), DbType.String, workingList.Age.ToString().Length);
            sParam.Value = workingList.AgeUnit;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString(), DbType.Int64, workingList.TimeOfAcquisition.ToString("yyyyMMddHHmmss").Length);
            sParam.Value = workingList.TimeOfAcquisition.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpPath.ToString(), DbType.String, workingList.ScpPath.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.ScpPath);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpDocument.ToString(), DbType.String, workingList.ScpDocument.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.ScpDocument);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpBlob.ToString(), DbType.Binary, workingList.ScpBlob.Length);
            sParam.Value = workingList.ScpBlob;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AccessionNumber.ToString(), DbType.String, workingList.AccessionNumber.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.AccessionNumber);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Cart.ToString(), DbType.Int32, workingList.Cart.ToString().Length);
            sParam.Value = workingList.Cart;

            // The last three parameter names come from WorkingList.FIELDS, so the placeholder
            // names in the insert text depend on both enums.
            sParam = sCmd.Parameters.Add("@"
                + WorkingList.FIELDS.Connectivity.ToString(), DbType.String, workingList.Connectivity.ToString().Length);
            sParam.Value = workingList.Connectivity;

            sParam = sCmd.Parameters.Add("@"
                + WorkingList.FIELDS.Stat.ToString(), DbType.String, workingList.Stat.ToString().Length);
            sParam.Value = workingList.Stat;

            sParam = sCmd.Parameters.Add("@"
                + WorkingList.FIELDS.Trasmitted.ToString(), DbType.String, workingList.Trasmitted.ToString().Length);
            sParam.Value = workingList.Trasmitted;

            // As with New(Exam), the insert text must return the new Id as the first column, and
            // an Id of 0 counts as a failure.
            try
            {
                SqliteDataReader sdr = sCmd.ExecuteReader();
                if (sdr.Read())
                {
                    workingList.Id = sdr.GetInt64(0);
                    if (workingList.Id == 0)
                    {
                        returnValue = false;
                        myLogger.Error("workingList.Id == 0");
                    }
                    else
                    {
                        returnValue = true;
                    }
                }

                sdr.Close();
                sdr.Dispose();
                workingList.IsSaved = returnValue;
                workingList.IsArchived = returnValue;
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Looks for a WORKINGLIST row still marked TOSEND that matches the given entry. When it
        /// finds one, it copies that row's Id onto workingList and returns true. Rows are checked
        /// in ascending Id order, so among several matches the oldest entry wins. Only the Id
        /// changes on the object; no other field is loaded from the row.
        /// </summary>
        public static bool IfExists(WorkingList workingList)
        {
            bool returnValue = false;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            // Rows that are not TOSEND are never read, so an already sent duplicate is not
            // reported as existing.
            sCmd.CommandText = "SELECT * FROM "
                    + "WORKINGLIST"
                    + " WHERE "
                    + Cyrinor.database.WorkingList.FIELDS.Trasmitted.ToString()
                    + " = '"
                    + TRASMITTED.TOSEND.ToString()
                    + "' ORDER BY "
                    + Cyrinor.database.WorkingList.FIELDS.Id.ToString()
                    + " ASC;";

            SqliteDataReader sdr = sCmd.ExecuteReader();
            String tmp = string.Empty;

            while (sdr.Read())
            {
                tmp = string.Empty;

                tmp = CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.AccessionNumber.ToString()]); // AccessionNumber
                // A non-empty accession number that matches is enough. An empty accession number
                // on the entry skips this test, because an empty value would otherwise match every
                // row without one.
                if (workingList.AccessionNumber != string.Empty && workingList.AccessionNumber == tmp)
                {
                    workingList.Id = int.Parse(CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.Id.ToString()]));
                    returnValue = true;
                    break;
                }

                // Without an accession match, patient ID, last name and first name must all be
                // exactly equal, including case, and the birth dates must then agree as well.
                tmp = CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.PatientId.ToString()]); // PatientId
                if (workingList.PatientId == tmp)
                {
                    tmp = CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.Lastname.ToString()]); // Lastname
                    if (workingList.Lastname == tmp)
                    {
                        tmp = CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.Firstname.ToString()]); // Firstname
                        if (workingList.Firstname == tmp)
                        {
                            tmp = CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.BirthDate.ToString()]); // BirthDate
                            // A stored birth date goes through the same eight-digit parse as in
                            // Load. It matches only an equal value on the entry, and a mismatch
                            // moves on to the next row. When the stored date is NULL, the branch
                            // below matches only if the entry has no birth date either.
                            if (tmp != string.Empty)
                            {
                                DateTime? birthDate = CheckDateDBNull(sdr.GetInt32(sdr.GetOrdinal(Cyrinor.database.WorkingList.FIELDS.BirthDate.ToString())));
                                // The comparison between the two DateTime? values is true when
                                // exactly one of them is null or when the dates differ.
                                if (workingList.BirthDate != birthDate)
                                    continue;
                                workingList.Id = int.Parse(CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.Id.ToString()]));
                                returnValue = true;
                                break;
                            }
                            else if (workingList.BirthDate == null &&  tmp == string.Empty)
                            {
                                // Reached when neither side has a birth date, so matching names
                                // and patient ID are enough.
                                workingList.Id = int.Parse(CheckDBNull(sdr[Cyrinor.database.WorkingList.FIELDS.Id.ToString()]));
                                returnValue = true;
                                break;
                            }
                        }
                    }
                }
            }

            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return returnValue;
        }

        /// <summary>
        /// Rewrites an existing EXAM row with the statement text from exam.Update, binding the same
        /// named parameters as New(Exam). LONG exams are rejected before any connection opens: the
        /// method logs an error and returns false. The same properties as in New(Exam) must be
        /// non-null.
        /// </summary>
        public static bool Update(Exam exam)
        {
            bool returnValue = false;

            // Because New(Exam) forces SHORT, this check only matters for an Exam whose Type was
            // set to LONG after loading or was loaded that way.
            if (exam.Type == Enumeration.EXAM_TYPE.LONG)
            {
                myLogger.Error("exam.Type == Enumeration.EXAM_TYPE.LONG");
                return returnValue;
            }

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = exam.Update();

            var sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.PatientId.ToString(), DbType.String, exam.PatientId.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.PatientId);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Firstname.ToString(), DbType.String, exam.Firstname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.Firstname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Lastname.ToString(), DbType.String, exam.Lastname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.Lastname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Gender.ToString(), DbType.String, exam.Gender.ToString().Length);
            sParam.Value = exam.Gender.ToString();

            if (exam.BirthDate.HasValue)
            {
                sParam = sCmd.Parameters.Add("@"
                    + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.String, exam.BirthDate.Value.ToString("yyyyMMdd").Length);
                sParam.Value = exam.BirthDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            else
            {
                sParam = sCmd.Parameters.Add("@"
                            + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.Int32, exam.BirthDate.ToString().Length);
                sParam.Value = null;
            }

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Age.ToString(), DbType.Int32, exam.Age.ToString().Length);
            sParam.Value = exam.Age;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AgeUnit.ToString(), DbType.String, exam.AgeUnit.ToString().Length);
            sParam.Value = exam.AgeUnit;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString(), DbType.Int64, exam.TimeOfAcquisition.ToString("yyyyMMddHHmmss").Length);
            sParam.Value = exam.TimeOfAcquisition.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpPath.ToString(), DbType.String, exam.ScpPath.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.ScpPath);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpDocument.ToString(), DbType.String, exam.ScpDocument.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.ScpDocument);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpBlob.ToString(), DbType.Binary, exam.ScpBlob.Length);
            sParam.Value = exam.ScpBlob;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AccessionNumber.ToString(), DbType.String, exam.AccessionNumber.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.AccessionNumber);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Cart.ToString(), DbType.Int32, exam.Cart.ToString().Length);
            sParam.Value = exam.Cart;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Confirmed.ToString(), DbType.String, exam.Confirmed.ToString().Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(exam.Confirmed.ToString());

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Connectivity.ToString(), DbType.String, exam.Connectivity.ToString().Length);
            sParam.Value = exam.Connectivity;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Stat.ToString(), DbType.String, exam.Stat.ToString().Length);
            sParam.Value = exam.Stat;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Trasmitted.ToString(), DbType.String, exam.Trasmitted.ToString().Length);
            sParam.Value = exam.Trasmitted;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Interpretation.ToString(), DbType.String, exam.Interpretation.ToString().Length);
            sParam.Value = exam.Interpretation;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Type.ToString(), DbType.String, exam.Type.ToString().Length);
            sParam.Value = exam.Type;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Artifact.ToString(), DbType.Boolean);
            sParam.Value = exam.Artifact;


            try
            {
                // The update counts as successful only when exactly one row changed. Zero rows,
                // for example because the Id no longer exists, gives false.
                if (sCmd.ExecuteNonQuery() == 1)
                {
                    returnValue = true;
                }

                // IsSaved reflects the outcome of this update. IsArchived is left alone, since the
                // row was already stored.
                exam.IsSaved = returnValue;
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
            }


            return returnValue;
        }

        /// <summary>
        /// Writes the MASTER row using the statement text from Master.Update. Counter is
        /// incremented on the object each time, so two successful updates starting from a stored 5
        /// leave 7 both on the object and in the table. It succeeds only when exactly one row
        /// changed, and exceptions are logged as false.
        /// </summary>
        public static bool Update(Master master)
        {
            bool returnValue = false;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = Cyrinor.database.Master.Update();

            SqliteParameter sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Master.FIELDS.Counter.ToString(), DbType.Int64);
            // The increment happens before the statement runs, so the object's Counter goes up
            // even when the update fails.
            sParam.Value = master.Counter += 1;

            sParam = sCmd.Parameters.Add("@"
                + Master.FIELDS.VersionSoftware.ToString(), DbType.String, master.VersionSoftware.ToString().Length);
            sParam.Value = master.VersionSoftware;


            try
            {
                // One changed row is the success case. An empty MASTER table gives zero and
                // therefore false.
                if (sCmd.ExecuteNonQuery() == 1)
                {
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
            }


            return returnValue;
        }

        /// <summary>
        /// Rewrites a WORKINGLIST row with the statement text from workingList.Update, binding the
        /// same parameters as New(WorkingList). It returns true only when exactly one row changed
        /// and sets IsSaved to that result. Exceptions are logged and give false.
        /// </summary>
        public static bool Update(WorkingList workingList)
        {
            bool returnValue = false;

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = workingList.Update();

            SqliteParameter sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.PatientId.ToString(), DbType.String, workingList.PatientId.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.PatientId);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Firstname.ToString(), DbType.String, workingList.Firstname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.Firstname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Lastname.ToString(), DbType.String, workingList.Lastname.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.Lastname);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Gender.ToString(), DbType.String, workingList.Gender.ToString().Length);
            sParam.Value = workingList.Gender.ToString();

            if (workingList.BirthDate.HasValue)
            {
                sParam = sCmd.Parameters.Add("@"
                    + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.String, workingList.BirthDate.Value.ToString("yyyyMMdd").Length);
                sParam.Value = workingList.BirthDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            else
            {
                sParam = sCmd.Parameters.Add("@"
                            + Cyrinor.database.Exam.FIELDS.BirthDate.ToString(), DbType.Int32, workingList.BirthDate.ToString().Length);
                sParam.Value = null;
            }

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Age.ToString(), DbType.Int32, workingList.Age.ToString().Length);
            sParam.Value = workingList.Age;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AgeUnit.ToString(), DbType.String, workingList.AgeUnit.ToString().Length);
            sParam.Value = workingList.AgeUnit;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString(), DbType.Int64, workingList.TimeOfAcquisition.ToString("yyyyMMddHHmmss").Length);
            sParam.Value = workingList.TimeOfAcquisition.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpPath.ToString(), DbType.String, workingList.ScpPath.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.ScpPath);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpDocument.ToString(), DbType.String, workingList.ScpDocument.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.ScpDocument);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.ScpBlob.ToString(), DbType.Binary, workingList.ScpBlob.Length);
            sParam.Value = workingList.ScpBlob;

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.AccessionNumber.ToString(), DbType.String, workingList.AccessionNumber.Length);
            sParam.Value = Cyrinor.database.Exam.IsNull(workingList.AccessionNumber);

            sParam = sCmd.Parameters.Add("@"
                + Cyrinor.database.Exam.FIELDS.Cart.ToString(), DbType.Int32, workingList.Cart.ToString().Length);
            sParam.Value = workingList.Cart;

            sParam = sCmd.Parameters.Add("@"
                + WorkingList.FIELDS.Connectivity.ToString(), DbType.String, workingList.Connectivity.ToString().Length);
            sParam.Value = workingList.Connectivity;

            sParam = sCmd.Parameters.Add("@"
                + WorkingList.FIELDS.Stat.ToString(), DbType.String, workingList.Stat.ToString().Length);
            sParam.Value = workingList.Stat;

            sParam = sCmd.Parameters.Add("@"
                + WorkingList.FIELDS.Trasmitted.ToString(), DbType.String, workingList.Trasmitted.ToString().Length);
            sParam.Value = workingList.Trasmitted;


            try
            {
                // A count other than one leaves returnValue false, and this is copied to IsSaved
                // below.
                if (sCmd.ExecuteNonQuery() == 1)
                {
                    returnValue = true;
                }

                workingList.IsSaved = returnValue;
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
            finally
            {
                sCmd.Connection.Close();
                sCmd.Connection.Dispose();
                sCmd.Dispose();
            }


            return returnValue;
        }

        private static List<string> GetColumNames(string tableName)
        {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();

            sCmd.CommandType = CommandType.Text;
            // Here the table name is not quoted, unlike in IsExistsColumn.
            sCmd.CommandText = "pragma table_info(" + tableName + ");";
            DataTable sTable = new DataTable();

            SqliteDataAdapter sda = new SqliteDataAdapter(sCmd);
            sda.Fill(sTable);
            sda.Dispose();

            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            List<string> list = new List<string>();

            for (int i = 0; i < sTable.Rows.Count; i++)
            {
                list.Add(sTable.Rows[i]["name"].ToString());
            }

            return list;
        }

        
        /// <summary>
        /// Reads every WORKINGLIST row into new WorkingList objects, newest TimeOfAcquisition
        /// first. The parsing and NULL rules match Load(Exam) for the fields read here. ScpPath,
        /// ScpDocument and Cart are not read and keep their defaults. Age, TimeOfAcquisition and
        /// ScpBlob must be non-null in every row, or the whole call throws.
        /// </summary>
        public static List<IExam> SelectAll_WorkingList()
        {
            GetColumNames("WORKINGLIST");

            List<IExam> result = new List<IExam>();

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            // Descending order puts the largest fourteen-digit time, the most recent acquisition,
            // first in the list.
            sCmd.CommandText = "SELECT * FROM "
                + "WORKINGLIST"
                + " ORDER BY "
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString()
                + " DESC;";

            SqliteDataReader sdr = sCmd.ExecuteReader();

            while (sdr.Read())
            {
                WorkingList exam = new WorkingList();

                // Id is parsed from its text here rather than read with GetInt64, which gives the
                // same value for stored integers.
                exam.Id = int.Parse(sdr[Cyrinor.database.Exam.FIELDS.Id.ToString()].ToString());
                exam.Firstname = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Firstname.ToString()]);
                exam.Lastname = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Lastname.ToString()]);
                exam.PatientId = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.PatientId.ToString()]);

                Enumeration.PATIENT_GENDER gender = 0;
                Enum.TryParse<Enumeration.PATIENT_GENDER>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Gender.ToString()]), out gender);
                exam.Gender = gender;

                // As in Load, a NULL birth date leaves BirthDate at the default of a freshly built
                // object.
                if (CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.BirthDate.ToString()]) != string.Empty)
                {
                    Int32 birthDate = sdr.GetInt32(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.BirthDate.ToString()));
                    exam.BirthDate = CheckDateDBNull(birthDate);
                }

                exam.Age = int.Parse(sdr[Cyrinor.database.Exam.FIELDS.Age.ToString()].ToString());

                Enumeration.AGE_TYPE age = 0;
                Enum.TryParse<Enumeration.AGE_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.AgeUnit.ToString()]), out age);
                exam.AgeUnit = age;

                Int64 timeOfAcquisition = sdr.GetInt64(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString()));
                exam.TimeOfAcquisition = (DateTime)CheckDateDBNull(timeOfAcquisition);

                Enumeration.CONNECTIVITY conn = 0;
                Enum.TryParse<Enumeration.CONNECTIVITY>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Connectivity.ToString()]), out conn);
                exam.Connectivity = conn;

                Enumeration.PATIEN_STAT pStat = 0;
                Enum.TryParse<Enumeration.PATIEN_STAT>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Stat.ToString()]), out pStat);
                exam.Stat = pStat;

                Enumeration.TRASMITTED pStatus = 0;
                Enum.TryParse<Enumeration.TRASMITTED>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Trasmitted.ToString()]), out pStatus);
                exam.Trasmitted = pStatus;

                exam.AccessionNumber = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.AccessionNumber.ToString()]);
                // A blob is required. A NULL ScpBlob makes the cast throw and aborts the whole
                // list, not just this row.
                exam.ScpBlob = (byte[])sdr[Cyrinor.database.Exam.FIELDS.ScpBlob.ToString()];

                // Every returned entry is marked as stored, matching what Load does for a single
                // record.
                exam.IsArchived = true;
                exam.IsSaved = true;

                result.Add(exam);
            }

            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return result;
        }

        /// <summary>
        /// Reads the EXAM rows that match a raw SQL condition, newest acquisition first, into new
        /// Exam objects. The condition text is placed after WHERE unchanged, so it has to be valid
        /// SQL built from trusted values, as SelectAllToSend does. ScpPath, ScpDocument, Cart and
        /// AccessionNumber are not read here, unlike in Load. The NULL rules for Age,
        /// TimeOfAcquisition and ScpBlob match Load.
        /// </summary>
        public static List<IExam> SelectAll_Exams(string whereCondition)
        {
            GetColumNames("EXAM");
            
            // An empty condition leaves out the WHERE clause completely and returns all rows.
            if (whereCondition != string.Empty)
            {
                whereCondition = " WHERE " + whereCondition;
            }

            List<IExam> result = new List<IExam>();

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "SELECT * FROM "
                + "EXAM"
                + whereCondition
                + " ORDER BY "
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString()
                + " DESC;";

            SqliteDataReader sdr = sCmd.ExecuteReader();

            while (sdr.Read())
            {
                // Each Exam is built with the current SettingsCore height and weight, not with
                // stored values, so those settings apply to every listed exam.
                Exam exam = new Exam(Cyrinor.SettingsCore.PatientHeight, Cyrinor.SettingsCore.PatientWeight);

                exam.Id = int.Parse(sdr[Cyrinor.database.Exam.FIELDS.Id.ToString()].ToString());
                exam.Firstname = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Firstname.ToString()]);
                exam.Lastname = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Lastname.ToString()]);
                exam.PatientId = CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.PatientId.ToString()]);

                Enumeration.PATIENT_GENDER gender = 0;
                Enum.TryParse<Enumeration.PATIENT_GENDER>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Gender.ToString()]), out gender);
                exam.Gender = gender;

                if (CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.BirthDate.ToString()]) != string.Empty)
                {
                    Int32 birthDate = sdr.GetInt32(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.BirthDate.ToString()));
                    exam.BirthDate = CheckDateDBNull(birthDate);
                }

                exam.Age = int.Parse(sdr[Cyrinor.database.Exam.FIELDS.Age.ToString()].ToString());

                Enumeration.AGE_TYPE age = 0;
                Enum.TryParse<Enumeration.AGE_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.AgeUnit.ToString()]), out age);
                exam.AgeUnit = age;

                Int64 timeOfAcquisition = sdr.GetInt64(sdr.GetOrdinal(Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString()));
                // Uses the fourteen-digit path of CheckDateDBNull. An unparsable value returns
                // null, and the DateTime cast then throws.
                exam.TimeOfAcquisition = (DateTime)CheckDateDBNull(timeOfAcquisition);

                Enumeration.EXAM_STATUS confirmed = 0;
                Enum.TryParse<Enumeration.EXAM_STATUS>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Confirmed.ToString()]), out confirmed);
                exam.Confirmed = confirmed;

                Enumeration.CONNECTIVITY conn = 0;
                Enum.TryParse<Enumeration.CONNECTIVITY>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Connectivity.ToString()]), out conn);
                exam.Connectivity = conn;

                Enumeration.INTERPRETATION_TYPE inter = 0;
                Enum.TryParse<Enumeration.INTERPRETATION_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Interpretation.ToString()]), out inter);
                exam.Interpretation = inter;

                Enumeration.PATIEN_STAT pStat = 0;
                Enum.TryParse<Enumeration.PATIEN_STAT>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Stat.ToString()]), out pStat);
                exam.Stat = pStat;

                Enumeration.TRASMITTED pStatus = 0;
                Enum.TryParse<Enumeration.TRASMITTED>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Trasmitted.ToString()]), out pStatus);
                exam.Trasmitted = pStatus;

                Enumeration.EXAM_TYPE exType = 0;
                Enum.TryParse<Enumeration.EXAM_TYPE>(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Type.ToString()]), out exType);
                exam.Type = exType;

                bool artifact = false;
                bool.TryParse(CheckDBNull(sdr[Cyrinor.database.Exam.FIELDS.Artifact.ToString()]), out artifact);
                exam.Artifact = artifact;

                exam.ScpBlob = (byte[])sdr[Cyrinor.database.Exam.FIELDS.ScpBlob.ToString()];

                exam.IsArchived = true;
                exam.IsSaved = true;

                result.Add(exam);
            }

            sdr.Close();
            sdr.Dispose();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            return result;
        }

        /// <summary>
        /// Lists exams whose Trasmitted column holds the TOSEND name, newest first. It uses the
        /// same filter as CountExamsToSend.
        /// </summary>
        public static List<IExam> SelectAllToSend()
        {
            return SelectAll_Exams(Cyrinor.database.Exam.FIELDS.Trasmitted.ToString()
                + "='" + TRASMITTED.TOSEND.ToString() +"'");
        }

        /// <summary>
        /// Returns the same count as CountExamsToSend, so zero means there is nothing to send.
        /// </summary>
        public static int AreExamsToSent()
        {
            return CountExamsToSend();
        }

        /// <summary>
        /// The empty condition makes the helper leave out WHERE, so every exam is returned.
        /// </summary>
        public static List<IExam> SelectAll_Exams()
        {
            return SelectAll_Exams(string.Empty);
        }

        /// <summary>
        /// Deletes at most recordLimit EXAM rows. Rows are chosen by Trasmitted in descending text
        /// order of the stored status names, then oldest TimeOfAcquisition first within each
        /// status. For example, a limit of 100 on a table of 1100 rows removes the first 100 rows
        /// in that order. In SQLite a negative LIMIT sets no bound, so a negative recordLimit
        /// removes every row.
        /// </summary>
        public static bool Delete(int recordLimit)
        {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            // The inner SELECT picks the Ids in delete order and the outer DELETE removes exactly
            // those. The limit value is built into the text from an int, so it is always a plain
            // number.
            sCmd.CommandText = "DELETE FROM "
                + "EXAM" 
                + " WHERE "
                + Cyrinor.database.Exam.FIELDS.Id.ToString()
                + " IN ( SELECT "
                + Cyrinor.database.Exam.FIELDS.Id.ToString()
                + " FROM "
                + "EXAM"
                + " ORDER BY " 
                + Cyrinor.database.Exam.FIELDS.Trasmitted.ToString()
                + " DESC, " 
                + Cyrinor.database.Exam.FIELDS.TimeOfAcquisition.ToString()
                + " ASC LIMIT " 
                + recordLimit.ToString()
                + ")";

            int sReturn = sCmd.ExecuteNonQuery();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            // A return other than SQL_ERROR counts as success, including zero deleted rows on an
            // empty table.
            if (sReturn != SQL_ERROR)
                return true;

            return false;
        }

        /// <summary>
        /// Removes every WORKINGLIST row but keeps the table. It reports success unless
        /// ExecuteNonQuery returns SQL_ERROR.
        /// </summary>
        public static bool DeleteAll_WorkingList()
        {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "DELETE FROM " + "WORKINGLIST";
            int sReturn = sCmd.ExecuteNonQuery();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            if (sReturn != SQL_ERROR)
                return true;

            return false;
        }

        /// <summary>
        /// Deletes the WORKINGLIST row whose Id equals workinglist.Id and clears the object's
        /// IsSaved and IsArchived flags. A null argument returns false without opening a
        /// connection.
        /// </summary>
        public static bool Delete(WorkingList workinglist)
        {
            if (workinglist == null)
            {
                return false;
            }

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            // Joining the FIELDS enum member with strings inserts its name, and the numeric Id is
            // appended as text, so the statement reads "... WHERE Id=42" for an Id of 42 when the
            // member name is Id.
            sCmd.CommandText = "DELETE FROM " 
                + "WORKINGLIST"
                + " WHERE "
                + Cyrinor.database.WorkingList.FIELDS.Id
                + "=" 
                + workinglist.Id;
            int sReturn = sCmd.ExecuteNonQuery();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            // A delete that matches no row returns 0, not SQL_ERROR, so the flags are still
            // cleared and true is returned.
            if (sReturn != SQL_ERROR)
            {
                workinglist.IsSaved = false;
                workinglist.IsArchived = false;
                return true;
            }
                

            return false;
        }

        /// <summary>
        /// Deletes the EXAM row with this exam's Id and, on success, marks the object as no longer
        /// stored. A null exam gives false. As with the working-list delete, a missing Id still
        /// counts as success.
        /// </summary>
        public static bool Delete(Exam exam)
        {
            if (exam == null)
            {
                return false;
            }

            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = "DELETE FROM " + "EXAM"
                + " WHERE " 
                + Cyrinor.database.Exam.FIELDS.Id
                + "=" 
                + exam.Id;
            int sReturn = sCmd.ExecuteNonQuery();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            // Clearing both flags lets callers treat the object as unsaved after the row is gone.
            if (sReturn != SQL_ERROR)
            {
                exam.IsArchived = false;
                exam.IsSaved = false;
                return true;
            }
                

            return false;
        }

        /// <summary>
        /// Runs any SQL text as a non-query on the current database. It returns false only on
        /// SQL_ERROR, and exceptions reach the caller.
        /// </summary>
        public static bool Execute(string sSql)
        {
            SqliteCommand sCmd = new SqliteCommand();
            sCmd.Connection = new SqliteConnection(ConnectionString);

            sCmd.Connection.Open();
            sCmd.CommandType = CommandType.Text;
            sCmd.CommandText = sSql;
            int sReturn = sCmd.ExecuteNonQuery();
            sCmd.Connection.Close();
            sCmd.Connection.Dispose();
            sCmd.Dispose();

            if (sReturn != SQL_ERROR)
                return true;

            return false;
        }

        /// <summary>
        /// Turns a stored date number into a DateTime. An eight-character value is read as yyyyMMdd
        /// and any other length as yyyyMMddHHmmss, both in the invariant culture. null and DBNull
        /// give null. A value that does not fit its format, such as a twelve-digit number, is
        /// logged and also gives null.
        /// </summary>
        private static DateTime? CheckDateDBNull(object value)
        {
            if (value == null)
                return null;
            
            if (value.GetType() == typeof(DBNull))
                return null;

            string format = string.Empty;

            // Only the length of the text chooses the format, so an eight-digit birth date and a
            // fourteen-digit acquisition time each get the right one. A birth date stored without
            // leading digits, such as a seven-digit value, falls into the long format and fails.
            if (value.ToString().Length == "yyyyMMdd".Length)
            {
                format = "yyyyMMdd".ToString();
            }
            else
            {
                format = "yyyyMMddHHmmss".ToString();
            }

            DateTime dt;

            // ParseExact throws on text that does not match. The catch turns that into a logged
            // null instead of passing the exception to the read methods.
            try
            {
                dt = DateTime.ParseExact(value.ToString(), format, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                myLogger.Error(ex);
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Turns a column value into text, with null and DBNull both becoming the empty string. The
        /// read methods rely on this when they test for empty to detect a NULL column and when they
        /// pass text to TryParse.
        /// </summary>
        private static string CheckDBNull(object value)
        {
            if (value == null)
                return string.Empty;
            
            if (value.GetType() == typeof(DBNull))
                return string.Empty;

            return value.ToString();
        }
    }
}
