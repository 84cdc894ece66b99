namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using System.Collections.ObjectModel;

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the set of Activation or Deactivation times in degrees and number of active objects in each in PDF.</summary>
    /// <remarks>
    /// <para />Instances of this class are supposed to be added to AddressList of PdfRichMediaActivation and PdfRichMediaDeactivation.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaInstanceCollectionExample.cs"/></example>
    public class PdfRichMediaInstanceCollection : Collection<PdfRichMediaInstance>
    {
        private PdfRichMediaConfiguration configuration;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaInstanceCollection"/> class.</summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="assets">The assets.</param>
        internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)
        {
            // The configuration is kept so that later edits can find its Instances array.
            this.configuration = configuration;

            // When no Instances array exists, an empty one is created and stored, so the
            // collection always has backing storage.
            PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            if (instances == null)
            {
                instances = new PdfCosArray();
                configuration.CosDictionary[PdfNames.Instances] = instances;
            }
            else
            {
                // Entries that are not dictionaries are skipped, so list positions can differ from
                // array positions, and indexInput counts only the kept entries.
                int indexInput = 0;

                for (int i = 0; i < instances.Length; i++)
                {
                    PdfCosDictionary instances1 = instances[i] as PdfCosDictionary;

                    if (instances1 != null)
                    {
                        PdfRichMediaInstance richMediaInstance = new PdfRichMediaInstance(instances1, assets);

                        // The base insert is called so that loaded entries are not appended to the
                        // array a second time.
                        base.InsertItem(indexInput, richMediaInstance);
                        indexInput++;
                    }
                }
            }
        }

        /// <summary>Inserts the item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="newItem">The new item.</param>
        protected override void InsertItem(int index, PdfRichMediaInstance newItem)
        {
            // An instance that is already in the list is ignored, which keeps the list and the
            // array free of duplicates.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;
                if (instances == null)
                {
                    instances = new PdfCosArray();
                    configuration.CosDictionary[PdfNames.Instances] = instances;
                }

                base.InsertItem(index, newItem);

                // The dictionary is placed before the array entry of the next list item, so the
                // array order follows the list order.
                int position = index + 1 < Count ? instances.IndexOf(Items[index + 1].CosDictionary) : -1;
                instances.Insert(position >= 0 ? position : instances.Length, newItem.CosDictionary);
            }
        }

        /// <summary>Sets the item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="newItem">The new item.</param>
        protected override void SetItem(int index, PdfRichMediaInstance newItem)
        {
            PdfRichMediaInstance item = Items[index];

            base.SetItem(index, newItem);

            PdfCosArray uriActionsArray = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            if (uriActionsArray == null)
            {
                uriActionsArray = new PdfCosArray();
                configuration.CosDictionary[PdfNames.Instances] = uriActionsArray;
            }

            // Writes at the array position of the replaced item.
            int position = uriActionsArray.IndexOf(item.CosDictionary);
            if (position >= 0)
            {
                uriActionsArray[position] = newItem.CosDictionary;
            }
            else
            {
                uriActionsArray.Add(newItem.CosDictionary);
            }
        }

        /// <summary>Removes the item.</summary>
        /// <param name="index">The index.</param>
        protected override void RemoveItem(int index)
        {
            PdfRichMediaInstance item = Items[index];

            base.RemoveItem(index);

            PdfCosArray uriActionsArray = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            // Removes the array entry of the removed item; if the array is missing, this throws.
            uriActionsArray.Remove(item.CosDictionary);
        }

        /// <summary>Clears the items.</summary>
        protected override void ClearItems()
        {
            // Drops the whole Instances entry; the next insert recreates it.
            configuration.CosDictionary[PdfNames.Instances] = null;

            base.ClearItems();
        }
    }
}
