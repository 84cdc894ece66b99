using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF begin marked content property list operator.
    /// </summary>
    public class PdfBeginMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        #region Private Fields
            
        /// <summary>
        /// Either field may be null after construction, since the constructors do not go through
        /// the property checks.
        /// </summary>
        private PdfCosName contentTag;
        private PdfCosObject contentProperties;

        #endregion

        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfBeginMarkedContentPropertyListOperator class.
        /// </summary>
        public 
        PdfBeginMarkedContentPropertyListOperator()
            :
            base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
        {
        }
                
        /// <summary>
        /// Create new instance of the PdfBeginMarkedContentPropertyListOperator class.
        /// </summary>
        /// <param name="tag">Marked content tag.</param>
        /// <param name="properties">Marked content properties.</param>
        public 
        PdfBeginMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            :
            base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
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
            // One save context is shared by both operands, so the tag and the properties are
            // written through the same COS Save path.
            SaveContext saveContext = new SaveContext(0, stream, new PassThroughSecurityHandler(), false);

            // A null operand is left out rather than written, so the output can lack operands the
            // operator expects.
            if (contentTag != null)
            {
                contentTag.Save(saveContext, 0);
                stream.WriteByte((byte)' ');
            }
            if (contentProperties != null)
            {
                contentProperties.Save(saveContext, 0);
                stream.WriteByte((byte)' ');
            }

            // The operator code always comes last, after each operand and its trailing space.
            base.Write(stream);
        }

        #endregion
    }
}
