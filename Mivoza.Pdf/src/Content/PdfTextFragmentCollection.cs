using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a read-only collection of PDF text fragments.
	/// </summary>
	public sealed class PdfTextFragmentCollection : ReadOnlyCollection<PdfTextFragment>
	{
		internal PdfTextFragmentCollection(IList<PdfTextFragment> list)
			: base(list)
		{
		}
	}
}
