/*
 * Holds four CMYK components exactly as given, with no range check, and writes them in C, M, Y, K
 * order for the color space.
 */
namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A color in the DeviceCMYK color space, components from 0 to 1.
	/// </summary>
	public class PdfCmykColor : PdfColor
	{
		private double cyan;
		private double magenta;
		private double yellow;
		private double black;

		/// <summary>
		/// Initializes a CMYK color.
		/// </summary>
		public PdfCmykColor(double cyan, double magenta, double yellow, double black)
			: base(new PdfCmykColorSpace())
		{
			this.cyan = cyan;
			this.magenta = magenta;
			this.yellow = yellow;
			this.black = black;
		}

		public override bool Equals(object obj)
		{
			PdfCmykColor other = obj as PdfCmykColor;
			// Uses exact double comparison; the XOR hash gives equal colors equal hashes.
			return other != null && other.cyan == cyan && other.magenta == magenta && other.yellow == yellow && other.black == black;
		}

		public override int GetHashCode()
		{
			return cyan.GetHashCode() ^ magenta.GetHashCode() ^ yellow.GetHashCode() ^ black.GetHashCode();
		}

		public override PdfColor Copy()
		{
			return new PdfCmykColor(cyan, magenta, yellow, black);
		}

		internal override int WriteComponents(double[] buffer, int offset)
		{
			buffer[offset] = cyan;
			buffer[offset + 1] = magenta;
			buffer[offset + 2] = yellow;
			buffer[offset + 3] = black;
			// Returns the count written, matching the space's four components, so a caller can
			// advance its offset.
			return 4;
		}
	}
}
