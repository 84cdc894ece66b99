namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A color in a Lab color space.
	/// </summary>
	public class PdfLabColor : PdfColor
	{
		private double l;
		private double a;
		private double b;

		/// <summary>
		/// Initializes a Lab color in the given color space.
		/// </summary>
		public PdfLabColor(PdfLabColorSpace colorSpace)
			: base(colorSpace)
		{
		}

		/// <summary>
		/// Gets or sets the L* component.
		/// </summary>
		public double L
		{
			get { return l; }
			set { l = value; }
		}

		/// <summary>
		/// Gets or sets the a* component.
		/// </summary>
		public double A
		{
			get { return a; }
			set { a = value; }
		}

		/// <summary>
		/// Gets or sets the b* component.
		/// </summary>
		public double B
		{
			get { return b; }
			set { b = value; }
		}

		public override bool Equals(object obj)
		{
			PdfLabColor other = obj as PdfLabColor;
			return other != null && ColorSpace.Equals(other.ColorSpace) && other.l == l && other.a == a && other.b == b;
		}

		public override int GetHashCode()
		{
			return l.GetHashCode() ^ a.GetHashCode() ^ b.GetHashCode();
		}

		public override PdfColor Copy()
		{
			return new PdfLabColor(ColorSpace as PdfLabColorSpace) { L = l, A = a, B = b };
		}

		internal override int WriteComponents(double[] buffer, int offset)
		{
			buffer[offset] = l;
			buffer[offset + 1] = a;
			buffer[offset + 2] = b;
			return 3;
		}
	}
}
