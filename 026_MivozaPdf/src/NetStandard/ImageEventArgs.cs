using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class ImageEventArgs
    {
        #region Fields

        private PdfCosDictionaryContainer address;
        private MediaFileSpecification previousAddress;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// A new instance starts with S set to MCD and a P dictionary whose TF entry is
        /// "TEMPACCESS".
        /// </summary>
        internal ImageEventArgs()
        {
            address = new PdfCosDictionaryContainer();
            address[PdfNames.S] = PdfNames.MCD;

            var p = new PdfCosDictionary();
            p[PdfNames.TF] = new PdfCosString("TEMPACCESS");
            address[PdfNames.P] = p;
        }

        #endregion Constructors

        #region Internal properties

        internal PdfCosDictionaryContainer ListMemory
        {
            get { return address; }
            set { address = value; }
        }

        internal string CloseBitmap
        {
            get { return address.AllocateControl("/N", ""); }
            set { address[PdfNames.N] = new PdfCosString(value); }
        }

        #endregion Internal properties

        #region Public properties

        public string AddDialog
        {
            get { return address.AllocateControl("/CT", ""); }
            set { address[PdfNames.CT] = new PdfCosString(value); }
        }

        internal MediaFileSpecification CloneBuilder
        {
            get { return previousAddress; }
            // Keeps the D entry in step with the assigned object; null removes D.
            set
            {
                previousAddress = value;
                if (previousAddress != null)
                {
                    address[PdfNames.D] = previousAddress.CosDictionary;
                }
                else
                {
                    address[PdfNames.D] = null;
                }
            }
        }

        #endregion Public properties
    }
}
