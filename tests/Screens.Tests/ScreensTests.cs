/*
 * Drives the app through its screens as a user would, one job per test, against the single Session
 * fixture that xUnit hands to every test of this class. The ByName orderer runs the tests in name
 * order, so each test relies on the screen, patient, exams and settings that earlier tests left.
 * For example, J03 creates patient P-1, which J04 to J08 work on, and J13 sets the PIN that the
 * later settings tests type. Every read of app state goes through app.Main onto the main thread.
 * Every wait goes through app.WaitFor, which checks a condition on that thread every 200 ms until
 * it holds, and throws once the given seconds have passed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Application = Android.App.Application;
using AndroidHost;
using Cyrinor;
using Cyrinor.database;
using Cyrinor.uicontrols;
using Cyrinor.views;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;
using SCREEN = Cyrinor.Enumeration.SCREEN;

namespace Screens.Tests
{
    /// <summary>
    /// One test a job, in the order a user works through them on one start of the app with the demo
    /// recorder; each begins where the one before ended.
    /// </summary>
    public class ScreensTests : IClassFixture<Session>
    {
        /// <summary>
        /// The one running app shared by every test; xUnit builds a new ScreensTests for each test
        /// but passes in this same fixture, so nothing resets between tests.
        /// </summary>
        private readonly Session app;

        public ScreensTests(Session session)
        {
            app = session;
        }

        /// <summary>
        /// A single snapshot taken on the main thread; use it to assert a screen reached at once,
        /// and use WaitFor where the screen changes later.
        /// </summary>
        private SCREEN Screen => app.Main(() => SettingsCore.Screen);

        private static int Files(string folder, string pattern)
        {
            // A missing folder counts as zero files rather than throwing, which J08 relies on
            // after it deletes the printer folder.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern, SearchOption.AllDirectories).Length : 0;
        }

        /// <summary>The pages of the newest report in the folder once there are more than before and
        /// it is written whole: the save thread writes it while the screen goes on.</summary>
        private string[] NewReportPages(string folder, int before)
        {
            // Filled as a side effect of the wait condition, so the pages read on the last check
            // are the ones returned.
            string[] pages = null;
            // The newest PDF by write time is read on every check; a file that yields no page text
            // yet keeps the wait going instead of failing the test.
            app.WaitFor(() => Files(folder, "*.pdf") > before
                && (pages = Session.PdfPages(Directory.GetFiles(folder, "*.pdf", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTime).Last())).Length > 0, 30);
            return pages;
        }

        /// <summary>
        /// A job that starts on the main screen starts there even when the job before it stopped
        /// half-way.
        /// </summary>
        private void StartAtHome()
        {
            // Only a screen other than home needs leaving; calling the handler on the home screen
            // itself is skipped.
            if (Screen != SCREEN.REALTIME)
            {
                // Runs the main-screen handler on the main thread, with the activity as sender and
                // no event arguments.
                app.Main(() => app.Activity.MAINEvent(app.Activity, null));
            }
            WaitForHome();
        }

        private void WaitForHome()
        {
            // Both conditions must hold: the screen setting alone is not enough until the centre
            // frame actually shows the live display.
            app.WaitFor(() => SettingsCore.Screen == SCREEN.REALTIME && app.Activity.frmCenter.Content == app.Activity.DisplayEcg, 30);
        }

        [Fact]
        public void J00_BootScreenTakesTheDepartmentId()
        {
            // Runs first by name, on the boot screen that the Session constructor waited for.
            app.Type("txtDepartmentID", "1");
            app.Tap("btnYes");

            WaitForHome();
            Assert.Equal("1", app.Main(() => SettingsCore.DepartmentId));
            // Checks the id was also persisted to the shared preferences, not only set in memory.
            Assert.Equal("1", Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString("DEPARTMENT_ID", null));
        }

        [Fact]
        public void J01_HomeScreenShowsTheLiveEcgAndTheHeartRate()
        {
            WaitForHome();
            // The demo recorder's rate shows up on the label within 20 s.
            app.WaitFor(() => ((Label)app.Find("lblHeart")).Text == "75", 20);
            // The live buffer must keep growing; its count is compared across one second.
            int samples = app.Main(() => app.Activity.BufSampleACHP.Count);
            Thread.Sleep(1000);
            Assert.True(app.Main(() => app.Activity.BufSampleACHP.Count) > samples);
        }

        [Fact]
        public void J02_DisplayButtonsStepGainSpeedFilterGridAndLayout()
        {
            WaitForHome();
            // The starting values are read before any tap so that each button's effect can be
            // compared against them.
            double gain = app.Main(() => SettingsCore.Gain);
            int rate = app.Main(() => SettingsCore.Rate);
            Enumeration.LPFreq filter = app.Main(() => SettingsCore.FilterMuscolar);
            Enumeration.GRID grid = app.Main(() => SettingsCore.GridStyle);
            Enumeration.LEADS_VIEW view = app.Main(() => SettingsCore.View);

            // One tap per button, after which every setting must differ from its start.
            app.Tap("btnGain");
            app.Tap("btnRate");
            app.Tap("btnMuscolar");
            app.Tap("btnGrid");
            app.Tap("btnLayout");

            Assert.NotEqual(gain, app.Main(() => SettingsCore.Gain));
            Assert.NotEqual(rate, app.Main(() => SettingsCore.Rate));
            Assert.NotEqual(filter, app.Main(() => SettingsCore.FilterMuscolar));
            Assert.NotEqual(grid, app.Main(() => SettingsCore.GridStyle));
            Assert.NotEqual(view, app.Main(() => SettingsCore.View));

            // Each button goes round its values and comes back to the first.
            while (app.Main(() => SettingsCore.Gain) != gain) app.Tap("btnGain");
            while (app.Main(() => SettingsCore.Rate) != rate) app.Tap("btnRate");
            while (app.Main(() => SettingsCore.FilterMuscolar) != filter) app.Tap("btnMuscolar");
            while (app.Main(() => SettingsCore.GridStyle) != grid) app.Tap("btnGrid");
        }

        [Fact]
        public void J02a_TouchOnTheOverviewBarTakesTheNextRhythmLead()
        {
            WaitForHome();
            string lead = ((Label)app.Find("lblLead")).Text;
            // A launcher touch at x 100, y 10 on the overview bar.
            app.Run("touch myProgressBar 100 10");
            // Arguments are evaluated left to right, so the old lead is compared with the new one
            // while lead is also updated to the new one for the check below.
            Assert.NotEqual(lead, lead = ((Label)app.Find("lblLead")).Text);

            // Tapping the lead label itself must step to yet another lead.
            app.Tap("lblLead");
            Assert.NotEqual(lead, ((Label)app.Find("lblLead")).Text);
        }

        [Fact]
        public void J02b_TwoHoldsOnTheDisplayShowTheCaliperMeasurement()
        {
            WaitForHome();
            // Each hold is a launcher command at display pixels; the second is 63 px further on
            // both axes, so the caliper spans one time step and one voltage step.
            app.Run("hold imgDisplay 100 100");
            app.Run("hold imgDisplay 163 163");

            // 63 px are 10 mm at the display's 160 dpi: 400 ms at 25 mm/s, 1000 uV at 10 mm/mV.
            Assert.Contains("[ 400 ms; 1000 uV ]", app.Shown());
        }

        [Fact]
        public void J02c_WorkingListOrderShowsTheSexOfThePatient()
        {
            WaitForHome();
            app.Tap("btnWorkingList");
            // The list may be unbound at first; the null-conditional yields null, which never
            // equals 2, so the wait goes on until the fetched worklist shows its two rows.
            app.WaitFor(() => ((ListView)app.Find("myDataGrid")).ItemsSource?.Cast<object>().Count() == 2, 30);
            // One tap selects the row, as the delete in J10b relies on, and a second tap opens it
            // in the patient form.
            app.Tap("myDataGrid");
            app.Tap("myDataGrid");

            // The first time the patient form is shown, before it was ever laid out.
            app.WaitFor(() => SettingsCore.Screen == SCREEN.UPDATE, 10);
            // The picker must hold one of the two sex tags, so the patient's sex was applied even
            // to a form never laid out.
            Assert.Contains(app.Main(() => ((viwPicker)app.Find("rdoGender")).SelectedTag), new[] { "SEX_MALE", "SEX_FEMALE" });
            app.Tap("btnExit");
            WaitForHome();
            // The worklist's pop-ups are through before the next job shows its own.
            app.WaitFor(() => app.Shown().Contains(Cyrinor.Localization.ResourceLocalizer.LocalizeString("touchplugmanager.received_count")), 20);
            // Also waits for the pop-up frame itself to close.
            app.WaitFor(() => !app.Activity.frmPopUp.IsVisible, 10);
        }

        [Fact]
        public void J02d_ExamsListAnExamSavedSinceTheyWereOpened()
        {
            // Opening and leaving the archive first means the exam saved below comes after the
            // archive was opened, which is the case under test.
            WaitForHome();
            app.Tap("btnExam");
            app.Tap("btnExit");
            WaitForHome();
            int exams = DatabaseHelper.Count("EXAM");
            app.Tap("btnAuto");
            // Waits both for the acquired screen and for the new row in the EXAM table.
            app.WaitFor(() => SettingsCore.Screen == SCREEN.ACQUIRED && DatabaseHelper.Count("EXAM") == exams + 1, 40);
            app.Tap("btnExit");
            // Answers the question asked on exit; J08 shows that this answer leaves the current
            // patient empty.
            app.Tap("btnYes");
            WaitForHome();

            app.Tap("btnExam");
            // Counted on reopening: the list must include the exam saved while it was closed.
            Assert.Equal(exams + 1, app.Main(() => ((ListView)app.Find("myDataGrid")).ItemsSource.Cast<object>().Count()));
            app.Tap("btnExit");
            WaitForHome();
        }

        [Fact]
        public void J03_NewPatientNeedsItsRequiredFields()
        {
            WaitForHome();
            app.Tap("btnId");
            app.Tap("btnNew");
            app.Type("txtPatientId", "P-1");
            // With only the id filled, Ok must keep the form open, since the Session switched
            // required fields on.
            app.Tap("btnOk");

            Assert.Equal(SCREEN.UPDATE, Screen);
            // The message is looked up through the app's own localizer, so the check holds in
            // whichever language is loaded.
            app.WaitFor(() => app.Shown().Contains(Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagesettingsview.required_fields")), 5);

            app.Type("txtFirstname", "Anna");
            app.Type("txtLastname", "Rossi");
            // The sex is set on the picker directly, on the main thread, rather than by a tap.
            app.Main(() => ((viwPicker)app.Find("rdoGender")).SelectedIndex = 1);
            // The birth year typed here is what J06 later finds on the PDF.
            app.Type("dteBirthDate", "1970-05-04");
            app.Tap("btnOk");

            WaitForHome();
            Assert.Equal("P-1", app.Main(() => app.Activity.DatabaseExam.PatientId));
            // The label shows last name then first name.
            Assert.Equal("Rossi Anna", ((Label)app.Find("lblPatient")).Text);
        }

        [Fact]
        public void J04_AutoAcquisitionShowsTheAnalysedExam()
        {
            WaitForHome();
            app.Tap("btnAuto");

            // The screen switches to AUTO right away; the analysed exam follows within 40 s.
            Assert.Equal(SCREEN.AUTO, Screen);
            app.WaitFor(() => SettingsCore.Screen == SCREEN.ACQUIRED, 40);
            Exam exam = app.Main(() => app.Activity.DatabaseExam);
            Assert.NotNull(exam.ScpBlob);
            Assert.Equal("P-1", exam.PatientId);
            // The analysed buffer must hold exactly one 10-s record of samples.
            Assert.Equal(SettingsCore.SampleIn10Seconds, app.Main(() => app.Activity.BufSample10s.Count));
            // Print writes each element as its name followed by its text, so this is the
            // heart-rate label's content.
            Assert.Contains("lblHR: 75", app.Shown());
        }

        [Fact]
        public void J05_ConfirmedReportKeepsThePhysician()
        {
            // Continues on the acquired screen that J04 left.
            app.Tap("btnConfirm");
            Assert.Equal(SCREEN.CONFIRM, Screen);
            app.Type("txtPhysician", "Dr Verdi");
            app.Tap("btnOk");

            app.WaitFor(() => SettingsCore.Screen == SCREEN.ACQUIRED, 10);
            Exam exam = app.Main(() => app.Activity.DatabaseExam);
            Assert.Equal("Dr Verdi", exam.Physician);
            Assert.Equal(Enumeration.EXAM_STATUS.CONFIRMED, exam.Confirmed);
        }

        [Fact]
        public void J05a_ScreensCreatedAgainActOnceOnATap()
        {
            // as a new start of the main screen does
            var patient = app.Main(() => new Cyrinor.controls.cntPatient());
            // Builds the acquired and patient pages again over controls, as a restart would. If a
            // page attached its handlers twice, one tap would toggle twice and the values below
            // would come back unchanged.
            app.Main(() => { new PageAcquiredView(new Cyrinor.controls.cntAcquired()); new PagePatientView(patient); });
            double height = app.Main(() => app.Activity.myGrid.RowDefinitions[0].Height.Value);
            bool sound = app.Main(() => SettingsCore.QrsSound);
            app.Tap("imgExpand");
            // Tapped through the control object held above rather than found by name.
            app.Main(() => Launcher.Screen.Tap(patient.imgSound));
            Assert.NotEqual(height, app.Main(() => app.Activity.myGrid.RowDefinitions[0].Height.Value));
            Assert.NotEqual(sound, app.Main(() => SettingsCore.QrsSound));
            // Second taps put the layout height and the QRS sound back for the jobs that follow.
            app.Tap("imgExpand");
            app.Main(() => Launcher.Screen.Tap(patient.imgSound));
        }

        [Fact]
        public void J06_SaveWritesTheScpFileTheDatabaseRowAndThePdf()
        {
            // The PDF count before saving lets NewReportPages wait for the new report.
            int pdfs = Files(SettingsCore.PathPdf, "*.pdf");
            app.Tap("btnSave");

            string[] pages = NewReportPages(SettingsCore.PathPdf, pdfs);
            // The file names carry the confirmed status set in J05.
            app.WaitFor(() => Files(SettingsCore.PathScp, "*CONFIRMED.scp") > 0 && Files(SettingsCore.PathPdf, "*CONFIRMED.pdf") > 0, 30);
            Exam exam = app.Main(() => app.Activity.DatabaseExam);
            // A fresh Exam carrying only the id, so what is asserted comes from storage and not
            // from the exam in memory.
            Exam stored = new Exam { Id = exam.Id };
            Assert.True(DatabaseHelper.Load(stored));
            Assert.Equal("P-1", stored.PatientId);
            // Loads the SCP file into the same object after the database row; the physician
            // confirmed in J05 must then be present.
            Assert.True(Cyrinor.scp.SCPHelper.Load(stored, true, false));
            Assert.Equal("Dr Verdi", stored.Physician);
            // The birth year entered in J03 must appear on the report's first page.
            Assert.Contains("1970", pages[0]);
        }

        [Fact]
        public void J07_PrintPutsTheReportIntoThePrinter()
        {
            // The count before printing lets the wait below tell the new printout apart.
            int printed = Files(Host.Printer, "*.pdf");
            app.Tap("btnPrint");

            app.WaitFor(() => Files(Host.Printer, "*.pdf") > printed, 30);
            string[] pages = Session.PdfPages(Directory.GetFiles(Host.Printer, "*.pdf", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTime).Last());
            // The printout is exactly one page carrying the id and the patient's name in "last,
            // first" form.
            Assert.Single(pages);
            Assert.Contains("ID: P-1", pages[0]);
            Assert.Contains("Rossi, Anna", pages[0]);
        }

        [Fact]
        public void J08_ArchiveFindsOpensAndPrintsAnExam()
        {
            app.Tap("btnExit");
            app.Tap("btnYes");
            WaitForHome();
            // After exit and Yes, the main screen carries an empty patient id.
            Assert.Equal(string.Empty, app.Main(() => app.Activity.DatabaseExam.PatientId));

            app.Tap("btnExam");
            Assert.Equal(SCREEN.ARCHIVE, Screen);
            app.Type("mySearch", "rossi");
            // The lower-case search must narrow the list to a single exam.
            Assert.Single(app.Main(() => ((ListView)app.Find("myDataGrid")).ItemsSource.Cast<object>().ToList()));
            app.Tap("myDataGrid");
            app.Tap("myDataGrid");
            // Selecting and then opening the row brings its exam onto the acquired screen.
            app.WaitFor(() => SettingsCore.Screen == SCREEN.ACQUIRED, 20);
            Assert.Equal("P-1", app.Main(() => app.Activity.DatabaseExam.PatientId));

            app.Tap("btnExit");
            app.WaitFor(() => SettingsCore.Screen == SCREEN.ARCHIVE, 10);
            // Emptying the printer folder lets the wait below start from zero; Files copes with
            // the folder being gone.
            Directory.Delete(Host.Printer, true);
            // A single tap only selects the row; printing then runs straight from the archive.
            app.Tap("myDataGrid");
            app.Tap("btnPrint");
            app.WaitFor(() => Files(Host.Printer, "*.pdf") > 0, 30);
        }

        [Fact]
        public void J08a_LinkSendsTheSelectedExamToThePlugin()
        {
            // Starts on the archive that J08 left, with its exam still selected.
            Assert.Equal(SCREEN.ARCHIVE, Screen);
            app.Tap("btnLink");

            // The Session's local worklist server writes what it receives into the Uploads folder.
            app.WaitFor(() => Files(app.Uploads, "*") > 0, 30);
        }

        [Fact]
        public void J09_EmailPutsTheReportOfTheSelectedExamIntoTheOutbox()
        {
            Assert.Equal(SCREEN.ARCHIVE, Screen);
            app.Tap("btnMail");

            app.WaitFor(() => Files(Host.Outbox, "*.pdf") > 0, 30);
        }

        [Fact]
        public void J10_ArchiveDeletesTheSelectedExam()
        {
            // The delete is checked right after the answer, so it must take effect before the tap
            // returns.
            int exams = DatabaseHelper.Count("EXAM");
            app.Tap("btnDelete");
            Assert.Equal(SCREEN.DIALOG, Screen);
            app.Tap("btnYes");

            Assert.Equal(exams - 1, DatabaseHelper.Count("EXAM"));
            // After the delete the archive stays open.
            Assert.Equal(SCREEN.ARCHIVE, Screen);
            app.Tap("btnExit");
        }

        [Fact]
        public void J10a_LinkAllAsksAndSendsWhatIsStillToSend()
        {
            // Starts from home, because J10 ended with an exit.
            StartAtHome();
            app.Tap("btnExam");
            app.Tap("btnLinkAll");
            Assert.Equal(SCREEN.DIALOG, Screen);
            app.Tap("btnYes");

            Assert.Equal(SCREEN.ARCHIVE, Screen);
            // Looked up through the app's localizer, like every other message this class waits
            // for.
            app.WaitFor(() => app.Shown().Contains(Cyrinor.Localization.ResourceLocalizer.LocalizeString("touchplugmanager.nothing_to_trasmit")), 20);
            app.Tap("btnExit");
        }

        [Fact]
        public void J10b_WorkingListIsFetchedAndAnItemTakenOrDeleted()
        {
            StartAtHome();
            app.Tap("btnWorkingList");
            Assert.Equal(SCREEN.WORKING_LIST, Screen);
            // The worklist is fetched again and shows its two rows.
            app.WaitFor(() => ((ListView)app.Find("myDataGrid")).ItemsSource?.Cast<object>().Count() == 2, 30);

            app.Tap("myDataGrid");
            app.Tap("btnDelete");
            app.Tap("btnYes");
            // Deleting the selected item leaves one row.
            app.WaitFor(() => ((ListView)app.Find("myDataGrid")).ItemsSource?.Cast<object>().Count() == 1, 10);

            app.Tap("myDataGrid");
            app.Tap("myDataGrid");
            app.WaitFor(() => SettingsCore.Screen == SCREEN.UPDATE, 10);
            // The opened item's id is filled in and cannot be edited.
            Assert.False(string.IsNullOrEmpty(((Entry)app.Find("txtPatientId")).Text));
            Assert.True(((Entry)app.Find("txtPatientId")).IsReadOnly);
            app.Tap("btnExit");
            WaitForHome();
        }

        [Fact]
        public void J11_RealtimePrintSavesTheSpanBetweenTwoPresses()
        {
            StartAtHome();
            // the span starts 5 s into the recording
            app.WaitFor(() => app.Activity.BufSampleACHP.Count > 2500, 10);
            int pdfs = Files(SettingsCore.PathPdf, "*.pdf");
            // Wall-clock times around the presses bound the times printed on the page.
            TimeSpan first = DateTime.Now.TimeOfDay;
            app.Tap("btnPrintRealtime");
            // The presses are three seconds apart.
            Thread.Sleep(3000);
            app.Tap("btnPrintRealtime");
            TimeSpan second = DateTime.Now.TimeOfDay;

            string[] pages = NewReportPages(SettingsCore.PathPdf, pdfs);
            Assert.Single(pages);
            Assert.Contains("Rossi, Anna", pages[0]);
            Assert.Contains("P-1", pages[0]);
            // the span is padded to one 10-s record: its page runs from the first press past the second
            var span = System.Text.RegularExpressions.Regex.Match(pages[0], @"(\d\d:\d\d:\d\d)-(\d\d:\d\d:\d\d)");
            // For example, with the presses at 10:00:00 and 10:00:03, the start must fall between
            // 09:59:58 and 10:00:00.
            Assert.InRange(TimeSpan.Parse(span.Groups[1].Value), first - TimeSpan.FromSeconds(2), first);
            // With the same presses, the end must fall between 10:00:03 and 10:00:11.
            Assert.InRange(TimeSpan.Parse(span.Groups[2].Value), second, first + TimeSpan.FromSeconds(11));
        }

        [Fact]
        public void J12_ReviewSavesTheChosenSegment()
        {
            StartAtHome();
            // More than 30 s recorded, so a 20-30 s segment exists to choose.
            app.WaitFor(() => ((Xamarin.Forms.Button)app.Find("btnRev")).IsEnabled && app.Activity.BufSampleACHP.Count > 3 * SettingsCore.SampleIn10Seconds, 60);
            app.Tap("btnRev");
            Assert.Equal(SCREEN.REVISION, Screen);
            // A touch 10 s into the recording puts the thumbs on 10-20 s; each dragged on by 10 s, they mark 20-30 s.
            string tenSeconds = app.Main(() => app.Activity.ProgressBar.PxFor10Seconds).ToString(CultureInfo.InvariantCulture);
            app.Run("touch myProgressBar " + tenSeconds + " 10");
            // A start above zero shows the touch has placed the thumbs.
            app.WaitFor(() => app.Activity.ProgressBar.ReviewPixelRange.FromPx > 0, 10);
            app.Run("drag RIGHT " + tenSeconds);
            app.Run("drag LEFT " + tenSeconds);
            // Taken before the save, so its length is the "before" count.
            string[] pdfs = Directory.GetFiles(SettingsCore.PathPdf, "*.pdf");
            app.Tap("btnSaveRevision");

            string page = NewReportPages(SettingsCore.PathPdf, pdfs.Length)[0];
            // The start time printed on the page, in whole seconds.
            TimeSpan from = TimeSpan.Parse(Regex.Match(page, @"(\d\d:\d\d:\d\d)-\d\d:\d\d:\d\d").Groups[1].Value, CultureInfo.InvariantCulture);
            // the page shows whole seconds, so the start of the recording is taken in whole seconds too
            TimeSpan start = app.Main(() => app.Activity.DatabaseExam.TimeOfAcquisition).TimeOfDay;
            // For example, a recording started at 10:00:05.7 counts as 10:00:05, and a page
            // starting at 10:00:25 gives 20; the range allows one second either way.
            Assert.InRange((from - TimeSpan.FromSeconds(Math.Floor(start.TotalSeconds))).TotalSeconds, 19, 21);
            app.Tap("btnExit");
            // Leaving the revision screen asks a question first; No returns to the main screen.
            Assert.Equal(SCREEN.LOCK_IDLE, Screen);
            app.Tap("btnNo");
            WaitForHome();
        }

        [Fact]
        public void J12a_ArchiveSearchedWhileSendingShowsTheExamAsSent()
        {
            // Creates a second patient and exam so that searching for that patient finds exactly
            // one exam.
            StartAtHome();
            app.Tap("btnId");
            app.Tap("btnNew");
            app.Type("txtPatientId", "P-2");
            app.Type("txtFirstname", "Luca");
            app.Type("txtLastname", "Verdi");
            app.Main(() => ((viwPicker)app.Find("rdoGender")).SelectedIndex = 1);
            app.Type("dteBirthDate", "1960-01-02");
            app.Tap("btnOk");
            WaitForHome();
            int exams = DatabaseHelper.Count("EXAM");
            app.Tap("btnAuto");
            app.WaitFor(() => SettingsCore.Screen == SCREEN.ACQUIRED && DatabaseHelper.Count("EXAM") == exams + 1, 40);
            app.Tap("btnExit");
            // Answered No here, unlike J08's Yes.
            app.Tap("btnNo");
            WaitForHome();

            app.Tap("btnExam");
            app.Type("mySearch", "verdi");
            app.Tap("myDataGrid");
            app.Tap("btnLink");

            ListView list = (ListView)app.Find("myDataGrid");
            // The list is fetched once, but its items are read again on every check, so the row
            // must show as sent without the archive being reopened.
            app.WaitFor(() => list.ItemsSource.Cast<Exam>().Single().Trasmitted == Enumeration.TRASMITTED.Yes, 30);
            app.Tap("btnExit");
        }

        [Fact]
        public void J13_SettingsOpenBehindThePinAndAreKeptForTheNextStart()
        {
            StartAtHome();
            app.Tap("btnSettings");
            Assert.Equal(SCREEN.SETTINGS, Screen);
            app.Tap("btnEcg");
            // No untranslated enumeration key may appear on the ECG settings page.
            Assert.DoesNotContain("enumeration.", app.Shown());
            app.Tap("btnRealtime");
            app.Type("pickGain", "20 mm/mV");
            app.Tap("btnSecurity");
            // Switching security on requires the PIN to be typed twice.
            app.Toggle("slideSecurity");
            app.Type("txtPin", "1234");
            app.Type("txtPinRepeat", "1234");
            app.Tap("btnSaveSettings");
            app.Tap("btnExit");
            WaitForHome();

            app.Tap("btnSettings");
            // With security on, settings first ask for the PIN; a wrong one keeps the dialog open.
            Assert.Equal(SCREEN.DIALOG, Screen);
            app.Type("txtPin", "0000");
            app.Tap("btnYes");
            Assert.Equal(SCREEN.DIALOG, Screen);
            app.Type("txtPin", "1234");
            app.Tap("btnYes");
            Assert.Equal(SCREEN.SETTINGS, Screen);

            // Overwrites the values in memory, so the load below proves they come back from the
            // saved preferences.
            app.Main(() => { SettingsCore.Security = false; SettingsCore.Pin = string.Empty; SettingsCore.Gain = 10; });
            // Waits up to 10 s for the load to finish.
            Assert.True(app.Main(() => SettingsCore.LoadAsync(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Application.Context), app.Activity.Assets)).Wait(10000));
            Assert.True(SettingsCore.Security);
            Assert.Equal("1234", SettingsCore.Pin);
            Assert.Equal(20, SettingsCore.Gain);
            // The plug-in choices set by the Session must survive this save.
            Assert.Equal(Session.WEB_APP, SettingsCore.TouchPlugGet);
            Assert.Equal(Session.WEB_APP, SettingsCore.TouchPlugSend);
            app.Tap("btnExit");
            WaitForHome();
        }

        [Fact]
        public void J13a_PluginPasswordTypedInTheSettingsIsSavedAfterAPluginJob()
        {
            StartAtHome();
            app.Tap("btnSettings");
            app.Type("txtPin", "1234");
            app.Tap("btnYes");
            app.Tap("btnConnectivity");
            // The plug-in is chosen by its description, as the picker lists it.
            app.Type("pickPluginConfiguration", app.Main(() => MainFormView.myTouchPlugins.Single(p => p.Name == Session.WEB_APP).Description));
            app.Type("txtPassword", "corrected");
            // What the plug-in worker does after each job.
            app.Main(() => app.Activity.RefreshPluginSettings());
            app.Tap("btnSaveSettings");

            // The stored settings are keyed by the plug-in name plus ".Password", matching the
            // layout the Session wrote.
            Assert.Equal("corrected", app.Main(() => SettingsCore.TouchPlugSettings[Session.WEB_APP + ".Password"]));
            app.Tap("btnExit");
            WaitForHome();
        }

        [Fact]
        public void J13b_EmptyOutputPathsAreSavedAsTheDocumentsFolders()
        {
            StartAtHome();
            app.Tap("btnSettings");
            app.Type("txtPin", "1234");
            app.Tap("btnYes");
            app.Tap("btnOther");
            app.Type("txtPathScp", "");
            app.Type("txtPathPdf", "");
            app.Tap("btnSaveSettings");

            // Emptied paths are saved as folders under the host's storage rather than as empty
            // strings.
            Assert.StartsWith(Host.Storage, app.Main(() => SettingsCore.PathScp));
            Assert.StartsWith(Host.Storage, app.Main(() => SettingsCore.PathPdf));
            app.Tap("btnExit");
            WaitForHome();
        }

        [Fact]
        public void J13c_RunThatFindsNoDisplayEndsAndTheLiveEcgStartsAgain()
        {
            StartAtHome();
            app.Main(() =>
            {
                // On the main thread, stops the run, shrinks the display to zero size and starts
                // again, so the new run finds no display.
                app.Activity.Stop(false, false);
                app.Activity.DisplayEcg.Layout(new Rectangle(0, 0, 0, 0));
                app.Activity.Start(false);
            });

            // The run gives up on the display after 4 s; the main screen starts the live ECG again.
            Thread.Sleep(5000);
            WaitForHome();
            // The live buffer must grow again after the restart.
            int samples = app.Main(() => app.Activity.BufSampleACHP.Count);
            app.WaitFor(() => app.Activity.BufSampleACHP.Count > samples, 10);
        }

        [Fact]
        public void J13d_SettingsSelectTheStoredPluginWhoseDescriptionHasNoTranslation()
        {
            StartAtHome();
            // A temporary copy of the language file with every description entry removed, so
            // plug-in descriptions have no translation.
            string own = app.Main(() => Cyrinor.Localization.ResourceLocalizer.ResourcePath), dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllLines(Path.Combine(dir, "LanguageFile.xml"), File.ReadAllLines(Path.Combine(own, "LanguageFile.xml")).Where(l => !l.Contains(".description\"")));
            // The app is switched to the stripped file; the finally block restores the original so
            // later tests use the full translations.
            app.Main(() => Cyrinor.Localization.ResourceLocalizer.ResourcePath = dir);
            try
            {
                app.Tap("btnSettings");
                app.Type("txtPin", "1234");
                app.Tap("btnYes");
                app.Tap("btnConnectivity");
                string description = app.Main(() => MainFormView.myTouchPlugins.Single(p => p.Name == Session.WEB_APP).Description);
                // Both pickers must still select the stored plug-in, shown by its raw description.
                Assert.Equal(description, app.Main(() => PageSettingsView.pickTouchPlugGet.SelectedValue));
                Assert.Equal(description, app.Main(() => PageSettingsView.pickTouchPlugSend.SelectedValue));
                app.Tap("btnExit");
            }
            finally
            {
                app.Main(() => Cyrinor.Localization.ResourceLocalizer.ResourcePath = own);
            }
            WaitForHome();
        }

        [Fact]
        public void J99_QuitReturnsTheScpAndThePdfToTheCaller()
        {
            StartAtHome();
            app.Tap("btnExit");
            app.Tap("btnYes");

            // Broadcasts is filled from the host's handler under the same lock, so the list is
            // read only while holding it.
            app.WaitFor(() => { lock (app.Broadcasts) return app.Broadcasts.Count == 2; }, 30);
            lock (app.Broadcasts)
            {
                // The SCP file comes first and the PDF second, each with a non-empty payload.
                Assert.Equal("SCP", app.Broadcasts[0].Extras.GetString("FILE_EXT"));
                Assert.True(((byte[])app.Broadcasts[0].Extras.Get("PAYLOAD")).Length > 0);
                Assert.Equal("PDF", app.Broadcasts[1].Extras.GetString("FILE_EXT"));
                Assert.True(((byte[])app.Broadcasts[1].Extras.Get("PAYLOAD")).Length > 0);
            }
        }
    }
}
