/*
 * Builds a soft mask from an image with exactly one 8-bit color component. It overwrites that
 * image's color space with gray and keeps its image stream as the mask object, which the stencil
 * base class returns from GetMaskObject. Unlike the stencil constructor, it does not set the
 * ImageMask flag.
 */
using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents soft image mask.
    /// </summary>
    public class PdfSoftMask : PdfStencilMask
    {
        /// <summary>
        /// Creates soft image mask instance.
        /// </summary>
        /// <param name="sourceImage">Source image for the mask.</param>
        public PdfSoftMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }

            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }

            // Both conditions must hold: an 8-bit RGB image (three components) or a 1-bit gray
            // image is rejected.
            if (sourceImage.BitsPerComponent != 8 || sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("sourceImage", "Soft masks can be created only from 8bpp images.");
            }

            sourceImage.ColorSpace = new PdfGrayColorSpace();
            // The mask shares the source image's stream, so the gray color space set just above is
            // part of the mask.
            maskObject = sourceImage.ImageStream;
        }
    }
}
