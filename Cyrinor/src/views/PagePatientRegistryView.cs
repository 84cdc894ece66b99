/*
 * Edits the patient part of an Exam in a Xamarin.Forms view that shows one of three tabs
 * (identity, clinical values, other contact data) as label and field rows in the grid of the
 * cntPatientRegistry control it is given, with the tab buttons in that control's button grid.
 * Setting Exam merges the incoming exam into a held exam, and Load copies it into the controls;
 * reading Exam runs Save to copy the controls back and returns myExam.Clone(). The held exam,
 * every control, the current tab and the required-field list are static, so all instances share
 * them. Change builds the grid only after OnSizeAllocated has recorded a non-empty size, and
 * InitializeControl must create the controls before InitializeFields, Load or Save use them.
 * Focus-lost handlers keep age, age unit and birth date consistent by comparing them against the
 * values Load snapshots.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using NLog;
using Cyrinor.database;
using Cyrinor.Localization;
using Cyrinor.scp;
using Cyrinor.behavior;
using Cyrinor.controls;
using Cyrinor.uicontrols;
using Xamarin;
using Xamarin.Forms.PlatformConfiguration;

namespace Cyrinor.views
{
    public partial class PagePatientRegistryView : ContentView
    {		
        /// <summary>
        /// Save writes the raw SelectedTag of the gender, race and age unit pickers to this logger
        /// at Trace level.
        /// </summary>
        private static Logger myLogger = LogManager.GetLogger("default");

        /// <summary>
        /// Walks _listOfRequiredFields in order and returns the first field that is still empty as
        /// Item2, or null when all are filled. Item1 is always the main registry tab, because
        /// Change places every field of that list there. _listOfRequiredFields is null until
        /// InitializeFields runs, so calling this earlier throws on Length. Example: with the id
        /// filled and the first name "", the loop stops at txtFirstname and returns it, and
        /// FocusField can then focus it.
        /// </summary>
        public (Enumeration.PATIENTREGISTRY_BUTTON, object) RequiredTabToComplete()
        {
            // Stays null unless an empty field is found; IsRequiredFieldsCompleted treats null as
            // "everything filled".
            object from = null;
            for (int i = 0; i < _listOfRequiredFields.Length; i++)
            {
                // GetType equality matches only exact Entry instances, not subclasses, so any
                // other type falls through to the later branches.
                if (_listOfRequiredFields[i].GetType() == typeof(Entry))
                {
                    Entry fld = (Entry)_listOfRequiredFields[i];
                    // "0" counts as empty because Load writes numbers back with ToString, so a
                    // blank numeric field shows "0". A null Text counts as empty too.
                    if (string.IsNullOrEmpty(fld.Text) || fld.Text == "0")
                    {
                        from = _listOfRequiredFields[i];
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (_listOfRequiredFields[i].GetType() == typeof(Cyrinor.uicontrols.DatePicker))
                {
                    if (((Cyrinor.uicontrols.DatePicker)_listOfRequiredFields[i]).SelectedDate.HasValue == false)
                    {
                        from = _listOfRequiredFields[i];
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (((viwPicker)_listOfRequiredFields[i]).SelectedIndex == 0)
                {
                    from = _listOfRequiredFields[i];
                    break;
                }
            }
            // The tab is fixed because every field in the list is shown on the main registry tab.
            return (Enumeration.PATIENTREGISTRY_BUTTON.PATIENTREGISTRY, from);
        }
        /// <summary>
        /// True only when RequiredTabToComplete finds no empty field. It reruns the whole scan, so
        /// InitializeFields must have run first.
        /// </summary>
        public bool IsRequiredFieldsCompleted()
        {
            if (RequiredTabToComplete().Item2 == null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Snapshots of age, age unit and birth date. Load takes them at its end and
        /// manage_LostFocus moves them forward; a lost-focus value that differs from its snapshot
        /// clears the exam's birth date. They are static, so all instances share them.
        /// </summary>
        private static int oldAge = 0;
        private static Enumeration.AGE_TYPE oldAgeUnit = Enumeration.AGE_TYPE.No;
        private static DateTime? oldBirthDate = null;
        //valori  vecchi
        private static Exam myExam = null;
        /// <summary>
        /// The getter has side effects. Unless no exam has been set (it then returns null), it
        /// first runs Save, which writes every control's current value into the held exam, and only
        /// then returns myExam.Clone(). The setter merges the given exam into the held one through
        /// Clone and refreshes all controls with Load, so the value must not be null.
        /// </summary>
        public Exam Exam { 
            get 
			{
				// Guards Save, which dereferences myExam, for the case where no exam has been set
				// yet.
				if (myExam == null)
				{
					return null;
				}
                Save();
                return myExam.Clone();
            }
            set 
			{ 
                Clone(value);
                Load();
            }
        }

        /// <summary>
        /// Merge rule: when the held exam is already saved and the incoming one comes from the
        /// working list, the held exam is kept. Only its identity, the management data copied by
        /// SCPHelper.CopyManagment, the accession number and the working list id are taken from the
        /// incoming exam. In every other case the held exam is replaced by from.Clone(); this
        /// includes having no held exam, because the ?. makes a null myExam compare false. from
        /// must not be null.
        /// </summary>
        private void Clone(Exam from)
        {
            if (myExam?.IsSaved == true && from.IsWorkingList == true)
            {
                myExam.CopyIdentity(from);
                SCPHelper.CopyManagment(from, myExam);
                myExam.AccessionNumber = from.AccessionNumber; //in this field there are the accession from the Ris 
                myExam.IdWorkingList = from.IdWorkingList;
            }
            else
            {
                myExam = from.Clone();
            }
        }
        /// <summary>
        /// Change returns immediately while this is false; it is static, so it gates every
        /// instance.
        /// </summary>
        private static bool enableChange = true;
        /// <summary>
        /// The tab currently shown, kept so that Change() without an argument and OnSizeAllocated
        /// rebuild the same tab. Change records a new tab only once a size is known.
        /// </summary>
        private static Enumeration.PATIENTREGISTRY_BUTTON patientregistry_Button = Enumeration.PATIENTREGISTRY_BUTTON.PATIENTREGISTRY;
        /// <summary>
        /// Host control set by the constructor; its myGrid receives the tab rows and its
        /// myGridButtons the three tab buttons. It is static, so every instance uses the control of
        /// the most recently constructed view.
        /// </summary>
        private static cntPatientRegistry myCntPatientRegistry = null;
        /// <summary>
        /// The fields that RequiredTabToComplete checks, in the order that decides which empty one
        /// is reported first; InitializeFields assigns it.
        /// </summary>
        private static object[] _listOfRequiredFields = null;
        /// <summary>
        /// Last size recorded by OnSizeAllocated, truncated to whole units. While it is (0,0),
        /// Change builds nothing. CalculateRowHeight and the row heights divide its height minus
        /// the button grid's HeightRequest.
        /// </summary>
        public System.Drawing.Size mySize = new System.Drawing.Size(0, 0);

        #region PATIENT ELEMENTS

        /// <summary>
        /// Tab buttons, recreated by ToolButton on every InitializeControl call; Change enables all
        /// three and then disables the button of the tab it shows.
        /// </summary>
        private static Xamarin.Forms.Button btnMainInfo;
        private static Xamarin.Forms.Button btnClinicalInfo;
        private static Xamarin.Forms.Button btnOtherInfo;
        private int _tabIndex;

        private static Entry txtPatientId;

        private static Entry txtFirstname;

        private static Entry txtLastname;

        private static viwPicker rdoGender;

        private static viwPicker rdoRace;

        private static Entry txtAddress;

        private static Entry txtCity;

        /// <summary>
        /// manage_LostFocus recognises this entry only by its Placeholder "txtAge", which Change
        /// sets.
        /// </summary>
        private static Entry txtAge;

        private static Entry txtMail;

        private static Entry txtTelephone;

        private static Entry txtCountry;

        private static Entry txtDepartmentId;

        private static Entry txtWeight;
        private static viwPicker pickWeightUM;

        private static Entry txtHeight;

        private static viwPicker rdoHeightUM;

        private static Entry txtSystolic;

        private static Entry txtDystolic;

        private static Entry txtDrugTherapy;

        private static Entry txtNote;

        private static Entry txtTechnician;

        private static Entry txtAccessionNumber;

        private static Entry txtSPO2;

        private static Entry txtIndication;

        private static Entry txtMobile;

        /// <summary>
        /// Named "pickAgeUnit" in InitializeControl; manage_LostFocus acts only on a viwPicker
        /// sender with that Name.
        /// </summary>
        private static viwPicker pickAgeUnit;

        /// <summary>
        /// Birth date, cleared by the X button. Choosing a date locks txtAge and pickAgeUnit when
        /// the field loses focus, and clearing it unlocks them.
        /// </summary>
        private static Cyrinor.uicontrols.DatePicker dteBirthDate;
        private static Cyrinor.uicontrols.Button btnClearBirthDate;

        private static Cyrinor.uicontrols.Label label = new Cyrinor.uicontrols.Label();
        /// <summary>
        /// Unit captions for weight and height. Load puts the localized unit in Content and the
        /// enum member name in Tag, and Save parses Tag back, so the units round-trip without user
        /// input.
        /// </summary>
        private static Cyrinor.uicontrols.Label lblWeightUM;
        private static Cyrinor.uicontrols.Label lblHeightUM;


        #endregion

        /// <summary>
        /// Builds the controls and tab buttons before setting Content. The final Change call
        /// returns at once because mySize is still empty, so it does not record the main tab. The
        /// grid is first filled when OnSizeAllocated reports a size, and it then shows whichever
        /// tab the static patientregistry_Button holds, which an earlier instance may have changed.
        /// </summary>
        public PagePatientRegistryView(cntPatientRegistry control)
        {
            myCntPatientRegistry = control;
            InitializeControl();
            Content = myCntPatientRegistry;
            Change(Enumeration.PATIENTREGISTRY_BUTTON.PATIENTREGISTRY);
        }

        /// <summary>
        /// Records the required fields, locks the identity fields for working-list exams, and
        /// attaches length limits and placeholder names. Behaviors.Add appends, so calling this
        /// twice on the same controls attaches the validators twice; controls recreated by
        /// InitializeControl start without them. It uses the current static controls, so it must
        /// run after InitializeControl.
        /// </summary>
        public void InitializeFields()
        {
            // This order is the order RequiredTabToComplete checks: id, first name, last name,
            // birth date, sex.
            _listOfRequiredFields = new object[] { txtPatientId, txtFirstname, txtLastname, dteBirthDate, rdoGender };
            // Each read of Exam runs Save and makes a clone, so every line of this block copies
            // the controls into the held exam again before reading IsWorkingList.
            if (Exam != null)
            {
                // For a working-list exam the identity fields (id, names, sex, birth date and its
                // X button, age, age unit, race) become read-only or disabled. For any other exam
                // they become editable again, because each flag is assigned rather than only set.
                txtPatientId.IsReadOnly = Exam.IsWorkingList;
                txtFirstname.IsReadOnly = Exam.IsWorkingList;
                txtLastname.IsReadOnly = Exam.IsWorkingList;
                rdoGender.IsEnabled = !Exam.IsWorkingList;
                dteBirthDate.IsEnabled = !Exam.IsWorkingList;
                btnClearBirthDate.IsEnabled = !Exam.IsWorkingList;
                txtAge.IsReadOnly = Exam.IsWorkingList;
                pickAgeUnit.IsEnabled = !Exam.IsWorkingList;
                rdoRace.IsEnabled = !Exam.IsWorkingList;

                // The clinical and contact fields are locked the same way only when
                // SettingsCore.DisablePatientExtraData is on; otherwise their read-only state is
                // left as it was.
                if (SettingsCore.DisablePatientExtraData)
                {
                    txtDrugTherapy.IsReadOnly = Exam.IsWorkingList;
                    txtTechnician.IsReadOnly = Exam.IsWorkingList;
                    txtAccessionNumber.IsReadOnly = Exam.IsWorkingList;
                    txtMail.IsReadOnly = Exam.IsWorkingList;

                    txtAddress.IsReadOnly = Exam.IsWorkingList;

                    txtDepartmentId.IsReadOnly = Exam.IsWorkingList;
                    txtHeight.IsReadOnly = Exam.IsWorkingList;
                    txtWeight.IsReadOnly = Exam.IsWorkingList;
                    txtSystolic.IsReadOnly = Exam.IsWorkingList;
                    txtDystolic.IsReadOnly = Exam.IsWorkingList;
                    txtNote.IsReadOnly = Exam.IsWorkingList;
                    txtSPO2.IsReadOnly = Exam.IsWorkingList;
                    txtIndication.IsReadOnly = Exam.IsWorkingList;
                    txtMobile.IsReadOnly = Exam.IsWorkingList;
                    txtDrugTherapy.IsReadOnly = Exam.IsWorkingList;
                    txtNote.IsReadOnly = Exam.IsWorkingList;
                    txtTechnician.IsReadOnly = Exam.IsWorkingList;
                }
            }

            // The limits are 24 for the id and names, 40 for drug therapy and department, 30 for
            // technician, note and indication, 17 for the accession number, 4 for height and
            // weight, 3 for the pressures and SPO2, and 32 for mobile. The placeholders hold field
            // names, and AddField makes placeholder text transparent, so they are not visible.
            txtPatientId.Behaviors.Add(new MaxLengthValidator { MaxLength = 24 });
            txtPatientId.Placeholder = "txtPatientId";
            txtFirstname.Behaviors.Add(new MaxLengthValidator { MaxLength = 24 });
            txtFirstname.Placeholder = "txtFirstname";
            txtLastname.Behaviors.Add(new MaxLengthValidator { MaxLength = 24 });
            txtLastname.Placeholder = "txtLastname";
            txtDrugTherapy.Behaviors.Add(new MaxLengthValidator { MaxLength = 40 });
            txtDrugTherapy.Placeholder = "txtDrugTherapy";
            txtTechnician.Behaviors.Add(new MaxLengthValidator { MaxLength = 30 });
            txtTechnician.Placeholder = "txtTechnician";

            txtAccessionNumber.Behaviors.Add(new MaxLengthValidator { MaxLength = 17 });
            txtAccessionNumber.Placeholder = "txtAccessionNumber";
            txtMail.Behaviors.Add(new MaxLengthValidator { MaxLength = 64 });
            txtMail.Placeholder = "txtMail";
            txtMail.Behaviors.Add(new MaxLengthValidator { MaxLength= 4096 });
            txtAddress.Placeholder = "txtAddress";
            txtDepartmentId.Behaviors.Add(new MaxLengthValidator { MaxLength = 40 });
            txtDepartmentId.Placeholder = "txtDepartmentId";
            txtHeight.Behaviors.Add(new MaxLengthValidator { MaxLength = 4 });
            txtHeight.Placeholder = "txtHeight";
            txtWeight.Behaviors.Add(new MaxLengthValidator { MaxLength = 4 });
            txtWeight.Placeholder = "txtWeight";
            txtSystolic.Behaviors.Add(new MaxLengthValidator { MaxLength = 3 });
            txtSystolic.Placeholder = "txtSystolic";
            txtDystolic.Behaviors.Add(new MaxLengthValidator { MaxLength = 3 });
            txtDystolic.Placeholder = "txtDystolic";
            txtNote.Behaviors.Add(new MaxLengthValidator { MaxLength = 30 });
            txtNote.Placeholder = "txtNote";
            txtSPO2.Behaviors.Add(new MaxLengthValidator { MaxLength = 3 });
            txtSPO2.Placeholder = "txtSPO2";
            txtIndication.Behaviors.Add(new MaxLengthValidator { MaxLength = 30 });
            txtIndication.Placeholder = "txtIndication";
            txtMobile.Behaviors.Add(new MaxLengthValidator { MaxLength = 32});
            txtMobile.Placeholder = "txtMobile";
        }

        /// <summary>
        /// Replaces the held exam with the result of MainFormView.ResetExam, clears the birth date
        /// through the X button's handler (which also re-enables age and age unit), then refills
        /// every control with Load. The clear runs first so the enabled states it restores survive;
        /// Load then overwrites the age text and unit it set.
        /// </summary>
        public void New()
        {
            myExam= MainFormView.ResetExam(myExam, true, true);
            btnClearBirthDate_Click(this,null);
            Load();
        }

        /// <summary>
        /// Copies every control into the held exam; in this view only the Exam getter calls it.
        /// Numeric entries follow one rule: a parsable number is stored, empty text stores 0, and
        /// any other text, or null, leaves the exam's previous value.
        /// </summary>
        private void Save()
        {
            //saving the exam
            myExam.PatientId = txtPatientId.Text;
            myExam.Firstname = txtFirstname.Text;
            myExam.Lastname = txtLastname.Text;

            //gender
            myLogger.Trace(rdoGender.SelectedTag);
            Enumeration.PATIENT_GENDER eGender = Enumeration.PATIENT_GENDER.UnknownSex;
            // When SelectedTag is null or is not a member name, Enum.TryParse sets eGender to the
            // enum's default value, which replaces the UnknownSex it was initialised with.
            Enum.TryParse<Enumeration.PATIENT_GENDER>(rdoGender.SelectedTag, out eGender);
            myExam.Gender = eGender;
            myLogger.Trace(rdoRace.SelectedTag);
            Enumeration.PATIENT_RACE eRace = Enumeration.PATIENT_RACE.NotApplicable;
            Enum.TryParse<Enumeration.PATIENT_RACE>(rdoRace.SelectedTag, out eRace);
            myExam.Race = eRace;

            myExam.Address = txtAddress.Text;
            myExam.BirthDate = dteBirthDate.SelectedDate;
            int iValue = 0;
            // The text is trimmed first; a null or non-numeric age parses to 0.
            Int32.TryParse(txtAge.Text?.Trim(), out iValue);
            myExam.Age = iValue;

            // An age of 0 forces the unit to No whatever the picker shows, and a unit of No then
            // drops the birth date below, so a date without an age is not saved. Example: age ""
            // gives 0, then AgeUnit No, then BirthDate null.
            if (myExam.Age == 0)
            {
                myExam.AgeUnit = Enumeration.AGE_TYPE.No;
            }
            else
            {
                Enumeration.AGE_TYPE eAge_Type = Enumeration.AGE_TYPE.No;
                myLogger.Trace(pickAgeUnit.SelectedTag);
                Enum.TryParse<Enumeration.AGE_TYPE>(pickAgeUnit.SelectedTag, out eAge_Type);
                myExam.AgeUnit = eAge_Type;
            }

            if (myExam.AgeUnit == Enumeration.AGE_TYPE.No)
            {
                myExam.BirthDate = null;
            }

            myExam.Mail = txtMail.Text;

            //department
            iValue = 0;
            // The department is assigned only when the text parses, so emptying the entry keeps
            // the previous id.
            if (txtDepartmentId.Text != null && Int32.TryParse(txtDepartmentId.Text, out iValue))
            {
                myExam.DepartmentId = iValue;
            }

            //weight          
            if ((txtWeight.Text != null && Int32.TryParse(txtWeight.Text, out iValue)) ||
                ((txtWeight.Text != null && txtWeight.Text == string.Empty)))
            {
                // Reached on a number or on empty text. For empty text the failed TryParse above
                // has already set iValue to 0, so Weight becomes 0. Example: "72" stores 72, ""
                // stores 0, and "7a" keeps the old weight.
                myExam.Weight = iValue;
            }

            //weightUM
            Enumeration.PATIENT_WEIGHT eWeightUM = Enumeration.PATIENT_WEIGHT.No;
            // The unit comes from the label's Tag, which Load filled from the exam rather than
            // from any picker, so it is written back unchanged.
            Enum.TryParse<Enumeration.PATIENT_WEIGHT>(lblWeightUM.Tag?.ToString(), out eWeightUM);
            myExam.WeightUM = eWeightUM;

            //height
            if ((txtHeight.Text != null && Int32.TryParse(txtHeight.Text, out iValue)) ||
                ((txtHeight.Text != null && txtHeight.Text == string.Empty)))
            {
                // Same rule as weight: a number is stored, empty text stores 0, and other text
                // keeps the old height.
                myExam.Height = iValue;
            }

            //heightUM
            Enumeration.PATIENT_HEIGHT eHeightUM = Enumeration.PATIENT_HEIGHT.No;
            Enum.TryParse<Enumeration.PATIENT_HEIGHT>(lblHeightUM.Tag?.ToString(), out eHeightUM);
            myExam.HeightUM = eHeightUM;

            //systolic
            if ((txtSystolic.Text != null && Int32.TryParse(txtSystolic.Text, out iValue)) ||
                ((txtSystolic.Text != null && txtSystolic.Text == string.Empty)))
            {
                myExam.Systolic = iValue;
            }
            //diastolic
            if ((txtDystolic.Text != null && Int32.TryParse(txtDystolic.Text, out iValue)) ||
                ((txtDystolic.Text != null && txtDystolic.Text == string.Empty)))
            {
                myExam.Distolic = iValue;
            }

            myExam.DrugTherapy = txtDrugTherapy.Text;
            myExam.Note = txtNote.Text;
            myExam.Technician = txtTechnician.Text;
            if (txtAccessionNumber.Text != null && txtAccessionNumber.Text.Length != 0)
            {
                myExam.AccessionNumber = txtAccessionNumber.Text;
            }
            myExam.Note = txtNote.Text;
            // AccessionNumber ends up as the entry's text, empty or null included. The entry still
            // holds what Load put there when the setting hides it, so the value round-trips.
            myExam.AccessionNumber = txtAccessionNumber.Text;

            if ((txtSPO2.Text != null && Int32.TryParse(txtSPO2.Text, out iValue)) ||
                ((txtSPO2.Text != null && txtSPO2.Text == string.Empty)))
            {
                // SPO2 follows the same rule: a number is stored, empty text stores 0, and other
                // text keeps the old value.
                myExam.SPO2 = iValue;
            }

            myExam.Indication = txtIndication.Text;
            myExam.Mobile = txtMobile.Text;
        }

        /// <summary>
        /// Rebuilds the current tab first, then copies every exam value into the controls and
        /// snapshots age, unit and birth date for manage_LostFocus. A held exam is required; the
        /// Exam setter and New both set one just before calling this. Numbers are written with
        /// ToString, so a zero value shows as "0".
        /// </summary>
        private void Load()
        {
            Change();
            string sValue = string.Empty;
            //main
            txtPatientId.Text = myExam.PatientId;
            txtFirstname.Text = myExam.Firstname;
            txtLastname.Text = myExam.Lastname;
            //gender
            sValue = ResourceLocalizer.LocalizeString("enumeration.patient_gender." + myExam.Gender.ToString().ToLowerInvariant());
            // Pickers are selected by display text: the key made of "enumeration.patient_gender."
            // and the lower-cased member name is localized and matched against the picker's items.
            // Example: UnknownSex gives the key enumeration.patient_gender.unknownsex.
            rdoGender.SelectedValue = sValue;

            //race
            if (SettingsCore.DisplayRace)
            {
                sValue = ResourceLocalizer.LocalizeString("enumeration.patient_race." + myExam.Race.ToString().ToLowerInvariant());
                rdoRace.SelectedValue = sValue;
            }
            
            txtAddress.Text = myExam.Address;

            dteBirthDate.SelectedDate = myExam.BirthDate;

            // Same lookup for the age unit; AGE_TYPE.No gives the key enumeration.age_type.no.
            sValue = ResourceLocalizer.LocalizeString("enumeration.age_type." + myExam.AgeUnit.ToString().ToLowerInvariant());
            pickAgeUnit.SelectedValue = sValue;

            txtAge.Text = myExam.Age.ToString();

			txtMail.Text = myExam.Mail;

            //other
            txtDepartmentId.Text = myExam.DepartmentId.ToString();
            txtWeight.Text = myExam.Weight.ToString();
            txtHeight.Text = myExam.Height.ToString();
            sValue = ResourceLocalizer.LocalizeString("enumeration.patient_height." + myExam.HeightUM.ToString().ToLowerInvariant());
            // Content shows the localized unit, and Tag keeps the enum member name that Save
            // parses back.
            lblHeightUM.Content = sValue;
            lblHeightUM.Tag = myExam.HeightUM.ToString();            
            sValue = ResourceLocalizer.LocalizeString("enumeration.patient_weight." + myExam.WeightUM.ToString().ToLowerInvariant());
            lblWeightUM.Content = sValue;
            lblWeightUM.Tag = myExam.WeightUM.ToString();
            txtSystolic.Text = myExam.Systolic.ToString();
            txtDystolic.Text = myExam.Distolic.ToString();
            txtDrugTherapy.Text = myExam.DrugTherapy;
            txtNote.Text = myExam.Note;
            txtTechnician.Text = myExam.Technician;
            // Visibility is reset first, so ReadWrite and ReadOnly show the entry and any other
            // setting hides it, whatever a previous Load did.
            txtAccessionNumber.IsVisible = true;
            txtAccessionNumber.Text = myExam.AccessionNumber;
            if (SettingsCore.AccessionNumber == Enumeration.ACCESSION_NUMBER.ReadWrite)
            {
                txtAccessionNumber.IsEnabled = true;
            }
            else if (SettingsCore.AccessionNumber == Enumeration.ACCESSION_NUMBER.ReadOnly)
            {
                txtAccessionNumber.IsEnabled = false;
            }
            else
            {
                txtAccessionNumber.IsVisible = false;
            }

            // The snapshots are taken after the controls are filled, so the first lost focus
            // compares against the loaded exam and not an earlier one.
            oldAge = myExam.Age;
            oldAgeUnit = myExam.AgeUnit;
            oldBirthDate = myExam.BirthDate;

            txtSPO2.Text = myExam.SPO2.ToString();
            txtIndication.Text = myExam.Indication;
            txtMobile.Text = myExam.Mobile;
        }
        /// <summary>
        /// Rebuilds the tab strip: clears myGridButtons, adds three default (equal star) columns
        /// and puts one new localized button per tab into them, each switching the tab through
        /// Change. Clearing first removes the previous buttons, so repeated calls from
        /// InitializeControl do not stack them.
        /// </summary>
        private void ToolButton()
        {
            string sValue = string.Empty;
            myCntPatientRegistry.myGridButtons.Children.Clear();

            myCntPatientRegistry.myGridButtons.RowDefinitions.Clear();
            myCntPatientRegistry.myGridButtons.ColumnDefinitions.Clear();
            // Define 3 columns
            ColumnDefinition coldef = new ColumnDefinition();
            myCntPatientRegistry.myGridButtons.ColumnDefinitions.Add(coldef);
            coldef = new ColumnDefinition();
            myCntPatientRegistry.myGridButtons.ColumnDefinitions.Add(coldef);
            coldef = new ColumnDefinition();
            myCntPatientRegistry.myGridButtons.ColumnDefinitions.Add(coldef);

            //MainInfo
            btnMainInfo = new Xamarin.Forms.Button();
            sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.main_info");
            btnMainInfo.Text = sValue;
            btnMainInfo.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Xamarin.Forms.Button));
            btnMainInfo.Clicked +=new EventHandler(btnMain_Click);
            Grid.SetColumn(btnMainInfo, 0);
            myCntPatientRegistry.myGridButtons.Children.Add(btnMainInfo);

            //ClinicalInfo
            btnClinicalInfo = new Xamarin.Forms.Button();
            sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.clinical_info");
            btnClinicalInfo.Text = sValue;
            btnClinicalInfo.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Xamarin.Forms.Button));
            btnClinicalInfo.Clicked += new EventHandler(btnClinicalInfo_Click);
            Grid.SetColumn(btnClinicalInfo, 1);
            myCntPatientRegistry.myGridButtons.Children.Add(btnClinicalInfo);

            //OtherInfo
            btnOtherInfo = new Xamarin.Forms.Button();
            sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.other_info");
            btnOtherInfo.Text = sValue;
            btnOtherInfo.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Xamarin.Forms.Button));
            btnOtherInfo.Clicked += new EventHandler(btnOtherInfo_Click);
            Grid.SetColumn(btnOtherInfo, 2);
            myCntPatientRegistry.myGridButtons.Children.Add(btnOtherInfo);
        }
        /// <summary>
        /// Builds the tab buttons and every field of the three tabs (all static, so a new call
        /// replaces the fields for every instance), fills the sex, race and age unit pickers (so
        /// Load can select an exam's values before the page is first laid out) and wires the
        /// focus handlers that keep age, unit and birth date consistent.
        /// </summary>
        private void InitializeControl()
        {
            // Creates the three tab buttons that Change enables and disables; Change cannot run
            // before they exist.
            ToolButton();

            txtPatientId = new Entry();
            txtFirstname = new Entry();
            txtLastname = new Entry();
            // Of the picker names, only pickAgeUnit's is checked, in manage_LostFocus.
            rdoGender = new viwPicker { Name = "rdoGender" };
            rdoGender.Add(typeof(Enumeration.PATIENT_GENDER));
            rdoRace = new viwPicker { Name = "rdoRace" };
            rdoRace.Add(typeof(Enumeration.PATIENT_RACE));
            txtAddress = new Entry();
            txtCity = new Entry();
            // The keyboard type only changes the on-screen keyboard; Save still parses the text
            // and handles non-numeric input as described there.
            txtAge = new Entry { Keyboard = Keyboard.Numeric };
            txtMail = new Entry { Keyboard = Keyboard.Email };
            txtTelephone = new Entry { Keyboard = Keyboard.Telephone };
            txtCountry = new Entry();
            txtDepartmentId = new Entry { Keyboard = Keyboard.Numeric };
            txtWeight = new Entry { Keyboard = Keyboard.Numeric };
            pickWeightUM = new viwPicker { Name = "pickWeightUM" };
            txtHeight = new Entry { Keyboard = Keyboard.Numeric };
            rdoHeightUM = new viwPicker { Name = "rdoHeightUM" };
            txtSystolic = new Entry { Keyboard = Keyboard.Numeric };
            txtDystolic = new Entry { Keyboard = Keyboard.Numeric };
            txtDrugTherapy = new Entry();
            txtNote = new Entry();
            txtTechnician = new Entry();
            txtAccessionNumber = new Entry();
            txtSPO2 = new Entry { Keyboard = Keyboard.Numeric };
            txtIndication = new Entry();
            txtMobile = new Entry { Keyboard = Keyboard.Telephone };

            pickAgeUnit = new viwPicker { Name = "pickAgeUnit" };
            pickAgeUnit.Add(typeof(Enumeration.AGE_TYPE));
            dteBirthDate = new Cyrinor.uicontrols.DatePicker { Name = "dteBirthDate" };
            // The "X" button clears the birth date through btnClearBirthDate_Click.
            btnClearBirthDate = new Cyrinor.uicontrols.Button { Text = "X" };
            btnClearBirthDate.Clicked += btnClearBirthDate_Click;
            lblWeightUM = new Cyrinor.uicontrols.Label();
            lblHeightUM = new Cyrinor.uicontrols.Label();

            // The handlers go on freshly created controls, so repeated calls never attach them
            // twice to the same control.
            txtAge.Unfocused += manage_LostFocus;
            pickAgeUnit.Unfocused += manage_LostFocus;
            dteBirthDate.Unfocused += manage_LostFocus;
        }

        /// <summary>
        /// Recreates every control and rebuilds the current tab. The new controls start empty,
        /// without validators or read-only flags; InitializeFields and an Exam assignment give them
        /// their limits, their place in the required list and their values.
        /// </summary>
        public void Refresh()
        {
            InitializeControl();
            Change();
        }

        /// <summary>
        /// Returns a row count, not a height: the free height (view height minus the button grid's
        /// HeightRequest) divided by 40 and floored, capped at 8. Example: 500 − 60 = 440, and 440
        /// / 40 = 11, so 8; with 260 − 60 = 200 the result is 5. HeightRequest is -1 when never
        /// set, which adds one unit to the free height.
        /// </summary>
        private int CalculateRowHeight()
        {
            double rowHeight = Math.Floor((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / 40);
            if (rowHeight > 8) { return 8; }
            else { return (int)rowHeight; }
        }

        /// <summary>
        /// Rebuilds the tab last recorded; Load, Refresh and OnSizeAllocated use it.
        /// </summary>
        public void Change()
        {
            Change(patientregistry_Button);
        }


        #region FOCUS ELEMENT

        /// <summary>
        /// Focuses the field that RequiredTabToComplete reports. Null, meaning nothing is left to
        /// fill, is ignored; any other value must be a View.
        /// </summary>
        public void FocusField(object field)
        {
            if (field == null) { return; }
            ((View)field).Focus();
        }

        #endregion
        /// <summary>
        /// Returns without recording the tab while changes are disabled or no size is known.
        /// Otherwise it clears the grid, adds a first 50-star column and eight absolute rows, adds
        /// the columns and label and field rows of the chosen tab, and disables that tab's button.
        /// Example: height 500, buttons 60 and a row count of 8 give eight rows of 55.
        /// </summary>
        public void Change(Enumeration.PATIENTREGISTRY_BUTTON view)
        {
            if (enableChange == false) { return; }

            if (mySize == System.Drawing.Size.Empty)
            {
                return;
            }

            int rowHeight = CalculateRowHeight();

            patientregistry_Button = view;
            // Clearing detaches the shared static controls so they can be placed again; AddLabel
            // creates the labels anew on each rebuild.
            myCntPatientRegistry.myGrid.Children.Clear();

            myCntPatientRegistry.myGrid.RowDefinitions.Clear();
            myCntPatientRegistry.myGrid.ColumnDefinitions.Clear();

            // DEFINE COLUMNS
            ColumnDefinition colDefinition = new ColumnDefinition();
            colDefinition.Width = new GridLength(50, GridUnitType.Star);
            myCntPatientRegistry.myGrid.ColumnDefinitions.Add(colDefinition);
            // DEFINE ROWS
            RowDefinition rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            // Each of the eight rows gets the free height divided by CalculateRowHeight's count;
            // all eight are added whatever the tab uses.
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);
            rowDefinition = new RowDefinition();
            myCntPatientRegistry.myGrid.RowDefinitions.Add(rowDefinition);
            rowDefinition.Height = new GridLength((this.mySize.Height - myCntPatientRegistry.myGridButtons.HeightRequest) / rowHeight, GridUnitType.Absolute);

            // All three buttons are re-enabled first, and each case then disables only its own
            // tab's button.
            btnMainInfo.IsEnabled = true;
            btnClinicalInfo.IsEnabled = true;
            btnOtherInfo.IsEnabled = true;

            int row = 0;
            string sValue = string.Empty;
            switch (patientregistry_Button)
            {
                case Enumeration.PATIENTREGISTRY_BUTTON.PATIENTREGISTRY:
                    // Main tab: two equal columns, with labels in column 0 and fields in column 1.
                    // The five required labels take the highlight colour when
                    // SettingsCore.RequiredFields is set.
                    colDefinition = new ColumnDefinition();
                    //Number of column
                    colDefinition.Width = new GridLength(50, GridUnitType.Star);
                    myCntPatientRegistry.myGrid.ColumnDefinitions.Add(colDefinition);
                    btnMainInfo.IsEnabled = false;
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.id");
                    // Label and field share a row; the row++ inside the AddField call moves to the
                    // next row only after both are placed.
                    AddLabel(sValue, row, 0, false, false, SettingsCore.RequiredFields);
                    AddField(null, txtPatientId, row++, 1, false, false);

                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.first_name");
                    AddLabel(sValue, row, 0, false, false, SettingsCore.RequiredFields);
                    AddField(null, txtFirstname, row++, 1, false, false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.last_name");
                    AddLabel(sValue, row, 0, false, false, SettingsCore.RequiredFields);
                    AddField(null, txtLastname, row++, 1, false, false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.sex");
                    AddLabel(sValue, row, 0, false, false, SettingsCore.RequiredFields);
                    AddField(null, rdoGender, row++, 1, typeof(Enumeration.PATIENT_GENDER), false, false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.birthdate");
                    AddLabel(sValue, row, 0, false, false, SettingsCore.RequiredFields);
                    // The birth date picker and the X button share one grid cell through this
                    // horizontal StackLayout. AddField adds the container to the grid only for the
                    // first child, while its Parent is still null.
                    StackLayout container = new StackLayout { Orientation = StackOrientation.Horizontal };
                    dteBirthDate.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dteBirthDate.HorizontalOptions = LayoutOptions.FillAndExpand;
                    btnClearBirthDate.VerticalOptions = LayoutOptions.Start;
                    btnClearBirthDate.HorizontalOptions = LayoutOptions.Start;
                    AddField(container, dteBirthDate, row, 1, false, false);
                    // Only the second call advances the row, so the X button lands in the same
                    // container and cell.
                    AddField(container, btnClearBirthDate, row++, 1, false, false);

                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.age");
                    AddLabel(sValue, row, 0, false, false, false);
                    StackLayout sAgeContainer = new StackLayout { Orientation = StackOrientation.Horizontal };
                    // manage_LostFocus identifies txtAge by this placeholder text; the transparent
                    // colour keeps it from being seen.
                    txtAge.Placeholder= "txtAge";
                    txtAge.PlaceholderColor = Color.Transparent;
                    txtAge.VerticalOptions = LayoutOptions.CenterAndExpand;
                    txtAge.HorizontalOptions = LayoutOptions.FillAndExpand;
                    pickAgeUnit.VerticalOptions = LayoutOptions.CenterAndExpand;
                    pickAgeUnit.HorizontalOptions = LayoutOptions.FillAndExpand;
                    AddField(sAgeContainer, txtAge, row, 1, false,true);
                    AddField(sAgeContainer, pickAgeUnit, row++, 1, false, false);

                    // With race shown, the main tab uses seven of the eight rows.
                    if (SettingsCore.DisplayRace)
                    {                        
                        sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.race");
                        AddLabel(sValue, row, 0, false, false, false);
                        AddField(null, rdoRace, row++, 1, typeof(Enumeration.PATIENT_RACE),false,false);
                    }
                    // Focus moves to the patient id every time this tab is rebuilt, including
                    // rebuilds from Load and from size changes.
                    txtPatientId.Focus();
                    break;

                case Enumeration.PATIENTREGISTRY_BUTTON.CLINIC:
                    // Clinical tab: together with the first 50-star column, a 40-star value column
                    // and a 10-star unit column give label, value and unit columns. Its eight rows
                    // fill every row Change defines.
                    colDefinition = new ColumnDefinition();
                    //Number of column
                    colDefinition.Width = new GridLength(40, GridUnitType.Star);
                    myCntPatientRegistry.myGrid.ColumnDefinitions.Add(colDefinition);
                    colDefinition = new ColumnDefinition();
                    colDefinition.Width = new GridLength(10, GridUnitType.Star);
                    myCntPatientRegistry.myGrid.ColumnDefinitions.Add(colDefinition);
                    btnClinicalInfo.IsEnabled = false;

                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.weight");
                    AddLabel(sValue, row);
                    AddField(null, txtWeight, row, 1, false,true);
                    // The unit captions in column 2 are the labels Load filled; smallFontSize here
                    // means no background colour, and the numbers to their left are right-aligned.
                    AddField(null, lblWeightUM, row++, 2, true, false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.height");
                    AddLabel(sValue, row);
                    AddField(null, txtHeight, row, 1, false, true);
                    AddField(null, lblHeightUM, row++, 2, true,false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.systolic");
                    AddLabel(sValue, row);
                    AddField(null, txtSystolic, row, 1,false, true);
                    AddLabel("mmHg", row++, 2, true,false,false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.diastolic");
                    AddLabel(sValue, row);
                    AddField(null, txtDystolic, row, 1, false, true);
                    AddLabel("mmHg", row++, 2, true,false,false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.spo2");
                    AddLabel(sValue, row);
                    AddField(null, txtSPO2, row, 1, false, true);
                    AddLabel("%", row++, 2, true,false,false);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.drug_therapy");
                    AddLabel(sValue, row);
                    // This call resolves to the overload that takes a Type; an Entry does not use
                    // the enum, so the row behaves like the others.
                    AddField(null, txtDrugTherapy, row++, 1, typeof(Enumeration.PATIENT_GENDER));
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.technician");
                    AddLabel(sValue, row);
                    AddField(null, txtTechnician, row++);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.indication");
                    AddLabel(sValue, row, false);
                    AddField(null, txtIndication, row++);
                    break;
                case Enumeration.PATIENTREGISTRY_BUTTON.OTHER:
                    // Other tab: two equal columns again. The accession number row is left out
                    // when its setting is None, which moves the mobile row up.
                    colDefinition = new ColumnDefinition();
                    //Number of column
                    colDefinition.Width = new GridLength(50, GridUnitType.Star);
                    myCntPatientRegistry.myGrid.ColumnDefinitions.Add(colDefinition);
                    btnOtherInfo.IsEnabled = false;
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.email");
                    AddLabel(sValue, row);
                    AddField(null, txtMail, row++);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.address");
                    AddLabel(sValue, row);
                    AddField(null, txtAddress, row++);
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.note");
                    AddLabel(sValue, row);
                    AddField(null, txtNote, row++);
                    if (SettingsCore.AccessionNumber != Enumeration.ACCESSION_NUMBER.None)
                    {
                        sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.access_number");
                        AddLabel(sValue, row);
                        AddField(null, txtAccessionNumber, row++);
                    }
                    sValue = ResourceLocalizer.LocalizeString("pagepatientregistryview.mobile");
                    AddLabel(sValue, row);
                    AddField(null, txtMobile, row++);
                    break;
            }

        }

        /// <summary>
        /// Each tab button handler only switches the tab; Change ignores the click while no size is
        /// known.
        /// </summary>
        private void btnMain_Click(object sender, EventArgs e)
        {
            Change(Enumeration.PATIENTREGISTRY_BUTTON.PATIENTREGISTRY);
        }

        private void btnClinicalInfo_Click(object sender, EventArgs e)
        {
            Change(Enumeration.PATIENTREGISTRY_BUTTON.CLINIC);
        }
        private void btnOtherInfo_Click(object sender, EventArgs e)
        {
            Change(Enumeration.PATIENTREGISTRY_BUTTON.OTHER);
        }


        /// <summary>
        /// Clears the date picker, unlocks age and unit, and resets them to "0" and the No unit,
        /// first by localized value and then by index 0. It leaves the held exam and oldBirthDate
        /// untouched; the cleared picker reaches the exam through Save. New also calls it with a
        /// null sender.
        /// </summary>
        private void btnClearBirthDate_Click(object sender, EventArgs e)
        {
            dteBirthDate.SelectedDate = null;
            txtAge.IsEnabled = true;
            pickAgeUnit.IsEnabled = true;
            txtAge.Text = "0";
            pickAgeUnit.SelectedValue = ResourceLocalizer.LocalizeString("enumeration.age_type." + Enumeration.AGE_TYPE.No.ToString().ToLowerInvariant());
            pickAgeUnit.SelectedIndex = 0;
        }

        /// <summary>
        /// Keeps age, age unit and birth date consistent when one of them loses focus, writing
        /// directly into the held exam rather than through Save. The sender is identified by exact
        /// type and then by Placeholder or Name, so other controls of the same type are ignored.
        /// </summary>
        private void manage_LostFocus(object sender, FocusEventArgs e)
        {
            if (sender.GetType() == typeof(Entry)) //Age
            {
                if (((Entry)sender).Placeholder == "txtAge")
                {
                    int iValue = 0;
                    Int32.TryParse(((Entry)sender).Text, out iValue);
                    // A changed age drops the exam's birth date, and the picker is then set to the
                    // exam's date, which is empty in that case. Example: with a loaded age of 30
                    // and a typed 31, BirthDate becomes null, the picker empties and oldAge
                    // becomes 31. Non-numeric text counts as 0.
                    if (oldAge != iValue)
                    {
                        myExam.BirthDate = null;
                    }
                    dteBirthDate.SelectedDate = myExam.BirthDate;
                    oldAge = iValue;
                }
            }
            else if (sender.GetType() == typeof(viwPicker)) //AgeUnit
            {
                if (((viwPicker)sender).Name == "pickAgeUnit")
                {
                    // An empty tag is ignored; any other tag must be an AGE_TYPE member name,
                    // because Enum.Parse throws otherwise.
                    if (((viwPicker) sender).SelectedTag.ToString() == String.Empty) { return; }
                    // A changed unit drops the birth date in the same way as a changed age.
                    if (oldAgeUnit != (Enumeration.AGE_TYPE)Enum.Parse(typeof(Enumeration.AGE_TYPE), ((viwPicker)sender).SelectedTag.ToString()))
                    {
                        myExam.BirthDate = null;
                        }
                    dteBirthDate.SelectedDate = myExam.BirthDate;
                    oldAgeUnit = (Enumeration.AGE_TYPE)Enum.Parse(typeof(Enumeration.AGE_TYPE), ((viwPicker)sender).SelectedTag);
                }
            }
            else if (sender.GetType() == typeof(Cyrinor.uicontrols.DatePicker)) //BirthDate
            {
                if (((Cyrinor.uicontrols.DatePicker)sender).Name == "dteBirthDate")
                {
                    DateTime? sValue = ((Cyrinor.uicontrols.DatePicker)sender).SelectedDate;
                    // The user cleared the date: nothing happens if it was already empty.
                    // Otherwise the exam loses its date and unit, the age text is emptied, and age
                    // and unit are unlocked.
                    if (sValue == null)
                    {
                        if (oldBirthDate == null) { return; }


                        myExam.BirthDate = null;
                        myExam.AgeUnit = Enumeration.AGE_TYPE.No;
                        string sRet2 = ResourceLocalizer.LocalizeString("enumeration.age_type." + myExam.AgeUnit.ToString().ToLowerInvariant());
                        pickAgeUnit.SelectedValue = sRet2;
                        txtAge.Text = string.Empty;
                        oldBirthDate = null;
                        txtAge.IsEnabled = true;
                        pickAgeUnit.IsEnabled = true;
                    }
                    else
                    {
                        // A newly chosen date is stored on the exam. With unit No, the picker is
                        // set to the current time and the handler returns before the snapshot and
                        // the locks below. Otherwise the age entry and unit picker show the exam's
                        // Age and AgeUnit as they stand after the date was set, and those become
                        // the new snapshots.
                        if (myExam.BirthDate != ((Cyrinor.uicontrols.DatePicker)sender).SelectedDate)
                        {
                            myExam.BirthDate = ((Cyrinor.uicontrols.DatePicker)sender).SelectedDate;
                            if (myExam.AgeUnit == Enumeration.AGE_TYPE.No)
                            {
                                ((Cyrinor.uicontrols.DatePicker)sender).SelectedDate = DateTime.Now;
 
                                return;
                            }
                            txtAge.Text = myExam.Age.ToString();
                            string sRet2 = ResourceLocalizer.LocalizeString("enumeration.age_type." + myExam.AgeUnit.ToString().ToLowerInvariant());
                            pickAgeUnit.SelectedValue = sRet2;
                            oldAge = myExam.Age;
                            oldAgeUnit = myExam.AgeUnit;
                        }
                        else
                        {
                            // Same date as the exam's: it is only reassigned, and the code below
                            // still locks age and unit.
                            myExam.BirthDate=((Cyrinor.uicontrols.DatePicker)sender).SelectedDate;
                        }
                        oldBirthDate = myExam.BirthDate;


                        if (myExam.BirthDate == null)
                        {
                            myExam.Age = 0;
                            myExam.AgeUnit = Enumeration.AGE_TYPE.Year;
                            txtAge.Text = myExam.Age.ToString();
                            string sRet = ResourceLocalizer.LocalizeString("enumeration.age_type." + myExam.AgeUnit.ToString().ToLowerInvariant());
                            pickAgeUnit.SelectedValue = sRet;
                            txtAge.IsEnabled = true;
                            pickAgeUnit.IsEnabled = true;
                        }
                        else
                        {
                            // While a date is set, age and unit stay locked; clearing the date
                            // here or with the X button unlocks them.
                            txtAge.IsEnabled = false;
                            pickAgeUnit.IsEnabled = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shorthand for a plain label in column 0, left-aligned, without the required colour; the
        /// next overload adds the required flag.
        /// </summary>
        public void AddLabel(string labelTxt, int row)
        {
            AddLabel(labelTxt, row, 0, false, false, false);
        }
        public void AddLabel(string labelTxt, int row, bool required)
        {
            AddLabel(labelTxt, row, 0, false, false, required);
        }

        /// <summary>
        /// smallFontSize marks unit captions: no margin and no background. Other labels get a
        /// 4-unit left margin and the coloured background. required takes its colour from the
        /// BrushCyrinor resource, which must exist and be a SolidColorBrush.
        /// </summary>
        public void AddLabel(string labelTxt, int row, int column, bool smallFontSize, bool horizontalAlignRight, bool required)
        {
            Xamarin.Forms.Label lbl = new Xamarin.Forms.Label();
            lbl.Text = labelTxt;
            lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
            lbl.VerticalTextAlignment = TextAlignment.Start;
            // The font size is Medium either way; smallFontSize changes only margin and
            // background.
            lbl.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Label));
            
            if (smallFontSize)
            {
                lbl.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                lbl.BackgroundColor = Color.FromRgb(250, 235, 215);
                lbl.Margin = new Thickness(4, 0, 0, 0);
            }

            if (!horizontalAlignRight)
            {
                lbl.HorizontalTextAlignment = TextAlignment.Start;
            }
            else
            {
                lbl.HorizontalTextAlignment = TextAlignment.End;
            }

            if (required)
            {
                lbl.TextColor = ((SolidColorBrush)myCntPatientRegistry.Resources["BrushCyrinor"]).Color;
            }
            // Each call adds a new Label to myGrid; Change clears the grid first, so labels do not
            // pile up across rebuilds.
            Grid.SetRow(lbl, row);
            Grid.SetColumn(lbl, column);
            myCntPatientRegistry.myGrid.Children.Add(lbl);
        }
        /// <summary>
        /// Shorthands for the full AddField: without a column the field goes to column 1, and
        /// without an enum null is passed.
        /// </summary>
        public void AddField(object container, object objectCnt, int row, int column,  bool smallFontsize = false, bool horizontalAlignRight = false)
        {
            AddField(container, objectCnt, row, column, null, smallFontsize, horizontalAlignRight);
        }
        public void AddField(object container, object objectCnt, int row, Type myEnum, bool smallFontsize = false, bool horizontalAlignRight = false)
        {
            AddField(container, objectCnt, row, 1, myEnum, smallFontsize, horizontalAlignRight);
        }
        public void AddField(object container, object objectCnt, int row, bool smallFontsize = false, bool horizontalAlignRight = false)
        {
            AddField(container, objectCnt, row, 1, null, smallFontsize, horizontalAlignRight);
        }
        /// <summary>
        /// Places a control in myGrid at the given row and column, or into a StackLayout container
        /// that takes that cell. Dispatch is by exact runtime type, so any type not listed here,
        /// including a plain Xamarin.Forms Label, is silently not added. myEnum is used only to
        /// fill an empty viwRadio or viwPicker. smallFontSize affects only labels,
        /// horizontalAlignRight affects labels and entries, and entries also get vertical centring
        /// and a transparent placeholder.
        /// </summary>
        public void AddField(object container, object objectCnt, int row, int column, Type myEnum, bool smallFontSize = false, bool horizontalAlignRight = false)
        {
            if (objectCnt.GetType() == typeof(Cyrinor.uicontrols.Label))
            {
                ((Cyrinor.uicontrols.Label)objectCnt).VerticalOptions = LayoutOptions.CenterAndExpand;
                ((Cyrinor.uicontrols.Label)objectCnt).HorizontalOptions = LayoutOptions.FillAndExpand;
                ((Cyrinor.uicontrols.Label)objectCnt).VerticalTextAlignment = TextAlignment.Start;
                // Both branches set zero margin and Medium size; only the background colour
                // differs.
                if (smallFontSize)
                {
                    ((Cyrinor.uicontrols.Label)objectCnt).Margin = new Thickness(0,0,0,0);
                    ((Cyrinor.uicontrols.Label)objectCnt).FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Label));
                }
                else
                {
                    ((Cyrinor.uicontrols.Label)objectCnt).Margin = new Thickness(0, 0, 0, 0);
                    ((Cyrinor.uicontrols.Label)objectCnt).FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Label));
                    ((Cyrinor.uicontrols.Label)objectCnt).BackgroundColor = Color.FromRgb(250, 235, 215);
                }
                if (horizontalAlignRight)
                {
                    ((Cyrinor.uicontrols.Label)objectCnt).HorizontalTextAlignment = TextAlignment.End;
                }
                else
                {
                    ((Cyrinor.uicontrols.Label)objectCnt).HorizontalTextAlignment = TextAlignment.Start;
                }
                // With a container, the container rather than the control gets the grid position,
                // and it joins the grid only while its Parent is null, so a second control in the
                // same container does not add it twice.
                if (container != null)
                {
                    ((StackLayout)container).Children.Add((Cyrinor.uicontrols.Label)objectCnt);
                    Grid.SetRow((StackLayout)container, row);
                    Grid.SetColumn((StackLayout)container, column);
                    if (((StackLayout)container).Parent == null) { myCntPatientRegistry.myGrid.Children.Add((StackLayout)container); }
                }
                else
                {
                    Grid.SetRow((Cyrinor.uicontrols.Label)objectCnt, row);
                    Grid.SetColumn((Cyrinor.uicontrols.Label)objectCnt, column);
                    myCntPatientRegistry.myGrid.Children.Add((Cyrinor.uicontrols.Label)objectCnt);
                }

            }
            else if (objectCnt.GetType() == typeof(Entry))
            {
                ((Entry)objectCnt).VerticalOptions = LayoutOptions.Center;
                ((Entry)objectCnt).PlaceholderColor = Color.Transparent;
                if (horizontalAlignRight)
                {
                    ((Entry)objectCnt).HorizontalTextAlignment = TextAlignment.End;
                }
                else
                {
                    ((Entry)objectCnt).HorizontalTextAlignment = TextAlignment.Start;
                }
                if (container != null)
                {
                    ((StackLayout)container).Children.Add((Entry)objectCnt);
                    Grid.SetRow((StackLayout)container, row);
                    Grid.SetColumn((StackLayout)container, column);
                    if (((StackLayout)container).Parent == null) { myCntPatientRegistry.myGrid.Children.Add((StackLayout)container); }
                }
                else
                {
                    Grid.SetRow((Entry)objectCnt, row);
                    Grid.SetColumn((Entry)objectCnt, column);
                    myCntPatientRegistry.myGrid.Children.Add((Entry)objectCnt);
                }
            }
            else if (objectCnt.GetType() == typeof(Cyrinor.uicontrols.DatePicker))
            {
                if (container != null)
                {
                    ((StackLayout)container).Children.Add((Cyrinor.uicontrols.DatePicker)objectCnt);
                    Grid.SetRow((StackLayout)container, row);
                    Grid.SetColumn((StackLayout)container, column);
                    if (((StackLayout)container).Parent == null) { myCntPatientRegistry.myGrid.Children.Add((StackLayout)container); }
                }
                else
                {
                    Grid.SetRow((Cyrinor.uicontrols.DatePicker)objectCnt, row);
                    Grid.SetColumn((Cyrinor.uicontrols.DatePicker)objectCnt, column);
                    myCntPatientRegistry.myGrid.Children.Add((Cyrinor.uicontrols.DatePicker)objectCnt);

                }
            }
            else if (objectCnt.GetType() == typeof(viwRadio))
            {
                // Items are added only when the control has none, so rebuilds do not duplicate
                // them.
                if (((viwRadio)objectCnt).Count == 0)
                {
                    ((viwRadio)objectCnt).Add(myEnum);
                }
                // A viwRadio ignores the container and is always placed directly in its cell.
                Grid.SetRow((viwRadio)objectCnt, row);
                Grid.SetColumn((viwRadio)objectCnt, column);
                myCntPatientRegistry.myGrid.Children.Add((viwRadio)objectCnt);
            }
            else if (objectCnt.GetType() == typeof(viwPicker))
            {
                // Same fill-once rule as for viwRadio; the pickers created in InitializeControl
                // already have items, so they skip it.
                if (((viwPicker)objectCnt).Count == 0)
                {
                    ((viwPicker)objectCnt).Add(myEnum);
                }
                if (container != null)
                {
                    ((StackLayout)container).Children.Add((viwPicker)objectCnt);
                    Grid.SetRow((StackLayout)container, row);
                    Grid.SetColumn((StackLayout)container, column);
                    if (((StackLayout)container).Parent == null) { myCntPatientRegistry.myGrid.Children.Add((StackLayout)container); }
                }
                else
                {
                    Grid.SetRow((viwPicker)objectCnt, row);
                    Grid.SetColumn((viwPicker)objectCnt, column);
                    myCntPatientRegistry.myGrid.Children.Add((viwPicker)objectCnt);
                }
            }
            else if (objectCnt.GetType() == typeof(Cyrinor.uicontrols.Button))
            {
                if (container != null)
                {
                    ((StackLayout)container).Children.Add((Cyrinor.uicontrols.Button)objectCnt);
                    Grid.SetRow((StackLayout)container, row);
                    Grid.SetColumn((StackLayout)container, column);
                    if (((StackLayout)container).Parent == null) { myCntPatientRegistry.myGrid.Children.Add((StackLayout)container); }
                }
                else
                {
                    Grid.SetRow((Cyrinor.uicontrols.Button)objectCnt, row);
                    Grid.SetColumn((Cyrinor.uicontrols.Button)objectCnt, column);
                    myCntPatientRegistry.myGrid.Children.Add((Cyrinor.uicontrols.Button)objectCnt);
                }
            }
            else if (objectCnt.GetType() == typeof(StackLayout))
            {
                // A StackLayout passed as the control itself is placed directly, without a
                // container.
                Grid.SetRow((StackLayout)objectCnt, row);
                Grid.SetColumn((StackLayout)objectCnt, column);
                myCntPatientRegistry.myGrid.Children.Add((StackLayout)objectCnt);
            }
        }

        /// <summary>
        /// Records the laid-out size and rebuilds the current tab when it changes. Xamarin reports
        /// -1 before layout, and the size is truncated to whole units, so 800.6 × 480.9 becomes 800
        /// × 480. A repeated report of the same size does not trigger a rebuild.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != -1 && height != -1)
            {
                System.Drawing.Size itemSize = new System.Drawing.Size((int)width, (int)height);
                // A 0 × 0 size is skipped, so this method never sets mySize back to empty, which
                // would turn Change into a no-op.
                if (itemSize == System.Drawing.Size.Empty)
                {
                    return;
                }

                if (mySize != itemSize)
                {
                    mySize = itemSize;
                    // Rebuilds the current tab with row heights computed from the new size.
                    Change();
                }
            }
        }
    }
}
