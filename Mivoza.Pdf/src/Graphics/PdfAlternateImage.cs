using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents image that can be printed alternatively when printing.
    /// Supported PDF 1.3+.
    /// </summary>
    public class PdfAlternateImage
    {
        private PdfCosDictionary dictionary;
        private PdfImage sourceImage;

        /// <summary>
        /// Creates alternate image instance.
        /// </summary>
        /// <param name="image">Source image for the alternate image.</param>
        public PdfAlternateImage(PdfImage image)
        {
            // The dictionary must exist before Image is set because the setter writes into it.
            dictionary = new PdfCosDictionary();
            Image = image;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        /// <summary>
        /// Gets or sets source image for the alternate image.
        /// </summary>
        public PdfImage Image
        {
            get
            {
                return sourceImage;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Image");
                }

                sourceImage = value;
                // Keeps the dictionary entry pointing at the current image stream.
                dictionary[PdfNames.Image] = sourceImage.ImageStream;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether this image is default for printing.
        /// </summary>
        public bool DefaultForPrinting
        {
            get
            {
                return dictionary.GetBool("/DefaultForPrinting", false);
            }

            set
            {
                dictionary[PdfNames.DefaultForPrinting] = new PdfCosBoolean(value);
            }
        }
    }
}
