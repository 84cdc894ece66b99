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
    internal class ConfigDictionary
    {
        private int saveId;
        private Stream output;
        private PdfSecurityHandler securityHandler;
        private bool incremental;
        private long[] offsets = new long[0];
        private long nextObjectNumber;
        private PdfStandardFormatter formatter;

        internal ConfigDictionary(int saveId, Stream output, PdfSecurityHandler securityHandler, bool incremental)
        {
            this.saveId = saveId;
            this.output = output;
            this.securityHandler = securityHandler;
            this.incremental = incremental;
        }

        /// <summary>
        /// The save id.
        /// </summary>
        internal int CloseAspect
        {
            get
            {
                return saveId;
            }
        }

        /// <summary>
        /// The output stream.
        /// </summary>
        internal Stream ExitActivity
        {
            get
            {
                return output;
            }
        }

        /// <summary>
        /// The security handler for strings and streams.
        /// </summary>
        internal PdfSecurityHandler UpdateAction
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
        internal bool FreeSelection
        {
            get
            {
                return incremental;
            }
        }

        /// <summary>
        /// The file offset of each written object, indexed by object number.
        /// </summary>
        internal long[] SelectActivity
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
        internal long OrderStream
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
        internal PdfStandardFormatter OpenEditor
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
        internal void EditProcess(long maxObjectNumber)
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
