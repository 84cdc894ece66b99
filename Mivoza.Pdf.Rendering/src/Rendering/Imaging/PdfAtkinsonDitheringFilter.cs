namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Represents the Atkinson dithering implementation.
	/// </summary>
	/// <seealso cref="PdfErrorDiffusionDitheringFilter" />
	public class PdfAtkinsonDitheringFilter : PdfErrorDiffusionDitheringFilter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAtkinsonDitheringFilter"/> class.
		/// </summary>
		public PdfAtkinsonDitheringFilter()
			: base(new int[][]{
				new int[] { 1, 1 },
				new int[] {1,1,1 },
				new int[] {1}		
		})
		{
		}
	}
}
