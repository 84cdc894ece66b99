namespace Cyrinor.views
{
	using System;
	using System.Collections.Generic;
    using System.Drawing;
    using controls;
    using Xamarin.Forms;

    using Cyrinor.HDplus.Manager;
	using static Cyrinor.Enumeration;
    using Cyrinor.Localization;
    using Cyrinor.ECG;
    using Cyrinor.uicontrols;
    using Cyrinor.behavior;
    using Cyrinor.plugin;
    using System.Linq;

    using Size = System.Drawing.Size;
    using Color = Xamarin.Forms.Color;
    using Button = Xamarin.Forms.Button;

    public partial class PageSettingsView : ContentView
	{
		static Button _btnResting                   = null;
		static Button _btnRealtime                  = null;
		static Button _btnEcg                       = null;
		static Button _btnSystem                    = null;
		static Button _btnOther                     = null;
		static Button _btnLicense                   = null;
		static Button _btnConnectivity              = null;
        static Button _btnSecurity                  = null;
        const double MINWIDTH                = 250.0;
		/// <summary>
		/// Both the cap on the row count and the number of row definitions Change creates. A page
		/// whose fields need more rows than this cannot place them all.
		/// </summary>
		const ushort MAX_ROW_NUMBER          = 16;
        public static Cyrinor.uicontrols.Label lblConnectivity                 = null;
        public static Cyrinor.uicontrols.Label lblInterpretationType           = null;
		public static Entry pickBluetoothDevices                = null;
        public static viwPicker pickView                        = null;
        public static viwPicker pickFilterAC                    = null;
        public static viwPicker pickPrintView                   = null;
		public static viwPicker pickRhythmLead1                 = null;
        public static viwPicker pickRhythmLead2                 = null;
        public static viwPicker pickRhythmLead3                 = null;
        public static viwPicker pickCopies                      = null;
        public static viwPicker pickRate                        = null;
        public static viwPicker pickPrintRate                   = null;
        public static viwPicker pickGain                        = null;
        public static viwPicker pickLanguage                    = null;
        public static viwPicker pickFilterMUSCOLAR              = null;
        public static viwPicker pickInterpretation              = null;
        public static viwPicker pickPatientWeight               = null;
        public static viwPicker pickPatientHeight               = null;
		public static viwPicker pickAccessionNumber             = null;
		public static viwPicker pickHdPlusPowerOff              = null;
		public static viwPicker pickProgressBarLead             = null;
		public static viwPicker pickTouchPlugGet                = null;
		public static viwPicker pickTouchPlugSend               = null;
		public static viwPicker pickPluginConfiguration         = null;
		public static viwPicker pickLeadExtraPreset             = null;
		public static viwPicker pickLeadExtraE1                 = null;
		public static viwPicker pickLeadExtraE2                 = null;
		public static viwPicker pickLeadExtraE3                 = null;
        public static viwPicker rdoGrid                         = null;
        public static viwPicker rdoOrder                        = null;
        public static viwPicker rdoPrintGrid                    = null;
        public static viwPicker rdoPDFGrid                      = null;
        public static viwPicker rdoGridColor                    = null;
        public static viwPicker rdoSampleResolution             = null;
        public static viwPicker rdoPrintManOutput               = null;
        public static ContentView contentControl;
        //- Entry ---------------------------------------------------
        public static Entry txtDepartment                       = null;
        public static Entry txtHeaderLogo                       = null;
        public static Entry txtPattern                          = null;
        public static Entry txtPathPdf                          = null;
        public static Entry txtPathScp                          = null;
        public static Entry txtCart                             = null;
        public static Entry txtDepartmentId                     = null;
        public static Entry txtAutoBookmark                     = null;
        public static Entry txtActivationCode                   = null;
        public static Entry txtDatabasePath                     = null;
        public static Entry txtRunCommand                       = null;
        public static Entry txtPin                              = null;
        public static Entry txtPinRepeat                        = null;
        public static Entry txtDpi                              = null;
        //- Switch ---------------------------------------------------
        public static viwSlider slideAutoPrint                  = null;
        public static viwSlider slideSCP                        = null;
        public static viwSlider slidePDF                        = null;
        public static viwSlider slideAntialias                  = null;
        public static viwSlider slidePrintRecordStatus          = null;
        public static viwSlider slideVirtualKeyboard            = null;
        public static viwSlider slideQrsSound                   = null;
        public static viwSlider slideAutoStat                   = null;
        public static viwSlider slideAutoSend                   = null;
        public static viwSlider slideSendStatistics             = null;
        public static viwSlider slideAutoHideToolbar            = null;
        public static viwSlider slideArrhythmiaMode             = null;
        public static viwSlider slideLeadReverse                = null;
        public static viwSlider slidePaceMaker                  = null;
        public static viwSlider slidePediatric                  = null;
        public static viwSlider slideQTcB                       = null;
        public static viwSlider slideQTcF                       = null;
        public static viwSlider slideDisplayRace                = null;
        public static viwSlider slideAcquisitionTouchEcg        = null;
        public static viwSlider slideDpiAuto                    = null;
        public static viwSlider slideSimpleUI                   = null;
        public static viwSlider slideLeadFailMask               = null;
        public static viwSlider slideSecurity                   = null;
        public static viwSlider slideFullScreen                 = null;
        public static viwSlider slideKiosk                      = null;
        public static viwSlider slideManBookmark                = null;
        public static viwSlider slideBootScreen                 = null;
        public static viwSlider slideNoHistory                  = null;
        public static viwSlider slidePrivacy                    = null;
        public static viwSlider slideDongle                     = null;
        public static viwSlider slideECGLpFilter                = null;
        public static viwSlider slideAttachMedianPage           = null;
        public static viwSlider slideRequiredFields             = null;
        public static viwSlider slideAlarms                     = null;
        public static viwSlider slideDisablePatientExtData      = null;

        public Size mySize                                      = new Size(0, 0);

        static bool _enableChange = true;
        static SETTINGS_BUTTON _settings_Button = SETTINGS_BUTTON.SYSTEM;
        static controls.cntSettings myCntSettings = null;

        /// <summary>
        /// Every control is static, so building another instance replaces the controls shared with
        /// any earlier instance. Controls must exist before ToolButton and Load, which fill them,
        /// and Content is assigned last.
        /// </summary>
        public PageSettingsView( controls.cntSettings control )
        {
            contentControl = new ContentView();
            myCntSettings = control;
            _btnResting = new Button();
            _btnEcg = new Button();
            _btnRealtime = new Button();
            _btnSystem = new Button();
            _btnOther = new Button();
            pickView = new viwPicker();
            pickFilterAC = new viwPicker();
            pickRate = new viwPicker();
            pickPrintRate = new viwPicker();
            pickGain = new viwPicker();
            pickLanguage = new viwPicker();
            pickFilterMUSCOLAR = new viwPicker();
            lblConnectivity = new Cyrinor.uicontrols.Label();
            lblInterpretationType = new Cyrinor.uicontrols.Label();
            pickBluetoothDevices = new Entry();
            pickInterpretation = new viwPicker();
            pickRhythmLead1 = new viwPicker();
            pickRhythmLead2 = new viwPicker();
            pickRhythmLead3 = new viwPicker();
            pickCopies = new viwPicker();
            pickPatientHeight = new viwPicker();
            pickPatientWeight = new viwPicker();
            pickAccessionNumber = new viwPicker();
            pickHdPlusPowerOff = new viwPicker();
            pickProgressBarLead = new viwPicker();
            pickPrintView = new viwPicker();
            rdoGrid = new viwPicker();
            rdoOrder = new viwPicker();
            rdoGridColor = new viwPicker();
            rdoSampleResolution = new viwPicker();
            rdoPrintGrid = new viwPicker();
            rdoPDFGrid = new viwPicker();
            rdoPrintManOutput = new viwPicker();
            pickTouchPlugGet = new viwPicker();
            pickTouchPlugSend = new viwPicker();
            pickPluginConfiguration = new viwPicker();
            // The Name must match the string tested in SelectionChangedEvent for the lead-extra
            // preset branch.
            pickLeadExtraPreset = new viwPicker() { Name = "pickLeadExtraPreset" };
            pickLeadExtraE1 = new viwPicker();
            pickLeadExtraE2 = new viwPicker();
            pickLeadExtraE3 = new viwPicker();

            //- -------------------------------------------------------

            txtHeaderLogo = new Entry();
            txtDepartment = new Entry();
            txtPattern = new Entry();
            txtPathPdf = new Entry();
            txtPathScp = new Entry();
            txtCart = new Entry()
            {
                Keyboard = Keyboard.Numeric,
            };
            txtDepartmentId = new Entry()
            {
                Keyboard = Keyboard.Text,
            };
            txtAutoBookmark = new Entry()
            {
                Keyboard = Keyboard.Numeric,
            };
            txtActivationCode = new Entry()
            {
                Keyboard = Keyboard.Create( KeyboardFlags.CapitalizeSentence )
            };
            txtDatabasePath = new Entry();
            txtRunCommand = new Entry();
            txtPin = new Entry()
            {
                IsPassword = true,
                Keyboard = Keyboard.Numeric,
            };
            // The PIN is limited to 4 characters typed on a numeric keyboard. The repeat field
            // gets the same limit, so a longer PIN cannot be confirmed.
            txtPin.Behaviors.Add( new MaxLengthValidator { MaxLength = 4 } );
            txtPinRepeat = new Entry()
            {
                IsPassword = true,
                Keyboard = Keyboard.Numeric
            };
            txtPinRepeat.Behaviors.Add( new MaxLengthValidator { MaxLength = 4 } );
            txtDpi = new Entry()
            {
                Keyboard = Keyboard.Numeric,
            };
            // Up to 8 characters, enough for a value written by Dpi.ToString("R") such as 326.4.
            txtDpi.Behaviors.Add( new MaxLengthValidator { MaxLength = 8 } );

            // Only the plugin configuration picker is wired to SelectionChangedEvent here.
            pickPluginConfiguration.SelectedIndexChanged += SelectionChangedEvent;

            //- -------------------------------------------------------

            slideAutoPrint = new viwSlider();
            slideSCP = new viwSlider();
            slidePDF = new viwSlider();
            slidePediatric = new viwSlider();
            slideQTcB = new viwSlider();
            slideQTcF = new viwSlider();
            slideDisplayRace = new viwSlider();
            slideAntialias = new viwSlider();
            slidePrintRecordStatus = new viwSlider();
            slideAcquisitionTouchEcg = new viwSlider();
            slideVirtualKeyboard = new viwSlider();
            slideQrsSound = new viwSlider();
            slideAutoStat = new viwSlider();
            slideAutoSend = new viwSlider();
            slideSendStatistics = new viwSlider();
            slideAutoHideToolbar = new viwSlider();
            slideDpiAuto = new viwSlider();
            slideSimpleUI = new viwSlider();
            slideLeadFailMask = new viwSlider();
            slideSecurity = new viwSlider();
            slideArrhythmiaMode = new viwSlider();
            slideLeadReverse = new viwSlider();
            slidePaceMaker = new viwSlider();

            // Keeps both PIN fields editable only while security is on.
            slideSecurity.Toggled += SlideSecurity_SlideChange;

            // Manual DPI can be edited only while automatic DPI is off.
            slideDpiAuto.Toggled += SlideDpiAuto_SlideChange;

            slideFullScreen = new viwSlider();
            slideKiosk = new viwSlider();
            slideManBookmark = new viwSlider();
            slideBootScreen = new viwSlider();
            slideNoHistory = new viwSlider();
            slidePrivacy = new viwSlider();
            slideDongle = new viwSlider();

            // These four switches only show licence or device state. RefreshLicense sets them, and
            // only NoHistory gets re-enabled there, when privacy is on.
            slideNoHistory.IsEnabled = false;
            slideDongle.IsEnabled = false;
            slidePrivacy.IsEnabled = false;
            slideAcquisitionTouchEcg.IsEnabled = false;
            slideECGLpFilter = new viwSlider();
            slideAttachMedianPage = new viwSlider();
            slideRequiredFields = new viwSlider();
            slideAlarms = new viwSlider();
            slideDisablePatientExtData = new viwSlider();

            // Repeats the assignment made at the top of the constructor.
            myCntSettings = control;
            ToolButton();
            Change( _settings_Button );
            Load();
            Content = myCntSettings;
        }

        /// <summary>
        /// Sender and event args are not read, so Load calls this with null to apply the loaded
        /// state.
        /// </summary>
        private void SlideSecurity_SlideChange( object sender, ToggledEventArgs e )
        {
            txtPin.IsEnabled = slideSecurity.isChecked;
            txtPinRepeat.IsEnabled = slideSecurity.isChecked;
        }


        private void SlideDpiAuto_SlideChange( object sender, ToggledEventArgs e )
        {
            txtDpi.IsEnabled = !slideDpiAuto.isChecked;
        }


        /// <summary>
        /// Builds the tab strip: one column per button, in the order System, ECG, Realtime,
        /// Resting, Connectivity, Other, License, Security. The eight column definitions must match
        /// the eight buttons placed through iCol.
        /// </summary>
        private void ToolButton()
        {
            int iCol = 0;
            string buttonText = string.Empty;

            // Clearing first lets the strip be rebuilt without duplicating buttons or columns.
            myCntSettings.myGridButtons.Children.Clear();

            myCntSettings.myGridButtons.RowDefinitions.Clear();
            myCntSettings.myGridButtons.ColumnDefinitions.Clear();


            ColumnDefinition newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            myCntSettings.myGridButtons.ColumnDefinitions.Add( newColumnDef );

            RowDefinition newRowDef = new RowDefinition();
            myCntSettings.myGridButtons.RowDefinitions.Add( newRowDef );


            // The buttons made in the constructor are replaced here, so only these instances carry
            // the Clicked handlers.
            _btnSystem = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.system" );
            _btnSystem.Text = buttonText;
            _btnSystem.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnSystem.Clicked += new EventHandler( btnSystem_Click );
            Grid.SetColumn( _btnSystem, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnSystem );

            _btnEcg = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.ecg" );
            _btnEcg.Text = buttonText;
            _btnEcg.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnEcg.Clicked += new EventHandler( btnEcg_Click );
            Grid.SetColumn( _btnEcg, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnEcg );

            _btnRealtime = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.realtime" );
            _btnRealtime.Text = buttonText;
            _btnRealtime.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnRealtime.Clicked += new EventHandler( btnRealtime_Click );
            Grid.SetColumn( _btnRealtime, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnRealtime );

            _btnResting = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.resting" );
            _btnResting.Text = buttonText;
            _btnResting.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            // The Resting button is wired to btnDisplay_Click, which selects the RESTING page.
            _btnResting.Clicked += new EventHandler( btnDisplay_Click );
            Grid.SetColumn( _btnResting, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnResting );

            _btnConnectivity = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.connectivity" );
            _btnConnectivity.Text = buttonText;
            _btnConnectivity.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnConnectivity.Clicked += new EventHandler( btnConnectivity_Click );
            Grid.SetColumn( _btnConnectivity, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnConnectivity );

            _btnOther = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.other" );
            _btnOther.Text = buttonText;
            _btnOther.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnOther.Clicked += new EventHandler( btnOther_Click );
            Grid.SetColumn( _btnOther, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnOther );

            _btnLicense = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.license" );
            _btnLicense.Text = buttonText;
            _btnLicense.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnLicense.Clicked += new EventHandler( btnLicense_Click );
            Grid.SetColumn( _btnLicense, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnLicense );

            _btnSecurity = new Button();
            buttonText = ResourceLocalizer.LocalizeString( "pagesettingsview.security" );
            _btnSecurity.Text = buttonText;
            _btnSecurity.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Button));
            _btnSecurity.Clicked += new EventHandler( btnSecurity_Click );
            Grid.SetColumn( _btnSecurity, iCol++ );
            myCntSettings.myGridButtons.Children.Add( _btnSecurity );
        }


        /// <summary>
        /// Updates the licence-derived fields from SettingsCore. It can run before or after the
        /// controls exist, which is why each one is checked for null.
        /// </summary>
        public void RefreshLicense()
        {
            if (slideAcquisitionTouchEcg != null)
            {
                // Touch ECG acquisition shows as on when either the Windows or the Android
                // acquisition flag is set.
                if (SettingsCore.AcquisitionDevice.Windows || SettingsCore.AcquisitionDevice.Android)
                {
                    slideAcquisitionTouchEcg.isChecked = true;
                }
                else
                {
                    slideAcquisitionTouchEcg.isChecked = false;
                }

            }

            if (lblInterpretationType != null)
            {
                // The localization key is built from the lower-cased enum name, for example
                // "enumeration.interpretation_type." followed by the name in lower case.
                string label = ResourceLocalizer.LocalizeString("enumeration.interpretation_type." + SettingsCore.InterpretationType.ToString().ToLowerInvariant());
                lblInterpretationType.Content = label;
                lblInterpretationType.Tag = SettingsCore.InterpretationType.ToString();
            }
            if (lblConnectivity != null)
            {
                string label = ResourceLocalizer.LocalizeString("enumeration.connectivity." + SettingsCore.Connectivity.ToString().ToLowerInvariant());
                lblConnectivity.Content = label ;
                // The Tag holds the numeric connectivity value, and Change uses its presence to
                // decide whether to show the connectivity row.
                lblConnectivity.Tag = (int)(SettingsCore.Connectivity);
            }

            if (slidePrivacy != null)
            {
                slidePrivacy.isChecked = SettingsCore.Privacy;

                // No-history can be edited only under privacy. Turning privacy off also clears it,
                // so it never stays on without privacy.
                slideNoHistory.IsEnabled = SettingsCore.Privacy;
                if (SettingsCore.Privacy == false) slideNoHistory.isChecked = false;
            }
            if (slideDongle != null)
            {
                // The dongle switch shows on only for USB or TCP/IP connections.
                slideDongle.isChecked = ((SettingsCore.ConnectionType == TypeDevice.USB) || (SettingsCore.ConnectionType == TypeDevice.TCPIP)) ;
            }
        }


        /// <summary>
        /// Fills every control from SettingsCore. Most pickers are selected by the localized
        /// display text, so their list must be filled before SelectedValue is set.
        /// </summary>
        private void Load()
        {
            string key = string.Empty;

            //------------------- GRID

            AddValues(rdoPrintGrid,typeof( Enumeration.GRID ) );
            // Selection matches the localized text of the stored enum value, so the key built here
            // must match the one the picker used when it listed the enum.
            key = ResourceLocalizer.LocalizeString( "enumeration.grid." + SettingsCore.PrintGrid.ToString().ToLowerInvariant() );
            rdoPrintGrid.SelectedValue = key;

            AddValues(rdoGridColor,typeof( Enumeration.GRID_COLOR ) );
            key = ResourceLocalizer.LocalizeString( "enumeration.grid_color." + SettingsCore.GridColor.ToString().ToLowerInvariant() );
            rdoGridColor.SelectedValue = key;

            AddValues(rdoSampleResolution, typeof(Cyrinor.HDplus.Manager.Sample.SAMPLE_RESOLUTION));
            key = ResourceLocalizer.LocalizeString("enumeration.sample_resolution." + SettingsCore.SampleResolution.ToString().ToLowerInvariant());
            rdoSampleResolution.SelectedValue = key;

            //---- layout ------

            AddValues(pickPrintView,Enumeration.ViewFacility.Instance.Auto );
            key = ResourceLocalizer.LocalizeString("enumeration.leads_view." + Enumeration.ViewFacility.Instance.Convert(Enumeration.ViewFacility.Instance.Auto, SettingsCore.PrintView.ToString()) );
            pickPrintView.SelectedValue = key;

            AddValues(pickPrintRate,typeof( Enumeration.RATE_PRINT ) );
            pickPrintRate.SelectedValue = ResourceLocalizer.LocalizeString("enumeration.rate." + ((Enumeration.RATE)SettingsCore.PrintRate).ToString().ToLowerInvariant());

            txtHeaderLogo.Text = SettingsCore.HeaderLogoPath;

            slideAutoPrint.isChecked = SettingsCore.AutoPrint;
            //-- Print Rhytm lead - 

            AddValues(pickRhythmLead1,Enumeration.LeadFacility.Instance.LeadAvailable );
                        
            // A stored lead that is no longer a valid rhythm lead falls back to II for the first
            // rhythm lead, V1 for the second and V5 for the third.
            if (Enumeration.LeadFacility.Instance.RhythmLeads.Contains(SettingsCore.PrintRhythmLead1) == true)
            {
                key = ResourceLocalizer.LocalizeString("enumeration.lead." + SettingsCore.PrintRhythmLead1.ToString().ToLowerInvariant());
            }
            else
            {
                key = ResourceLocalizer.LocalizeString("enumeration.lead." + Cyrinor.ECG.SCPDefs.LEAD.LEAD_RHYTHM_II.ToString().ToLowerInvariant());
            }
            pickRhythmLead1.SelectedValue = key;
            
            AddValues(pickRhythmLead2,Enumeration.LeadFacility.Instance.LeadAvailable );
            
            if(Enumeration.LeadFacility.Instance.RhythmLeads.Contains(SettingsCore.PrintRhythmLead2) == true)
            {
                key = ResourceLocalizer.LocalizeString("enumeration.lead." + SettingsCore.PrintRhythmLead2.ToString().ToLowerInvariant());
            }
            else
            {
                key = ResourceLocalizer.LocalizeString("enumeration.lead." + Cyrinor.ECG.SCPDefs.LEAD.LEAD_RHYTHM_V1.ToString().ToLowerInvariant());
            }

            pickRhythmLead2.SelectedValue = key;
            
            AddValues(pickRhythmLead3,Enumeration.LeadFacility.Instance.LeadAvailable );
            
            if (Enumeration.LeadFacility.Instance.RhythmLeads.Contains(SettingsCore.PrintRhythmLead3) == true)
            {
                key = ResourceLocalizer.LocalizeString("enumeration.lead." + SettingsCore.PrintRhythmLead3.ToString().ToLowerInvariant());
            }
            else
            {
                key = ResourceLocalizer.LocalizeString("enumeration.lead." + Cyrinor.ECG.SCPDefs.LEAD.LEAD_RHYTHM_V5.ToString().ToLowerInvariant());
            }
            
            pickRhythmLead3.SelectedValue = key;
            
            //-- copies -----------------------------------------

            AddValues(pickCopies,typeof( Enumeration.EXTRA_COPIES ) );
            key = ResourceLocalizer.LocalizeString("enumeration.extra_copies." + SettingsCore.ExtraCopies.ToString().ToLowerInvariant() );
            pickCopies.SelectedValue = key;

            AddValues(pickLeadExtraPreset, typeof(Enumeration.LEAD_EXTRA_PRESET));
            key = ResourceLocalizer.LocalizeString("enumeration.lead_extra_preset." + SettingsCore.LeadsExtraPreset.ToString().ToLowerInvariant());
            pickLeadExtraPreset.SelectedValue = key;

            // The extra-lead pickers offer only these six leads. A stored lead outside this list
            // is still looked up by its localized name.
            Cyrinor.ECG.SCPDefs.LEAD[] allowedLeads = 
            {
                Cyrinor.ECG.SCPDefs.LEAD.LEAD_R,
                Cyrinor.ECG.SCPDefs.LEAD.LEAD_S,
                Cyrinor.ECG.SCPDefs.LEAD.LEAD_M,
                Cyrinor.ECG.SCPDefs.LEAD.LEAD_aVR,
                Cyrinor.ECG.SCPDefs.LEAD.LEAD_aVL,
                Cyrinor.ECG.SCPDefs.LEAD.LEAD_aVF
            };
            AddValues(pickLeadExtraE1, allowedLeads);
            key = ResourceLocalizer.LocalizeString("enumeration.lead." + SettingsCore.LeadExtraE1.ToString().ToLowerInvariant());
            pickLeadExtraE1.SelectedValue = key;
            AddValues(pickLeadExtraE2, allowedLeads);
            key = ResourceLocalizer.LocalizeString("enumeration.lead." + SettingsCore.LeadExtraE2.ToString().ToLowerInvariant());
            pickLeadExtraE2.SelectedValue = key;
            AddValues(pickLeadExtraE3, allowedLeads);
            key = ResourceLocalizer.LocalizeString("enumeration.lead." + SettingsCore.LeadExtraE3.ToString().ToLowerInvariant());
            pickLeadExtraE3.SelectedValue = key;

            //-- realtime ---------------------------------------

            AddValues(rdoGrid, typeof(Enumeration.GRID));
            key = ResourceLocalizer.LocalizeString("enumeration.grid." + SettingsCore.GridStyle.ToString().ToLowerInvariant());
            rdoGrid.SelectedValue = key;

            AddValues(pickView, Enumeration.ViewFacility.Instance.Realtime);
            key = ResourceLocalizer.LocalizeString("enumeration.leads_view." + Enumeration.ViewFacility.Instance.Convert(Enumeration.ViewFacility.Instance.Realtime, SettingsCore.View.ToString()));
            pickView.SelectedValue = key;

            AddValues(rdoOrder, typeof(Enumeration.LEADS_ORDER));
            key = ResourceLocalizer.LocalizeString("enumeration.leads_order." + SettingsCore.Order.ToString().ToLowerInvariant());
            rdoOrder.SelectedValue = key;

            AddValues(pickFilterMUSCOLAR, typeof(Enumeration.LPFreq));
            key = ResourceLocalizer.LocalizeString("enumeration.lpfreq." + SettingsCore.FilterMuscolar.ToString().ToLowerInvariant());
            pickFilterMUSCOLAR.SelectedValue = key;

            AddValues(pickRate, typeof(Enumeration.RATE));
            pickRate.SelectedValue = ResourceLocalizer.LocalizeString("enumeration.rate." + ((Enumeration.RATE)SettingsCore.Rate).ToString().ToLowerInvariant());

            AddValues(pickGain, typeof(Enumeration.GAIN));
            key = ResourceLocalizer.LocalizeString("enumeration.gain." + ((Enumeration.GAIN)(int)SettingsCore.Gain).ToString().ToLowerInvariant());
            pickGain.SelectedValue = key;

            AddValues(pickProgressBarLead, Enumeration.LeadFacility.Instance.LeadAvailable);
            // The progress-bar lead comes from LeadFacility, not from SettingsCore.
            key = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.ProgressLead.ToString().ToLowerInvariant());
            pickProgressBarLead.SelectedValue = key;

            AddValues(rdoPDFGrid, typeof(Enumeration.GRID));
            key = ResourceLocalizer.LocalizeString("enumeration.grid." + SettingsCore.PDFGrid.ToString().ToLowerInvariant());
            rdoPDFGrid.SelectedValue = key;

            txtDepartment.Text = SettingsCore.Department;

            //-- system -----------------------------------------

            AddValues(pickFilterAC, typeof(Enumeration.ACFreq));
            key = ResourceLocalizer.LocalizeString("enumeration.acfreq." + SettingsCore.FilterAC.ToString().ToLowerInvariant());
            pickFilterAC.SelectedValue = key;

            AddValues(pickLanguage, typeof(Enumeration.LANGUAGE));
            key = ResourceLocalizer.LocalizeString("enumeration.language." + SettingsCore.Language.ToString().ToLowerInvariant());
            pickLanguage.SelectedValue = key;

            // The devices are copied into a dictionary so that a repeated serial number appears
            // once. Dictionary.Add throws on a duplicate key, hence the check.
            Dictionary<string, string> bluetoothDevices = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> device in SettingsCore.BluetoothDevices)
            {
                if (!bluetoothDevices.ContainsKey(device.Key))
                {
                    bluetoothDevices.Add(device.Key, device.Value);
                }
            }
            // The currently configured device is always listed, even when it is missing from the
            // known device list.
            if (!bluetoothDevices.ContainsKey(SettingsCore.HDplusSN))
            {
                bluetoothDevices.Add(SettingsCore.HDplusSN, SettingsCore.HDplusMacAddress);
            }
            AddValues(pickBluetoothDevices, bluetoothDevices.ToArray());
            // Shows the configured serial number as text rather than selecting it from the list.
            pickBluetoothDevices.Text = SettingsCore.HDplusSN;

            slidePediatric.isChecked = SettingsCore.Pediatric;
            slideQTcB.isChecked = SettingsCore.QTcB;
            slideQTcF.isChecked = SettingsCore.QTcF;
            slideDisplayRace.isChecked = SettingsCore.DisplayRace;
            slideAntialias.isChecked = SettingsCore.Antialias;

            AddValues(pickPatientHeight, typeof(Enumeration.PATIENT_HEIGHT));
            key = ResourceLocalizer.LocalizeString("enumeration.patient_height." + SettingsCore.PatientHeight.ToString().ToLowerInvariant());
            pickPatientHeight.SelectedValue = key;

            AddValues(pickPatientWeight, typeof(Enumeration.PATIENT_WEIGHT));
            key = ResourceLocalizer.LocalizeString("enumeration.patient_weight." + SettingsCore.PatientWeight.ToString().ToLowerInvariant());
            pickPatientWeight.SelectedValue = key;

            slidePrintRecordStatus.isChecked = SettingsCore.PrintRecordStatus;
            slideQrsSound.isChecked = SettingsCore.QrsSound;
            slideAutoStat.isChecked = SettingsCore.AutoStat;
            slideAutoSend.isChecked = SettingsCore.AutoSend;
            slideAutoHideToolbar.isChecked = SettingsCore.AutoHideToolbar;
            slideSendStatistics.isChecked = SettingsCore.SendStatistics;
            slideArrhythmiaMode.isChecked = SettingsCore.ArrhytmiaMode;
            slideLeadReverse.isChecked = SettingsCore.LeadReverse;
            slidePaceMaker.isChecked = SettingsCore.PaceMaker;

            //-- plugins ----------------------------------------

            Dictionary<string, string> plugins = new Dictionary<string, string>();
            // The empty first entry lets the user choose no plugin. Plugin names must be unique,
            // because a second Add with the same name throws.
            plugins.Add(string.Empty, string.Empty);
            foreach (ITouchPlug touchPlug in MainFormView.myTouchPlugins)
            {
                if (touchPlug.Interface.HasFlag(INTERFACE.GET))
                {
                    string descriptionKey = touchPlug.Name.ToLowerInvariant() + ".description";
                    key = ResourceLocalizer.LocalizeString(descriptionKey);
                    // A localized result equal to its key is treated as a missing translation, and
                    // the plugin's own Description is used instead.
                    if (descriptionKey == key)
                    {
                        plugins.Add(touchPlug.Name, touchPlug.Description);
                    }
                    else
                    {
                        plugins.Add(touchPlug.Name, key);
                    }
                }
            }
            AddValues(pickTouchPlugGet, plugins);
            // Selection uses the list entry of the stored plugin name, the text shown for it.
            plugins.TryGetValue(SettingsCore.TouchPlugGet, out key);
            pickTouchPlugGet.SelectedValue = key;

            plugins = new Dictionary<string, string>();
            plugins.Add(string.Empty, string.Empty);
            foreach (ITouchPlug touchPlug in MainFormView.myTouchPlugins)
            {
                if (touchPlug.Interface.HasFlag(INTERFACE.SEND))
                {
                    string descriptionKey = touchPlug.Name.ToLowerInvariant() + ".description";
                    key = ResourceLocalizer.LocalizeString(descriptionKey);
                    if (descriptionKey == key)
                    {
                        plugins.Add(touchPlug.Name, touchPlug.Description);
                    }
                    else
                    {
                        plugins.Add(touchPlug.Name, key);
                    }
                }
            }
            AddValues(pickTouchPlugSend, plugins);
            plugins.TryGetValue(SettingsCore.TouchPlugSend, out key);
            pickTouchPlugSend.SelectedValue = key;

            plugins = new Dictionary<string, string>();
            plugins.Add(string.Empty, string.Empty);
            // Every plugin is listed for configuration, whatever GET or SEND flags it has.
            foreach (ITouchPlug touchPlug in MainFormView.myTouchPlugins)
            {
                string descriptionKey = touchPlug.Name.ToLowerInvariant() + ".description";
                key = ResourceLocalizer.LocalizeString(descriptionKey);
                if (descriptionKey == key)
                {
                    plugins.Add(touchPlug.Name, touchPlug.Description);
                }
                else
                {
                    plugins.Add(touchPlug.Name, key);
                }
            }
            AddValues(pickPluginConfiguration, plugins);
            // Starts with no plugin selected, so no plugin panel is shown until one is chosen.
            pickPluginConfiguration.SelectedValue = string.Empty;

            //-- other ------------------------------------------

            slidePDF.isChecked = SettingsCore.PDF;
            slideSCP.isChecked = SettingsCore.SCP;
            txtPattern.Text = SettingsCore.Pattern;
            txtPathPdf.Text = SettingsCore.PathPdf;
            txtPathScp.Text = SettingsCore.PathScp;
            txtDatabasePath.Text = SettingsCore.DatabasePath;
            txtRunCommand.Text = SettingsCore.RunCommand;
            txtPin.Text = SettingsCore.Pin;
            // Both fields start with the stored PIN, so CheckSecuritySave passes unless the user
            // edits one of them.
            txtPinRepeat.Text = SettingsCore.Pin;
            slideVirtualKeyboard.isChecked = SettingsCore.VirtualKeyboard;

            // Run after the plain switches are set, so privacy and no-history are adjusted from
            // the licence. Line 723 later sets no-history from its stored value.
            RefreshLicense();

            AddValues(pickInterpretation, typeof(Enumeration.INTERPRETATION));
            key = ResourceLocalizer.LocalizeString("enumeration.interpretation." + SettingsCore.Interpretation.ToString().ToLowerInvariant());
            pickInterpretation.SelectedValue = key;

            txtCart.Text = SettingsCore.Cart.ToString();
            txtDepartmentId.Text = SettingsCore.DepartmentId;

            AddValues(pickAccessionNumber, typeof(Enumeration.ACCESSION_NUMBER));
            key = ResourceLocalizer.LocalizeString("enumeration.accession_number." + SettingsCore.AccessionNumber.ToString().ToLowerInvariant());
            pickAccessionNumber.SelectedValue = key;

            AddValues(pickHdPlusPowerOff, typeof(Enumeration.HDPLUS_POWEROFF));
            key = ResourceLocalizer.LocalizeString("enumeration.hdplus_poweroff." + SettingsCore.HdPlusPowerOff.ToString().ToLowerInvariant());
            pickHdPlusPowerOff.SelectedValue = key;

            txtAutoBookmark.Text = SettingsCore.AutoBookmark.ToString();
            slideDpiAuto.isChecked = SettingsCore.DpiAuto;
            slideSimpleUI.isChecked = SettingsCore.SimpleUI;
            slideLeadFailMask.isChecked = SettingsCore.LeadFailMask;
            slideSecurity.isChecked = SettingsCore.Security;
            // Called directly so the PIN fields' enabled state matches the loaded value whether or
            // not setting isChecked raised Toggled.
            SlideSecurity_SlideChange(this, null);
            slideFullScreen.isChecked = SettingsCore.FullScreen;
            slideKiosk.isChecked = SettingsCore.Kiosk;
            slideManBookmark.isChecked = SettingsCore.Bookmark;
            slideBootScreen.isChecked = SettingsCore.BootScreen;
            slideNoHistory.isChecked = SettingsCore.NoHistory;
            // The round-trip "R" format writes the double so that parsing it back gives the same
            // value.
            txtDpi.Text = SettingsCore.Dpi.ToString("R");
            // Must run after DpiAuto is loaded, so txtDpi's enabled state follows the stored
            // setting.
            SlideDpiAuto_SlideChange(this, null);
            slideECGLpFilter.isChecked = SettingsCore.SCPLpFilter;
            slideAttachMedianPage.isChecked = SettingsCore.AttachMedianPage;
            slideRequiredFields.isChecked = SettingsCore.RequiredFields;
            slideAlarms.isChecked = SettingsCore.Alarms;
            slideDisablePatientExtData.isChecked = SettingsCore.DisablePatientExtraData;

            AddValues(rdoPrintManOutput, typeof(Enumeration.PRINT_MAN_OUTPUT));
            key = ResourceLocalizer.LocalizeString("enumeration.print_man_output." + SettingsCore.PrintManOutput.ToString().ToLowerInvariant());
            rdoPrintManOutput.SelectedValue = key;
        }



        private void btnRealtime_Click( object sender, EventArgs e )
        {
            Change( SETTINGS_BUTTON.REALTIME );
        }


        private void btnDisplay_Click( object sender, EventArgs e )
        {
            Change( SETTINGS_BUTTON.RESTING );
        }


        private void btnEcg_Click( object sender, EventArgs e )
        {
            Change( SETTINGS_BUTTON.ECG );
        }


        private void btnSystem_Click( object sender, System.EventArgs e )
        {
            Change( SETTINGS_BUTTON.SYSTEM );
        }

        private void btnOther_Click( object sender, System.EventArgs e )
        {
            Change( SETTINGS_BUTTON.OTHER );
        }


        private void btnConnectivity_Click( object sender, System.EventArgs e )
        {
            Change( SETTINGS_BUTTON.CONNECTIVITY );
        }


        private void btnLicense_Click( object sender, EventArgs e )
        {
            Change( SETTINGS_BUTTON.LICENSE );
        }
        private void btnSecurity_Click( object sender, EventArgs e )
        {
            Change( SETTINGS_BUTTON.SECURITY );
        }


        /// <summary>
        /// Rebuilds the current tab, for example after a resize.
        /// </summary>
        public void Change()
        {
            Change( _settings_Button );
        }

        public static event EventHandler ENABLEButtonCheckLicenseEvent;
        /// <summary>
        /// The sender carries a bool (true for the licence tab, false otherwise) instead of the
        /// control that raised the event.
        /// </summary>
        private void btnCheckLicense_Click( object sender, EventArgs e )
        {
            ENABLEButtonCheckLicenseEvent( sender, new EventArgs() );
        }


        /// <summary>
        /// Number of rows the free height is split into: one per 40 units of height below the
        /// button strip, at most MAX_ROW_NUMBER. The result is the divisor for every row height in
        /// Change.
        /// </summary>
        private int CalculateRowHeight()
        {
            int rowHeight = (int)Math.Floor((mySize.Height - myCntSettings.myGridButtons.HeightRequest) / 40);
            if( rowHeight > MAX_ROW_NUMBER )           // non mettere valori troppo bassi possono causare errori di calcolo
            {
                return MAX_ROW_NUMBER;
            }
            return rowHeight;
        }

        public void Change( SETTINGS_BUTTON view )
        {
            // The value is used as the number of equal rows the free height is split into, not as
            // a pixel height. For example, a height of 752 with a button strip request of 72 gives
            // 680 / 40 = 17 rows, capped to 16, so each row is 680 / 16 = 42.5 units.
            int rowHeight = CalculateRowHeight();
        
            if( !_enableChange )
            {
                return;
            }

            // mySize stays (0,0) until OnSizeAllocated has run. Until then no tab is built and
            // _settings_Button is left unchanged.
            if( mySize == Size.Empty )
            {
                return;
            }

            // Stored so that Change() without arguments, called on resize, rebuilds the same tab.
            _settings_Button = view;

            // The grid is cleared fully each time. The controls are static and kept between tabs,
            // so their values survive tab switches because only their placement is redone.
            myCntSettings.myGrid.Children.Clear();
            myCntSettings.myGrid.RowDefinitions.Clear();
            myCntSettings.myGrid.ColumnDefinitions.Clear();

            ColumnDefinition newColumnDef = new ColumnDefinition();
            newColumnDef.Width = new GridLength( 50.0, GridUnitType.Star );
            myCntSettings.myGrid.ColumnDefinitions.Add( newColumnDef );

            newColumnDef = new ColumnDefinition();
            newColumnDef.Width = new GridLength( 50.0, GridUnitType.Star );
            myCntSettings.myGrid.ColumnDefinitions.Add( newColumnDef );

            RowDefinition newRowDef = new RowDefinition();
            // Sixteen fixed-height rows are created whatever the tab. Pages with fewer fields
            // leave the lower rows empty, and only the connectivity page trims them.
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.HeightRequest ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );
            newRowDef = new RowDefinition();
            newRowDef.Height = new GridLength( ( mySize.Height - myCntSettings.myGridButtons.Height ) / rowHeight, GridUnitType.Absolute );
            myCntSettings.myGrid.RowDefinitions.Add( newRowDef );

            // Every tab button is re-enabled first, and then the selected tab disables only its
            // own button. That button is the only marker of which tab is current.
            _btnResting.IsEnabled = true;
            _btnEcg.IsEnabled = true;
            _btnSystem.IsEnabled = true;
            _btnOther.IsEnabled = true;
            _btnConnectivity.IsEnabled = true;
            _btnLicense.IsEnabled = true;
            _btnRealtime.IsEnabled = true;
            _btnSecurity.IsEnabled = true;

            // Raised on every tab change with false as the sender. The licence tab raises it again
            // with true after this call.
            btnCheckLicense_Click( false, null );

            int row = 0;
            string label = string.Empty;

            switch( _settings_Button )
            {
                case SETTINGS_BUTTON.SECURITY:
                    _btnSecurity.IsEnabled = false;

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.security" );
                    AddLabel( label, row );
                    AddField( slideSecurity, row++, false, false );                
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.pin" );
                    AddLabel( label, row );
                    AddField( txtPin, row++, false, true );
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.pin_repeat" );
                    AddLabel( label, row );
                    AddField( txtPinRepeat, row++, false, true );


                    break;
                case SETTINGS_BUTTON.RESTING:               // rest configuration
                    _btnResting.IsEnabled = false;

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.printout_format" );
                    AddLabel( label, row );
                    AddField( pickPrintView, row++, false, false );         // printout format 3x3, 3x3+1, 6x2

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.rhythm_lead" );
                    AddLabel( label + " 1", row );
                    AddField( pickRhythmLead1, row++, false, false );       // print rhythm lead 1
                    AddLabel( label + " 2", row );
                    AddField( pickRhythmLead2, row++, false, false );       // print rhythm lead 2
                    AddLabel( label + " 3", row );
                    AddField( pickRhythmLead3, row++, false, false );       // print rhythm lead 3

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.speed" );
                    AddLabel( label, row );
                    AddField( pickPrintRate, row++, false, false );         // print speed 25 / 50mm/s (not visualization)

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.auto_print" );
                    AddLabel( label, row );
                    AddField( slideAutoPrint, row++, false, false );         // auto print

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.store_filtered_ecg");
                    AddLabel(label, row);
                    AddField(slideECGLpFilter, row++, false, false);


                    label = ResourceLocalizer.LocalizeString("pagesettingsview.attach_median_page");
                    AddLabel(label, row);
                    AddField(slideAttachMedianPage, row++, false, false);



                    label = ResourceLocalizer.LocalizeString("pagesettingsview.lead_extra_preset");
                    AddLabel(label, row);
                    AddField(pickLeadExtraPreset, row++, false, false);         // leadsExtraPreset

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.lead_extra_e1");
                    AddLabel(label, row);
                    AddField(pickLeadExtraE1, row++, false, false);         // LeadExtraE1

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.lead_extra_e2");
                    AddLabel(label, row);
                    AddField(pickLeadExtraE2, row++, false, false);         // LeadExtraE2

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.lead_extra_e3");
                    AddLabel(label, row);
                    AddField(pickLeadExtraE3, row++, false, false);         // LeadExtraE3


                    break;


                case SETTINGS_BUTTON.REALTIME:
                    _btnRealtime.IsEnabled = false;   // acquisition configuration

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.lead_order" );
                    AddLabel( label, row );
                    AddField( rdoOrder, row++, false, false );              // lead order

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.lead_layout");
                    AddLabel( label, row );
                    AddField( pickView, row++, false, false );              // layout 3x3, 3x3+1, 6x2

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.speed");
                    AddLabel( label, row );
                    AddField( pickRate, row++, false, false );              // velocità 25 / 50mm/s

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.gain" );
                    AddLabel( label, row );
                    AddField( pickGain, row++, false, false );              // guadagno 2.5/5/10/20 mm/mV

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.grid" );
                    AddLabel( label, row );
                    AddField( rdoPrintGrid, row++, false, false );          // griglia S/m/sm/L/M/LM/H/O/o

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.grid_color" );
                    AddLabel( label, row );
                    AddField( rdoGridColor, row++, false, false );

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.print_man_output" );
                    AddLabel( label, row );
                    AddField( rdoPrintManOutput, row++, false, false );                    

                    break;

                
                
                
                case SETTINGS_BUTTON.ECG:            // ECG configuration
                    _btnEcg.IsEnabled = false;

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.muscolar_filter" );
                    AddLabel( label, row );
                    AddField( pickFilterMUSCOLAR, row++, false, false );    // file muscolare 30/40/75/100/150/500 Hz

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.interpretation" );
                    AddLabel( label, row );
                    AddField( pickInterpretation, row++, false, false );    // interpretazione

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.record_status" );
                    AddLabel( label, row );
                    AddField( slidePrintRecordStatus, row++, false, false );// mostra stato acquisizione durante la stampa

                    // QTcB and QTcF captions are literal and are not passed through the localizer.
                    AddLabel( "QTcB", row );
                    AddField( slideQTcB, row++, false, false );

                    AddLabel( "QTcF", row );
                    AddField( slideQTcF, row++, false, false );


                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.auto_stat" );
                    AddLabel( label, row );
                    AddField( slideAutoStat, row++, false, false );         // auto stat

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.auto_bookmark" );
                    AddLabel( label, row );
                    AddField( txtAutoBookmark, row++, false, true );       // auto bookmark

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.bookmark" );
                    AddLabel( label, row );
                    AddField( slideManBookmark, row++, false, false );

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.department_header" );
                    AddLabel( label, row );
                    AddField( txtDepartment, row++, false, false );         // department in the header

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.leadfail_mask" );
                    AddLabel( label, row );
                    AddField( slideLeadFailMask, row++, false, false );         // leadfail mask

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.required_fields");
                    AddLabel(label, row);
                    AddField(slideRequiredFields, row++, false, false);         // Required fields

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.alarms");
                    AddLabel(label, row);
                    AddField(slideAlarms, row++, false, false);         // alarms
                    
                    label = ResourceLocalizer.LocalizeString("pagesettingsview.disable_patient_ext_data");
                    AddLabel(label, row);
                    AddField(slideDisablePatientExtData, row++, false, false);

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.arrhythmia_mode" );
                    AddLabel( label, row );
                    AddField( slideArrhythmiaMode, row++, false, false );   // arrhythmia mode

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.lead_reverse" );
                    AddLabel( label, row );
                    AddField( slideLeadReverse, row++, false, false );

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.pace_maker" );
                    AddLabel( label, row );
                    AddField( slidePaceMaker, row++, false, false );

                    break;
                case SETTINGS_BUTTON.SYSTEM:       // system configuration
                    _btnSystem.IsEnabled = false;

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.connection_type" );
                    AddLabel( label, row );
                    // Shows the raw enum name of the connection type, not a localized text,
                    // right-aligned in the value column.
                    AddLabel( SettingsCore.ConnectionType.ToString(), string.Empty, row++, 1, /* smallFontSize = */ false, /* horizontalAlignRight= */ true );
                    
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.hd_serial" );
                    AddLabel( label, row );
                    AddField( pickBluetoothDevices, row++, false, false );

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.auto_power_off" );
                    AddLabel( label, row );
                    AddField( pickHdPlusPowerOff, row++, false, false );

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.language" );
                    AddLabel( label, row );
                    AddField( pickLanguage, row++, false, false );          // language
                    
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.ac_filter" );
                    AddLabel( label, row );
                    AddField( pickFilterAC, row++, false, false );          // AC filter   

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.sample_resolution");
                    AddLabel(label, row);
                    AddField(rdoSampleResolution, row++, false, false);

                    // Sample resolution stays visible on Unix-like platforms such as Android but
                    // cannot be changed there. Nothing in this class enables it again.
                    if(SettingsCore.OSVersion.Platform == PlatformID.Unix)
                    {
                        rdoSampleResolution.IsEnabled = false;
                    }

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.antialias" );
                    AddLabel( label, row );
                    AddField( slideAntialias, row++, false, false );          // Antialias filter  

                    
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.progressbar_lead" );
                    AddLabel( label, row );
                    AddField( pickProgressBarLead, row++, false, false );


                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.qrs_sound" );
                    AddLabel( label, row );
                    AddField( slideQrsSound, row++, false, false );          // QRS sound filter  

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.height_um" );
                    AddLabel( label , row );
                    AddField( pickPatientHeight, row++, false, false );     // patient height unit of measure

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.weight_um" );
                    AddLabel( label, row );
                    AddField( pickPatientWeight, row++, false, false );     // patient weight unit of measure

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.display_race" );
                    AddLabel( label, row );
                    AddField( slideDisplayRace, row++, false, false );     // patient race display

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.accession_number" );
                    AddLabel( label, row );
                    AddField( pickAccessionNumber, row++, false, false );   // accession number visible/editable/hidden


                    break;
                case SETTINGS_BUTTON.CONNECTIVITY:    // comunicazione
                    _btnConnectivity.IsEnabled = false;


                    label = ResourceLocalizer.LocalizeString("pagesettingsview.cart");
                    AddLabel(label, row);
                    AddField(txtCart, row++, false, true);

                    label = ResourceLocalizer.LocalizeString("pagesettingsview.department_id");
                    AddLabel(label, row);
                    AddField(txtDepartmentId, row++, false, true);


                    label = ResourceLocalizer.LocalizeString("pagesettingsview.bootscreen");
                    AddLabel(label, row);
                    AddField(slideBootScreen, row++, false, false);

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.auto_send" );
                    AddLabel( label, row );
                    AddField( slideAutoSend, row++, false, false );     

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.get" );
                    AddLabel( label, row );
                    AddField( pickTouchPlugGet, row++, false, false );      

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.send" );
                    AddLabel( label, row );
                    AddField( pickTouchPlugSend, row++, false, false );


                    label = ResourceLocalizer.LocalizeString("pagesettingsview.noHistory");
                    AddLabel(label, row);
                    AddField(slideNoHistory, row++, false, false);
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.plugin_configuration" );
                    AddLabel( label, row );
                    AddField( pickPluginConfiguration, row++, false, false );     // Plugin configuration choice.
                    // The plugin's own view goes into this ContentView, which
                    // SelectionChangedEvent fills when a plugin is chosen in the picker above.
                    AddField(contentControl, row++, false, false);

                    // Drops the rows below the last field, so the row that holds the plugin panel
                    // becomes the last one. For example, with 11 rows used out of 16, rows 11 to
                    // 15 are removed.
                    for ( int j = myCntSettings.myGrid.RowDefinitions.Count - 1; j >= row; j-- )
                    {
                        myCntSettings.myGrid.RowDefinitions.RemoveAt( j );
                    }
                    
                    // The last remaining row is the one holding contentControl. Making it
                    // star-sized lets the embedded plugin panel take all the height left below the
                    // fixed rows.
                    myCntSettings.myGrid.RowDefinitions[ myCntSettings.myGrid.RowDefinitions.Count - 1 ].Height = new GridLength( 100, GridUnitType.Star );
                    break;


                case SETTINGS_BUTTON.LICENSE:
                    _btnLicense.IsEnabled = false;

                    // Sends true as the sender so handlers of the licence event can tell that the
                    // licence tab is shown. Every other tab sends false through the call before
                    // the switch.
                    btnCheckLicense_Click( true, null );
                    // Re-reads licence-dependent values just before the licence fields are placed,
                    // so the page shows the current licence rather than the state at Load.
                    RefreshLicense();


                    label = ResourceLocalizer.LocalizeString("pagesettingsview.acquisitionTouchEcg");
                    AddLabel(label, row);
                    AddField(slideAcquisitionTouchEcg, row++, false, false);

                    
                    label = ResourceLocalizer.LocalizeString("pagesettingsview.interpretation_type");
                    AddLabel(label, row);                         // interpretation type
                    // row only advances when the label has content. With no interpretation type
                    // text, the connectivity caption lands on the same row as this caption.
                    if (lblInterpretationType.Content != null) AddLabel(lblInterpretationType.Content.ToString(), row++, 1); 
                
                    label = ResourceLocalizer.LocalizeString("pagesettingsview.connectivity");
                    AddLabel( label , row );                       // connectivity
                    // The Tag is set by RefreshLicense, so the value label appears only after
                    // RefreshLicense has run with lblConnectivity present. Its Tag is passed on to
                    // the new label.
                    if ( lblConnectivity.Tag != null ) AddLabel( lblConnectivity.Content.ToString(), lblConnectivity.Tag, row++, 1, /* smallFontSize = */ false, /* horizontalAlignRight= */ false );



                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.privacy" );
                    AddLabel( label, row );
                    AddField( slidePrivacy, row++, false, false );
                    
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.dongle" );
                    AddLabel(label, row); 
                    AddField(slideDongle, row++, false, false);

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.activation_code" );
                    AddLabel( label, row );
                    AddField( txtActivationCode, row++, false, false );
                
                    break;
                case SETTINGS_BUTTON.OTHER:
                    _btnOther.IsEnabled = false;

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.scp_autosave" );
                    AddLabel( label, row );
                    AddField( slideSCP, row++, false, false );              // auto save
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.path_scp" );
                    AddLabel( label, row );
                    AddField( txtPathScp, row++, false, false );            // path save

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.pdf_autosave" );
                    AddLabel( label, row );
                    AddField( slidePDF, row++, false, false );              // auto save
                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.path_pdf" );
                    AddLabel( label, row );
                    AddField( txtPathPdf, row++, false, false );            // path save

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.pattern_file" );
                    AddLabel( label, row );
                    AddField( txtPattern, row++, false, false );            // pattern file name

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.database_path" );
                    AddLabel( label, row );
                    AddField( txtDatabasePath, row++, false, false );       // database path

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.send_statistics" );
                    AddLabel( label, row );
                    AddField( slideSendStatistics, row++, false, false ); 

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.simpleUI" );
                    AddLabel( label, row );
                    AddField( slideSimpleUI, row++, false, false ); 

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.dpi_auto" );
                    AddLabel( label, row );
                    AddField( slideDpiAuto, row++, false, false ); 

                    label = ResourceLocalizer.LocalizeString( "pagesettingsview.dpi_manual" );
                    AddLabel( label, row );
                    AddField( txtDpi, row++, false, false ); 

                    break;

            }

        }

        /// <summary>
        /// Captions go in column 0 with an empty tag, and values in column 1.
        /// </summary>
        public void AddLabel( string labelTxt, int row )
        {
            AddLabel( labelTxt, string.Empty, row, 0 );
        }
        
        public void AddLabel( string labelTxt, int row, int col )
        {
            AddLabel( labelTxt, string.Empty, row, col );
        }


        public void AddLabel( string labelTxt, string labelTag, int row )
        {
            AddLabel( labelTxt, labelTag, row, 0 );
        }


        /// <summary>
        /// Builds a label and places it in the grid at the given cell. Text and Content carry the
        /// same string, and Tag carries any caller value.
        /// </summary>
        public void AddLabel( string labelTxt, Object labelTag, int row, int col, bool smallFontSize = false, bool horizontalAlignRight = false )
        {
            Cyrinor.uicontrols.Label newLabel = new Cyrinor.uicontrols.Label();
            newLabel.Margin                 = new Thickness( 10.0, 0.0, 0.0, 0.0 );
            newLabel.BackgroundColor        = Color.FromRgb( 250, 235, 215 );
            
            newLabel.Text                   = labelTxt;
            newLabel.VerticalOptions        = LayoutOptions.CenterAndExpand;
            newLabel.HorizontalOptions      = LayoutOptions.FillAndExpand;
            newLabel.VerticalTextAlignment  = TextAlignment.Start;

            // Large labels get a 4-unit left margin and small ones none, which replaces the
            // 10-unit margin set above.
            newLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Label));
			if (smallFontSize) {
				newLabel.Margin = new Thickness (0.0, 0.0, 0.0, 0.0);
			} else {
                newLabel.BackgroundColor = Color.FromRgb( 250, 235, 215 );
				newLabel.Margin = new Thickness (4.0, 0.0, 0.0, 0.0);
			}

			if ( !horizontalAlignRight )
			{
				newLabel.HorizontalTextAlignment = TextAlignment.Start;
			}
			else
            {
                newLabel.HorizontalTextAlignment = TextAlignment.End;
			}

            newLabel.Content                = labelTxt;
            newLabel.Tag                    = labelTag;

            Grid.SetRow( newLabel, row );
            Grid.SetColumn( newLabel, col );

            myCntSettings.myGrid.Children.Add( newLabel );
        }

        /// <summary>
        /// Fills a list control only when its exact type is viwRadio or viwPicker. Subclasses and
        /// any other control are ignored without error.
        /// </summary>
        public void AddValues(object objectCnt, Type myEnum)
        {
            if( (objectCnt.GetType() == typeof( viwRadio )) )
            {
                ((viwRadio)objectCnt).Add(myEnum);
            }
            else if( (objectCnt.GetType() == typeof(viwPicker) ))
            {
                ((viwPicker)objectCnt).Add( myEnum );
            }
        }


        /// <summary>
        /// Same exact-type dispatch as above, for an array of enum values or key-value pairs.
        /// </summary>
        public void AddValues( object objectCnt, System.Array myEnumArray )
        {
            if( (objectCnt.GetType() == typeof( viwRadio )) )
            {
                ((viwRadio)objectCnt).Add(myEnumArray);
            }
            else if( (objectCnt.GetType() == typeof(viwPicker) ))
            {
                ((viwPicker)objectCnt).Add( myEnumArray );
            }
        }


        public void AddValues(object objectCnt, List<string> listObjects)
        {
            if (objectCnt.GetType() == typeof(viwRadio))
            {
                ((viwRadio)objectCnt).Add(listObjects);
            }
            else if (objectCnt.GetType() == typeof(viwPicker))
            {
                ((viwPicker)objectCnt).Add(listObjects);
            }
        }

        /// <summary>
        /// Same dispatch for a dictionary, where the key is used as the tag and the value as the
        /// display text.
        /// </summary>
        public void AddValues(object objectCnt, Dictionary<string, string> dictionaryObjects)
        {
            if (objectCnt.GetType() == typeof(viwRadio))
            {
                ((viwRadio)objectCnt).Add(dictionaryObjects);
            }
            else if (objectCnt.GetType() == typeof(viwPicker))
            {
                ((viwPicker)objectCnt).Add(dictionaryObjects);
            }
        }

        /// <summary>
        /// Places the control in column 1 of the given row, matching the caption AddLabel puts in
        /// column 0. Only the exact types listed are placed, and the list argument is not read.
        /// </summary>
        public void AddField( object objectCnt, int row, List<object> listObjects )
        {
            if( (objectCnt.GetType() == typeof( Entry )) )
            {
                Grid.SetRow( (Entry)objectCnt, row );
                Grid.SetColumn ((Entry)objectCnt, 1);
                myCntSettings.myGrid.Children.Add( (Entry)objectCnt);
            }
            else if( objectCnt.GetType() == typeof( viwRadio ) )
            {
                ((viwRadio)objectCnt).MinWidth = 265.0;
                Grid.SetRow( (viwRadio)objectCnt, row );
                Grid.SetColumn( (viwRadio)objectCnt, 1 );
                myCntSettings.myGrid.Children.Add( (viwRadio)objectCnt );
            }
            else if( objectCnt.GetType() == typeof( viwPicker ) )
            {
                ((viwPicker)objectCnt).MinWidth = MINWIDTH;
                Grid.SetRow( (viwPicker)objectCnt, row);
                Grid.SetColumn( (viwPicker)objectCnt, 1 );
                myCntSettings.myGrid.Children.Add( (viwPicker)objectCnt);
            }
            else if( objectCnt.GetType() == typeof( viwSlider ) )
            {
                Grid.SetRow( (viwSlider)objectCnt, row );
                Grid.SetColumn( (viwSlider)objectCnt, 1 );
                myCntSettings.myGrid.Children.Add( (viwSlider)objectCnt );
            }
        }

        /// <summary>
        /// Same placement as the overload above; an Entry is also aligned (right when
        /// horizontalAlignRight, as for numbers) and the plug-in panel (a ContentView) is placed
        /// too. smallFontSize concerns captions only.
        /// </summary>
        public void AddField( object objectCnt, int row, bool smallFontSize, bool horizontalAlignRight )
        {
            if( objectCnt.GetType() == typeof( Entry ) )
            {
                ((Entry)objectCnt).VerticalOptions = LayoutOptions.Center;
                ((Entry)objectCnt).HorizontalTextAlignment = horizontalAlignRight ? TextAlignment.End : TextAlignment.Start;
            }
            else if( objectCnt.GetType() == typeof( ContentView ) )
            {
                Grid.SetRow( (ContentView)objectCnt, row );
                Grid.SetColumn( (ContentView)objectCnt, 1 );
                myCntSettings.myGrid.Children.Add( (ContentView)objectCnt );
                return;
            }
            AddField( objectCnt, row, null );
        }


        /// <summary>
        /// Returns false only when security is on and the two PIN texts differ. With security off,
        /// any PIN text is accepted.
        /// </summary>
        public bool CheckSecuritySave()
        {
            if (slideSecurity.isChecked == true)
            {
                // An ordinal string comparison, so two null texts count as equal.
                if( txtPin.Text != txtPinRepeat.Text )
                {

                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Layout entry point for the settings page. The grid is built only here, because the
        /// constructor's call to Change returns early while mySize is still empty.
        /// </summary>
        protected override void OnSizeAllocated( double width, double height )
        {
            base.OnSizeAllocated( width, height ); //must be called

            // Xamarin.Forms can report -1 for a dimension that has not been measured yet, so no
            // layout is built from such a pass.
            if ( width == -1 || height == -1 )
            {
                return;
            }

            // Fractional sizes are truncated, so 1280.7 x 752.4 becomes 1280 x 752. Passes that
            // differ only in fractions therefore count as equal below.
            Size size = new Size( (int)width, (int)height );

            if ( size == Size.Empty )
            {
                return;
            }

            // Skipping an unchanged size keeps repeated layout passes from clearing and rebuilding
            // the whole grid, and from re-adding every control each time.
            if ( this.mySize == size )
            {
                return;
            }

            this.mySize = size;

            // Rebuilds the page of the tab that was last selected, using the new height.
            Change();

        }

        /// <summary>
        /// Shared handler for picker selection. It returns at once when there is no selection, so
        /// clearing a picker never swaps the plugin panel.
        /// </summary>
        public void SelectionChangedEvent( object sender, EventArgs e )
        {
            if( ((viwPicker)sender).SelectedItem == null)
            {
                return;
            }
            // This picker name is excluded from the plugin branch below.
            if( ((viwPicker)sender).Name == "pickBluetoothDevices")
            {
                return;
            }
            // Any preset other than CUSTOM locks the three extra-lead pickers. In both cases they
            // are reset to the stored leads.
            if (((viwPicker)sender).Name == "pickLeadExtraPreset")
            {
                bool enableCustomSelection = false;
                // Compares the tag, which is the enum name, not the localized text.
                if( ((viwPicker)sender).SelectedTag == "CUSTOM")
                {
                    enableCustomSelection = true;
                }

                // Selected by the plain enum name, while Load selects these pickers by localized
                // text.
                pickLeadExtraE1.SelectedValue = SettingsCore.LeadExtraE1.ToString();
                pickLeadExtraE2.SelectedValue = SettingsCore.LeadExtraE2.ToString();
                pickLeadExtraE3.SelectedValue = SettingsCore.LeadExtraE3.ToString();

                pickLeadExtraE1.IsEnabled = enableCustomSelection;
                pickLeadExtraE2.IsEnabled = enableCustomSelection;
                pickLeadExtraE3.IsEnabled = enableCustomSelection;
                
                return;
            }
            else
            {
                // Any other picker is treated as a plugin chooser whose tag is a plugin name. An
                // empty tag or an unknown name clears the panel.
                String sPlugName = ((viwPicker)sender).SelectedTag;
                ITouchPlug notLTplugin = MainFormView.myTouchPlugins.Find(item => item.Name == sPlugName);
                if (notLTplugin != null)
                {
                    // The plugin's own view is shown in the star-sized last row of the
                    // connectivity page.
                    contentControl.Content = notLTplugin.UserControl;
                }
                else
                {
                    contentControl.Content = null;
                }
            }
        }

    }
}
