/*
 * Represents DeviceCMYK: every instance equals every other, conversion to 8-bit RGB goes through
 * PdfColorUtility, and CreateColor builds colors from exactly four components.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The DeviceCMYK color space.
	/// </summary>
	public class PdfCmykColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new DeviceCMYK color space.
		/// </summary>
		public PdfCmykColorSpace()
			: base(PdfNames.DeviceCMYK)
		{
			this.type = PdfColorSpaceType.Cmyk;
		}

		public override bool Equals(object obj)
		{
			// All DeviceCMYK spaces are the same space.
			return obj is PdfCmykColorSpace;
		}

		public override int GetHashCode()
		{
			// A constant hash that agrees with Equals, which treats all instances as one space.
			return (int)PdfColorSpaceType.Cmyk;
		}

		internal override string Name
		{
			get { return "/DeviceCMYK"; }
		}

		public override int ColorComponentCount
		{
			get { return 4; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			double r = 0, g = 0, b = 0;
			PdfColorUtility.ConvertCmykToRgb(color, colorOffset, ref r, ref g, ref b);
			// Adding 0.5 rounds each channel to the nearest byte value.
			rgb[rgbOffset] = (byte)(r * 255.0 + 0.5);
			rgb[rgbOffset + 1] = (byte)(g * 255.0 + 0.5);
			rgb[rgbOffset + 2] = (byte)(b * 255.0 + 0.5);
		}

		internal override PdfColor CreateColor(double[] components)
		{
			// Anything other than exactly four components yields 0, 0, 0, 0, a color with no ink.
			if (components == null || components.Length != 4)
			{
				return new PdfCmykColor(0, 0, 0, 0);
			}
			return new PdfCmykColor(components[0], components[1], components[2], components[3]);
		}
	}
}
