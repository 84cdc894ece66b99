using Mivoza.Pdf.FlowDocument;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Defines the headers and footers that appear on a flow document.</summary>
	/// <remarks><para>
	/// There are several headers and footers that can be defined for a flow document:
	/// </para>
	/// <list type="bullet">
	/// <item><description><b>MainFooter</b> is the footer, which appears on all pages that have no other footer assigned.</description></item>
	/// <item><description><b>EvenPagesFooter</b> is the footer, which appears only on pages with an even page number.</description></item>
	/// <item><description><b>FirstPageFooter</b> is the footer, which appears on the first page of the document.</description></item>
	/// <item><description><b>MainHeader</b> is the header, which appears on all pages that have no other header assigned.</description></item>
	/// <item><description><b>EvenPagesHeader</b> is the header, which appears only on pages with an even page number.</description></item>
	/// <item><description><b>FirstPageHeader</b> is the header, which appears on the first page of the document.</description></item>
	/// </list>
	/// <para>
	/// Header properties or footer properties can be left <c>null</c>, which indicates that no header or footer is used for the corresponding pages.
	/// Setting the <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentHeadersFooters.MainHeader" /> property also sets the <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentHeadersFooters.EvenPagesHeader" />
	/// and <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentHeadersFooters.FirstPageHeader" /> properties to the same value; the <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentHeadersFooters.MainFooter" /> property
	/// works the same way for footers. To use a different header or footer on even pages or on the first page, or none at all, set the corresponding property afterwards.
	/// </para></remarks>
	public class PdfFlowDocumentHeadersFooters
	{
		/// <summary>
		/// All six slots start null, which means no header or footer on any page until one is
		/// assigned.
		/// </summary>
		private PdfFlowDocumentHeader mainHeader = null;
		private PdfFlowDocumentHeader evenPagesHeader = null;
		private PdfFlowDocumentHeader firstPageHeader = null;
		private PdfFlowDocumentFooter mainFooter = null;
		private PdfFlowDocumentFooter evenPagesFooter = null;
		private PdfFlowDocumentFooter firstPageFooter = null;
		/// <summary>Gets or sets the header, which is used for all pages of the document.</summary>
		/// <value>
		/// The header, which is used for all document pages.
		/// </value>
		public PdfFlowDocumentHeader MainHeader
		{
			get
			{
				return mainHeader;
			}
			set
			{
				// Writing the main header overwrites the even and first page headers too, so any
				// specific header must be assigned after this one or it is lost.
				mainHeader = value;
				// The same instance is shared, not copied; editing the header through one property
				// changes it for every slot that holds it.
				evenPagesHeader = value;
				firstPageHeader = value;
			}
		}

		/// <summary>Gets or sets the header, which is used on pages with an even page number.</summary>
		/// <value>
		/// The header, which is used for pages with an even page number.
		/// </value>
		/// <remarks><para>
		/// Specify <c>null</c> if no header is used for pages with an even page number.
		/// </para></remarks>
		public PdfFlowDocumentHeader EvenPagesHeader
		{
			get
			{
				return evenPagesHeader;
			}
			set
			{
				evenPagesHeader = value;
			}
		}

		/// <summary>Gets or sets the header, which is used on the first page of the document.</summary>
		/// <value>
		/// The header, which is used on the first page of the document.
		/// </value>
		/// <remarks><para>
		/// Specify <c>null</c> if no header is used on the first page.
		/// </para></remarks>
		public PdfFlowDocumentHeader FirstPageHeader
		{
			get
			{
				return firstPageHeader;
			}
			set
			{
				firstPageHeader = value;
			}
		}

		/// <summary>Gets or sets the footer, which is used for all pages of the document.</summary>
		/// <value>
		/// The footer, which is used for all document pages.
		/// </value>
		public PdfFlowDocumentFooter MainFooter
		{
			get
			{
				return mainFooter;
			}
			set
			{
				// Writing the main footer overwrites the even and first page footers too, so any
				// specific footer must be assigned after this one or it is lost.
				mainFooter = value;
				evenPagesFooter = value;
				firstPageFooter = value;
			}
		}

		/// <summary>Gets or sets the footer, which is used on pages with an even page number.</summary>
		/// <value>
		/// The footer, which is used for pages with an even page number.
		/// </value>
		/// <remarks><para>
		/// Specify <c>null</c> if no footer is used for pages with an even page number.
		/// </para></remarks>
		public PdfFlowDocumentFooter EvenPagesFooter
		{
			get
			{
				return evenPagesFooter;
			}
			set
			{
				evenPagesFooter = value;
			}
		}

		/// <summary>Gets or sets the footer, which is used on the first page of the document.</summary>
		/// <value>
		/// The footer, which is used on the first page of the document.
		/// </value>
		/// <remarks><para>Specify <c>null</c> if no footer is used on the first page.
		/// </para></remarks>
		public PdfFlowDocumentFooter FirstPageFooter
		{
			get
			{
				return firstPageFooter;
			}
			set
			{
				firstPageFooter = value;
			}
		}

		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowDocumentHeadersFooters" /> class.</summary>
		public PdfFlowDocumentHeadersFooters()
		{
		}

		/// <summary>
		/// Picks the header for a page. First page wins over even page; a page that is both uses
		/// the first page header. Null is returned as is and means no header.
		/// </summary>
		internal PdfFlowDocumentHeader GetHeader(bool isFirstPage, bool isEvenPage)
		{
			PdfFlowDocumentHeader main_header = mainHeader;
			if (isFirstPage)
			{
				main_header = firstPageHeader;
			}
			else
			{
				// Only reached for pages other than the first; odd pages keep the main header.
				if (isEvenPage)
				{
					main_header = evenPagesHeader;
				}
			}
			return main_header;
		}

		/// <summary>
		/// Picks the footer for a page with the same precedence as the header lookup: first page,
		/// then even page, then main. Null means no footer.
		/// </summary>
		internal PdfFlowDocumentFooter GetFooter(bool isFirstPage, bool isEvenPage)
		{
			PdfFlowDocumentFooter main_footer = mainFooter;
			if (isFirstPage)
			{
				main_footer = firstPageFooter;
			}
			else
			{
				if (isEvenPage)
				{
					main_footer = evenPagesFooter;
				}
			}
			return main_footer;
		}
	}
}
