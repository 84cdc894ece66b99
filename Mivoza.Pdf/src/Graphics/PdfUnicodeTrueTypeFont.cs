/*
 * Exposes a TrueType or OpenType font as a PdfTrueTypeFont subclass whose constructors all lead
 * into a base constructor. The path and stream overloads fill in index 0 and a null feature set
 * when none is given, and always pass true as the base's fifth argument, so every font built
 * through them takes the same base route. The dictionary overload wraps a font already present in
 * a parsed document, and the copy overloads duplicate another instance through the base copy
 * constructor. The class declares no fields; EnableTextCopy reads and writes the inherited
 * enableTextCopy field.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a unicode TrueType font in a PDF document, get it by loading an OpenType or TrueType font
    /// from a file or a stream.
    /// </summary>
    public class PdfUnicodeTrueTypeFont : PdfTrueTypeFont
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfTrueTypeFont class from an existing font dictionary, the 
        /// font dictionary must specify a true type font subtype.
        /// </summary>
        /// <param name="cosFontDictionary">A font dictionary object.</param>
        /// <param name="reservedInternal">Must be true if the object is created with the PdfParser class, otherwise false.</param>
        internal PdfUnicodeTrueTypeFont(PdfCosDictionary cosFontDictionary, bool reservedInternal)
            : base(cosFontDictionary, reservedInternal)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="path">The path to the TrueType or OpenType font file.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        public PdfUnicodeTrueTypeFont(string path, double size, bool embed)
            : this(path, 0, size, embed, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="path">The path to the TrueType or OpenType font file.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        /// <param name="fontFeatures">The font features.</param>
        public PdfUnicodeTrueTypeFont(string path, double size, bool embed, PdfTrueTypeFontFeatures fontFeatures)
            : this(path, 0, size, embed, fontFeatures)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="path">The path to the TrueType or OpenType font file, can be a true type font collection.</param>
        /// <param name="index">The font index in TrueType or OpenType font collection, zero based.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        public PdfUnicodeTrueTypeFont(string path, int index, double size, bool embed)
            : this(path, index, size, embed, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="path">The path to the TrueType or OpenType font file, can be a true type font collection.</param>
        /// <param name="index">The font index in TrueType or OpenType font collection, zero based.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        /// <param name="fontFeatures">The font features.</param>
        public PdfUnicodeTrueTypeFont(string path, int index, double size, bool embed, PdfTrueTypeFontFeatures fontFeatures)
            : base(path, index, size, embed, true, fontFeatures)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="stream">The stream with the TrueType or OpenType font file, must be positioned at the start.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed)
            : this(stream, 0, size, embed, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="stream">The stream with the TrueType or OpenType font file, must be positioned at the start.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        /// <param name="fontFeatures">The font features.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed, PdfTrueTypeFontFeatures fontFeatures)
            : this(stream, 0, size, embed, fontFeatures)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="stream">The stream with the TrueType or OpenType font file, can be a true type font collection, must be positioned at the start.</param>
        /// <param name="index">The font index in TrueType or OpenType font collection, zero based.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, int index, double size, bool embed)
            : this(stream, index, size, embed, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class using an existing font.
        /// </summary>
        /// <param name="stream">The stream with the TrueType or OpenType font file, can be a true type font collection, must be positioned at the start.</param>
        /// <param name="index">The font index in TrueType or OpenType font collection, zero based.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        /// <param name="fontFeatures">The font features.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, int index, double size, bool embed, PdfTrueTypeFontFeatures fontFeatures)
            : base(stream, index, size, embed, true, fontFeatures)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class with the exact equal parameters of the specified PdfUnicodeTrueTypeFont.
        /// </summary>
        /// <param name="font">The PdfUnicodeTrueTypeFont to copy settings from.</param>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font) :
            base(font)
        {
            //do not add a new member here, as this would break inheritance for derived classes
        }

        /// <summary>
        /// Initializes a new instance of the PdfUnicodeTrueTypeFont class with the exact equal parameters of the specified PdfUnicodeTrueTypeFont and the specified size.
        /// </summary>
        /// <param name="font">The PdfUnicodeTrueTypeFont to copy settings from.</param>
        /// <param name="size">The font size in points.</param>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size)
            : this(font)
        {
            // Runs after the full copy, so the given size replaces the copied size while every
            // other setting stays as copied.
            this.Size = size;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Gets or sets a value indicating whether unicode text is copyable to the clipboard when viewing the document.
        /// </summary>
        /// <value>
        /// true if unicode text is copyable to the clipboard, otherwise false.
        /// </value>
        public bool EnableTextCopy
        {
            // A direct pass-through to the inherited enableTextCopy field, with no validation or
            // side effect in this class.
            get { return this.enableTextCopy; }
            set { this.enableTextCopy = value; }
        }
        #endregion
    }
}
