/*
 * Holds one laid-out line of formatted blocks, the paragraph it belongs to and its
 * first/last/line-break flags, and computes the line's width and heights from the blocks on every
 * read. GetLeftOffset uses the paragraph settings to find the x position where the line starts.
 * MergeBlocks joins neighbouring blocks that accept each other, and TrimTrailingWhiteSpace strips
 * blanks from the end of the line. FormattedLineCollection adds up the heights of many lines.
 */
using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
    internal class FormattedLine
    {
        /// <summary>
        /// Created once in the constructor and read fresh by every size property, so edits to it
        /// show up at once.
        /// </summary>
        private PdfFormattedBlockCollection blocks;

        private bool endsWithLineBreak;
        private bool isFirstLine;
        private bool isLastLine;
        private PdfFormattedParagraph paragraph;
        private double leftOffset;
        private double buildNetwork;

        internal FormattedLine()
        {
            this.blocks = new PdfFormattedBlockCollection();
        }

        internal PdfFormattedBlockCollection Blocks
        {
            get
            {
                return blocks;
            }
        }

        /// <summary>
        /// Tallest LineHeight among the blocks, so a line with no blocks has height 0.
        /// </summary>
        internal double Height
        {
            get
            {
                double width = 0f;
                for (int i = 0; i < blocks.Count; i++)
                {
                    width = Math.Max(width, blocks[i].LineHeight);
                }
                return width;
            }
        }

        /// <summary>
        /// Largest ascent among the blocks, which is where the shared baseline sits below the line
        /// top; 0 for an empty line.
        /// </summary>
        internal double HeightAboveBaseline
        {
            get
            {
                double height = 0f;
                for (int i = 0; i < blocks.Count; i++)
                {
                    height = Math.Max(height, blocks[i].HeightAboveBaseline);
                }
                return height;
            }
        }

        internal double Width
        {
            get
            {
                double totalHeight = 0f;
                for (int i = 0; i < blocks.Count; i++)
                {
                    totalHeight += blocks[i].Width;
                }
                return totalHeight;
            }
        }

        internal bool EndsWithLineBreak
        {
            get
            {
                return endsWithLineBreak;
            }

            set
            {
                endsWithLineBreak = value;
            }
        }

        internal bool IsFirstLine
        {
            get
            {
                return isFirstLine;
            }

            set
            {
                isFirstLine = value;
            }
        }

        internal bool IsLastLine
        {
            get
            {
                return isLastLine;
            }

            set
            {
                isLastLine = value;
            }
        }

        internal PdfFormattedParagraph Paragraph
        {
            get
            {
                return paragraph;
            }

            set
            {
                paragraph = value;
            }
        }

        internal double LeftOffset
        {
            get
            {
                return leftOffset;
            }

            set
            {
                leftOffset = value;
            }
        }

        internal double BuildNetwork
        {
            get
            {
                return buildNetwork;
            }

            set
            {
                buildNetwork = value;
            }
        }

        /// <summary>
        /// Paragraph must be set, because every step reads it. The bullet width is added only on
        /// lines other than the first. The usable width is the size less both indentations and that
        /// bullet width. A positive FirstLineIndent moves only the first line right; a negative one
        /// moves every later line right by its size. Example: size 200, indents 10 and 5, no
        /// bullet, first line, FirstLineIndent 20, Width 100, centred: content width 185, offset 10
        /// + 20 + (185 - 100) / 2 = 72.5.
        /// </summary>
        internal static double GetLeftOffset(FormattedLine controller, double controllerSize)
        {
            double bulletHeight = controller.Paragraph.Bullet != null && !controller.IsFirstLine ? controller.Paragraph.Bullet.Width : 0f;

            double contentWidth = controllerSize - controller.Paragraph.LeftIndentation - controller.Paragraph.RightIndentation - bulletHeight;

            double leftOffset = controller.Paragraph.LeftIndentation + bulletHeight;

            if (controller.IsFirstLine)
            {
                if (controller.Paragraph.FirstLineIndent >= 0f)
                {
                    leftOffset += controller.Paragraph.FirstLineIndent;
                }
            }

            if (!controller.IsFirstLine)
            {
                if (controller.Paragraph.FirstLineIndent < 0f)
                {
                    leftOffset -= controller.Paragraph.FirstLineIndent;
                }
            }

            // Any other alignment keeps the indented offset. Centre adds half the free space and
            // right adds all of it, so a line wider than the content area shifts left.
            if (controller.Paragraph.HorizontalAlign == Pdf.Graphics.PdfStringHorizontalAlign.Center)
            {
                leftOffset += (contentWidth - controller.Width) / 2f;
            }
            else if (controller.Paragraph.HorizontalAlign == Pdf.Graphics.PdfStringHorizontalAlign.Right)
            {
                leftOffset = leftOffset + contentWidth - controller.Width;
            }

            return leftOffset;
        }

        /// <summary>
        /// Each block is tried against its right neighbour. After a merge, j keeps its index, so
        /// the grown block is tried against the next block. Example: in A, B, C, where A takes B
        /// but not C, the result is A+B, C after one merge and one failed check.
        /// </summary>
        internal void MergeBlocks()
        {
            int i = 0;
            int j = 1;
            while (j < blocks.Count)
            {
                if (blocks[i].CanMerge(blocks[j]))
                {
                    blocks[i].Merge(blocks[j]);
                    blocks.RemoveAt(j);
                }
                else
                {
                    i++;
                    j = i + 1;
                }
            }
        }

        /// <summary>
        /// Scans from the last block backwards and passes over blocks that are not text. A text
        /// block holding only spaces, tabs or line breaks is removed, except at index 0, where it
        /// stays unchanged. The first block with other text is trimmed and the scan stops.
        /// </summary>
        internal void TrimTrailingWhiteSpace()
        {
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                PdfFormattedTextBlock textBlock = blocks[i] as PdfFormattedTextBlock;
                if (textBlock != null)
                {
                    string result = textBlock.Text.TrimEnd(new char[] { ' ', '\r', '\n', '\t' });
                    if (result == "")
                    {
                        if (i > 0)
                        {
                            blocks.RemoveAt(i);
                        }
                    }
                    else
                    {
                        textBlock.Text = result;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collection of lines. AllocateNode sums Height over all lines.
    /// </summary>
    internal class FormattedLineCollection : Collection<FormattedLine>
    {
        internal FormattedLineCollection() { }

        /// <summary>
        /// Each line adds its tallest block, so an empty collection gives 0.
        /// </summary>
        internal double TotalHeight
        {
            get
            {
                double totalHeight = 0f;
                for (int i = 0; i < Count; i++)
                {
                    totalHeight += this[i].Height;
                }
                return totalHeight;
            }
        }
    }
}
