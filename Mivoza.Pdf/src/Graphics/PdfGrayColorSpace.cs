/*
 * Converts single-component gray values to RGB and creates gray colors, treating every DeviceGray
 * instance as the same space.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The DeviceGray color space.
	/// </summary>
	public class PdfGrayColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new DeviceGray color space.
		/// </summary>
		public PdfGrayColorSpace()
			: base(PdfNames.DeviceGray)
		{
			this.type = PdfColorSpaceType.Gray;
		}

		public override bool Equals(object obj)
		{
			// All DeviceGray spaces are the same space.
			return obj is PdfGrayColorSpace;
		}

		public override int GetHashCode()
		{
			// Every instance returns the same hash, which agrees with Equals treating all
			// instances as equal.
			return (int)PdfColorSpaceType.Gray;
		}

		internal override string Name
		{
			get { return "/DeviceGray"; }
		}

		public override int ColorComponentCount
		{
			get { return 1; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			double gray = color[colorOffset];
			// Gray is clamped to 0..1, scaled to 255 and rounded by adding 0.5 before truncation.
			// For example, 0.5 gives 128, 1.3 gives 255 and -0.2 gives 0.
			byte value = (byte)((gray > 1.0 ? 1.0 : (gray < 0 ? 0 : gray)) * 255.0 + 0.5);
			rgb[rgbOffset] = value;
			rgb[rgbOffset + 1] = value;
			rgb[rgbOffset + 2] = value;
		}

		internal override PdfColor CreateColor(double[] components)
		{
			// A null or empty array gives gray 0.
			return new PdfGrayColor(components != null && components.Length > 0 ? components[0] : 0);
		}
	}
}
