namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// This class is base class for pattern colors
	/// </summary>
	public class PdfPatternColor : PdfColor
	{

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="colorSpace">color space to be used for this pattern</param>
		public PdfPatternColor(PdfPatternColorSpace colorSpace)
			: base(colorSpace)
		{ }


		/// <summary>
		/// Returns value indicating whether pattern color is equal to another pattern color
		/// </summary>
		/// <param name="obj">The value to compare with</param>
		/// <returns>true if <paramref name="obj"/> is colors with same work colorspace</returns>
		public override bool Equals(object obj)
		{
			// Any object that is not a pattern color, null included, compares unequal.
			var pc2 = obj as PdfPatternColor;

			if (pc2 == null)
			{
				return false;
			}

			// Two pattern colors are equal when they use the same color space by reference; the
			// pattern carries everything they draw, so there are no component values to compare.
			if (ColorSpace != pc2.ColorSpace)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Returns the hash code of the color.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// The hash is left to the base class, so colors this Equals calls equal can still hash
			// apart unless the base hashes on the color space.
			return base.GetHashCode();
		}


		/// <summary>
		/// This method returns indication for color storage in the page context for pattern colors returns always 0.
		/// </summary>
		/// <param name="values">The color values.</param>
		/// <param name="index">The values index.</param>
        internal override int WriteComponents(double[] values, int index)
        {
            // Pattern colors carry no component values to order by, so every one reports the same
            // key.
            return 0;
        }


		/// <summary>
		/// Creates copy of the current color data.
		/// </summary>
		/// <returns>The copy of the color data.</returns>
        public override PdfColor Copy()
        {
            // The copy shares the color space rather than duplicating it, so the copy still equals
            // the original.
            return new PdfPatternColor(this.ColorSpace as PdfPatternColorSpace);
        }
    }
}
