using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf
{
    /// <summary>
    /// An item of the document outline (a bookmark): a title that goes to a destination or runs
    /// an action, with child items.
    /// </summary>
    public class PdfOutlineItem
    {
        private PdfCosDictionaryContainer cosDictionary;
        private PdfDestination destination;
        private PdfAction action;
        private PdfOutlineItemCollection items;

        /// <summary>
        /// Initializes a new outline item.
        /// </summary>
        public PdfOutlineItem()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            items = new PdfOutlineItemCollection();
            items.Owner = this;
        }

        /// <summary>
        /// Wraps an outline item dictionary of a loaded file; its children are added by the
        /// caller.
        /// </summary>
        internal PdfOutlineItem(PdfCosDictionary node)
            : this()
        {
            cosDictionary = node as PdfCosDictionaryContainer ?? new PdfCosDictionaryContainer(node);

            PdfCosArray destinationArray = node[PdfNames.Dest] as PdfCosArray;
            if (destinationArray != null && destinationArray.Length > 0)
            {
                if (destinationArray[0] is PdfCosNumber)
                {
                    destination = new PdfPageNumberDestination(destinationArray);
                }
                else
                {
                    destination = new PdfPageDirectDestination(destinationArray);
                }
            }
            else if (node[PdfNames.Dest] is PdfCosString || node[PdfNames.Dest] is PdfCosName)
            {
                PdfNamedDestination namedDestination = new PdfNamedDestination();
                namedDestination.NameObject = node[PdfNames.Dest];
                destination = namedDestination;
            }

            action = PdfAction.CreateAction(node[PdfNames.A] as PdfCosDictionary);
        }

        /// <summary>
        /// Gets or sets the text shown for the item.
        /// </summary>
        public string Title
        {
            get
            {
                return cosDictionary.FetchText("/Title");
            }
            set
            {
                cosDictionary["/Title"] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the destination; setting it removes the action.
        /// </summary>
        public PdfDestination Destination
        {
            get
            {
                return destination;
            }
            set
            {
                destination = value;
                if (value != null)
                {
                    action = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the action; setting it removes the destination.
        /// </summary>
        public PdfAction Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
                if (value != null)
                {
                    destination = null;
                }
            }
        }

        /// <summary>
        /// Gets the child items.
        /// </summary>
        public PdfOutlineItemCollection Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Writes the item and its children into the outline tree under parent and returns the
        /// number of items written.
        /// </summary>
        internal int Build(PdfCosDictionaryContainer parent, PdfCosDictionaryContainer previous, PdfCosDictionaryContainer next)
        {
            cosDictionary[PdfNames.Parent] = parent;
            cosDictionary[PdfNames.Prev] = previous;
            cosDictionary[PdfNames.Next] = next;
            cosDictionary[PdfNames.A] = action != null ? action.CosAction : null;
            PdfNamedDestination namedDestination = destination as PdfNamedDestination;
            cosDictionary[PdfNames.Dest] = namedDestination != null ? namedDestination.NameObject : (destination != null ? destination.DestinationArray : null);
            int count = items.Build(cosDictionary);
            cosDictionary[PdfNames.Count] = count > 0 ? new PdfCosNumber(count) : null;
            return count + 1;
        }

        internal PdfCosDictionaryContainer CosDictionary
        {
            get
            {
                return cosDictionary;
            }
        }
    }
}
