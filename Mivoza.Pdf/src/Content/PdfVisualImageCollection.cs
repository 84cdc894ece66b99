/*
 * Presents a list of images as a read-only collection. Only code in this assembly can create one,
 * through the internal constructor that hands the list to the base class.
 */
#region Using directives

using System.Collections.Generic;

#endregion

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Defines a read-only collection of images.
	/// </summary>
	public class PdfVisualImageCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfVisualImage>
	{
		#region Methods

		#region Constructors


		internal PdfVisualImageCollection(System.Collections.Generic.IList<PdfVisualImage> items)
			: base(items)
		{
		}

		#endregion

		#endregion
	}
}
