using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF radiobutton field.
    /// </summary>
    public class PdfRadioButtonField : PdfField
    { 
        /// <summary>
        /// Bit 15 (value 16384) of the field flags.
        /// </summary>
        private const int NoToggleToOffFlag = 16384;
        /// <summary>
        /// Bit 26 (value 33554432) of the field flags.
        /// </summary>
        private const int RadiosInUnisonFlag = 33554432;

        /// <summary>
        /// Initializes a new instance of PdfRadioButtonField class.
        /// </summary>
        /// <param name="name">Name of the field.</param>
        public PdfRadioButtonField(string name)
            : base(name)
        {
            //attach field dictionary to this field.
            ValidateName(name);

            //set field type.
            this.Type = PdfFieldType.RadioButton;

            //populate field dictionary with default values.
            this.FieldDictionary[PdfNames.FT] = PdfNames.Btn;
            this.FieldDictionary[PdfNames.T] = new PdfCosString(name);
            this.FieldDictionary[PdfNames.V] = PdfNames.Off;
            this.FieldDictionary[PdfNames.Kids] = new PdfCosArray();
            // 32768 is bit 16, which marks a button field as a radio group.
            this.FieldDictionary[PdfNames.Ff] = new PdfCosNumber(32768); // radio button

            //attach daughter dictionaries to this field.
            this.MergedDictionary = FormFieldHelper.ExpandDottedName(this.FieldDictionary);

        }

        internal PdfRadioButtonField(string name, PdfCosDictionary fieldDictionary, bool rename)
            : base(name)
        {
            //attach field dictionary to this field.
            ValidateName(name);

            //set field type.
            this.Type = PdfFieldType.RadioButton;

            this.FieldDictionary = fieldDictionary;

            // The name and daughter dictionaries are set only when renaming; otherwise the
            // inherited ones are kept.
            if (rename)
            {
                this.name = name;
                this.MergedDictionary = FormFieldHelper.ExpandDottedName(this.FieldDictionary);
            }

            CreateWidgets();
        }

        /// <summary>
        /// Gets or sets setting specifiying whether to toggle to 'Off' state, the currently checked radiobutton widget
        /// if the user clicks on the currently checked radiobutton.
        /// </summary>
        public bool NoToggleToOff
        {
            get
            {
                return (Flags & NoToggleToOffFlag) == NoToggleToOffFlag;
            }
            set
            {
                int fieldFlags = Flags;

                if (value)
                {
                    fieldFlags |= NoToggleToOffFlag;
                }
                else
                {
                    fieldFlags &= ~NoToggleToOffFlag;
                }

                Flags = fieldFlags;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a Selected option button toggles all other option buttons on or off in unison, 
        /// regardless of whether they have the same Group ID.
        /// </summary>
        public bool RadiosInUnison
        {
            get
            {
                return (Flags & RadiosInUnisonFlag) == RadiosInUnisonFlag;
            }
            set
            {
                int fieldFlags = Flags;

                if (value)
                {
                    fieldFlags |= RadiosInUnisonFlag;
                }
                else
                {
                    fieldFlags &= ~RadiosInUnisonFlag;
                }

                Flags = fieldFlags;
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected radiobutton widget.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                int selectedIndex = -1;

                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    // Every widget is assumed to be a radio widget; any other type fails here with
                    // a null reference.
                    PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;

                    if (widget.Checked)
                    {
                        selectedIndex = i;
                        break;
                    }
                }

                return selectedIndex;
            }
            set
            {
                // -1 clears the selection; any other value must index an existing widget.
                if (value < -1 || value >= this.Widgets.Count)
                {
                    throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex is out of range.");
                }

                if (value == -1)
                {
                    this.Checked = false;
                }
                else
                {
                    PdfRadioButtonWidget widget = this.Widgets[value] as PdfRadioButtonWidget;

                    widget.Checked = true;
                }
            }
        }

        internal string SelectedValue
        {
            get
            {
                if (this.SelectedIndex != -1)
                {
                    return ((this.Widgets[this.SelectedIndex] as PdfCheckWidget).ExportValue);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Both null and "Off" clear the selection.
                if (value == null || value == "Off")
                {
                    this.SelectedIndex = -1;
                    return;
                }

                bool containsValue = false;

                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    if ((this.Widgets[i] as PdfCheckWidget).ExportValue == value)
                    {
                        this.SelectedIndex = i;
                        containsValue = true;
                        break;
                    }
                }

                if (!containsValue)
                {
                    // An unknown value throws, but an empty string clears the selection.
                    if (value != String.Empty)
                    {
                        throw new ArgumentOutOfRangeException("SelectedValue", "Field \"" + this.Name + "\" does not contain the value \"" + value + "\"");
                    }
                    else
                    {
                        this.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value whether any of the widgets is checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                bool checkedValue = false;

                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;

                    checkedValue = checkedValue || widget.Checked;
                }

                return checkedValue;
            }
            set
            {
                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;

                    widget.Checked = value;
                }
            }
        }

        #region Field value getter and setter method implementation.
        /// <summary>
        /// Gets the value contained in the field.
        /// </summary>
        protected override object GetFieldValue()
        {
            for (int i = 0; i < this.Widgets.Count; i++)
            {
                PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;
                
                if (widget.Checked)
                {
                    return widget.ExportValue;
                }                
            }

            return "";
        }

        /// <summary>
        /// Sets the value of the field.
        /// </summary>
        /// <param name="value">Value to set for field.</param>
        protected override void SetFieldValue(object value)        
        {
            if (value == null)
            {
                this.Checked = false;
                return;
            }

            if (value.GetType() == typeof(Boolean))
            {
                this.Checked = (Boolean)value;
                return;
            }

            string stringValue = value.ToString();

            // Everything is unchecked first, so a value matching no widget leaves the group empty.
            this.Checked = false;

            for (int i = 0; i < this.Widgets.Count; i++)
            {
                PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;

                if (widget.ExportValue == stringValue)
                {
                    widget.Checked = true;
                    // Only the first widget with a matching export value is checked.
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the default value of the field.
        /// </summary>
        /// <param name="value">Default value to set for field.</param>
        protected override void SetFieldDefaultValue(object value)        
        {
            // The default is written only when it differs from the current default, compared by
            // reference.
            if (value != this.DefaultValue)
            {
                String stringValue = value != null ? value.ToString() : "";

                this.FieldDictionary[PdfNames.DV] = new PdfCosName(stringValue);
            }
        }

        internal override void ImportFdf(FdfField source)
        {
            //force value setting.
            bool readOnly = this.ReadOnly;
            // Read-only is lifted briefly so imported values can be applied, then restored.
            this.ReadOnly = false;

            if (source.Value.Length > 0)
            {
                // A leading slash from a PDF name is stripped, so "/Yes" selects the widget
                // exporting "Yes".
                int leadingSlash = source.Value.StartsWith("/") ? 1 : 0;

                this.SelectedValue = source.Value.Substring(leadingSlash);
            }

            this.ReadOnly = readOnly;

            base.ImportFdf(source);

            // Int64.MaxValue marks an absent flag set. A full flag set wins and the other two are
            // skipped.
            if (source.FieldFlags != Int64.MaxValue)
            {
                this.NoToggleToOff = (source.FieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag;
                return;
            }

            // The set and clear flag sets change only the bits they carry; a bit in the clear set
            // turns NoToggleToOff off, and a missing bit leaves the flag as it is.
            if (source.SetFieldFlags != Int64.MaxValue)
            {
                if ((source.SetFieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag)
                    this.NoToggleToOff = true;
            }

            if (source.ClearFieldFlags != Int64.MaxValue)
            {
                if ((source.ClearFieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag)
                    this.NoToggleToOff = false;
            }
        }

        internal override void ImportXfdf(XfdfField controller)
        {
            //force value setting.
            bool readOnly = this.ReadOnly;
            // Read-only is lifted so the value can be applied, then restored.
            this.ReadOnly = false;
            this.SelectedValue = controller.Value;
            this.ReadOnly = readOnly;
        }
        #endregion
    }
}
