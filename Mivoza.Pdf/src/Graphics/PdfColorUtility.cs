namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Conversions between the device color spaces, all components in the 0..1 range.
	/// </summary>
	internal static class PdfColorUtility
	{
		/// <summary>
		/// Converts the CMYK components at the offset to RGB.
		/// </summary>
		internal static void ConvertCmykToRgb(double[] cmyk, int offset, ref double r, ref double g, ref double b)
		{
			double k = cmyk[offset + 3];
			r = Clamp((1 - cmyk[offset]) * (1 - k));
			g = Clamp((1 - cmyk[offset + 1]) * (1 - k));
			b = Clamp((1 - cmyk[offset + 2]) * (1 - k));
		}

		/// <summary>
		/// Converts RGB to CMYK with full black generation: K = 1 - max(R, G, B).
		/// </summary>
		internal static void ConvertRgbToCmyk(double r, double g, double b, out double c, out double m, out double y, out double k)
		{
			k = 1 - System.Math.Max(r, System.Math.Max(g, b));
			if (k >= 1)
			{
				c = m = y = 0;
				return;
			}
			c = (1 - r - k) / (1 - k);
			m = (1 - g - k) / (1 - k);
			y = (1 - b - k) / (1 - k);
		}

		private static double Clamp(double value)
		{
			return value < 0 ? 0 : (value > 1 ? 1 : value);
		}
	}
}
