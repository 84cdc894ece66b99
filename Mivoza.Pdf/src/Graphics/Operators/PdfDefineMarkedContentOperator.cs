using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF define marked content operator.
    /// </summary>
    public class PdfDefineMarkedContentOperator : PdfContentStreamOperator
    {
        #region Private Fields
            
        /// <summary>
        /// Null only when built with the parameterless constructor or with a null tag.
        /// </summary>
        private PdfCosName contentTag;

        #endregion

        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfDefineMarkedContentOperator class.
        /// </summary>
        public 
        PdfDefineMarkedContentOperator()
            :
            base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfDefineMarkedContentOperator class.
        /// </summary>
        /// <param name="tag">Marked content tag.</param>
        public 
        PdfDefineMarkedContentOperator(PdfCosName tag)
            :
            base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
            // Assigned directly, so a null tag is accepted here although the Tag setter rejects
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
            // With no tag, only the MP code is written, without an operand.
            if (contentTag != null)
            {
                // The tag name is written from its Value, followed by a space and then the code,
                // for example "Artifact MP".
                PdfTokenWriter.WriteText(stream, contentTag.Value);
                stream.WriteByte((byte)' ');
            }

            base.Write(stream);
        }

        #endregion
    }
}
