using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// A signature dictionary. When it is written it records where its /Contents, /ByteRange and
    /// /Reference values start in the output, so a signer can fill them in afterwards.
    /// </summary>
    internal class PdfSignatureCosDictionary : PdfCosDictionaryContainer
    {
        private long contentsOffset = -1;
        private long byteRangeOffset = -1;
        private long refDataOffset = -1;

        internal PdfSignatureCosDictionary()
        {
        }

        /// <summary>
        /// Output offset of the /Contents value, -1 before the dictionary is written.
        /// </summary>
        internal long ContentsOffset
        {
            get
            {
                return contentsOffset;
            }
        }

        /// <summary>
        /// Output offset of the /ByteRange value, -1 before the dictionary is written.
        /// </summary>
        internal long ByteRangeOffset
        {
            get
            {
                return byteRangeOffset;
            }
        }

        /// <summary>
        /// Output offset of the /Reference value, -1 when there is none.
        /// </summary>
        internal long RefDataOffset
        {
            get
            {
                return refDataOffset;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteNoCheck(object saveContextObj, long objectNumber)
        {
            SaveContext saveContext = saveContextObj as SaveContext;
            saveContextID = saveContext.SaveId;
            saveContext.Offsets[AssignedObjectNumber] = saveContext.Output.Position;
            PdfTokenWriter.WriteIntegers(saveContext.Output, AssignedObjectNumber);
            saveContext.Output.Write(ObjectHeader, 0, ObjectHeaderLength);
            PdfTokenWriter.WriteText(saveContext.Output, "<<");
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in Entries)
            {
                if (PrivateNames.IsInternal(entry.Key))
                {
                    continue;
                }
                PdfTokenWriter.WriteText(saveContext.Output, entry.Key.Value + " ");
                long position = saveContext.Output.Position;
                switch (entry.Key.Value)
                {
                    case "/Contents":
                        contentsOffset = position;
                        break;
                    case "/ByteRange":
                        byteRangeOffset = position;
                        break;
                    case "/Reference":
                        refDataOffset = position;
                        break;
                }
                PdfCosObject.WriteValue(entry.Value, saveContext, AssignedObjectNumber);
                PdfTokenWriter.WriteText(saveContext.Output, "\r\n");
            }
            PdfTokenWriter.WriteText(saveContext.Output, ">>");
            saveContext.Output.Write(ObjectTrailer, 0, ObjectTrailerLength);
        }
    }
}
