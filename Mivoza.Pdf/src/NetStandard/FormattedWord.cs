/*
 * Treats a word built from several formatted text pieces as one block, reporting their joined text
 * and summed width.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
    internal class FormattedWord : PdfFormattedBlock
    {
        private List<PdfFormattedTextBlock> textBlocks;

        internal FormattedWord()
        {
            textBlocks = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// Gets the text blocks that make up the word.
        /// </summary>
        internal List<PdfFormattedTextBlock> TextBlocks
        {
            get
            {
                return textBlocks;
            }
        }

        /// <summary>
        /// A single piece is returned directly without concatenation; with no pieces the result is
        /// the empty string.
        /// </summary>
        internal string Text
        {
            get
            {
                string tmp = "";
                if (textBlocks.Count == 1)
                {
                    tmp = textBlocks[0].Text;
                }
                else
                {
                    for (int i = 0; i < textBlocks.Count; i++)
                    {
                        tmp += textBlocks[i].Text;
                    }
                }
                return tmp;
            }
        }

        /// <summary>
        /// Sum of the pieces' Width values.
        /// </summary>
        internal override double Width
        {
            // Returns 0 when the word has no pieces, and is recomputed on every read.
            get
            {
                double width = 0f;
                for (int i = 0; i < textBlocks.Count; i++)
                {
                    width += (textBlocks[i]).Width;
                }
                return width;
            }
        }

        /// <summary>
        /// Overridable access to the text, returning the joined Text by default.
        /// </summary>
        public virtual string GetText()
        {
            return Text;
        }
    }
}
