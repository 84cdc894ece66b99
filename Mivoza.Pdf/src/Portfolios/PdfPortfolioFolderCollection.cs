/*
 * Keeps a folder's list of child folders in step with the linked chain in its dictionary. The
 * parent's child entry points at the first child, and each child's next entry points at the one
 * after it. The constructor reads that chain into the list. The insert, set, remove and clear
 * overrides update both the list and the next and child links, and set or clear each folder's
 * Parent, so changes made through them keep the chain and the list in the same order.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioFolderCollection : Collection<PdfPortfolioFolder>
    {
        PdfPortfolioFolder folder;
        PdfPortfolio portfolio;

        internal PdfPortfolioFolderCollection(PdfPortfolioFolder parentFolder)
        {
            folder = parentFolder;

            int index = 0;

            // Starts from the parent's child entry; each loop step then follows the next entry of
            // the folder just read.
            PdfCosDictionary childContext = parentFolder.CosDictionary[PdfNames.Child] as PdfCosDictionary;

            // Holds every dictionary already seen, including the parent's, so a chain that loops
            // back ends the walk instead of running forever.
            HashSet<PdfCosDictionary> visited = new HashSet<PdfCosDictionary>();
            if (parentFolder.CosDictionary != null)
            {
                visited.Add(parentFolder.CosDictionary);
            }

            while (childContext != null && visited.Add(childContext))
            {
                PdfPortfolioFolder subFolder = new PdfPortfolioFolder(childContext);

                // Calls the base insert so the override does not rewrite links that were just read
                // from the chain.
                base.InsertItem(index, subFolder);
                subFolder.Parent = folder;

                index++;

                childContext = childContext[PdfNames.Next] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Gets the parent folder for folders in the collection.
        /// </summary>
        public PdfPortfolioFolder Parent
        {
            get
            {
                return folder;
            }
        }

        internal PdfPortfolio Portfolio
        {
            get
            {
                return portfolio;
            }
            set
            {
                portfolio = value;
            }
        }


        protected override void InsertItem(int index, PdfPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder");
            }

            // The base insert runs first so that LinkFolder sees the new item at its index and the
            // updated Count.
            base.InsertItem(index, newItem);
            newItem.Parent = folder;

            LinkFolder(index, newItem);
        }

        protected override void SetItem(int index, PdfPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder");
            }

            PdfPortfolioFolder origItem = Items[index];
            // Detaches the replaced folder: its predecessor's next link and its own next link are
            // cleared before the new folder is linked into the same slot.
            PdfCosDictionary previousFolder = FindPreviousFolder(origItem.CosDictionary);
            if (previousFolder != null)
            {
                previousFolder[PdfNames.Next] = null;
            }

            origItem.CosDictionary[PdfNames.Next] = null;
            origItem.Parent = null;

            base.SetItem(index, newItem);
            newItem.Parent = folder;

            LinkFolder(index, newItem);
        }

        protected override void RemoveItem(int index)
        {
            PdfPortfolioFolder item = Items[index];

            // The list changes first, but the dictionary chain is still intact, so
            // FindPreviousFolder can still locate the predecessor.
            base.RemoveItem(index);

            PdfCosDictionary previousFolder = FindPreviousFolder(item.CosDictionary);
            if (previousFolder != null)
            {
                previousFolder[PdfNames.Next] = null;
            }

            PdfCosDictionary nextFolder = item.CosDictionary[PdfNames.Next] as PdfCosDictionary;
            // Bridges over the removed folder: with A, B, C and B removed, A's next becomes C.
            if (previousFolder != null && nextFolder != null)
            {
                previousFolder[PdfNames.Next] = nextFolder;
            }

            item.CosDictionary[PdfNames.Next] = null;

            // Removing the first folder moves the parent's child entry to the new first folder, or
            // clears it when none remain.
            if (index == 0)
            {
                folder.CosDictionary[PdfNames.Child] = null;

                if (Count > 0)
                {
                    folder.CosDictionary[PdfNames.Child] = Items[0].CosDictionary;
                }
            }

            item.Parent = null;
        }

        protected override void ClearItems()
        {
            folder.CosDictionary[PdfNames.Child] = null;

            foreach (PdfPortfolioFolder item in Items)
            {
                // Clears the grandchildren first, which unlinks the whole subtree.
                item.Folders.Clear();
                item.CosDictionary[PdfNames.Next] = null;
                item.Parent = null;
            }

            base.ClearItems();
        }

        /// <summary>
        /// Expects the item to be in the list at index already. Inserting X at 1 into A, B, C gives
        /// A, X, B, C; then A's next becomes X and X's next becomes B.
        /// </summary>
        void LinkFolder(int index, PdfPortfolioFolder newItem)
        {
            // At index 0 the former first folder now sits at index 1.
            if (index == 0)
            {
                if (Count > 1)
                {
                    newItem.CosDictionary[PdfNames.Next] = Items[1].CosDictionary;
                }

                this.folder.CosDictionary[PdfNames.Child] = newItem.CosDictionary;
            }
            else if (index == Count - 1)
            {
                newItem.CosDictionary[PdfNames.Next] = null;

                if (Count > 1)
                {
                    Items[index - 1].CosDictionary[PdfNames.Next] = newItem.CosDictionary;
                }
            }
            else
            {
                Items[index - 1].CosDictionary[PdfNames.Next] = newItem.CosDictionary;
                newItem.CosDictionary[PdfNames.Next] = Items[index + 1].CosDictionary;


            }
        }

        /// <summary>
        /// Walks from the parent's child entry along next links and returns the dictionary just
        /// before the given one. It returns null when the given one is first, and the last
        /// dictionary in the chain when the given one is not found.
        /// </summary>
        PdfCosDictionary FindPreviousFolder(PdfCosDictionary folderDictionary)
        {
            PdfCosDictionary result = null;

            PdfCosDictionary currentFolder = this.folder.CosDictionary[PdfNames.Child] as PdfCosDictionary;

            while (currentFolder != null && currentFolder != folderDictionary)
            {
                result = currentFolder;

                currentFolder = currentFolder[PdfNames.Next] as PdfCosDictionary;
            }

            return result;
        }

    }
}
