/*
 * Holds an otherwise empty OpenType table object marked with its tag.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfGdefTable : OtfTable
    {
        internal OtfGdefTable() => this.tag = 1195656518;
    }
}
