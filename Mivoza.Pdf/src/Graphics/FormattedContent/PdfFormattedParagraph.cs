using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents formatted paragraph that can be used to create PDF markup.
    /// </summary>
    public class PdfFormattedParagraph
    {
        private PdfFormattedBlockCollection blockCollection;

        private PdfStringHorizontalAlign horizontalAlign;
        private PdfFormattedParagraphLineSpacing lineSpacingMode;
        private double lineSpacing;
        private double spacingBefore;
        private double spacingAfter;
        private double firstLineIndent;
        private double leftIndentation;
        private double rightIndentation;
        private PdfFormattedBlock bullet;
        private PdfStructureElement structureElement;
        private PdfBrush backgroundColor;
        private double outputBaselineOffset;

        /// <summary>
        /// Initializes a new instance of a PdfFormattedParagraph class.
        /// </summary>
        public PdfFormattedParagraph()
        {
            blockCollection = new PdfFormattedBlockCollection();
            horizontalAlign = PdfStringHorizontalAlign.Left;
            lineSpacingMode = PdfFormattedParagraphLineSpacing.Single;
        }

        /// <summary>
        /// Initializes a new instance of a PdfFormattedParagraph class.
        /// </summary>
        /// <param name="text">Content of the paragraph.</param>
        public PdfFormattedParagraph(string text)
            : this()
        {
            blockCollection.Add(new PdfFormattedTextBlock(text));
        }

        /// <summary>
        /// Initializes a new instance of a PdfFormattedParagraph class.
        /// </summary>
        /// <param name="text">Content of the paragraph.</param>
        /// <param name="font">The font that will be applied to content of the paragraph.</param>
        public PdfFormattedParagraph(string text, PdfFont font)
            : this()
        {
            blockCollection.Add(new PdfFormattedTextBlock(text, font));
        }

        /// <summary>
        /// Initializes a new instance of a PdfFormattedParagraph class.
        /// </summary>
        /// <param name="blocks">Collection of formatted blocks that the paragraph consists of.</param>
        public PdfFormattedParagraph(params PdfFormattedBlock[] blocks)
            : this()
        {
            if (blocks == null)
            {
                throw new ArgumentNullException("blocks");
            }

            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i] != null)
                {
                    blockCollection.Add(blocks[i]);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of a PdfFormattedParagraph class.
        /// </summary>
        /// <param name="source">Source paragraph.</param>
        public PdfFormattedParagraph(PdfFormattedParagraph source)
            : this()
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            horizontalAlign = source.horizontalAlign;
            lineSpacingMode = source.lineSpacingMode;
            lineSpacing = source.lineSpacing;
            spacingBefore = source.spacingBefore;
            spacingAfter = source.spacingAfter;
            firstLineIndent = source.firstLineIndent;
            leftIndentation = source.leftIndentation;
            rightIndentation = source.rightIndentation;
            bullet = source.bullet;

            for (int i = 0; i < source.Blocks.Count; i++)
            {
                if (source.Blocks[i] != null)
                {
                    blockCollection.Add(source.Blocks[i]);
                }
            }
        }

        /// <summary>
        /// Gets collection of the paragraph's blocks.
        /// </summary>
        public PdfFormattedBlockCollection Blocks
        {
            get
            {
                return blockCollection;
            }
        }

        /// <summary>
        /// Gets or sets horizontal aligment of the paragraph.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return horizontalAlign;
            }

            set
            {
                horizontalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets line spacing mode.
        /// </summary>
        public PdfFormattedParagraphLineSpacing LineSpacingMode
        {
            get
            {
                return lineSpacingMode;
            }

            set
            {
                lineSpacingMode = value;
            }
        }

        /// <summary>
        /// Gets or sets line spacing value.
        /// </summary>
        public double LineSpacing
        {
            get
            {
                return lineSpacing;
            }

            set
            {
                lineSpacing = value;
            }
        }

        /// <summary>
        /// Gets or sets paragraph spacing before.
        /// </summary>
        public double SpacingBefore
        {
            get
            {
                return spacingBefore;
            }

            set
            {
                spacingBefore = value;
            }
        }

        /// <summary>
        /// Gets or sets paragraph spacing after.
        /// </summary>
        public double SpacingAfter
        {
            get
            {
                return spacingAfter;
            }

            set
            {
                spacingAfter = value;
            }
        }

        /// <summary>
        /// Gets or sets first line indent value.
        /// </summary>
        public double FirstLineIndent
        {
            get
            {
                return firstLineIndent;
            }

            set
            {
                firstLineIndent = value;
            }
        }

        /// <summary>
        /// Gets or sets left indentation value.
        /// </summary>
        public double LeftIndentation
        {
            get
            {
                return leftIndentation;
            }

            set
            {
                leftIndentation = value;
            }
        }

        /// <summary>
        /// Gets or sets right indentation value.
        /// </summary>
        public double RightIndentation
        {
            get
            {
                return rightIndentation;
            }

            set
            {
                rightIndentation = value;
            }
        }

        /// <summary>
        /// Gets or sets the bullet applied to the paragraph.
        /// </summary>
        public PdfFormattedBlock Bullet
        {
            get
            {
                return bullet;
            }

            // Clears the flag on the incoming block before storing it and sets it again
            // afterwards, so a block assigned as bullet always ends with IsBullet true. A bullet
            // that is replaced keeps its flag.
            set
            {
                if (value != null)
                {
                    value.IsBullet = false;
                }
                bullet = value;
                if (bullet != null)
                {
                    bullet.IsBullet = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets logical structure element that contains the paragraph.
        /// </summary>
        /// <remarks>The property should have value only when creating tagged PDF documents.</remarks>
        public PdfStructureElement StructureElement
        {
            get
            {
                return structureElement;
            }

            set
            {
                structureElement = value;
            }
        }

        /// <summary>
        /// Gets or sets the paragraph background color.
        /// </summary>
        public PdfBrush BackgroundColor
        {
            get
            {
                return backgroundColor;
            }

            set
            {
                backgroundColor = value;
            }
        }

        /// <summary>
        /// Gets or sets additional vertical offset of the paragraph background.
        /// </summary>
        public double BackgroundBaselineOffset
        {
            get
            {
                return outputBaselineOffset;
            }

            set
            {
                outputBaselineOffset = value;
            }
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        public override string ToString()
        {
            StringBuilder paragraphText = new StringBuilder();
            for (int i = 0; i < blockCollection.Count; i++)
            {
                paragraphText.Append(blockCollection[i].ToString());
            }
            return paragraphText.ToString();
        }

        /// <summary>
        /// Splits the paragraph into words. Each block is cut with SplitWords. When the previous
        /// word ends without a space or newline and the next piece starts without one, the two are
        /// glued into the same word, so a word may span blocks with different styles. Every block
        /// is cast to a text block, so a block of another type gives a null reference here.
        /// </summary>
        internal List<FormattedWord> Words
        {
            get
            {
                List<FormattedWord> Result = new List<FormattedWord>();

                if (blockCollection.Count > 0)
                {
                    for (int i = 0; i < blockCollection.Count; i++)
                    {
                        List<PdfFormattedTextBlock> blocks = (blockCollection[i] as PdfFormattedTextBlock).SplitWords();

                        if (blocks.Count > 0)
                        {
                            int j = 0;

                            if (Result.Count > 0)
                            {
                                // The last word always has at least one piece, because words are
                                // created only together with a piece.
                                string lastValue = Result[Result.Count - 1].TextBlocks[Result[Result.Count - 1].TextBlocks.Count - 1].Text;
                                bool currentEndsWithSpace = lastValue.EndsWith(" ") || lastValue.EndsWith("\n");

                                string firstValue = blocks[0].Text;
                                bool nextStartsWithSpace = firstValue.StartsWith(" ") || firstValue.StartsWith("\n") || firstValue.StartsWith("\r");

                                if (!(currentEndsWithSpace || nextStartsWithSpace))
                                {
                                    Result[Result.Count - 1].TextBlocks.Add(blocks[0]);
                                    j++;
                                }
                            }

                            for (; j < blocks.Count; j++)
                            {
                                FormattedWord row = new FormattedWord();
                                Result.Add(row);
                                row.TextBlocks.Add(blocks[j]);
                            }
                        }
                    }
                }

                return Result;
            }
        }

        /// <summary>
        /// True when any block carries an action.
        /// </summary>
        internal bool HasActions
        {
            get
            {
                for (int i = 0; i < blockCollection.Count; i++)
                {
                    if (blockCollection[i].Action != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Represents collection of formatted paragraphs.
    /// </summary>
    public class PdfFormattedParagraphCollection : Collection<PdfFormattedParagraph>
    {
        internal PdfFormattedParagraphCollection()
        { }

        /// <summary>
        /// Create a new formatted paragraph instance with specified text content and add it to the collection.
        /// </summary>
        /// <param name="content">The text content of the paragraph.</param>
        /// <returns>The newly created formatted paragraph instance.</returns>
        public PdfFormattedParagraph Add(string content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            PdfFormattedParagraph paragraph = new PdfFormattedParagraph(content);

            Add(paragraph);

            return paragraph;
        }

        /// <summary>
        /// Create a new formatted paragraph instance with specified formatted blocks and add it to the collection.
        /// </summary>
        /// <param name="blocks">Collection of formatted blocks to create content of the paragraph.</param>
        /// <returns>The newly created formatted paragraph instance.</returns>
        public PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks)
        {
            if (blocks == null)
            {
                throw new ArgumentNullException("blocks");
            }

            PdfFormattedParagraph paragraph = new PdfFormattedParagraph(blocks);

            Add(paragraph);

            return paragraph;
        }
    }
}
