/*
 * Writes and measures PKCS #7-style padding in place in a byte array.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class Pkcs7Padding
    {
        public Pkcs7Padding()
        {
        }

        internal int Pad(byte[] data, int offset)
        {
            //Fills in the the data buffer from offset to end with bytes of
            //value padBytes

            byte padBytes = (byte)(data.Length - offset);

            for (; offset < data.Length; ++offset)
            {
                data[offset] = padBytes;
            }

            return padBytes;
        }

        internal int UnPad(byte[] data)
        {
            // An empty array makes this index throw.
            int lastByte = data[data.Length - 1] & 0xff;

            if (lastByte < data.Length)
            {
                for (int i = 1; i <= lastByte; ++i)
                {
                    if (data[data.Length - i] != lastByte)
                    {
                        lastByte = data.Length - i;
                    }
                }
            }
            else
            {
                lastByte = data.Length;
            }

            return lastByte;
        }
    }
}
