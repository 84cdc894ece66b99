using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a read-only collection of PDF text words (PdfTextWord).
	/// </summary>
	public sealed class PdfTextWordCollection : ReadOnlyCollection<PdfTextWord>
	{
		internal PdfTextWordCollection(IList<PdfTextWord> list)
			: base(list)
		{
		}
	}
}
