/*
 * Declares part of an editor-hidden partial class holding one static string-to-character lookup
 * table.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Encodings
{
    [System.ComponentModel.EditorBrowsable(
       System.ComponentModel.EditorBrowsableState.Never)]
    public partial class PdfAdobeGlyphList
    {
        /// <summary>
        /// One table is shared by every instance, and it starts as null.
        /// </summary>
        private static Dictionary<string, char> glyphTable;
    }
}
