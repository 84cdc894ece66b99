using Mivoza.Pdf.FlowDocument;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Defines header settings for a flow document.</summary>
	public class PdfFlowDocumentHeader
	{
		/// <summary>
		/// The collection is created in the constructor and has no setter, so Content is never null
		/// for a header.
		/// </summary>
		private PdfFlowContentCollection _content;
		/// <summary>
		/// Margins and extends start at zero and accept any value, including negatives; nothing
		/// here checks them.
		/// </summary>
		private double _topMargin;
		private double _extendLeft;
		private double _extendRight;
		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowDocumentHeader" /> class for specifying header settings for a flow document.</summary>
		public PdfFlowDocumentHeader()
		{
			// Callers add header content to this collection instead of assigning a new one.
			_content = new PdfFlowContentCollection();
		}

		/// <summary>Gets the body content of the header.</summary>
		/// <value>
		/// The header body content.
		/// </value>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>Gets or sets the top margin of the header.</summary>
		/// <value>
		/// The margin between the top of the header and the top edge of the page.
		/// </value>
		public double TopMargin
		{
			get
			{
				return _topMargin;
			}
			set
			{
				_topMargin = value;
			}
		}

		/// <summary>Gets or sets the left extend of the header.</summary>
		/// <value>
		/// The header left extend.
		/// </value>
		/// <remarks><para>
		/// Use this property to specify the distance by which the header will extend past the left margin of the page.
		/// </para></remarks>
		public double ExtendLeft
		{
			get
			{
				return _extendLeft;
			}
			set
			{
				_extendLeft = value;
			}
		}

		/// <summary>Gets or sets the right extend of the header.</summary>
		/// <value>
		/// The header right extend.
		/// </value>
		/// <remarks><para>
		/// Use this property to specify the distance by which the header will extend past the right margin of the page.
		/// </para></remarks>
		public double ExtendRight
		{
			get
			{
				return _extendRight;
			}
			set
			{
				_extendRight = value;
			}
		}
	}
}
