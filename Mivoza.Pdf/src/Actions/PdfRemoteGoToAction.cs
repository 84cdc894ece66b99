/*
 * Wraps a remote go-to action that points into another file, keeping the target file in a /F file
 * specification and the destination in /D. A destination is either a page-number array set through
 * Destination or, for a loaded action with a string /D, a name kept only in NamedDestination. This
 * class never writes that name back.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
	public class PdfRemoteGoToAction : PdfAction
	{
		private string namedDestination;

		private PdfPageNumberDestination destination;

		internal string NamedDestination => namedDestination;

		public PdfPageNumberDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if (destination != value)
				{
					destination = value;
					if (destination == null)
					{
						base.CosAction[PdfNames.D] = null;
					}
					else
					{
						base.CosAction[PdfNames.D] = destination.DestinationArray;
					}
				}
			}
		}

		public string FileName
		{
			get
			{
				if (base.CosAction[PdfNames.F] is PdfCosDictionary pdfCosDictionary)
				{
					// Inside a file specification, /UF is preferred and /F is the fallback.
					string keyValueAsString = pdfCosDictionary.GetKeyValueAsString(PdfNames.UF, "");
					if (keyValueAsString == "")
					{
						return pdfCosDictionary.GetKeyValueAsString(PdfNames.F, "");
					}
					return keyValueAsString;
				}
				// Without a file specification dictionary, a direct /F string is read, with a
				// direct /UF string as the fallback.
				string directName = base.CosAction.GetKeyValueAsString(PdfNames.F, "");
				return directName == "" ? base.CosAction.GetKeyValueAsString(PdfNames.UF, "") : directName;
			}
			set
			{
				PdfCosDictionary pdfCosDictionary = base.CosAction[PdfNames.F] as PdfCosDictionary;
				if (pdfCosDictionary == null)
				{
					pdfCosDictionary = new PdfCosDictionary();
					pdfCosDictionary[PdfNames.Type] = PdfNames.Filespec;
					base.CosAction[PdfNames.F] = pdfCosDictionary;
				}
				// Both entries get the same value, so either lookup in the getter finds it.
				pdfCosDictionary[PdfNames.F] = new PdfCosString(value);
				pdfCosDictionary[PdfNames.UF] = new PdfCosString(value);
			}
		}

		public bool NewWindow
		{
			get
			{
				return base.CosAction.GetBool("/NewWindow", defaultValue: false);
			}
			set
			{
				base.CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value);
			}
		}

		public PdfRemoteGoToAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.GoToR;
		}

		internal PdfRemoteGoToAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			if (dictionary[PdfNames.D] is PdfCosArray pdfCosArray)
			{
				// Every array is read as a page-number destination, whatever its first element;
				// returning here skips the string check.
				destination = new PdfPageNumberDestination(pdfCosArray);
				return;
			}
			if (dictionary[PdfNames.D] is PdfCosString pdfCosString)
			{
				namedDestination = pdfCosString.Value;
			}
		}
	}
}
