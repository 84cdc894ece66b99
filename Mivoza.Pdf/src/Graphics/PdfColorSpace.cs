using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base class for color spaces. A color space is written either as a name (the device spaces)
	/// or as an array whose first element names its family.
	/// </summary>
	public abstract class PdfColorSpace
	{
		/// <summary>
		/// The family of this color space; set by the derived constructors.
		/// </summary>
		internal PdfColorSpaceType type;

		/// <summary>
		/// The operators that set a stroke and a fill color in this space.
		/// </summary>
		internal string strokeOperator = "SC";
		internal string fillOperator = "sc";

		private PdfCosObject cosObject;
		private string resourceName;

		/// <summary>
		/// Initializes the color space over the COS object (a name or an array) that represents it.
		/// </summary>
		internal PdfColorSpace(PdfCosObject cosObject)
		{
			this.cosObject = cosObject;
		}

		/// <summary>
		/// Gets the family of this color space.
		/// </summary>
		public PdfColorSpaceType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the number of components of a color in this space.
		/// </summary>
		public virtual int ColorComponentCount
		{
			get { return 0; }
		}

		/// <summary>
		/// Converts the components of a color in this space to RGB bytes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			rgb[rgbOffset] = 0;
			rgb[rgbOffset + 1] = 0;
			rgb[rgbOffset + 2] = 0;
		}

		/// <summary>
		/// The COS object (name or array) written for this color space.
		/// </summary>
		internal PdfCosObject CosColorSpace
		{
			get { return cosObject; }
			set { cosObject = value; }
		}

		/// <summary>
		/// The name the color space is written under: the name of a device color space
		/// ("/DeviceRGB"), else the resource name it was read from; null when it has none.
		/// </summary>
		internal virtual string Name
		{
			get
			{
				PdfCosName name = cosObject as PdfCosName;
				return resourceName ?? (name != null ? name.Value : null);
			}
			set { resourceName = value; }
		}

		/// <summary>
		/// The device family that ConvertToDevice converts to.
		/// </summary>
		internal virtual PdfColorSpaceType DeviceType
		{
			get { return type; }
		}

		/// <summary>
		/// Converts the components of a color in this space to the components of the device space
		/// that DeviceType names.
		/// </summary>
		internal virtual void ConvertToDevice(double[] color, int colorOffset, double[] deviceColor, int deviceOffset)
		{
			for (int i = 0; i < ColorComponentCount; i++)
			{
				deviceColor[deviceOffset + i] = color[colorOffset + i];
			}
		}

		/// <summary>
		/// Creates a color of this space from its component values.
		/// </summary>
		internal abstract PdfColor CreateColor(double[] components);

		/// <summary>
		/// Creates the color space that a COS color space object (a name or an array) describes.
		/// Returns null for what is not a color space.
		/// </summary>
		internal static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
		{
			PdfCosName name = cosColorSpace as PdfCosName;
			PdfCosArray array = cosColorSpace as PdfCosArray;
			if (array != null && array.Length == 1)
			{
				name = array[0] as PdfCosName;
			}
			if (name != null)
			{
				switch (name.Value)
				{
					case "/DeviceGray":
					case "/G":
					case "/CalGray":
						return new PdfGrayColorSpace();
					case "/DeviceRGB":
					case "/RGB":
					case "/CalRGB":
						return new PdfRgbColorSpace();
					case "/DeviceCMYK":
					case "/CMYK":
						return new PdfCmykColorSpace();
					case "/Pattern":
						if (array == null)
						{
							array = new PdfCosArray();
							array.Add(name);
						}
						return new PdfPatternColorSpace(array);
				}
				return null;
			}
			if (array == null || array.Length == 0)
			{
				return null;
			}
			switch (array.GetElementAsString(0))
			{
				case "/CalGray":
					return new PdfCalGrayColorSpace(array);
				case "/CalRGB":
					return new PdfCalRgbColorSpace(array);
				case "/Lab":
					return new PdfLabColorSpace(array);
				case "/ICCBased":
					return new PdfIccColorSpace(array);
				case "/Indexed":
				case "/I":
					return new PdfIndexedColorSpace(array);
				case "/Separation":
					return new PdfSeparationColorSpace(array);
				case "/DeviceN":
					return new PdfDeviceNColorSpace(array);
				case "/Pattern":
					return new PdfPatternColorSpace(array);
			}
			return null;
		}
	}
}
