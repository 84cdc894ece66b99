/*
 * Lays out flowing content onto fixed-size pages. Each piece of content is measured against the
 * space left below a vertical cursor, drawn, and carried onto a fresh page when it does not fit,
 * and all pages live in an inner fixed-layout document that does the saving. Creating a page draws
 * its headers and footers, while completing a page fires an event and compresses the page
 * graphics. Headings are recorded as they are added, so an outline and a contents page can be
 * generated from them later. The cursor, current page and current page defaults are shared state,
 * so the contents-page generator saves and restores them around its own layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Derives from PdfDocument but keeps its pages in a wrapped fixed document; most
	/// document-level properties below read and write that inner document directly.
	/// </summary>
	public class PdfFlowDocument : PdfDocument
	{
		/// <summary>
		/// Receives every page and named destination; Save writes it and GetFixedDocument hands it
		/// out.
		/// </summary>
		private PdfFixedDocument _pdfFixedDocument;

		/// <summary>
		/// Structure element that tagged body content is attached under; the constructor sets it to
		/// a Part element when tagging is on, and it stays null otherwise.
		/// </summary>
		private PdfStructureElement _parentStructureElementForContent;

		private PdfFlowDocumentDefaults _documentDefaults;
		/// <summary>
		/// Replaced by a new object built from the document's page defaults at every new page; the
		/// margins read here drive layout on the current page.
		/// </summary>
		private PdfFlowPageDefaults _currentPageDefaults;

		private PdfPage _page;
		/// <summary>
		/// Set once the current page has been completed, so Save, CloseCurrentPage and StartNewPage
		/// do not complete it a second time.
		/// </summary>
		private bool _flowCompleted;
		/// <summary>
		/// Vertical cursor measured down from the top of the page: it starts at the top margin and
		/// grows by the height of each piece drawn.
		/// </summary>
		private double _y;

		/// <summary>
		/// Headings in the order they were added; parent lookup, automatic numbering, the outline
		/// and the contents page all read this list.
		/// </summary>
		private List<PdfFlowHeadingContent> _flowHeadings;

		private EventHandler<PdfFlowPageCreatedEventArgs> _pageCreated;
		private EventHandler<PdfFlowPageEventArgs> _pageCompleted;
		private EventHandler<PdfFlowContentDrawEventArgs> _beforeContentDraw;
		private EventHandler<PdfFlowContentDrawEventArgs> _afterContentDraw;

		private PdfFlowDocumentHeadersFooters _flowDocumentHeadersFooters;

		#region Constructors

		public PdfFlowDocument()
			: this(new PdfFlowDocumentDefaults()) { }

		public PdfFlowDocument(PdfFlowDocumentDefaults documentDefaults)
		{
			if (documentDefaults == null)
				throw new ArgumentNullException("documentDefaults cannot be null");

			_documentDefaults = documentDefaults;

			_pdfFixedDocument = new PdfFixedDocument();

			// Builds a Document element with a single Part child and marks the PDF as tagged;
			// content added later is attached under the Part.
			if (documentDefaults.EnableAutomaticTagging)
			{
				PdfMarkInformation pdfMarkInformation = new PdfMarkInformation();
				pdfMarkInformation.IsTaggedPdf = true;
				_pdfFixedDocument.MarkInformation = pdfMarkInformation;

				PdfStructureTree pdfStructureTree = new PdfStructureTree();
				pdfStructureTree.StructureElements = new PdfStructureElement("Document");
				PdfStructureElement structureElement = pdfStructureTree.StructureElements as PdfStructureElement;
				_parentStructureElementForContent = new PdfStructureElement("Part");
				structureElement.Children = _parentStructureElementForContent;
				_pdfFixedDocument.StructureTree = pdfStructureTree;
			}

			_currentPageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);
			_flowHeadings = new List<PdfFlowHeadingContent>();

			_flowDocumentHeadersFooters = new PdfFlowDocumentHeadersFooters();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Lets callers choose where tagged content is attached; null is rejected.
		/// </summary>
		public PdfStructureElement ParentStructureElementForContent
		{
			get
			{
				return this._parentStructureElementForContent;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("ParentStructureElementForContent");

				this._parentStructureElementForContent = value;
			}
		}

		/// <summary>
		/// Width between the left and right margins of the current page, for example 468 for a
		/// 612-wide page with 72 on each side; it needs a current page to exist.
		/// </summary>
		double AvailableWidth
		{
			get
			{
				return _page.Width - _currentPageDefaults.Margins.Left - _currentPageDefaults.Margins.Right;
			}
		}

		/// <summary>
		/// Distance from the cursor down to the bottom margin; it reaches zero or below once the
		/// cursor passes the margin, which AddContent treats as a full page.
		/// </summary>
		double AvailableHeight
		{
			get
			{
				return _page.Height - _y - _currentPageDefaults.Margins.Bottom;
			}
		}

		#endregion Properties

		#region Public events

		/// <summary>
		/// Events are kept in explicit delegate fields so the layout code can test for subscribers
		/// before building event arguments.
		/// </summary>
		public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated
		{
			add
			{
				this._pageCreated += value;
			}
			remove
			{
				this._pageCreated -= value;
			}
		}

		public event EventHandler<PdfFlowPageEventArgs> PageCompleted
		{
			add
			{
				this._pageCompleted += value;
			}
			remove
			{
				this._pageCompleted -= value;
			}
		}

		public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
		{
			add
			{
				this._beforeContentDraw += value;
			}
			remove
			{
				this._beforeContentDraw -= value;
			}
		}

		public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
		{
			add
			{
				this._afterContentDraw += value;
			}
			remove
			{
				this._afterContentDraw -= value;
			}
		}

		#endregion Public events

		#region Public properties

		/// <summary>
		/// Most properties in this region pass straight through to the inner fixed document.
		/// </summary>
		public PdfVersion PdfVersion
		{
			get
			{
				return this._pdfFixedDocument.PdfVersion;
			}
			set
			{
				this._pdfFixedDocument.PdfVersion = value;
			}
		}

		public PdfVersionExtension VersionExtension
		{
			get
			{
				return this._pdfFixedDocument.VersionExtension;
			}
			set
			{
				this._pdfFixedDocument.VersionExtension = value;
			}
		}

		public PdfOutlineItemCollection Outline
		{
			get
			{
				return this._pdfFixedDocument.Outline;
			}
		}

		public PdfJavaScriptBlockCollection JavaScriptBlocks
		{
			get
			{
				return this._pdfFixedDocument.JavaScriptBlocks;
			}
		}

		public PdfDocumentFileAttachmentCollection FileAttachments
		{
			get
			{
				return this._pdfFixedDocument.FileAttachments;
			}
		}

		public PdfOutputIntentCollection OutputIntents
		{
			get
			{
				return this._pdfFixedDocument.OutputIntents;
			}
			set
			{
				this._pdfFixedDocument.OutputIntents = value;
			}
		}

		public PdfPageLabelingRangeCollection PageLabelingRanges
		{
			get
			{
				return this._pdfFixedDocument.PageLabelingRanges;
			}
		}

		public PdfXmpMetadata XmpMetadata
		{
			get
			{
				return this._pdfFixedDocument.XmpMetadata;
			}
			set
			{
				this._pdfFixedDocument.XmpMetadata = value;
			}
		}

		public PdfAction OpenAction
		{
			get
			{
				return this._pdfFixedDocument.OpenAction;
			}
			set
			{
				this._pdfFixedDocument.OpenAction = value;
			}
		}

		public PdfJavaScriptAction BeforeCloseAction
		{
			get
			{
				return this._pdfFixedDocument.BeforeCloseAction;
			}
			set
			{
				this._pdfFixedDocument.BeforeCloseAction = value;
			}
		}

		public PdfJavaScriptAction BeforeSaveAction
		{
			get
			{
				return this._pdfFixedDocument.BeforeSaveAction;
			}
			set
			{
				this._pdfFixedDocument.BeforeSaveAction = value;
			}
		}

		public PdfJavaScriptAction AfterSaveAction
		{
			get
			{
				return this._pdfFixedDocument.AfterSaveAction;
			}
			set
			{
				this._pdfFixedDocument.AfterSaveAction = value;
			}
		}

		public PdfJavaScriptAction BeforePrintAction
		{
			get
			{
				return this._pdfFixedDocument.BeforePrintAction;
			}
			set
			{
				this._pdfFixedDocument.BeforePrintAction = value;
			}
		}

		public PdfJavaScriptAction AfterPrintAction
		{
			get
			{
				return this._pdfFixedDocument.AfterPrintAction;
			}
			set
			{
				this._pdfFixedDocument.AfterPrintAction = value;
			}
		}

		public PdfDocumentInformation DocumentInformation
		{
			get
			{
				return this._pdfFixedDocument.DocumentInformation;
			}
			set
			{
				this._pdfFixedDocument.DocumentInformation = value;
			}
		}

		public PdfViewerPreferences ViewerPreferences
		{
			get
			{
				return this._pdfFixedDocument.ViewerPreferences;
			}
			set
			{
				this._pdfFixedDocument.ViewerPreferences = value;
			}
		}

		public PdfDisplayMode DisplayMode
		{
			get
			{
				return this._pdfFixedDocument.DisplayMode;
			}
			set
			{
				this._pdfFixedDocument.DisplayMode = value;
			}
		}

		public PdfPageLayout PageLayout
		{
			get
			{
				return this._pdfFixedDocument.PageLayout;
			}
			set
			{
				this._pdfFixedDocument.PageLayout = value;
			}
		}

		/// <summary>
		/// Headers and footers set here are drawn by DrawHeadersFooters when each page is created,
		/// so they only reach pages created after they are configured.
		/// </summary>
		public PdfFlowDocumentHeadersFooters HeadersFooters
		{
			get { return _flowDocumentHeadersFooters; }
		}

		public override string Language
		{
			get
			{
				return this._pdfFixedDocument.Language;
			}
			set
			{
				this._pdfFixedDocument.Language = value;
			}
		}

		public PdfMarkInformation MarkInformation
		{
			get
			{
				return this._pdfFixedDocument.MarkInformation;
			}
			set
			{
				this._pdfFixedDocument.MarkInformation = value;
			}
		}

		public PdfStructureTree StructureTree
		{
			get
			{
				return this._pdfFixedDocument.StructureTree;
			}
			set
			{
				this._pdfFixedDocument.StructureTree = value;
			}
		}

		#endregion Public properties

		#region Private methods

		/// <summary>
		/// Inserts a page at pageIndex rather than appending, so overflow pages and contents pages
		/// land in place; it resets the per-page defaults, lets PageCreated adjust them, moves the
		/// cursor to the top margin and draws headers and footers.
		/// </summary>
		private void CreateNewPage(int pageIndex)
		{
			_currentPageDefaults = new PdfFlowPageDefaults(_documentDefaults.PageDefaults);
			_page = new PdfPage();

			_pdfFixedDocument.Pages.Insert(pageIndex, _page);

			_page.Width = _currentPageDefaults.Width;
			_page.Height = _currentPageDefaults.Height;
			_page.Rotation = _currentPageDefaults.Rotation;

			// Tagged documents tab through annotations in structure order.
			if (_documentDefaults.EnableAutomaticTagging)
			{
				_page.TabOrder = PdfPageTabOrder.Structure;
			}

			if (_pageCreated != null)
			{
				// Size and rotation are remembered before the handler runs: a value the handler
				// left unchanged is taken again from the page defaults, which the handler may have
				// edited through the event arguments, while a value set directly on the page is
				// kept.
				double width = _page.Width;
				double height = _page.Height;
				int rotation = _page.Rotation;

				PdfFlowPageCreatedEventArgs eventArgs = new PdfFlowPageCreatedEventArgs(_page, _currentPageDefaults);
				_pageCreated(this, eventArgs);

				if (width == _page.Width)
					_page.Width = _currentPageDefaults.Width;

				if (height == _page.Height)
					_page.Height = _currentPageDefaults.Height;

				if (rotation == _page.Rotation)
					_page.Rotation = _currentPageDefaults.Rotation;
			}

			// Body layout starts at the top margin unless a header pushes it lower.
			_y = _currentPageDefaults.Margins.Top;
			_flowCompleted = false;

			DrawHeadersFooters(_page);
		}

		/// <summary>
		/// Marks the page finished, lets PageCompleted handlers draw on it, and only then
		/// compresses its graphics.
		/// </summary>
		private void ResolveFlowCompletion()
		{
			_flowCompleted = true;

			if (_pageCompleted != null)
			{
				PdfFlowPageEventArgs eventArgs = new PdfFlowPageEventArgs(_page);
				_pageCompleted(this, eventArgs);
			}

			_page.Graphics.Compress();
		}

		void DrawHeadersFooters(PdfPage page)
		{
			// Both flags come from the page's index in the document, so index 0 is the first page
			// and odd indexes are the even-numbered pages 2, 4, 6.
			bool isFirstPage = _pdfFixedDocument.Pages.IndexOf(page) == 0 ? true : false;
			bool isEvenPage = (_pdfFixedDocument.Pages.IndexOf(page) % 2) == 1 ? true : false;

			// The footer is wrapped as a pagination artifact, and its pieces are added without
			// tagging, so it gets no structure elements.
			if (_documentDefaults.EnableAutomaticTagging)
			{
				PdfCosDictionary footerProps = new PdfCosDictionary();
				footerProps[PdfNames.Type] = PdfNames.Pagination;
				footerProps[PdfNames.Subtype] = PdfNames.Footer;
				page.Graphics.BeginMarkedContent("/Artifact", footerProps);
			}

			PdfFlowDocumentFooter footer = _flowDocumentHeadersFooters.GetFooter(isFirstPage, isEvenPage);

			if (footer != null)
			{
				// topMargin holds the current bottom margin here; it is overwritten with the
				// footer's own margin while the footer is drawn and put back afterwards.
				double topMargin = _currentPageDefaults.Margins.Bottom;
				double leftMargin = _currentPageDefaults.Margins.Left;
				double rightMargin = _currentPageDefaults.Margins.Right;

				_currentPageDefaults.Margins.Bottom = footer.BottomMargin;
				// Subtracting the extend amounts widens the footer beyond the body margins on each
				// side.
				_currentPageDefaults.Margins.Left = leftMargin - footer.ExtendLeft;
				_currentPageDefaults.Margins.Right = rightMargin - footer.ExtendRight;

				// ignore footer height and draw content with baseline
				double bottomToBaseline = 0;
				for (int i = 0; i < footer.Content.Count; i++)
				{
					bottomToBaseline += footer.Content[i].GetContentHeight(this.AvailableWidth);
				}

				// Places the footer so its content ends just above the footer's bottom margin,
				// with 0.2 of slack so the last piece still fits: a 792-high page, bottom margin
				// 20 and content 30 high give a cursor of 741.8 and an available height of 30.2.
				_y = page.Height - footer.BottomMargin - bottomToBaseline - 0.2;

				for (int i = 0; i < footer.Content.Count; i++)
				{
					// Uses the private overload with tagging off, so footer pieces are not
					// attached under the body's structure element.
					AddContent(footer.Content[i], false);
				}

				_currentPageDefaults.Margins.Bottom = topMargin;
				_currentPageDefaults.Margins.Left = leftMargin;
				_currentPageDefaults.Margins.Right = rightMargin;

				// The footer left the cursor near the page bottom, so it is reset before the
				// header is drawn.
				_y = _currentPageDefaults.Margins.Top;
			}

			if (_documentDefaults.EnableAutomaticTagging)
			{
				page.Graphics.EndMarkedContent();
			}

			if (_documentDefaults.EnableAutomaticTagging)
			{
				PdfCosDictionary headerProps = new PdfCosDictionary();
				headerProps[PdfNames.Type] = PdfNames.Pagination;
				headerProps[PdfNames.Subtype] = PdfNames.Header;
				page.Graphics.BeginMarkedContent("/Artifact", headerProps);
			}

			PdfFlowDocumentHeader header = _flowDocumentHeadersFooters.GetHeader(isFirstPage, isEvenPage);

			if (header != null)
			{
				// Header content starts at the header's own top margin, which can lie above the
				// body margin.
				_y = header.TopMargin;
				double leftMargin = _currentPageDefaults.Margins.Left;
				double rightMargin = _currentPageDefaults.Margins.Right;

				_currentPageDefaults.Margins.Left = leftMargin - header.ExtendLeft;
				_currentPageDefaults.Margins.Right = rightMargin - header.ExtendRight;

				for (int i = 0; i < header.Content.Count; i++)
					AddContent(header.Content[i], false);

				_currentPageDefaults.Margins.Left = leftMargin;
				_currentPageDefaults.Margins.Right = rightMargin;

				// If the header ran below the body's top margin, the body starts right after the
				// header instead of overlapping it.
				if (_y < _currentPageDefaults.Margins.Top)
					_y = _currentPageDefaults.Margins.Top;
			}

			if (_documentDefaults.EnableAutomaticTagging)
			{
				page.Graphics.EndMarkedContent();
			}
		}

		/// <summary>
		/// Computes the number path of the heading just appended and puts it in front of the
		/// heading text. Walking back from the previous heading, an autonumbered heading at the
		/// same level gives its path with the last part incremented, a non-autonumbered one at the
		/// same level is skipped, deeper headings are passed over, and the first shallower heading
		/// gives its path padded with 1s; with neither, every part is 1. After [1,2] at level 2, a
		/// level 2 heading gets [1,3] and a following level 3 heading gets [1,3,1].
		/// </summary>
		private void UpdateHeadingSplitLine(PdfFlowHeadingContent heading)
		{
			// search for heading of same level
			int headingIndex = 0;
			bool hasAutoNumHeadingWithSameLevel = false;
			bool hasSuperiorLevelHeading = false;

			// Starts at Count - 2 because the heading being numbered is already the last entry.
			headingIndex = this._flowHeadings.Count - 2;
			for (; headingIndex >= 0; headingIndex--)
			{
				if (this._flowHeadings[headingIndex].Level == heading.Level)
				{
					if (this._flowHeadings[headingIndex].AutoNumber)
					{
						hasAutoNumHeadingWithSameLevel = true;
						break;
					}
					else
					{
						continue;
					}
				}

				if (this._flowHeadings[headingIndex].Level < heading.Level)
				{
					hasSuperiorLevelHeading = true;
					break;
				}
			}

			// One number per level, so a level 3 heading holds three.
			heading.SplitLineNumbering = new int[heading.Level];
			if (hasSuperiorLevelHeading || hasAutoNumHeadingWithSameLevel)
			{
				Array.Copy(this._flowHeadings[headingIndex].SplitLineNumbering, heading.SplitLineNumbering, this._flowHeadings[headingIndex].SplitLineNumbering.Length);
				if (hasSuperiorLevelHeading)
				{
					headingIndex = this._flowHeadings[headingIndex].SplitLineNumbering.Length;
					for (; headingIndex < heading.SplitLineNumbering.Length; headingIndex++)
					{
						heading.SplitLineNumbering[headingIndex] = 1;
					}
				}
				else
				{
					heading.SplitLineNumbering[heading.Level - 1]++;
				}
			}
			else
			{
				headingIndex = 0;
				while (headingIndex < heading.SplitLineNumbering.Length)
				{
					heading.SplitLineNumbering[headingIndex] = 1;
					headingIndex++;
				}
			}

			// The number block is built from the heading's first text block and inserted in front
			// of it, followed by a space.
			PdfFormattedTextBlock newTextBlock = new PdfFormattedTextBlock(heading.FormattedContent.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock);
			newTextBlock.Text = heading.SplitLineNumberStart + " ";
			heading.FormattedContent.Paragraphs[0].Blocks.Insert(0, newTextBlock);
		}

		/// <summary>
		/// Adds one outline item per heading within MaxHeadingLevelForDocumentOutline, where 0
		/// means all levels, each targeting the heading's internal named destination and nested
		/// under the item for its ParentEntry. A parent has a smaller level than its child, so a
		/// child that passes the filter has a parent that passed too and was handled earlier.
		/// </summary>
		private void ResolveDocumentOutline(PdfFlowDocumentTOCSettings tocSettings)
		{
			Dictionary<PdfFlowHeadingContent, PdfOutlineItem> parentNode = new Dictionary<PdfFlowHeadingContent, PdfOutlineItem>();
			PdfOutlineItemCollection items = null;

			for (int i = 0; i < _flowHeadings.Count; i++)
			{
				if (_flowHeadings[i].Level <= tocSettings.MaxHeadingLevelForDocumentOutline || tocSettings.MaxHeadingLevelForDocumentOutline == 0)
				{
					items = _pdfFixedDocument.Outline;

					PdfOutlineItem item = new PdfOutlineItem();
					item.Title = _flowHeadings[i].ToString();
					PdfNamedDestination namedDest = new PdfNamedDestination();
					namedDest.Name = _flowHeadings[i].NamedDestinationInternal;
					item.Destination = namedDest;

					// find parent item
					if (_flowHeadings[i].ParentEntry != null)
					{
						items = parentNode[_flowHeadings[i].ParentEntry].Items;
					}

					items.Add(item);

					parentNode[_flowHeadings[i]] = item;
				}
			}

			parentNode.Clear();
		}

		/// <summary>
		/// Builds the contents page in two passes. The first lays the entries out on scratch pages
		/// at the end of the document only to count how many pages they take, then removes those
		/// pages. The second inserts the real pages at ContentsPagePosition, with links and, when
		/// tagging is on, a TOC structure, and shifts each heading's page number by the counted
		/// pages.
		/// </summary>
		private void ResolveContentsPage(PdfFlowDocumentTOCSettings tocSettings)
		{
			// save current state
			PdfPage currPage = _page;
			PdfFlowPageDefaults currPageDefaults = _currentPageDefaults;
			double curY = _y;
			bool currFlowCompleted = _flowCompleted;

			if (_flowHeadings.Count > 0)
			{
				PdfStructureElement contentsHolderStructure = tocSettings.ParentStructureElementForTableOfContents;
				if (contentsHolderStructure == null)
				{
					contentsHolderStructure = this._parentStructureElementForContent;
				}

				// calculate number of pages needed for contents
				int pgIndex = _pdfFixedDocument.Pages.Count;
				CreateNewPage(_pdfFixedDocument.Pages.Count);

				// create contents in memory
				PdfFormattedContent pfc = new PdfFormattedContent();

				int fhIndex = 0;

				while (fhIndex < _flowHeadings.Count)
				{
					if (_flowHeadings[fhIndex].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
					{
						PdfFormattedTextBlock ftb = new PdfFormattedTextBlock(_flowHeadings[fhIndex].FormattedContent.ToString(), tocSettings.ContentsTextFont);
						ftb.TextColor = tocSettings.ContentsTextColor;

						// Numbers in this pass only affect how wide each entry is; the final
						// numbers are worked out in the second pass.
						string pageNum = string.Format("{0}", _pdfFixedDocument.Pages.IndexOf(_flowHeadings[fhIndex].HeadingPage) + 1);

						// check for custom page numbering
						if (tocSettings.ContentsPageNumbers != null)
						{
							if (tocSettings.ContentsPageNumbers.ContainsKey(_flowHeadings[fhIndex].HeadingPage))
							{
								pageNum = tocSettings.ContentsPageNumbers[_flowHeadings[fhIndex].HeadingPage];
							}
						}

						AssistantDictionary ftbPageNum = new AssistantDictionary(pageNum, tocSettings.ContentsTextFont);
						ftbPageNum.TextColor = tocSettings.ContentsTextColor;
						ftbPageNum.Character = tocSettings.ContentsEntryFiller;

						PdfFormattedParagraph ftp = new PdfFormattedParagraph();
						ftp.Blocks.Add(ftb);
						ftp.Blocks.Add(ftbPageNum);
						// Each level below 1 indents by ContentsHeadingIndent, so a level 3
						// heading with an indent of 10 starts 20 in.
						ftp.LeftIndentation = (_flowHeadings[fhIndex].Level - 1) * tocSettings.ContentsHeadingIndent;
						ftp.SpacingBefore = tocSettings.ContentsEntrySpacingBefore;
						ftp.SpacingAfter = tocSettings.ContentsEntrySpacingAfter;

						pfc.Paragraphs.Add(ftp);
					}

					fhIndex++;
				}

				if (tocSettings.ContentsTitle != null)
					AddContent(tocSettings.ContentsTitle, false);

				PdfFlowTextContent temp = new PdfFlowTextContent(pfc);
				AddContent(temp, false);

				// The last scratch page is completed, running PageCompleted and compression,
				// before it is removed.
				ResolveFlowCompletion();

				// Includes the first scratch page, so a contents list that fits on one page gives
				// 1.
				int numPagesUsed = _pdfFixedDocument.Pages.Count - pgIndex;

				// remove pages after TOC generation
				while (pgIndex < _pdfFixedDocument.Pages.Count)
				{
					_pdfFixedDocument.Pages.RemoveAt(pgIndex);
				}

				// position for TOC pages
				int startIndexOffset = tocSettings.ContentsPagePosition;
				if (tocSettings.ContentsPagePosition < 0 || tocSettings.ContentsPagePosition >= _pdfFixedDocument.Pages.Count)
				{
					startIndexOffset = _pdfFixedDocument.Pages.Count; // default to end of document
				}

				// Inserting here shifts every later page down by one; further contents pages
				// follow this one because overflow pages are inserted right after the current
				// page.
				CreateNewPage(startIndexOffset);

				// feed contents back to document
				PdfStructureElement contentsElement = new PdfStructureElement("TOC");
				// tocStack holds the TOC element new entries go into, and tocLevels the level of
				// the entry that opened each nested TOC; the two are pushed and popped together.
				Stack<PdfStructureElement> tocStack = new Stack<PdfStructureElement>();
				tocStack.Push(contentsElement);
				Stack<int> tocLevels = new Stack<int>();

				pfc = new PdfFormattedContent();
				for (int i = 0; i < _flowHeadings.Count; i++)
				{
					if (_flowHeadings[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
					{
						PdfStructureElement referenceElement = null;
						if (_documentDefaults.EnableAutomaticTagging)
						{
							// handle backtracking
							if (i > 0)
							{
								// When the level goes back up, each nested TOC opened by an entry
								// at the same or a deeper level is popped.
								if (_flowHeadings[i].Level < _flowHeadings[i - 1].Level)
								{
									while (tocLevels.Count > 0 && tocLevels.Peek() >= _flowHeadings[i].Level)
									{
										tocLevels.Pop();
										tocStack.Pop();
									}
								}
							}
							PdfStructureElement tocHolderElement = tocStack.Peek();
							// Each entry is tagged TOCI, P, Reference, Link, and both the title
							// block and the page-number block point at the Link element.
							PdfStructureElement tocEntryElement = new PdfStructureElement("TOCI");
							tocHolderElement.AppendChild(tocEntryElement);
							PdfStructureElement tocEntryParagraph = new PdfStructureElement("P");
							tocEntryElement.AppendChild(tocEntryParagraph);
							PdfStructureElement tocEntryLabel = new PdfStructureElement("Reference");
							tocEntryParagraph.AppendChild(tocEntryLabel);
							referenceElement = new PdfStructureElement("Link");
							tocEntryLabel.AppendChild(referenceElement);

							// When the next heading is deeper, a nested TOC is opened inside this
							// entry, and later entries go into it until the level climbs back.
							if (i + 1 < _flowHeadings.Count)
							{
								if (_flowHeadings[i + 1].Level > _flowHeadings[i].Level)
								{
									PdfStructureElement subtreeToc = new PdfStructureElement("TOC");
									tocStack.Push(subtreeToc);
									tocLevels.Push(_flowHeadings[i].Level);
									tocEntryElement.AppendChild(subtreeToc);
								}
							}
						}

						PdfNamedDestination destinationContents = new PdfNamedDestination();
						destinationContents.Name = _flowHeadings[i].NamedDestinationInternal;
						PdfGoToAction actionGotoContents = new PdfGoToAction();
						actionGotoContents.Destination = destinationContents;

						PdfFormattedTextBlock ftbContents = new PdfFormattedTextBlock(_flowHeadings[i].FormattedContent.ToString(), tocSettings.ContentsTextFont);
						ftbContents.TextColor = tocSettings.ContentsTextColor;
						ftbContents.Action = actionGotoContents;
						ftbContents.StructureElement = referenceElement;

						// IndexOf sees the document after the first contents page was inserted, so
						// a heading at or after the insertion point sits one place later and
						// adding numPagesUsed gives its final 1-based number; an earlier heading
						// just becomes 1-based. With contents at index 1 taking 2 pages, a heading
						// first at index 3 is found at 4 and labelled 6.
						int pageIndex = _pdfFixedDocument.Pages.IndexOf(_flowHeadings[i].HeadingPage);
						if (pageIndex > startIndexOffset)
						{
							pageIndex += numPagesUsed;
						}
						else
						{
							pageIndex++;
						}

						string pageNum = string.Format("{0}", pageIndex);

						// check for custom page numbering
						if (tocSettings.ContentsPageNumbers != null)
						{
							if (tocSettings.ContentsPageNumbers.ContainsKey(_flowHeadings[i].HeadingPage))
							{
								pageNum = tocSettings.ContentsPageNumbers[_flowHeadings[i].HeadingPage];
							}
						}

						AssistantDictionary ftbPageNum = new AssistantDictionary(pageNum, tocSettings.ContentsTextFont);
						ftbPageNum.TextColor = tocSettings.ContentsTextColor;
						ftbPageNum.Character = tocSettings.ContentsEntryFiller;
						ftbPageNum.Action = actionGotoContents;
						ftbPageNum.StructureElement = referenceElement;

						PdfFormattedParagraph ftp = new PdfFormattedParagraph();
						ftp.Blocks.Add(ftbContents);
						ftp.Blocks.Add(ftbPageNum);
						ftp.LeftIndentation = (_flowHeadings[i].Level - 1) * tocSettings.ContentsHeadingIndent;
						ftp.SpacingBefore = tocSettings.ContentsEntrySpacingBefore;
						ftp.SpacingAfter = tocSettings.ContentsEntrySpacingAfter;

						pfc.Paragraphs.Add(ftp);
					}
				}

				if (tocSettings.ContentsTitle != null)
				{
					if (_documentDefaults.EnableAutomaticTagging)
					{
						tocSettings.ContentsTitle.AttachStructureElements(contentsHolderStructure);

						// instruct flow system to calculate content height, which results in related tags to be created
						tocSettings.ContentsTitle.GetContentHeight(999999d, true);
					}
					AddContent(tocSettings.ContentsTitle, false);
				}

				// The TOC element is appended after the title has been attached to the same
				// parent.
				if (_documentDefaults.EnableAutomaticTagging)
				{
					contentsHolderStructure.AppendChild(contentsElement);
				}

				temp = new PdfFlowTextContent(pfc);
				AddContent(temp, false);
				ResolveFlowCompletion();
			}

			// restore previous state
			_page = currPage;
			// The contents pages replaced these fields; without restoring them the next AddContent
			// would continue on the last contents page.
			_currentPageDefaults = currPageDefaults;
			_y = curY;
			_flowCompleted = currFlowCompleted;
		}

		#endregion Private methods

		#region Public methods

		/// <summary>
		/// With no page yet, returns the area inside the document's default margins, for example
		/// 468 by 648 for a 612 by 792 page with 72 on every side; otherwise the width and the
		/// remaining height below the cursor.
		/// </summary>
		public PdfSize GetAvailableSpace()
		{
			if (_page == null)
			{
				//No page yet, return full space.
				return new PdfSize
					   (
						   _documentDefaults.PageDefaults.Width - _documentDefaults.PageDefaults.Margins.Left - _documentDefaults.PageDefaults.Margins.Right,
						   _documentDefaults.PageDefaults.Height - _documentDefaults.PageDefaults.Margins.Top - _documentDefaults.PageDefaults.Margins.Bottom
					   );
			}
			else
			{
				return new PdfSize(this.AvailableWidth, this.AvailableHeight);
			}
		}

		/// <summary>
		/// Tagging here follows the document setting, whereas headers, footers and contents pages
		/// call the private overload with tagging off.
		/// </summary>
		public void AddContent(PdfFlowContent flowContent)
		{
			AddContent(flowContent, this._documentDefaults.EnableAutomaticTagging);
		}

		/// <summary>
		/// Lays flowContent out in pieces. Each pass measures what fits in the space left, draws it
		/// and moves the cursor. When the content overflows or no space is left, it completes the
		/// page and starts a new one right after it, until the last piece is drawn.
		/// </summary>
		private void AddContent(PdfFlowContent flowContent, bool enableTagging)
		{
			if (flowContent == null)
				throw new ArgumentNullException("flowContent");

			// Creates the first page on demand, or a new last page after CloseCurrentPage dropped
			// the current one.
			if (_page == null)
				CreateNewPage(_pdfFixedDocument.Pages.Count);

			PdfFlowHeadingContent flowHeading = flowContent as PdfFlowHeadingContent;
			if (flowHeading != null)
			{
				// find parent heading
				for (int i = this._flowHeadings.Count - 1; i >= 0; i--)
				{
					if (this._flowHeadings[i].Level < flowHeading.Level)
					{
						flowHeading.ParentEntry = this._flowHeadings[i];
						break;
					}
				}

				// auto numbering
				this._flowHeadings.Add(flowHeading);
				// Names run HC1, HC2 and so on in order of addition, so the third heading added
				// gets HC3; outline and contents entries link to these names.
				flowHeading.NamedDestinationInternal = "HC" + this._flowHeadings.Count;
				if (flowHeading.AutoNumber)
				{
					UpdateHeadingSplitLine(flowHeading);
				}

				// Layout goes on with a new heading object built from the recorded one, while the
				// recorded one receives the page set below.
				flowContent = new PdfFlowHeadingContent(flowHeading);
			}

			if (enableTagging)
			{
				flowContent.AttachStructureElements(this._parentStructureElementForContent);
			}

			bool namedDestinationCreated = false;
			bool headingCreated = false;

			int status = 0;
			double height = 0;

			// Passed to layout and drawing, and reported to the draw events as content, inner and
			// outer bounds.
			PdfVisualRectangle[] listBoundsBefore = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			flowContent.ResetLayout();
			do
			{
				if (AvailableHeight > 0)
				{
					// LayoutContent status: 1 means the rest of the content fits and is the last
					// piece, 0 means a piece fits but more remains for a new page, and any other
					// value is treated as nothing drawn. A status of -1 is also forced when no
					// vertical space is left, so the loop always moves to a new page instead of
					// measuring into zero or negative height.
					status = flowContent.LayoutContent(_currentPageDefaults.Margins.Left, _y, AvailableWidth, AvailableHeight, listBoundsBefore, ref height);
				}
				else
				{
					status = -1;
				}

				// draw
				if (status == 0 || status == 1)
				{
					// The caller's destination is made only on the first piece drawn and points at
					// the cursor where the content begins; null, empty or whitespace names are
					// ignored.
					if (!namedDestinationCreated)
					{
						if (flowContent.DestinationName != null)
						{
							if (flowContent.DestinationName.Trim() != "")
							{
								namedDestinationCreated = true;
								PdfPageDirectDestination directDestination = new PdfPageDirectDestination();
								directDestination.Page = _page;
								directDestination.ZoomMode = PdfDestinationZoomMode.XYZ;
								directDestination.Left = 0;
								directDestination.Top = _y;
								directDestination.Zoom = 0;

								PdfNamedDestination namedDestination = new PdfNamedDestination();
								namedDestination.Name = flowContent.DestinationName;
								namedDestination.Destination = directDestination;

								_pdfFixedDocument.NamedDestinations.Add(namedDestination);
							}
						}
					}

					if (!headingCreated)
					{
						if (flowHeading != null)
						{
							// Records the page where the heading starts; the contents page takes
							// its number from it.
							headingCreated = true;
							flowHeading.HeadingPage = _page;
							PdfPageDirectDestination directDestination = new PdfPageDirectDestination();
							directDestination.Page = _page;
							directDestination.ZoomMode = PdfDestinationZoomMode.XYZ;
							directDestination.Left = 0;
							directDestination.Top = _y;
							directDestination.Zoom = 0;

							PdfNamedDestination namedDestination = new PdfNamedDestination();
							namedDestination.Name = flowHeading.NamedDestinationInternal;
							namedDestination.Destination = directDestination;

							_pdfFixedDocument.NamedDestinations.Add(namedDestination);
						}
					}

					if (_beforeContentDraw != null)
					{
						PdfFlowContentDrawEventArgs eventArgs = new PdfFlowContentDrawEventArgs(_page, flowContent);
						// Before-draw handlers get new rectangles built from the bounds, while
						// after-draw handlers get the array's own rectangles.
						eventArgs.ContentBounds = new PdfVisualRectangle(listBoundsBefore[0]);
						eventArgs.ContentInnerBounds = new PdfVisualRectangle(listBoundsBefore[1]);
						eventArgs.ContentOuterBounds = new PdfVisualRectangle(listBoundsBefore[2]);
						_beforeContentDraw(this, eventArgs);
					}

					// generate 'paint instructions'
					flowContent.DrawContent(_page.Graphics, _currentPageDefaults.Margins.Left, _y, AvailableWidth, AvailableHeight, listBoundsBefore);

					if (_afterContentDraw != null)
					{
						PdfFlowContentDrawEventArgs eventArgs = new PdfFlowContentDrawEventArgs(_page, flowContent);
						eventArgs.ContentBounds = listBoundsBefore[0];
						eventArgs.ContentInnerBounds = listBoundsBefore[1];
						eventArgs.ContentOuterBounds = listBoundsBefore[2];
						_afterContentDraw(this, eventArgs);
					}

					// height comes back from LayoutContent through ref and moves the cursor below
					// the drawn piece.
					_y += height;
				}

				if (status == -1 || status == 0)
				{
					ResolveFlowCompletion();
					// Inserted right after the current page rather than at the end, so content
					// overflowing while contents pages are built stays with them.
					CreateNewPage(_pdfFixedDocument.Pages.IndexOf(_page) + 1);
				}
			} while (status != 1);
		}

		/// <summary>
		/// Completes the page if it is still open and drops it, so the next AddContent appends a
		/// fresh page at the end.
		/// </summary>
		public void CloseCurrentPage()
		{
			if (!this._flowCompleted && this._page != null)
			{
				this.ResolveFlowCompletion();
			}
			this._page = null;
		}

		/// <summary>
		/// Unlike overflow pages, a page started here is appended after the last page.
		/// </summary>
		public void StartNewPage()
		{
			if (this._flowCompleted == false)
			{
				if (this._page != null)
				{
					this.ResolveFlowCompletion();
				}
			}

			CreateNewPage(_pdfFixedDocument.Pages.Count);
		}

		public PdfFixedDocument GetFixedDocument()
		{
			return _pdfFixedDocument;
		}

		public void GenerateTableOfContents()
		{
			GenerateTableOfContents(new PdfFlowDocumentTOCSettings());
		}

		/// <summary>
		/// Only headings added before this call appear; the outline is built first, then the
		/// contents page.
		/// </summary>
		public void GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings)
		{
			if (tocSettings == null)
			{
				throw new ArgumentNullException("tocSettings");
			}

			if (tocSettings.GenerateDocumentOutline)
				ResolveDocumentOutline(tocSettings);

			if (tocSettings.GenerateContentsPage)
				ResolveContentsPage(tocSettings);
		}

		/// <summary>
		/// Completes any page still open so PageCompleted handlers and compression run before the
		/// inner document is written.
		/// </summary>
		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			// resolve pending content
			if (!this._flowCompleted && this._page != null)
			{
				this.ResolveFlowCompletion();
			}

			// update document
			this._pdfFixedDocument.Save(stream, securityHandler, enableObjectCompression);
		}

		#endregion Public methods
	}
}
