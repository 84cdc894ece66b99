/*
 * Wraps a media clip dictionary, either building a fresh one or adopting an existing one read from
 * the document. The file specification is cached in a field and kept in step with the /D entry by
 * its setter. The other properties read and write dictionary entries directly, so the wrapper
 * holds no other state.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A media clip data dictionary (/S /MCD): the media file with its content type.
    /// </summary>
    internal class MediaClipData
    {
        private MediaFileSpecification fileSpecification;

        internal MediaClipData()
        {
            // A new clip gets its Type and subtype entries at once, so it is complete before any
            // property is set.
            CosDictionary = new PdfCosDictionary();
            CosDictionary[PdfNames.Type] = new PdfCosName("/MediaClip");
            CosDictionary[PdfNames.S] = new PdfCosName("/MCD");
            // The viewer may write the media to a temporary file to play it.
            PdfCosDictionary permissions = new PdfCosDictionary();
            permissions[PdfNames.Type] = new PdfCosName("/MediaPermissions");
            permissions["/TF"] = new PdfCosString("TEMPACCESS");
            CosDictionary[PdfNames.P] = permissions;
        }

        internal MediaClipData(PdfCosDictionary dictionary)
        {
            CosDictionary = dictionary;
            // Only a /D entry that is a dictionary produces a file specification. Otherwise the
            // field stays null and the adopted dictionary is left unchanged.
            PdfCosDictionary fileSpec = dictionary[PdfNames.D] as PdfCosDictionary;
            if (fileSpec != null)
            {
                fileSpecification = new MediaFileSpecification(fileSpec);
            }
        }

        internal PdfCosDictionary CosDictionary { get; private set; }

        internal MediaFileSpecification FileSpecification
        {
            get { return fileSpecification; }
            set
            {
                fileSpecification = value;
                // The /D entry receives the specification's own dictionary object, so later edits
                // through that specification show up here. Assigning null stores null under /D.
                CosDictionary[PdfNames.D] = value != null ? value.CosDictionary : null;
            }
        }

        internal string Name
        {
            // A missing /N reads as an empty string, while a missing /CT below reads as null, so
            // callers must handle the two cases differently.
            get { return CosDictionary.GetString("/N", ""); }
            set { CosDictionary[PdfNames.N] = value != null ? new PdfCosString(value) : null; }
        }

        internal string ContentType
        {
            get { return CosDictionary.GetString("/CT", null); }
            set { CosDictionary["/CT"] = value != null ? new PdfCosString(value) : null; }
        }
    }
}
