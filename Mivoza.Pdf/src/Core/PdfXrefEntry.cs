namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// One cross-reference entry of a loaded file: type 'n' (object at Offset), 'o' (object
    /// inside the object stream whose number is Offset) or 'f' (free), and the object once read.
    /// </summary>
    internal class PdfXrefEntry
    {
        private long offset;
        private int generation;
        private char type;
        private Cos.PdfCosObject referencedObject;

        internal PdfXrefEntry(long offset, int generation, char type)
        {
            this.offset = offset;
            this.generation = generation;
            this.type = type;
        }

        /// <summary>
        /// Copies the location of an entry; the object is not copied, so it is read again.
        /// </summary>
        internal PdfXrefEntry(PdfXrefEntry entry)
            : this(entry.offset, entry.generation, entry.type)
        {
        }

        internal long Offset
        {
            get
            {
                return offset;
            }
        }

        internal char Type
        {
            get
            {
                return type;
            }
        }

        internal Cos.PdfCosObject ReferencedObject
        {
            get
            {
                return referencedObject;
            }
            set
            {
                referencedObject = value;
            }
        }
    }
}
