using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// A dictionary written as an indirect object ("n 0 obj ... endobj"); other objects refer to
    /// it as "n 0 R". It is the base of PdfCosStream.
    /// </summary>
    public class PdfCosDictionaryContainer : PdfCosDictionary, IIndirectObject
    {
        #region Members

        private long objectNumber;
        private long loadedObjectNumber;
        private long originalObjectNumber;
        private int sequenceNumber;
        private int numberingContextID;
        private int processedContextID;

        /// <summary>
        /// The id of the save context that last wrote this object.
        /// </summary>
        internal int saveContextID;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionaryContainer class.
        /// </summary>
        public PdfCosDictionaryContainer()
        {
            ObjectType = PdfCosObjectType.Cos;
        }

        internal PdfCosDictionaryContainer(Dictionary<PdfCosName, PdfCosObject> initialEntries)
            : base(initialEntries)
        {
            ObjectType = PdfCosObjectType.Cos;
        }

        internal PdfCosDictionaryContainer(PdfCosObject[] keysAndValues)
            : base(keysAndValues)
        {
            ObjectType = PdfCosObjectType.Cos;
        }

        /// <summary>
        /// Wraps the entries of a direct dictionary (they are copied into this object).
        /// </summary>
        internal PdfCosDictionaryContainer(PdfCosDictionary dictionary)
            : base(dictionary != null ? dictionary.Entries : null)
        {
            ObjectType = PdfCosObjectType.Cos;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The object number given for the current save.
        /// </summary>
        internal long AssignedObjectNumber
        {
            get
            {
                return objectNumber;
            }
            set
            {
                objectNumber = value;
            }
        }

        /// <summary>
        /// The object number under which the object was loaded; 0 for new or detached objects.
        /// </summary>
        internal long LoadedObjectNumber
        {
            get
            {
                return loadedObjectNumber;
            }
            set
            {
                loadedObjectNumber = value;
            }
        }

        /// <summary>
        /// The object number in the file the object came from; it is kept when the object is
        /// detached.
        /// </summary>
        internal long OriginalObjectNumber
        {
            get
            {
                return originalObjectNumber;
            }
            set
            {
                originalObjectNumber = value;
            }
        }

        /// <summary>
        /// The generation number.
        /// </summary>
        internal int SequenceNumber
        {
            get
            {
                return sequenceNumber;
            }
            set
            {
                sequenceNumber = value;
            }
        }

        /// <summary>
        /// The object number (IIndirectObject).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long Number
        {
            get
            {
                return objectNumber;
            }
            set
            {
                objectNumber = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the object a number once per save context and returns the next free number.
        /// </summary>
        internal long AssignNumberOnce(SaveContext saveContext, long objectNumber)
        {
            if (saveContext.SaveId != numberingContextID)
            {
                numberingContextID = saveContext.SaveId;
                this.objectNumber = objectNumber;
                objectNumber++;
            }
            return objectNumber;
        }

        /// <summary>
        /// Writes the entries as a direct dictionary.
        /// </summary>
        internal void SaveAsDirect(SaveContext saveContext, long objectNumber)
        {
            base.Save(saveContext, objectNumber);
        }

        public bool ProcessObject(object saveContext)
        {
            SaveContext context = saveContext as SaveContext;
            bool notProcessed = processedContextID != context.SaveId;
            processedContextID = context.SaveId;
            return notProcessed;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public long AssignObjectNumber(object saveContext, long objectNumber)
        {
            return AssignNumberOnce(saveContext as SaveContext, objectNumber);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
        {
            numberingContextID = (saveContext as SaveContext).SaveId;
            this.objectNumber = objectNumber;
            return ++objectNumber;
        }

        /// <summary>
        /// Writes the object once per save context. In an incremental save only changed or
        /// renumbered objects are written.
        /// </summary>
        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            if (IsModified || !saveContext.Incremental || LoadedObjectNumber != AssignedObjectNumber)
            {
                if (saveContext.SaveId != saveContextID)
                {
                    WriteNoCheck(saveContext, objectNumber);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Write(object saveContext, long objectNumber)
        {
            Save(saveContext as SaveContext, objectNumber);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void WriteNoCheck(object saveContextObj, long objectNumber)
        {
            SaveContext saveContext = saveContextObj as SaveContext;
            saveContextID = saveContext.SaveId;

            saveContext.Offsets[AssignedObjectNumber] = saveContext.Output.Position;
            PdfTokenWriter.WriteIntegers(saveContext.Output, AssignedObjectNumber);
            saveContext.Output.Write(ObjectHeader, 0, ObjectHeaderLength);
            SaveAsDirect(saveContext, AssignedObjectNumber);
            saveContext.Output.Write(ObjectTrailer, 0, ObjectTrailerLength);
        }

        /// <summary>
        /// Indirect objects are shared, not copied.
        /// </summary>
        internal override PdfCosObject Clone()
        {
            return this;
        }

        #endregion
    }
}
