/*
 * Keeps a list of form fields in step with the form's /CO array: each insert, replace or remove on
 * the collection is applied at the same index to that array, which holds each field's dictionary.
 * The constructor and the insert and replace paths create an empty array when the form has none.
 * The list and the array therefore stay index-aligned as long as every change goes through this
 * collection.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a pdf collection of calculated fields.
    /// </summary>
    public class PdfCalculatedFieldCollection : Collection<PdfField>
    {
        private PdfForm form;

        internal PdfCalculatedFieldCollection(PdfForm form)

        {
            this.form = form;

            if (form != null)
            {
                PdfCosArray calcArray = form.CosDictionary[PdfNames.CO] as PdfCosArray;

                // Creating the array up front gives later index-based edits an array to work on.
                if (calcArray == null)
                {
                    calcArray = new PdfCosArray();

                    form.CosDictionary[PdfNames.CO] = calcArray;
                }
            }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which newItem should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfField newItem)
        {
            // A field already in the collection is ignored, so neither the list nor /CO gets a
            // duplicate entry.
            if (IndexOf(newItem) == -1)
            {
                // The array is looked up again because ClearItems may have removed the /CO entry
                // since construction.
                PdfCosArray calcArray = form.CosDictionary[PdfNames.CO] as PdfCosArray;

                if (calcArray == null)
                {
                    calcArray = new PdfCosArray();

                    form.CosDictionary[PdfNames.CO] = calcArray;
                }
                // The list and the array are updated at the same index, so position i in one
                // matches position i in the other.
                base.InsertItem(index, newItem);

                calcArray.Insert(index, newItem.FieldDictionary);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfField newItem)
        {
            // The list slot and the array slot at index are both overwritten, so the new field's
            // dictionary takes the old one's place in /CO.
            base.SetItem(index, newItem);

            PdfCosArray calcArray = form.CosDictionary[PdfNames.CO] as PdfCosArray;

            if (calcArray == null)
            {
                calcArray = new PdfCosArray();

                form.CosDictionary[PdfNames.CO] = calcArray;
            }

            calcArray[index] = newItem.FieldDictionary;
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            (form.CosDictionary[PdfNames.CO] as PdfCosArray).RemoveAt(index);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // The /CO entry is dropped rather than emptied; InsertItem and SetItem create a fresh
            // empty array on their next call.
            form.CosDictionary[PdfNames.CO] = null;

            base.ClearItems();
        }
    }
}
