using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents Element attribute collection.
    /// </summary>
    public class PdfStructureElementAttributeCollection : Collection<PdfStructureElementAttribute>
    {
        private PdfCosArray array;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElementAttributeCollection"/> class.
        /// </summary>
        public PdfStructureElementAttributeCollection()
        {
            // A new collection owns an empty array, which becomes the A entry once assigned to an
            // element.
            array = new PdfCosArray();
        }

        /// <summary>
        /// Wraps an existing A array. The managed list starts empty and is not filled from the
        /// array's entries.
        /// </summary>
        internal PdfStructureElementAttributeCollection(PdfCosArray array)
        {
            this.array = array;
        }

        internal PdfCosObject CosArray
        {
            get { return array; }
        }

        /// <summary>
        /// Inserts an element into the <see cref="T:System.Collections.ObjectModel.Collection`1"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem"/> should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfStructureElementAttribute newItem)
        {
            // Every change is mirrored at the same index in the array, keeping both in one order.
            // The array must match the list when edits begin.
            base.InsertItem(index, newItem);
            array.Insert(index, newItem.CosDictionary);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfStructureElementAttribute newItem)
        {
            base.SetItem(index, newItem);
            array[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="T:System.Collections.ObjectModel.Collection`1"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            array.RemoveAt(index);
        }

        /// <summary>
        /// Removes all elements from the <see cref="T:System.Collections.ObjectModel.Collection`1"/>.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            array.Clear();
        }
    }
}
