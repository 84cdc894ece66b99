using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Base class of the documents the library creates and saves (fixed-layout and flow
    /// documents).
    /// </summary>
    public abstract class PdfDocument
    {
        /// <summary>
        /// Gets or sets the natural language of the document (for example "en-US").
        /// </summary>
        public abstract string Language { get; set; }

        /// <summary>
        /// Saves the document to a file.
        /// </summary>
        public void Save(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                Save(stream, null, false);
            }
        }

        /// <summary>
        /// Saves the document to a stream.
        /// </summary>
        public void Save(Stream stream)
        {
            Save(stream, null, false);
        }

        /// <summary>
        /// Saves the document to a stream; with enableObjectCompression the objects other than
        /// streams are packed into compressed object streams.
        /// </summary>
        public void Save(Stream stream, bool enableObjectCompression)
        {
            Save(stream, null, enableObjectCompression);
        }

        /// <summary>
        /// Saves the document to a stream, encrypted by the security handler when it is not null.
        /// </summary>
        public abstract void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression);
    }
}
