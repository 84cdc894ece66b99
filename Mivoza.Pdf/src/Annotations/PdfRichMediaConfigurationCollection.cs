using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    ///<summary>
    ///Represents a collection of PdfRichMediaConfiguration objects.</summary>
    public class PdfRichMediaConfigurationCollection : Collection<PdfRichMediaConfiguration>
    {
        private PdfRichMediaContent owner;

        /// <summary>
        /// Loads the existing configurations, creating an empty Configurations array if there is
        /// none. Array entries that are not dictionaries are skipped. Calling base.InsertItem
        /// directly avoids appending each one to the array a second time.
        /// </summary>
        internal PdfRichMediaConfigurationCollection(PdfRichMediaContent owner, PdfRichMediaAssetCollection assets)
        {
            this.owner = owner;
            PdfCosArray ogList = owner.CosDictionary[PdfNames.Configurations] as PdfCosArray;
            if (ogList == null)
            {
                ogList = new PdfCosArray();
                owner.CosDictionary[PdfNames.Configurations] = ogList;
            }
            Int32 index = 0;
            for (Int32 i = 0; i < ogList.Length; i++)
            {
                PdfCosDictionary configuration = ogList[i] as PdfCosDictionary;
                if (configuration != null)
                {
                    PdfRichMediaConfiguration config = new PdfRichMediaConfiguration(configuration, assets);
                    base.InsertItem(index, config);
                    index++;
                }
            }
        }

        /// <summary>
        ///Inserts an element into the Collection at the specified index.
        /// </summary>
        protected override void InsertItem(Int32 index, PdfRichMediaConfiguration newItem)
        {
            // An item that is already in the collection is silently ignored, so duplicates never
            // enter. Its dictionary is placed at the same index in the array, so the list order and
            // the array order stay in step.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray ogList = owner.CosDictionary[PdfNames.Configurations] as PdfCosArray;
                if (ogList == null)
                {
                    ogList = new PdfCosArray();
                    owner.CosDictionary[PdfNames.Configurations] = ogList;
                }
                base.InsertItem(index, newItem);
                ogList.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        ///Replaces the element at the specified index.
        /// </summary>
        protected override void SetItem(Int32 index, PdfRichMediaConfiguration newItem)
        {
            base.SetItem(index, newItem);
            PdfCosArray ogList = owner.CosDictionary[PdfNames.Configurations] as PdfCosArray;
            if (ogList == null)
            {
                ogList = new PdfCosArray();
                owner.CosDictionary[PdfNames.Configurations] = ogList;
            }
            // This assumes the array index lines up with the list index. That holds while the
            // loaded array had no skipped entries.
            ogList[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        protected override void RemoveItem(Int32 index)
        {
            base.RemoveItem(index);
            PdfCosArray ogList = owner.CosDictionary[PdfNames.Configurations] as PdfCosArray;
            if (ogList != null)
            {
                // The same index is removed from the array, which relies on the two staying
                // aligned. Skipped non-dictionary entries in a loaded array shift this alignment.
                ogList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes all elements from the Collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Clearing removes the Configurations key altogether. A later insert creates a fresh
            // array.
            owner.CosDictionary[PdfNames.Configurations] = null;
            base.ClearItems();
        }
    }
}
