using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents stencil image mask.
    /// </summary>
    public class PdfStencilMask : PdfImageMask
    {
        /// <summary>
        /// Stream object that represents mask.
        /// </summary>
        protected PdfCosStream maskObject;

        /// <summary>
        /// Creates stencil image mask instance.
        /// </summary>
        protected PdfStencilMask()
        {
        }

        /// <summary>
        /// Creates stencil image mask instance.
        /// </summary>
        /// <param name="sourceImage">Source image for the mask.</param>
        public PdfStencilMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }

            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }

            // A stencil needs exactly one bit per pixel in total.
            if (sourceImage.BitsPerComponent * sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("image", "Stencil masks can be created only from 1bpp images.");
            }

            sourceImage.ColorSpace = new PdfGrayColorSpace();
            // Marks the source image's own stream as a mask, so that image changes too.
            sourceImage.ImageStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
            maskObject = sourceImage.ImageStream;
        }

        internal override PdfCosObject GetMaskObject()
        {
            return maskObject;
        }
    }
}
