using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Turns a 16-byte seed into an unpredictable initialization vector by passing it through
    /// AES under a random key drawn when the object is created.
    /// </summary>
    internal class DataDecryptor
    {
        private System.Security.Cryptography.Aes cipher;

        internal DataDecryptor()
        {
            cipher = System.Security.Cryptography.Aes.Create();
            cipher.GenerateKey();
        }

        internal byte[] Decrypt(byte[] seed)
        {
            return cipher.EncryptEcb(seed, PaddingMode.None);
        }
    }
}
