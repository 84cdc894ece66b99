namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Provides the defaults that are applied when creating a flow document.</summary>
	/// <remarks><para>
	/// When a flow document is generated, the flow document settings are retrieved from the <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowDocumentDefaults" />.
	/// The defaults can be modified to change the default settings for the document.
	/// </para></remarks>
	public class PdfFlowDocumentDefaults
	{
		/// <summary>
		/// Created once in the constructor and exposed without a setter, so callers change page
		/// settings by mutating this instance rather than replacing it.
		/// </summary>
		private PdfFlowPageDefaults pageDefaults;
		/// <summary>
		/// Defaults to false, so no tagging is generated unless a caller opts in.
		/// </summary>
		private bool enableAutomaticTagging;
		/// <summary>Creates a new instance of the <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowDocumentDefaults" /> class for specifying flow document defaults.</summary>
		public PdfFlowDocumentDefaults()
		{
			// Uses the parameterless page defaults, which give a 612 by 792 point page with 36
			// point margins on every side.
			pageDefaults = new PdfFlowPageDefaults();
		}

		/// <summary>Gets the page defaults.</summary>
		/// <value>
		/// The page defaults.
		/// </value>
		/// <remarks><para>
		/// The page dimensions, margins and other page settings.
		/// </para></remarks>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return pageDefaults;
			}
		}

		/// <summary>Gets or sets a value indicating whether to automatically generate marked content sequences and logical structure tags for pages of the flow document.</summary>
		/// <value>
		///   <c>true</c> if automatic tagging is enabled; otherwise, <c>false</c>.
		/// </value>
		/// <remarks><para>
		/// When this property is set to <c>true</c>, marked content sequences and logical structure elements that correspond to the visual representation of the flow document elements are automatically generated.
		/// Automatic tagging enables screen readers to automatically skip decorative graphical elements which don't convey important information. Using the logical structure tree also enables screen readers
		/// to accurately recognize and convey the role of each element, which would not be possible with visual representation only. (For example, a title is visually significant and handled accordingly. However,
		/// a screen reader would interpret the type of a text paragraph that is displayed in a large font as a paragraph instead of a title.) In addition, a logical structure tree provides information
		/// about the content if it is converted to another document format (such as HTML) so that the elements are still accessible.</para>
		/// </remarks>
		public bool EnableAutomaticTagging
		{
			get
			{
				return enableAutomaticTagging;
			}
			set
			{
				enableAutomaticTagging = value;
			}
		}
	}
}
