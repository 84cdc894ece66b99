using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A read-only list of color spaces, e.g. those extracted from a page.
	/// </summary>
	public class PdfColorSpaceCollection : ReadOnlyCollection<PdfColorSpace>
	{
		internal PdfColorSpaceCollection(IList<PdfColorSpace> colorSpaces)
			: base(colorSpaces)
		{
		}
	}
}
