using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a collection of <see cref="PdfType3Glyph"/> objects.
    /// </summary>
    public class PdfType3GlyphCollection : Collection<PdfType3Glyph>
    {
        /// <summary>
        /// CharProcs is kept in step with the list; keys are "/" plus the two-digit hex code.
        /// </summary>
        private PdfType3Font font;
        private PdfCosDictionary charProcs;

        internal PdfType3GlyphCollection(PdfType3Font font)
        {
            this.font = font;
            charProcs = font.FontDictionary[PdfNames.CharProcs] as PdfCosDictionary;
        }

        /// <summary>
        /// Inserts the specified <see cref="PdfType3Glyph"/> into this collection.
        /// </summary>
        /// <param name="index">The location in this collection to insert the <see cref="PdfType3Glyph"/> into.</param>
        /// <param name="newItem">The <see cref="PdfType3Glyph"/> to add to this collection.</param>
        protected override void InsertItem(int index, PdfType3Glyph newItem)
        {
            base.InsertItem(index, newItem);
            // Glyphs with the same code share a key, so the last inserted one replaces the earlier
            // stream in CharProcs.
            string glyphId = string.Format("/{0:x02}", newItem.GlyphCode);
            charProcs[glyphId] = newItem.ContentStreamContainer;
        }

        /// <summary>
        /// Replaces the element at the specified index with a new <see cref="PdfType3Glyph"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="PdfType3Glyph"/> to replace.</param>
        /// <param name="newItem">The <see cref="PdfType3Glyph"/> to add to this collection.</param>
        protected override void SetItem(int index, PdfType3Glyph newItem)
        {
            base.SetItem(index, newItem);
            string glyphId = string.Format("/{0:x02}", newItem.GlyphCode);
            charProcs[glyphId] = newItem.ContentStreamContainer;
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="PdfType3Glyph"/> to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The glyph is read before removal so its key can still be built.
            PdfType3Glyph glyphToBeRemoved = this[index];
            base.RemoveItem(index);
            string glyphId = string.Format("/{0:x02}", glyphToBeRemoved.GlyphCode);
            // The key is removed even when another glyph in the list has the same code.
            charProcs.RemoveKey(glyphId);
        }

        /// <summary>
        /// Removes all <see cref="PdfType3Glyph"/> elements from this collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            charProcs.Entries.Clear();
        }
    }
}
