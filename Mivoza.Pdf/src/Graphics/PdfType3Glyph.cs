using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF type 3 glyph.
    /// </summary>
    public class PdfType3Glyph : PdfContentStreamContainer
    {
        private byte glyphCode;
        private int unicodeCodePoint;
        private PdfGraphics graphics;
        private PdfSize glyphSize;

        /// <summary>
        /// Creates PDF type 3 glyph instance.
        /// </summary>
        /// <param name="code">Glyph code to use in text displaying operatios.</param>
        public PdfType3Glyph(byte code)
            : this(code, null)
        {
        }

        /// <summary>
        /// Creates PDF type 3 glyph instance.
        /// </summary>
        /// <param name="code">Glyph code to use in text displaying operatios.</param>
        /// <param name="size">Glyph horizontal and vertical size.</param>
        public PdfType3Glyph(byte code, PdfSize size)
            : this(code, size, null)
        {
        }

        /// <summary>
        /// Creates PDF type 3 glyph instance.
        /// </summary>
        /// <param name="code">Glyph code to use in text displaying operatios.</param>
        /// <param name="size">Glyph horizontal and vertical size.</param>
        /// <param name="bbox">Glyph bounding box.</param>
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox)
            : this(code, size, bbox, false)
        {
        }

        /// <summary>
        /// Creates PDF type 3 glyph instance.
        /// </summary>
        /// <param name="code">Glyph code to use in text displaying operatios.</param>
        /// <param name="size">Glyph horizontal and vertical size.</param>
        /// <param name="bbox">Glyph bounding box.</param>
        /// <param name="coloredGlyph">Specifies whether colors in the glyph are specified explicitly. If true glyph can have any colors. If false default color will be applied to the glyph.</param>
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox, bool coloredGlyph)
            : this(code, (int)code, size, bbox, coloredGlyph)
        {
        }

        /// <summary>
        /// Every glyph stream starts with d0 (colored) or d1 (uncolored with bbox), a Type 3 rule
        /// that must precede all drawing.
        /// </summary>
        internal PdfType3Glyph(byte code, int codePoint, PdfSize size, PdfStandardRectangle bbox, bool coloredGlyph)
            : base(new PdfCosStream())
        {
            glyphCode = code;
            unicodeCodePoint = codePoint;
            if (size == null)
            {
                size = new PdfSize(0, 0);
            }

            glyphSize = size;
            if (bbox == null)
            {
                // A null bbox gives an empty rectangle, so d1 then writes zero bounds.
                bbox = new PdfStandardRectangle();
            }

            graphics = new PdfGraphics(this);
            graphics.CosContentStream = contentStreamContainer as PdfCosStream;
            graphics.CosContentStream.InternalStream = new PdfBlockStream();
            if (coloredGlyph)
            {
                PdfTokenWriter.WriteNumbers(graphics.CosContentStream.InternalStream, new double[] { size.Width });
                PdfTokenWriter.WriteText(graphics.CosContentStream.InternalStream, " 0 d0\n");
            }
            else
            {
                PdfTokenWriter.WriteNumbers(graphics.CosContentStream.InternalStream, new double[] { size.Width, 0, bbox.LLX, bbox.LLY, bbox.URX, bbox.URY });
                PdfTokenWriter.WriteText(graphics.CosContentStream.InternalStream, " d1\n");
            }

            // Sets the initial drawing area to the glyph size.
            ContentOperatorWriter.PageTransform(graphics.CosContentStream.InternalStream, 0, 0, size.Width, size.Height, 0);
        }

        internal byte GlyphCode
        {
            get
            {
                return glyphCode;
            }
        }

        internal int UnicodeCodePoint
        {
            get
            {
                return unicodeCodePoint;
            }
        }

        /// <summary>
        /// Gets <see cref="PdfGraphics"/> object that represents glyph graphics device surface.
        /// </summary>
        public PdfGraphics Graphics
        {
            get
            {
                return graphics;
            }
        }

        /// <summary>
        /// Gets actual size of the glyph, it can be used to determine glyph size for correct text formatting.
        /// If true size is not specified an empty glyph is created.
        /// </summary>
        public PdfSize Size
        {
            get
            {
                return glyphSize;
            }
        }
    }
}
