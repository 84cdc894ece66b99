/*
 * Keeps a list of attribute class names in step with the PDF object that stores them, which is
 * either a single name or an array of names. The list holds trimmed names without the leading
 * slash, while the backing object holds slash-prefixed, escaped names at the same indices. A
 * collection read from a single name keeps that form until its first change, which turns it into
 * an array that starts with that name.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents attribute class collection.
    /// </summary>
    public class PdfAttributeClassCollection : Collection<string>
    {
        #region Fields

        /// <summary>
        /// Backing array, whose indices match the list's; it is null only while the collection
        /// still wraps the single name in className.
        /// </summary>
        private PdfCosArray classArray;
        /// <summary>
        /// Set only by the single-name constructor, and cleared once that name has been moved into
        /// classArray.
        /// </summary>
        private PdfCosName className;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfAttributeClassCollection class.
        /// </summary>
        public PdfAttributeClassCollection()
        {
            classArray = new PdfCosArray();
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfAttributeClassCollection(PdfCosArray array)
        {
            this.classArray = array;
            // base.InsertItem is called directly so the override does not insert each name a
            // second time into the array it was read from.
            for (var i = 0; i < array.Length; i++)
            {
                var name = array[i] as PdfCosName;
                if (name != null)
                {
                    base.InsertItem(i, name.Value);
                }
                else
                {
                    // Entries that are not names become null, so list index i keeps matching array
                    // index i.
                    base.InsertItem(i, null);
                }
            }
        }

        internal PdfAttributeClassCollection(PdfCosName name)
        {
            className = name;
            base.InsertItem(0, name.Value);
        }

        #endregion Internal constructors

        #region Internal properties

        /// <summary>
        /// Returns whichever backing form is current: the lone name until the first change, the
        /// array after it.
        /// </summary>
        internal PdfCosObject CosObject
        {
            get
            {
                if (classArray == null)
                {
                    return className;
                }

                return classArray;
            }
        }

        #endregion Internal properties

        #region Private functions

        /// <summary>
        /// Promotes the single-name form to an array that holds the old name as element 0, so later
        /// index-based edits have an array to work on.
        /// </summary>
        private void EnsureArray()
        {
            if (classArray == null)
            {
                classArray = new PdfCosArray();
                if (className != null)
                {
                    classArray.Add(className);
                    className = null;
                }
            }
        }

        #endregion Private functions

        #region Protected overriden functions

        protected override void InsertItem(int index, string newItem)
        {
            if (string.IsNullOrEmpty(newItem))
            {
                throw new ArgumentNullException("Attribute class name cannot be null or empty.");
            }

            // The same promotion as EnsureArray, written inline, so the new name is inserted into
            // an array that already holds the old one.
            if (classArray == null)
            {
                if (className != null)
                {
                    classArray = new PdfCosArray();
                    classArray.Add(className);
                    className = null;
                }
            }

            // Trimming before both stores keeps the list and the array in step; e.g. " Table " is
            // kept as "Table" and written as the escaped form of "/Table".
            newItem = newItem.Trim();
            base.InsertItem(index, newItem);
            if (!newItem.StartsWith("/"))
            {
                newItem = "/" + newItem;
            }
            newItem = PdfSyntaxHelper.EscapeName(newItem, true);
            classArray.Insert(index, new PdfCosName(newItem));
        }

        protected override void SetItem(int index, string newItem)
        {
            if (string.IsNullOrEmpty(newItem))
            {
                throw new ArgumentNullException("Attribute class name cannot be null or empty.");
            }

            EnsureArray();
            newItem = newItem.Trim();
            base.SetItem(index, newItem);
            if (!newItem.StartsWith("/"))
            {
                newItem = "/" + newItem;
            }
            newItem = PdfSyntaxHelper.EscapeName(newItem, true);
            classArray[index] = new PdfCosName(newItem);
        }

        protected override void RemoveItem(int index)
        {
            // Promoting first lets a removal on the single-name form reach the backing object too.
            EnsureArray();
            base.RemoveItem(index);
            classArray.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            // Promoting first means the cleared collection is backed by an empty array rather than
            // by the old name.
            EnsureArray();
            base.ClearItems();
            classArray.Clear();
        }

        #endregion Protected overriden functions
    }
}
