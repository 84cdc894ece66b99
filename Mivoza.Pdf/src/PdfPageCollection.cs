/*
 * Keeps a list of PdfPage objects in step with the PDF page tree rooted at the catalog /Pages
 * dictionary. The constructor fills the list from the parser's pages without touching the tree.
 * The overridden Collection hooks then copy each insert, replace, remove and clear into /Kids
 * arrays and /Count values along the parent chain. Inserting also merges a page's form fields and
 * optional content groups into the document's collections, reusing instances the document already
 * holds. Removing detaches the page, prunes tree nodes left empty, and clears outline destinations
 * that point at it.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a collection of document pages.
    /// </summary>
    public class PdfPageCollection : Collection<PdfPage>
    {
        /// <summary>
        /// The owning document; it is assigned to each page that joins the collection and gives
        /// access to its form, outline and optional content properties.
        /// </summary>
        PdfFixedDocument _document;
        /// <summary>
        /// Root node of the page tree; its /Kids and /Count are rewritten directly by SetItem,
        /// ClearItems and the first insert into an empty tree.
        /// </summary>
        PdfCosDictionaryContainer _pages;

        internal PdfPageCollection(PdfFixedDocument document, bool skipPreload, bool cloneParameters, bool suppressImplicitLoad)
        {
            _document = document;

            _pages = document.File.Catalog[PdfNames.Pages] as PdfCosDictionaryContainer;

            // The root /Count is only a starting value. When Parser is present, its
            // InsertComponent count replaces it.
            int count = _pages.GetInt("/Count", 0);

            PdfCosArray kids = _pages[PdfNames.Kids] as PdfCosArray;

            // A root without /Kids gets an empty array and /Count 0, so later inserts always find
            // a Kids array.
            if (kids == null)
            {
                kids = new PdfCosArray();
                _pages[PdfNames.Kids] = kids;
                _pages[PdfNames.Count] = new PdfCosNumber(0);
            }

            if (document.File.Parser != null)
            {
                count = document.File.Parser.Pages.Count;
            }

            // The loop runs only when a parser exists; without one the collection starts empty,
            // whatever the root /Count says.
            for (int i = 0; document.File.Parser != null && i < count; i++)
            {
                PdfPage page = new PdfPage(document.File.Parser.Pages[i], skipPreload ? PdfPageLoadingState.Lazy : PdfPageLoadingState.Empty, cloneParameters, suppressImplicitLoad);

                page.Document = document;
                // The page's annotations are read once it knows its document, which resolves
                // their references.
                page.LoadAnnotations();

                // Reset after the annotations load, so a page read from the file starts out
                // unmodified.
                page.ContentStreamContainer.IsModified = false;
                
                // base.InsertItem bypasses the override, which would throw because Document is
                // already set and would add the page to the tree a second time.
                base.InsertItem(i, page);
            }
        }

        protected override void InsertItem(int index, PdfPage newItem)
        {
            // RemoveItem sets Document back to null, so a removed page can be inserted again;
            // pages still attached to any document are rejected.
            if (newItem.Document != null)
            {
                throw new InvalidOperationException("Page already belongs to a document.");
            }

            PdfCosArray kids = _pages[PdfNames.Kids] as PdfCosArray;

            // A page whose dictionary is already in the root /Kids is skipped: nothing is added to
            // the list or the tree.
            if (kids.IndexOf(newItem.ContentStreamContainer) == -1)
            {
                base.InsertItem(index, newItem);

                // An empty root /Kids has no neighbour page for locating a tree node, so the page
                // goes directly under the root and /Count becomes the Kids length.
                if (kids.Length == 0)
                {
                    kids.Insert(index, newItem.ContentStreamContainer);
                    newItem.ContentStreamContainer[PdfNames.Parent] = _pages;
                    _pages[PdfNames.Count] = new PdfCosNumber(kids.Length);
                }
                else
                {
                    // Otherwise the page is placed beside a neighbour inside that neighbour's
                    // parent node, which may sit below the root.
                    InsertCosPage(index, newItem.CosDictionary);
                }

                newItem.Document = _document;

                for (int i = 0; i < newItem.Fields.Count; i++)
                {
                    // The lookup runs before AddDocumentField, so target is a field the document
                    // already had under this name, or null.
                    PdfField target = _document.Form.Fields[newItem.Fields[i].Name];

                    _document.Form.Fields.AddDocumentField(newItem.Fields[i]);

                    if (target != null)
                    {
                        newItem.Fields.RemoveDirect(newItem.Fields[i]);
                        // The existing document field takes the page's slot, so page and form
                        // share one instance; the field count is unchanged, so i still points at
                        // the same slot.
                        newItem.Fields.InsertDirect(i, target);
                    }
                }

                if (newItem.OptionalContentGroups.Count > 0)
                {
                    // Created the first time a page with groups is inserted.
                    if (_document.OptionalContentProperties == null)
                    {
                        _document.OptionalContentProperties = new PdfOptionalContentProperties();
                    }

                    for (int i = 0; i < newItem.OptionalContentGroups.Count; i++)
                    {
                        PdfOptionalContentGroup ocg = _document.OptionalContentProperties.AllGroups.GetOptionalContentGroupForCosObject(newItem.OptionalContentGroups[i].CosDictionary);

                        // A group the document already knows for the same COS object replaces the
                        // page's own entry, so the page and the document share one instance.
                        // AllowChanges is set only around that single assignment.
                        if (ocg == null)
                        {
                            _document.OptionalContentProperties.AllGroups.Add(newItem.OptionalContentGroups[i]);
                        }
                        else
                        {
                            newItem.OptionalContentGroups.AllowChanges = true;
                            newItem.OptionalContentGroups[i] = ocg;
                            newItem.OptionalContentGroups.AllowChanges = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the page's dictionary into the root /Kids at the same index as the list, then
        /// sets root /Count to the Kids length.
        /// </summary>
        protected override void SetItem(int index, PdfPage newItem)
        {
            if (newItem.Document != null)
            {
                throw new InvalidOperationException("Page already belongs to a document.");
            }

            base.SetItem(index, newItem);

            PdfCosArray kids = _pages[PdfNames.Kids] as PdfCosArray;

            kids[index] = newItem.ContentStreamContainer;

            newItem.ContentStreamContainer[PdfNames.Parent] = _pages;

            _pages[PdfNames.Count] = new PdfCosNumber(kids.Length);

            newItem.Document = _document;
        }

        protected override void RemoveItem(int index)
        {
            // A page with null Graphics is treated as saved; the check runs before any state
            // changes.
            if (this[index].Graphics == null)
            {
                throw new InvalidOperationException("Page cannot be removed because it has been saved.");
            }

            this[index].Fields.Clear();

            this[index].Document = null;

            // Captured before base.RemoveItem, because after that call this[index] is the
            // following page.
            PdfPage targetPage = this[index];

            base.RemoveItem(index);

            EraseCosPage(targetPage);

            CloneDestinationsAndActions(_document.Outline, targetPage);
        }

        protected override void ClearItems()
        {
            // Emptying the root /Kids and setting /Count to 0 detaches every subtree at once.
            base.ClearItems();

            (_pages[PdfNames.Kids] as PdfCosArray).Clear();

            _pages[PdfNames.Count] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Compares each page's ContentStreamContainer by reference and returns -1 when none
        /// matches.
        /// </summary>
        internal int IndexOf(PdfCosDictionary page)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ContentStreamContainer == page)
                {
                    return i;
                }
            }

            return -1;
        }

        public PdfPage Add()
        {
            PdfPage page = new PdfPage();

            Add(page);

            return page;
        }

        /// <summary>
        /// Runs after base.InsertItem, so the new page already sits at index. For index &gt; 0 the
        /// neighbour is the page before it, and the new dictionary goes right after that neighbour
        /// in its parent's /Kids. At index 0 the neighbour is the former first page, now at index
        /// 1.
        /// </summary>
        void InsertCosPage(int index, PdfCosDictionary newPage)
        {
            PdfPage targetPage = null;
            int offset = 1;

            if (index > 0)
            {
                targetPage = this[index - 1];
                offset = 1;
            }
            else
            {
                targetPage = this[index + 1];
                offset = -1;
            }

            PdfCosDictionary pageTree = targetPage.CosDictionary[PdfNames.Parent] as PdfCosDictionary;

            if (pageTree != null)
            {
                PdfCosArray kids = pageTree[PdfNames.Kids] as PdfCosArray;

                if (kids != null)
                {
                    int nodeIndex = kids.IndexOf(targetPage.CosDictionary);

                    // Example: if the neighbour is at Kids position 0, the offset becomes 0 and
                    // the page is inserted at position 0, in front of it. For index 3 with this[2]
                    // at Kids position 5, the page is inserted at 6.
                    if (nodeIndex == 0 && offset == -1)
                    {
                        offset = 0;
                    }

                    kids.Insert(nodeIndex + offset, newPage);

                    newPage[PdfNames.Parent] = pageTree;
                }
            }

            // Each ancestor's /Count grows by one; for example, a leaf node at 4 under a root at
            // 10 becomes 5 and 11. If the neighbour has no /Parent, no Kids array receives the
            // page and no count changes.
            while (pageTree != null)
            {
                PdfCosNumber count = pageTree[PdfNames.Count] as PdfCosNumber;

                if (count != null)
                {
                    pageTree[PdfNames.Count] = new PdfCosNumber(count.Value + 1);
                }

                pageTree = pageTree[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        void EraseCosPage(PdfPage page)
        {
            PdfCosDictionary previousPageTree = null;

            PdfCosDictionary currentPage = page.CosDictionary;

            PdfCosDictionary pageTree = currentPage[PdfNames.Parent] as PdfCosDictionary;

            // Walks from the page's parent up to the root and decrements each /Count by one.
            while (pageTree != null)
            {
                previousPageTree = null;

                PdfCosNumber count = pageTree[PdfNames.Count] as PdfCosNumber;

                if (count != null)
                {
                    double countValue = count.Value - 1;

                    pageTree[PdfNames.Count] = new PdfCosNumber(countValue);

                    // A node whose count drops to 0 is kept, so the next iteration removes it from
                    // its own parent's Kids. For example, a leaf with /Count 1 loses its page and
                    // then disappears from its parent.
                    previousPageTree = (countValue == 0) ? pageTree : null;
                }

                PdfCosArray kids = pageTree[PdfNames.Kids] as PdfCosArray;

                if (kids != null && currentPage != null)
                {
                    kids.Remove(currentPage);

                    currentPage[PdfNames.Parent] = null;
                }

                // This is null once a node still holds pages, so higher ancestors only have their
                // counts decremented.
                currentPage = previousPageTree;

                // Read from pageTree, whose own /Parent is still set; only the removed child's
                // /Parent was cleared.
                pageTree = pageTree[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        void CloneDestinationsAndActions(PdfOutlineItemCollection bookmarks, PdfPage page)
        {
            // Checks only the items of the given collection. A GoTo action's destination takes
            // precedence over the item's own destination, and a direct page destination on the
            // removed page has its Page set to null.
            for (int i = 0; i < bookmarks.Count; i++)
            {
                PdfPageDirectDestination destination = null;

                PdfGoToAction gotoAction = bookmarks[i].Action as PdfGoToAction;

                if (gotoAction != null)
                {
                    destination = gotoAction.Destination as PdfPageDirectDestination;
                }
                else
                {
                    destination = bookmarks[i].Destination as PdfPageDirectDestination;
                }

                if (destination != null)
                {
                    if (destination.Page == page)
                    {
                        destination.Page = null;
                    }
                }
            }
        }
    }
}
