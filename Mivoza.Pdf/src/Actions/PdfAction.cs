namespace Mivoza.Pdf.Actions
{
    #region Using directives

    using Mivoza.Pdf.Core;

    #endregion Using directives

    /// <summary>Defines base class of all PDF action types in Mivoza.Pdf.
    /// Concrete action types are derived from this class.</summary>
    /// <example><code source="..\Examples\cs\PdfActionExample.cs"/></example>
    public abstract class PdfAction
    {
        /// <summary>
        /// Backing action dictionary; its Next entry holds the follow-up actions.
        /// </summary>
        private Core.Cos.PdfCosDictionary cosAction;
        /// <summary>
        /// Stays null when the dictionary has no Next entry, so callers must check Actions for
        /// null.
        /// </summary>
        private PdfActionCollection actions;

        /// <summary>Initializes a new instance of the Actions.PdfAction class.</summary>
        protected PdfAction() :
            this(new Core.Cos.PdfCosDictionary())
        {
        }

        /// <summary>Initializes a new instance of the Actions.PdfAction class.</summary>
        /// <param name="cosAction">The cosaction.</param>
        protected PdfAction(Core.Cos.PdfCosDictionary cosAction)
        {
            this.cosAction = cosAction;

            // Next may be a single dictionary or an array of dictionaries; both forms are
            // accepted.
            var cosNext = cosAction[PdfNames.Next] as Core.Cos.PdfCosArray;

            if (cosNext == null)
            {
                var cosNextAction = cosAction[PdfNames.Next] as Core.Cos.PdfCosDictionary;

                if (cosNextAction != null)
                {
                    // A single Next dictionary is wrapped in an array and written back, so the
                    // collection always works on an array.
                    cosNext = new Core.Cos.PdfCosArray();
                    cosNext.Add(cosNextAction);
                    cosAction[PdfNames.Next] = cosNext;
                }
            }

            if (cosNext != null)
            {
                this.actions = new PdfActionCollection(cosNext);
            }
        }

        /// <summary>Gets the cos action.</summary>
        /// <value>The cos action.</value>
        public Core.Cos.PdfCosDictionary CosAction
        {
            get { return this.cosAction; }
        }

        /// <summary>Gets and sets secondary actions to be performed after the action represented by this action dictionary.</summary>
        /// <value>The actions.</value>
        public PdfActionCollection Actions
        {
            get { return this.actions; }
            set
            {
                this.actions = value;

                if (value != null)
                {
                    // The collection's own array is stored, so later edits to the collection
                    // change Next.
                    this.cosAction[PdfNames.Next] = value.CosArray;
                }
                else
                {
                    this.cosAction[PdfNames.Next] = null;
                }
            }
        }

        /// <summary>Create an underlying type implementation of PdfAction from a given cos array.</summary>
        /// <param name="cosAction">Underlying cos action type.</param>
        /// <returns>Returns an underlying action.</returns>
        public static PdfAction CreateAction(Core.Cos.PdfCosDictionary cosAction)
        {
            // Returns null for a null dictionary or an unrecognized action type.
            PdfAction action = null;
            if (cosAction != null)
            {
                // When there is no /S entry, the empty default matches no case, so null is
                // returned.
                string type = cosAction.GetString("/S", "");

                switch (type)
                {
                    case "/GoTo":
                        action = new PdfGoToAction(cosAction);
                        break;

                    case "/GoToR":
                        action = new PdfRemoteGoToAction(cosAction);
                        break;

                    case "/Launch":
                        action = new PdfLaunchAction(cosAction);
                        break;

                    case "/URI":
                        action = new PdfUriAction(cosAction);
                        break;

                    case "/JavaScript":
                        action = new PdfJavaScriptAction(cosAction);
                        break;

                    case "/SubmitForm":
                        action = new PdfSubmitFormAction(cosAction);
                        break;

                    case "/ResetForm":
                        action = new PdfResetFormAction(cosAction);
                        break;

                    case "/Hide":
                        action = new PdfHideAction(cosAction);
                        break;

                    case "/Named":
                        action = new PdfNamedAction(cosAction);
                        break;

                    case "/GoTo3DView":
                        action = new PdfGoTo3DViewAction(cosAction);
                        break;
                }
            }
            return action;
        }
    }
}
