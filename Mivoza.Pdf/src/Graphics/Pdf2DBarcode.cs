/*
 * Base for two-dimensional barcodes that keeps optional raw bytes next to the inherited text and
 * hands subclasses one byte array built from whichever input is set.
 */
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public abstract class Pdf2DBarcode : PdfBarcode
    {
        #region [ Private/Protected Fields ]

        protected byte[] binaryData;         // encoded data used to generate barcode

        #endregion [ Private/Protected Fields ]

        #region [ Public Methods ]

        /// <summary>
        /// Starts with no text and fixed default module dimensions.
        /// </summary>
        public Pdf2DBarcode()
        {
            this.data = null;
            xDimension = 0.864f;
            yDimension = 9;
        }
        public byte[] BinaryData
        {
            get
            {
                return binaryData;
            }

            set
            {
                binaryData = value;
            }
        }

        /// <summary>
        /// Bytes set through BinaryData take priority over text, which is converted with
        /// SingleByteEncoding; null means neither input is set.
        /// </summary>
        protected byte[] GetData()
        {
            if (binaryData != null)
            {
                return binaryData;
            }
            if (data != null)
            {
                return SingleByteEncoding.Shared.Encode(data);
            }
            return null;
        }

        /// <summary>
        /// Accepts every string, null or empty included, without inspecting it.
        /// </summary>
        protected internal override bool ValidateData(string rawData)
        {
            return true;
        }

        #endregion [ Public Methods ]
    }

}
