using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D cross section collection.
    /// </summary>
    public class Pdf3DCrossSectionCollection : Collection<Pdf3DCrossSection>
    {
        /// <summary>
        /// The dictionary holding the cross section array.
        /// </summary>
        private PdfCosDictionary crossSections;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DCrossSectionCollection"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DCrossSectionCollection(PdfCosDictionary dictionary)
        {
            // Wraps every dictionary in the existing /SA array and skips entries of any other
            // kind.
            this.crossSections = dictionary;
            // The array is read once when the collection is created. This collection and the /SA
            // array are kept in step by the overrides below.
            var crossSectionArray = dictionary.GetArray("/SA", null);
            if (crossSectionArray != null)
            {
                for (int i = 0; i < crossSectionArray.Length; i++)
                {
                    PdfCosDictionary crossSectionDictionary = crossSectionArray[i] as PdfCosDictionary;
                    if (crossSectionDictionary != null)
                    {
                        Pdf3DCrossSection crossSection = new Pdf3DCrossSection(crossSectionDictionary);
                        // Added to the list only, since this dictionary is already in /SA.
                        base.InsertItem(this.Count, crossSection);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the specified element at the specified position in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem" /> should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, Pdf3DCrossSection newItem)
        {
            // Creates /SA on demand so the first insert into an empty collection has an array to
            // write to.
            var crossSectionArray = this.crossSections.GetArray("/SA", null);
            if (crossSectionArray == null)
            {
                crossSectionArray = new PdfCosArray();
                this.crossSections[PdfNames.SA] = crossSectionArray;
            }

            // A cross section whose dictionary is already in /SA is silently ignored, so
            // duplicates never appear in either the list or the array.
            if (crossSectionArray.IndexOf(newItem.CosDictionary) == -1)
            {
                base.InsertItem(index, newItem);
                crossSectionArray.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        /// Replaces the element at the specified position in the collection with the supplied element.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the item at the specified index.</param>
        protected override void SetItem(int index, Pdf3DCrossSection newItem)
        {
            var crossSectionArray = this.crossSections.GetArray("/SA", null);
            if (crossSectionArray == null)
            {
                crossSectionArray = new PdfCosArray();
                this.crossSections[PdfNames.SA] = crossSectionArray;
            }

            // The list is updated first, so an invalid index throws before /SA is changed.
            base.SetItem(index, newItem);
            crossSectionArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The item is captured before removal so its dictionary can be found and removed from
            // /SA.
            Pdf3DCrossSection removedItem = this[index];
            base.RemoveItem(index);
            var crossSectionArray = this.crossSections[PdfNames.SA] as PdfCosArray;
            if (crossSectionArray != null)
            {
                crossSectionArray.Remove(removedItem.CosDictionary);
                // An empty /SA is removed rather than kept as an empty array.
                if (crossSectionArray.Length == 0)
                {
                    this.crossSections[PdfNames.SA] = null;
                }
            }
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Removes /SA completely once the list is emptied.
            base.ClearItems();
            this.crossSections[PdfNames.SA] = null;
        }
    }
}
