using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Font programs used in place of the fonts a page names. Keys are font names with the
    /// leading slash ("/Helvetica"), "/Default" for every font that is not embedded, and a key
    /// ending in ";forcesubstitution" to replace even an embedded font.
    /// </summary>
    public class PdfFontSubstitution
    {
        private Dictionary<string, Stream> mappings = new Dictionary<string, Stream>();
        private Dictionary<string, RenderFont> loaded = new Dictionary<string, RenderFont>();

        /// <summary>
        /// Font program streams (TrueType, OpenType, Type 1 or CFF) by font name.
        /// </summary>
        public Dictionary<string, Stream> Mappings
        {
            get { return mappings; }
        }

        /// <summary>
        /// Fonts already loaded from the mappings, by key.
        /// </summary>
        internal Dictionary<string, RenderFont> Loaded
        {
            get { return loaded; }
        }
    }
}
