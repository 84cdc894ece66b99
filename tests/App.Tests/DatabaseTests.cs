/*
 * These tests run the exam archive, the send queue, the working list, the size limit and the table
 * reset through the static DatabaseHelper. xUnit makes a new instance for each test, so every test
 * points DatabaseHelper at a fresh folder under the temp path and starts on a newly created, empty
 * database. Dispose drops the pooled SQLite connections before deleting that folder. DatabasePath
 * and DatabaseName are static state shared by every test, so the tests can only run one at a time.
 * The assembly attribute in SettingsTests turns off parallel runs for this assembly.
 */
using System;
using System.IO;
using System.Linq;
using Cyrinor;
using Cyrinor.database;

namespace App.Tests
{
    /// <summary>
    /// The exam archive and the working list through DatabaseHelper, as the program calls it, on a
    /// database file in a folder of its own.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps each test's folder apart from earlier runs and from the other tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "app-db-" + Guid.NewGuid().ToString("N")) + "/";

        public DatabaseTests()
        {
            // The path and name must be set before Create, which makes the database file at that
            // place.
            DatabaseHelper.DatabasePath = _folder;
            DatabaseHelper.DatabaseName = "test.db3";
            Assert.True(DatabaseHelper.Create());
        }

        public void Dispose()
        {
            // Pooled connections can keep the database file open, which can make deleting the
            // folder fail.
            Mono.Data.Sqlite.SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private static Exam NewExam(string patientId, string lastname, byte[] scp)
        {
            Exam exam = new Exam();
            exam.PatientId = patientId;
            exam.Firstname = "Anna";
            exam.Lastname = lastname;
            exam.ScpPath = string.Empty;
            exam.ScpDocument = string.Empty;
            exam.AccessionNumber = string.Empty;
            exam.Age = 42;
            exam.AgeUnit = Enumeration.AGE_TYPE.AGE_UNITS_YEARS;
            // A whole-second time is used, because the load test compares it exactly with what
            // comes back.
            exam.TimeOfAcquisition = new DateTime(2024, 5, 6, 7, 8, 9);
            exam.ScpBlob = scp;
            return exam;
        }

        [Fact]
        public void Exams_are_stored_with_their_record_read_back_searched_and_deleted()
        {
            Exam first = NewExam("P1", "Rossi", new byte[] { 1, 2, 3, 4 });
            Exam second = NewExam("P2", "Bianchi", new byte[] { 5, 6, 7 });
            Assert.True(DatabaseHelper.New(first));
            Assert.True(DatabaseHelper.New(second));

            // Load finds the row by Id alone, and it relies on New having given first its Id.
            Exam loaded = new Exam { Id = first.Id };
            Assert.True(DatabaseHelper.Load(loaded));
            Assert.Equal("P1", loaded.PatientId);
            Assert.Equal("Rossi", loaded.Lastname);
            Assert.Equal(42, loaded.Age);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, loaded.ScpBlob);
            Assert.Equal(first.TimeOfAcquisition, loaded.TimeOfAcquisition);

            // The order of SelectAll_Exams is not part of the check, so the ids are sorted before
            // the comparison.
            Assert.Equal(new[] { "P1", "P2" }, DatabaseHelper.SelectAll_Exams().Select(e => e.PatientId).OrderBy(p => p));

            Assert.True(DatabaseHelper.Delete(first));
            Assert.Equal("P2", Assert.Single(DatabaseHelper.SelectAll_Exams()).PatientId);
            // After the delete, loading by the same Id reports false instead of filling the exam.
            Assert.False(DatabaseHelper.Load(new Exam { Id = first.Id }));
        }

        [Fact]
        public void An_exam_marked_to_send_is_in_the_send_queue_until_transmitted()
        {
            Exam exam = NewExam("P3", "Verdi", new byte[] { 9, 9, 9 });
            Assert.True(DatabaseHelper.New(exam));
            // A newly stored exam is not counted for sending until its Trasmitted value is set to
            // TOSEND.
            Assert.Equal(0, DatabaseHelper.CountExamsToSend());

            exam.Trasmitted = Enumeration.TRASMITTED.TOSEND;
            Assert.True(DatabaseHelper.Update(exam));
            // Update has to persist the Trasmitted change, and the queue must then hold exactly
            // this exam.
            Assert.Equal(exam.Id, Assert.Single(DatabaseHelper.SelectAllToSend()).Id);

            exam.Trasmitted = Enumeration.TRASMITTED.YES;
            Assert.True(DatabaseHelper.Update(exam));
            Assert.Empty(DatabaseHelper.SelectAllToSend());
        }

        [Fact]
        public void A_working_list_item_is_stored_and_removed()
        {
            WorkingList item = new WorkingList();
            item.PatientId = "W1";
            item.Firstname = "Marco";
            item.Lastname = "Neri";
            item.ScpPath = string.Empty;
            item.ScpDocument = string.Empty;
            item.AccessionNumber = "ACC-1";
            item.ScpBlob = new byte[] { 1, 1, 2, 3, 5 };
            Assert.True(DatabaseHelper.New(item));

            // The cast is needed because SelectAll_WorkingList returns its items under a more
            // general type than WorkingList.
            var stored = (WorkingList)Assert.Single(DatabaseHelper.SelectAll_WorkingList());
            Assert.Equal("ACC-1", stored.AccessionNumber);
            Assert.Equal("W1", stored.PatientId);

            Assert.True(DatabaseHelper.Delete(stored));
            Assert.Empty(DatabaseHelper.SelectAll_WorkingList());
        }

        [Fact]
        public void Over_the_limit_the_oldest_exams_go_down_to_950()
        {
            // 1100 stored exams must be enough for IsFull to report OVERLIMIT.
            for (int i = 0; i < 1100; i++)
            {
                Assert.True(DatabaseHelper.New(NewExam("L" + i, "Limit", new byte[] { 1, 2 })));
            }
            Assert.Equal(DatabaseHelper.DB_LIMIT.OVERLIMIT, DatabaseHelper.IsFull());

            // As the save does on OVERLIMIT (MainFormView.CheckDatabaseIsFull).
            Assert.True(DatabaseHelper.Delete(DatabaseHelper.Count("EXAM") - 950));
            // Delete with a number removes that many of the oldest exams; here 1100 minus 950
            // removes 150.
            Assert.Equal(950, DatabaseHelper.Count("EXAM"));
            // At 950 the database still counts as NEARFULL, so the over-limit bound lies above 950
            // and at most 1100.
            Assert.Equal(DatabaseHelper.DB_LIMIT.NEARFULL, DatabaseHelper.IsFull());
        }

        [Fact]
        public void Create_with_replace_gives_empty_tables()
        {
            Assert.True(DatabaseHelper.New(NewExam("R1", "Replace", new byte[] { 1, 2 })));

            // Create(true) rebuilds the tables, so the exam stored just before is gone and new
            // inserts still work.
            Assert.True(DatabaseHelper.Create(true));

            Assert.Equal(0, DatabaseHelper.Count("EXAM"));
            Assert.True(DatabaseHelper.New(NewExam("R2", "Replace", new byte[] { 1, 2 })));
            Assert.Equal(1, DatabaseHelper.Count("EXAM"));
        }

        [Fact]
        public void A_cloned_exam_keeps_its_values()
        {
            Exam exam = NewExam("C1", "Clone", new byte[] { 4, 5, 6 });
            exam.Id = 17;
            exam.Trasmitted = Enumeration.TRASMITTED.TOSEND;

            Exam copy = exam.Clone();

            Assert.NotSame(exam, copy);
            Assert.Equal(17, copy.Id);
            Assert.Equal("C1", copy.PatientId);
            Assert.Equal(Enumeration.TRASMITTED.TOSEND, copy.Trasmitted);
            Assert.Equal(exam.ScpBlob, copy.ScpBlob);
            // Clone copies the blob into a new array with the same bytes, so changing one exam's
            // record leaves the other's unchanged.
            Assert.NotSame(exam.ScpBlob, copy.ScpBlob);
        }
    }
}
