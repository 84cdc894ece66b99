using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Forms;

public class PdfListItemCollection : Collection<PdfListItem>
{
    private PdfListField field;
    private bool isLoading;

    internal PdfListItemCollection(PdfListField field)
    {
        // save the field associated with collection
        this.field = field;
    }

    internal bool IsLoading
    {
        get { return isLoading; }
        set { isLoading = value; }
    }

    protected override void InsertItem(int index, PdfListItem newItem)
    {
        // While loading, the items already come from Opt, so they are not inserted a second time.
        if (!isLoading)
        {
            // retrieve array of export values
            PdfCosArray array = field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
            
            // create array for the new object
            PdfCosArray display = new PdfCosArray();
            // Each Opt entry is stored as [export, display].
            display.Add(new PdfCosString(newItem.Value));
            display.Add(new PdfCosString(newItem.Name));

            // insert in the right place
            array.Insert(index, display);
        }
        
        // call the default overridden method
        base.InsertItem(index, newItem);
    }

    protected override void SetItem(int index, PdfListItem newItem)
    {
        if (!isLoading)
        {
            // retrieve array of export values
            PdfCosArray array = field.FieldDictionary[PdfNames.Opt] as PdfCosArray;

            // create array for the new object
            PdfCosArray display = new PdfCosArray();
            display.Add(new PdfCosString(newItem.Value));
            display.Add(new PdfCosString(newItem.Name));

            // insert in the right place
            array[index] = display;
        }

        // call the default overridden method
        base.SetItem(index, newItem);
    }

    protected override void RemoveItem(int index)
    {
        if (!isLoading)
        {
            // retrieve array of export values
            PdfCosArray array = field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
            
            // remove selected index
            array.RemoveAt(index);
        }

        // call the default overridden method
        base.RemoveItem(index);
    }

    /// <summary>
    /// Unlike the other overrides this ignores the loading flag and always empties Opt.
    /// </summary>
    protected override void ClearItems()
    {
        // retrieve array of export values
        PdfCosArray array = field.FieldDictionary[PdfNames.Opt] as PdfCosArray;

        // clear the array
        array.Clear();

        // call the default overridden method
        base.ClearItems();
    }

    /// <summary>
    /// Returns the first item whose export value matches, or -1; duplicate values resolve to the
    /// lowest index.
    /// </summary>
    internal int IndexOfValue(string value)
    {
        for (int i = 0; i < this.Count; i++)
        {
            if (base[i].Value == value)
                return i;
        }

        return -1;
    }
}
