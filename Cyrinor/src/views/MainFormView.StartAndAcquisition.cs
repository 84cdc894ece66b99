using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Cyrinor.controls;
using Cyrinor.database;
using Cyrinor.HDplus.Manager;
using Cyrinor.HDplus.Manager.Sample;
using Cyrinor.Localization;
using Cyrinor.plugin;
using Cyrinor.scp;
using Cyrinor.pdf;
using Xamarin.Forms;
using Point = System.Drawing.Point;

namespace Cyrinor.views
{
    /// <summary>
    /// The start of the main activity and the members the other parts of MainFormView and the
    /// workers use: the shell frames, the screens (main, auto acquisition, acquired exam, report
    /// confirmation, patient registry, review, archive, settings, quit), the acquisition threads
    /// (Heart, Filter), the recorder search, the background workers and the recorder's status.
    /// </summary>
    public partial class MainFormView : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        #region shell and sizes

        public ContentView frmTop = null;
        public ContentView frmCenter = null;
        public ContentView frmBottom = null;
        public ContentView frmRight = null;
        public ContentView frmPopUp = null;
        public Grid myGrid = null;

        private static int TOP_NORMAL_HEIGHT = 80;
        private static ushort BOTTOM_NORMAL_HEIGHT = 100;
        private static int TOP_ACQUIRED_HEIGHT = 160;
        private static int TOP_ACQUIRED_HEIGHT_MAX = 360;

        /// <summary>
        /// Longest time a multi-block save (realtime print, review segment) may take.
        /// </summary>
        public const int TIMEOUT_MAX_MS = 60000;

        private static Android.OS.PowerManager.WakeLock _wakeLock = null;

        #endregion

        #region state

        private static IHDplus hdPlus = null;
        private static Heart heart = null;
        private static Filter filter = null;
        private static Thread threadHeart = null;
        private static Thread threadFilter = null;
        private static SearchHDplus searchHDplus = null;
        private static Thread threadSearchHDplus = null;

        private static ProgressSave progressSave = null;
        private static Thread threadProgressSave = null;
        private static ProgressPlugin progressPlugin = null;
        private static Thread threadProgressPlugin = null;
        private static ProgressPrintNew progressPrint = null;
        private static Thread threadProgressPrint = null;

        public static EventWaitHandle waitHandleProgressSave = null;
        public static EventWaitHandle waitHandleProgressPlugin = null;
        public static EventWaitHandle waitHandleProgressPrint = null;
        public EventWaitHandle waitHandleFilter = new AutoResetEvent(false);

        public Android.Print.PrintManager myPrintManager = null;
        public Cyrinor.controls.viwProgressBar myProgressBar = null;

        private static readonly List<string> _tokenPopUpRemove = new List<string>();
        private static readonly CancellationTokenSource _tokenPopUp = new CancellationTokenSource();
        private static DateTime _lastBookMarkSet = DateTime.Now;
        private static Cyrinor.sound.Beep qrsPlayer = null;
        private Enumeration.DISPLAY_SELECTIONMODE _displaySelectionMode = Enumeration.DISPLAY_SELECTIONMODE.NORMAL;

        /// <summary>
        /// Set by Start: the acquisition stops by itself after the 10-s exam (Heart reads it).
        /// </summary>
        public bool automaticBool = false;

        public Queue<RawSample> BufSampleRow { get { return bufRawSamples; } }
        public List<Campione> BufSampleACHP { get { return bufSamplesACHP; } }
        public List<Campione> BufSample10s { get { return bufSamplesACHP10s; } }
        public Exam DatabaseExam { get { return myDatabaseExam; } }
        public Cyrinor.uicontrols.viwDisplayECGsingle DisplayEcg { get { return myDisplay; } }
        public Cyrinor.controls.viwProgressBar ProgressBar { get { return myProgressBar; } }
        public PageButtonView MyButton { get { return myButton; } }
        public PagePatientView MyPatient { get { return myPatient; } }
        public IHDplus HdPlus { get { return hdPlus; } set { hdPlus = value; } }
        public bool IsDEMO { get { return hdPlus != null && hdPlus.IsDemo(); } }
        public bool IsPlayAuto { get { return heart != null && heart.playAuto; } }
        public bool IsHDplusStart { get { return heart != null && !heart.StopReally; } }
        public int FilterCount { get { return filter.Count; } }
        public int FilterCountGoodSample { get { return filter.CountGoodSample; } }
        public Enumeration.HPFreq FilterHP { get { return SettingsCore.FilterHP; } }
        public Enumeration.ACFreq FilterAC { get { return SettingsCore.FilterAC; } }
        public Enumeration.LPFreq FilterMuscolar { get { return SettingsCore.FilterMuscolar; } }

        /// <summary>
        /// The point of the overview bar last shown on the display.
        /// </summary>
        public Point PointMouse { get; set; } = Point.Empty;

        public Enumeration.DISPLAY_SELECTIONMODE DisplaySelectionMode
        {
            get { return _displaySelectionMode; }
            set
            {
                _displaySelectionMode = value;
                myButton.btnCaliber_caption = value;
            }
        }

        public bool IsEnabledUI
        {
            get { return myButton.IsEnabled; }
            set
            {
                myButton.IsEnabled = value;
                if (myDisplay != null)
                {
                    myDisplay.IsEnabled = value;
                }
            }
        }

        #endregion

        #region TaskRepeat

        /// <summary>
        /// The pop-up tick: repeats an action on a pool thread at a fixed interval, waiting first,
        /// as 003's TaskRepeat does for the engine. Stop tells whether it is stopped; setting it
        /// ends the repetition.
        /// </summary>
        public static class TaskRepeat
        {
            private static CancellationTokenSource _tokenSource = null;

            public static bool Stop
            {
                get { return _tokenSource == null || _tokenSource.IsCancellationRequested; }
                set
                {
                    if (value)
                    {
                        _tokenSource?.Cancel();
                    }
                }
            }

            public static Task Interval(TimeSpan pollInterval, Action action, CancellationToken token)
            {
                CancellationTokenSource tokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
                _tokenSource = tokenSource;
                return Task.Factory.StartNew(() =>
                {
                    while (!tokenSource.Token.WaitHandle.WaitOne(pollInterval))
                    {
                        action();
                    }
                }, tokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
        }

        #endregion

        #region start

        /// <summary>
        /// Runs at the end of OnCreate: the pages not built there, the database, the exam (from the
        /// caller's bundle when there is one), the plug-ins and their worker, the save and print
        /// workers, the subscriptions of every handler, then the boot screen or the main screen.
        /// </summary>
        private void Initilization()
        {
            myLogger.Debug("BEGIN");
            SettingsCore.MainThreadId = Thread.CurrentThread.ManagedThreadId;

            mySecurity = new PageSecurityView(new cntSecurity());
            myBootScreen = new PageBootScreenView(new cntBootScreen());
            myArchive = new PageArchiveView(new cntArchive());
            myWorkingList = new PageWorkingListView(new cntWorkingList());
            frmRight.Content = myButton;

            // The leads shown until a recorder tells its channels: the 12 standard ones.
            CreateLeadFacility(12);

            // Database: made on first start, its version record checked against this software.
            DatabaseHelper.DatabasePath = SettingsCore.DatabasePath;
            DatabaseHelper.DatabaseName = SettingsCore.DatabaseName;
            if (!DatabaseHelper.Create())
            {
                myLogger.Error("DatabaseHelper.Create");
            }
            if (!DatabaseHelper.CheckMaster(myMaster))
            {
                myLogger.Info("Master:" + myMaster.VersionSoftware + "->" + SettingsCore.VersionSoftware);
                myMaster.VersionSoftware = SettingsCore.VersionSoftware;
                DatabaseHelper.Update(myMaster);
            }

            // The caller's patient, when the app was started with a bundle.
            Android.OS.Bundle bundle = Intent?.GetBundleExtra(SplashActivity.BUNDLE_NAME);
            if (bundle != null)
            {
                myDatabaseExam = SettingsCore.LoadCommandLine(bundle);
            }
            else
            {
                myDatabaseExam = ResetExam(new Exam(SettingsCore.PatientHeight, SettingsCore.PatientWeight));
            }
            myPatient.Exam = myDatabaseExam;
            myPatientRegistry.Exam = myDatabaseExam;

            // Plug-ins: loaded from the plug-in folder; RefreshPluginSettings gives them their
            // settings and starts their worker.
            try
            {
                TouchPlugManager touchPlugManager = new TouchPlugManager(SettingsCore.PathPlugins);
                myTouchPlugins.Clear();
                myTouchPlugins.AddRange(touchPlugManager.Plugins);
            }
            catch (Exception ex)
            {
                myLogger.Error(ex);
            }
            RefreshPluginSettings();

            // Background save and print workers.
            waitHandleProgressSave = new AutoResetEvent(false);
            progressSave = new ProgressSave(this, false);
            threadProgressSave = new Thread(progressSave.Start) { IsBackground = true, Name = "ProgressSave" };
            threadProgressSave.Start();

            waitHandleProgressPrint = new AutoResetEvent(false);
            progressPrint = new ProgressPrintNew(this);
            threadProgressPrint = new Thread(progressPrint.Start) { IsBackground = true, Name = "ProgressPrint" };
            threadProgressPrint.Start();
            myPrintManager = (Android.Print.PrintManager)GetSystemService(Context.PrintService);

            // Subscriptions: the status strip, the acquired exam, the lists, the settings page, the
            // pop-up and the button bar.
            PagePatientView.IDEvent += IDEvent;
            PagePatientView.SOUNDEvent += SOUNDEvent;
            PagePatientView.ALARMEvent += ALARMEvent;
            PageAcquiredView.IDEvent += IDEvent;
            PageAcquiredView.INTEREvent += INTEREvent;
            PageAcquiredView.EXPAND_IDEvent += EXPAND_IDEvent;
            PageArchiveView.ENABLEArchiveButtonEvent += ENABLEButtonArchiveEvent;
            PageArchiveView.VIEWEXAMEvent += VIEWEXAMEvent;
            PageWorkingListView.WORKINGLIST_OKEvent += WORKINGLIST_OKEvent;
            PageSettingsView.ENABLEButtonCheckLicenseEvent += ENABLEButtonCheckLicenseEvent;
            PagePopUpView.TICKPOPUP_CLOSEEvent += TICKPOPUP_CLOSEEvent;
            Cyrinor.controls.ProgressBar.CHANGE_RHYTMEvent += CHANGE_RHYTMEvent;
            Cyrinor.controls.viwProgressBar.SCROLLPOSITIONEvent += SCROLLPOSITIONEvent;
            Cyrinor.uicontrols.viwDisplayECGsingle.HOLDEvent += Hold;
            Cyrinor.uicontrols.DisplayECGsingle.PrintPageEvent += PrintPageEvent;

            PageButtonView.AUTOEvent += AUTOEvent;
            PageButtonView.FORCEEvent += FORCEEvent;
            PageButtonView.EXITAUTOEvent += EXITAUTOEvent;
            PageButtonView.IDEvent += IDEvent;
            PageButtonView.EXAMSEvent += EXAMSEvent;
            PageButtonView.WORKINGLISTEvent += WORKINGLISTEvent;
            PageButtonView.SETEvent += SETEvent;
            PageButtonView.QUITEvent += QUITEvent;
            PageButtonView.GAINEvent += GAINEvent;
            PageButtonView.RATEEvent += RATEEvent;
            PageButtonView.MUSCOLAREvent += MUSCOLAREvent;
            PageButtonView.GRIDEvent += GRIDEvent;
            PageButtonView.LAYOUTEvent += LAYOUTEvent;
            PageButtonView.PRINTREALTIMEEvent += PRINTREALTIMEEvent;
            PageButtonView.REVISIONEvent += REVISIONEvent;
            PageButtonView.ARRHYTHMIAEvent += ARRHYTHMIAEvent;
            PageButtonView.SAVEEvent += SAVEEvent;
            PageButtonView.PRINTEvent += PRINTEvent;
            PageButtonView.EMAILEvent += EMAILEvent;
            PageButtonView.LINKEvent += LINKEvent;
            PageButtonView.LINKALLEvent += LINKALLEvent;
            PageButtonView.DELETEEvent += DELETEEvent;
            PageButtonView.DELETEREPEATEvent += DELETEREPEATEvent;
            PageButtonView.INTEREvent += INTEREvent;
            PageButtonView.CONFIRMEvent += CONFIRMEvent;
            PageButtonView.EXITINTERPRETATIONEvent += EXITINTERPRETATIONEvent;
            PageButtonView.EXITACQUIREDEvent += EXITACQUIREDEvent;
            PageButtonView.SAVE_REVISIONEvent += SAVE_REVISIONEvent;
            PageButtonView.EXITREVISIONEvent += EXITREVISIONEvent;
            PageButtonView.YESEvent += YESEvent;
            PageButtonView.NOEvent += NOEvent;
            PageButtonView.MAINEvent += MAINEvent;
            PageButtonView.NEWPATIENTEvent += NEWPATIENTEvent;
            PageButtonView.SEARCHEvent += SEARCHEvent;
            PageButtonView.SEARCHOKEvent += SEARCHOKEvent;
            PageButtonView.EXITSEARCHEvent += EXITSEARCHEvent;
            PageButtonView.EXITIDEvent += EXITIDEvent;
            PageButtonView.WORKINGLIST_REFRESHEvent += WORKINGLIST_REFRESHEvent;
            PageButtonView.WORKINGLIST_OKEvent += WORKINGLIST_OKEvent;
            PageButtonView.WORKINGLIST_DELETEEvent += WORKINGLIST_DELETEEvent;
            PageButtonView.EXITWORKINGLISTEvent += EXITWORKINGLISTEvent;
            PageButtonView.VIEWEXAMEvent += VIEWEXAMEvent;
            PageButtonView.SELECTPatientEvent += SELECTPatientEvent;
            PageButtonView.PRINTArchiveEvent += PRINTArchiveEvent;
            PageButtonView.SETTINGSSaveToDefaultEvent += SETTINGSSaveToDefaultEvent;
            PageButtonView.CHECKLICENSEEvent += CHECKLICENSEEvent;

            CalculateDimensionAndTime();

            if (SettingsCore.BootScreen)
            {
                SettingsCore.Screen = Enumeration.SCREEN.BOOTSCREEN;
                myTop.SetMessage(Enumeration.LOG_LEVEL.NORMAL, ResourceLocalizer.LocalizeString("pagesettingsview.department_id"));
                frmTop.Content = myTop;
                frmCenter.Content = myBootScreen;
                frmBottom.Content = myBottom;
                myButton.ChangeButton(SettingsCore.Screen);
            }
            else
            {
                MAINEvent(this, null);
            }
            myLogger.Debug("END");
        }

        #endregion

        #region exam

        /// <summary>
        /// Makes the exam ready for a new acquisition with the settings in force (sample rate, leads,
        /// extra leads, connectivity, interpretation). resetPatient clears the patient's identity and
        /// data, resetExam the results of the previous acquisition (record, report, confirmation,
        /// worklist link, transmission).
        /// </summary>
        public static Exam ResetExam(Exam exam, bool resetPatient = false, bool resetExam = false)
        {
            if (resetPatient)
            {
                exam.CopyIdentity(new Exam(SettingsCore.PatientHeight, SettingsCore.PatientWeight));
            }
            if (resetExam)
            {
                exam.ResetInterpretation();
                exam.PdfBlob = null;
                exam.Physician = string.Empty;
                exam.ConfirmDate = null;
                exam.IsArchived = false;
                exam.IsQAOverride = false;
                exam.IdWorkingList = null;
                exam.Trasmitted = Enumeration.TRASMITTED.NO;
                exam.FilenameScp = string.Empty;
            }
            exam.IsSaved = false;
            exam.SampleResolution = (int)SettingsCore.SampleResolution;
            exam.SetLeadsCount(Enumeration.LeadFacility.Instance.NumOfLeads);
            exam.SetLeadsExtra(new Cyrinor.ECG.SCPDefs.LEAD[3] { SettingsCore.LeadExtraE1, SettingsCore.LeadExtraE2, SettingsCore.LeadExtraE3 });
            exam.Connectivity = SettingsCore.Connectivity;
            exam.Interpretation = SettingsCore.InterpretationType;
            exam.TimeOfAcquisition = DateTime.Now;
            return exam;
        }

        /// <summary>
        /// Resets the current exam (see ResetExam) and the views that show it; resetView also
        /// restores the live layout and speed that the analysis replaced with the printout ones.
        /// </summary>
        private void ResetExamComplete(bool resetPatient, bool resetExam, bool resetView)
        {
            if (myDatabaseExam == null)
            {
                myDatabaseExam = new Exam(SettingsCore.PatientHeight, SettingsCore.PatientWeight);
            }
            myDatabaseExam = ResetExam(myDatabaseExam, resetPatient, resetExam);
            if (resetExam)
            {
                bufSamplesACHP10s.Clear();
            }
            if (resetView)
            {
                SettingsCore.Load_View_Default();
                SettingsCore.Load_Rate_Default();
                CalculateDimensionAndTime();
            }
            myPatient.Exam = myDatabaseExam;
            myPatientRegistry.Exam = myDatabaseExam;
        }

        /// <summary>
        /// Sends the exams by e-mail (one PDF each) off the UI thread.
        /// </summary>
        public void StartProgressEmail(bool auto10sec, IList<Exam> exams)
        {
            Task.Run(() => ProgressEmail.New(auto10sec, this, exams));
        }

        /// <summary>
        /// The multi-block save of the chosen span (realtime print, review segment). The work is
        /// done before the task is returned, so a fault is seen by the caller at once; a run longer
        /// than timeoutMs is cancelled before its PDF step.
        /// </summary>
        public Task<bool> ComputeMultiScpToPDFAsync(int timeoutMs)
        {
            using (CancellationTokenSource tokenSource = new CancellationTokenSource(timeoutMs))
            {
                return ComputeMultiScpTask(tokenSource.Token);
            }
        }

        /// <summary>
        /// Opens a stored exam: its record is read, its samples shown on the display and the overview
        /// bar, and the acquired screen (or the review, for REVIEW) is shown.
        /// </summary>
        public async Task ViewAcquiredExamAsync(Enumeration.DISPLAY_TYPE displayType, bool recreateAll)
        {
            myLogger.Debug("BEGIN");
            Exam exam = myDatabaseExam;
            List<Campione> samples = await Task.Run(() =>
            {
                if (exam.ScpBlob == null && !DatabaseHelper.Load(exam))
                {
                    return null;
                }
                if (!SCPHelper.Load(exam, true, false))
                {
                    return null;
                }
                return SCPHelper.GetCampiones(exam);
            });
            myButton.ButtonsAll_enable = true;
            if (samples == null || samples.Count == 0)
            {
                myLogger.Error("ViewAcquiredExamAsync:Id=" + exam.Id.ToString());
                ShowPopUp(Enumeration.LOG_LEVEL.DANGER, ResourceLocalizer.LocalizeString("system.load_failed"), true, false);
                return;
            }
            lock (bufSamplesACHP10s)
            {
                bufSamplesACHP10s.Clear();
                bufSamplesACHP10s.AddRange(samples);
            }
            myDatabaseExam.IsSaved = true;
            if (displayType == Enumeration.DISPLAY_TYPE.REVIEW)
            {
                CreateDisplay(displayType, recreateAll);
                REVISIONEvent(this, null);
            }
            else
            {
                SettingsCore.View = SettingsCore.PrintView;
                SettingsCore.Rate = SettingsCore.PrintRate;
                CalculateDimensionAndTime();
                SettingsCore.Screen = Enumeration.SCREEN.ANALYZE;
                CreateDisplay(displayType, recreateAll);
                ACQUIREDEvent(this, null);
            }
            SelectZone(Point.Empty);
            AnalizeAndDisplayOnProgessBar(samples);
            myLogger.Debug("END");
        }

        #endregion

        #region screens

        /// <summary>
        /// The main screen: the patient strip on top and, once the recorder answers the search, the
        /// live ECG (DISPLAYEvent). An answer to the reset-patient question (NEW) resets the exam
        /// first: a yes starts a new patient, a no keeps the patient for a new exam.
        /// </summary>
        public void MAINEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            if (e is DialogEventsArgs dialog && dialog.Events == Enumeration.EVENTS.NEW)
            {
                DeleteWorkingListItem();
                ResetExamComplete(dialog.AnswerYes, true, true);
            }
            RemoveShowedPopUp();
            IsEnabledUI = true;
            DisplaySelectionMode = Enumeration.DISPLAY_SELECTIONMODE.NORMAL;

            SettingsCore.Screen = Enumeration.SCREEN.Start;
            myPatient.Exam = myDatabaseExam;
            frmTop.Content = myPatient;
            myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            frmTop.HeightRequest = TOP_NORMAL_HEIGHT;
            frmCenter.Content = myCenter;
            frmBottom.Content = myBottom;
            myButton.ChangeButton(SettingsCore.Screen);
            myButton.ButtonsAll_enable = true;

            // The recorder search: DISPLAYEvent follows when the recorder is found and licensed.
            if (threadSearchHDplus == null)
            {
                searchHDplus = new SearchHDplus(this);
                searchHDplus.OnSearchEvent += new SearchHDplus.SearchHandler(ProgressSearchEvent);
                searchHDplus.OnMessageEvent += new SearchHDplus.MessageHandler(MessageEvent);
                threadSearchHDplus = new Thread(searchHDplus.Start) { IsBackground = true, Name = "SearchHDplus" };
                threadSearchHDplus.Start();
            }
            myLogger.Debug("END");
        }

        /// <summary>
        /// Result of the recorder search (search thread): a found recorder starts the live ECG; the
        /// options read from the recorder reach the plug-ins.
        /// </summary>
        private void ProgressSearchEvent(object sender, ReturnCodeEventsArgs e)
        {
            myLogger.Info("SearchHDplus:" + e.ReturnCode.ToString());
            switch (e.ReturnCode)
            {
                case SearchHDplus.RETURN_CODE.OK:
                    LaunchOnMainThread(() =>
                    {
                        // 8 channels give the 12 standard leads, 11 the 15 leads with the extra ones.
                        CreateLeadFacility((byte)((hdPlus.Device.ChannelsCount ?? 8) + 4));
                        myDatabaseExam.SetLeadsCount(Enumeration.LeadFacility.Instance.NumOfLeads);
                        DISPLAYEvent(this, null);
                    });
                    break;
                case SearchHDplus.RETURN_CODE.RESET_PLUGIN:
                    LaunchOnMainThread(() => RefreshPluginSettings());
                    break;
            }
        }

        private static void CreateLeadFacility(byte numOfLeads)
        {
            Enumeration.LeadFacility.Create(numOfLeads,
                new Cyrinor.ECG.SCPDefs.LEAD[] { SettingsCore.LeadExtraE1, SettingsCore.LeadExtraE2, SettingsCore.LeadExtraE3 },
                new Cyrinor.ECG.SCPDefs.LEAD[] { SettingsCore.PrintRhythmLead1, SettingsCore.PrintRhythmLead2, SettingsCore.PrintRhythmLead3 },
                SettingsCore.ProgressbarLead,
                SettingsCore.Order == Enumeration.LEADS_ORDER.CABRERA);
        }

        private void MessageEvent(object sender, MessageEventsArgs e)
        {
            ShowPopUp(e.Level, e.Message, true, false);
        }

        /// <summary>
        /// The 10-s automatic acquisition: the live run is started again in automatic mode, so the
        /// exam is the first 10 s of good signal; StopAll goes on to the analysis.
        /// </summary>
        public void AUTOEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            if (SettingsCore.Screen != Enumeration.SCREEN.REALTIME || hdPlus == null || !hdPlus.IsConnect())
            {
                myLogger.Debug("END");
                return;
            }
            RemoveShowedPopUp();
            SettingsCore.Screen = Enumeration.SCREEN.AUTO;
            myButton.ChangeButton(SettingsCore.Screen);
            myButton.btnForce_enable = false;
            myDatabaseExam.IsQAOverride = false;
            Stop(false, false);
            // After the StopAll the stopped run has queued on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (SettingsCore.Screen == Enumeration.SCREEN.AUTO)
                {
                    Start(true);
                }
            });
            myLogger.Debug("END");
        }

        /// <summary>
        /// Shows the acquired exam: measurements on top, the trace and the overview bar.
        /// </summary>
        public void ACQUIREDEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            RemoveShowedPopUp();
            SettingsCore.Screen = Enumeration.SCREEN.ACQUIRED;
            myAcquired.Exam = myDatabaseExam;
            frmTop.Content = myAcquired;
            frmCenter.Content = myDisplay;
            frmBottom.Content = myProgressBar;
            myGrid.RowDefinitions[0].Height = TOP_ACQUIRED_HEIGHT;
            frmTop.HeightRequest = TOP_ACQUIRED_HEIGHT;
            myButton.ChangeButton(SettingsCore.Screen);
            myButton.btnSaveUpdate_caption = myDatabaseExam.IsSaved;
            myButton.btnDeleteRepeat_enable = !myDatabaseExam.IsArchived;
            myButton.btnStat_caption = myDatabaseExam.Stat;
            myButton.ChangeLayout(SettingsCore.View, true);
            myLogger.Debug("END");
        }

        /// <summary>
        /// The report confirmation: interpretation, overall, physician and conclusion of the acquired
        /// exam, on a copy that CONFIRMEvent takes back.
        /// </summary>
        public void INTEREvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            if (SettingsCore.Screen != Enumeration.SCREEN.ACQUIRED || myDatabaseExam.ScpBlob == null)
            {
                return;
            }
            SettingsCore.Screen = Enumeration.SCREEN.CONFIRM;
            myDialog.Exam = myDatabaseExam.Clone();
            frmCenter.Content = myDialog;
            myButton.ChangeButton(SettingsCore.Screen);
            myLogger.Debug("END");
        }

        /// <summary>
        /// Widens or narrows the measurement area of the acquired exam.
        /// </summary>
        public void EXPAND_IDEvent(object sender, EventArgs e)
        {
            int height = myGrid.RowDefinitions[0].Height.Value < TOP_ACQUIRED_HEIGHT_MAX ? TOP_ACQUIRED_HEIGHT_MAX : TOP_ACQUIRED_HEIGHT;
            myGrid.RowDefinitions[0].Height = height;
            frmTop.HeightRequest = height;
            myAcquired.SetGridHeight(height);
        }

        /// <summary>
        /// The patient registry. Opened with an exam (from the archive search, the worklist or back
        /// from them) it shows that exam, else the current one. Its OK (Screen UPDATE, sender the
        /// button bar) checks the required fields, takes the edited patient into the current exam
        /// and returns to the screen it was opened from.
        /// </summary>
        public void IDEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            if (SettingsCore.Screen == Enumeration.SCREEN.UPDATE && sender is PageButtonView)
            {
                if (SettingsCore.RequiredFields && !myPatientRegistry.IsRequiredFieldsCompleted())
                {
                    (Enumeration.PATIENTREGISTRY_BUTTON, object) toComplete = myPatientRegistry.RequiredTabToComplete();
                    myPatientRegistry.Change(toComplete.Item1);
                    myPatientRegistry.FocusField(toComplete.Item2);
                    ShowPopUp(Enumeration.LOG_LEVEL.WARNING, ResourceLocalizer.LocalizeString("pagesettingsview.required_fields"), true, false);
                    return;
                }
                myDatabaseExam = myPatientRegistry.Exam;
                myPatient.Exam = myDatabaseExam;
                EXITIDEvent(sender, e);
                return;
            }

            Exam exam = sender as Exam ?? myDatabaseExam;
            if (SettingsCore.Screen == Enumeration.SCREEN.AUTO || SettingsCore.Screen == Enumeration.SCREEN.NONE)
            {
                return;
            }
            SettingsCore.Screen = Enumeration.SCREEN.UPDATE;
            myPatientRegistry.Exam = exam;
            myPatientRegistry.InitializeFields();
            myTop.SetMessage(Enumeration.LOG_LEVEL.NORMAL, ResourceLocalizer.LocalizeString("pagepatientregistryview.main_info"));
            frmTop.Content = myTop;
            myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            frmTop.HeightRequest = TOP_NORMAL_HEIGHT;
            frmCenter.Content = myPatientRegistry;
            frmBottom.Content = myBottom;
            myButton.ChangeButton(SettingsCore.Screen);
            RemoveShowedPopUp();
            myLogger.Debug("END");
        }

        /// <summary>
        /// The settings, behind the PIN when security is on: the PIN page is asked first (DIALOG after
        /// SETTINGS), and YESEvent comes back here with a yes once the PIN matches.
        /// </summary>
        public void SETEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            bool open = !SettingsCore.Security
                || (e is DialogEventsArgs dialog && dialog.Events == Enumeration.EVENTS.SETTINGS && dialog.AnswerYes);
            RemoveShowedPopUp();
            SettingsCore.Screen = Enumeration.SCREEN.SETTINGS;
            myTop.SetMessage(Enumeration.LOG_LEVEL.NORMAL, ResourceLocalizer.LocalizeString("pagesettingsview.system"));
            frmTop.Content = myTop;
            myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            frmTop.HeightRequest = TOP_NORMAL_HEIGHT;
            frmBottom.Content = myBottom;
            if (!open)
            {
                SettingsCore.Screen = Enumeration.SCREEN.DIALOG;
                frmCenter.Content = mySecurity;
                myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.SETTINGS);
                myLogger.Debug("END");
                return;
            }
            mySetting = new PageSettingsView(new cntSettings());
            frmCenter.Content = mySetting;
            myButton.ChangeButton(SettingsCore.Screen);
            myLogger.Debug("END");
        }

        /// <summary>
        /// Asks before quitting; on a yes (or at once, when called without arguments, as after a
        /// send with QuitAfterSend) it stops everything and returns the last exam's SCP record and
        /// PDF report to the caller. A no goes back to the main screen.
        /// </summary>
        public void QUITEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            if (e is DialogEventsArgs dialog)
            {
                if (!dialog.AnswerYes)
                {
                    MAINEvent(this, null);
                    return;
                }
            }
            else if (e != null)
            {
                SettingsCore.Screen = Enumeration.SCREEN.EXIT;
                SettingsCore.Screen = Enumeration.SCREEN.DIALOG;
                myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.EXIT);
                ShowPopUp(Enumeration.LOG_LEVEL.WARN, ResourceLocalizer.LocalizeString("enumeration.screen.question_are_you_sure_exit"), false, false);
                return;
            }

            RemoveShowedPopUp();
            TaskRepeat.Stop = true;
            StopSearchHDplus();
            Stop(false, false);
            StopProgressSave();
            StopProgressPlugin();
            if (progressPrint != null)
            {
                progressPrint.stop = true;
                waitHandleProgressPrint?.Set();
            }
            if (hdPlus != null && hdPlus.IsConnect())
            {
                hdPlus.Disconnect();
            }

            // The last exam saved, or else the current one when it holds a record.
            Exam exam = myDatabaseExamLast ?? (myDatabaseExam?.ScpBlob != null ? myDatabaseExam : null);
            Intent data = new Intent();
            if (exam != null)
            {
                if (exam.PdfBlob == null && exam.ScpBlob != null && !PDFHelper.New(exam, false))
                {
                    myLogger.Error("PDFHelper.New:Id=" + exam.Id.ToString());
                }
                data.PutExtra("RETURN", Enumeration.RETURN_CODE.OK.ToString());
            }
            else
            {
                data.PutExtra("RETURN", Enumeration.RETURN_CODE.CANCELED.ToString());
            }
            data.PutExtra("SCP_BYTES", exam?.ScpBlob ?? new byte[0]);
            data.PutExtra("PDF_BYTES", exam?.PdfBlob ?? new byte[0]);
            SetResult(Android.App.Result.Ok, data);
            _wakeLock?.Release();
            Finish();
            myLogger.Debug("END");
        }

        /// <summary>
        /// The review of the recording: the run stops and the display shows the span chosen on the
        /// overview bar; SAVE_REVISIONEvent saves it.
        /// </summary>
        public void REVISIONEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            RemoveShowedPopUp();
            Stop(false, false);
            IsEnabledUI = true;
            SettingsCore.Screen = Enumeration.SCREEN.REVISION;
            if (myDisplay == null || myDisplay.DisplayType != Enumeration.DISPLAY_TYPE.REVIEW)
            {
                CreateDisplay(Enumeration.DISPLAY_TYPE.REVIEW, false);
            }
            frmTop.Content = myPatient;
            myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            frmTop.HeightRequest = TOP_NORMAL_HEIGHT;
            frmCenter.Content = myDisplay;
            frmBottom.Content = myProgressBar;
            myButton.ChangeButton(SettingsCore.Screen);
            // The overview bar shows the whole recording, still, to choose the span on.
            AnalizeAndDisplayOnProgessBar(bufSamplesACHP);
            myProgressBar.Freeze = true;
            ScrollPosition(PointMouse, (int)myProgressBar.myScroll.ScrollX);
            myLogger.Debug("END");
        }

        /// <summary>
        /// The archive: every stored exam, to open, select, print, mail, send or delete.
        /// </summary>
        public void EXAMSEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            StopAll(false, false);
            SettingsCore.Screen = Enumeration.SCREEN.ARCHIVE;
            listExams = new ObservableCollection<IExam>(DatabaseHelper.SelectAll_Exams());
            myArchive = new PageArchiveView(new cntArchive());
            myArchive.Exams = listExams;
            myTop.SetMessage(Enumeration.LOG_LEVEL.NORMAL, ResourceLocalizer.LocalizeString("mainformview.search"));
            frmTop.Content = myTop;
            myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            frmTop.HeightRequest = TOP_NORMAL_HEIGHT;
            frmCenter.Content = myArchive;
            frmBottom.Content = myBottom;
            myButton.ChangeButton(SettingsCore.Screen);
            RemoveShowedPopUp();
            myLogger.Debug("END");
        }

        public void SOUNDEvent(object sender, EventArgs e)
        {
            SettingsCore.QrsSound = !SettingsCore.QrsSound;
            myPatient.Sound(SettingsCore.QrsSound);
        }

        public void ALARMEvent(object sender, EventArgs e)
        {
            SettingsCore.Alarms = !SettingsCore.Alarms;
            myPatient.Alarms(SettingsCore.Alarms);
        }

        /// <summary>
        /// The settings page tells whether the licence tab (with its check button) is shown.
        /// </summary>
        public void ENABLEButtonCheckLicenseEvent(object sender, EventArgs e)
        {
            myButton.btnCheckLicense_enable = sender is bool enable && enable;
        }

        /// <summary>
        /// Reads the options of the connected recorder again and shows the licence they give.
        /// </summary>
        public void CHECKLICENSEEvent(object sender, EventArgs e)
        {
            if (hdPlus != null && hdPlus.IsConnect())
            {
                SettingsCore.ReadHDplusOptions(hdPlus);
            }
            else
            {
                SettingsCore.ResetHDplusOptions();
            }
            mySetting?.RefreshLicense();
        }

        #endregion

        #region acquisition

        /// <summary>
        /// Starts the run on the connected recorder: Heart reads it into BufSampleRow, Filter turns
        /// that into BufSampleACHP and draws the trace. A run already going is left as it is.
        /// automatic makes it stop by itself after the 10-s exam.
        /// </summary>
        public void Start(bool automatic)
        {
            myLogger.Debug("BEGIN");
            if (hdPlus == null || !hdPlus.IsConnect() || (heart != null && !heart.StopReally))
            {
                myLogger.Debug("END");
                return;
            }
            automaticBool = automatic;
            waitHandleFilter.Reset();
            heart = new Heart(this);
            filter = new Filter(this);
            threadFilter = new Thread(filter.Start) { IsBackground = true, Name = "Filter" };
            threadHeart = new Thread(hdPlus.IsDemo() ? new ThreadStart(heart.BeatVirtual) : new ThreadStart(heart.Beat)) { IsBackground = true, Name = "Heart" };
            threadFilter.Start();
            threadHeart.Start();
            myLogger.Debug("END");
        }

        /// <summary>
        /// Stops the run: Heart first (its last samples still reach the filter), then Filter, which
        /// leaves the last 10 s in BufSample10s. Waits for both, at most about 8 s each.
        /// </summary>
        public void Stop(bool automatically, bool isOnError)
        {
            myLogger.Debug("BEGIN");
            if (heart != null && !heart.StopReally)
            {
                heart.automatically = automatically;
                heart.stop = true;
                for (int waited = 0; !heart.StopReally && waited < 8000; waited += 100)
                {
                    Thread.Sleep(100);
                }
            }
            if (filter != null && !filter.StopReally)
            {
                filter.stop = true;
                for (int waited = 0; !filter.StopReally && waited < 8000; waited += 100)
                {
                    waitHandleFilter.Set();
                    Thread.Sleep(100);
                }
            }
            myLogger.Debug("END");
        }

        /// <summary>
        /// Ends the run (Heart calls it when the run stops by itself). A completed automatic
        /// acquisition goes on to the analysis; a run ended by the user leaving the automatic
        /// acquisition, by an error or by the recorder switching off goes back to the main screen.
        /// </summary>
        public void StopAll(bool automatically, bool isOnError)
        {
            myLogger.Debug("BEGIN");
            Stop(automatically, isOnError);
            bool completed = heart != null && heart.playAuto && !isOnError && !automatically
                && SettingsCore.Screen == Enumeration.SCREEN.AUTO;
            if (completed)
            {
                ACQUIREDREVISIONEvent(this, null);
            }
            else if (SettingsCore.Screen == Enumeration.SCREEN.NONE
                || ((isOnError || automatically) && (SettingsCore.Screen == Enumeration.SCREEN.REALTIME || SettingsCore.Screen == Enumeration.SCREEN.AUTO)))
            {
                MAINEvent(this, null);
            }
            myLogger.Debug("END");
        }

        /// <summary>
        /// Applies the muscle filter chosen to the running filter.
        /// </summary>
        private void SetupFilter()
        {
            filter?.SetupFilter();
        }

        /// <summary>
        /// The recorder switches itself off after the configured time with no electrode attached.
        /// </summary>
        public void ShoutDownHDplus()
        {
            if (heart != null)
            {
                heart.ShoutDown = true;
            }
        }

        public void StartProgressHeart()
        {
            myPatient.QRS(true);
        }

        public void StopProgressHeart()
        {
            myPatient.QRS(false);
            myPatient.HeartRate(0);
        }

        /// <summary>
        /// Recomputes the pixel and sample scales of the display, the overview bar and the printouts
        /// for the speeds and resolution in force.
        /// </summary>
        private void CalculateDimensionAndTime()
        {
            SettingsCore.DimAndTimeDisplay = new DIMENSIONANDTIME { rate = SettingsCore.Rate };
            SettingsCore.DimAndTimeProgressBar = new DIMENSIONANDTIME { rate = SettingsCore.ProgressbarRate };
            SettingsCore.DimAndTimePrint = new DIMENSIONANDTIME { rate = SettingsCore.PrintRate };
            SettingsCore.DimAndTimePdf = new DIMENSIONANDTIME { rate = SettingsCore.Rate };
            filter?.ApplyDimensionAndTime();
        }

        #endregion

        #region status from the run

        public void HeartRate(int heartRate)
        {
            myPatient.HeartRate(heartRate);
        }

        public void BatteryPercentage(ushort percentage)
        {
            myPatient.BatteryPercentage(percentage);
        }

        public void Saturation(bool value)
        {
            myPatient.Saturation(value);
        }

        /// <summary>
        /// Names the failing electrodes on the status strip, or clears them.
        /// </summary>
        public void ElectrodeFail(ELECTRODE electrode)
        {
            myPatient.SetMessage(electrode == ELECTRODE.OK ? Enumeration.LOG_LEVEL.NORMAL : Enumeration.LOG_LEVEL.WARN,
                electrode == ELECTRODE.OK ? string.Empty : electrode.ToString());
        }

        /// <summary>
        /// While an electrode fails the automatic acquisition cannot collect its good 10 s; Force
        /// takes them as they are.
        /// </summary>
        public void ForceButtonEnable(bool enable)
        {
            if (SettingsCore.Screen == Enumeration.SCREEN.AUTO)
            {
                myButton.btnForce_enable = enable;
            }
        }

        public void AlarmPlay(bool play)
        {
            if (play && SettingsCore.Alarms)
            {
                soundPlayer.PlayAlarm();
            }
        }

        /// <summary>
        /// A beat (filter thread): a short tone when the QRS sound is on.
        /// </summary>
        public void QRSPlay(bool peak)
        {
            if (peak && SettingsCore.QrsSound)
            {
                if (qrsPlayer == null)
                {
                    qrsPlayer = new Cyrinor.sound.Beep(1000, 1);
                }
                qrsPlayer.Play();
            }
        }

        public void LostinPackets(int lostPackets)
        {
            myLogger.Warn("LostinPackets=" + lostPackets.ToString());
            myPatient.SetMessage(Enumeration.LOG_LEVEL.WARN, lostPackets.ToString());
        }

        public void IsLeadReverse()
        {
            ShowPopUp(Enumeration.LOG_LEVEL.WARNING, ResourceLocalizer.LocalizeString("pagesettingsview.lead_reverse"), true, false);
            AlarmPlay(true);
        }

        public void IsArrhytmia(string arrhythmia)
        {
            ShowPopUp(Enumeration.LOG_LEVEL.WARNING, arrhythmia, true, false);
            AlarmPlay(true);
        }

        /// <summary>
        /// A page of the realtime print trace (filter thread): queued for the printer when the
        /// output goes to one. A page arriving with event arguments had a lead failing.
        /// </summary>
        public void PrintPageEvent(object page, EventArgs e)
        {
            if (SettingsCore.PrintManOutput == Enumeration.PRINT_MAN_OUTPUT.PDF || progressPrint == null)
            {
                return;
            }
            PrintJob job = new PrintJob();
            job.Points = (Dictionary<int, List<System.Drawing.PointF>>)page;
            job.isLeadFail = e != null;
            progressPrint.AddNewJob(job);
        }

        public void SetBookmark()
        {
            _lastBookMarkSet = DateTime.Now;
            myProgressBar?.SetBookmark();
        }

        #endregion

        #region display

        /// <summary>
        /// Shows on the display the span of the overview bar at that point (a scroll of the live
        /// recording, of the review or of the acquired exam), off the UI thread.
        /// </summary>
        public void ScrollPosition(Point pointMouse, int horizontalOffset)
        {
            PointMouse = pointMouse;
            List<Campione> samples = SettingsCore.Screen == Enumeration.SCREEN.ACQUIRED ? bufSamplesACHP10s : bufSamplesACHP;
            ProgressDisplay progressDisplay = new ProgressDisplay(this);
            Task.Run(() => progressDisplay.Start(pointMouse, horizontalOffset, samples, CancellationToken.None));
        }

        /// <summary>
        /// Draws the samples of the span centred on the point: as many as the display holds. The
        /// thumbs move to the 10 s from the point, the review range that a review save takes.
        /// </summary>
        public void ScrollPosition(Point pointMouse, int horizontalOffset, List<Campione> samples)
        {
            List<Campione> span;
            Point[] zone;
            lock (samples)
            {
                if (samples.Count == 0 || myDisplay == null || myProgressBar == null)
                {
                    return;
                }
                double samplesPerPixelBar = SettingsCore.DimAndTimeProgressBar.campioniX1pixel;
                int shown = Math.Max(1, (int)(myDisplay.LenghtInPxForChannel * SettingsCore.DimAndTimeDisplay.campioniX1pixel));
                int spanPx = (int)(shown / samplesPerPixelBar);
                zone = myProgressBar.Center(pointMouse, new Point(pointMouse.X + spanPx, pointMouse.Y), horizontalOffset);
                // The bar shows the samples offline from its left end (AnalizeAndDisplayOnProgessBar).
                int from = (int)((zone[0].X + horizontalOffset) * samplesPerPixelBar);
                from = Math.Max(0, Math.Min(from, samples.Count - 1));
                span = samples.GetRange(from, Math.Min(shown, samples.Count - from));
                // The thumbs mark the 10 s from the point (near the end: up to the end); a review
                // save cuts what they mark, moved or not, into its SCP blocks.
                double fromPx = Math.Max(0, pointMouse.X + horizontalOffset);
                myProgressBar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(fromPx, Math.Min(fromPx + myProgressBar.PxFor10Seconds, myProgressBar.ScrollContentSize), 0, 0, 0, 0);
            }
            PlotOffLine(span);
            LaunchOnMainThread(() => myProgressBar.ScrollingZone(zone[0], zone[1], System.Drawing.Color.FromArgb(SettingsCore.ProgressbarScrollingZoneColor)));
        }

        /// <summary>
        /// Draws the samples on the display, not live: the LP-filtered trace at the gain and speed in
        /// force, with the pacemaker marks.
        /// </summary>
        private void PlotOffLine(List<Campione> samples)
        {
            short[][] values = new short[samples.Count][];
            double[] distances = new double[samples.Count];
            List<double> paceMakers = new List<double>();
            double pixelXmm = SettingsCore.DimAndTimeDisplay.pixelX1mm;
            for (int i = 0; i < samples.Count; i++)
            {
                values[i] = Campione.ToDisplay(i, samples[i].ValueFilterLP, SettingsCore.Gain, SettingsCore.Rate, pixelXmm, out distances[i]);
                if (samples[i].Pacemaker)
                {
                    paceMakers.Add(distances[i]);
                }
            }
            LaunchOnMainThread(() =>
            {
                myDisplay.Clear();
                myDisplay.PlotOffLine(values, distances, true, new List<double>(), paceMakers);
            });
        }

        /// <summary>
        /// Marks the span of the overview bar at the point (none for Point.Empty).
        /// </summary>
        private void SelectZone(Point point)
        {
            myProgressBar?.ClearZone();
            myDisplay?.ClearZone();
            if (point != Point.Empty)
            {
                myProgressBar.SelectZone(point, new System.Drawing.PointF(point.X + (float)myProgressBar.PxFor10Seconds, point.Y), System.Drawing.Color.FromArgb(SettingsCore.ProgressbarSelectZoneColor));
            }
        }

        /// <summary>
        /// Shows an acquired exam: all its samples on the overview bar and its first display span.
        /// </summary>
        private void AnalizeAndDisplayOnProgessBar(List<Campione> samples)
        {
            if (samples == null || samples.Count == 0)
            {
                return;
            }
            short[] values = new short[samples.Count];
            double[] distances = new double[samples.Count];
            int[] indexes = new int[samples.Count];
            double pixelXmm = SettingsCore.DimAndTimeProgressBar.pixelX1mm;
            for (int i = 0; i < samples.Count; i++)
            {
                values[i] = Campione.ToDisplay(i, samples[i].ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out distances[i]);
                indexes[i] = samples[i].Index;
            }
            myProgressBar.Initialize();
            myProgressBar.StartOffLine(values, distances, indexes, new List<int>());
            PlotOffLine(samples.GetRange(0, Math.Min(samples.Count, Math.Max(1, (int)(myDisplay.LenghtInPxForChannel * SettingsCore.DimAndTimeDisplay.campioniX1pixel)))));
        }

        /// <summary>
        /// Shows the tool bar of the screen again after the settings changed.
        /// </summary>
        private void CheckToolBar()
        {
            myButton.ChangeButton(SettingsCore.Screen, true, Enumeration.EVENTS.NONE);
            myButton.btnArrhythmia_caption = SettingsCore.ArrhytmiaMode;
        }

        #endregion

        #region plug-ins

        /// <summary>
        /// Gives every plug-in the connectivity, cart and departments in force. When the plug-in
        /// worker is not running (at start, and after the settings save, which stops it) it also
        /// gives them their stored settings with the caller's overrides and starts the worker. The
        /// worker itself calls this after each job; what is typed on a plug-in's settings page then
        /// stays in its settings until the settings save stores it.
        /// </summary>
        public void RefreshPluginSettings()
        {
            myLogger.Trace("BEGIN");
            if (myDatabaseExam != null)
            {
                SetSETTINGSPlugin();
            }
            if (progressPlugin == null)
            {
                foreach (ITouchPlug plug in myTouchPlugins)
                {
                    plug.Settings = SettingsCore.ParseTouchPlugSetting(plug);
                    SettingsCore.OverridePluginSettings(plug, true);
                }
                waitHandleProgressPlugin = new AutoResetEvent(false);
                progressPlugin = new ProgressPlugin(this, SettingsCore.AutoSend);
                threadProgressPlugin = new Thread(progressPlugin.Start) { IsBackground = true, Name = "ProgressPlugin" };
                threadProgressPlugin.Start();
            }
            myLogger.Trace("END");
        }

        #endregion
    }
}
