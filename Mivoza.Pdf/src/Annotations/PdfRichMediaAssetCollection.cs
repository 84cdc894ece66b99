namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using System.Collections.ObjectModel;

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the set of PdfRichMediaAsset objects in PDF.</summary>
    /// <remarks>
    /// <para />Instances of this class are supposed to be added to Assets array from PdfRichMediaContent.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaAssetCollectionExample.cs"/></example>
    public class PdfRichMediaAssetCollection : Collection<PdfRichMediaAsset>
    {
        /// <summary>
        /// Dictionary whose Names array stores pairs of name string and asset dictionary.
        /// </summary>
        private PdfCosDictionary cosRichMediaAssets;

        /// <summary>Initializes a new instance of the PdfRichMediaAssetCollection class.</summary>
        internal PdfRichMediaAssetCollection()
        {
            this.cosRichMediaAssets = new PdfCosDictionaryContainer();
            // An empty pair array is set up so the overrides below can always cast Names.
            this.cosRichMediaAssets[PdfNames.Names] = new PdfCosArray();
        }

        /// <summary>Initializes a new instance of the PdfRichMediaAssetCollection class.</summary>
        /// <param name="cosRichMediaAssets">The cosrichmediaassets.</param>
        internal PdfRichMediaAssetCollection(PdfCosDictionary cosRichMediaAssets)
        {
            this.cosRichMediaAssets = cosRichMediaAssets;

            PdfCosArray cosNames = cosRichMediaAssets[PdfNames.Names] as PdfCosArray;

            if (cosNames == null)
            {
                cosNames = new PdfCosArray();
                cosRichMediaAssets[PdfNames.Names] = cosNames;
            }
            else
            {
                int indexInput = 0;

                // Reads pairs; a trailing odd entry is ignored. For example, a length of 5 gives 2
                // pairs.
                for (int i = 0; i < cosNames.Length / 2; i++)
                {
                    PdfCosString resourceName = cosNames[2 * i] as PdfCosString;

                    if (resourceName != null)
                    {
                        // A pair whose name is not a string or whose value is not a dictionary is
                        // skipped, so the list index is counted separately.
                        PdfCosDictionary joinResource = cosNames[(2 * i) + 1] as PdfCosDictionary;

                        if (joinResource != null)
                        {
                            PdfRichMediaAsset richMediaAsset = new PdfRichMediaAsset(resourceName.Value, joinResource);

                            base.InsertItem(indexInput++, richMediaAsset);
                        }
                    }
                }
            }
        }

        /// <summary>Gets the cos rich media assets.</summary>
        /// <value>The cos rich media assets.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return this.cosRichMediaAssets; }
        }

        /// <summary>Inserts the item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="newItem">The new item.</param>
        protected override void InsertItem(int index, PdfRichMediaAsset newItem)
        {
            PdfCosArray cosNames = cosRichMediaAssets[PdfNames.Names] as PdfCosArray;

            // An asset whose dictionary is already in the array is silently not added.
            if (cosNames.IndexOf(newItem.FileSpecification.CosDictionary) == -1)
            {
                // List index i maps to array slots 2i and 2i+1. For example, index 1 goes to slots
                // 2 and 3.
                cosNames.Insert(2 * index, new PdfCosString(newItem.AssetName));
                cosNames.Insert((2 * index) + 1, newItem.FileSpecification.CosDictionary);
                base.InsertItem(index, newItem);
            }
        }

        /// <summary>Sets the item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="newItem">The new item.</param>
        protected override void SetItem(int index, PdfRichMediaAsset newItem)
        {
            PdfCosArray cosNames = cosRichMediaAssets[PdfNames.Names] as PdfCosArray;

            // Replacing with an asset that is already present does nothing, and the list stays
            // unchanged.
            if (cosNames.IndexOf(newItem.FileSpecification.CosDictionary) == -1)
            {
                cosNames[2 * index] = new PdfCosString(newItem.AssetName);
                cosNames[(2 * index) + 1] = newItem.FileSpecification.CosDictionary;
                base.SetItem(index, newItem);
            }
        }

        /// <summary>Removes the item.</summary>
        /// <param name="index">The index.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            PdfCosArray cosNames = cosRichMediaAssets[PdfNames.Names] as PdfCosArray;
            // The value is removed before the name, so the name's slot 2i is not shifted before it
            // is removed.
            cosNames.RemoveAt(2 * index + 1);
            cosNames.RemoveAt(2 * index);
        }

        /// <summary>Clears the items.</summary>
        protected override void ClearItems()
        {
            PdfCosArray cosNames = cosRichMediaAssets[PdfNames.Names] as PdfCosArray;
            cosNames.Clear();
            base.ClearItems();
        }
    }
}
