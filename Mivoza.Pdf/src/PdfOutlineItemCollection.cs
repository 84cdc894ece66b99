using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The items of the document outline, or the children of an outline item.
    /// </summary>
    public class PdfOutlineItemCollection : Collection<PdfOutlineItem>
    {
        /// <summary>
        /// The owner: the document or the parent outline item.
        /// </summary>
        internal object Owner { get; set; }

        /// <summary>
        /// Links the items under parent (/First, /Last and the items' own links) and returns the
        /// number of items at all levels.
        /// </summary>
        internal int Build(PdfCosDictionaryContainer parent)
        {
            int count = 0;
            for (int i = 0; i < Count; i++)
            {
                count += this[i].Build(parent, i > 0 ? this[i - 1].CosDictionary : null, i < Count - 1 ? this[i + 1].CosDictionary : null);
            }
            parent[PdfNames.First] = Count > 0 ? this[0].CosDictionary : null;
            parent[PdfNames.Last] = Count > 0 ? this[Count - 1].CosDictionary : null;
            return count;
        }
    }
}
