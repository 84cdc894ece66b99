/*
 * Shows one exam on a cntAcquired control. The constructor sets the control's icons, hands its
 * class-wide tap events over to this view and makes the control the view's content. Setting Exam
 * clears every caption and value label through Reset and InitLabel, then Load fills them from the
 * exam using localized strings and SettingsCore switches. Taps on the control are raised again as
 * this class's static events, with the view as sender. ResetRestore and ChangeExpandRestore swap
 * the expand icon between two images, and _restore carries that state between calls.
 */
using System;
using Cyrinor.Localization;
using Xamarin.Forms;
using NLog;
using Cyrinor.controls;
using Cyrinor.database;

namespace Cyrinor.views
{

    /// <summary>
    /// Wraps one cntAcquired control. A static field tracks the latest instance, so only that
    /// instance stays subscribed to the control's class-wide events.
    /// </summary>
    public class PageAcquiredView : ContentView
    {
        #region VARIABLES

        /// <summary>
        /// The control passed to the constructor, held by this instance. Reset, Load and the
        /// expand icon of this view act on it.
        /// </summary>
        private cntAcquired myCntAcquired;
        /// <summary>
        /// Expand toggle state that ChangeExpandRestore reads and flips. It is false until
        /// ResetRestore or a first toggle sets it.
        /// </summary>
        private bool _restore;
        /// <summary>
        /// Exam given through the Exam setter and read only by Load. It is null until the setter
        /// runs.
        /// </summary>
        private Exam myExam;
        /// <summary>
        /// Latest instance built. The next constructor uses it to detach that instance's handlers
        /// before attaching its own, so handlers don't pile up on the static events.
        /// </summary>
        private static PageAcquiredView current;

        #endregion


        #region CONSTRUCTOR


        /// <summery>
        /// Create ECG-Acquired Screen
        /// </summery>
        public PageAcquiredView(cntAcquired control)
        {
            myCntAcquired = control;

            // Each icon is looked up in SettingsCore.DContentRes by its IMAGELIST member name and
            // cast to ImageSource. The expand icon starts as ic_revision, the same image
            // ChangeExpandRestore shows when _restore is true.
            myCntAcquired.imgPatient.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.ic_patient.ToString()];
            myCntAcquired.imgExpand.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.ic_revision.ToString()];
            myCntAcquired.imgTimeOfAcquisition.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.ic_time.ToString()];
            myCntAcquired.imgInterpretation.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.ic_interpretation.ToString()];

            // These are static events on cntAcquired, so the handlers stay attached to the class,
            // not to the control passed in. A new PageAcquiredView (the main screen created again)
            // takes them over from the one before, which is let go.
            if (current != null)
            {
                cntAcquired.IDEvent -= current.GridId_MouseDown;
                cntAcquired.INTEREvent -= current.GridRevision_MouseDown;
                cntAcquired.EXPAND_IDEvent -= current.EXPAND_IDEventCall;
            }
            // Recorded before attaching, so the next construction can find and remove exactly
            // these handlers.
            current = this;
            cntAcquired.IDEvent += GridId_MouseDown;
            cntAcquired.INTEREvent += GridRevision_MouseDown;
            cntAcquired.EXPAND_IDEvent += EXPAND_IDEventCall;

            // The control becomes this view's content only after its icons and tap handlers
            // are set.
            this.Content = myCntAcquired;
        }

        /// <summary>
        /// Passes the height straight to the control. This view keeps no size of its own.
        /// </summary>
        public void SetGridHeight(double value)
        {
            myCntAcquired.SetGridHeight(value);
        }

        /// <summary>
        /// Exposes the control's stat label so outside code can read or change it after Load. A
        /// later Exam assignment overwrites it again.
        /// </summary>
        public Label lblStat
        {
            get
            {
                return myCntAcquired.lblStat;
            }
        }

        /// <summery>
        /// Entry point of an exam
        /// </summery>
        public Exam Exam
        {
            // Write-only, and the order matters: Reset clears text and layout left from the
            // previous exam before Load writes the new one. Load reads myExam without a null
            // check, so a null value throws NullReferenceException inside Load after the labels
            // have already been cleared.
            set
            {
                Reset();
                myExam = value;
                Load();
            }
        }

        /// <summary>
        /// Applies InitLabel to each caption and value label of the control, so every label starts
        /// from the same empty text, zero margin, centred layout and small font before Load.
        /// IsVisible is not touched here.
        /// </summary>
        private void Reset()
        {
            InitLabel(myCntAcquired.lblPatientId);
            InitLabel(myCntAcquired.lblLastname);
            InitLabel(myCntAcquired.lblFirstname);
            InitLabel(myCntAcquired.lblGender);
            InitLabel(myCntAcquired.lblBirthDate);
            InitLabel(myCntAcquired.lblAge);

            // Accession Number
            InitLabel(myCntAcquired.cptAccessionNumber);
            InitLabel(myCntAcquired.lblAccessionNumber);

            // Technician
            InitLabel(myCntAcquired.cptTechnician);
            InitLabel(myCntAcquired.lblTechnician);

            InitLabel(myCntAcquired.lblRace);

            // Height
            InitLabel(myCntAcquired.cptHeight);
            InitLabel(myCntAcquired.lblHeight);

            // Weight
            InitLabel(myCntAcquired.cptWeight);
            InitLabel(myCntAcquired.lblWeight);

            // Blood pressure
            InitLabel(myCntAcquired.cptBloodPressure);
            InitLabel(myCntAcquired.lblBloodPressure);

            InitLabel(myCntAcquired.lblTimeOfAcquisition);

            InitLabel(myCntAcquired.cptHR);
            InitLabel(myCntAcquired.lblHR);

            InitLabel(myCntAcquired.cptAvgRR);
            InitLabel(myCntAcquired.lblAvgRR);

            InitLabel(myCntAcquired.cptPR);
            InitLabel(myCntAcquired.lblPR);

            InitLabel(myCntAcquired.cptQRS);
            InitLabel(myCntAcquired.lblQRS);

            InitLabel(myCntAcquired.cptQTQTcH);
            InitLabel(myCntAcquired.lblQTQTcH);

            InitLabel(myCntAcquired.cptQTcB);
            InitLabel(myCntAcquired.lblQTcB);

            InitLabel(myCntAcquired.cptQTcF);
            InitLabel(myCntAcquired.lblQTcF);

            InitLabel(myCntAcquired.cptAxys);
            InitLabel(myCntAcquired.lblAxys);

            InitLabel(myCntAcquired.cptSv);
            InitLabel(myCntAcquired.lblSv);

            InitLabel(myCntAcquired.cptSokLyon);
            InitLabel(myCntAcquired.lblSokLyon);

            // Interpretation
            InitLabel(myCntAcquired.lblInterpretation);

            InitLabel(myCntAcquired.cptPhysician);
            InitLabel(myCntAcquired.lblPhysician);

            InitLabel(myCntAcquired.cptStat);
            InitLabel(myCntAcquired.lblStat);

            InitLabel(myCntAcquired.cptOverall);
            InitLabel(myCntAcquired.lblOverall);

            InitLabel(myCntAcquired.lblConclusion);

            // Confirmation status
            InitLabel(myCntAcquired.cptConfirmed);
            InitLabel(myCntAcquired.lblConfirmed);
        }

        /// <summary>
        /// Device.GetNamedSize gives the platform's Small size for a Label, so the absolute font
        /// size depends on the device.
        /// </summary>
        private void InitLabel(Label lbl)
        {
            lbl.Text = string.Empty;
            lbl.Margin = new Thickness(0, 0, 0, 0);
            lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
            lbl.VerticalTextAlignment = TextAlignment.Center;

            lbl.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        }

        /// <summary>
        /// l_value is reused as scratch for each localized string. Keys are built by appending the
        /// lower-cased ToString of an exam value to a fixed prefix. For example, a Gender printing
        /// as Male looks up enumeration.patient_gender.male.
        /// </summary>
        private void Load()
        {
            string l_value = string.Empty;

            myCntAcquired.lblPatientId.Text = myExam.PatientId;
            myCntAcquired.lblLastname.Text = myExam.Lastname;
            myCntAcquired.lblFirstname.Text = myExam.Firstname;

            l_value = ResourceLocalizer.LocalizeString("enumeration.patient_gender." + myExam.Gender.ToString().ToLowerInvariant());
            myCntAcquired.lblGender.Text = l_value;

            if (myExam.BirthDate.HasValue)
            {
                // In a custom format the slash is the current culture's date separator. So 5 March
                // 1970 shows as 1970/03/05 under the invariant culture, but may use another
                // separator elsewhere.
                myCntAcquired.lblBirthDate.Text = myExam.BirthDate.Value.ToString("yyyy/MM/dd");
            }
            else
            {
                myCntAcquired.lblBirthDate.Text = string.Empty;
            }

            l_value = ResourceLocalizer.LocalizeString("enumeration.age_type." + myExam.AgeUnit.ToString().ToLowerInvariant());
            // Joins the number, a space and the localized unit. For example, Age 42 is followed by
            // the text stored under enumeration.age_type. plus the lower-cased unit name.
            myCntAcquired.lblAge.Text = myExam.Age.ToString() + " " + l_value;

            // When hidden, both the caption and the value label are hidden and keep the empty text
            // Reset gave them. Otherwise the caption is localized and the value is shown.
            if (SettingsCore.AccessionNumber == Enumeration.ACCESSION_NUMBER.hidden)
            {
                myCntAcquired.cptAccessionNumber.IsVisible = false;
                myCntAcquired.lblAccessionNumber.IsVisible = false;
            }
            else
            {
                l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptAccessionNumber");
                myCntAcquired.cptAccessionNumber.Text = l_value;
                myCntAcquired.lblAccessionNumber.Text = myExam.AccessionNumber.ToString();
            }

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptTechnician");
            myCntAcquired.cptTechnician.Text = l_value;
            myCntAcquired.lblTechnician.Text = myExam.Technician.ToString();

            // With race display off, the value shows a fixed "---" instead of a localized race.
            if (!SettingsCore.DisplayRace)
            {
                myCntAcquired.lblRace.Text = "---"; 
            }
            else
            {
                l_value = ResourceLocalizer.LocalizeString("enumeration.patient_race."+myExam.Race.ToString().ToLowerInvariant());
                myCntAcquired.lblRace.Text = l_value;
            }
            
            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptHeight");
            myCntAcquired.cptHeight.Text = l_value;
            // The number comes first, then a space, then the text stored under
            // enumeration.patient_height. plus the lower-cased unit name. Weight below is built
            // the same way.
            l_value = myExam.Height.ToString() + " " + ResourceLocalizer.LocalizeString("enumeration.patient_height." + myExam.HeightUM.ToString().ToLowerInvariant());
            myCntAcquired.lblHeight.Text = l_value;

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptWeight");
            myCntAcquired.cptWeight.Text = l_value;
            l_value = myExam.Weight.ToString() + " " + ResourceLocalizer.LocalizeString("enumeration.patient_weight." + myExam.WeightUM.ToString().ToLowerInvariant());
            myCntAcquired.lblWeight.Text = l_value;

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptBloodPressure");
            myCntAcquired.cptBloodPressure.Text = l_value;
            // Systolic and Distolic are joined with a slash. For example, 120 and 80 give
            // "120/80", followed by the localized mmHg text.
            myCntAcquired.lblBloodPressure.Text = myExam.Systolic.ToString() + "/" + myExam.Distolic.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.mmHg");

            myCntAcquired.lblTimeOfAcquisition.Text = myExam.TimeOfAcquisition.ToString();

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptHR");
            myCntAcquired.cptHR.Text = l_value;
            myCntAcquired.lblHR.Text = myExam.HR.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.bpm");

            myCntAcquired.cptAvgRR.Text = ResourceLocalizer.LocalizeString("pageacquiredview.cptAvgRR");
            myCntAcquired.lblAvgRR.Text = myExam.AvgRR.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.ms");

            myCntAcquired.cptPR.Text = ResourceLocalizer.LocalizeString("pageacquiredview.cptPR");
            myCntAcquired.lblPR.Text = myExam.PR.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.ms"); ;

            myCntAcquired.cptQRS.Text = ResourceLocalizer.LocalizeString("pageacquiredview.cptQRS");
            myCntAcquired.lblQRS.Text = myExam.QRS.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.ms");

            myCntAcquired.cptQTQTcH.Text = ResourceLocalizer.LocalizeString("pageacquiredview.cptQTQTcH");
            // QT and QTCH share one label. For example, 400 and 420 give "400/420" followed by the
            // localized ms text.
            myCntAcquired.lblQTQTcH.Text = myExam.QT.ToString() + "/" + myExam.QTCH.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.ms");

            myCntAcquired.cptQTcB.Text = ResourceLocalizer.LocalizeString("pageacquiredview.cptQTcB");
            // When the QTcB setting is off, the caption is still filled but the value becomes
            // "---" with the ms unit, so the row keeps its shape. QTcF below follows the same
            // rule.
            if(SettingsCore.QTcB)
                myCntAcquired.lblQTcB.Text = myExam.QTCB.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.ms");
            else
                myCntAcquired.lblQTcB.Text = "--- " + ResourceLocalizer.LocalizeString("pageacquiredview.ms");
            myCntAcquired.cptQTcF.Text = ResourceLocalizer.LocalizeString("pageacquiredview.cptQTcF");
            if (SettingsCore.QTcF)
                myCntAcquired.lblQTcF.Text = myExam.QTCF.ToString() + " " + ResourceLocalizer.LocalizeString("pageacquiredview.ms");
            else
                myCntAcquired.lblQTcF.Text = "--- " + ResourceLocalizer.LocalizeString("pageacquiredview.ms"); 

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptAxys");
            myCntAcquired.cptAxys.Text = l_value;
            // The degree sign is a fixed literal and is not localized.
            myCntAcquired.lblAxys.Text = myExam.AXYS.ToString() + " °";

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.soklyon");
            myCntAcquired.cptSokLyon.Text = l_value;
            // The text under pageacquiredview.mv is appended with no space before it, unlike the
            // ms values above. Sv below does the same.
            myCntAcquired.lblSokLyon.Text = myExam.SokLyon.ToString() + ResourceLocalizer.LocalizeString("pageacquiredview.mv");

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.sv1r56");
            myCntAcquired.cptSv.Text = l_value;
            myCntAcquired.lblSv.Text = myExam.Sv.ToString() + ResourceLocalizer.LocalizeString("pageacquiredview.mv");

            // Interpretation
            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.lblInterpretation");
            // This label gets only a localized heading; no exam value goes in it.
            myCntAcquired.lblInterpretation.Text = l_value;

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptPhysician");
            myCntAcquired.cptPhysician.Text = l_value;
            myCntAcquired.lblPhysician.Text = myExam.Physician.ToString();

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptStat");
            myCntAcquired.cptStat.Text = l_value;
            l_value = ResourceLocalizer.LocalizeString("enumeration.patient_stat."+myExam.Stat.ToString().ToLowerInvariant());
            myCntAcquired.lblStat.Text = l_value;

            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptOverall");
            myCntAcquired.cptOverall.Text = l_value;
            l_value = ResourceLocalizer.LocalizeString("enumeration.exam_overall."+myExam.Overall.ToString().ToLowerInvariant());
            myCntAcquired.lblOverall.Text = l_value;

            myCntAcquired.lblConclusion.Text = myExam.Conclusion.ToString();

            // Confirmation status
            l_value = ResourceLocalizer.LocalizeString("pageacquiredview.cptConfirmed");
            myCntAcquired.cptConfirmed.Text = l_value;
            // The status text is looked up even when PrintRecordStatus is off; in that case "---"
            // replaces it.
            l_value = ResourceLocalizer.LocalizeString("enumeration.exam_status."+myExam.Confirmed.ToString().ToLowerInvariant());

            if (SettingsCore.PrintRecordStatus)
            {
                myCntAcquired.lblConfirmed.Text = l_value;
            }
            else
            {
                myCntAcquired.lblConfirmed.Text = "---"; 
            }
        }

        #endregion

        /// <summary>
        /// Click Event on the layout id
        /// </summary>
        public  static event EventHandler IDEvent;
        /// <summary>
        /// Raises the control's ID tap again as this class's static IDEvent, with the view rather
        /// than the control as sender. Listeners subscribe here instead of to cntAcquired.
        /// </summary>
        public void GridId_MouseDown(object sender, EventArgs e)
        {
            IDEvent(this, e);
        }

        /// <summary>
        /// Click Event on the layout interpretation
        /// </summary>
        public static  event EventHandler INTEREvent;
        /// <summary>
        /// Same pattern for the interpretation area tap, raised as INTEREvent.
        /// </summary>
        public void GridRevision_MouseDown(object sender, EventArgs e)
        {
            INTEREvent(this, e);
        }

        // Evénement chevron
        public static event EventHandler EXPAND_IDEvent;
        /// <summary>
        /// Same pattern for the expand icon tap, raised as EXPAND_IDEvent.
        /// </summary>
        public void EXPAND_IDEventCall(object sender, EventArgs e)
        {
            EXPAND_IDEvent(this, e);
        }

        /// <summary>
        /// Sets the state, then toggles once. With the default false, the icon becomes ic_restore
        /// and _restore ends true. With true, the icon becomes ic_revision and _restore ends false.
        /// </summary>
        public void ResetRestore(bool restore = false)
        {
            _restore = restore;
            ChangeExpandRestore();
        }

        /// <summary>
        /// Shows ic_restore when _restore is false and ic_revision when it is true, then flips
        /// _restore and returns the new value. Two calls in a row bring the icon and the state back
        /// to where they started.
        /// </summary>
        public bool ChangeExpandRestore()
        {
            if (!_restore)
            {
                myCntAcquired.imgExpand.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.ic_restore.ToString()];
            }
            else
            {
                myCntAcquired.imgExpand.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.ic_revision.ToString()];
            }

            _restore = !_restore;

            return _restore;
        }
    }
}
