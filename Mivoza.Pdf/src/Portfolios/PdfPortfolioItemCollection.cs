/*
 * Exposes the embedded files in a document's Names/EmbeddedFiles name tree as a list of portfolio
 * items, kept in step with one flat array of alternating name strings and file specification
 * dictionaries. The constructor walks the tree into that array and wraps each pair as an item;
 * each override then mirrors a list change at array positions 2i and 2i+1. EncodeAndSortNames
 * rewrites the names through a single-byte encoding and sorts the items, and the pairs move with
 * them through the indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents a collection of PdfPortfolioItem elements.
    /// </summary>
    public class PdfPortfolioItemCollection : Collection<PdfPortfolioItem>
    {
        #region Fields

        /// <summary>
        /// Flat pairs: index 2i holds item i's name and 2i+1 its dictionary. The array is built by
        /// FlattenNameTree or created empty, and is not the tree's own Names array.
        /// </summary>
        private PdfCosArray cosArray;

        #endregion Fields

        #region Internal constructors

        internal PdfPortfolioItemCollection(PdfCosDictionary dictionary)
        {
            // search for embedded files
            var embeddedFilesDictionary = dictionary[PdfNames.Names] as PdfCosDictionary;
            if (embeddedFilesDictionary != null)
            {
                var emdeddedFilesCollection = embeddedFilesDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (emdeddedFilesCollection != null)
                {
                    this.cosArray = FlattenNameTree(emdeddedFilesCollection);
                }
            }

            // Without a Names or EmbeddedFiles entry the collection starts empty over a new array.
            if (this.cosArray == null)
            {
                this.cosArray = new PdfCosArray();
            }

            for (var i = 0; i < this.cosArray.Length; i += 2)
            {
                // The pair at i and i+1 becomes item i/2; base.InsertItem is used so the pair is
                // not added to cosArray a second time.
                var file = new PdfPortfolioItem(this.cosArray[i + 1] as PdfCosDictionary) {NameString = this.cosArray[i] as PdfCosString};
                base.InsertItem(i / 2, file);
            }
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosArray CosArray => cosArray;

        #endregion Internal properties

        #region Private functions

        private PdfCosArray FlattenNameTree(PdfCosDictionary dictionary)
        {
            var newAddress = new PdfCosArray();
            CollectNameTreeEntries(newAddress, dictionary);
            return newAddress;
        }

        /// <summary>
        /// Depth-first walk with an explicit stack rather than recursion. The visited set makes a
        /// node that is reached twice, for example through a cycle in Kids, be read only once, and
        /// null kids are skipped when popped.
        /// </summary>
        private void CollectNameTreeEntries(PdfCosArray array, PdfCosDictionary dictionary)
        {
            var visited = new HashSet<PdfCosDictionary>();
            var pending = new Stack<PdfCosDictionary>();
            pending.Push(dictionary);

            while (pending.Count > 0)
            {
                var node = pending.Pop();
                if (node == null || !visited.Add(node))
                {
                    continue;
                }

                var arr = node[PdfNames.Names] as PdfCosArray;
                if (arr != null)
                {
                    for (var i = 0; i < arr.Length; i += 2)
                    {
                        var fileName = arr[i] as PdfCosString;
                        var fileStream = arr[i + 1] as PdfCosDictionary;

                        // Only entries whose value is a dictionary are copied, so the output stays
                        // in name/value pairs.
                        if (fileStream != null)
                        {
                            array.Add(fileName);
                            array.Add(fileStream);
                        }
                    }
                }

                var kids = node[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    // push in reverse so kids are visited in their original order
                    for (var i = kids.Length - 1; i >= 0; i--)
                    {
                        pending.Push(kids[i] as PdfCosDictionary);
                    }
                }
            }
        }

        #endregion Private functions

        #region Overriden protected functions

        /// <summary>
        /// Adding an item that IndexOf already finds does nothing, so the list and the array never
        /// hold the item twice.
        /// </summary>
        protected override void InsertItem(int index, PdfPortfolioItem newItem)
        {
            // if already contains
            if (IndexOf(newItem) != -1)
            {
                return;
            }

            base.InsertItem(index, newItem);

            // if name is empty manually set
            if (string.IsNullOrEmpty(newItem.NameString.Value))
            {
                // This runs after base.InsertItem, so Count already includes the new item: a tick
                // count T with 3 items gives T followed by "3".
                newItem.NameString.Value = DateTime.Now.Ticks + Count.ToString();
            }

            // insert file info
            cosArray.Insert(index * 2, newItem.NameString);
            // Name and dictionary go in as adjacent slots at 2*index, which keeps pair i at 2i and
            // 2i+1 and shifts later pairs by two.
            cosArray.Insert((index * 2) + 1, newItem.FileSpecification.CosDictionary);
        }

        protected override void SetItem(int index, PdfPortfolioItem newItem)
        {
            base.SetItem(index, newItem);

            // set file info
            cosArray[index * 2] = newItem.NameString;
            cosArray[(index * 2) + 1] = newItem.FileSpecification.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // remove file info
            cosArray.RemoveAt((index * 2) + 1);
            // The value slot is removed before the name slot. In the other order the value would
            // shift down into 2i, and the second call would delete the next item's name.
            cosArray.RemoveAt(index * 2);
        }

        protected override void ClearItems()
        {
            // clear file list
            cosArray.Clear();

            base.ClearItems();
        }

        #endregion Overriden protected functions

        #region Internal functions

        /// <summary>
        /// Reads and writes only through this collection's indexer, so cosArray is updated by
        /// SetItem.
        /// </summary>
        internal void EncodeAndSortNames()
        {
            var nameConverter = SingleByteEncoding.Shared;

            // encode file names
            for (var i = 0; i < Count; i++)
            {
                // The round trip through the single-byte encoding replaces each name with the text
                // that encoding gives back.
                this[i].NameString.Value = nameConverter.Decode(nameConverter.Encode(this[i].NameString.Value));
            }

            // sort file names
            var done = false;
            while (!done)
            {
                done = true;

                // Bubble sort by ordinal comparison that repeats until a pass makes no swap; equal
                // names are never swapped. Example: "b","a" swaps once, and the next pass makes no
                // swap and ends the loop.
                for (var i = 0; i < Count - 1; i++)
                {
                    if (string.CompareOrdinal(this[i].NameString.Value, this[i + 1].NameString.Value) > 0)
                    {
                        // swap items
                        var tmp = this[i];
                        this[i] = this[i + 1];
                        // Each assignment calls SetItem, which moves the matching name/dictionary
                        // pair in cosArray along with the item.
                        this[i + 1] = tmp;

                        // continue swapping
                        done = false;
                    }
                }
            }
        }

        #endregion Internal functions

        #region Public properties

        /// <summary>
        /// Represents the embedded file with the specified name within the collection.
        /// </summary>
        /// <param name="name">Name of the embedded file to get.</param>
        /// <returns>Embedded file with the specified name within the collection or null if the embedded file is not found.</returns>
        public PdfPortfolioItem this[string name]
        {
            get
            {
                PdfPortfolioItem mail = null;

                // search for the embedded file
                for (var i = 0; i < Count; i++)
                {
                    // Linear search with ordinal string equality; the first match wins, and null
                    // is returned when no item matches.
                    if (this[i].NameString.Value == name)
                    {
                        mail = this[i];
                        break;
                    }
                }

                return mail;
            }
        }

        #endregion Public properties
    }
}
