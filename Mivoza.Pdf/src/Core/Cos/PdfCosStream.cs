/*
 * Holds one PDF stream object: the dictionary it inherits plus raw, possibly filtered content kept
 * in a PdfStream. DecodedStream runs that raw content through the filters and parameters collected
 * from the dictionary. The Stream property reads or replaces the raw bytes. SetStreamContent
 * encodes source data with Flate or LZW and records the matching /Filter name. On save,
 * WriteNoCheck encrypts the content unless a pass-through handler is in use, refreshes /Length,
 * records the output offset, and then writes the header, dictionary, stream keywords and trailer
 * in that order. The ContentNotLoaded, IsGeneratedContent and DataOffset flags are only stored and
 * returned here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents PDF stream object.
    /// </summary>
    public class PdfCosStream : PdfCosDictionaryContainer
    {
        #region Members

        private bool contentNotLoaded = false;
        private bool isGeneratedContent = false;
        /// <summary>
        /// When true, DecodedStream starts decoding at internalStream's current position instead of
        /// at 0, and afterwards moves internalStream forward past whatever was read.
        /// </summary>
        private bool decodeFromCurrentPosition = false;
        private long dataOffset = 0;
        private PdfStream internalStream;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosStream class.
        /// </summary>
        public PdfCosStream()
        {
        }

        internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> initialEntries)
            : base(initialEntries)
        {
        }

        #endregion

        #region Properties

        internal bool ContentNotLoaded
        {
            get
            {
                return contentNotLoaded;
            }
            set
            {
                contentNotLoaded = value;
            }
        }

        internal bool IsGeneratedContent
        {
            get
            {
                return isGeneratedContent;
            }
            set
            {
                isGeneratedContent = value;
            }
        }

        internal bool DecodeFromCurrentPosition
        {
            get
            {
                return decodeFromCurrentPosition;
            }
            set
            {
                decodeFromCurrentPosition = value;
            }
        }

        internal long DataOffset
        {
            get
            {
                return dataOffset;
            }
            set
            {
                dataOffset = value;
            }
        }

        /// <summary>
        /// The (potentially filtered) Stream object, which represents the PDF stream;
        /// for internal using only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream InternalStream
        {
            get
            {
                return internalStream;
            }
            set
            {
                internalStream = value;
            }
        }

        /// <summary>
        /// The decoded stream
        /// </summary>
        public PdfStream DecodedStream
        {
            get
            {
                if (internalStream == null)
                {
                    return (null);
                }

                // Decoding reads from the clone rather than from internalStream, so
                // internalStream's position changes only through the explicit write-back further
                // down.
                var @stream = internalStream.Clone();

                if (!decodeFromCurrentPosition)
                {
                    @stream.Position = 0;
                }

                // Both arrays start empty on every call and are filled from this stream's own
                // dictionary entries.
                var filters = new PdfCosArray();
                var decodeParms = new PdfCosArray();

                Filter.CollectFilters(this, filters, decodeParms);

                if (decodeFromCurrentPosition)
                {
                    // Placing the clone at internalStream's current position lets decoding resume
                    // where an earlier read stopped.
                    @stream.Position = internalStream.Position;
                }

                var result = Filter.DecodeStream(@stream, filters, decodeParms, decodeFromCurrentPosition);

                if (decodeFromCurrentPosition)
                {
                    // Copying the clone's final position back means the next DecodedStream call
                    // continues after the data this call consumed.
                    internalStream.Position = @stream.Position;
                }

                return (result);
            }
        }

        /// <summary>
        /// Gets or sets unfiltered stream byte array.
        /// </summary>
        public byte[] Stream
        {
            get
            {
                if (internalStream == null)
                {
                    return (null);
                }
                // Only content held in a PdfBlockStream can be read back this way; for any other
                // PdfStream type the as-cast yields null.
                return ((internalStream as PdfBlockStream).ToArray());
            }
            set
            {
                if (value != null)
                {
                    // The bytes are written into a fresh block stream. Assigning null clears the
                    // content, so a later save writes the dictionary with no stream section.
                    var emptyStream = new PdfBlockStream();
                    emptyStream.Write(value, 0, value.Length);
                    internalStream = emptyStream;
                }
                else
                {
                    internalStream = null;
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the stream content.
        /// </summary>
        /// <param name="sourceStream">The source stream, containing unencoded data.</param>
        /// <param name="pdfFilter">The PDF filter.</param>
        public void SetStreamContent(Stream sourceStream, PdfFilterType pdfFilter)
        {
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }

            // Any other PdfFilterType leaves both the dictionary and the content unchanged,
            // without throwing.
            switch (pdfFilter)
            {
                case PdfFilterType.FlateDecode:
                    this[PdfNames.Filter] = PdfNames.FlateDecode;
                    InternalStream = Filter.Compress(sourceStream);
                    break;

                case PdfFilterType.LZWDecode:
                    this[PdfNames.Filter] = (PdfCosObject)PdfNames.LZWDecode;
                    // The LZW encoder is built with an empty parameter dictionary, and its output
                    // goes into a new block stream that becomes the content.
                    var lzwFilter = new LzwFilter(new PdfCosDictionary());
                    var output = new PdfBlockStream();
                    lzwFilter.Encode(sourceStream, output);
                    InternalStream = output;
                    break;
            }
        }

        /// <summary>
        /// Returns a String that represents the current PdfCosStream.
        /// </summary>
        /// <returns>A String that represents the current PdfCosStream.</returns>
        public override string ToString()
        {
            // The text shows the object and sequence numbers and the dictionary, but replaces the
            // stream bytes with an ellipsis.
            return String.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", AssignedObjectNumber, SequenceNumber, base.ToString());
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            // Writing is skipped when saveContextID already equals this save's SaveId, so a
            // stream reached twice in one save is written once.
            if (IsModified || (!saveContext.Incremental || LoadedObjectNumber != AssignedObjectNumber))
            {
                if (saveContext.SaveId != saveContextID)
                {
                    WriteNoCheck(saveContext, objectNumber);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteNoCheck(object saveContextObj, long objectNumber)
        {
            var saveContext = saveContextObj as SaveContext;

            // The save id is recorded before anything is written, so the check in Save skips this
            // stream if it is reached again during the same save.
            saveContextID = saveContext.SaveId;

            var originalInternalStream = internalStream;
            if (originalInternalStream != null)
            {
                if (!(saveContext.SecurityHandler is PassThroughSecurityHandler))
                {
                    // Only the local variable takes the encrypted result; the field internalStream
                    // is not reassigned, so it keeps the unencrypted content after the save.
                    originalInternalStream = originalInternalStream.Encrypt(saveContext.SecurityHandler, (int)AssignedObjectNumber, 0);
                }

                // /Length is taken from the bytes that will actually be written, after encryption,
                // and is set before SaveAsDirect writes the dictionary. Reversing that order would
                // write a stale length.
                this["/Length"] = new PdfCosNumber(originalInternalStream.Length);
            }

            // Offsets is keyed by object number and holds the Output position of this object's
            // first byte.
            saveContext.Offsets[AssignedObjectNumber] = saveContext.Output.Position;

            PdfTokenWriter.WriteIntegers(saveContext.Output, AssignedObjectNumber);
            saveContext.Output.Write(ObjectHeader, 0, ObjectHeaderLength);

            SaveAsDirect(saveContext, AssignedObjectNumber);

            // Without content, only the dictionary appears between the object header and the
            // trailer.
            if (originalInternalStream != null)
            {
                saveContext.Output.Write(StreamKeyword, 0, StreamKeywordLength);
                originalInternalStream.WriteTo(saveContext.Output);
                saveContext.Output.Write(EndStreamKeyword, 0, EndStreamKeywordLength);
            }

            saveContext.Output.Write(ObjectTrailer, 0, ObjectTrailerLength);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            // Two streams match only when both have content of equal length and the base
            // comparison agrees. The bytes themselves are not compared, and two streams without
            // content never match.
            var objectToMatchStream = objectToMatch as PdfCosStream;
            if (objectToMatchStream == null)
            {
                return false;
            }

            if (objectToMatchStream.InternalStream != null)
            {
                if (InternalStream != null)
                {
                    if (objectToMatchStream.InternalStream.Length != InternalStream.Length)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return base.IsLogicalMatch(objectToMatch);
        }

        #endregion
    }
}
