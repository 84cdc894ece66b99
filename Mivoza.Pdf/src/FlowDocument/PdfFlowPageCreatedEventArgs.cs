using Mivoza.Pdf.FlowDocument;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Provides information about the page creation event.</summary>
	public class PdfFlowPageCreatedEventArgs : PdfFlowPageEventArgs
	{
		/// <summary>
		/// The page defaults passed in are stored as is, with no copy; changes made through this
		/// property reach that same instance.
		/// </summary>
		private PdfFlowPageDefaults pageDefaults;
		internal PdfFlowPageCreatedEventArgs(PdfPage page, PdfFlowPageDefaults pageDefaults) : base(page)
		{
			this.pageDefaults = pageDefaults;
		}

		/// <summary>Gets the page defaults.</summary>
		/// <value>
		/// The page defaults.
		/// </value>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return pageDefaults;
			}
		}
	}
}
