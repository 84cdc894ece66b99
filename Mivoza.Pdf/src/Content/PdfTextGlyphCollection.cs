using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a read-only collection of PDF text glyphs (PdfTextGlyph).
	/// </summary>
	public sealed class PdfTextGlyphCollection : ReadOnlyCollection<PdfTextGlyph>
	{
		internal PdfTextGlyphCollection(IList<PdfTextGlyph> list)
			: base(list)
		{
		}

		internal void InsertGlyph(int index, PdfTextGlyph glyph)
		{
			// Inserting or removing a glyph does not rebuild the owning fragment's Text or
			// corners, so the caller has to update them.
			this.Items.Insert(index, glyph);
		}

		internal void RemoveGlyph(int index)
		{
			this.Items.RemoveAt(index);
		}
	}
}
