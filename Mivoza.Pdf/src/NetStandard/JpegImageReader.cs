/*
 * Decodes JPEG image data for a PDF image dictionary. The constructor records from the dictionary
 * whether the colour space is CMYK and what /Height is (-1 when absent). Decode hands both to a
 * JpegDecoder and writes its pixels into the target stream.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class JpegImageReader
    {
        private Mivoza.Pdf.Core.Cos.PdfCosDictionary imageDictionary;
        private bool isCmyk;
        private int height;
        private bool addDialog;

        /// <summary>
        /// A null dictionary leaves the image treated as non-CMYK, with height 0.
        /// </summary>
        internal JpegImageReader(Mivoza.Pdf.Core.Cos.PdfCosDictionary imageDictionary)
        {
            this.imageDictionary = imageDictionary;
            if (this.imageDictionary != null)
            {
                this.imageDictionary.GetString("/ColorSpace", "");
                isCmyk = IsCmykColorSpace(this.imageDictionary);
                height = this.imageDictionary.GetInt(Mivoza.Pdf.Core.PdfNames.Height, -1);
            }
        }

        internal bool AddDialog
        {
            get
            {
                return addDialog;
            }
            set
            {
                addDialog = value;
            }
        }

        /// <summary>
        /// CMYK means the name /DeviceCMYK or /CMYK, or an /ICCBased array whose profile stream has
        /// /N equal to 4. Anything else, including a missing entry, gives false.
        /// </summary>
        private bool IsCmykColorSpace(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary) {
            bool result = false;
            Mivoza.Pdf.Core.Cos.PdfCosName name = (object)dictionary[Mivoza.Pdf.Core.PdfNames.ColorSpace] as Mivoza.Pdf.Core.Cos.PdfCosName;
            if (name != null) {
                result = name.Value == "/DeviceCMYK" || name.Value == "/CMYK";
            } else {
                Mivoza.Pdf.Core.Cos.PdfCosArray array = (object)dictionary[Mivoza.Pdf.Core.PdfNames.ColorSpace] as Mivoza.Pdf.Core.Cos.PdfCosArray;
                if (array != null) {
                    if (array.Length > 0) {
                        name = (object)array[0] as Mivoza.Pdf.Core.Cos.PdfCosName;
                        if (name != null) {
                            if (name.Value == "/ICCBased") {
                                Mivoza.Pdf.Core.Cos.PdfCosStream profile = (object)array[1] as Mivoza.Pdf.Core.Cos.PdfCosStream;
                                if (profile != null) {
                                    result = profile.GetInt(Mivoza.Pdf.Core.PdfNames.N, 0) == 4;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Convenience form that decodes into a new block stream and returns it.
        /// </summary>
        internal Mivoza.Pdf.Core.PdfStream Decode(System.IO.Stream source, bool firstOption, bool secondOption) {
            Mivoza.Pdf.Core.PdfBlockStream result = new Mivoza.Pdf.Core.PdfBlockStream();
            Decode(source, (Mivoza.Pdf.Core.PdfStream)result, firstOption, secondOption);
            return result;
        }

        /// <summary>
        /// BeginDecode runs before WritePixels, which receives firstOption.
        /// </summary>
        internal void Decode(System.IO.Stream source, Mivoza.Pdf.Core.PdfStream target, bool firstOption, bool secondOption) {
            JpegDecoder manager = new JpegDecoder(source);
            manager.BeginDecode(this.isCmyk, this.height);
            manager.WritePixels(target, firstOption);
        }
    }
}
