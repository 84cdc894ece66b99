/*
 * Sets count consecutive bytes, starting at index, to value; a count of zero or less writes
 * nothing.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.NetStandard
{
    class ByteArrayFiller
    {
        internal static void Fill(byte[] List, int index, byte value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                List[index + i] = value;
            }
        }
    }
}
