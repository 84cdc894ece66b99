using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;


namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// This class implement SeparationColor with predefined pantone colors
	/// </summary>
	public partial class PdfPantoneColor : PdfSeparationColor
	{
		/// <summary>
		/// Initializes a pantone color at full tint in its separation color space.
		/// </summary>
		public PdfPantoneColor(PdfSeparationColorSpace colorSpace)
			: base(colorSpace)
		{
		}

		/// <summary>
		///  This is fantasy pantone golden deep color
		/// </summary>
		public static PdfPantoneColor PANTONE802
		{
			get
			{
				// Each access builds a new function and color, so callers never share or alter one
				// instance; caching it would let one caller's changes reach others.
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// C1 is the CMYK fallback at full tint, here C 0.35, M 0, Y 0.6, K 0; for a PDF
				// exponential function with the usual C0 of zeros and exponent 1, a tint of 0.5
				// gives C 0.175, Y 0.3.
				tintTransform.C1 = new double[] { 0.35f, 0.0f, 0.6f, 0.0f };
				// The colorant name is what a separation device looks for; if it has no plate by
				// that name, the tint transform above supplies the printed color.
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 802 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone orange deep color
		/// </summary>
		public static PdfPantoneColor PANTONE803
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// Only yellow is set, so the fallback runs from white at tint 0 to 0.7 yellow at
				// full tint.
				tintTransform.C1 = new double[] {0.0f, 0.0f, 0.7f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 803 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow color
		/// </summary>
		public static PdfPantoneColor PANTONE804
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// Four entries are needed, one each for C, M, Y and K, so that the fallback lands
				// in a four-component space.
				tintTransform.C1 = new double[] { 0.0f, 0.2f, 0.35f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 804 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow green color
		/// </summary>
		public static PdfPantoneColor PANTONE805
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.4f, 0.25f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 805 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone green orange color
		/// </summary>
		public static PdfPantoneColor PANTONE806
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// Only magenta is set, at 0.5, so at full tint the fallback is a plain
				// half-strength magenta.
				tintTransform.C1 = new double[] { 0.0f, 0.5f, 0.0f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 806 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone green color
		/// </summary>
		public static PdfPantoneColor PANTONE807
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.15f, 0.75f, 0.0f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 807 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow magenta color
		/// </summary>
		public static PdfPantoneColor PANTONE808
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.8f, 0.0f, 0.4f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 808 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone deep magenta color
		/// </summary>
		public static PdfPantoneColor PANTONE809
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// The yellow entry is 1.0, the top of the CMYK range, so no tint can take this
				// fallback past full yellow.
				tintTransform.C1 = new double[] { 0.1f, 0.0f, 1.0f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 809 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone red color
		/// </summary>
		public static PdfPantoneColor PANTONE810
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.1f, 0.35f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 810 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone deep magenta color
		/// </summary>
		public static PdfPantoneColor PANTONE811
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.25f, 0.25f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 811 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone red black color
		/// </summary>
		public static PdfPantoneColor PANTONE812
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.5f, 0.15f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 812 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone magenta color
		/// </summary>
		public static PdfPantoneColor PANTONE813
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.7f, 0.0f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 813 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone cyan color
		/// </summary>
		public static PdfPantoneColor PANTONE814
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.55f, 0.6f, 0.0f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 814 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow brown light color
		/// </summary>
		public static PdfPantoneColor PANTONE871
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// Unlike the 80x colors, this entry sets black as well, which darkens the
				// fallback, by 0.25 K at full tint.
				tintTransform.C1 = new double[] { 0.2f, 0.25f, 0.6f, 0.25f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 871 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow brown tone color
		/// </summary>
		public static PdfPantoneColor PANTONE872
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.2f, 0.3f, 0.7f, 0.15f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 872 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone brown color
		/// </summary>
		public static PdfPantoneColor PANTONE873
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.3f, 0.3f, 0.6f, 0.1f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 873 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone earth brown color
		/// </summary>
		public static PdfPantoneColor PANTONE874
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.2f, 0.5f, 0.3f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 874 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow orange color
		/// </summary>
		public static PdfPantoneColor PANTONE875
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.3f, 0.4f, 0.7f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 875 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone yellow orange deep color
		/// </summary>
		public static PdfPantoneColor PANTONE876
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.3f, 0.5f, 0.85f, 0.0f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 876 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone strong brown color
		/// </summary>
		public static PdfPantoneColor PANTONE877
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// Only black is set, so the fallback is a gray that reaches 0.4 K at full tint.
				tintTransform.C1 = new double[] { 0.0f, 0.0f, 0.0f, 0.4f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 877 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark orange brown color
		/// </summary>
		public static PdfPantoneColor PANTONE8003
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.3f, 0.25f, 0.4f, 0.2f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8003 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark yellow orange color
		/// </summary>
		public static PdfPantoneColor PANTONE8021
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.0f, 0.2f, 0.3f, 0.25f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8021 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark yellow green color
		/// </summary>
		public static PdfPantoneColor PANTONE8062
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.05f, 0.35f, 0.15f, 0.25f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8062 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark yellow green color
		/// </summary>
		public static PdfPantoneColor PANTONE8100
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				// Values are float literals stored in a double array, so they may differ slightly
				// from the decimals written, 0.1f being near 0.1 but not equal to it.
				tintTransform.C1 = new double[] { 0.1f, 0.15f, 0.05f, 0.2f };

				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8100 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark rose color
		/// </summary>
		public static PdfPantoneColor PANTONE8201
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.25f, 0.0f, 0.0f, 0.25f };

				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8201 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark magenta red color
		/// </summary>
		public static PdfPantoneColor PANTONE8281
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.35f, 0.0f, 0.2f, 0.25f };
				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8281 C", TintTransform = tintTransform }
				);
			}
		}

		/// <summary>
		///  This is fantasy pantone dark rose magenta color
		/// </summary>
		public static PdfPantoneColor PANTONE8321
		{
			get
			{
				PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
				tintTransform.C1 = new double[] { 0.2f, 0.0f, 0.3f, 0.25f };

				return new PdfPantoneColor
				(
					new PdfSeparationColorSpace { Colorant = "PANTONE 8321 C", TintTransform = tintTransform }
				);
			}
		}
	}
}
