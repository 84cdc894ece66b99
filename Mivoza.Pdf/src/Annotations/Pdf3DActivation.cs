using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D annotation activation configuration.
    /// </summary>
    public class Pdf3DActivation : Pdf3DEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DActivation"/> class.
        /// </summary>
        public Pdf3DActivation()
        {
            // The defaults are written through the property setters, so the new dictionary gets
            // explicit /A, /AIS, /D, /DIS, /TB and /NP entries.
            ActivationMode = Pdf3DActivationMode.ExplicitActivation;
            ActivationState = Pdf3DActivationState.Live;
            DeactivationMode = Pdf3DDeactivationMode.PageInvisible;
            DeactivationState = Pdf3DDeactivationState.Uninstantiated;

            ShowToolbar = true;
            ShowUserInterface = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DActivation"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DActivation(PdfCosDictionary dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// Gets or sets the 3D annotation activation mode.
        /// </summary>
        public Pdf3DActivationMode ActivationMode
        {
            // Any value other than /PO or /PV, including a missing entry, reads as
            // ExplicitActivation.
            get
            {
                var mode = Pdf3DActivationMode.ExplicitActivation;
                var modeName = CosDictionary.GetString("/A", "");
                switch (modeName)
                {
                    case "/PO":
                        mode = Pdf3DActivationMode.PageOpen;
                        break;

                    case "/PV":
                        mode = Pdf3DActivationMode.PageVisible;
                        break;

                    case "/XA":
                        mode = Pdf3DActivationMode.ExplicitActivation;
                        break;
                }

                return mode;
            }

            // Values without their own case are written as /XA.
            set
            {
                string modeName = "/XA";
                switch (value)
                {
                    case Pdf3DActivationMode.PageOpen:
                        modeName = "/PO";
                        break;

                    case Pdf3DActivationMode.PageVisible:
                        modeName = "/PV";
                        break;
                }

                CosDictionary[PdfNames.A] = PdfNames.GetMatchingName(modeName);
            }
        }

        /// <summary>
        /// Gets or sets the 3D annotation activation state.
        /// </summary>
        public Pdf3DActivationState ActivationState
        {
            // Only /L reads as Live; any other value reads as Instantiated.
            get
            {
                string stateName = CosDictionary.GetString("/AIS", "/L");
                return stateName == "/L" ? Pdf3DActivationState.Live : Pdf3DActivationState.Instantiated;
            }

            set
            {
                string stateName = value == Pdf3DActivationState.Live ? "/L" : "/I";
                CosDictionary[PdfNames.AIS] = PdfNames.GetMatchingName(stateName);
            }
        }

        /// <summary>
        /// Gets or sets the 3D annotation deactivation mode.
        /// </summary>
        public Pdf3DDeactivationMode DeactivationMode
        {
            // Only /PC and /PI are recognised; anything else, including /XD or a missing entry,
            // reads as ExplicitDeactivation.
            get
            {
                var mode = Pdf3DDeactivationMode.ExplicitDeactivation;
                var modeName = CosDictionary.GetString("/D", "");
                switch (modeName)
                {
                    case "/PC":
                        mode = Pdf3DDeactivationMode.PageClose;
                        break;

                    case "/PI":
                        mode = Pdf3DDeactivationMode.PageInvisible;
                        break;
                }

                return mode;
            }

            // Values without their own case are written as /XD, matching the getter's fallback.
            set
            {
                string modeName = "/XD";
                switch (value)
                {
                    case Pdf3DDeactivationMode.PageClose:
                        modeName = "/PC";
                        break;

                    case Pdf3DDeactivationMode.PageInvisible:
                        modeName = "/PI";
                        break;
                }

                CosDictionary[PdfNames.D] = PdfNames.GetMatchingName(modeName);
            }
        }

        /// <summary>
        /// Gets or sets the 3D annotation deactivation state.
        /// </summary>
        public Pdf3DDeactivationState DeactivationState
        {
            // Any value other than /L or /I, including a missing entry, reads as Uninstantiated.
            get
            {
                var state = Pdf3DDeactivationState.Uninstantiated;
                var stateName = CosDictionary.GetString("/DIS", "");
                switch (stateName)
                {
                    case "/L":
                        state = Pdf3DDeactivationState.Live;
                        break;

                    case "/I":
                        state = Pdf3DDeactivationState.Instantiated;
                        break;
                }

                return state;
            }

            // Values without their own case are written as /U.
            set
            {
                string stateName = "/U";
                switch (value)
                {
                    case Pdf3DDeactivationState.Instantiated:
                        stateName = "/I";
                        break;

                    case Pdf3DDeactivationState.Live:
                        stateName = "/L";
                        break;
                }

                CosDictionary[PdfNames.DIS] = PdfNames.GetMatchingName(stateName);
            }
        }

        /// <summary>
        /// Gets or sets whether the view needs to show toolbar.
        /// </summary>
        public bool ShowToolbar
        {
            // Reads true when /TB is absent.
            get => CosDictionary.GetBool("/TB", true);

            set => CosDictionary[PdfNames.TB] = new PdfCosBoolean(value);
        }

        /// <summary>
        /// Gets or sets whether the view needs to show user navigation interface.
        /// </summary>
        public bool ShowUserInterface
        {
            // Reads false when /NP is absent, so a dictionary loaded without /NP reports false.
            get => CosDictionary.GetBool("/NP", false);

            set => CosDictionary[PdfNames.NP] = new PdfCosBoolean(value);
        }
    }
}
