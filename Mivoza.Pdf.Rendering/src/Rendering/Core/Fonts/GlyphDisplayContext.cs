/*
 * Carries the data for drawing one glyph: its shape as vector paths or as a rendering surface, its
 * X and Y position, and its glyph index. The properties are plain get/set wrappers with no checks,
 * so any combination of values can be stored.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GlyphDisplayContext
    {
        /// <summary>
        /// Neither glyph form is required; a new context leaves both null.
        /// </summary>
        GlyphDefinition gd;
        PdfRenderingSurface image;
        double x;
        double y;
        int index;

        /// <summary>
        /// The default constructor leaves X, Y and GlyphIndex at zero until callers set them.
        /// </summary>
        public GlyphDisplayContext()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphDefinition VectorGlyph
        {
            get { return gd; }
            set { gd = value; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface BitmapGlyph
        {
            get { return image; }
            set { image = value; }
        }
        /// <summary>
        /// Stored as given, with no rounding or range check.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double X
        {
            get { return x; }
            set { x = value; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Y
        {
            get { return y; }
            set { y = value; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GlyphIndex
        {
            get { return index; }
            set { index = value; }
        }
    }
}
