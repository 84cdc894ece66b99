/*
 * Models the content-stream instruction that paints a shading identified by resource name. Write
 * emits the name and the operator, or nothing when the name is null. The optional dictionary
 * container supplied by the internal constructor backs the Shading property. That property builds
 * a PdfShading from the container on first access and caches it; without a container it yields
 * null. This class never writes a shading object into the resources.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetShadingOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Source for the lazily built Shading; only the internal constructor sets it.
        /// </summary>
        private PdfCosDictionaryContainer shadingContainer;
        private PdfCosName shadingId;
        private PdfShading shading;

        #region Constructors and Destructor

        public PdfSetShadingOperator()
            : base(PdfContentStreamOperatorType.SetShading)
        {
        }

        /// <summary>
        /// Public callers can supply only a name, so Shading stays null for operators created this
        /// way.
        /// </summary>
        public PdfSetShadingOperator(PdfCosName shadingID)
            : this(shadingID, null)
        {
        }

        internal PdfSetShadingOperator(PdfCosName shadingID, PdfCosDictionaryContainer shadingContainer)
            : base(PdfContentStreamOperatorType.SetShading)
        {
            shadingId = shadingID;
            this.shadingContainer = shadingContainer;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfCosName ShadingID
        {
            get
            {
                return shadingId;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ShadingID");
                }
                shadingId = value;
            }
        }

        public PdfShading Shading
        {
            get
            {
                // Creation happens once; after a non-null result later reads return the cached
                // object, while with no container every read returns null.
                if (shading == null)
                {
                    if (shadingContainer != null)
                    {
                        // The container is read only here, on the first successful access, not
                        // when the operator is constructed.
                        shading = PdfShading.CreateFromCosDictionary(shadingContainer);
                    }
                }
                return shading;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            if (shadingId != null)
            {
                PdfTokenWriter.WriteText(stream, shadingId.Value);
                stream.WriteByte((byte)' ');
                base.Write(stream);
            }
        }

        #endregion //Internal Methods
    }

}
