using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Formatted (rich) text: paragraphs of styled blocks, laid out in lines for a width. The lines
	/// of the last width (the word wrap state) are kept until the width changes or the state is
	/// cleared.
	/// </summary>
	public class PdfFormattedContent
	{
		private PdfFormattedParagraphCollection paragraphs;
		private PdfStructureElement structureElement;
		private bool keepWordWrapState;

		private FormattedLineCollection lines;
		private List<List<PdfFormattedTextBlock>> lineSources;
		private List<PdfFormattedParagraph> lineParagraphs;
		private double wrapWidth;
		private double layoutWidth;

		/// <summary>
		/// Initializes empty formatted content.
		/// </summary>
		public PdfFormattedContent()
		{
			paragraphs = new PdfFormattedParagraphCollection();
		}

		/// <summary>
		/// Initializes formatted content with copies of the paragraphs of another content.
		/// </summary>
		public PdfFormattedContent(PdfFormattedContent source)
			: this()
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			for (int i = 0; i < source.paragraphs.Count; i++)
			{
				PdfFormattedParagraph paragraph = new PdfFormattedParagraph(source.paragraphs[i]);
				paragraph.StructureElement = source.paragraphs[i].StructureElement;
				paragraph.BackgroundColor = source.paragraphs[i].BackgroundColor;
				paragraph.BackgroundBaselineOffset = source.paragraphs[i].BackgroundBaselineOffset;
				paragraphs.Add(paragraph);
			}
			structureElement = source.structureElement;
			keepWordWrapState = source.keepWordWrapState;
		}

		/// <summary>
		/// Gets the paragraphs of the content.
		/// </summary>
		public PdfFormattedParagraphCollection Paragraphs
		{
			get { return paragraphs; }
		}

		/// <summary>
		/// Gets or sets the logical structure element that contains the content.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return structureElement; }
			set { structureElement = value; }
		}

		/// <summary>
		/// Gets the height of the content laid out for the width it was last drawn or split with
		/// (no wrapping before that).
		/// </summary>
		public double Height
		{
			get
			{
				double fitHeight;
				Wrap(wrapWidth);
				GetNumberOfLinesFittingIntoBox(double.MaxValue, out fitHeight);
				return fitHeight;
			}
		}

		/// <summary>
		/// The width of the layout: the wrap width, or the widest line when not wrapped.
		/// </summary>
		internal double Width
		{
			get
			{
				Wrap(wrapWidth);
				return layoutWidth;
			}
		}

		/// <summary>
		/// Whether a flow content made from this content keeps its lines.
		/// </summary>
		internal bool KeepWordWrapState
		{
			get { return keepWordWrapState; }
			set { keepWordWrapState = value; }
		}

		/// <summary>
		/// The lines of the last layout.
		/// </summary>
		internal FormattedLineCollection Lines
		{
			get { return Wrap(wrapWidth); }
		}

		/// <summary>
		/// Drops the lines, so the next use lays the content out again.
		/// </summary>
		internal void ClearWordWrapState()
		{
			lines = null;
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < paragraphs.Count; i++)
			{
				text.Append(i > 0 ? " " : "").Append(paragraphs[i].ToString());
			}
			return text.ToString();
		}

		/// <summary>
		/// Lays the paragraphs out in lines no wider than width (0: no wrapping, lines break only
		/// at newlines) and returns the lines.
		/// </summary>
		internal FormattedLineCollection Wrap(double width)
		{
			if (lines != null && width == wrapWidth)
			{
				return lines;
			}
			wrapWidth = width;
			lines = new FormattedLineCollection();
			lineSources = new List<List<PdfFormattedTextBlock>>();
			lineParagraphs = new List<PdfFormattedParagraph>();
			List<double> available = new List<double>();
			double widest = 0;

			for (int p = 0; p < paragraphs.Count; p++)
			{
				PdfFormattedParagraph paragraph = paragraphs[p];
				double bulletWidth = paragraph.Bullet != null ? paragraph.Bullet.Width : 0;
				FormattedLine line = null;
				List<PdfFormattedTextBlock> sources = null;
				double lineWidth = 0;
				double lineSpace = 0;
				bool newLine = true;
				List<FormattedWord> words = paragraph.Words;
				for (int w = 0; w <= words.Count; w++)
				{
					if (newLine)
					{
						bool first = line == null;
						line = new FormattedLine();
						line.Paragraph = paragraph;
						line.IsFirstLine = first;
						sources = new List<PdfFormattedTextBlock>();
						lines.Add(line);
						lineSources.Add(sources);
						lineParagraphs.Add(paragraph);
						lineSpace = first
							? width - paragraph.LeftIndentation - paragraph.RightIndentation - Math.Max(paragraph.FirstLineIndent, 0)
							: width - paragraph.LeftIndentation - paragraph.RightIndentation - bulletWidth - Math.Max(-paragraph.FirstLineIndent, 0);
						available.Add(lineSpace);
						lineWidth = first ? bulletWidth : 0;
						newLine = false;
					}
					if (w == words.Count)
					{
						break;
					}
					FormattedWord word = words[w];
					List<PdfFormattedTextBlock> pieces = word.TextBlocks;
					PdfFormattedTextBlock last = pieces[pieces.Count - 1];
					string trailing = last.Text.Substring(last.Text.TrimEnd(' ', '\n').Length);
					double wordWidth = word.Width;
					double trailingWidth = last.Font != null ? last.Font.GetTextWidth(trailing.Replace("\n", "")) : 0;
					if (width > 0 && sources.Count > 0 && lineWidth + wordWidth - trailingWidth > lineSpace)
					{
						newLine = true;
						w--;
						continue;
					}
					for (int i = 0; i < pieces.Count; i++)
					{
						PdfFormattedTextBlock piece = pieces[i].Slice(0, pieces[i].Text.Length);
						piece.Superscript.AddRange(pieces[i].Superscript);
						piece.Subscript.AddRange(pieces[i].Subscript);
						line.Blocks.Add(piece);
						sources.Add(pieces[i]);
					}
					lineWidth += wordWidth;
					if (trailing.EndsWith("\n"))
					{
						line.EndsWithLineBreak = true;
						newLine = w < words.Count - 1;
					}
				}
				line.IsLastLine = true;
			}

			for (int i = 0; i < lines.Count; i++)
			{
				lines[i].TrimTrailingWhiteSpace();
				lines[i].MergeBlocks();
				// The bullet goes in front of the first line after the merge, so it stays a block
				// of its own; a copy, because laying out changes the blocks.
				PdfFormattedTextBlock bullet = lines[i].Paragraph.Bullet as PdfFormattedTextBlock;
				if (lines[i].IsFirstLine && bullet != null)
				{
					PdfFormattedTextBlock bulletCopy = bullet.Slice(0, bullet.Text.Length);
					bulletCopy.IsBullet = true;
					lines[i].Blocks.Insert(0, bulletCopy);
				}
				double used = width - available[i];
				widest = Math.Max(widest, used + lines[i].Width);
			}
			layoutWidth = width > 0 ? width : widest;

			for (int i = 0; i < lines.Count; i++)
			{
				FormattedLine line = lines[i];
				PdfFormattedParagraph paragraph = line.Paragraph;
				line.LeftOffset = FormattedLine.GetLeftOffset(line, layoutWidth);
				if (paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !line.IsLastLine && !line.EndsWithLineBreak)
				{
					Justify(line, available[i] + layoutWidth - width);
				}
			}
			return lines;
		}

		/// <summary>
		/// Shares the free space of a justified line out among its blocks by their spaces.
		/// </summary>
		private static void Justify(FormattedLine line, double lineSpace)
		{
			double extra = lineSpace - line.Width;
			int totalSpaces = 0;
			for (int i = 0; i < line.Blocks.Count; i++)
			{
				totalSpaces += CountSpaces(line.Blocks[i]);
			}
			for (int i = 0; i < line.Blocks.Count; i++)
			{
				PdfFormattedBlock block = line.Blocks[i];
				block.JustifiedWidth = block.Width + (totalSpaces > 0 && extra > 0 ? extra * CountSpaces(block) / totalSpaces : 0);
			}
		}

		private static int CountSpaces(PdfFormattedBlock block)
		{
			PdfFormattedTextBlock textBlock = block as PdfFormattedTextBlock;
			int count = 0;
			if (textBlock != null && !textBlock.IsBullet)
			{
				foreach (char c in textBlock.Text)
				{
					if (c == ' ')
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// How far down line i moves the content: the paragraph spacing around it and its line
		/// height by the paragraph's line spacing (the last line of a paragraph takes its plain
		/// line height).
		/// </summary>
		private static double LineAdvance(FormattedLine line)
		{
			PdfFormattedParagraph paragraph = line.Paragraph;
			double advance = 0;
			if (line.IsFirstLine)
			{
				advance += paragraph.SpacingBefore;
			}
			if (line.IsLastLine)
			{
				return advance + paragraph.SpacingAfter + line.Height;
			}
			switch (paragraph.LineSpacingMode)
			{
				case PdfFormattedParagraphLineSpacing.Exact:
					return advance + paragraph.LineSpacing;
				case PdfFormattedParagraphLineSpacing.Multiple:
					return advance + line.Height * paragraph.LineSpacing;
				default:
					return advance + line.Height;
			}
		}

		/// <summary>
		/// Returns how many of the laid-out lines fit into the height, and the height they take.
		/// </summary>
		internal int GetNumberOfLinesFittingIntoBox(double height, out double fitHeight)
		{
			FormattedLineCollection laidOut = Wrap(wrapWidth);
			fitHeight = 0;
			int count = 0;
			while (count < laidOut.Count)
			{
				double next = fitHeight + LineAdvance(laidOut[count]);
				if (next > height + 0.001)
				{
					break;
				}
				fitHeight = next;
				count++;
			}
			return count;
		}

		/// <summary>
		/// Lays the content out for the width and takes the lines that fit into the height out of
		/// it. Returns them as new content, or null when not even one line fits; this content keeps
		/// the rest.
		/// </summary>
		public PdfFormattedContent SplitByBox(double width, double height)
		{
			return SplitByBox(width, height, false);
		}

		/// <summary>
		/// As SplitByBox(width, height); both parts keep their word wrap state when
		/// keepWordWrapState is set.
		/// </summary>
		public PdfFormattedContent SplitByBox(double width, double height, bool keepWordWrapState)
		{
			Wrap(width);
			double fitHeight;
			int count = GetNumberOfLinesFittingIntoBox(height, out fitHeight);
			if (count == 0)
			{
				return null;
			}

			PdfFormattedContent result = new PdfFormattedContent();
			result.structureElement = structureElement;
			PdfFormattedParagraphCollection rest = new PdfFormattedParagraphCollection();
			int lineIndex = 0;
			for (int p = 0; p < paragraphs.Count; p++)
			{
				PdfFormattedParagraph paragraph = paragraphs[p];
				int start = lineIndex;
				while (lineIndex < lines.Count && lineParagraphs[lineIndex] == paragraph)
				{
					lineIndex++;
				}
				if (lineIndex <= count)
				{
					result.paragraphs.Add(paragraph);
				}
				else if (start >= count)
				{
					rest.Add(paragraph);
				}
				else
				{
					PdfFormattedParagraph head = CopyParagraph(paragraph, start, count);
					PdfFormattedParagraph tail = CopyParagraph(paragraph, count, lineIndex);
					head.SpacingAfter = 0;
					tail.SpacingBefore = 0;
					tail.FirstLineIndent = 0;
					tail.Bullet = null;
					result.paragraphs.Add(head);
					rest.Add(tail);
				}
			}

			paragraphs = rest;
			lines = null;
			this.keepWordWrapState = keepWordWrapState;
			result.keepWordWrapState = keepWordWrapState;
			Wrap(width);
			result.Wrap(width);
			return result;
		}

		/// <summary>
		/// A paragraph with the paragraph's settings and the text of the lines from start to end
		/// (exclusive).
		/// </summary>
		private PdfFormattedParagraph CopyParagraph(PdfFormattedParagraph paragraph, int start, int end)
		{
			PdfFormattedParagraph copy = new PdfFormattedParagraph(paragraph);
			copy.Blocks.Clear();
			copy.StructureElement = paragraph.StructureElement;
			copy.BackgroundColor = paragraph.BackgroundColor;
			copy.BackgroundBaselineOffset = paragraph.BackgroundBaselineOffset;
			for (int i = start; i < end; i++)
			{
				for (int j = 0; j < lineSources[i].Count; j++)
				{
					copy.Blocks.Add(lineSources[i][j]);
				}
			}
			return copy;
		}
	}
}
