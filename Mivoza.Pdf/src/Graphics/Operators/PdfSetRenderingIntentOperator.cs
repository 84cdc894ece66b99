/*
 * Holds a rendering intent as a name and writes it as the single operand, followed by the operator
 * from base.Write. The RenderingIntent setter throws on null, but the constructors do not check,
 * and Write emits nothing when the name is null.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Sets the rendering intent by name.
    /// </summary>
    public class PdfSetRenderingIntentOperator : PdfContentStreamOperator
    {
        private PdfCosName renderingIntent;

        #region Constructors and Destructor

        public PdfSetRenderingIntentOperator()
            : base(PdfContentStreamOperatorType.SetRenderingIntent)
        {
        }

        /// <summary>
        /// Unlike the RenderingIntent setter, this constructor accepts null, which later makes
        /// Write produce no output.
        /// </summary>
        public PdfSetRenderingIntentOperator(PdfCosName renderingIntent)
            : base(PdfContentStreamOperatorType.SetRenderingIntent)
        {
            this.renderingIntent = renderingIntent;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfCosName RenderingIntent
        {
            get
            {
                return renderingIntent;
            }
            set
            {
                // Null is rejected so that an assigned intent is always written.
                if (value == null)
                {
                    throw new ArgumentNullException("RenderingIntent");
                }
                renderingIntent = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // With no intent (default constructor), nothing is written, not even the operator.
            if (renderingIntent != null)
            {
                // The name text is written first, and the following space keeps it separate from
                // the operator token.
                PdfTokenWriter.WriteText(stream, renderingIntent.Value);
                stream.WriteByte((byte)' ');
                // base.Write is reached only inside the null check, so the operator never appears
                // without its operand.
                base.Write(stream);
            }
        }

        #endregion //Internal Methods
    }

}
