/*
 * Carries one image replacement request: the old image and its resource ID go in, and a handler
 * may supply a new image, a new ID, or both. Either setter raises the internal flag read through
 * UpdateImage, which the consumer can also reset.
 */
using System;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Provides data for replacing an image.
    /// </summary>
    public class PdfReplaceImageEventArgs : EventArgs
    {
        // Old image.
        private PdfVisualImage oldImage;

        // Old image ID.
        private PdfCosName oldImageID;

        // Whether a new image or image ID has been set.
        private bool newImageSet;

        // New image.
        private PdfImage newImage;

        // CosName object for NewImage.
        private PdfCosName newImageID;

        internal PdfReplaceImageEventArgs(PdfVisualImage image, PdfCosName imageID)
        {
            this.oldImage = image;
            this.oldImageID = imageID;

            // The new ID starts equal to the old one, so setting only NewImage keeps the image
            // under its existing resource name.
            this.newImageID = imageID;

            newImageSet = false;
        }

        /// <summary>
        /// Gets old image.
        /// </summary>
        public PdfVisualImage OldImage
        {
            get
            {
                return this.oldImage;
            }
        }

        /// <summary>
        /// Gets old image ID assigned in the resource dictionary.
        /// </summary>
        public PdfCosName OldImageID
        {
            get
            {
                return this.oldImageID;
            }
        }

        /// <summary>
        /// Gets or sets if new image has been set.
        /// </summary>
        internal bool UpdateImage
        {
            get
            {
                return newImageSet;
            }
            set
            {
                newImageSet = value;
            }
        }
        /// <summary>
        /// Gets or sets new image.
        /// </summary>
        public PdfImage NewImage
        {
            get
            {
                return newImage;
            }
            set
            {
                newImage = value;
                newImageSet = true;
            }
        }

        /// <summary>
        /// Gets or sets new image ID assigned in the resource dictionary.
        /// </summary>
        /// <remarks>If new ID is not specified, the old one is used.</remarks>
        public PdfCosName NewImageID
        {
            get
            {
                return newImageID;
            }
            set
            {
                // A null ID is rejected, so NewImageID is never null after construction with a
                // non-null ID; setting it alone also marks the request as updated, even while
                // NewImage is still null.
                if (value == null)
                {
                    throw new ArgumentNullException("NewImageID");
                }

                newImageID = value;
                newImageSet = true;
            }
        }
    }
}
