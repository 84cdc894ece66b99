/*
 * Places the buttons that belong to the current screen in a single-column grid and turns each
 * press into one of many static events. ChangeButton stores the screen and the question event,
 * rebuilds the grid rows, re-enables the buttons and refreshes the value captions from
 * SettingsCore. The click handlers then read the stored screen and event to pick which event to
 * raise, so one button can mean different things on different screens. Enable properties let the
 * host grey out groups after a rebuild, and OnSizeAllocated rebuilds the bar once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinor.controls;
using Cyrinor.Localization;
using Xamarin.Forms;
using static Cyrinor.Enumeration;
using Button = Xamarin.Forms.Button;

namespace Cyrinor.views
{
    /// <summary>
    /// The button bar on the right. ChangeButton shows the buttons of a screen (and, for a question,
    /// of the event asked about); each button raises the static event of the same name, which
    /// MainFormView handles. The display buttons (gain, speed, filter, grid, layout) step to the
    /// next value and hand it on as the sender, as the handlers expect.
    /// </summary>
    public class PageButtonView : ContentView
    {
        /// <summary>
        /// Static, so every instance shares one host control and the last constructor to run wins;
        /// ChangeButton and ButtonsAll_enable both act on its grid.
        /// </summary>
        private static cntButton myCntButton = null;

        /// <summary>
        /// The size last allocated; the bar is laid out once it is known.
        /// </summary>
        public System.Drawing.Size mySize = new System.Drawing.Size(0, 0);

        /// <summary>
        /// The screen and question event last shown; the click handlers read them to route each
        /// press.
        /// </summary>
        private SCREEN _screen = SCREEN.NONE;
        private EVENTS _events = EVENTS.NONE;
        /// <summary>
        /// False until the first ChangeButton, so that call is never skipped and OnSizeAllocated
        /// knows whether there is a bar to redo.
        /// </summary>
        private bool _shown = false;

        #region events
        /// <summary>
        /// Static, so handlers attach to the class rather than to an instance. Most events are
        /// raised with this view as sender; the display buttons send the new value instead, as a
        /// double for gain and as an int for the others.
        /// </summary>
        public static event EventHandler AUTOEvent;
        public static event EventHandler FORCEEvent;
        public static event EventHandler EXITAUTOEvent;
        public static event EventHandler IDEvent;
        public static event EventHandler EXAMSEvent;
        public static event EventHandler WORKINGLISTEvent;
        public static event EventHandler SETEvent;
        public static event EventHandler QUITEvent;
        public static event EventHandler GAINEvent;
        public static event EventHandler RATEEvent;
        public static event EventHandler MUSCOLAREvent;
        public static event EventHandler GRIDEvent;
        public static event EventHandler LAYOUTEvent;
        public static event EventHandler PRINTREALTIMEEvent;
        public static event EventHandler REVISIONEvent;
        public static event EventHandler ARRHYTHMIAEvent;
        public static event EventHandler SAVEEvent;
        public static event EventHandler PRINTEvent;
        public static event EventHandler EMAILEvent;
        public static event EventHandler LINKEvent;
        public static event EventHandler LINKALLEvent;
        public static event EventHandler DELETEEvent;
        public static event EventHandler DELETEREPEATEvent;
        public static event EventHandler INTEREvent;
        public static event EventHandler CONFIRMEvent;
        public static event EventHandler EXITINTERPRETATIONEvent;
        public static event EventHandler EXITACQUIREDEvent;
        public static event EventHandler SAVE_REVISIONEvent;
        public static event EventHandler EXITREVISIONEvent;
        public static event EventHandler YESEvent;
        public static event EventHandler NOEvent;
        public static event EventHandler MAINEvent;
        public static event EventHandler NEWPATIENTEvent;
        public static event EventHandler SEARCHEvent;
        public static event EventHandler SEARCHOKEvent;
        public static event EventHandler EXITSEARCHEvent;
        public static event EventHandler EXITIDEvent;
        public static event EventHandler WORKINGLIST_REFRESHEvent;
        public static event EventHandler WORKINGLIST_OKEvent;
        public static event EventHandler WORKINGLIST_DELETEEvent;
        public static event EventHandler EXITWORKINGLISTEvent;
        public static event EventHandler VIEWEXAMEvent;
        public static event EventHandler SELECTPatientEvent;
        public static event EventHandler PRINTArchiveEvent;
        public static event EventHandler SETTINGSSaveToDefaultEvent;
        public static event EventHandler CHECKLICENSEEvent;
        #endregion

        #region buttons
        /// <summary>
        /// Every button is created once, in the constructor; ChangeButton only moves these same
        /// objects in and out of the grid, so their captions and handlers persist across screens.
        /// </summary>
        private readonly Button btnAuto, btnForce, btnExitAuto, btnId, btnExam, btnWorkingList, btnSettings, btnExit;
        private readonly Button btnGain, btnRate, btnMuscolar, btnGrid, btnLayout, btnArrhythmia, btnPrintRealtime, btnRev;
        private readonly Button btnSave, btnPrint, btnMail, btnLink, btnLinkAll, btnDelete, btnDeleteRepeat, btnConfirm, btnStat, btnCaliber;
        private readonly Button btnOk, btnYes, btnNo, btnSaveRevision, btnNew, btnSearch, btnRefresh, btnView, btnSelect, btnSaveSettings, btnCheckLicense;
        #endregion

        public PageButtonView(cntButton control)
        {
            myCntButton = control;

            // The lambdas ignore the Button sender and raise the event with this view as sender.
            btnAuto = NewButton("auto", (s, e) => AUTOEvent?.Invoke(this, e));
            btnForce = NewButton("force", (s, e) => FORCEEvent?.Invoke(this, e));
            btnExitAuto = NewButton("exit", (s, e) => EXITAUTOEvent?.Invoke(this, e));
            btnId = NewButton("id", (s, e) => IDEvent?.Invoke(this, e));
            btnExam = NewButton("exams", (s, e) => EXAMSEvent?.Invoke(this, e));
            btnWorkingList = NewButton("working_list", (s, e) => WORKINGLISTEvent?.Invoke(this, e));
            btnSettings = NewButton("settings", (s, e) => SETEvent?.Invoke(this, e));
            // btnExit and btnExitAuto share a caption, but btnExit routes by screen in
            // btnExit_Click.
            btnExit = NewButton("exit", btnExit_Click);

            // No caption here; Captions sets these from the current settings each time the bar is
            // rebuilt.
            btnGain = NewButton(string.Empty, btnGain_Click);
            btnRate = NewButton(string.Empty, btnRate_Click);
            btnMuscolar = NewButton(string.Empty, btnMuscolar_Click);
            btnGrid = NewButton(string.Empty, btnGrid_Click);
            btnLayout = NewButton(string.Empty, btnLayout_Click);
            btnArrhythmia = NewButton("arrhythmia", (s, e) => ARRHYTHMIAEvent?.Invoke(this, e));
            btnPrintRealtime = NewButton("print_realtime", (s, e) => PRINTREALTIMEEvent?.Invoke(this, e));
            btnRev = NewButton("revision", (s, e) => REVISIONEvent?.Invoke(this, e));

            btnSave = NewButton("save", (s, e) => SAVEEvent?.Invoke(this, e));
            btnPrint = NewButton("print", btnPrint_Click);
            btnMail = NewButton("email", (s, e) => EMAILEvent?.Invoke(this, e));
            btnLink = NewButton("link", (s, e) => LINKEvent?.Invoke(this, e));
            btnLinkAll = NewButton("link_all", (s, e) => LINKALLEvent?.Invoke(this, e));
            btnDelete = NewButton("delete", btnDelete_Click);
            btnDeleteRepeat = NewButton("delete_repeat", (s, e) => DELETEREPEATEvent?.Invoke(this, e));
            // Labelled confirm but raises INTEREvent; CONFIRMEvent comes from btnOk instead.
            btnConfirm = NewButton("confirm", (s, e) => INTEREvent?.Invoke(this, e));
            // No click handler, and neither button appears in any ChangeButton list; only their
            // captions are set, through btnStat_caption and btnCaliber_caption.
            btnStat = NewButton("stat", null);
            btnCaliber = NewButton("caliber", null);

            btnOk = NewButton("ok", btnOk_Click);
            btnYes = NewButton("yes", btnYes_Click);
            btnNo = NewButton("no", btnNo_Click);
            btnSaveRevision = NewButton("save_revision", (s, e) => SAVE_REVISIONEvent?.Invoke(this, e));
            btnNew = NewButton("new_patient", (s, e) => NEWPATIENTEvent?.Invoke(this, e));
            btnSearch = NewButton("search", (s, e) => SEARCHEvent?.Invoke(this, e));
            btnRefresh = NewButton("refresh", (s, e) => WORKINGLIST_REFRESHEvent?.Invoke(this, e));
            btnView = NewButton("view", (s, e) => VIEWEXAMEvent?.Invoke(this, e));
            btnSelect = NewButton("select", (s, e) => SELECTPatientEvent?.Invoke(this, e));
            btnSaveSettings = NewButton("save", (s, e) => SETTINGSSaveToDefaultEvent?.Invoke(this, e));
            btnCheckLicense = NewButton("check_license", (s, e) => CHECKLICENSEEvent?.Invoke(this, e));

            Content = myCntButton;
        }

        /// <summary>
        /// Caption keys are prefixed "pagebuttonview."; a null handler leaves the button with no
        /// Clicked subscriber.
        /// </summary>
        private Button NewButton(string caption, EventHandler click)
        {
            Button button = new Button();
            if (caption != string.Empty)
            {
                button.Text = ResourceLocalizer.LocalizeString("pagebuttonview." + caption);
            }
            // The font size is taken once, when the button is made; a later settings change does
            // not resize existing buttons.
            button.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            if (click != null)
            {
                button.Clicked += click;
            }
            return button;
        }

        #region ChangeButton

        /// <summary>
        /// Forces a rebuild of the stored screen and event, which resets enable states and
        /// captions.
        /// </summary>
        public void ChangeButton()
        {
            ChangeButton(_screen, true, _events);
        }

        /// <summary>
        /// Any event left from a previous question is cleared to NONE.
        /// </summary>
        public void ChangeButton(SCREEN screen)
        {
            ChangeButton(screen, false, EVENTS.NONE);
        }

        public void ChangeButton(SCREEN screen, EVENTS events)
        {
            ChangeButton(screen, false, events);
        }

        /// <summary>
        /// Shows the buttons of the screen; a question (DIALOG, LOCK_IDLE) shows yes and no for the
        /// event asked about. Unless force is set, the bar is not rebuilt for the screen and event
        /// it already shows, so the enable states set since then are kept.
        /// </summary>
        public void ChangeButton(SCREEN screen, bool force, EVENTS events)
        {
            // Skipping matters because a rebuild sets nearly every button enabled again, undoing
            // ButtonsArchive_enable and similar calls.
            if (!force && _shown && screen == _screen && events == _events)
            {
                return;
            }
            _screen = screen;
            _events = events;
            _shown = true;

            // The order in each list is the top-to-bottom order of the bar.
            List<Button> buttons = new List<Button>();
            switch (screen)
            {
                case SCREEN.REALTIME:
                    buttons.AddRange(new[] { btnAuto, btnId, btnGain, btnRate, btnMuscolar, btnGrid, btnLayout, btnArrhythmia, btnPrintRealtime, btnRev, btnExam, btnWorkingList, btnSettings, btnExit });
                    break;
                case SCREEN.AUTO:
                    buttons.AddRange(new[] { btnForce, btnExitAuto });
                    break;
                case SCREEN.ACQUIRED:
                    buttons.AddRange(new[] { btnSave, btnPrint, btnLink, btnConfirm, btnId, btnGain, btnGrid, btnLayout, btnMuscolar, btnDeleteRepeat, btnExit });
                    break;
                case SCREEN.QUESTION_AREYOUSURE:
                    // The report confirmation is asked without an event; the yes/no questions with one.
                    if (events == EVENTS.NONE)
                    {
                        buttons.AddRange(new[] { btnOk, btnExit });
                    }
                    else
                    {
                        buttons.AddRange(new[] { btnYes, btnNo });
                    }
                    break;
                case SCREEN.LOCK_IDLE:
                    // LOCK_IDLE always asks a question; its yes and no answers route differently,
                    // see btnYes_Click.
                    buttons.AddRange(new[] { btnYes, btnNo });
                    break;
                case SCREEN.REVISION:
                    buttons.AddRange(new[] { btnSaveRevision, btnMail, btnGain, btnRate, btnMuscolar, btnGrid, btnLayout, btnExit });
                    break;
                case SCREEN.ARCHIVE:
                    buttons.AddRange(new[] { btnView, btnSelect, btnPrint, btnMail, btnLink, btnLinkAll, btnDelete, btnExit });
                    break;
                case SCREEN.SEARCH:
                    buttons.AddRange(new[] { btnOk, btnExit });
                    break;
                case SCREEN.WORKING_LIST:
                    buttons.AddRange(new[] { btnRefresh, btnOk, btnDelete, btnExit });
                    break;
                case SCREEN.UPDATE:
                    buttons.AddRange(new[] { btnOk, btnNew, btnSearch, btnWorkingList, btnExit });
                    break;
                case SCREEN.SETTINGS:
                    buttons.AddRange(new[] { btnSaveSettings, btnCheckLicense, btnExit });
                    break;
                case SCREEN.BOOT:
                    // BOOT has yes and exit only; yes raises YESEvent with the stored event.
                    buttons.AddRange(new[] { btnYes, btnExit });
                    break;
                // NONE leaves the grid empty after the clear below.
                case SCREEN.NONE:
                    break;
                default:
                    // The main screen before the live trace: its control buttons wait for the trace
                    // (ButtonsControl_enable).
                    buttons.AddRange(new[] { btnAuto, btnId, btnGain, btnRate, btnMuscolar, btnGrid, btnLayout, btnArrhythmia, btnPrintRealtime, btnRev, btnExam, btnWorkingList, btnSettings, btnExit });
                    break;
            }

            // Children and rows are both cleared, so the row count always equals the number of
            // buttons shown.
            myCntButton.myGrid.Children.Clear();
            myCntButton.myGrid.RowDefinitions.Clear();
            int row = 0;
            foreach (Button button in buttons)
            {
                myCntButton.myGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The buttons whose state the acquisition or the selection sets keep it.
                if (button != btnRev && button != btnForce)
                {
                    button.IsEnabled = true;
                }
                // Rows are numbered from 0 in list order; one Auto row was just added for this
                // button.
                Grid.SetRow(button, row++);
                myCntButton.myGrid.Children.Add(button);
            }
            if (screen == SCREEN.ARCHIVE)
            {
                // Archive actions stay grey until something is selected; exit and link all stay
                // enabled.
                ButtonsArchive_enable = false;
            }
            // Matches only the default case: REALTIME is excluded and no other list holds btnAuto.
            // There the control buttons and btnRev start disabled.
            if (screen != SCREEN.REALTIME && buttons.Contains(btnAuto))
            {
                ButtonsControl_enable = false;
                btnRev.IsEnabled = false;
            }
            // Run last, so the value buttons show SettingsCore as it is at the moment of the
            // rebuild.
            Captions();
        }

        /// <summary>
        /// Captions of the buttons that show the current value.
        /// </summary>
        private void Captions()
        {
            // Key from the integer value: a Gain of N looks up "enumeration.gain.g_N"; Rate uses
            // its own ToString and the layout its lowercased name.
            btnGain.Text = ResourceLocalizer.LocalizeString("enumeration.gain.g_" + ((int)SettingsCore.Gain).ToString());
            btnRate.Text = ResourceLocalizer.LocalizeString("enumeration.rate.r_" + SettingsCore.Rate.ToString());
            // Sets only the caption, through the FilterMuscolar setter; the stored setting is not
            // changed.
            FilterMuscolar = SettingsCore.FilterMuscolar;
            btnGrid.Text = ResourceLocalizer.LocalizeString("enumeration.grid." + GridName(SettingsCore.GridStyle));
            btnLayout.Text = ResourceLocalizer.LocalizeString("enumeration.leads_view." + SettingsCore.View.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// Any value other than EMPTY or SEMI is named "full".
        /// </summary>
        private static string GridName(GRID grid)
        {
            switch (grid)
            {
                case GRID.EMPTY: return "empty";
                case GRID.SEMI: return "semi";
                default: return "full";
            }
        }

        #endregion

        #region clicks

        /// <summary>
        /// The next of the distinct values of an enum after the current one, wrapping round.
        /// </summary>
        private static int Next(Type enumType, int current)
        {
            // Sorted, duplicate-free integer values: for values {0, 1, 2} and current 2, the index
            // is 2 and (2 + 1) % 3 = 0 gives 0. A current value not in the enum has index -1 and
            // so gives the first value.
            int[] values = Enum.GetValues(enumType).Cast<object>().Select(v => Convert.ToInt32(v)).Distinct().OrderBy(v => v).ToArray();
            int i = Array.IndexOf(values, current);
            return values[(i + 1) % values.Length];
        }

        private void btnGain_Click(object sender, EventArgs e)
        {
            // Only the next gain is computed and sent, as a double sender; SettingsCore.Gain is
            // not written here, so Captions shows the new value only if a handler has stored it.
            double gain = Next(typeof(GAIN), (int)SettingsCore.Gain);
            GAINEvent?.Invoke(gain, e);
            Captions();
        }

        private void btnRate_Click(object sender, EventArgs e)
        {
            // Rate is written to SettingsCore before the event, so handlers and Captions already
            // see the new value.
            SettingsCore.Rate = Next(typeof(RATE), SettingsCore.Rate);
            RATEEvent?.Invoke(this, e);
            Captions();
        }

        private void btnMuscolar_Click(object sender, EventArgs e)
        {
            // The sender is the next LPFreq as an int; storing the setting is left to the handler.
            MUSCOLAREvent?.Invoke(Next(typeof(LPFreq), (int)SettingsCore.FilterMuscolar), e);
            Captions();
        }

        private void btnGrid_Click(object sender, EventArgs e)
        {
            int grid = Next(typeof(GRID), (int)SettingsCore.GridStyle);
            // Values above FULL go back to EMPTY, keeping the cycle within EMPTY to FULL even if
            // GRID has further members.
            if (grid > (int)GRID.FULL)
            {
                grid = (int)GRID.EMPTY;
            }
            GRIDEvent?.Invoke(grid, e);
            Captions();
        }

        private void btnLayout_Click(object sender, EventArgs e)
        {
            // A current view missing from the allowed set gives index -1 and so the first allowed
            // view.
            LEADS_VIEW[] views = Views();
            int i = Array.IndexOf(views, SettingsCore.View);
            ChangeLayout(views[(i + 1) % views.Length]);
        }

        /// <summary>
        /// The layouts of the screen shown: the acquired exam, the review or the live trace.
        /// </summary>
        private LEADS_VIEW[] Views()
        {
            // Created on first need for the current lead count; later calls reuse the instance.
            if (ViewFacility.Instance == null)
            {
                ViewFacility.Create(LeadFacility.Instance.NumOfLeads);
            }
            switch (_screen)
            {
                case SCREEN.ACQUIRED: return ViewFacility.Instance.Auto;
                case SCREEN.REVISION: return ViewFacility.Instance.Revision;
                default: return ViewFacility.Instance.Realtime;
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // The same print button raises a different event on the archive.
            if (_screen == SCREEN.ARCHIVE)
            {
                PRINTArchiveEvent?.Invoke(this, e);
            }
            else
            {
                PRINTEvent?.Invoke(this, e);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Only the working list has its own delete event.
            if (_screen == SCREEN.WORKING_LIST)
            {
                WORKINGLIST_DELETEEvent?.Invoke(this, e);
            }
            else
            {
                DELETEEvent?.Invoke(this, e);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Without a matching screen, which includes the report confirmation question, ok
            // raises CONFIRMEvent.
            switch (_screen)
            {
                case SCREEN.SEARCH: SEARCHOKEvent?.Invoke(this, e); break;
                case SCREEN.WORKING_LIST: WORKINGLIST_OKEvent?.Invoke(this, e); break;
                case SCREEN.UPDATE: IDEvent?.Invoke(this, e); break;
                default: CONFIRMEvent?.Invoke(this, e); break;
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Archive and settings return to the main screen; REALTIME, BOOT and any other screen
            // raise QUITEvent.
            switch (_screen)
            {
                case SCREEN.ACQUIRED: EXITACQUIREDEvent?.Invoke(this, e); break;
                case SCREEN.QUESTION_AREYOUSURE: EXITINTERPRETATIONEvent?.Invoke(this, e); break;
                case SCREEN.REVISION: EXITREVISIONEvent?.Invoke(this, e); break;
                case SCREEN.SEARCH: EXITSEARCHEvent?.Invoke(this, e); break;
                case SCREEN.WORKING_LIST: EXITWORKINGLISTEvent?.Invoke(this, e); break;
                case SCREEN.UPDATE: EXITIDEvent?.Invoke(this, e); break;
                case SCREEN.ARCHIVE:
                case SCREEN.SETTINGS: MAINEvent?.Invoke(this, e); break;
                default: QUITEvent?.Invoke(this, e); break;
            }
        }

        /// <summary>
        /// The answer goes with the event asked about. On LOCK_IDLE the reset-patient question
        /// (NEW) returns to the main screen with the answer, and the exit question (EXIT) goes on to
        /// the exit of the review or back to it.
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            if (_screen == SCREEN.LOCK_IDLE)
            {
                if (_events == EVENTS.EXIT)
                {
                    EXITREVISIONEvent?.Invoke(this, new DialogEventsArgs(_events, true));
                }
                else
                {
                    MAINEvent?.Invoke(this, new DialogEventsArgs(_events, true));
                }
                return;
            }
            // On every other screen the answer goes out as a DialogEventsArgs holding the stored
            // event and true.
            YESEvent?.Invoke(this, new DialogEventsArgs(_events, true));
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            // On LOCK_IDLE, no to EXIT returns to the review through REVISIONEvent; no to any
            // other event returns to the main screen with false.
            if (_screen == SCREEN.LOCK_IDLE)
            {
                if (_events == EVENTS.EXIT)
                {
                    REVISIONEvent?.Invoke(this, new DialogEventsArgs(_events, false));
                }
                else
                {
                    MAINEvent?.Invoke(this, new DialogEventsArgs(_events, false));
                }
                return;
            }
            // On every other screen the answer goes out as a DialogEventsArgs holding the stored
            // event and false.
            NOEvent?.Invoke(this, new DialogEventsArgs(_events, false));
        }

        #endregion

        #region layout

        /// <summary>
        /// Takes the layout to one the screen allows; unless onlyValidate, it is applied through
        /// LAYOUTEvent.
        /// </summary>
        public void ChangeLayout(LEADS_VIEW view, bool onlyValidate = false)
        {
            // Views also creates ViewFacility when needed, so Instance is set before Convert is
            // called.
            LEADS_VIEW[] views = Views();
            LEADS_VIEW valid = ViewFacility.Instance.Convert(views, view);
            // Convert does not check all its swaps against the set again.
            if (!views.Contains(valid))
            {
                // The first allowed layout is the fallback.
                valid = views[0];
            }
            if (!onlyValidate)
            {
                // The sender is the layout as an int; SettingsCore.View is not written here.
                LAYOUTEvent?.Invoke((int)valid, EventArgs.Empty);
            }
            // The caption follows the validated layout even when only validating.
            btnLayout.Text = ResourceLocalizer.LocalizeString("enumeration.leads_view." + valid.ToString().ToLowerInvariant());
        }

        #endregion

        #region captions and states

        public PATIEN_STAT btnStat_caption
        {
            // The key is the lowercased member name under "enumeration.patient_stat.".
            set { btnStat.Text = ResourceLocalizer.LocalizeString("enumeration.patient_stat." + value.ToString().ToLowerInvariant()); }
        }

        public DISPLAY_SELECTIONMODE btnCaliber_caption
        {
            // A localized word followed by the raw member name, which is not localized.
            set { btnCaliber.Text = ResourceLocalizer.LocalizeString("pagebuttonview.caliber") + " " + value.ToString(); }
        }

        /// <summary>
        /// A saved exam is updated, a new one saved.
        /// </summary>
        public bool btnSaveUpdate_caption
        {
            set { btnSave.Text = ResourceLocalizer.LocalizeString(value ? "pagebuttonview.update" : "pagebuttonview.save"); }
        }

        /// <summary>
        /// True before the first press (start), false while a realtime print runs (stop).
        /// </summary>
        public bool btnPrintRealtime_caption
        {
            set { btnPrintRealtime.Text = ResourceLocalizer.LocalizeString(value ? "pagebuttonview.print_realtime" : "pagebuttonview.print_realtime_stop"); }
        }

        public bool btnArrhythmia_caption
        {
            set { btnArrhythmia.Text = ResourceLocalizer.LocalizeString("pagebuttonview.arrhythmia") + (value ? " (on)" : " (off)"); }
        }

        public LPFreq FilterMuscolar
        {
            get { return SettingsCore.FilterMuscolar; }
            // The getter reads the setting; the setter changes only the caption. lpfreqOff uses
            // the key "lpfreqoff", and a member with value 40 would use "lpfreq40hz".
            set { btnMuscolar.Text = ResourceLocalizer.LocalizeString("enumeration.lpfreq." + (value == LPFreq.lpfreqOff ? "lpfreqoff" : "lpfreq" + ((int)value).ToString() + "hz")); }
        }

        /// <summary>
        /// Plain wrappers over single buttons; the setter-only ones cannot be read back.
        /// </summary>
        public bool btnExam_enable { get { return btnExam.IsEnabled; } set { btnExam.IsEnabled = value; } }
        public bool btnId_enable { get { return btnId.IsEnabled; } set { btnId.IsEnabled = value; } }
        public bool btnAuto_enable { get { return btnAuto.IsEnabled; } set { btnAuto.IsEnabled = value; } }
        public bool btnForce_enable { get { return btnForce.IsEnabled; } set { btnForce.IsEnabled = value; } }
        public bool btnRev_enable { get { return btnRev.IsEnabled; } set { btnRev.IsEnabled = value; } }
        public bool btnLink_enable { set { btnLink.IsEnabled = value; } }
        public bool btnSave_enable { get { return btnSave.IsEnabled; } set { btnSave.IsEnabled = value; } }
        public bool btnMuscolar_enable { set { btnMuscolar.IsEnabled = value; } }
        public bool btnDeleteRepeat_enable { set { btnDeleteRepeat.IsEnabled = value; } }
        public bool btnExit_enable { get { return btnExit.IsEnabled; } set { btnExit.IsEnabled = value; } }
        public bool btnCheckLicense_enable { get { return btnCheckLicense.IsEnabled; } set { btnCheckLicense.IsEnabled = value; } }
        public bool btnPrintRealtime_enable { get { return btnPrintRealtime.IsEnabled; } set { btnPrintRealtime.IsEnabled = value; } }
        public bool btnArrhythmia_enable { get { return btnArrhythmia.IsEnabled; } set { btnArrhythmia.IsEnabled = value; } }
        public bool btnSaveRevision_enable { set { btnSaveRevision.IsEnabled = value; } }

        private void SetEnable(bool value, params Button[] buttons)
        {
            foreach (Button button in buttons)
            {
                button.IsEnabled = value;
            }
        }

        public bool ButtonsAll_enable
        {
            // Acts only on the buttons currently in the grid; hidden buttons keep their state.
            set { SetEnable(value, myCntButton.myGrid.Children.OfType<Button>().ToArray()); }
        }

        public bool ButtonsDisplay_enable
        {
            set { SetEnable(value, btnGain, btnRate, btnMuscolar, btnGrid, btnLayout); }
        }

        public bool ButtonsOnlyPrintRealtime_enable
        {
            set
            {
                // Order matters: every shown button is set first, then print realtime alone is
                // flipped, so true leaves only it enabled and false enables everything but it.
                ButtonsAll_enable = !value;
                btnPrintRealtime.IsEnabled = value;
            }
        }

        public bool ButtonsArchive_enable
        {
            // Link all and exit are left out and stay usable with nothing selected.
            set { SetEnable(value, btnView, btnSelect, btnPrint, btnMail, btnLink, btnDelete); }
        }

        public bool ButtonsControl_enable
        {
            // The live-trace controls as one group; the default case of ChangeButton disables them
            // until the trace is running.
            set { SetEnable(value, btnAuto, btnPrintRealtime, btnArrhythmia, btnGain, btnRate, btnMuscolar, btnGrid, btnLayout); }
        }

        public bool ButtonsAuto_enable
        {
            set { SetEnable(value, btnForce, btnExitAuto); }
        }

        public bool ButtonsRevision_enable
        {
            set { SetEnable(value, btnSaveRevision, btnMail); }
        }

        #endregion

        /// <summary>
        /// The bar is laid out again once its first real size is known.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            // mySize starts at (0, 0), which equals Size.Empty, so only the first positive size is
            // recorded; later resizes return early without a rebuild.
            base.OnSizeAllocated(width, height);
            if (width <= 0 || height <= 0 || mySize != System.Drawing.Size.Empty)
            {
                return;
            }
            mySize = new System.Drawing.Size((int)width, (int)height);
            if (_shown)
            {
                // A forced rebuild through the parameterless ChangeButton, done only if a screen
                // was already shown; before that, the first ChangeButton call builds the bar.
                ChangeButton();
            }
        }
    }
}
