using Mivoza.Pdf.FlowDocument;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Defines footer settings for a flow document.</summary>
	public class PdfFlowDocumentFooter
	{
		/// <summary>
		/// The collection is created in the constructor and has no setter, so Content is never null
		/// for a footer.
		/// </summary>
		private PdfFlowContentCollection _content;
		/// <summary>
		/// Margins and extends start at zero and accept any value, including negatives; nothing
		/// here checks them.
		/// </summary>
		private double _bottomMargin;
		private double _extendLeft;
		private double _extendRight;
		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowDocumentFooter" /> class for specifying footer settings for a flow document.</summary>
		public PdfFlowDocumentFooter()
		{
			// Callers add footer content to this collection instead of assigning a new one.
			_content = new PdfFlowContentCollection();
		}

		/// <summary>Gets the body content of the footer.</summary>
		/// <value>
		/// The footer body content.
		/// </value>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>Gets or sets the bottom margin of the footer.</summary>
		/// <value>
		/// The margin between the bottom of the footer and the bottom edge of the page.
		/// </value>
		public double BottomMargin
		{
			get
			{
				return _bottomMargin;
			}
			set
			{
				_bottomMargin = value;
			}
		}

		/// <summary>Gets or sets the left extend of the footer.</summary>
		/// <value>
		/// The footer left extend.
		/// </value>
		/// <remarks><para>
		/// Use this property to specify the distance by which the footer will extend past the left margin of the page.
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

		/// <summary>Gets or sets the right extend of the footer.</summary>
		/// <value>
		/// The footer right extend.
		/// </value>
		/// <remarks><para>
		/// Use this property to specify the distance by which the footer will extend past the right margin of the page.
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
