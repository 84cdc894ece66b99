using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.FlowDocument;
using System;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Creates a new heading content for a flow document.</summary>
	/// <remarks><para>
	/// Headings are displayed in a significant font and aren't supposed to be long. The heading levels can be defined from 1 to 8,
	/// where 1 is the highest level (such as document title or chapter heading). You can generate a table of contents for the flow document and customize how it's generated.
	/// </para></remarks>
	public class PdfFlowHeadingContent : PdfFlowTextContent
	{
		/// <summary>
		/// Level is kept between 1 and 8 by the setter and starts at 1.
		/// </summary>
		private int level;
		private bool autoNumber;
		private int[] headingNumbers;
		private string headingLabel;
		private PdfFlowHeadingContent relatedHeading;
		private PdfPage page;
		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowHeadingContent" /> class.</summary>
		/// <param name="content">The formatted flow document content.</param>
		public PdfFlowHeadingContent(PdfFormattedContent content) : base(content)
		{
			level = 1;
			autoNumber = false;
			// Empty until numbers are assigned through SplitLineNumbering; SplitLineNumberStart indexes it by
			// level, so it must hold at least Level entries before AutoNumber output is built.
			headingNumbers = new int[0];
		}

		/// <summary>
		/// Copy constructor that builds new content from the source's FormattedContent while sharing the
		/// numbers array, related heading and page by reference.
		/// </summary>
		internal PdfFlowHeadingContent(PdfFlowHeadingContent headingContent) : base(new PdfFormattedContent(headingContent.FormattedContent))
		{
			level = headingContent.level;
			autoNumber = headingContent.autoNumber;
			// The array is shared, not cloned, so a later change to its elements shows in both
			// headings.
			headingNumbers = headingContent.headingNumbers;
			DestinationName = headingContent.DestinationName;
			headingLabel = headingContent.headingLabel;
			relatedHeading = headingContent.relatedHeading;
			page = headingContent.page;
		}

		/// <summary>Gets or sets the heading level.</summary>
		/// <value>
		/// The heading level.
		/// </value>
		/// <remarks><para>
		/// The heading level can be set from <c>1</c> (the highest level) to <c>8</c> (the lowest level).
		/// The value indicates the indentation level of the heading entry in the document outline (bookmarks), as well as in the table of contents page,
		/// if necessary. The actual header shown in the document does not necessarily have to reflect the value of this property, although this is typically
		/// the case.
		/// </para></remarks>
		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				// Only levels 1 through 8 are allowed, matching the H1 to H8 tags built in
				// AttachStructureElements.
				if (value < 1 || value > 8)
				{
					throw new ArgumentOutOfRangeException("Level");
				}
				level = value;
			}
		}

		/// <summary>Gets or sets a value indicating whether to automatically number the heading.</summary>
		/// <value>
		///   <c>true</c> if the heading is automatically numbered; otherwise, <c>false</c>.
		/// </value>
		/// <remarks><para>
		/// When the property is set to <c>true</c>, the heading is automatically numbered, which means that a sequential control number is automatically
		/// inserted at the beginning of the heading text. (For example, "2.4.5. My heading".) The <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowHeadingContent.AutoNumber" /> property is set to
		/// <c>false</c> by default.
		/// </para></remarks>
		public bool AutoNumber
		{
			get
			{
				return autoNumber;
			}
			set
			{
				autoNumber = value;
			}
		}

		internal int[] SplitLineNumbering
		{
			get
			{
				return headingNumbers;
			}
			set
			{
				headingNumbers = value;
			}
		}

		/// <summary>
		/// Builds the number prefix from the first Level entries, each followed by a dot. For
		/// example, level 3 with numbers {2, 4, 5} gives "2.4.5.". It is empty when AutoNumber is
		/// off.
		/// </summary>
		internal string SplitLineNumberStart
		{
			get
			{
				string text = "";
				if (autoNumber)
				{
					for (int i = 0; i < level; i++)
					{
						// Throws IndexOutOfRangeException if the array is shorter than Level.
						text = text + headingNumbers[i]+".";
					}
				}
				return text;
			}
		}

		internal string NamedDestinationInternal
		{
			get
			{
				return headingLabel;
			}
			set
			{
				headingLabel = value;
			}
		}

		internal PdfFlowHeadingContent ParentEntry
		{
			get
			{
				return relatedHeading;
			}
			set
			{
				relatedHeading = value;
			}
		}

		internal PdfPage HeadingPage
		{
			get
			{
				return page;
			}
			set
			{
				page = value;
			}
		}

		/// <summary>
		/// Tags the heading as H1 to H8 by level and links it under the given parent. A paragraph
		/// that already has its own element is attached whole; otherwise each of its blocks is
		/// attached, as Link when the block has an action and as Span when it does not.
		/// </summary>
		internal override void AttachStructureElements(PdfStructureElement parentElement)
		{
			// Keeps an element that was assigned earlier, so a later change to Level does not
			// rename it.
			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("H" + level.ToString());
			}
			parentElement.AppendChild(structureElement);
			for (int i = 0; i < formattedContent.Paragraphs.Count; i++)
			{
				if (formattedContent.Paragraphs[i].StructureElement == null)
				{
					PdfFormattedBlockCollection blocks = formattedContent.Paragraphs[i].Blocks;
					for (int j = 0; j < blocks.Count; j++)
					{
						// Blocks that already carry an element keep it and are still appended.
						if (blocks[j].StructureElement == null)
						{
							if (blocks[j].Action == null)
							{
								blocks[j].StructureElement = new PdfStructureElement("Span");
							}
							else
							{
								blocks[j].StructureElement = new PdfStructureElement("Link");
							}
						}
						structureElement.AppendChild(blocks[j].StructureElement);
					}
				}
				else
				{
					structureElement.AppendChild(formattedContent.Paragraphs[i].StructureElement);
				}
			}
		}
	}
}
