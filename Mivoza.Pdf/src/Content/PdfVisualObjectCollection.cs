/*
 * Read-only list of visual objects. Only the library can create one, through the internal
 * constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public class PdfVisualObjectCollection : ReadOnlyCollection<PdfVisualObject>
	{
		internal PdfVisualObjectCollection( IList<PdfVisualObject> objects ) : base( objects )
		{
		}
	}
}
