/*
 * Encrypts or decrypts single 16-byte blocks with AES in ECB mode and no padding, so each block is
 * independent; Setup must run before ProcessBlock.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AES in ECB mode without padding, one 16-byte block per call.
    /// </summary>
    internal class AesEcb
    {
        private System.Security.Cryptography.Aes cipher;
        private bool encrypt;

        internal AesEcb()
        {
        }

        /// <summary>
        /// Each call creates a fresh cipher; the key length, 16, 24 or 32 bytes, selects the AES
        /// size.
        /// </summary>
        internal void Setup(bool encrypt, byte[] key)
        {
            this.encrypt = encrypt;
            cipher = System.Security.Cryptography.Aes.Create();
            cipher.Key = key;
        }

        /// <summary>
        /// Returns 16 so callers can advance their offsets.
        /// </summary>
        internal int ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            byte[] block = new byte[16];
            System.Buffer.BlockCopy(input, inputOffset, block, 0, 16);
            byte[] result = encrypt
                ? cipher.EncryptEcb(block, System.Security.Cryptography.PaddingMode.None)
                : cipher.DecryptEcb(block, System.Security.Cryptography.PaddingMode.None);
            System.Buffer.BlockCopy(result, 0, output, outputOffset, 16);
            return 16;
        }
    }
}
