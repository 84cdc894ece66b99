/*
 * Computes Reed-Solomon check symbols over a Galois field of fieldSize elements defined by
 * polynomial. Each call builds log and antilog tables, forms the generator polynomial from them,
 * then divides the data by it in a shift register. No state is kept between calls.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class ReedSolomon
    {

        protected ReedSolomon()
        {

        }
        /// <summary>
        /// Zero has no log, so it is handled first; otherwise the logs are added modulo fieldSize -
        /// 1. With fieldSize 16 and polynomial 0x13, 8 * 2 gives logs 3 + 1 = 4, and exp[4] = 3.
        /// </summary>
        private static int Multiply(int x, int y, int[] log, int[] exp, int fieldSize)
        {
            if ((x == 0) || (y == 0))
            {
                return 0;
            }
            return exp[(log[x] + log[y]) % (fieldSize - 1)];
        }
        public static byte[] ComputeCheckSymbols(byte[] data, int eccLength, int fieldSize, int polynomial)
        {
            return ComputeCheckSymbols(data, data.Length, eccLength, fieldSize, polynomial);
        }
        public static byte[] ComputeCheckSymbols(byte[] data, int dataLength, int eccLength, int fieldSize, int polynomial)
        {
            int[] alpha = new int[fieldSize];
            int[] beta = new int[fieldSize];

            alpha[0] = 1 - fieldSize;
            beta[0] = 1;

            for (int i = 1; i < fieldSize; i++)
            {
                // beta[i] is 2^i, reduced by XOR with polynomial once it reaches fieldSize; alpha
                // holds the inverse mapping, so alpha[beta[i]] = i.
                beta[i] = beta[i - 1] * 2;

                if (beta[i] >= fieldSize)
                {
                    beta[i] = beta[i] ^ polynomial;
                }
                alpha[beta[i]] = i;
            }

            int[] g = new int[eccLength + 1];

            g[0] = 1;

            for (int i = 1; i <= eccLength; i++)
            {
                g[i] = 0;
            }

            // Multiplies g by (x + beta[i]) for each i from 1 to eccLength, with g[k] the
            // coefficient of x^k; for eccLength 1, g becomes x + 2.
            for (int i = 1; i <= eccLength; i++)
            {
                g[i] = g[i - 1];

                for (int j = i - 1; j >= 1; j--)
                {
                    g[j] = g[j - 1] ^ Multiply(g[j], beta[i], alpha, beta, fieldSize);
                }

                g[0] = Multiply(g[0], beta[i], alpha, beta, fieldSize);
            }

            // The extra last slot of cc stays zero and is shifted in at each step, so the result
            // has eccLength + 1 entries with a zero at the end.
            byte[] cc = new byte[eccLength + 1];

            for (int i = 0; i < dataLength; i++)
            {
                // epsilon combines the symbol leaving the register with the next data symbol, and
                // it feeds back into every position as the register shifts down one place.
                int epsilon = cc[0] ^ data[i];

                for (int j = 0; j < eccLength; j++)
                {
                    cc[j] = (byte)(cc[j + 1] ^ Multiply(epsilon, g[eccLength - j - 1], alpha, beta, fieldSize));
                }
            }

            return cc;
        }
        public static short[] ComputeCheckSymbols(short[] data, int dataLength, int eccLength, int fieldSize, int polynomial)
        {
            int[] alpha = new int[fieldSize];
            int[] beta = new int[fieldSize];

            alpha[0] = 1 - fieldSize;
            beta[0] = 1;

            for (int i = 1; i < fieldSize; i++)
            {
                beta[i] = beta[i - 1] * 2;

                if (beta[i] >= fieldSize)
                {
                    beta[i] = beta[i] ^ polynomial;
                }
                alpha[beta[i]] = i;
            }

            int[] g = new int[eccLength + 1];

            g[0] = 1;

            for (int i = 1; i <= eccLength; i++)
            {
                g[i] = 0;
            }

            for (int i = 1; i <= eccLength; i++)
            {
                g[i] = g[i - 1];

                for (int j = i - 1; j >= 1; j--)
                {
                    g[j] = g[j - 1] ^ Multiply(g[j], beta[i], alpha, beta, fieldSize);
                }

                g[0] = Multiply(g[0], beta[i], alpha, beta, fieldSize);
            }

            // Runs the same steps as the byte overload, but symbols are stored as short, so values
            // above 255 are not cut down to a byte.
            short[] cc = new short[eccLength + 1];

            for (int i = 0; i < dataLength; i++)
            {
                int epsilon = cc[0] ^ data[i];

                for (int j = 0; j < eccLength; j++)
                {
                    cc[j] = (short)(cc[j + 1] ^ Multiply(epsilon, g[eccLength - j - 1], alpha, beta, fieldSize));
                }
            }

            return cc;
        }
    }
}
