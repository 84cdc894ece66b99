/*
 * Popup annotation tied to a parent annotation. The Parent property keeps both sides linked by
 * clearing the old parent's Popup and setting the new one's. SetParent and ClearParent write or
 * remove the Parent entry in the dictionary and set the field.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfPopupAnnotation : PdfAnnotation
	{
		#region Members

		private PdfAnnotation parent;

		#endregion // Members

		#region Constructors

		public PdfPopupAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Popup;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(0, 0, 20, 20);
			annotationType = PdfAnnotationType.Popup;
		}

		internal PdfPopupAnnotation(PdfCosDictionary dictionary) : base(dictionary)
		{
			annotationType = PdfAnnotationType.Popup;
		}

		#endregion // Constructors

		#region Properties

		public PdfAnnotation Parent
		{
			get
			{
				return parent;
			}
			set
			{
				// This setter writes no Parent entry itself; it only detaches the previous
				// parent's Popup and attaches the new one.
				if (parent != null)
				{
					parent.Popup = null;
				}
				parent = value;
				if (parent != null)
				{
					parent.Popup = this;
				}
			}
		}

		#endregion // Properties

		#region Methods

		internal void ClearParent()
		{
			// Clears only this side; the former parent's Popup is left as it was.
			AnnotationDictionary[PdfNames.Parent] = null;
			parent = null;
		}

		internal void SetParent(PdfAnnotation parentAnnotation)
		{
			// Writes the parent's dictionary as the Parent entry, so the parentAnnotation must not be null.
			AnnotationDictionary[PdfNames.Parent] = parentAnnotation.AnnotationDictionary;
			parent = parentAnnotation;
		}

		#endregion // Methods
	}
}
