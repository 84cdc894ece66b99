using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Defines presentation and initialization options for a RichMedia annotation and execution options for a RichMediaExecute action.
    /// </summary>
    public class PdfRichMediaActivation
    {
        private PdfCosDictionary activationDictionary;

        private PdfRichMediaConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the PdfRichMediaActivation class.
        /// </summary>
        public PdfRichMediaActivation()
        {
            // These are the presentation defaults for a new activation: embedded style, with the
            // navigation pane, toolbar, transparency and context-click passing all turned off.
            PdfCosDictionary presentationDictionary = new PdfCosDictionary();
            presentationDictionary[PdfNames.NavigationPane] = PdfCosBoolean.False;
            presentationDictionary[PdfNames.PassContextClick] = PdfCosBoolean.False;
            presentationDictionary[PdfNames.Toolbar] = PdfCosBoolean.False;
            presentationDictionary[PdfNames.Transparent] = PdfCosBoolean.False;
            presentationDictionary[PdfNames.Style] = PdfNames.Embedded;


            activationDictionary = new PdfCosDictionary();
            // The condition starts as explicit activation, which matches the default the getter
            // falls back to when the key is missing.
            activationDictionary[PdfNames.Condition] = PdfNames.XA;
            activationDictionary[PdfNames.Presentation] = presentationDictionary;
            activationDictionary[PdfNames.Type] = PdfNames.RichMediaActivation;
        }

        /// <summary>
        /// Wraps an existing dictionary as it stands. The configuration field stays null here even
        /// if the dictionary already references a configuration.
        /// </summary>
        internal PdfRichMediaActivation(PdfCosDictionary activationDictionary)
        {
            this.activationDictionary = activationDictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return activationDictionary;
            }
        }

        /// <summary>
        /// Specifies whether the annotation is activated explicitly, when it enters the visible area of a page, or when the page is opened.
        /// </summary>
        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                // A missing or unknown condition is reported as explicit activation.
                PdfRichMediaActivationCondition returnValue = PdfRichMediaActivationCondition.ExplicitActivation;
                String layout = activationDictionary.GetString("/Condition", "/XA");
                if (layout == "/XA")
                {
                    returnValue = PdfRichMediaActivationCondition.ExplicitActivation;
                }
                else if (layout == "/PO")
                {
                    returnValue = PdfRichMediaActivationCondition.PageOpen;
                }
                else if (layout == "/PV")
                {
                    returnValue = PdfRichMediaActivationCondition.PageVisible;
                }
                return returnValue;
            }
            set
            {
                switch (value)
                {
                    case PdfRichMediaActivationCondition.ExplicitActivation:
                        {
                            activationDictionary[PdfNames.Condition] = PdfNames.XA;
                            break;
                        }
                    case PdfRichMediaActivationCondition.PageOpen:
                        {
                            activationDictionary[PdfNames.Condition] = PdfNames.PO;
                            break;
                        }
                    case PdfRichMediaActivationCondition.PageVisible:
                        {
                            activationDictionary[PdfNames.Condition] = PdfNames.PV;
                            break;
                        }
                    // Values outside the enum leave the stored condition unchanged.
                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Gets a PdfRichMediaConfiguration object the document's collection of configurations. The value of this property is the object that determines how to instantiate the richMedia annotation. 
        /// If this property is NULL, no configuration object is referenced.
        /// </summary>
        public PdfRichMediaConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                configuration = value;
                // Null removes the Configuration entry. Otherwise the entry holds the
                // configuration's own dictionary, so later edits to it show up here.
                activationDictionary[PdfNames.Configuration] = (configuration != null) ? configuration.CosDictionary : null;
            }
        }
    }
}
