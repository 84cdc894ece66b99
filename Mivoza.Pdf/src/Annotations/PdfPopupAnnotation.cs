using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfPopupAnnotation : PdfAnnotation
	{
		#region Members

		private PdfAnnotation valuesHeader;

		#endregion // Members

		#region Constructors

		public PdfPopupAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Popup;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(0, 0, 20, 20);
			annotationType = PdfAnnotationType.Popup;
		}

		internal PdfPopupAnnotation(PdfCosDictionary address) : base(address)
		{
			annotationType = PdfAnnotationType.Popup;
		}

		#endregion // Constructors

		#region Properties

		public PdfAnnotation Parent
		{
			get
			{
				return valuesHeader;
			}
			set
			{
				// Detach from the previous parent first, so an old parent does not keep pointing
				// at this popup.
				if (valuesHeader != null)
				{
					valuesHeader.Popup = null;
				}
				valuesHeader = value;
				if (valuesHeader != null)
				{
					// Keeps the link two-way by making the new parent reference this popup.
					valuesHeader.Popup = this;
				}
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Clears both the stored parent entry and the in-memory parent without touching the
		/// parent's popup reference.
		/// </summary>
		internal void OrderDialog()
		{
			AnnotationDictionary[PdfNames.Parent] = null;
			valuesHeader = null;
		}

		internal void FormatAddin(PdfAnnotation address)
		{
			// Writes the parent's dictionary as the Parent entry, so the address must not be null.
			AnnotationDictionary[PdfNames.Parent] = address.AnnotationDictionary;
			valuesHeader = address;
		}

		#endregion // Methods
	}
}
