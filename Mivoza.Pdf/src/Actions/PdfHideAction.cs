/*
 * Wraps a hide action, exposing the name of its target field under /T and its /H flag.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfHideAction : PdfAction
	{
		public string FieldName
		{
			get
			{
				return base.CosAction.GetString("/T", "");
			}
			set
			{
				base.CosAction[PdfNames.T] = new PdfCosString(value);
			}
		}

		public bool Hide
		{
			get
			{
				// When /H is absent, the action reads as hiding.
				return base.CosAction.GetBool("/H", defaultValue: true);
			}
			set
			{
				base.CosAction[PdfNames.H] = new PdfCosBoolean(value);
			}
		}

		public PdfHideAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.Hide;
		}

		internal PdfHideAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}
	}
}
