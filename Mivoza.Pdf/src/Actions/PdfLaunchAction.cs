/*
 * Wraps a launch action. It stores the file to open both in a /F file specification dictionary and
 * in the /Win dictionary, and stores the parameters only under /Win. Reading prefers /Win, then
 * the file specification, then a plain /F string, so a name written by the setter comes back from
 * /Win.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfLaunchAction : PdfAction
	{
		public string FileName
		{
			get
			{
				string text = "";
				if (base.CosAction[PdfNames.Win] is PdfCosDictionary pdfCosDictionary)
				{
					text = pdfCosDictionary.GetString("/F", "");
				}
				// An empty /Win /F, or a missing /Win dictionary, moves the lookup to /F, which
				// may be a dictionary or a direct string.
				if (text == "")
				{
					PdfCosDictionary pdfCosDictionary2 = base.CosAction[PdfNames.F] as PdfCosDictionary;
					text = ((pdfCosDictionary2 == null) ? base.CosAction.GetString("/F", "") : pdfCosDictionary2.GetString("/F", ""));
				}
				return text;
			}
			set
			{
				// A direct /F string here is replaced by a new file specification dictionary.
				PdfCosDictionary pdfCosDictionary = base.CosAction[PdfNames.F] as PdfCosDictionary;
				if (pdfCosDictionary == null)
				{
					pdfCosDictionary = new PdfCosDictionary();
					pdfCosDictionary[PdfNames.Type] = PdfNames.Filespec;
					base.CosAction[PdfNames.F] = pdfCosDictionary;
				}
				pdfCosDictionary[PdfNames.F] = new PdfCosString(value);
				PdfCosDictionary pdfCosDictionary2 = base.CosAction[PdfNames.Win] as PdfCosDictionary;
				if (pdfCosDictionary2 == null)
				{
					pdfCosDictionary2 = new PdfCosDictionary();
					base.CosAction[PdfNames.Win] = pdfCosDictionary2;
				}
				pdfCosDictionary2[PdfNames.F] = new PdfCosString(value);
			}
		}

		public string Parameters
		{
			get
			{
				// Parameters come only from /Win /P and read as empty when either of them is
				// missing.
				string text = "";
				if (base.CosAction[PdfNames.Win] is PdfCosDictionary pdfCosDictionary)
				{
					text = pdfCosDictionary.GetString("/P", "");
				}
				return text;
			}
			set
			{
				PdfCosDictionary pdfCosDictionary = base.CosAction[PdfNames.Win] as PdfCosDictionary;
				if (pdfCosDictionary == null)
				{
					pdfCosDictionary = new PdfCosDictionary();
					base.CosAction[PdfNames.Win] = pdfCosDictionary;
				}
				pdfCosDictionary[PdfNames.P] = new PdfCosString(value);
			}
		}

		public bool NewWindow
		{
			get
			{
				// An absent /NewWindow reads as false.
				return base.CosAction.GetBool("/NewWindow", defaultValue: false);
			}
			set
			{
				base.CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value);
			}
		}

		public PdfLaunchAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.Launch;
		}

		internal PdfLaunchAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}
	}
}
