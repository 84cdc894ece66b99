using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a read-only collection of PDF search results.
	/// </summary>
	public sealed class PdfTextSearchResultCollection : ReadOnlyCollection<PdfTextSearchResult>
	{
		internal PdfTextSearchResultCollection(IList<PdfTextSearchResult> list)
			: base(list)
		{
		}
	}
}
