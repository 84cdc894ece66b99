using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a read-only collection of PDF path items (PdfPathItem).
	/// </summary>
	public class PdfPathItemCollection : ReadOnlyCollection<PdfPathItem>
	{
		internal PdfPathItemCollection(IList<PdfPathItem> list)
			: base(list)
		{

		}
	}
}
