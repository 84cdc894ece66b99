using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the collection of flow document content objects that consists a flow document graphic content.
    /// </summary>
    public class PdfFlowContentCollection : Collection<PdfFlowContent>
    {
        /// <summary>
        /// The constructor is internal, so only the library creates these collections.
        /// </summary>
        internal PdfFlowContentCollection()
        {
        }

        /// <summary>
        /// Inserts a new item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The item to insert.</param>
        protected override void InsertItem(int index, PdfFlowContent newItem)
        {
            // These overrides only forward to the base collection. Null items are not rejected.
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to replace.</param>
        /// <param name="newItem">the new item.</param>
        protected override void SetItem(int index, PdfFlowContent newItem)
        {
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all items from a Collection instance.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }
    }
}
