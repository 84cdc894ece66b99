using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// A base class for binarization filters.
	/// </summary>
	public abstract class PdfBinarizationFilter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBinarizationFilter"/> class.
		/// </summary>
		protected PdfBinarizationFilter()
		{
		}

		/// <summary>
		/// The base versions do nothing, leaving the destination untouched unless a derived filter
		/// overrides them.
		/// </summary>
		internal virtual void BinarizeToBitonalBitmap(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination)
		{
		}

		internal virtual void BinarizeToBitonalBitmap(PdfGray8StripRenderingSurface source, PdfBlackWhiteStripRenderingSurface destination)
		{
		}
	}
}
