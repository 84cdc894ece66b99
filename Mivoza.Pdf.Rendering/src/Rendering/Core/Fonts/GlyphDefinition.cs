/*
 * Holds a glyph's vector outline as a list of GraphicPath objects, which starts empty when the
 * object is constructed.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GlyphDefinition
    {
        List<GraphicPath> list;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphDefinition()
        {
            list = new List<GraphicPath>();
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so assembly code fills the glyph by
        /// adding to it.
        /// </summary>
        internal List<GraphicPath> Paths
        {
            get { return list; }
        }
    }
}
