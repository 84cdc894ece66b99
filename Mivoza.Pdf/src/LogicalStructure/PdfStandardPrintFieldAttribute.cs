using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PrintField attribute. Defines additional properties for PDF forms.
    /// </summary>
    public class PdfStandardPrintFieldAttribute : PdfStructureElementAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStandardPrintFieldAttribute"/> class.
        /// </summary>
        public PdfStandardPrintFieldAttribute()
        {
            // The owner key O marks this dictionary as a PrintField attribute.
            CosDictionary[PdfNames.O] = PdfNames.PrintField;
        }

        /// <summary>
        /// Gets or sets a description of the purpose and format of the form field.
        /// </summary>
        /// <value>
        /// The form field description.
        /// </value>
        /// <remarks>Optional; 
        /// A description of the purpose and format of the form field to be used in alerts or 
        /// error messages displayed by the interactive form to the user. 
        /// Default value: an empty string.</remarks>
        public string Description
        {
            get { return CosDictionary.GetKeyValueAsString(PdfNames.Desc, ""); }
            set { CosDictionary[PdfNames.Desc] = value == null ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the form field role.
        /// </summary>
        /// <value>
        /// The form field role.
        /// </value>
        /// <remarks>Optional; 
        /// This attribute specifies whether the form field is a radio button, checkbox, pushbutton, text box, or list box. 
        /// Default value: NotSet.</remarks>
        public PdfStandardPrintFieldRole Role
        {
            get
            {
                PdfStandardPrintFieldRole role = PdfStandardPrintFieldRole.NotSet;
                // An absent key reads as an empty string, which matches no case and leaves NotSet.
                string roleValue = CosDictionary.GetKeyValueAsString(PdfNames.Role, "");
                // Only these lowercase names are recognised; any other stored name also reads back
                // as NotSet.
                switch (roleValue)
                {
                    case "/rb":
                        role = PdfStandardPrintFieldRole.Radiobutton;
                        break;
                    case "/cb":
                        role = PdfStandardPrintFieldRole.Checkbox;
                        break;
                    case "/pb":
                        role = PdfStandardPrintFieldRole.Pushbutton;
                        break;
                    case "/tv":
                        role = PdfStandardPrintFieldRole.Textbox;
                        break;
                    case "/lb":
                        role = PdfStandardPrintFieldRole.Listbox;
                        break;
                }

                return role;
            }

            set
            {
                // NotSet, and any value not listed below, leaves this null so the key is removed
                // instead of written.
                string roleValue = null;
                switch (value)
                {
                    case PdfStandardPrintFieldRole.Radiobutton:
                        roleValue = "/rb";
                        break;
                    case PdfStandardPrintFieldRole.Checkbox:
                        roleValue = "/cb";
                        break;
                    case PdfStandardPrintFieldRole.Pushbutton:
                        roleValue = "/pb";
                        break;
                    case PdfStandardPrintFieldRole.Textbox:
                        roleValue = "/tv";
                        break;
                    case PdfStandardPrintFieldRole.Listbox:
                        roleValue = "/lb";
                        break;
                    case PdfStandardPrintFieldRole.NotSet:
                        break;
                }

                // This mapping must stay the exact inverse of the getter's, or a round trip will
                // change the role.
                CosDictionary[PdfNames.Role] = roleValue == null ? null : new PdfCosName(roleValue);
            }
        }

        /// <summary>
        /// Gets or sets the form field checked state.
        /// </summary>
        /// <value>
        /// The form field checked state.
        /// </value>
        /// <remarks>Optional; 
        /// This attribute shall apply only to radio buttons and checkboxes. If present, the specified value is preferred over the 
        /// PDF’s default value. 
        /// Default value: Off.</remarks>
        public PdfStandardPrintFieldChecked Checked
        {
            get
            {
                PdfStandardPrintFieldChecked checkedValue = PdfStandardPrintFieldChecked.Off;
                // Both an absent key and an unrecognised name read back as Off, the documented
                // default.
                string roleValue = CosDictionary.GetKeyValueAsString(PdfNames.Checked, "");
                switch (roleValue)
                {
                    case "/off":
                        checkedValue = PdfStandardPrintFieldChecked.Off;
                        break;
                    case "/on":
                        checkedValue = PdfStandardPrintFieldChecked.On;
                        break;
                    case "/neutral":
                        checkedValue = PdfStandardPrintFieldChecked.Neutral;
                        break;
                }

                return checkedValue;
            }
            set
            {
                // The name is the lowercased enum member name, for example On becomes "/on", which
                // the getter's cases depend on. Setting Off still writes the key rather than
                // removing it.
                CosDictionary[PdfNames.Checked] = new PdfCosName("/" + value.ToString().ToLower());
            }
        }
    }
}
