using Mivoza.Pdf.FlowDocument;
using System;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Provides information about the page event.</summary>
	public class PdfFlowPageEventArgs : EventArgs
	{
		/// <summary>
		/// The page is set once at construction and exposed read only.
		/// </summary>
		private PdfPage _page;
		internal PdfFlowPageEventArgs(PdfPage page)
		{
			_page = page;
		}

		/// <summary>Gets the page object.</summary>
		/// <value>
		/// The page object.
		/// </value>
		public PdfPage Page
		{
			get
			{
				return _page;
			}
		}
	}
}
