using System;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF display XObject (image) operator.
    /// </summary>
    public class PdfDisplayImageXObjectOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// Set only by the internal constructor; the public constructors leave it null, so Image
        /// stays null for them.
        /// </summary>
        private PdfCosStream imageStream;
        private PdfCosName imageId;
        private PdfVisualImage visualImage;

        #endregion

        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfDisplayImageXObjectOperator class.
        /// </summary>
        public 
        PdfDisplayImageXObjectOperator()
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfDisplayImageXObjectOperator class.
        /// </summary>
        /// <param name="imageID">Image ID.</param>
        public 
        PdfDisplayImageXObjectOperator(PdfCosName imageID)
            :
            this(imageID, null)
        {
        }
            
        /// <summary>
        /// Lets this assembly attach the image stream already found, so the image can be decoded
        /// without a resource lookup.
        /// </summary>
        internal 
        PdfDisplayImageXObjectOperator(PdfCosName imageID, PdfCosStream imageData)
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
            imageId = imageID;
            imageStream = imageData;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets Image ID.
        /// <para>Should not be null.</para>
        /// </summary>
        public PdfCosName
        ImageID
        {
            get { return imageId; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ImageID");
                }

                imageId = value;
            }
        }

        /// <summary>
        /// Gets an instance of the image that are to be displayed.
        /// </summary>
        public PdfVisualImage
        Image
        {
            get
            {
                // Decoded at most once and then cached; a null result is not cached, so decoding
                // is tried again on the next read.
                if (visualImage == null)
                {
                    if (imageStream != null)
                    {
                        visualImage = PdfImageDecoder.DecodeImage(imageStream);
                    }
                }

                return visualImage;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the PDF syntax presentation of the current content stream operator.
        /// </summary>
        /// <param name="stream">The stream where PDF syntax presentation of the operator will be saved.</param>
        internal 
        override 
        void
        Write(Stream stream)
        {
            // With no name, nothing at all is written, not even the Do code.
            if (imageId != null)
            {
                PdfTokenWriter.WriteText(stream, imageId.Value);
                stream.WriteByte((byte)' ');

                base.Write(stream);
            }
        }

        #endregion
    }
}
