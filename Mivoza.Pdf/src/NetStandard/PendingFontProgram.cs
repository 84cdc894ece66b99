using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Carries the font program of a font dictionary (under PrivateNames.outputMap) until the
	/// document is saved and the font is embedded. It is never written to the file.
	/// </summary>
	internal class PendingFontProgram : PdfCosObject
	{
		private object fontProgram;

		internal PendingFontProgram(object fontProgram)
		{
			this.fontProgram = fontProgram;
		}

		/// <summary>
		/// The font program (an OtfFont).
		/// </summary>
		internal object FontProgram
		{
			get { return fontProgram; }
		}

		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.Output, "null");
		}
	}
}
