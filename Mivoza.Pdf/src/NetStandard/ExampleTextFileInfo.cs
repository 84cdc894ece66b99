/*
 * Two plain value records: a code table row and a key paired with a code.
 */
namespace Mivoza.Pdf.NetStandard
{
    struct LzwTableRecord
    {
        internal int predecessor;
        internal short length;
        internal byte symbol;
        internal byte firstSymbol;
    }

    struct LzwHashRecord
    {
        internal int key;
        internal short code;
    }
}
