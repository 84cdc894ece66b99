/*
 * Base for the bitmap index subtables of an OpenType font. It reads a header, picks the
 * format-specific reader from the header's format number, and lets the result map a glyph id to an
 * image-data offset through GetGlyphOffset.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtable : OtfTable
    {
        protected MappingFormatHeader header;

        internal IndexSubtable()
        {
        }

        internal MappingFormatHeader Header => header;

        /// <summary>
        /// Formats 1 and 3 receive glyphCount to size their offset arrays, and an unknown format
        /// returns null. The header is attached only after the subtype's own read.
        /// </summary>
        internal static IndexSubtable Read(
          System.IO.Stream stream,
          uint glyphCount)
        {
            IndexSubtable resourceResolver = null;
            var instance = MappingFormatHeader.Read(stream, 0U);
            switch (instance.Format)
            {
                case 1:
                    resourceResolver = IndexSubtableFormat1.Read(stream, glyphCount);
                    break;
                case 2:
                    resourceResolver = IndexSubtableFormat2.Read(stream);
                    break;
                case 3:
                    resourceResolver = IndexSubtableFormat3.Read(stream, glyphCount);
                    break;
                case 4:
                    resourceResolver = IndexSubtableFormat4.Read(stream);
                    break;
                case 5:
                    resourceResolver = IndexSubtableFormat5.Read(stream);
                    break;
            }
            if (resourceResolver != null)
                resourceResolver.header = instance;
            return resourceResolver;
        }

        /// <summary>
        /// Base answer for a glyph that the subtable cannot place.
        /// </summary>
        internal virtual uint GetGlyphOffset(ushort glyphId, ushort firstGlyph) => 0;
    }
}
