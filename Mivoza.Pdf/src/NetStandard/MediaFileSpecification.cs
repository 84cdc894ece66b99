/*
 * Wraps a PDF file specification dictionary and keeps an EmbeddedFileDictionary wrapper in step
 * with its /EF entry. One constructor builds a new dictionary typed /Filespec. The other wraps an
 * existing dictionary and makes the wrapper only when /EF is a dictionary. Each setter writes
 * straight into the dictionary and assigns null for a null value.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A file specification with the file embedded under /EF (media clips, portfolio items,
    /// rich media assets).
    /// </summary>
    internal class MediaFileSpecification
    {
        /// <summary>
        /// Stays null when the wrapped dictionary has no /EF dictionary, until the EmbeddedFiles
        /// setter assigns one.
        /// </summary>
        private EmbeddedFileDictionary embeddedFiles;

        internal MediaFileSpecification()
        {
            CosDictionary = new PdfCosDictionary();
            CosDictionary[PdfNames.Type] = PdfNames.Filespec;
        }

        internal MediaFileSpecification(PdfCosDictionary dictionary)
        {
            CosDictionary = dictionary;
            // The as-cast yields null both for a missing /EF and for one of another type, so no
            // wrapper is made in either case.
            PdfCosDictionary files = dictionary[PdfNames.EF] as PdfCosDictionary;
            if (files != null)
            {
                embeddedFiles = new EmbeddedFileDictionary(files);
            }
        }

        internal PdfCosDictionary CosDictionary { get; private set; }

        internal EmbeddedFileDictionary EmbeddedFiles
        {
            get { return embeddedFiles; }
            set
            {
                embeddedFiles = value;
                // A null value also writes null to /EF, so the wrapper and the dictionary agree.
                CosDictionary[PdfNames.EF] = value != null ? value.CosDictionary : null;
            }
        }

        /// <summary>
        /// The description of the file (/Desc).
        /// </summary>
        internal string Description
        {
            get { return CosDictionary.GetString("/Desc", ""); }
            set { CosDictionary["/Desc"] = value != null ? new PdfCosString(value) : null; }
        }

        /// <summary>
        /// The file name, written as /F and /UF.
        /// </summary>
        internal string FileName
        {
            // /UF is preferred, then /F, then an empty string; for example, a dictionary with only
            // /F returns the /F value.
            get { return CosDictionary.GetString("/UF", CosDictionary.GetString("/F", "")); }
            set
            {
                // Both keys get the same string, so a reader of either key finds the name.
                CosDictionary[PdfNames.F] = value != null ? new PdfCosString(value) : null;
                CosDictionary[PdfNames.UF] = value != null ? new PdfCosString(value) : null;
            }
        }
    }
}
