/*
 * Keeps a list of strings and a PdfCosArray in step: code works with the list, while the array is
 * the value placed in a PdfCosDictionary. Each insert, set, remove and clear made through the
 * Collection<string> API is applied to the array at the same index, with null stored as
 * PdfCosNull.
 */
using System.Collections.ObjectModel;
namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a strings collection which can be used as a value of PdfCosDictionary.
    /// </summary>
    public class PdfStringCollection : Collection<string>
    {
        private PdfCosArray cosArray;

        /// <summary>
        /// Initializes a new instance of PdfStringsCollection class.
        /// </summary>
        public PdfStringCollection()
        {
            this.cosArray = new PdfCosArray();
        }

        /// <summary>
        /// Fills the list with base.InsertItem so the overridden InsertItem does not add the values
        /// to the array a second time. Elements that are not strings appear as null in the list but
        /// stay unchanged in the array.
        /// </summary>
        internal PdfStringCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            for (int index = 0; index < cosArray.Length; index++)
            {
                PdfCosString hiString = cosArray[index] as PdfCosString;
                if (hiString != null)
                {
                    base.InsertItem(index, hiString.Value);
                }
                else
                {
                    base.InsertItem(index, null);
                }
            }
        }

        /// <summary>
        /// Returns the shared array itself, so changes made to it directly are not seen by the
        /// list.
        /// </summary>
        internal PdfCosObject CosArray
        {
            get
            {
                return cosArray;
            }
        }

        protected override void InsertItem(int index, string newItem)
        {
            base.InsertItem(index, newItem);
            PdfCosObject hiCosItem = newItem == null ? PdfCosNull.Instance : new PdfCosString(newItem);
            this.cosArray.Insert(index, hiCosItem);
        }

        protected override void SetItem(int index, string newItem)
        {
            base.SetItem(index, newItem);
            PdfCosObject hiCosItem = newItem == null ? PdfCosNull.Instance : new PdfCosString(newItem);
            this.cosArray[index] = hiCosItem;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.cosArray.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.cosArray.Clear();
        }

    }
}
