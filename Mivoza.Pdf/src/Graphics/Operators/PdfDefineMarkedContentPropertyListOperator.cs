using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF define marked content property list operator.
    /// </summary>
    public class PdfDefineMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        #region Private Fields
            
        /// <summary>
        /// Either field may be null after construction, since the constructors do not use the
        /// property checks.
        /// </summary>
        private PdfCosName contentTag;
        private PdfCosObject contentProperties;
                
        #endregion
            
        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfDefineMarkedContentPropertyListOperator class.
        /// </summary>
        public 
        PdfDefineMarkedContentPropertyListOperator()
            :
            base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfDefineMarkedContentPropertyListOperator class.
        /// </summary>
        /// <param name="tag">Marked content tag.</param>
        /// <param name="properties">Marked content properties.</param>
        public 
        PdfDefineMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            :
            base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
            // The constructor does not check that properties is a name or a dictionary; only the
            // Properties setter enforces that.
            contentTag = tag;
            contentProperties = properties;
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

        /// <summary>
        /// Gets or sets marked content properties.
        /// <para>Should not be null.</para>
        /// <para>Must be either a COS name or a COS dictionary.</para>
        /// </summary>
        public PdfCosObject
        Properties
        {
            get { return contentProperties; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Properties");
                }
                // A property list is accepted only as a resource name or an inline dictionary; any
                // other COS type is rejected.
                if ((value.Type != PdfCosObjectType.Name) && (value.Type != PdfCosObjectType.Dictionary))
                {
                    throw new ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");
                }

                contentProperties = value;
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
            if (contentTag != null)
            {
                // Unlike the BDC operator, the tag is written from its Value directly, while the
                // properties go through COS Save.
                PdfTokenWriter.WriteText(stream, contentTag.Value);
                stream.WriteByte((byte)' ');
            }
            // A null properties operand is left out, so only the tag and the code are written.
            if (contentProperties != null)
            {
                // A fresh save context is built for each write; it is used only for the properties
                // object.
                SaveContext saveContext = new SaveContext(0, stream, new PassThroughSecurityHandler(), false);
                contentProperties.Save(saveContext, 0);
                stream.WriteByte((byte)' ');
            }

            base.Write(stream);
        }

        #endregion
    }
}
