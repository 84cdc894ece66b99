using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Forms;

public abstract class PdfListField : PdfField
{
    /// <summary>
    /// True when the current value is free text that matches no item; only AttachProject sets it,
    /// and only when edit is on.
    /// </summary>
    protected bool isUnlistedValue;
    /// <summary>
    /// Mirrors bit 1 &lt;&lt; 18 of Flags; it is read from the flags in PopulateField only.
    /// </summary>
    protected bool edit;
    internal PdfListItemCollection uriList;

    /// <summary>
    /// -1 means no selection. SelectedIndexCore and SelectedIndexes keep selectedIndexes null in
    /// that case; otherwise they put selectedIndex first in it.
    /// </summary>
    protected int selectedIndex;
    protected int[] selectedIndexes;

    internal PdfListField(string name)
        : base(name)
    {
        edit = false;
        isUnlistedValue = false;
        uriList = new PdfListItemCollection(this);
        selectedIndex = -1;
        selectedIndexes = null;
    }

    /// <summary>
    /// Gets collection of choice items.
    /// </summary>
    public PdfListItemCollection Items
    {
        get { return uriList; }
    }

    /// <summary>
    /// Gets or sets whether choice items are sorted.
    /// </summary>
    public bool Sort
    {
        // Bit 1 << 19 of Flags; the setter reads Flags, changes only that bit and writes the word
        // back.
        get { return (Flags & 1 << 19) == 1 << 19; }
        set
        {
            int flags = Flags;

            if (value)
                flags |= 1 << 19;
            else
                flags &= ~(1 << 19);

            Flags = flags;
        }
    }

    /// <summary>
    /// Gets or sets whether to update SelectedIndex on selection change.
    /// </summary>
    public bool CommitOnSelectionChange
    {
        // Bit 1 << 26 of Flags, changed the same way as Sort.
        get { return (Flags & 1 << 26) == 1 << 26; }
        set
        {
            int flags = Flags;

            if (value)
                flags |= 1 << 26;
            else
                flags &= ~(1 << 26);

            Flags = flags;
        }
    }

    #region Public Properties

    private int SelectedIndexCore
    {
        get
        {
            return selectedIndex;
        }
        set
        {
            if (selectedIndex != value)
            {
                selectedIndex = value;

                selectedIndexes = selectedIndex != -1 ? new int[] { selectedIndex } : null;

                base.SetFieldValue(selectedIndex != -1 ? SelectedItem.Value : null);

                // update appearance
                for (int i = 0; i < Widgets.Count; i++)
                {
                    Widgets[i].BuildAppearance();
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the zero-based index of the currently selected item.
    /// </summary>
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            // Valid range is -1 to Count - 1; with 3 items, 3 throws and -1 clears the selection.
            if (value < -1 || value >= uriList.Count)
                throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex can not be lower than -1 or greater than or equal to Items.Count");

            isUnlistedValue = false;
            
            SelectedIndexCore = value;

            // indices must be stored as array
            PdfCosArray array = null;

            if (selectedIndex >= 0)
                array = new PdfCosArray(new double[] { selectedIndex });

            FieldDictionary[PdfNames.I] = array;
        }
    }

    /// <summary>
    /// Gets or sets the indices of the currently selected items.
    /// </summary>
    public int[] SelectedIndexes
    {
        get { return selectedIndexes; }
        set
        {
            isUnlistedValue = false;

            PdfCosArray indices = null;
            PdfCosArray values = null;

            List<int> list = new List<int>();

            if (value != null)
            {
                // Array.Sort reorders the caller's array in place. Out-of-range entries are
                // dropped and duplicates kept: {5, 1, -2} with 3 items sorts to {-2, 1, 5} and
                // keeps {1}, giving selectedIndex 1, I [1] and V holding item 1's value.
                Array.Sort(value);

                indices = new PdfCosArray();
                values = new PdfCosArray();

                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] >= 0 && value[i] < uriList.Count)
                    {
                        indices.Add(new PdfCosNumber(value[i]));
                        values.Add(new PdfCosString(uriList[value[i]].Value));

                        list.Add(value[i]);
                    }
                }
                
                if (indices.Length == 0)
                    indices = null;

                if (values.Length == 0)
                    values = null;

                if (list.Count != 0)
                {
                    selectedIndex = list[0];
                    selectedIndexes = list.ToArray();
                }
                else
                {
                    selectedIndex = -1;
                    selectedIndexes = null;
                }
            }

            if (value == null)
            {
                selectedIndex = -1;
                selectedIndexes = null;
            }

            // Here V is always an array of export values or null, and all widgets are rebuilt even
            // when nothing changed.
            FieldDictionary[PdfNames.I] = indices;
            FieldDictionary[PdfNames.V] = values;

            for (int i = 0; i < Widgets.Count; i++)
            {
                Widgets[i].BuildAppearance();
            }
        }
    }

    /// <summary>
    /// Gets or sets currently selected item.
    /// </summary>
    public PdfListItem SelectedItem
    {
        get
        {
            if (selectedIndex == -1)
                return null;
            
            return uriList[selectedIndex];
        }
        set
        {
            // Collection IndexOf returns -1 for null, so a null item clears the selection, while
            // an item not in the list throws.
            int index = uriList.IndexOf(value);

            if (index == -1 && value != null)
                throw new ArgumentOutOfRangeException("SelectedItem", "The item does not exist in the field.");

            isUnlistedValue = false;
            
            SelectedIndex = index;
        }
    }

    /// <summary>
    /// Free text returns its stored value as a string, with empty for null; otherwise it returns
    /// the selected item's export value, or null.
    /// </summary>
    internal string AttachProject
    {
        get
        {
            if (isUnlistedValue)
            {
                if (value == null)
                    return "";
                
                return value.ToString();
            }

            if (selectedIndex == -1)
                return null;

            return uriList[selectedIndex].Value;
        }
        set
        {
            // Writes are ignored when ReadOnly. Matching is by export value and the first match
            // wins. An unmatched value clears the selection, and it is kept as free text only when
            // edit is on.
            if (!ReadOnly)
            {
                if (value == null)
                {
                    isUnlistedValue = false;
                    
                    SelectedIndexCore = -1;
                    
                    return;
                }

                bool found = false;

                for (int i = 0; i < uriList.Count; i++)
                {
                    if (uriList[i].Value == value)
                    {
                        // SelectedIndex will set isUnlistedValue to false
                        SelectedIndex = i;

                        found = true;

                        break;
                    }
                }

                if (!found)
                {
                    SelectedIndexCore = -1;

                    if (edit)
                    {
                        isUnlistedValue = true;
                        
                        base.SetFieldValue(value);
                    }
                }
            }
        }
    }

    #endregion

    protected internal void PopulateField()
    {
        bool check = true;
        
        string selectedValue = null;
        List<string> values = new List<string>();
        List<int> indices = new List<int>();
        List<int> selected = new List<int>();

        PdfCosString element = FieldDictionary[PdfNames.V] as PdfCosString;

        if (element != null)
        {
            selectedValue = element.Value;
            values.Add(selectedValue);
        }

        PdfCosArray array = FieldDictionary[PdfNames.V] as PdfCosArray;

        if (array != null)
        {
            check = false;
            for (int i = 0; i < array.Length; i++)
            {
                element = array[i] as PdfCosString;

                if (element != null)
                    values.Add(element.Value);
            }
        }

        array = FieldDictionary[PdfNames.I] as PdfCosArray;

        if (array != null)
        {
            check = false;
            indices.AddRange(array.GetIntArray());
        }

        if (indices.Count != values.Count)
            indices.Clear();

        edit = (Flags & 1 << 18) == 1 << 18;

        // Loading mode stops the collection from writing back into Opt while items are added from
        // it.
        uriList.IsLoading = true;

        array = FieldDictionary[PdfNames.Opt] as PdfCosArray;
        
        if (array != null)
        {
            for (int i = 0; i < array.Length; i++)
            {
                PdfListItem item = null;
                
                PdfCosArray optArray = array.GetElement(i) as PdfCosArray;
                
                // In a pair the first element is the export value and the second the display text;
                // a missing one copies the other, and an option with neither string is skipped.
                if (optArray != null)
                {
                    string exportValue = null;
                    string displayValue = null;

                    PdfCosString ex_opt_item = optArray.GetElement(0) as PdfCosString;
                    
                    if (ex_opt_item != null)
                        exportValue = ex_opt_item.Value;

                    PdfCosString disp_opt_item = optArray.GetElement(1) as PdfCosString;
                    if (disp_opt_item != null)
                        displayValue = disp_opt_item.Value;

                    if (exportValue == null)
                        exportValue = displayValue;

                    if (displayValue == null)
                        displayValue = exportValue;

                    if (exportValue != null && displayValue != null)
                        item = new PdfListItem(displayValue, exportValue);
                }
                else // not array, this option is not exportable
                {
                    // A plain string option becomes both name and value, and its Opt entry is
                    // replaced by a [s, s] pair, the same shape the collection writes.
                    PdfCosString optItem = array.GetElement(i) as PdfCosString;

                    if (optItem != null)
                    {
                        item = new PdfListItem(optItem.Value, optItem.Value);
                        optArray = new PdfCosArray();
                        optArray.Add(new PdfCosString(optItem.Value));
                        optArray.Add(new PdfCosString(optItem.Value));
                        array[i] = optArray;
                    }
                }

                if (item != null)
                    uriList.Add(item);
            }
        }

        for (int i = 0; i < uriList.Count; i++)
        {
            // With a single V string, each matching item sets selectedIndex, so the last match
            // wins, but none is added to selected.
            if (check)
            {
                if (uriList[i].Value == selectedValue)
                {
                    selectedIndex = i;
                    
                    continue;
                }
            }

            if (indices.Contains(i))
            {
                selected.Add(i);
            }
            else if (values.Contains(uriList[i].Value))
            {
                if (indices.Count == 0)
                    selected.Add(i);
            }
        }

        // A non-empty selected list overrides any index set by the check branch; when it is empty,
        // selectedIndexes keeps its earlier value.
        if (selected.Count > 0)
        {
            selectedIndex = selected[0];
            selectedIndexes = selected.ToArray();
        }

        uriList.IsLoading = false;
    }

    /// <summary>
    /// Dispatches by type. Null clears the selection. An int goes through SelectedIndexCore, which
    /// skips SelectedIndex's range check and its update of I. An int[] goes through
    /// SelectedIndexes, and anything else through AttachProject as a string.
    /// </summary>
    protected override void SetFieldValue(object value)
    {
        if (value == null)
        {
            SelectedIndexCore = -1;
            selectedIndexes = null;
        }
        else if (value is int)
        {
            SelectedIndexCore = (int)value;
        }
        else if (value is int[])
        {
            SelectedIndexes = (int[])value;
        }
        else
        {
            AttachProject = value.ToString();
        }
    }

    internal override void ImportXfdf(XfdfField data)
    {
        bool readOnly = ReadOnly;

        ReadOnly = false;

        // A single value goes through AttachProject. A values array is mapped to item indexes with
        // unknown values skipped; if none match, the current selection is left unchanged.
        if (data.Values == null)
        {
            AttachProject = data.Value;
        }
        else
        {
            List<int> indexList = new List<int>();

            int index = -1;

            for (int i = 0; i < data.Values.Length; i++)
            {
                index = uriList.IndexOfValue(data.Values[i]);
                
                if (index != -1)
                    indexList.Add(index);
            }

            if (indexList.Count > 0)
                SelectedIndexes = indexList.ToArray();
        }

        ReadOnly = readOnly;
    }

    internal override void ImportXmlValues(string[] values)
    {
        bool readOnly = ReadOnly;

        ReadOnly = false;

        List<int> indexList = new List<int>();

        int index = -1;

        // Each value is matched to the first item with that export value; if no value matches, the
        // selection stays as it was.
        for (int i = 0; i < values.Length; i++)
        {
            index = uriList.IndexOfValue(values[i]);
            
            if (index != -1)
                indexList.Add(index);
        }

        if (indexList.Count > 0)
            SelectedIndexes = indexList.ToArray();

        ReadOnly = readOnly;
    }
}
