using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.FlowDocument;
using System.Collections.Generic;
using Mivoza.Pdf.LogicalStructure;
using System;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Defines settings for table of contents that is generated for the document.</summary>
	/// <remarks><para>
	/// These settings can be specified to configure the appearance and behavior of the table of contents, which is generated for
	/// a flow document. The PDF document always contains a table of contents in the form of bookmarks (document outline).
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.GenerateDocumentOutline" /> property of the settings object can be used to indicate whether outline entries should be generated and the
	/// <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.MaxHeadingLevelForDocumentOutline" /> property can be used to limit the heading level of the entries. If necessary, a visual table of contents is also
	/// generated as a regular document page and the <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.GenerateContentsPage" /> property of the TOC settings can be used to indicate if the visual
	/// table of contents page may be generated. The table of contents is generated for all heading levels for which
	/// the content has headings. However, the <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.MaxHeadingLevelForContentsPage" /> property can be used to limit the contents page
	/// to only the specified or higher (numerically lower) heading levels.
	/// </para>
	/// <para>
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsPagePosition" /> property can be used to specify the position (zero-based) of the contents page in the document sequence.
	/// Negative values indicate an offset from the end. In other words,
	/// a value of <c>0</c> (the default) indicates that the contents page should appear as the first page. A value of <c>-1</c> indicates that the contents page should
	/// appear as the last page of the document. Positive values that exceed the document length are clipped to be equal to the document length, which will cause the visual table of contents to appear
	/// as the last page.
	/// </para>
	/// <para>
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsPageNumbers" /> property can be used to override the default visual page numbers, which may also be displayed in the table of contents.
	/// The dictionary maps logical page objects to the strings to display as the page numbers. This property can be used to display
	/// visual page numbers that are different from the actual page numbers. For example, the cover page could be page number zero, but
	/// it could be displayed as "iii" page number. The page number override dictionary can also be used to suppress page numbers for specific
	/// pages. This is done by mapping the corresponding pages to an empty string. The default is not to use page number overrides, which causes the
	/// visual page numbers to be the same as in the physical document sequence.
	/// </para>
	/// <para>
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsTextFont" /> property can be used to specify the font to use when drawing text entries in the table of contents. By default,
	/// 10 point Helvetica is used. The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsTextColor" /> property can be used to specify the color to use when drawing the text entries. By default,
	/// black is used.
	/// </para>
	/// <para>
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsHeadingIndent" /> property can be used to specify the amount by which each heading level should be indented. When the value is set to zero
	/// (the default), heading levels are not indented. The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsEntryFiller" /> property can be used to specify the
	/// character to use as filler between number entries and the actual entry text. If the value is zero (the default), no filler text is used. Otherwise, the repeated filler
	/// text appears between the end of each entry and its page number.
	/// </para>
	/// <para>
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsEntrySpacingBefore" /> property can be used to specify an additional amount of vertical space to be inserted in front of each entry
	/// (0.0 points is the default). The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsEntrySpacingAfter" /> property can be used to specify an additional amount of vertical space to be inserted after
	/// each entry without resorting to empty lines (3.0 points is the default).
	/// </para>
	/// <para>
	/// The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ContentsTitle" /> property can be used to specify the title for the contents page. By default, this value is <c>null</c>, which indicates that no
	/// heading is rendered for the contents page. The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings.ParentStructureElementForTableOfContents" /> property can be used to specify the parent logical structure element
	/// for the generated table of contents.
	/// </para></remarks>
	public class PdfFlowDocumentTOCSettings
	{
		/// <summary>
		/// Outline is on and the contents page is off by default; both heading limits start at 0.
		/// </summary>
		private bool _generateDocumentOutline;
		private uint _maxHeadingLevelForDocumentOutline;
		private bool _generateContentsPage;
		private uint _maxHeadingLevelForContentsPage;
		/// <summary>
		/// Zero based; negative values count from the end, so -1 puts the contents page last.
		/// </summary>
		private int _contentsPagePosition;
		/// <summary>
		/// Left null by default, which means no page number overrides. An empty string value hides
		/// the number for that page.
		/// </summary>
		private Dictionary<PdfPage, string> _contentsPageNumbers;
		private PdfFont _contentsTextFont;
		private PdfBrush _contentsTextColor;
		private double _contentsHeadingIndent;
		/// <summary>
		/// The null character means no filler between the entry text and its page number.
		/// </summary>
		private char _contentsEntryFiller;
		private double _contentsEntrySpacingBefore;
		private double _contentsEntrySpacingAfter;
		/// <summary>
		/// Null by default, which renders no heading on the contents page.
		/// </summary>
		private PdfFlowContent _contentsTitle;
		private PdfStructureElement _parentStructureElementForTableOfContents;
		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowDocumentTOCSettings" /> class.</summary>
		public PdfFlowDocumentTOCSettings()
		{
			_generateDocumentOutline = true;
			_maxHeadingLevelForDocumentOutline = 0;
			_generateContentsPage = false;
			_maxHeadingLevelForContentsPage = 0;
			// Default entry text is 10 point Helvetica in black.
			_contentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			_contentsTextColor = new PdfBrush(PdfRgbColor.Black);
			_contentsHeadingIndent = 0.0;
			_contentsEntryFiller = (char)0;
			// Entries get 3 points of space after and none before by default.
			_contentsEntrySpacingAfter = 3;
			_contentsEntrySpacingBefore = 0;
		}

		/// <summary>Gets or sets a value indicating whether to generate document outline.</summary>
		/// <value>
		///   <c>true</c> to generate document outline; otherwise, <c>false</c>.
		/// </value>
		public bool GenerateDocumentOutline
		{
			get
			{
				return _generateDocumentOutline;
			}
			set
			{
				_generateDocumentOutline = value;
			}
		}

		/// <summary>Gets or sets the maximum heading level for document outline.</summary>
		/// <value>
		/// The maximum heading level for document outline.
		/// </value>
		public uint MaxHeadingLevelForDocumentOutline
		{
			get
			{
				return _maxHeadingLevelForDocumentOutline;
			}
			set
			{
				_maxHeadingLevelForDocumentOutline = value;
			}
		}

		/// <summary>Gets or sets a value indicating whether to generate contents page.</summary>
		/// <value>
		///   <c>true</c> to generate contents page; otherwise, <c>false</c>.
		/// </value>
		public bool GenerateContentsPage
		{
			get
			{
				return _generateContentsPage;
			}
			set
			{
				_generateContentsPage = value;
			}
		}

		/// <summary>Gets or sets the maximum heading level for contents page.</summary>
		/// <value>
		/// The maximum heading level for contents page.
		/// </value>
		public uint MaxHeadingLevelForContentsPage
		{
			get
			{
				return _maxHeadingLevelForContentsPage;
			}
			set
			{
				_maxHeadingLevelForContentsPage = value;
			}
		}

		/// <summary>Gets or sets the position of the contents page in the page sequence.</summary>
		/// <value>
		/// The contents page position.
		/// </value>
		public int ContentsPagePosition
		{
			get
			{
				return _contentsPagePosition;
			}
			set
			{
				_contentsPagePosition = value;
			}
		}

		/// <summary>Gets or sets the page numbers to use for specific document pages (used for generating contents).</summary>
		/// <value>
		/// The contents page numbers, which maps logical document pages to visual page numbers.
		/// </value>
		public Dictionary<PdfPage, string> ContentsPageNumbers
		{
			get
			{
				return _contentsPageNumbers;
			}
			set
			{
				_contentsPageNumbers = value;
			}
		}

		/// <summary>Gets or sets the font to use for text drawing in the contents.</summary>
		/// <value>
		/// The contents text font.
		/// </value>
		public PdfFont ContentsTextFont
		{
			get
			{
				return _contentsTextFont;
			}
			set
			{
				_contentsTextFont = value;
			}
		}

		/// <summary>Gets or sets the brush to use for text drawing in the contents.</summary>
		/// <value>
		/// The contents text color.
		/// </value>
		public PdfBrush ContentsTextColor
		{
			get
			{
				return _contentsTextColor;
			}
			set
			{
				_contentsTextColor = value;
			}
		}

		/// <summary>Gets or sets the contents heading indentation.</summary>
		/// <value>
		/// The contents heading indent.
		/// </value>
		public double ContentsHeadingIndent
		{
			get
			{
				return _contentsHeadingIndent;
			}
			set
			{
				// Negative indents are rejected; zero disables per level indentation. The other
				// spacing setters here do no such check.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("HeadingIndent");
				}
				_contentsHeadingIndent = value;
			}
		}

		/// <summary>Gets or sets the contents entry filler.</summary>
		/// <value>
		/// The contents entry filler character.
		/// </value>
		public char ContentsEntryFiller
		{
			get
			{
				return _contentsEntryFiller;
			}
			set
			{
				_contentsEntryFiller = value;
			}
		}

		/// <summary>Gets or sets the contents entry spacing before.</summary>
		/// <value>
		/// The contents entry spacing before.
		/// </value>
		public double ContentsEntrySpacingBefore
		{
			get
			{
				return _contentsEntrySpacingBefore;
			}
			set
			{
				_contentsEntrySpacingBefore = value;
			}
		}

		/// <summary>Gets or sets the contents entry spacing after.</summary>
		/// <value>
		/// The contents entry spacing after.
		/// </value>
		public double ContentsEntrySpacingAfter
		{
			get
			{
				return _contentsEntrySpacingAfter;
			}
			set
			{
				_contentsEntrySpacingAfter = value;
			}
		}

		/// <summary>Gets or sets the contents title.</summary>
		/// <value>
		/// The contents title.
		/// </value>
		public PdfFlowContent ContentsTitle
		{
			get
			{
				return _contentsTitle;
			}
			set
			{
				_contentsTitle = value;
			}
		}

		/// <summary>Gets or sets the parent structure element for table of contents.</summary>
		/// <value>
		/// The parent structure element for table of contents.
		/// </value>
		public PdfStructureElement ParentStructureElementForTableOfContents
		{
			get
			{
				return _parentStructureElementForTableOfContents;
			}
			set
			{
				_parentStructureElementForTableOfContents = value;
			}
		}
	}
}
