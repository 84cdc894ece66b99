using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// The blocks of a formatted paragraph or of a laid-out line.
	/// </summary>
	public class PdfFormattedBlockCollection : Collection<PdfFormattedBlock>
	{
		internal PdfFormattedBlockCollection()
		{
		}
	}
}
