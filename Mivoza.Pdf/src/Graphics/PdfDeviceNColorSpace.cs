/*
 * Reads a DeviceN color space array and converts its colors by running the tint transform, then
 * handing the result to the alternate color space. The constructor gets the alternate space from
 * element 2 and the function from element 3. Every conversion and every created color goes through
 * ToAlternate, so RGB values, device values and new colors all come from the alternate space.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The DeviceN color space: [/DeviceN names alternateSpace tintTransform], colors converted to
	/// the alternate space through the tint transform.
	/// </summary>
	public class PdfDeviceNColorSpace : PdfColorSpace
	{
		private PdfColorSpace alternateColorSpace;
		private PdfFunction tintTransform;

		internal PdfDeviceNColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosArray[2]);
			// When element 3 is not a PdfCosDictionary, tintTransform stays null and ToAlternate
			// returns zeros sized to the alternate space.
			PdfCosDictionary function = cosArray[3] as PdfCosDictionary;
			if (function != null)
			{
				tintTransform = PdfFunction.CreateFromCosFunction(function);
			}
			this.type = PdfColorSpaceType.DeviceN;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";
		}

		public override int ColorComponentCount
		{
			get
			{
				// The count is the length of the colorant name array at element 1, or 0 when that
				// element is not an array.
				PdfCosArray names = (CosColorSpace as PdfCosArray)[1] as PdfCosArray;
				return names != null ? names.Length : 0;
			}
		}

		internal override PdfColorSpaceType DeviceType
		{
			get { return alternateColorSpace.DeviceType; }
		}

		private double[] ToAlternate(double[] color, int colorOffset)
		{
			// Copies ColorComponentCount values starting at the offset. For example, two colorants
			// at offset 3 take color[3] and color[4].
			double[] input = new double[ColorComponentCount];
			System.Array.Copy(color, colorOffset, input, 0, input.Length);
			return tintTransform != null ? tintTransform.Calculate(input) : new double[alternateColorSpace.ColorComponentCount];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			alternateColorSpace.ConvertToRgb(ToAlternate(color, colorOffset), 0, rgb, rgbOffset);
		}

		internal override void ConvertToDevice(double[] color, int colorOffset, double[] deviceColor, int deviceOffset)
		{
			alternateColorSpace.ConvertToDevice(ToAlternate(color, colorOffset), 0, deviceColor, deviceOffset);
		}

		internal override PdfColor CreateColor(double[] components)
		{
			return alternateColorSpace.CreateColor(ToAlternate(components, 0));
		}
	}
}
