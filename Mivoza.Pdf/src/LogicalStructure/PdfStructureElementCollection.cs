using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PDF document's logical structure element collection.
    /// </summary>
    public class PdfStructureElementCollection : Collection<PdfStructureElement>, IPdfStructureElement
    {
        /// <summary>
        /// The array mirrors the managed list one-for-one, and parentObject, when set, is written
        /// into each inserted element's P key.
        /// </summary>
        private PdfCosArray array;
        private PdfCosObject parentObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElementCollection"/> class.
        /// </summary>
        public PdfStructureElementCollection()
        {
            array = new PdfCosArray();
        }

        internal PdfStructureElementCollection(PdfCosArray elementsArray, PdfFixedDocument document)
        {
            array = elementsArray;

            // Loading calls base.InsertItem directly, so existing entries are neither written to
            // the array again nor reparented. Entries that are not dictionaries are passed as
            // null.
            for (int index = 0; index < elementsArray.Length; index++)
            {
                PdfStructureElement tag = new PdfStructureElement(elementsArray[index] as PdfCosDictionary, document);
                base.InsertItem(index, tag);
            }
        }

        internal PdfCosObject CosArray
        {
            get { return array; }
        }

        internal PdfCosObject ParentObject
        {
            get { return parentObject; }
            set
            {
                parentObject = value;
            }
        }

        /// <summary>
        /// Gets the structure element's dictionary.
        /// </summary>
        /// <value>
        /// The structure element's dictionary.
        /// </value>
        public PdfCosObject Content
        {
            get { return array; }
        }

        /// <summary>
        /// Inserts an element into the <see cref="T:System.Collections.ObjectModel.Collection`1"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem"/> should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfStructureElement newItem)
        {
            base.InsertItem(index, newItem);

            if (parentObject != null)
            {
                // Setting P this way clears the element's managed Parent.
                newItem.RawParent = parentObject;
            }

            // The managed list is updated first, and then the dictionary goes into the array at
            // the same index.
            array.Insert(index, newItem.CosDictionary);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfStructureElement newItem)
        {
            base.SetItem(index, newItem);

            if (parentObject != null)
            {
                newItem.RawParent = parentObject;
            }

            array[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="T:System.Collections.ObjectModel.Collection`1"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // The removed element's P entry is left unchanged.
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
