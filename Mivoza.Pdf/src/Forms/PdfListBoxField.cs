using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Forms;

/// <summary>
/// Represents a list box field in a PDF (Portable Document Format) document.
/// </summary>
public class PdfListBoxField : PdfListField
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfListBoxField"/> class.
    /// </summary>
    /// <param name="name">The name of the field.</param>
    public PdfListBoxField(string name)
        : base(name)
    {
        // Unlike the loading constructor, this one builds a fresh field dictionary, so every entry
        // below is written here.
        ValidateName(name);

        // field type is list box
        Type = PdfFieldType.ListBox;

        // set field type
        FieldDictionary[PdfNames.FT] = PdfNames.Ch;

        // set annotation dictionary fields
        FieldDictionary[PdfNames.Type] = PdfNames.Annot;
        FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
        // A placeholder 1x1 rectangle; the widget's real bounds are expected to be set later.
        FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
        // Annotation flag 4 is the PDF Print flag, so the widget is printed.
        FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
        FieldDictionary[PdfNames.T] = new PdfCosString(name);
        // Starts with an empty option list so that adding items can insert into Opt without a null
        // check.
        FieldDictionary[PdfNames.Opt] = new PdfCosArray();
        PdfCosDictionary bs = new PdfCosDictionary();
        bs[PdfNames.S] = PdfNames.S;
        bs[PdfNames.W] = new PdfCosNumber(1);
        FieldDictionary[PdfNames.BS] = bs;

        // The network is built after the dictionary is complete, so it sees every entry set above.
        MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);

        // update form path
        CreateWidgets();

        // set default appearance
        Widgets[0].Font = new Graphics.PdfStandardFont(Graphics.PdfStandardFontFace.Helvetica, 10);
        Widgets[0].TextColor = new Graphics.PdfRgbColor(0, 0, 0);
    }

    internal PdfListBoxField(string name, PdfCosDictionary dictionary, bool attach)
        : base(name)
    {
        // field type is list box
        Type = PdfFieldType.ListBox;

        // A loaded field may have no Opt entry; one is created so the item collection always has
        // an array to edit.
        PdfCosArray array = dictionary[PdfNames.Opt] as PdfCosArray;
        if (array == null)
        {
            array = new PdfCosArray();
            dictionary[PdfNames.Opt] = array;
        }

        FieldDictionary = dictionary;

        // Only an attached field copies the name and builds the network; a detached one just wraps
        // the dictionary.
        if (attach)
        {
            // copy name to the member
            this.name = name;

            MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
        }

        // update form path
        CreateWidgets();

        PopulateField();
    }

    /// <summary>
    /// Gets or sets whether multiple options can be selected.
    /// </summary>
    public bool MultiSelect
    {
        // Bit 22 of the field flags (value 1 << 21) holds multiple selection.
        get { return (Flags & 1 << 21) == 1 << 21; }
        set
        {
            int flags = Flags;

            if (value)
                flags |= 1 << 21;
            else
                flags &= ~(1 << 21);

            Flags = flags;
        }
    }

    internal override void ImportFdf(FdfField arguments)
    {
        // ReadOnly is lifted for the update because the AttachProject setter ignores writes to a
        // read-only field; it is restored afterwards.
        bool readOnly = ReadOnly;

        ReadOnly = false;

        if (arguments.Values == null)
        {
            AttachProject = arguments.Value;
        }
        else
        {
            List<int> indexList = new List<int>();

            int index = -1;

            for (int i = 0; i < arguments.Values.Length; i++)
            {
                // Values that match no item's export value are skipped, and an empty result leaves
                // the selection unchanged.
                index = uriList.IndexOfValue(arguments.Values[i]);

                if (index != -1)
                    indexList.Add(index);
            }

            if (indexList.Count > 0)
                SelectedIndexes = indexList.ToArray();
        }

        ReadOnly = readOnly;

        base.ImportFdf(arguments);
        
        // long.MaxValue marks a flag word as absent. FieldFlags decides alone; otherwise
        // SetFieldFlags sets and ClearFieldFlags clears only the bits each carries.
        if (arguments.FieldFlags != long.MaxValue)
        {
            // Options sorted flag
            Sort = (arguments.FieldFlags & 0x80000) == 0x80000;

            // Commit on change
            CommitOnSelectionChange = (arguments.FieldFlags & 0x04000000) == 0x04000000;

            return;
        }
        else if (arguments.SetFieldFlags != long.MaxValue)
        {
            // Options sorted flag
            if ((arguments.SetFieldFlags & 0x80000) == 0x80000) Sort = true;

            // Commit on change
            if ((arguments.SetFieldFlags & 0x04000000) == 0x04000000) CommitOnSelectionChange = true;
        }
        
        if (arguments.ClearFieldFlags != long.MaxValue)
        {
            // Options sorted flag
            if ((arguments.ClearFieldFlags & 0x80000) == 0x80000) Sort = false;

            // Commit on change
            if ((arguments.ClearFieldFlags & 0x04000000) == 0x04000000) CommitOnSelectionChange = false;
        }
    }
}
