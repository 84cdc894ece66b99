/*
 * Base for DataMatrix encoders; Encode returns null unless a subclass overrides it.
 */
namespace Mivoza.Pdf.NetStandard
{
    class DataMatrixEncoder
    {
        public DataMatrixEncoder()
        {
        }

        internal virtual byte[] Encode(byte[] codewords)
        {
            return null;
        }
    }
}
