using System;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents form field with cross.
    /// </summary>
    /// <example>
    /// PdfDocument doc = new PdfDocument();
    /// PdfPage page = doc.Pages.Add();
    /// 
    /// PdfCheckBoxField checkBoxField = new PdfCheckBoxField("CheckBoxField")
    /// {
    ///     Location = new PdfPoint(100, 260),
    ///     Checked = true                                        
    /// };
    /// doc.Form.Fields.Add(checkBoxField);
    /// 
    /// doc.Save("PdfCheckBoxField.pdf");
    /// </example>
    public class PdfCheckBoxField : PdfField
    {
        /// <summary>
        /// Initializes a new instance of the PdfCheckBoxField.
        /// </summary>
        /// <param name="name">Name of this field.</param>
        public PdfCheckBoxField(string name)
            : base(name)
        {
            ValidateName(name);

            Type = PdfFieldType.CheckBox;

            // The field and its first widget share one dictionary, so field keys (FT, T, V) sit
            // beside the widget annotation keys (Type, Subtype, Rect, AS).
            this.FieldDictionary[PdfNames.FT] = PdfNames.Btn;
            this.FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            this.FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            this.FieldDictionary[PdfNames.H] = PdfNames.I;
            // AS and V both start at Off so a new field is unchecked and its appearance state
            // matches its value.
            this.FieldDictionary[PdfNames.AS] = PdfNames.Off;
            this.FieldDictionary[PdfNames.V] = PdfNames.Off;
            // The one-point rectangle is only a placeholder, later replaced by the widget size and
            // Location.
            this.FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // A flag value of 4 sets the Print bit, so the box also shows when printed.
            this.FieldDictionary[PdfNames.F] = new PdfCosNumber(4);

            this.FieldDictionary[PdfNames.T] = new PdfCosString(name);

            // A solid border one point wide.
            PdfCosDictionary mk = new PdfCosDictionary();
            mk[PdfNames.S] = PdfNames.S;
            mk[PdfNames.W] = new PdfCosNumber(1);
            this.FieldDictionary[PdfNames.BS] = mk;

            PdfCosDictionary normalAppearanceSubDictionary = new PdfCosDictionary();
            // Yes is the only on state made here, so export value matching against this widget
            // compares with "Yes".
            normalAppearanceSubDictionary[PdfNames.Yes] = PdfCosNull.Instance;

            PdfCosDictionary normalAppearance = new PdfCosDictionary();
            normalAppearance[PdfNames.N] = normalAppearanceSubDictionary;

            this.FieldDictionary[PdfNames.AP] = normalAppearance;

            // MergedDictionary must be set before RebuildPath, which builds Widgets from
            // FieldDictionary; without it Widgets[0] below would not exist.
            MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);

            CreateWidgets();
                        
            // Both appearances start as 1x1 like the placeholder rectangle, and the font and color
            // are set on the widget rather than on the field.
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);

            (Widgets[0] as PdfCheckBoxWidget).CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
            (Widgets[0] as PdfCheckBoxWidget).UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
        }

        internal PdfCheckBoxField(string fieldName, PdfCosDictionary fieldDictionary, bool assignName)
            : base(fieldName)
        {            
            Type = PdfFieldType.CheckBox;

            // A loaded dictionary is used as it stands, with no defaults added, so an existing
            // document keeps its keys.
            this.FieldDictionary = fieldDictionary;

            // MergedDictionary and the name are set only when assignName is true; otherwise the state
            // the base constructor left is kept.
            if (assignName)
            {
                this.name = fieldName;

                MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
            }

            CreateWidgets();
        }
        
        /// <summary>
        /// Gets or sets whether this PdfCheckBoxField is checked or not.
        /// In case this PdfCheckBoxField contains multiple widgets all of them will be checked or not checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                bool result = false;

                // One checked widget is enough for the field to read as checked; with no widgets
                // the result is false.
                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfCheckBoxWidget widget = this.Widgets[i] as PdfCheckBoxWidget;
                    result = result || widget.Checked;
                }

                return result;
            }
            set
            {
                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfCheckBoxWidget widget = this.Widgets[i] as PdfCheckBoxWidget;
                    widget.Checked = value;
                }
            }
        }


        /// <summary>
        /// Returns value of this form field. For this type of field value is the export value of the checked widget.
        ///Empty string otherwise.
        /// </summary>
        protected override object GetFieldValue()
        {
            // Only the first checked widget counts, so when several are checked the earlier
            // widget's export value wins.
            for (int i = 0; i < this.Widgets.Count; i++)
            {
                PdfCheckBoxWidget widget = this.Widgets[i] as PdfCheckBoxWidget;
                if (widget.Checked)
                {
                    return widget.ExportValue;
                }
            }

            return "";
        }

        /// <summary>
        /// Sets value of this field. Value can be a string (which is a ExportValue of the corresponding widget or none of all widgets),
        /// a bool (Checked state) or null (check none of all widgets).
        /// </summary>        
        protected override void SetFieldValue(object value)
        {
            if (value == null)
            {
                this.Checked = false;
            }
            else
            {
                // The exact type is tested, so only a real bool takes this branch; any other
                // object goes through ToString.
                if (value.GetType() == typeof(bool))
                {
                    this.Checked = (bool)value;
                }
                else
                {
                    string exportValue = value.ToString();

                    // Clear every widget first, then check at most the first widget whose export
                    // value matches; an unmatched string leaves all cleared.
                    this.Checked = false;
                    for (int i = 0; i < this.Widgets.Count; i++)
                    {
                        PdfCheckBoxWidget widget = this.Widgets[i] as PdfCheckBoxWidget;
                        if (widget.ExportValue == exportValue)
                        {
                            widget.Checked = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets default value of this form field. For this kind of field it has to be a string
        /// containing the export value of that widget which has to be checked by default.
        /// </summary>
        protected override void SetFieldDefaultValue(object value)
        {
            // This compares object references, not text, so an equal string held in a different
            // object is still written.
            if (value != this.DefaultValue)
            {
                // Null is stored as an empty name rather than removing DV.
                string dv = value != null ? value.ToString() : "";

                this.FieldDictionary[PdfNames.DV] = new PdfCosName(dv);
            }
        }

        internal override void ImportFdf(FdfField resolver)
        {
            // ReadOnly is lifted only while Value is written, so the reset still applies, and is
            // then restored.
            bool readOnly = this.ReadOnly;
            this.ReadOnly = false;

            if (resolver.Value.Length > 0)
            {
                // A leading slash is dropped so a name-style value such as "/Yes" matches the
                // export value "Yes"; an empty value leaves the field as it is.
                var startIndex = resolver.Value.StartsWith("/") ? 1 : 0;
                this.Value = resolver.Value.Substring(startIndex);
            }

            this.ReadOnly = readOnly;

            base.ImportFdf(resolver);
        }

        internal override void ImportXfdf(XfdfField provider)
        {
            bool readOnly = this.ReadOnly;
            this.ReadOnly = false;

            // Unlike the reset path, the value is taken as given with no check for empty text or a
            // leading slash.
            this.Value = provider.Value;

            this.ReadOnly = readOnly;
        }
    }
}
