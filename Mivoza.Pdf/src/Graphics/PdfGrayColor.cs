namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A color in the DeviceGray color space.
	/// </summary>
	public class PdfGrayColor : PdfColor
	{
		private double gray;

		/// <summary>
		/// Initializes a gray color; 0 is black, 1 is white.
		/// </summary>
		public PdfGrayColor(double gray)
			: base(new PdfGrayColorSpace())
		{
			this.gray = gray;
		}

		public override bool Equals(object obj)
		{
			PdfGrayColor other = obj as PdfGrayColor;
			return other != null && other.gray == gray;
		}

		public override int GetHashCode()
		{
			return gray.GetHashCode();
		}

		public override PdfColor Copy()
		{
			return new PdfGrayColor(gray);
		}

		internal override int WriteComponents(double[] buffer, int offset)
		{
			buffer[offset] = gray;
			return 1;
		}
	}
}
