/*
 * Wraps a PDF rendition action dictionary, keeping the Rendition object and its /R entry in step
 * and exposing /AN and /OP as typed properties. The parameterless constructor builds a new
 * dictionary with type, subtype, rendition and operation set. The other constructor wraps an
 * existing dictionary.
 */
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class RenditionAction : PdfAction
	{
		protected Rendition rendition;

		internal Rendition Rendition
		{
			get
			{
				return rendition;
			}
			set
			{
				rendition = value;
				// Setting null clears /R, so the dictionary never keeps a rendition that the field
				// no longer holds.
				if (rendition != null)
				{
					base.CosAction[PdfNames.R] = rendition.CosDictionary;
				}
				else
				{
					base.CosAction[PdfNames.R] = null;
				}
			}
		}

		internal PdfScreenAnnotation Annotation
		{
			set
			{
				base.CosAction[PdfNames.AN] = value.AnnotationDictionary;
			}
		}

		internal int Operation
		{
			get
			{
				// A missing /OP reads as 0.
				return base.CosAction.GetInt("/OP", 0);
			}
			set
			{
				base.CosAction[PdfNames.OP] = new PdfCosNumber(value);
			}
		}

		internal RenditionAction()
			: this(new PdfCosDictionaryContainer())
		{
			base.CosAction[PdfNames.Type] = PdfNames.Action;
			base.CosAction[PdfNames.S] = PdfNames.Rendition;
			// A new action starts with a fresh Rendition under /R and operation 0.
			Rendition = new Rendition();
			Operation = 0;
			base.CosAction[PdfNames.Next] = null;
		}

		internal RenditionAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			// /R is wrapped only when it is a dictionary container; otherwise Rendition stays
			// null.
			if (dictionary[PdfNames.R] is PdfCosDictionaryContainer address2)
			{
				rendition = new Rendition(address2);
			}
		}
	}
}
