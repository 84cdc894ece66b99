using System;
using System.IO;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Utilities
{
    /// <summary>
    /// Provides methods for encrypting files.
    /// </summary>
    public class PdfEncryptor
    {
        /// <summary>
        /// All members are static; the constructor is not public.
        /// </summary>
        internal PdfEncryptor()
        {
        }

        /// <summary>
        /// Encrypts file. This method should only be used for files that are not password protected. Otherwise use <see cref="EncryptFile(string, string, string, PdfSecurityHandler, bool)"/> method.
        /// </summary>
        /// <param name="inputFileName">Input file name.</param>
        /// <param name="outputFileName">Output file name.</param>
        /// <param name="securityHandler">Security handler to be used to encrypt the file. Set to <b>null</b> to remove encryption.</param>
        /// <param name="enableObjectCompression">True to allow objects in PDF file compression. Otherwise false.</param>
        public static void EncryptFile(string inputFileName, string outputFileName, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            EncryptFile(inputFileName, null, outputFileName, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Encrypts file. This overloaded method can open password protected files.
        /// </summary>
        /// <param name="inputFileName">Input file name.</param>
        /// <param name="inputPassword">Input file password. Set to <b>null</b> or <b>empty string</b> if input file is not password protected.</param>
        /// <param name="outputFileName">Output file name.</param>
        /// <param name="securityHandler">Security handler to be used to encrypt the file. Set to <b>null</b> to remove encryption.</param>
        /// <param name="enableObjectCompression">True to allow objects in PDF file compression. Otherwise false.</param>
        public static void EncryptFile(string inputFileName, string inputPassword, string outputFileName, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            // Both files are opened only for the call and closed afterwards. An existing output
            // file is overwritten.
            using (FileStream input = File.OpenRead(inputFileName))
            {
                using (FileStream output = File.Create(outputFileName))
                {
                    EncryptFile(input, inputPassword, output, securityHandler, enableObjectCompression);

                    // Pushes buffered bytes to disk before the stream is disposed.
                    output.Flush();
                }
            }
        }

        /// <summary>
        /// Encrypts file.
        /// </summary>
        /// <param name="input">Input stream. Stream must be seekable and readable. Call Seek(0, System.IO.SeekOrigin.Begin) to reset position if needed.</param>
        /// <param name="output"><see cref="System.IO.Stream"/> to where encrypted file should be saved.</param>
        /// <param name="securityHandler">Security handler to be used to encrypt the file. Set to <b>null</b> to remove encryption.</param>
        /// <param name="enableObjectCompression">True to allow objects in PDF file compression. Otherwise false.</param>
        public static void EncryptFile(Stream input, Stream output, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            EncryptFile(input, null, output, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Encrypts file. This overloaded method can open password protected file.
        /// </summary>
        /// <param name="input">Input stream. Stream must be seekable and readable. Call Seek(0, System.IO.SeekOrigin.Begin) to reset position if needed.</param>
        /// <param name="inputPassword">Input file password. Set to <b>null</b> or <b>empty string</b> if input file is not password protected.</param>
        /// <param name="output"><see cref="System.IO.Stream"/> to where encrypted file should be saved.</param>
        /// <param name="securityHandler">Security handler to be used to encrypt the file. Set to <b>null</b> to remove encryption.</param>
        /// <param name="enableObjectCompression">True to allow objects in PDF file compression. Otherwise false.</param>
        public static void EncryptFile(Stream input, string inputPassword, Stream output, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            // Opens the input, decrypting with inputPassword when needed. The file must be
            // readable with that password before anything is written.
            PdfFile f = new PdfFile(input, inputPassword, null);

            // The value is discarded; the Pages entry is read for the side effect of fetching it
            // before saving.
            _ = f.Catalog[PdfNames.Pages];

            Random r = f.CreateRandom();

            // 16 fresh bytes from a cryptographic generator on every call. The same bytes go both
            // to the security handler and to WriteFullFile, so the two agree.
            byte[] v = new byte[16];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(v);
            }

            // With a null handler no encryption is set up and the file is rewritten without it.
            // DecryptFile relies on this.
            if (securityHandler != null)
            {
                // The handler must receive the vector before QuoteReference runs and before the
                // file is written.
                securityHandler.DocumentId = v;

                securityHandler.Initialize();
            }
            
            // The last argument is drawn from the Random returned by CreateRandom, so it
            // changes per file.
            f.WriteFullFile(output, v, securityHandler, enableObjectCompression, r.Next());
        }

        /// <summary>
        /// Decrypts file.
        /// </summary>
        /// <param name="inputFileName">Input file name.</param>
        /// <param name="inputPassword">Input file password. Set to <b>null</b> or <b>empty string</b> if input file is not password protected.</param>
        /// <param name="outputFileName">Output file name.</param>
        /// <param name="enableObjectCompression">True to allow objects in PDF file compression. Otherwise false.</param>
        public static void DecryptFile(string inputFileName, string inputPassword, string outputFileName, bool enableObjectCompression = false)
        {
            using (FileStream input = File.OpenRead(inputFileName))
            {
                using (FileStream output = File.Create(outputFileName))
                {
                    DecryptFile(input, inputPassword, output, enableObjectCompression);

                    output.Flush();
                }
            }
        }

        /// <summary>
        /// Decrypts file.
        /// </summary>
        /// <param name="input">Input stream. Stream must be seekable and readable. Call Seek(0, System.IO.SeekOrigin.Begin) to reset position if needed.</param>
        /// <param name="inputPassword">Input file password. Set to <b>null</b> or <b>empty string</b> if input file is not password protected.</param>
        /// <param name="output"><see cref="System.IO.Stream"/> to where decrypted file should be saved.</param>
        /// <param name="enableObjectCompression">True to allow objects in PDF file compression. Otherwise false.</param>
        public static void DecryptFile(Stream input, string inputPassword, Stream output, bool enableObjectCompression = false)
        {
            // Decryption is a re-save with no security handler. Opening with inputPassword removes
            // the old encryption, and none is added.
            EncryptFile(input, inputPassword, output, null, enableObjectCompression);
        }
    }
}
