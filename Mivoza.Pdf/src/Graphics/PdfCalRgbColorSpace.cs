/*
 * Models a CalRGB color space stored as a two-element array: the name and a parameter dictionary.
 * Conversion raises each component to its Gamma, maps the result through Matrix into CIE XYZ, then
 * converts to sRGB. Missing parameters fall back to gamma 1 and the identity matrix.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The CalRGB color space: [/CalRGB dictionary] with WhitePoint, Gamma and Matrix. Colors are
	/// converted through CIE XYZ to sRGB.
	/// </summary>
	public class PdfCalRgbColorSpace : PdfColorSpace
	{
		internal PdfCalRgbColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			type = PdfColorSpaceType.CalRgb;
		}

		/// <summary>
		/// Initializes a CalRGB space with the sRGB primaries, D65 white point and gamma 2.2.
		/// </summary>
		public PdfCalRgbColorSpace()
			: base(new PdfCosArray())
		{
			PdfCosDictionary parameters = new PdfCosDictionary();
			parameters[PdfNames.WhitePoint] = new PdfCosArray(new double[] { 0.9505, 1.0, 1.0890 });
			parameters[PdfNames.Gamma] = new PdfCosArray(new double[] { 2.2, 2.2, 2.2 });
			// Each triple is the X, Y, Z of one component at full value, so (1,1,1) sums to the
			// white point 0.9505, 1.0, 1.089.
			parameters[PdfNames.Matrix] = new PdfCosArray(new double[] { 0.4124, 0.2126, 0.0193, 0.3576, 0.7152, 0.1192, 0.1805, 0.0722, 0.9505 });
			CosArray.Add(new PdfCosName("/CalRGB"));
			CosArray.Add(parameters);
			type = PdfColorSpaceType.CalRgb;
		}

		private PdfCosArray CosArray
		{
			get { return CosColorSpace as PdfCosArray; }
		}

		private double[] GetParameter(PdfCosName key, double[] defaultValue)
		{
			// Parameters are read from the dictionary at index 1 on every call. A missing
			// dictionary or a non-array entry returns the default.
			PdfCosDictionary parameters = CosArray.Length > 1 ? CosArray[1] as PdfCosDictionary : null;
			PdfCosArray value = parameters != null ? parameters[key] as PdfCosArray : null;
			return value != null ? value.GetDoubleArray() : defaultValue;
		}

		public override int ColorComponentCount
		{
			get { return 3; }
		}

		internal override PdfColorSpaceType DeviceType
		{
			get { return PdfColorSpaceType.Rgb; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			double[] output = new double[3];
			ConvertToDevice(color, colorOffset, output, 0);
			// Output is already clamped to 0..1, so adding 0.5 rounds to the nearest byte: 1.0
			// gives 255.
			rgb[rgbOffset] = (byte)(output[0] * 255.0 + 0.5);
			rgb[rgbOffset + 1] = (byte)(output[1] * 255.0 + 0.5);
			rgb[rgbOffset + 2] = (byte)(output[2] * 255.0 + 0.5);
		}

		internal override void ConvertToDevice(double[] color, int colorOffset, double[] output, int outputOffset)
		{
			double[] gamma = GetParameter(PdfNames.Gamma, new double[] { 1, 1, 1 });
			double[] m = GetParameter(PdfNames.Matrix, new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });
			// Negative inputs are clamped to 0 before the power, which would otherwise give NaN
			// for a fractional gamma.
			double a = Math.Pow(Math.Max(0, color[colorOffset]), gamma[0]);
			double b = Math.Pow(Math.Max(0, color[colorOffset + 1]), gamma[1]);
			double c = Math.Pow(Math.Max(0, color[colorOffset + 2]), gamma[2]);
			double x = m[0] * a + m[3] * b + m[6] * c;
			double y = m[1] * a + m[4] * b + m[7] * c;
			double z = m[2] * a + m[5] * b + m[8] * c;
			// XYZ (D65) to linear sRGB, then the sRGB transfer curve.
			double[] linear = new double[]
			{
				3.2406 * x - 1.5372 * y - 0.4986 * z,
				-0.9689 * x + 1.8758 * y + 0.0415 * z,
				0.0557 * x - 0.2040 * y + 1.0570 * z
			};
			for (int i = 0; i < 3; i++)
			{
				// Out-of-gamut values are clamped before the sRGB curve, which is linear up to
				// 0.0031308 and a 1/2.4 power above. White from the parameterless constructor
				// comes out at about 1.0 on each channel and stays 1.0.
				double v = Math.Max(0, Math.Min(1, linear[i]));
				output[outputOffset + i] = v <= 0.0031308 ? 12.92 * v : 1.055 * Math.Pow(v, 1 / 2.4) - 0.055;
			}
		}

		internal override PdfColor CreateColor(double[] components)
		{
			return new PdfCalRgbColor(this) { Red = components[0], Green = components[1], Blue = components[2] };
		}
	}
}
