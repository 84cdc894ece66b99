using System;
using System.IO;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AES-CBC with PKCS#7 padding as PDF uses it for strings and streams. Encrypting writes the
    /// initialization vector in front of the cipher text; decrypting expects data without it.
    /// Data can be given at once (Process) or in parts (Update, then Final).
    /// </summary>
    internal class DataEncryptor
    {
        private bool encrypt;
        private byte[] initVector;
        private ICryptoTransform transform;
        private MemoryStream pending = new MemoryStream();
        private bool initVectorWritten;

        internal DataEncryptor(bool encrypt, byte[] key, byte[] initVector)
        {
            this.encrypt = encrypt;
            this.initVector = initVector;
            System.Security.Cryptography.Aes cipher = System.Security.Cryptography.Aes.Create();
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            cipher.Key = key;
            cipher.IV = initVector;
            transform = encrypt ? cipher.CreateEncryptor() : cipher.CreateDecryptor();
        }

        /// <summary>
        /// Processes all data and the padding.
        /// </summary>
        internal byte[] Process(byte[] data)
        {
            byte[] first = Update(data, 0, data.Length) ?? new byte[0];
            byte[] last = Final() ?? new byte[0];
            byte[] result = new byte[first.Length + last.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(last, 0, result, first.Length, last.Length);
            return result;
        }

        /// <summary>
        /// Processes the complete blocks available so far. When decrypting, the last block is held
        /// back because it carries the padding.
        /// </summary>
        internal byte[] Update(byte[] data, int offset, int count)
        {
            pending.Write(data, offset, count);
            int available = (int)pending.Length;
            int blocks = available / 16;
            if (!encrypt && available % 16 == 0 && blocks > 0)
            {
                blocks--;
            }
            byte[] output = Transform(blocks * 16);
            return Prefix(output);
        }

        /// <summary>
        /// Processes the rest: adds the padding when encrypting, removes it when decrypting.
        /// </summary>
        internal byte[] Final()
        {
            byte[] output;
            if (encrypt)
            {
                int padding = 16 - (int)(pending.Length % 16);
                for (int i = 0; i < padding; i++)
                {
                    pending.WriteByte((byte)padding);
                }
                output = Transform((int)pending.Length);
            }
            else
            {
                output = Transform((int)(pending.Length - pending.Length % 16));
                if (output.Length > 0)
                {
                    int padding = output[output.Length - 1];
                    if (padding >= 1 && padding <= 16 && padding <= output.Length)
                    {
                        Array.Resize(ref output, output.Length - padding);
                    }
                }
            }
            return Prefix(output);
        }

        private byte[] Transform(int length)
        {
            byte[] buffered = pending.ToArray();
            byte[] output = new byte[length];
            if (length > 0)
            {
                transform.TransformBlock(buffered, 0, length, output, 0);
            }
            pending.SetLength(0);
            pending.Write(buffered, length, buffered.Length - length);
            return output;
        }

        private byte[] Prefix(byte[] output)
        {
            if (!encrypt || initVectorWritten)
            {
                return output;
            }
            initVectorWritten = true;
            byte[] result = new byte[initVector.Length + output.Length];
            Buffer.BlockCopy(initVector, 0, result, 0, initVector.Length);
            Buffer.BlockCopy(output, 0, result, initVector.Length, output.Length);
            return result;
        }
    }
}
