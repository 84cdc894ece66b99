/*
 * Builds a set-optional-content-group-state action whose /State array is a flat sequence of state
 * names, each followed by the groups it applies to. Both Add methods append in call order. Each
 * creates the array when it is missing, as it is for a loaded dictionary that has none.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf.Actions
{
	public class PdfSetOptionalContentGroupStateAction : PdfAction
	{
		public PdfSetOptionalContentGroupStateAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.SetOCGState;
			base.CosAction[PdfNames.State] = new PdfCosArray();
		}

		internal PdfSetOptionalContentGroupStateAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		public void AddState(string state)
		{
			if (state != "ON" && state != "OFF" && state != "Toggle")
			{
				throw new ArgumentOutOfRangeException("State can be only 'ON', 'OFF' or 'Toggle' (case sensitive)");
			}
			PdfCosArray pdfCosArray = base.CosAction[PdfNames.State] as PdfCosArray;
			if (pdfCosArray == null)
			{
				pdfCosArray = new PdfCosArray();
				base.CosAction[PdfNames.State] = pdfCosArray;
			}
			pdfCosArray.Add(PdfNames.GetMatchingName("/" + state));
		}

		public void AddOptionalContentGroup(PdfOptionalContentGroup ocg)
		{
			if (ocg == null)
			{
				throw new ArgumentNullException("ocg");
			}
			PdfCosArray pdfCosArray = base.CosAction[PdfNames.State] as PdfCosArray;
			if (pdfCosArray == null)
			{
				pdfCosArray = new PdfCosArray();
				base.CosAction[PdfNames.State] = pdfCosArray;
			}
			// Only an empty array is rejected; for example, AddState("OFF") followed by two groups
			// gives [/OFF g1 g2].
			if (pdfCosArray.Length == 0)
			{
				throw new InvalidOperationException("You must add a state before adding an optional content group.");
			}
			pdfCosArray.Add(ocg.CosDictionary);
		}
	}
}
