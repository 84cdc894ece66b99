using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The Indexed color space: [/Indexed base hival lookup], a palette of colors in a base space.
	/// </summary>
	public class PdfIndexedColorSpace : PdfColorSpace
	{
		private PdfColorSpace baseColorSpace;
		private byte[] rgbColorTable;
		private double[] rgbPalette;

		/// <summary>
		/// Initializes an empty indexed color space with a RGB base.
		/// </summary>
		public PdfIndexedColorSpace()
			: base(new PdfCosArray())
		{
			CosObject.Add(PdfNames.Indexed);
			baseColorSpace = new PdfRgbColorSpace();
			CosObject.Add(baseColorSpace.CosColorSpace);
			CosObject.Add(new PdfCosNumber(0));
			CosObject.Add(new PdfCosBinaryString(new byte[0]));
			this.type = PdfColorSpaceType.Indexed;
		}

		internal PdfIndexedColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			baseColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosArray[1]);
			this.type = PdfColorSpaceType.Indexed;
		}

		/// <summary>
		/// The COS array of this color space.
		/// </summary>
		internal PdfCosArray CosObject
		{
			get { return CosColorSpace as PdfCosArray; }
		}

		/// <summary>
		/// Gets or sets the color space of the palette entries.
		/// </summary>
		public PdfColorSpace BaseColorSpace
		{
			get { return baseColorSpace; }
			set
			{
				baseColorSpace = value;
				CosObject[1] = value.CosColorSpace;
				rgbColorTable = null;
			}
		}

		/// <summary>
		/// Gets or sets the number of palette entries.
		/// </summary>
		public int ColorCount
		{
			get { return (int)CosObject.GetElementAsNumber(2) + 1; }
			set { CosObject[2] = new PdfCosNumber(value - 1); }
		}

		/// <summary>
		/// Gets or sets the palette: ColorCount entries of BaseColorSpace components, one byte each.
		/// </summary>
		public byte[] ColorTable
		{
			get
			{
				PdfCosObject lookup = CosObject[3];
				PdfCosString text = lookup as PdfCosString;
				if (text != null)
				{
					return text.BinaryValue;
				}
				PdfCosStream stream = lookup as PdfCosStream;
				if (stream != null)
				{
					MemoryStream ms = new MemoryStream();
					Stream decoded = stream.DecodedStream;
					decoded.Position = 0;
					decoded.CopyTo(ms);
					return ms.ToArray();
				}
				return new byte[0];
			}
			set
			{
				CosObject[3] = new PdfCosBinaryString(value);
				rgbColorTable = null;
			}
		}

		/// <summary>
		/// The palette converted to RGB bytes, three per entry; filled by Init.
		/// </summary>
		internal byte[] RgbColorTable
		{
			get { return rgbColorTable; }
		}

		/// <summary>
		/// The palette converted to RGB components in the 0..1 range; filled by Init.
		/// </summary>
		internal double[] RgbPalette
		{
			get { return rgbPalette; }
		}

		/// <summary>
		/// Converts the palette to RGB (RgbColorTable, RgbPalette).
		/// </summary>
		internal void Init()
		{
			byte[] table = ColorTable;
			int components = baseColorSpace.ColorComponentCount;
			int count = ColorCount;
			rgbColorTable = new byte[3 * count];
			rgbPalette = new double[3 * count];
			double[] color = new double[components];
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < components; j++)
				{
					int index = i * components + j;
					color[j] = index < table.Length ? table[index] / 255.0 : 0;
				}
				baseColorSpace.ConvertToRgb(color, 0, rgbColorTable, 3 * i);
				rgbPalette[3 * i] = rgbColorTable[3 * i] / 255.0;
				rgbPalette[3 * i + 1] = rgbColorTable[3 * i + 1] / 255.0;
				rgbPalette[3 * i + 2] = rgbColorTable[3 * i + 2] / 255.0;
			}
		}

		public override int ColorComponentCount
		{
			get { return 1; }
		}

		internal override PdfColorSpaceType DeviceType
		{
			get { return PdfColorSpaceType.Rgb; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			if (rgbColorTable == null)
			{
				Init();
			}
			int index = (int)color[colorOffset];
			if (index < 0 || 3 * index + 2 >= rgbColorTable.Length)
			{
				index = 0;
			}
			if (rgbColorTable.Length == 0)
			{
				rgb[rgbOffset] = rgb[rgbOffset + 1] = rgb[rgbOffset + 2] = 0;
				return;
			}
			rgb[rgbOffset] = rgbColorTable[3 * index];
			rgb[rgbOffset + 1] = rgbColorTable[3 * index + 1];
			rgb[rgbOffset + 2] = rgbColorTable[3 * index + 2];
		}

		internal override void ConvertToDevice(double[] color, int colorOffset, double[] deviceColor, int deviceOffset)
		{
			byte[] rgb = new byte[3];
			ConvertToRgb(color, colorOffset, rgb, 0);
			deviceColor[deviceOffset] = rgb[0] / 255.0;
			deviceColor[deviceOffset + 1] = rgb[1] / 255.0;
			deviceColor[deviceOffset + 2] = rgb[2] / 255.0;
		}

		internal override PdfColor CreateColor(double[] components)
		{
			byte[] rgb = new byte[3];
			ConvertToRgb(components, 0, rgb, 0);
			return new PdfRgbColor(rgb[0], rgb[1], rgb[2]);
		}
	}
}
