/*
 * Holds a media clip dictionary in a PdfCosDictionaryContainer, with S set to MCD and a
 * temporary-access permission entry. Unlike MediaClipData, it writes no Type entry and has no
 * constructor that adopts an existing dictionary. The file specification is cached in a field, and
 * its setter mirrors the value into /D.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class MediaClipDictionary
    {
        #region Fields

        private PdfCosDictionaryContainer dictionary;
        private MediaFileSpecification fileSpecification;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// A new instance starts with S set to MCD and a P dictionary whose TF entry is
        /// "TEMPACCESS".
        /// </summary>
        internal MediaClipDictionary()
        {
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.S] = PdfNames.MCD;

            var p = new PdfCosDictionary();
            p[PdfNames.TF] = new PdfCosString("TEMPACCESS");
            dictionary[PdfNames.P] = p;
        }

        #endregion Constructors

        #region Internal properties

        internal PdfCosDictionaryContainer CosDictionary
        {
            get { return dictionary; }
            // Replacing the container does not refresh the cached file specification, so
            // FileSpecification can then disagree with the new container's /D entry until it is
            // assigned again.
            set { dictionary = value; }
        }

        internal string Name
        {
            get { return dictionary.GetString("/N", ""); }
            // The setter wraps the value without a null check, unlike the Name setter in
            // MediaClipData, which stores null for a null value.
            set { dictionary[PdfNames.N] = new PdfCosString(value); }
        }

        #endregion Internal properties

        #region Public properties

        public string ContentType
        {
            // A missing /CT reads as an empty string here, whereas MediaClipData returns null for
            // the same case.
            get { return dictionary.GetString("/CT", ""); }
            set { dictionary[PdfNames.CT] = new PdfCosString(value); }
        }

        internal MediaFileSpecification FileSpecification
        {
            get { return fileSpecification; }
            // Keeps the D entry in step with the assigned object; null removes D.
            set
            {
                fileSpecification = value;
                if (fileSpecification != null)
                {
                    dictionary[PdfNames.D] = fileSpecification.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.D] = null;
                }
            }
        }

        #endregion Public properties
    }
}
