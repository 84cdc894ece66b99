/*
 * Holds the main Android activity's shared static state and its start-up and control helpers.
 * OnCreate subscribes to orientation messages, measures the screen, loads settings and the Forms
 * app, scales the grid rows and columns, and builds the page views; most other methods reach those
 * views through the static fields. Plugin results flow back through ReturnPlugin, which acts
 * according to SettingsCore.Screen, while ShowPopUp queues messages and drives a two-second popup
 * tick. StopProgressSave and StopProgressPlugin shut down their worker threads by setting Stop,
 * signalling a wait handle and polling for up to about sixteen seconds. Work coming from other
 * threads is moved to the UI thread through LaunchOnMainThread.
 */
namespace Cyrinor.views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Linq;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Content.Res;
    using Android.OS;
    using Xamarin.Essentials;
    using NLog;
    using System.Threading;
    using Xamarin.Forms;
    using Cyrinor.HDplus.Manager;
    using Cyrinor.HDplus.Manager.Sample;
    using Cyrinor.plugin;
    using SettingsDB = plugin.SETTINGS;
    using Cyrinor.controls;
    using Cyrinor.database;

    public partial class MainFormView : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Set to the running activity in OnCreate before LoadApplication, so static code can reach
        /// it once the Forms app is loaded.
        /// </summary>
        private static MainFormView myMainForm = null;

        /// <summary>
        /// Page views shared by every method through static fields; OnCreate assigns nine of them
        /// (patient, button, center, bottom, top, acquired, registry, dialog, popup), and any it
        /// does not assign stays null until set.
        /// </summary>
        private static PagePatientView myPatient = null;
        private static PageBottomView myBottom = null;
        private static PageButtonView myButton = null;
        private static PageCenterView myCenter = null;
        private static PageSettingsView mySetting = null;
        private static PagePatientRegistryView myPatientRegistry = null;
        private static PageTopView myTop = null;
        private static PagePopUpView myPopUp = null;
        private static PageAcquiredView myAcquired = null;
        private static PageDialogView myDialog = null;
        private static PageArchiveView myArchive = null;
        private static PageWorkingListView myWorkingList = null;
        private static PageSecurityView mySecurity = null;
        private static PageBootScreenView myBootScreen = null;

        /// <summary>
        /// Two named loggers: "default" for general tracing and "privacy" for a separate rule set;
        /// OnCreate redirects the target named "file" to a dated log file.
        /// </summary>
        private static NLog.Logger myLogger = NLog.LogManager.GetLogger("default");
        private static NLog.Logger myLoggerPrivacy = NLog.LogManager.GetLogger("privacy");

        private static Cyrinor.sound.Beep soundPlayer = new Cyrinor.sound.Beep();

        private static Queue<RawSample> bufRawSamples = new();
        private static List<Campione> bufSamplesACHP = new();
        private static List<Campione> bufSamplesACHP10s = new();
        private static ObservableCollection<IExam> listExams = null;
        private static Exam myDatabaseExam = null;
        /// <summary>
        /// Readable from outside the class but only this class can replace it.
        /// </summary>
        public static Exam myDatabaseExamLast { get; private set; } = null;
        private static Master myMaster = new Master();
        private static Cyrinor.uicontrols.viwDisplayECGsingle myDisplay = null;

        /// <summary>
        /// Holds the repeating popup tick started by ShowPopUp; it is replaced each time a new
        /// interval is started.
        /// </summary>
        private static Task _taskPopUpAction = null;

        private static List<string> myBluetoothDevices = new();

        /// <summary>
        /// Plugins that SetSETTINGSPlugin pushes connectivity, cart and department settings into.
        /// </summary>
        public static List<ITouchPlug> myTouchPlugins = new();

        /// <summary>
        /// Stops the save worker in two timed phases, each up to 8000 ms in 100 ms steps, then
        /// clears the worker, its thread and its wait handle so a later save starts fresh.
        /// </summary>
        private void StopProgressSave()
        {
            myLogger.Debug("BEGIN");
            int iMilliSecondToWait = 0;
            bool lStop = false;

            // Nothing to stop if either the worker object or its thread was never created; the
            // method returns before touching Stop.
            if (progressSave == null)
            {
                myLogger.Debug("END");
                return;
            }
            else
            {
                if (threadProgressSave == null)
                {
                    myLogger.Debug("END");
                    return;
                }
            }


            // Stop is raised first; the wait handle is then signalled on each pass so a worker
            // blocked on it wakes up and can see the flag.
            progressSave.Stop = true;
            if (threadProgressSave != null)
            {
                // Phase one: 80 passes of 100 ms reach the 8000 ms limit, after which lStop is set
                // and the loop is left with the thread still running.
                while (threadProgressSave.ThreadState != ThreadState.Stopped)
                {
                    if (waitHandleProgressSave != null)
                        waitHandleProgressSave.Set();
                    iMilliSecondToWait += 100;
                    myLogger.Trace("threadProgressSave.Set()");
                    System.Threading.Thread.Sleep(100);

                    if (iMilliSecondToWait >= 8000)
                    {
                        lStop = true;
                        myLogger.Warn("iMilliSecondToWait >= Settings.STOP_WAIT_MILLISECONDS:ThreadState.Stopped");
                        break;
                    }
                }
            }

            // The counter is reset so phase two gets its own 8000 ms; if phase one already timed
            // out, lStop makes phase two end after one inner wait.
            iMilliSecondToWait = 0;
            myLogger.Trace("threadProgressSave.ThreadState:" + threadProgressSave.ThreadState.ToString());

            // Phase two waits for the worker to report StopReally, which is the signal the
            // Interrupt below checks before disturbing the thread.
            while (threadProgressSave.ThreadState != ThreadState.Stopped)
            {
                while (progressSave.StopReally == false)
                {
                    iMilliSecondToWait += 100;
                    myLogger.Trace("progressSave.StopReally == false");
                    System.Threading.Thread.Sleep(100);
                    if (iMilliSecondToWait >= 8000)
                    {
                        lStop = true;
                        myLogger.Warn("iMilliSecondToWait >= Settings.STOP_WAIT_MILLISECONDS:ThreadState.Stopped");
                        break;
                    }
                }

                if (lStop)
                    break;
            }


            // Interrupt is used only when the timeout was hit and the worker never
            // reported StopReally; a worker that stopped on its own is not disturbed.
            if (threadProgressSave != null && progressSave.StopReally == false)
                if (lStop == true)
                    threadProgressSave.Interrupt();

            // All three references are cleared even after a timeout, so the next save never reuses
            // a worker that was asked to stop.
            threadProgressSave = null;
            progressSave = null;
            waitHandleProgressSave = null;
            myLogger.Debug("END");
        }

        /// <summary>
        /// Same two-phase shutdown as StopProgressSave, applied to the plugin worker, its thread
        /// and its wait handle.
        /// </summary>
        private void StopProgressPlugin()
        {
            myLogger.Debug("BEGIN");
            int iMilliSecondToWait = 0;
            bool lStop = false;
            if (progressPlugin == null)
            {
                myLogger.Debug("END");
                return;
            }

            if (threadProgressPlugin == null)
            {
                myLogger.Debug("END");
                return;
            }

            // Raising Stop and then repeatedly setting the wait handle lets a worker that is
            // blocked waiting for work notice the request within one 100 ms pass.
            progressPlugin.Stop = true;
            if (threadProgressPlugin != null)
            {
                while (threadProgressPlugin.ThreadState != ThreadState.Stopped)
                {
                    if (waitHandleProgressPlugin != null)
                        waitHandleProgressPlugin.Set();
                    iMilliSecondToWait += 100;
                    myLogger.Trace("threadProgressPlugin.Set()");
                    System.Threading.Thread.Sleep(100);

                    if (iMilliSecondToWait >= 8000)
                    {
                        lStop = true;
                        myLogger.Warn("iMilliSecondToWait >= Settings.STOP_WAIT_MILLISECONDS:ThreadState.Stopped");
                        break;
                    }
                }
            }

            iMilliSecondToWait = 0;
            myLogger.Trace("threadProgressPlugin.ThreadState:" + threadProgressPlugin.ThreadState.ToString());

            // Phase two polls StopReally for up to another 8000 ms; in the worst case the whole
            // shutdown blocks the calling thread for about sixteen seconds.
            while (threadProgressPlugin.ThreadState != ThreadState.Stopped)
            {
                while (progressPlugin.StopReally == false)
                {
                    iMilliSecondToWait += 100;
                    myLogger.Trace("progressPlugin.StopReally == false");
                    System.Threading.Thread.Sleep(100);
                    if (iMilliSecondToWait >= 8000)
                    {
                        lStop = true;
                        myLogger.Warn("iMilliSecondToWait >= Settings.STOP_WAIT_MILLISECONDS:ThreadState.StopReally");
                        break;
                    }
                }

                if (lStop)
                    break;
            }


            // Unlike the save version, this check also requires progressPlugin to be non-null
            // before reading StopReally.
            if (threadProgressPlugin != null && progressPlugin != null && progressPlugin.StopReally == false)
                if (lStop == true)
                    threadProgressPlugin.Interrupt();

            threadProgressPlugin = null;
            progressPlugin = null;
            waitHandleProgressPlugin = null;
            myLogger.Debug("END");
        }

        /// <summary>
        /// Runs as async void, so if LoadAsync does not finish at once, control returns to Android
        /// at that await and the remaining steps run later on the captured context.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // The acquisition control switches screen orientation by sending these three messages;
            // subscribing first means the handlers exist before any page is built.
            Xamarin.Forms.MessagingCenter.Subscribe<Cyrinor.controls.cntAcquired>(this, "Landscape", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            });

            Xamarin.Forms.MessagingCenter.Subscribe<Cyrinor.controls.cntAcquired>(this, "Portrait", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            });

            Xamarin.Forms.MessagingCenter.Subscribe<Cyrinor.controls.cntAcquired>(this, "Sensor", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Sensor;
            });

            Utilities.Metrics = Resources.DisplayMetrics;
            // From API 30 the window bounds are read, and WidthPixels gets the bounds' height in
            // portrait and their width otherwise; for example, 1080x2400 portrait bounds give
            // WidthPixels 2400 and HeightPixels 1080.
            if((int) Build.VERSION.SdkInt>=30)
            { 
                var metrics1 = WindowManager.CurrentWindowMetrics.Bounds;
                var orientation = Resources.Configuration.Orientation;
                bool isPortrait = true;
                if (orientation != Orientation.Portrait)
                    isPortrait = false;
                if (isPortrait)
                {
                    Utilities.Metrics.WidthPixels = metrics1.Height();
                    Utilities.Metrics.HeightPixels = metrics1.Width();
                }
                else
                {
                    Utilities.Metrics.WidthPixels = metrics1.Width();
                    Utilities.Metrics.HeightPixels = metrics1.Height();
                }
            }
            Utilities.SmallestWidthDp = Resources.Configuration.SmallestScreenWidthDp;
            // Screen metrics are stored before base.OnCreate so that code run during Forms
            // start-up can read them.
            base.OnCreate(savedInstanceState);

            Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            myMainForm = this;

            Cyrinor.Forms.App f = new();
            LoadApplication(f);

            // First throws if no NLog target is named "file"; the ${shortdate} layout makes NLog
            // write one log file per day in the checked debug directory.
            var target = (NLog.Targets.FileTarget)myLogger.Factory.Configuration.AllTargets.First(a => a.Name == "file");
            string sDirPath = "log";
            SettingsCore.CheckPath(ref sDirPath, Enumeration.PATH_TYPE_OUTPUT.DEBUG_DIR);
            target.FileName = sDirPath + "${shortdate}.log";

            // Settings are loaded from the default shared preferences and the app assets before
            // the window flags and layout values that follow are applied.
            await SettingsCore.LoadAsync(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this), Assets);

            // These flags turn the screen on and keep it on, and show the activity over the lock
            // screen.
            Window.AddFlags(Android.Views.WindowManagerFlags.TurnScreenOn);
            Window.AddFlags(Android.Views.WindowManagerFlags.ShowWhenLocked);
            Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
            Window.AddFlags(Android.Views.WindowManagerFlags.DismissKeyguard);

            Window.SetFlags(Android.Views.WindowManagerFlags.HardwareAccelerated, Android.Views.WindowManagerFlags.HardwareAccelerated);

            Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);

            // The wake lock is created only once and kept in its field, so recreating the activity
            // does not make a second one.
            if (_wakeLock == null)
            {
                var powerManager = (PowerManager)GetSystemService(Context.PowerService);
                _wakeLock = powerManager.NewWakeLock(WakeLockFlags.ScreenDim, "touchECG");
            }


            // Frames and the grid are taken from the loaded Forms app's main page; everything
            // below that changes layout uses them.
            frmTop = f.main.frmTop;
            frmCenter = f.main.frmCenter;
            frmBottom = f.main.frmBottom;
            frmRight = f.main.frmRight;
            frmPopUp = f.main.frmPopUp;
            myGrid = f.main.myGrid;

            double c = 0;
            // Column 1's width is divided by the scale factor; for example, 300 with a factor of 2
            // becomes 150.
            c = myGrid.ColumnDefinitions[1].Width.Value / Utilities.ScaleFactor;
            myGrid.ColumnDefinitions[1].Width = new GridLength(c);

            TOP_NORMAL_HEIGHT = (int)(TOP_NORMAL_HEIGHT / Utilities.ScaleFactor);

            BOTTOM_NORMAL_HEIGHT = (ushort)(BOTTOM_NORMAL_HEIGHT / Utilities.ScaleFactor);
            
            // Screens under 7 inches get a fixed top acquisition height of 52 before scaling, and
            // all three heights are trimmed further; for example, a factor of 2 gives 52/2 = 26,
            // then 16, and the maximum becomes 216.
            if (Utilities.ScreenDiagonal < 7)
            {
                TOP_ACQUIRED_HEIGHT = (int)(52 / Utilities.ScaleFactor);
                BOTTOM_NORMAL_HEIGHT = (ushort)(BOTTOM_NORMAL_HEIGHT - 20);
                TOP_NORMAL_HEIGHT = TOP_NORMAL_HEIGHT - 10;
                TOP_ACQUIRED_HEIGHT = TOP_ACQUIRED_HEIGHT - 10;
            }
            else
                TOP_ACQUIRED_HEIGHT = (int)(TOP_ACQUIRED_HEIGHT / Utilities.ScaleFactor);

            // The maximum acquisition top height is always 200 units above the computed height.
            TOP_ACQUIRED_HEIGHT_MAX = TOP_ACQUIRED_HEIGHT + 200;

            c = TOP_NORMAL_HEIGHT;
            // Row 0 takes the scaled top height and row 2 the scaled bottom height, so these rows
            // match the constants other code reads.
            myGrid.RowDefinitions[0].Height = new GridLength(c);
            myGrid.RowDefinitions[2].Height = new GridLength(BOTTOM_NORMAL_HEIGHT);

            // Each page view wraps a newly built control; Initilization runs only after all nine
            // exist.
            myPatient = new(new Cyrinor.controls.cntPatient());
            myButton = new(new Cyrinor.controls.cntButton());
            myCenter = new(new Cyrinor.controls.cntCenter());
            myBottom = new(new Cyrinor.controls.cntBottom());
            myTop = new(new Cyrinor.controls.cntTop());
            myAcquired = new(new Cyrinor.controls.cntAcquired());
            myPatientRegistry = new(new Cyrinor.controls.cntPatientRegistry());
            myDialog = new(new Cyrinor.controls.cntDialog());
            myPopUp = new(new Cyrinor.controls.cntPopUp());

            Initilization();
        }

        #region TASK
        /// <summary>
        /// WaitUntil calls the predicate, then waits the given number of milliseconds (50 by
        /// default) between later checks. It has no timeout, so it completes only once the
        /// predicate returns true.
        /// </summary>
        public static class TaskUtils
        {
            public static async Task WaitUntil(Func<bool> predicate, int sleep = 50)
            {
                while (!predicate())
                    await Task.Delay(sleep);
            }
        }

        #endregion


        /// <summary>
        /// FULL only shows a confirmation popup. OVERLIMIT shows an error popup and passes
        /// DatabaseHelper.Delete the number of EXAM rows above 950; for example, 1000 rows gives
        /// 50. Any other result does nothing.
        /// </summary>
        public void CheckDatabaseIsFull()
        {
            DatabaseHelper.DB_LIMIT dbLimit = DatabaseHelper.IsFull();
            string sMessage = string.Empty;
            switch (dbLimit)
            {
                case DatabaseHelper.DB_LIMIT.FULL:
                    // The popup text key is built from the enum name in lower case, so each
                    // handled value needs a matching "database.<name>" resource.
                    sMessage = Cyrinor.Localization.ResourceLocalizer.LocalizeString("database." + dbLimit.ToString().ToLowerInvariant());
                    ShowPopUp(Enumeration.LOG_LEVEL.CONFIRM, sMessage, true, false);
                    myLogger.Warn(dbLimit.ToString());
                    break;
                case DatabaseHelper.DB_LIMIT.OVERLIMIT:
                    sMessage = Cyrinor.Localization.ResourceLocalizer.LocalizeString("database." + dbLimit.ToString().ToLowerInvariant());
                    ShowPopUp(Enumeration.LOG_LEVEL.ERROR, sMessage, true, false);
                    myLogger.Warn(dbLimit.ToString());
                    int iCount = DatabaseHelper.Count("EXAM") - 950;
                    DatabaseHelper.Delete(iCount);
                    myLogger.Info("database.DatabaseHelper.Delete:" + iCount.ToString());
                    break;
            }
        }

        /// <summary>
        /// Both counter setters do nothing until OnCreate has built myPatient, and they marshal the
        /// update to the UI thread so callers on worker threads are allowed.
        /// </summary>
        public void PrintCounter(short counter)
        {
            if (myPatient != null)
            {
                LaunchOnMainThread(() => { myPatient.PrintCounter(counter); });
            }
        }

        public void LinkCounter(short counter)
        {
            if (myPatient != null)
            {
                LaunchOnMainThread(() => { myPatient.LinkCounter = counter; });
            }
        }


        public void ShowPopUp(Enumeration.LOG_LEVEL type, string message)
        {
            ShowPopUp(type, message, true, false);
        }

        /// <summary>
        /// The popup view is created on first use if OnCreate has not built it yet. Messages that
        /// do not hide automatically have their tokens kept in _tokenPopUpRemove so they can be
        /// removed later.
        /// </summary>
        public void ShowPopUp(Enumeration.LOG_LEVEL type, string message, bool autoHide, bool confirm = false)
        {
            if (myPopUp == null)
            {
                myPopUp = new(new Cyrinor.controls.cntPopUp());
            }

            string tokenPop = myPopUp.SetMessage(type, message, autoHide, confirm);
            if (!autoHide)
            {
                _tokenPopUpRemove.Add(tokenPop);
            }

            // A tick is started only when TaskRepeat reports Stop. A persistent message is shown
            // at once, directly on the main thread or through RunOnUiThread from other threads,
            // and then every two seconds until _tokenPopUp is cancelled.
            if (TaskRepeat.Stop)
            {
                if (!autoHide)
                {
                    if (SettingsCore.MainThreadId != Thread.CurrentThread.ManagedThreadId)
                    {
                        LaunchOnMainThread(() => TICKPOPUPEvent(null, null));
                    }
                    else
                        TICKPOPUPEvent(null, null);
                }
                _taskPopUpAction = TaskRepeat.Interval(new TimeSpan(0, 0, 2), () =>
                {
                    LaunchOnMainThread(() => TICKPOPUPEvent(null, null));
                    return;
                }, _tokenPopUp.Token);
            }
        }

        /// <summary>
        /// Copies connectivity and interpretation to the current exam, so myDatabaseExam must
        /// already be set.
        /// </summary>
        public void SetSETTINGSPlugin()
        {

            myDatabaseExam.Connectivity = SettingsCore.Connectivity;
            myDatabaseExam.Interpretation = SettingsCore.InterpretationType;


            foreach (ITouchPlug t in myTouchPlugins)
            {
                SettingsDB.CONNECTIVITY conn = SettingsDB.CONNECTIVITY.NONE;
                // Connectivity is matched by enum member name between SettingsCore and the plugin
                // settings, so both enums need the same names for the value to carry over.
                Enum.TryParse(SettingsCore.Connectivity.ToString(), out conn);
                SettingsDB s1 = t.Settings;
                s1.Connectivity = conn;
                s1.Cart = SettingsCore.Cart;
                s1.DepartmentIdList = SettingsCore.DepartmentIdList;
                // The settings object read from the plugin is edited and then assigned back
                // through the Settings property so the plugin receives the changes.
                t.Settings = s1;
            }
        }

        /// <summary>
        /// What a plugin's returned exams do depends on the current screen: they may trigger a
        /// quit, be adopted as the current exam, or cause a list to reload. Screens not listed here
        /// ignore the call.
        /// </summary>
        public void ReturnPlugin(List<IExam> Exams, Enumeration.APPLICATION application)
        {

            switch (SettingsCore.Screen)
            {
                case Enumeration.SCREEN.SETTING:
                case Enumeration.SCREEN.ACQ_READY:
                    if (SettingsCore.QuitAfterSend)
                        QUITEvent(this, null);
                    break;
                case Enumeration.SCREEN.ACQ_WAIT:
                case Enumeration.SCREEN.PATIENT_REGISTRY:
                    // Only the first exam is used, and only when an application is named and the
                    // list is non-empty.
                    if (application != Enumeration.APPLICATION.NONE
                        && Exams != null && Exams.Count() != 0 && Exams[0] != null)
                    {
                        // The adopted exam is marked as neither archived nor saved, so it is
                        // handled as a new, unsaved exam; an item that is not an Exam becomes null
                        // here.
                        myDatabaseExam = Exams[0] as Exam;
                        myDatabaseExam.IsArchived = false;
                        myDatabaseExam.IsSaved = false;
                        myPatient.Exam = myDatabaseExam;
                        myPatientRegistry.Exam = myDatabaseExam;

                        ShowPopUp(Enumeration.LOG_LEVEL.INFO
                                            , Localization.ResourceLocalizer.LocalizeString("touchplugmanager.patient_acquired")
                                            , true
                                            , false);
                        // Only ACQ_STFORE goes straight on to automatic acquisition after the
                        // patient is loaded.
                        if (application == Enumeration.APPLICATION.ACQ_STFORE)
                        {
                            AUTOEvent(null, null);
                        }
                    }
                    break;
                case Enumeration.SCREEN.ARCHIVE:
                    // On the archive screen, ACQ_STFORE results and empty or null lists are
                    // ignored; otherwise the whole exam list is reloaded from the database.
                    if (application == Enumeration.APPLICATION.ACQ_STFORE
                        || application == Enumeration.APPLICATION.ACQ_STFORE_AUTOSAVE
                        || Exams == null || Exams.Count == 0)
                        break;
                    if (Exams.Count == 1 && Exams[0] != null)
                    {
                        if (myArchive.Exams.FirstOrDefault(a => a.Id == Exams[0].Id) == null)
                        {
                            myArchive.Exams = new ObservableCollection<IExam>(DatabaseHelper.SelectAll_Exams());
                        }
                        else
                        {
                            myArchive.Exams = new ObservableCollection<IExam>(DatabaseHelper.SelectAll_Exams());
                        }
                    }
                    if (Exams.Count > 1)
                    {
                        myArchive.Exams = new ObservableCollection<IExam>(DatabaseHelper.SelectAll_Exams());
                    }
                    break;
                case Enumeration.SCREEN.WORKING_LIST:
                    myWorkingList.WorkingList = DatabaseHelper.SelectAll_WorkingList();
                    break;
            }
        }


        /// <summary>
        /// Caliper points are drawn only while acquisition is ready; on any other screen the touch
        /// is ignored.
        /// </summary>
        public void Hold(System.Drawing.PointF point)
        {
            if (SettingsCore.Screen != Enumeration.SCREEN.ACQ_READY)
                return;
            myLogger.Debug("BEGIN");
            myDisplay.DrawPointCaliber(point);
            myLogger.Debug("END");
        }


        /// <summary>
        /// Callers on any thread can use this to run UI work, because Activity.RunOnUiThread queues
        /// the action on the UI thread when called from elsewhere.
        /// </summary>
        public void LaunchOnMainThread(Action action)
        {
            RunOnUiThread(action);
        }

    }
}
