/*
 * Wraps a reset-form action. The Fields list mirrors the /Fields array of field names, and
 * ResetFields maps bit 1 of /Flags. The setter copies the list into the array at the moment of
 * assignment, so later edits to the same list reach the dictionary only after it is assigned
 * again.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfResetFormAction : PdfAction
	{
		protected List<string> fields;

		public List<string> Fields
		{
			get
			{
				return fields;
			}
			set
			{
				if (value == null)
				{
					base.CosAction[PdfNames.Fields] = null;
				}
				else
				{
					fields = value;
					PdfCosArray pdfCosArray = base.CosAction[PdfNames.Fields] as PdfCosArray;
					if (pdfCosArray == null)
					{
						pdfCosArray = new PdfCosArray();
						base.CosAction[PdfNames.Fields] = pdfCosArray;
					}
					pdfCosArray.Clear();
					int num = 0;
					while (num < fields.Count)
					{
						PdfCosString item = new PdfCosString(fields[num]);
						pdfCosArray.Add(item);
						num++;
					}
				}
			}
		}

		public bool ResetFields
		{
			get
			{
				// A set bit reads as false; for example, /Flags 1 reads as false and an absent
				// /Flags reads as true.
				return (base.CosAction.GetInt("/Flags", 0) & 1) != 1;
			}
			set
			{
				// The whole /Flags value is replaced, so any other bits are dropped.
				int num = (value ? 0 : 1);
				base.CosAction[PdfNames.Flags] = new PdfCosNumber(num);
			}
		}

		public PdfResetFormAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.ResetForm;
			fields = new List<string>();
		}

		internal PdfResetFormAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			fields = new List<string>();
			PdfCosArray pdfCosArray = dictionary.GetArray("/Fields", null);
			if (pdfCosArray != null)
			{
				int num = 0;
				while (num < pdfCosArray.Length)
				{
					// Entries that are not strings are skipped, so [(a) 5 (b)] loads as a, b.
					if (pdfCosArray.GetElement(num) is PdfCosString pdfCosString)
					{
						fields.Add(pdfCosString.Value);
					}
					num++;
				}
			}
		}
	}
}
