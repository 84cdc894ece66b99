/*
 * Holds a page size in millimetres and the matching size in PDF points at 72 per inch, along with
 * default margins and static conversions between millimetres and points. The constructor computes
 * PixelSize once from the millimetre values, and setting PixelSize later does not change WidthInMm
 * or HeightInMm.
 */
using System.Drawing;

namespace Cyrinor.HtmlToPDF
{
	/// <summary>
	/// in this class you'll find all the PDF Size dimensions that you need when you need to generate PDF
	/// </summary>
	class PDFPaperDimension
	{
		#region Constants
		public const int DPI_W_TPRINTER = 203;
		public const int DPI_H_TPRINTER = 508;
		public const double MM_TO_INCH_CONVERSION_FACTOR = 25.4;
		public const int PDF_DPI = 72;

		public const int A4_WIDTH = 842;
		public const int A4_HEIGHT = 596;
		/// <summary>
		/// Points per millimetre; PixelInOneMm returns this value.
		/// </summary>
		public const double PDF_DPM = 2.834645669291339; // 72/25.4
		public const int A4_WIDTH_MM = 210;
		public const int A4_HEIGHT_MM = 297;

		//Dimensioni Custom
		public const int CUSTOM_WIDTH_MM = 202;
		public const int CUSTOM_HEIGHT_MM = 270;
		#endregion Constants

		private SizeF pixelSize;
		private int widthInMm;
		private int heigthInMm;

		public SizeF PixelSize {
			get { return pixelSize; }
			set { pixelSize = value; }
		}

		public int WidthInMm  {
			get { return widthInMm; }
		}
		public int HeightInMm {
			get { return heigthInMm; }
		}
		public double PixelInOneMm {
			get { return PDF_DPM; }
		}
		public int WidthInMmWithBorders {
			// A fixed 36 mm is subtracted, e.g. a width of 210 gives 174.
			get { return widthInMm - 36; }
		}

		public float MarginsLeft = 14f;
		public float MarginsRight = 14;
		public float MarginsTop = 22;
		public float MarginsBottom = 45;
		public float CustomReportFooter = 50f;

		public PDFPaperDimension(int WidthMm, int HeightMm)
		{
			widthInMm = WidthMm;
			heigthInMm = HeightMm;

			// For 210 × 297 mm, the page comes out at about 595.3 × 841.9 points.
			double heihtInInch = (double)this.heigthInMm / PDFPaperDimension.MM_TO_INCH_CONVERSION_FACTOR;
			double widthInInch = (double)this.widthInMm / PDFPaperDimension.MM_TO_INCH_CONVERSION_FACTOR;

			double heightInPixel = heihtInInch * ((double)PDF_DPI);
			double widthInPixel = widthInInch * ((double)PDF_DPI);

			pixelSize = new SizeF((float)widthInPixel, (float)heightInPixel);
		}


		public static double MMtoPDFpixel(int mm)
		{
			// Computes mm / 25.4 * 72, so 25 mm gives about 70.9 points; PDFpixelToMM applies the
			// inverse.
			return (mm / PDFPaperDimension.MM_TO_INCH_CONVERSION_FACTOR) * ((double)PDF_DPI);
		}

		public static double PDFpixelToMM(float px)
		{
			return (px * PDFPaperDimension.MM_TO_INCH_CONVERSION_FACTOR) / ((double)PDF_DPI);
		}

	}//PDFPaperDimension
}
