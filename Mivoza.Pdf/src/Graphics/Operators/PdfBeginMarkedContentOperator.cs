using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF begin marked content operator.
    /// </summary>
    public class PdfBeginMarkedContentOperator : PdfContentStreamOperator
    {
        #region Private Fields
            
        /// <summary>
        /// Null only when built with the parameterless constructor or with a null tag, because
        /// constructors skip the setter's null check.
        /// </summary>
        private PdfCosName contentTag;

        #endregion

        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfBeginMarkedContentOperator class.
        /// </summary>
        public 
        PdfBeginMarkedContentOperator()
            :
            base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfBeginMarkedContentOperator class.
        /// </summary>
        /// <param name="tag">Marked content tag.</param>
        public 
        PdfBeginMarkedContentOperator(PdfCosName tag)
            :
            base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
            // Assigned directly, so a null tag is accepted here even though the Tag setter rejects
            // null.
            contentTag = tag;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets marked content tag.
        /// <para>Should not be null.</para>
        /// </summary>
        public PdfCosName
        Tag
        {
            get { return contentTag; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Tag");
                }

                contentTag = value;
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
            // With no tag, only the operator code is written, without an operand.
            if (contentTag != null)
            {
                // The name is written from its Value with a space before the code, for example a
                // tag "Span" gives "Span BMC".
                PdfTokenWriter.WriteText(stream, contentTag.Value);
                stream.WriteByte((byte)' ');
            }

            base.Write(stream);
        }

        #endregion
    }
}
