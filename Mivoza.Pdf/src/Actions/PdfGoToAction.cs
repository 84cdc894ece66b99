/*
 * Wraps a go-to action whose /D entry holds its destination, and keeps a typed destination object
 * in step with that entry. The setter writes a named destination's name object or any other
 * destination's array. The dictionary constructor rebuilds the typed object from whatever /D
 * holds.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
	public class PdfGoToAction : PdfAction
	{
		private PdfDestination destination;

		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				// Assigning the same object again writes nothing.
				if (destination != value)
				{
					destination = value;
					if (destination == null)
					{
						base.CosAction[PdfNames.D] = null;
					}
					else if (destination is PdfNamedDestination pdfNamedDestination)
					{
						base.CosAction[PdfNames.D] = pdfNamedDestination.NameObject;
					}
					else
					{
						base.CosAction[PdfNames.D] = destination.DestinationArray;
					}
				}
			}
		}

		public PdfGoToAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.GoTo;
		}

		internal PdfGoToAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			if (dictionary[PdfNames.D] is PdfCosArray pdfCosArray)
			{
				// A number as the first element marks a page given by number; anything else is
				// taken as a direct page reference.
				if (pdfCosArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(pdfCosArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(pdfCosArray);
				}
			}
			else if (dictionary[PdfNames.D] is PdfCosString pdfCosString)
			{
				destination = new PdfNamedDestination();
				(destination as PdfNamedDestination).NameObject = pdfCosString;
			}
		}
	}
}
