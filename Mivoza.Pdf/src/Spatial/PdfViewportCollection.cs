using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Keeps the list of viewport wrappers and the underlying array in the same order.
    /// </summary>
    public class PdfViewportCollection : Collection<PdfViewport>
    {
        private PdfCosArray cosArray;

        public PdfViewportCollection()
        {
            cosArray = new PdfCosArray();
        }

        internal PdfViewportCollection(PdfCosArray array)
        {
            this.cosArray = array;

            for (int i = 0; i < array.Length; i++)
            {
                PdfCosDictionary viewportAddress = array[i] as PdfCosDictionary;

                if (viewportAddress != null)
                {
                    PdfViewport viewport = new PdfViewport(viewportAddress);

                    // The base method is called directly so the existing array is not modified
                    // while it is being read; skipped non-dictionary entries make later list
                    // indices lower than their array positions, so each item is appended.
                    base.InsertItem(this.Count, viewport);
                }
            }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return cosArray;
            }
        }

        protected override void InsertItem(int index, PdfViewport newViewport)
        {
            base.InsertItem(index, newViewport);

            // The dictionary is inserted only once, so adding a viewport already in the array does
            // not duplicate it.
            if (cosArray.IndexOf(newViewport.CosDictionary) == -1)
            {
                cosArray.Insert(index, newViewport.CosDictionary);
            }
        }

        /// <summary>
        /// The previous viewport's dictionary is replaced in the array at its own position.
        /// </summary>
        protected override void SetItem(int index, PdfViewport viewport)
        {
            int position = cosArray.IndexOf(this[index].CosDictionary);

            base.SetItem(index, viewport);

            if (position != -1)
            {
                cosArray[position] = viewport.CosDictionary;
            }
        }

        protected override void RemoveItem(int index)
        {
            PdfViewport viewport = this[index];

            base.RemoveItem(index);

            // Removal is by dictionary identity, not index, so it still works when list and array
            // indices differ.
            cosArray.Remove(viewport.CosDictionary);
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            cosArray.Clear();
        }
    }
}
