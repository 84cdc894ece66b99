/*
 * Wraps a go-to-3D-view action dictionary, keeping its /S entry set and exposing the view it
 * selects and the 3D annotation it targets. View, ViewIndex and ViewName all read and write the
 * same /V entry, so setting any one of them replaces what the others stored. View and
 * TargetAnnotation keep a cached object next to the dictionary entry. The dictionary constructor
 * leaves those caches empty, so both read null for a loaded action until they are set.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfGoTo3DViewAction : PdfAction
	{
		private Pdf3DView view;

		private Pdf3DAnnotation targetAnnotation;

		public Pdf3DView View
		{
			get
			{
				return view;
			}
			set
			{
				view = value;
				if (value != null)
				{
					base.CosAction[PdfNames.V] = value.CosDictionary;
				}
				else
				{
					base.CosAction[PdfNames.V] = null;
				}
			}
		}

		public int ViewIndex
		{
			get
			{
				// Falls back to -1, the same value the setter treats as clearing /V.
				return base.CosAction.GetInt("/V", -1);
			}
			set
			{
				if (value >= 0)
				{
					base.CosAction[PdfNames.V] = new PdfCosNumber(value);
				}
				else
				{
					base.CosAction[PdfNames.V] = null;
				}
			}
		}

		public string ViewName
		{
			get
			{
				return base.CosAction.GetString("/V", "");
			}
			set
			{
				if (value != null)
				{
					// These five designators are stored as name objects; any other text, such as
					// "Front", is stored as a string.
					if (value == "/F" || value == "/L" || value == "/N" || value == "/P" || value == "/D")
					{
						base.CosAction[PdfNames.V] = new PdfCosName(value);
					}
					else
					{
						base.CosAction[PdfNames.V] = new PdfCosString(value);
					}
				}
				else
				{
					base.CosAction[PdfNames.V] = null;
				}
			}
		}

		public Pdf3DAnnotation TargetAnnotation
		{
			get
			{
				return targetAnnotation;
			}
			set
			{
				targetAnnotation = value;
				if (targetAnnotation != null)
				{
					base.CosAction[PdfNames.TA] = targetAnnotation.AnnotationDictionary;
				}
				else
				{
					base.CosAction[PdfNames.TA] = null;
				}
			}
		}

		public PdfGoTo3DViewAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.GoTo3DView;
		}

		internal PdfGoTo3DViewAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}
	}
}
