using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The separation information of a page (/SeparationInfo), read when the page is loaded.
	/// </summary>
	public class PdfSeparationInfo
	{
		private PdfCosDictionary separationInfo;
		private PdfDocumentParser parser;

		internal PdfSeparationInfo(PdfCosDictionary separationInfo, PdfDocumentParser parser)
		{
			this.separationInfo = separationInfo;
			this.parser = parser;
		}
	}
}
