/*
 * Holds one run of text with its font, colors, background offset and its own lists of superscript
 * and subscript runs, and reports its size to the layout code. Width adds the font's text width to
 * the wider of the two script lists, and the script offsets come from those runs'
 * HeightAboveBaseline. SplitWords cleans up the text and cuts it at spaces and newlines with
 * Slice. Each slice copies the styling but drops the scripts, which are then put back on the last
 * piece only. CanMerge and Merge let the caller join a following run that has the same styling and
 * no scripts by appending its text.
 */
using System;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;
using System.Collections.Generic;


namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents formatted text block that can be used to create PDF markup.
    /// </summary>
    public class PdfFormattedTextBlock : PdfFormattedBlock
    {
        #region Fields

        /// <summary>
        /// Backing value for JustifiedWidth; it starts at zero, is only stored here and is not
        /// copied by the internal copy constructor.
        /// </summary>
        private double whiteSpaces;
        /// <summary>
        /// Each constructor and the Text setter replace null with "", so the split and measuring
        /// code can read text without a null check.
        /// </summary>
        protected string text;
        private PdfFont font;
        private PdfBrush textColor;
        private PdfBrush backgroundColor;
        private double backgroundBaselineOffset;
        /// <summary>
        /// Both script lists are created in every constructor and are never null; the getters below
        /// hand out the live lists, so callers add script runs to them directly.
        /// </summary>
        private List<PdfFormattedTextBlock> superscript;
        private List<PdfFormattedTextBlock> subscript;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a PdfFormattedTextBlock class.
        /// </summary>
        public PdfFormattedTextBlock()
            : this("")
        {}

        /// <summary>
        /// Initializes a new instance of a PdfFormattedTextBlock class.
        /// </summary>
        /// <param name="text">Content of the block.</param>
        public PdfFormattedTextBlock(string text)
        {
            this.text = text != null ? text : "";
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10f);
            textColor = new PdfBrush(PdfRgbColor.Black);
            superscript = new List<PdfFormattedTextBlock>();
            subscript = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// Initializes a new instance of a PdfFormattedTextBlock class.
        /// </summary>
        /// <param name="text">Content of the block.</param>
        /// <param name="font">Font of the block.</param>
        public PdfFormattedTextBlock(string text, PdfFont font)
        {
            this.text = text != null ? text : "";
            // Unlike the Font setter, this constructor stores a null font as given; LineHeight,
            // HeightAboveBaseline and Width then report zero for the font part.
            this.font = font;
            textColor = new PdfBrush(PdfRgbColor.Black);
            superscript = new List<PdfFormattedTextBlock>();
            subscript = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// The copy shares the font, brushes, action and structure element with the source, but
        /// gets new script lists holding the same run objects, so later adds or clears on the copy
        /// leave the source's lists untouched.
        /// </summary>
        internal PdfFormattedTextBlock(PdfFormattedTextBlock block)
        {
            text = block.Text;
            font = block.Font;
            textColor = block.TextColor;
            backgroundColor = block.BackgroundColor;
            backgroundBaselineOffset = block.backgroundBaselineOffset;
            action = block.Action;
            StructureElement = block.StructureElement;
            superscript = new List<PdfFormattedTextBlock>();
            superscript.AddRange(block.Superscript);
            subscript = new List<PdfFormattedTextBlock>();
            subscript.AddRange(block.Subscript);
        }

        #endregion

        #region Private methods and properties

        internal override double LineHeight
        {
            get
            {
                if (font == null)
                {
                    return 0f;
                }
                return font.LineHeight;
            }
        }

        /// <summary>
        /// Uses the font's cap height as the height above the baseline, and zero when there is no
        /// font.
        /// </summary>
        internal override double HeightAboveBaseline
        {
            get
            {
                if (font == null)
                {
                    return 0f;
                }
                return font.CapHeight;
            }
        }

        internal override double Width
        {
            get
            {
                // Text width plus the wider of the two script lists, because superscript and
                // subscript sit over the same span. Example: text 50, superscripts 12, subscripts
                // 8 gives 62.
                double totalHeight = 0f;
                if (font != null && text != null)
                {
                    totalHeight = font.GetTextWidth(text);
                }
                totalHeight += Math.Max(SuperscriptWidth, SubscriptWidth);
                return totalHeight;
            }
        }

        internal double SuperscriptWidth
        {
            get
            {
                double supHeight = 0;
                // Each script run's Width includes its own scripts, so nested scripts count toward
                // this sum.
                for (int i = 0; i < superscript.Count; i++)
                {
                    supHeight += superscript[i].Width;
                }
                return supHeight;
            }
        }

        /// <summary>
        /// Raises superscripts by 0.65 of the tallest superscript's HeightAboveBaseline. Example: 10 and
        /// 8 give 10 - 5.2 = 4.8.
        /// </summary>
        internal double SuperscriptOffset
        {
            get
            {
                // With no superscripts the maximum stays 0, and the offset equals this block's own
                // HeightAboveBaseline.
                double supYDist = 0;
                for (int i = 0; i < superscript.Count; i++)
                {
                    supYDist = Math.Max(superscript[i].HeightAboveBaseline, supYDist);
                }
                return HeightAboveBaseline - 0.65 * supYDist;
            }
        }

        internal double SubscriptWidth
        {
            get
            {
                double subHeight = 0;
                for (int i = 0; i < subscript.Count; i++)
                {
                    subHeight += subscript[i].Width;
                }
                return subHeight;
            }
        }

        /// <summary>
        /// Offset of subscripts, which is negative: 0.3 of the largest subscript HeightAboveBaseline.
        /// Example: 8 gives -2.4.
        /// </summary>
        internal double SubscriptOffset
        {
            get
            {
                // With no subscripts the maximum stays 0 and the offset is zero.
                double subYDist = 0;
                for (int i = 0; i < subscript.Count; i++)
                {
                    subYDist = Math.Max(subscript[i].HeightAboveBaseline, subYDist);
                }
                return subYDist * -0.3;
            }
        }

        internal override double JustifiedWidth
        {
            get
            {
                return whiteSpaces;
            }

            set
            {
                whiteSpaces = value;
            }
        }

        /// <summary>
        /// Only the space character counts here; a newline or tab does not, because tabs become
        /// spaces only in SplitWords output.
        /// </summary>
        internal override bool HasSpace
        {
            get
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Public methods and properties

        /// <summary>
        /// Gets or sets text content of the block.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value != null ? value : "";
            }
        }

        /// <summary>
        /// Gets or sets font applied to the block content.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }

            set
            {
                // Null is rejected here even though the two-argument constructor accepts it.
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }
                font = value;
            }
        }

        /// <summary>
        /// Gets or sets color applied to the block content.
        /// </summary>
        public PdfBrush TextColor
        {
            get
            {
                return textColor;
            }

            set
            {
                textColor = value;
            }
        }

        /// <summary>
        /// Gets or sets text background color.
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
        /// Gets or sets additional vertical offset of the block background.
        /// </summary>
        public double BackgroundBaselineOffset
        {
            get
            {
                return backgroundBaselineOffset;
            }

            set
            {
                backgroundBaselineOffset = value;
            }
        }

        /// <summary>
        /// Gets list of text blocks that define the superscript text.
        /// </summary>
        public List<PdfFormattedTextBlock> Superscript
        {
            get
            {
                return superscript;
            }
        }

        /// <summary>
        /// Gets list of text blocks that define the subscript text.
        /// </summary>
        public List<PdfFormattedTextBlock> Subscript
        {
            get
            {
                return subscript;
            }
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        public override string ToString()
        {
            return text;
        }

        #endregion

        /// <summary>
        /// The first argument is the start index and the second the length given to Substring,
        /// which throws when they go past the text. The piece keeps the styling and action through
        /// the copy constructor but carries no scripts. Example: Slice(6, 5) on "Hello world" gives
        /// "world".
        /// </summary>
        internal virtual PdfFormattedTextBlock Slice(int path, int allocateDockingPane)
        {
            PdfFormattedTextBlock block = new PdfFormattedTextBlock(this);
            block.Text = Text.Substring(path, allocateDockingPane);
            block.Superscript.Clear();
            block.Subscript.Clear();
            return block;
        }

        /// <summary>
        /// Returns the pieces in order, each keeping its trailing spaces or newline. Example: "ab
        /// cd\nef" gives "ab  ", "cd\n" and "ef". Text that is empty gives an empty list.
        /// </summary>
        internal List<PdfFormattedTextBlock> SplitWords()
        {
            List<PdfFormattedTextBlock> blocks = new List<PdfFormattedTextBlock>();

            PdfFormattedTextBlock newBlock = null;

            int i = 0;
            int j = -1;

            // Carriage returns are dropped and each tab becomes one space, so only ' ' and '\n'
            // are left to split on.
            string tmp = text.Replace("\r", "");
            tmp = tmp.Replace("\t", " ");

            // Working copy with no scripts whose text is the cleaned string; every piece is sliced
            // from it, so start indexes refer to the cleaned text.
            PdfFormattedTextBlock block = Slice(0, Text.Length);
            block.Text = tmp;

            char[] charsToFind = new char[] { ' ', '\n' };
            // The loop stops when j equals i, which happens only in the not-found branch; at the
            // end of the text IndexOfAny starting at tmp.Length returns -1 and yields an empty
            // slice.
            while (i != j)
            {
                j = tmp.IndexOfAny(charsToFind, i);
                if (j == -1)
                {
                    newBlock = block.Slice(i, tmp.Length - i);
                    j = i;
                }
                else
                {
                    // Skips the whole run of spaces so they stay with the preceding word. Example
                    // "ab  cd": the space is found at 2 and j moves to 4.
                    while (j < tmp.Length && tmp[j] == ' ')
                    {
                        j++;
                    }

                    // When the spaces end at a newline, j stays on it so the newline joins the
                    // same piece. For example "a \nb" gives "a \n" and then "b".
                    if (j < tmp.Length && tmp[j] == '\n')
                    {
                        // nothing to do
                    }
                    else
                    {
                        // Steps back onto the last space, so the slice ends there and the next
                        // word starts at j + 1. Leading spaces therefore form a piece of their
                        // own, as in "  x" giving "  " then "x".
                        j--;
                    }

                    newBlock = block.Slice(i, j - i + 1);

                    i = j + 1;
                }

                // Empty slices, from an empty text or from a text ending in a separator, are
                // dropped.
                if (newBlock.Text.Length > 0)
                {
                    blocks.Add(newBlock);
                }
            }

            if (blocks.Count > 0)
            {
                // The scripts go only on the last piece, so in the paragraph's word list they
                // follow the final word of this run; with no pieces they are not carried over.
                blocks[blocks.Count - 1].Superscript.AddRange(superscript);
                blocks[blocks.Count - 1].Subscript.AddRange(subscript);
            }

            return blocks;
        }

        /// <summary>
        /// Needs the same font, text color, background color and action, and no scripts on either
        /// block; background offset and structure element are not compared. Non-text blocks never
        /// merge.
        /// </summary>
        internal override bool CanMerge(PdfFormattedBlock nextBlock)
        {
            bool result = false;
            PdfFormattedTextBlock textBlock = nextBlock as PdfFormattedTextBlock;
            if (textBlock != null)
            {
                result = font == textBlock.Font &&
                         textColor == textBlock.TextColor &&
                         backgroundColor == textBlock.BackgroundColor &&
                         action == textBlock.Action &&
                         !(superscript.Count > 0 || subscript.Count > 0 || textBlock.superscript.Count > 0 || textBlock.subscript.Count > 0);
            }

            // This check comes after the text comparison and overrides it, so an
            // AssistantDictionary block is never merged.
            if (nextBlock is AssistantDictionary)
            {
                result = false;
            }

            return result;
        }

        internal override void Merge(PdfFormattedBlock block)
        {
            // Merge does not call CanMerge itself, so the caller checks first; a block that is not
            // a text block is ignored and nothing changes.
            PdfFormattedTextBlock textBlock = block as PdfFormattedTextBlock;
            if (textBlock != null)
            {
                text += textBlock.Text;
                superscript.AddRange(textBlock.superscript);
                subscript.AddRange(textBlock.subscript);
            }
        }
    }
}
