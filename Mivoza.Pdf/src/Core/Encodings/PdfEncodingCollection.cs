/*
 * Ordered list of PdfEncoding objects; only this assembly can create one.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Core.Encodings
{
	public class PdfEncodingCollection : Collection<PdfEncoding>
	{
		internal PdfEncodingCollection()
		{
		}
	}
}
