namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the set of circumstances under which the artwork for the annotation's content is deactivated, and its content happens</summary>
    /// <remarks>
    /// <para />Instances of this class are used to set how and when the PdfRichMediaAnnotation instances are deactivated.
    /// <para />note: Default Condition is set to ExplicitDeactivation.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaDeactivationExample.cs"/></example>
    public class PdfRichMediaDeactivation
    {
        /// <summary>
        /// Backing dictionary; every property reads and writes it directly, so it holds this
        /// object's whole state.
        /// </summary>
        private PdfCosDictionary cosDeactivation;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaDeactivation"/> class.</summary>
        public PdfRichMediaDeactivation()
        {
            this.cosDeactivation = new PdfCosDictionary();
            // A new deactivation starts with the condition set to PdfNames.XD.
            this.cosDeactivation[PdfNames.Condition] = PdfNames.XD;
            this.cosDeactivation[PdfNames.Type] = PdfNames.RichMediaDeactivation;
        }

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaDeactivation"/> class.</summary>
        /// <param name="cosDeactivation">The cosdeactivation.</param>
        internal PdfRichMediaDeactivation(PdfCosDictionary cosDeactivation)
        {
            // The dictionary is wrapped as is, so edits made here show up wherever else it is
            // referenced.
            this.cosDeactivation = cosDeactivation;
        }

        /// <summary>Gets the join resource.</summary>
        /// <value>The join resource.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return cosDeactivation; }
        }

        /// <summary>Gets or sets the deactivation condition.</summary>
        /// <value>The deactivation condition.</value>
        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                PdfRichMediaDeactivationCondition richMediaDeactivationCondition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;

                // The condition is read through GetString with "/XA" as the fallback when no
                // entry is present.
                string condition = cosDeactivation.GetString("/Condition", "/XA");

                // A value that matches none of the cases falls through to ExplicitDeactivation.
                switch (condition)
                {
                    case "/XD":
                        richMediaDeactivationCondition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
                        break;

                    case "/PC":
                        richMediaDeactivationCondition = PdfRichMediaDeactivationCondition.PageClose;
                        break;

                    case "/PI":
                        richMediaDeactivationCondition = PdfRichMediaDeactivationCondition.PageInvisible;
                        break;
                }
                return richMediaDeactivationCondition;
            }
            set
            {
                // An enum value outside these three cases leaves the stored condition unchanged.
                switch (value)
                {
                    case PdfRichMediaDeactivationCondition.ExplicitDeactivation:
                        this.cosDeactivation[PdfNames.Condition] = PdfNames.XD;
                        break;

                    case PdfRichMediaDeactivationCondition.PageClose:
                        this.cosDeactivation[PdfNames.Condition] = PdfNames.PC;
                        break;

                    case PdfRichMediaDeactivationCondition.PageInvisible:
                        this.cosDeactivation[PdfNames.Condition] = PdfNames.PI;
                        break;
                }
            }
        }
    }
}
