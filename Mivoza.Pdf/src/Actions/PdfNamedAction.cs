/*
 * Wraps a named action and maps its /N name to a PdfActionName value and back.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfNamedAction : PdfAction
	{
		public PdfActionName NamedAction
		{
			get
			{
				// Only five names are recognised; any other value, or a missing /N, reads as
				// FirstPage.
				PdfActionName result = PdfActionName.FirstPage;
				string text = base.CosAction.GetString("/N", "");
				if (text == "/FirstPage")
				{
					result = PdfActionName.FirstPage;
				}
				else if (text == "/LastPage")
				{
					result = PdfActionName.LastPage;
				}
				else if (text == "/NextPage")
				{
					result = PdfActionName.NextPage;
				}
				else if (text == "/PrevPage")
				{
					result = PdfActionName.PrevPage;
				}
				else if (text == "/Print")
				{
					result = PdfActionName.Print;
				}
				return result;
			}
			set
			{
				// The member's name, prefixed with a slash, becomes the /N name, so NextPage is
				// written as /NextPage.
				base.CosAction[PdfNames.N] = PdfNames.GetMatchingName("/" + value);
			}
		}

		public PdfNamedAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.Named;
			NamedAction = PdfActionName.NextPage;
		}

		internal PdfNamedAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}
	}
}
