using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base class for colors. A color is a set of component values in a color space.
	/// </summary>
	public abstract class PdfColor
	{
		private PdfColorSpace colorSpace;

		/// <summary>
		/// Initializes the color with the color space its components belong to.
		/// </summary>
		protected PdfColor(PdfColorSpace colorSpace)
		{
			this.colorSpace = colorSpace;
		}

		/// <summary>
		/// Gets the color space of this color.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get { return colorSpace; }
		}

		/// <summary>
		/// Creates a copy of this color.
		/// </summary>
		public abstract PdfColor Copy();

		/// <summary>
		/// Converts this color to a RGB color through its color space.
		/// </summary>
		public virtual PdfRgbColor ToRgbColor()
		{
			byte[] rgb = new byte[3];
			colorSpace.ConvertToRgb(Components, 0, rgb, 0);
			return new PdfRgbColor(rgb[0], rgb[1], rgb[2]);
		}

		/// <summary>
		/// Writes the component values, in the 0..1 range of the content stream operators, into the
		/// buffer at the offset and returns how many were written.
		/// </summary>
		internal abstract int WriteComponents(double[] buffer, int offset);

		/// <summary>
		/// The component values of this color, a new array on every call.
		/// </summary>
		internal double[] Components
		{
			get
			{
				double[] buffer = new double[32];
				int count = WriteComponents(buffer, 0);
				Array.Resize(ref buffer, count);
				return buffer;
			}
		}

		/// <summary>
		/// True when the given component values are those of this color. A color without
		/// components (a pattern color) never matches, so it is always written.
		/// </summary>
		internal bool HasComponents(double[] values)
		{
			if (values == null)
			{
				return false;
			}
			double[] components = Components;
			if (components.Length == 0 || components.Length != values.Length)
			{
				return false;
			}
			for (int i = 0; i < components.Length; i++)
			{
				if (components[i] != values[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
