using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// This class represents pattern color space
	/// </summary>
	public class PdfPatternColorSpace : PdfColorSpace
	{

		private PdfPattern pattern;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pattern">pattern color object</param>
		public PdfPatternColorSpace(PdfPattern pattern)
			: base(new PdfCosArray())
		{
			// Kept only so the Pattern property can return it; the array below does not hold it.
			this.pattern = pattern;

			this.type = PdfColorSpaceType.Pattern;

			// Patterns need the SCN and scn operators, which take a pattern name and not just
			// numbers.
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";

            // The array reads Pattern then DeviceRGB, so the pattern space has DeviceRGB as its
            // underlying space, with the pattern name following any color components.
            this.CosArray.Add(PdfNames.Pattern);
            this.CosArray.Add(PdfNames.DeviceRGB);
        }

		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="colorSpaceArray">The color space data array.</param>
		internal PdfPatternColorSpace(PdfCosArray colorSpaceArray) : base(colorSpaceArray)
		{
			// Used when the array already exists; the names are not added again, and the pattern
			// field stays null.
			this.type = PdfColorSpaceType.Pattern;

			this.strokeOperator = "SCN";
			this.fillOperator = "scn";
		}


        /// <summary>
        /// Gets color space data array.
        /// </summary>
        internal PdfCosArray CosArray
        {
            get
            {
                // Yields null when the stored data is not an array.
                return this.CosColorSpace as PdfCosArray;
            }
        }


		/// <summary>
		/// Property allows to get pattern
		/// </summary>
		public PdfPattern Pattern
		{
			get
			{
				return pattern;
			}
		}


		/// <summary>
		/// Creates Pattern color.
		/// </summary>
		/// <param name="values">Not for public use.</param>
		/// <returns>PdfPatternColor object</returns>
		internal override PdfColor CreateColor(double[] values)
		{
			// The values are ignored, since a pattern color takes its look from the pattern in
			// this space.
			return new PdfPatternColor(this);
		}
	}
}
