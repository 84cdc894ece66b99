using System;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AES in CBC mode without padding, one 16-byte block per call; the chaining value carries
    /// over from call to call. The key length (16, 24 or 32 bytes) selects AES-128/192/256.
    /// </summary>
    internal class Aes
    {
        private System.Security.Cryptography.Aes cipher;
        private bool encrypt;
        private byte[] chain = new byte[16];

        internal Aes()
        {
        }

        /// <summary>
        /// Sets direction, initialization vector and key.
        /// </summary>
        internal void Setup(bool encrypt, byte[] initVector, byte[] key)
        {
            this.encrypt = encrypt;
            if (cipher != null)
            {
                cipher.Dispose();
            }
            cipher = System.Security.Cryptography.Aes.Create();
            cipher.Key = key;
            Buffer.BlockCopy(initVector, 0, chain, 0, 16);
        }

        /// <summary>
        /// Encrypts or decrypts the block at input[inputOffset] into output[outputOffset] and
        /// returns the block size.
        /// </summary>
        internal int ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            byte[] block = new byte[16];
            Buffer.BlockCopy(input, inputOffset, block, 0, 16);
            if (encrypt)
            {
                for (int i = 0; i < 16; i++)
                {
                    block[i] ^= chain[i];
                }
                byte[] result = cipher.EncryptEcb(block, System.Security.Cryptography.PaddingMode.None);
                Buffer.BlockCopy(result, 0, chain, 0, 16);
                Buffer.BlockCopy(result, 0, output, outputOffset, 16);
            }
            else
            {
                byte[] result = cipher.DecryptEcb(block, System.Security.Cryptography.PaddingMode.None);
                for (int i = 0; i < 16; i++)
                {
                    result[i] ^= chain[i];
                }
                Buffer.BlockCopy(block, 0, chain, 0, 16);
                Buffer.BlockCopy(result, 0, output, outputOffset, 16);
            }
            return 16;
        }
    }
}
