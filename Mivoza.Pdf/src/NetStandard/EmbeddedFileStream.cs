/*
 * Wraps a PDF stream object that holds an embedded file. The file's bytes pass through Data, which
 * decodes them on read and stores them Flate-compressed on write. Creation and modification dates
 * sit in a /Params dictionary, and the MIME type is kept as the /Subtype name. The parameterless
 * constructor builds a new stream typed as EmbeddedFile, while the other wraps an existing stream
 * unchanged. Only setters create /Params, so reading never adds entries to the stream.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// An embedded file stream: the file's bytes, stored Flate-compressed, with its MIME type as
    /// /Subtype.
    /// </summary>
    internal class EmbeddedFileStream
    {
        internal EmbeddedFileStream()
        {
            CosStream = new PdfCosStream();
            CosStream[PdfNames.Type] = PdfNames.EmbeddedFile;
        }

        internal EmbeddedFileStream(PdfCosStream stream)
        {
            CosStream = stream;
        }

        internal PdfCosStream CosStream { get; private set; }

        /// <summary>
        /// The file's bytes (decoded), or null when there are none.
        /// </summary>
        internal byte[] Data
        {
            get
            {
                // A stream with no stored content yields null instead of an empty array.
                PdfStream decoded = CosStream.InternalStream != null ? CosStream.DecodedStream : null;
                if (decoded == null)
                {
                    return null;
                }
                MemoryStream copy = new MemoryStream();
                // Rewinding makes the copy start at the first byte, whatever position earlier
                // reads left behind.
                decoded.Position = 0;
                decoded.CopyTo(copy);
                return copy.ToArray();
            }
            set
            {
                CosStream.SetStreamContent(new MemoryStream(value), PdfFilterType.FlateDecode);
                // Size records the uncompressed length: a 1000-byte file gets /Size 1000, whatever
                // the compressed stream length turns out to be.
                GetParameters(true)[PdfNames.Size] = new PdfCosNumber(value.Length);
            }
        }

        /// <summary>
        /// The file's creation date (/Params /CreationDate), or DateTime.MinValue.
        /// </summary>
        internal DateTime CreationDate
        {
            get { return GetDate("/CreationDate"); }
            set { GetParameters(true)["/CreationDate"] = new PdfCosString(PdfValueConverter.FormatDate(value)); }
        }

        /// <summary>
        /// The file's modification date (/Params /ModDate), or DateTime.MinValue.
        /// </summary>
        internal DateTime ModDate
        {
            get { return GetDate("/ModDate"); }
            set { GetParameters(true)["/ModDate"] = new PdfCosString(PdfValueConverter.FormatDate(value)); }
        }

        private DateTime GetDate(string key)
        {
            PdfCosDictionary parameters = GetParameters(false);
            string date = parameters != null ? parameters.GetString(key, "") : "";
            // A missing /Params or an empty date string gives DateTime.MinValue without calling
            // the parser.
            return date.Length > 0 ? PdfValueConverter.ParseDate(date) : DateTime.MinValue;
        }

        private PdfCosDictionary GetParameters(bool create)
        {
            PdfCosDictionary parameters = CosStream[PdfNames.Params] as PdfCosDictionary;
            // With create false, a missing /Params returns null, so the date getters leave the
            // stream untouched.
            if (parameters == null && create)
            {
                parameters = new PdfCosDictionary();
                CosStream[PdfNames.Params] = parameters;
            }
            return parameters;
        }

        /// <summary>
        /// The MIME type, e.g. "video/mp4" (stored as the name /video#2Fmp4).
        /// </summary>
        internal string Subtype
        {
            get
            {
                string subtype = CosStream.GetKeyValueAsString(PdfNames.Subtype, null);
                return subtype != null ? subtype.TrimStart('/') : null;
            }
            set
            {
                // The leading slash added here is the one the getter trims, so setting "pdf" reads
                // back as "pdf".
                CosStream[PdfNames.Subtype] = value != null ? new PdfCosName("/" + value) : null;
            }
        }
    }
}
