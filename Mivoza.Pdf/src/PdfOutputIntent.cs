using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
    /// <summary>
    /// An output intent: the colour characteristics of the device the document is meant for,
    /// given by an ICC profile (PDF/A asks for one).
    /// </summary>
    public class PdfOutputIntent
    {
        private readonly PdfCosDictionary cosDictionary;
        private PdfIccColorSpace destinationOutputProfile;

        /// <summary>
        /// Creates a PDF/A output intent without a profile.
        /// </summary>
        public PdfOutputIntent()
        {
            cosDictionary = new PdfCosDictionary();
            cosDictionary[PdfNames.Type] = new PdfCosName("/OutputIntent");
            Type = PdfOutputIntentType.PdfA;
        }

        internal PdfOutputIntent(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        /// <summary>
        /// The output intent dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
        }

        /// <summary>
        /// Gets or sets the standard the intent is for.
        /// </summary>
        public PdfOutputIntentType Type
        {
            get { return PdfOutputIntentType.PdfA; }
            set { cosDictionary[PdfNames.S] = new PdfCosName("/GTS_PDFA1"); }
        }

        /// <summary>
        /// Gets or sets a description of the output condition.
        /// </summary>
        public string Info
        {
            get { return cosDictionary.GetString("/Info", null); }
            set { cosDictionary["/Info"] = value != null ? new PdfCosString(value) : null; }
        }

        /// <summary>
        /// Gets or sets the identifier of the output condition (e.g. a registry name).
        /// </summary>
        public string OutputConditionIdentifier
        {
            get { return cosDictionary.GetString("/OutputConditionIdentifier", null); }
            set { cosDictionary["/OutputConditionIdentifier"] = value != null ? new PdfCosString(value) : null; }
        }

        /// <summary>
        /// Gets or sets the ICC profile of the output device; its profile stream is written as
        /// /DestOutputProfile.
        /// </summary>
        public PdfIccColorSpace DestinationOutputProfile
        {
            get { return destinationOutputProfile; }
            set
            {
                destinationOutputProfile = value;
                PdfCosArray iccArray = value != null ? value.CosColorSpace as PdfCosArray : null;
                cosDictionary["/DestOutputProfile"] = iccArray != null && iccArray.Length > 1 ? iccArray[1] : null;
            }
        }
    }
}
