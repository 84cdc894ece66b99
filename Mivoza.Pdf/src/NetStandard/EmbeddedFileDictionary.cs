/*
 * Keeps the /EF dictionary and its embedded file wrapper in step. The reading constructor wraps
 * the stream found under /F, and setting EmbeddedFile writes the new stream, or null, back under
 * /F.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The /EF dictionary of a file specification: the embedded file stream under /F.
    /// </summary>
    internal class EmbeddedFileDictionary
    {
        private EmbeddedFileStream embeddedFile;

        internal EmbeddedFileDictionary()
        {
            CosDictionary = new PdfCosDictionary();
        }

        internal EmbeddedFileDictionary(PdfCosDictionary dictionary)
        {
            CosDictionary = dictionary;
            // A missing /F, or one that is not a stream, leaves EmbeddedFile null.
            PdfCosStream stream = dictionary[PdfNames.F] as PdfCosStream;
            if (stream != null)
            {
                embeddedFile = new EmbeddedFileStream(stream);
            }
        }

        internal PdfCosDictionary CosDictionary { get; private set; }

        internal EmbeddedFileStream EmbeddedFile
        {
            get { return embeddedFile; }
            set
            {
                embeddedFile = value;
                CosDictionary[PdfNames.F] = value != null ? value.CosStream : null;
            }
        }
    }
}
