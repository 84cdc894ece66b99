using System;
using System.IO;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Standards;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The state of one save: the output stream, the security handler that encrypts strings and
    /// streams, the offset of every written object (indexed by object number), the next free
    /// object number and the save id that marks objects already numbered or written.
    /// </summary>
    internal class SaveContext
    {
        private int saveId;
        private Stream output;
        private PdfSecurityHandler securityHandler;
        private bool incremental;
        private long[] offsets = new long[0];
        private long nextObjectNumber;
        private PdfStandardFormatter formatter;

        internal SaveContext(int saveId, Stream output, PdfSecurityHandler securityHandler, bool incremental)
        {
            this.saveId = saveId;
            this.output = output;
            this.securityHandler = securityHandler;
            this.incremental = incremental;
        }

        /// <summary>
        /// The save id.
        /// </summary>
        internal int SaveId
        {
            get
            {
                return saveId;
            }
        }

        /// <summary>
        /// The output stream.
        /// </summary>
        internal Stream Output
        {
            get
            {
                return output;
            }
        }

        /// <summary>
        /// The security handler for strings and streams.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler
        {
            get
            {
                return securityHandler;
            }
            set
            {
                securityHandler = value;
            }
        }

        /// <summary>
        /// True for an incremental update, where unchanged objects are not written again.
        /// </summary>
        internal bool Incremental
        {
            get
            {
                return incremental;
            }
        }

        /// <summary>
        /// The file offset of each written object, indexed by object number.
        /// </summary>
        internal long[] Offsets
        {
            get
            {
                return offsets;
            }
            set
            {
                offsets = value;
            }
        }

        /// <summary>
        /// The next free object number.
        /// </summary>
        internal long NextObjectNumber
        {
            get
            {
                return nextObjectNumber;
            }
            set
            {
                nextObjectNumber = value;
            }
        }

        /// <summary>
        /// The standard formatter (PDF/A) that checks each page written during a page-by-page
        /// save; null when none is used.
        /// </summary>
        internal PdfStandardFormatter Formatter
        {
            get
            {
                return formatter;
            }
            set
            {
                formatter = value;
            }
        }

        /// <summary>
        /// Makes room in the offset table for objects up to maxObjectNumber.
        /// </summary>
        internal void EnsureOffsetCapacity(long maxObjectNumber)
        {
            if (offsets.Length < maxObjectNumber + 1)
            {
                long[] grown = new long[maxObjectNumber + 1];
                Array.Copy(offsets, grown, offsets.Length);
                offsets = grown;
            }
        }
    }
}
