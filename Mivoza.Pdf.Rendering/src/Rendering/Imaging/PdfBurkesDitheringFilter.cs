namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Represents the Burkes dithering implementation.
	/// </summary>
	/// <seealso cref="PdfErrorDiffusionDitheringFilter" />
	public class PdfBurkesDitheringFilter : PdfErrorDiffusionDitheringFilter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBurkesDitheringFilter"/> class.
		/// </summary>
		public PdfBurkesDitheringFilter()
			: base(new int[][]{
				new int[] { 8,4},
				new int[] {2,4,8,4,2 },
	  })
		{
		}
	}
}
