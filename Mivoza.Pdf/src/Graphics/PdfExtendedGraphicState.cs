using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// An extended graphics state (/ExtGState), set on a graphics with SetExtendedGraphicState.
	/// </summary>
	public class PdfExtendedGraphicState
	{
		private PdfCosDictionary cosDictionary;

		/// <summary>
		/// Initializes an empty extended graphics state.
		/// </summary>
		public PdfExtendedGraphicState()
		{
			cosDictionary = new PdfCosDictionary();
			cosDictionary[PdfNames.Type] = PdfNames.ExtGState;
		}

		/// <summary>
		/// Gets or sets the constant alpha for filling (/ca), from 0 (transparent) to 1 (opaque).
		/// </summary>
		public double FillAlpha
		{
			get { return cosDictionary.GetNumber("/ca", 1.0); }
			set { cosDictionary[PdfNames.ca] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Gets or sets the constant alpha for stroking (/CA), from 0 (transparent) to 1 (opaque).
		/// </summary>
		public double StrokeAlpha
		{
			get { return cosDictionary.GetNumber("/CA", 1.0); }
			set { cosDictionary[PdfNames.CA] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// The dictionary written to the resources.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get { return cosDictionary; }
		}
	}
}
