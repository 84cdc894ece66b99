/*
 * A formatted text block that also carries one char value, which the copy constructor and Slice
 * keep when a piece of the block is cut out.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
    internal class AssistantDictionary : PdfFormattedTextBlock
    {
        char character;

        internal AssistantDictionary() : base("")
        { }

        internal AssistantDictionary(string text) : base(text)
        { }

        internal AssistantDictionary(string text, PdfFont font) : base(text, font)
        { }

        /// <summary>
        /// Slice builds its result through this constructor, so the char travels with every slice.
        /// </summary>
        internal AssistantDictionary(AssistantDictionary source) : base(source)
        {
            this.character = source.character;
        }

        internal char Character
        {
            get { return this.character; }
            set { this.character = value; }
        }

        internal override PdfFormattedTextBlock Slice(int startIndex, int length)
        {
            var ch = new AssistantDictionary(this);
            // For text "hello", Slice(1, 3) gives "ell" with the same Character; a range past the
            // text's end makes Substring throw.
            ch.Text = this.Text.Substring(startIndex, length);
            return ch;
        }
    }
}
