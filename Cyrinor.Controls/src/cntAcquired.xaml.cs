/*
 * Builds a view from its markup and exposes its images and labels through read-only properties so
 * that owners can fill them in. When the "Renderer" property changes, it asks the platform's
 * IRendererResolver service whether this view has a renderer. It then broadcasts "Landscape" if
 * so, or "Sensor" if not, over MessagingCenter with the view as sender. Input handlers raise
 * static events, so a single subscription hears every instance and must tell them apart by the
 * sender argument. SetGridHeight resizes the top row of three inner grids together.
 */
using System;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Cyrinor.Forms.Interface;

namespace Cyrinor.controls
{
    public partial class cntAcquired : ContentView
    {
        /// <summary>
        /// InitializeComponent must run before any property below is read, because it creates the
        /// elements those getters return.
        /// </summary>
        public cntAcquired()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base call comes first, so PropertyChanged reaches its listeners before any message
        /// is sent.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The match ignores case, so "renderer" or "RENDERER" triggers the same check, and any
            // other name ends the method after the base call.
            if (propertyName.Equals(
              "Renderer", StringComparison.OrdinalIgnoreCase))
            {
                // DependencyService.Get returns the registered platform implementation of
                // IRendererResolver, and its answer picks the message: an attached renderer gives
                // "Landscape", and none gives "Sensor".
                if (DependencyService.Get<IRendererResolver>().HasRenderer(this))
                {
                    if (this != null)
                    {
                        // Subscribers register for the sender type cntAcquired and the text
                        // "Landscape", and both must match for them to receive it.
                        MessagingCenter.Send<cntAcquired>(
                        this, "Landscape");
                    }

                }
                else
                {
                    if (this != null)
                    {
                        // This uses the same channel with the text "Sensor", so subscribers tell
                        // the two outcomes apart only by this string.
                        MessagingCenter.Send<cntAcquired>(this, "Sensor");
                    }

                }
            }
        }

        /// <summary>
        /// The event is static, so handlers stay attached across all instances until removed, and
        /// each receives the raising view as sender.
        /// </summary>
        public static event EventHandler IDEvent;

        /// <summary>
        /// The event is raised with a fresh empty EventArgs, so the original event arguments are
        /// not passed on.
        /// </summary>
        void GridId_MouseDown(object sender, System.EventArgs e)
        {
            IDEvent?.Invoke(this, new System.EventArgs());
        }

		/// <summary>
		/// This event is raised by GridRevision_MouseDown below, in the same way as IDEvent.
		/// </summary>
		public static event EventHandler INTEREvent;

        void GridRevision_MouseDown(object sender, System.EventArgs e)
        {
            INTEREvent?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// Each getter hands out the element itself, so callers change what is displayed directly.
        /// </summary>
        public Image imgPatient
        {
            get { return this._imgPatient; }
        }

        public Label lblPatientId
        {
            get { return this._lblPatientId; }
        }

        public Label lblDummy
        {
            get { return this._lblDummy; }
        }

        public Label lblLastname
        {
            get { return this._lblLastname; }
        }

        public Label lblFirstname
        {
            get { return this._lblFirstname; }
        }

        public Label lblGender
        {
            get { return this._lblGender; }
        }

        public Label lblBirthDate
        {
            get { return this._lblBirthDate; }
        }

        public Label lblAge
        {
            get { return this._lblAge; }
        }

        public Label lblRace
        {
            get { return this._lblRace; }
        }

        /// <summary>
        /// These properties come in cpt and lbl pairs for each measurement, such as cptHeight with
        /// lblHeight.
        /// </summary>
        public Label cptHeight
        {
            get { return this._cptHeight; }
        }

        public Label lblHeight
        {
            get { return this._lblHeight; }
        }

        public Label cptWeight
        {
            get { return this._cptWeight; }
        }

        public Label lblWeight
        {
            get { return this._lblWeight; }
        }

        public Label cptBloodPressure
        {
            get { return this._cptBloodPressure; }
        }

        public Label lblBloodPressure
        {
            get { return this._lblBloodPressure; }
        }

        public Label cptAccessionNumber
        {
            get { return this._cptAccessionNumber; }
        }

        public Label lblAccessionNumber
        {
            get { return this._lblAccessionNumber; }
        }

        public Label cptTechnician
        {
            get { return this._cptTechnician; }
        }

        public Label lblTechnician
        {
            get { return this._lblTechnician; }
        }

        public Image imgTimeOfAcquisition
        {
            get { return this._imgTimeOfAcquisition; }
        }

        public Label lblTimeOfAcquisition
        {
            get { return this._lblTimeOfAcquisition; }
        }

        public Label cptHR
        {
            get { return this._cptHR; }
        }

        public Label lblHR
        {
            get { return this._lblHR; }
        }

        public Label cptAvgRR
        {
            get { return this._cptAvgRR; }
        }

        public Label lblAvgRR
        {
            get { return this._lblAvgRR; }
        }

        public Label cptPR
        {
            get { return this._cptPR; }
        }

        public Label lblPR
        {
            get { return this._lblPR; }
        }

        public Label cptQRS
        {
            get { return this._cptQRS; }
        }

        public Label lblQRS
        {
            get { return this._lblQRS; }
        }

        public Label cptQTQTcH
        {
            get { return this._cptQTQTcH; }
        }

        public Label lblQTQTcH
        {
            get { return this._lblQTQTcH; }
        }

        public Label cptQTcB
        {
            get { return this._cptQTcB; }
        }

        public Label lblQTcB
        {
            get { return this._lblQTcB; }
        }

        public Label cptQTcF
        {
            get { return this._cptQTcF; }
        }

        public Label lblQTcF
        {
            get { return this._lblQTcF; }
        }

        public Label cptAxys
        {
            get { return this._cptAxys; }
        }

        public Label lblAxys
        {
            get { return this._lblAxys; }
        }

        public Image imgInterpretation
        {
            get { return this._imgInterpretation; }
        }

        public Label lblInterpretation
        {
            get { return this._lblInterpretation; }
        }

        public Label cptPhysician
        {
            get { return this._cptPhysician; }
        }

        public Label cptStat
        {
            get { return this._cptStat; }
        }

        public Label lblStat
        {
            get { return this._lblStat; }
        }

        public Label cptConfirmed
        {
            get { return this._cptConfirmed; }
        }

        public Label lblConfirmed
        {
            get { return this._lblConfirmed; }
        }

        public Label lblOverall
        {
            get { return this._lblOverall; }
        }

        public Label lblConclusion
        {
            get { return this._lblConclusion;}
        }

        public Label lblPhysician
        {
            get { return this._lblPhysician; }
        }

        public Label cptOverall
        {
            get { return this._cptOverall; }
        }

        public Label lblSv
        {
            get { return this._lblSv; }
        }

        public Label cptSv
        {
            get { return this._cptSv; }
        }

        public Label lblSokLyon
        {
			get { return this._lblSokLyon; }
        }

        public Label cptSokLyon
        {
			get { return this._cptSokLyon; }
        }

        /// <summary>
        /// Unlike IDEvent and INTEREvent, this event passes on the original EventArgs it received.
        /// </summary>
        public static event EventHandler EXPAND_IDEvent;
        void ExpandIdEvent(object sender, System.EventArgs e)
        {
            EXPAND_IDEvent?.Invoke(this, e);
        }

        public Image imgExpand
        {
            get { return this._imgExpand; }
        }

        /// <summary>
        /// Each grid needs at least one row definition, or the index throws. The double converts to
        /// an absolute GridLength, so SetGridHeight(40) fixes all three top rows at 40 units, and
        /// any auto or star sizing on those rows is replaced.
        /// </summary>
        public void SetGridHeight(double value)
        {
            _gridOne.RowDefinitions[0].Height = value;
            _gridTwo.RowDefinitions[0].Height = value;
            _gridThree.RowDefinitions[0].Height = value;
        }
    }
}
