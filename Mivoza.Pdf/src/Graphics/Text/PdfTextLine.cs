using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// <para>Represents a text line which has its reference text and rendering rectangle.</para>
    /// <para>It is used as a part of PdfTextLineCollection structure.</para>
    /// </summary>
    public class PdfTextLine
    {
        /// <summary>
        /// The text is the trimmed chunk, without trailing spaces, tabs or line breaks.
        /// </summary>
        private string _text;

        /// <summary>
        /// Width is the measured width of the trimmed text and height is the font height; the
        /// origin is at zero.
        /// </summary>
        private PdfVisualRectangle _rectangle;

        internal PdfTextLine(string text, PdfVisualRectangle rectangle)
        {
            _text = text;
            _rectangle = rectangle;
        }

        /// <summary>
        /// Gets the text of the line.
        /// </summary>
        public string Text
        {
            get { return _text; }
            // Only code inside the library can change the text or rectangle after a line is built.
            internal set { _text = value; }
        }

        /// <summary>
        /// Gets the rectangle that provides rendering coordinates of the Text.
        /// </summary>
        public PdfVisualRectangle Rectangle
        {
            get { return _rectangle; }
            internal set { _rectangle = value; }
        }
    }

    /// <summary>
    /// An immutable collection of PdfTextLine Entries.
    /// </summary>
    public class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
    {
        /// <summary>
        /// The base wraps the given list rather than taking a snapshot, so the caller must not
        /// change that list afterwards.
        /// </summary>
        internal PdfTextLineCollection(IList<PdfTextLine> list)
            : base(list)
        {
        }
    }
}
