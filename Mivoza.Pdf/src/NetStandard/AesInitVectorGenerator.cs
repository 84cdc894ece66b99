using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Turns a 16-byte seed into an unpredictable initialization vector by passing it through
    /// AES under a random key drawn when the object is created.
    /// </summary>
    internal class AesInitVectorGenerator
    {
        private System.Security.Cryptography.Aes cipher;

        internal AesInitVectorGenerator()
        {
            cipher = System.Security.Cryptography.Aes.Create();
            cipher.GenerateKey();
        }

        internal byte[] Generate(byte[] seed)
        {
            return cipher.EncryptEcb(seed, PaddingMode.None);
        }
    }
}
