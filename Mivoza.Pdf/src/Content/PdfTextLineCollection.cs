using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a read-only collection of PDF text lines (PdfTextLine).
	/// </summary>
	public sealed class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
	{
		internal PdfTextLineCollection(IList<PdfTextLine> list)
			: base(list)
		{
		}
	}
}
