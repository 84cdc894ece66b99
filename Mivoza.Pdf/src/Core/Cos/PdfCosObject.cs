using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Base class of all PDF (COS) objects.
    /// </summary>
    public abstract class PdfCosObject
    {
        #region Members

        /// <summary>
        /// The single-byte encoding used to turn tokens and keywords into file bytes.
        /// </summary>
        internal static readonly Encoding AppEncoding = Encoding.Latin1;

        /// <summary>
        /// Object header written after the object number, its length, and the object trailer.
        /// </summary>
        internal static readonly byte[] ObjectHeader = AppEncoding.GetBytes("0 obj\r\n");
        internal static readonly int ObjectHeaderLength = ObjectHeader.Length;
        internal static readonly byte[] ObjectTrailer = AppEncoding.GetBytes("\r\nendobj\r\n");
        internal static readonly int ObjectTrailerLength = ObjectTrailer.Length;

        /// <summary>
        /// The keywords around stream data and their lengths.
        /// </summary>
        internal static readonly byte[] StreamKeyword = AppEncoding.GetBytes("\r\nstream\r\n");
        internal static readonly int StreamKeywordLength = StreamKeyword.Length;
        internal static readonly byte[] EndStreamKeyword = AppEncoding.GetBytes("\r\nendstream");
        internal static readonly int EndStreamKeywordLength = EndStreamKeyword.Length;

        internal PdfCosObjectType ObjectType;
        private bool modified = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this object.
        /// </summary>
        public PdfCosObjectType Type
        {
            get
            {
                return ObjectType;
            }
        }

        /// <summary>
        /// True when the object was created or changed after it was loaded; objects read by the
        /// parser are cleared.
        /// </summary>
        internal virtual bool IsModified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the object as changed.
        /// </summary>
        internal void MarkModified()
        {
            IsModified = true;
        }

        /// <summary>
        /// Writes the object in PDF syntax to the output of the save context. objectNumber is the
        /// number of the indirect object that holds it, which keys the string encryption.
        /// </summary>
        internal abstract void Save(SaveContext saveContext, long objectNumber);

        /// <summary>
        /// Writes the object as a direct object that is not part of an indirect object.
        /// </summary>
        internal void Save(SaveContext saveContext)
        {
            Save(saveContext, 0L);
        }

        /// <summary>
        /// Writes a value held by an array or dictionary: indirect objects as "n 0 R" references,
        /// everything else in place.
        /// </summary>
        internal static void WriteValue(PdfCosObject value, SaveContext saveContext, long objectNumber)
        {
            IIndirectObject indirectObject = value as IIndirectObject;
            if (indirectObject != null)
            {
                PdfTokenWriter.WriteIntegers(saveContext.Output, indirectObject.Number);
                PdfTokenWriter.WriteText(saveContext.Output, "0 R");
            }
            else
            {
                value.Save(saveContext, objectNumber);
            }
        }

        /// <summary>
        /// Compares the content of two objects.
        /// </summary>
        protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return ReferenceEquals(this, objectToMatch);
        }

        /// <summary>
        /// Returns a copy of the object; direct arrays and dictionaries are copied deeply, indirect
        /// objects are shared.
        /// </summary>
        internal virtual PdfCosObject Clone()
        {
            return this;
        }

        #endregion
    }
}
