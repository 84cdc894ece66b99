/*
 * Models the content-stream instruction that applies a named graphics-state parameter dictionary,
 * storing only the resource name. Write emits the name and then the operator, and writes nothing
 * when no name is set, as after the parameterless constructor. Unlike the colour-space and font
 * operators, it never adds anything to the container's resources, so the named entry has to exist
 * there already.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetGraphicsStateOperator : PdfContentStreamOperator
    {
        private PdfCosName graphicsStateId;

        #region Constructors and Destructor

        public PdfSetGraphicsStateOperator()
            : base(PdfContentStreamOperatorType.SetGraphicsState)
        {
        }

        public PdfSetGraphicsStateOperator(PdfCosName graphicsStateID)
            : base(PdfContentStreamOperatorType.SetGraphicsState)
        {
            graphicsStateId = graphicsStateID;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfCosName GraphicsStateID
        {
            get
            {
                return graphicsStateId;
            }
            set
            {
                // Null is rejected, so a name assigned through the property cannot later be
                // cleared to suppress output.
                if (value == null)
                {
                    throw new ArgumentNullException("GraphicsStateID");
                }
                graphicsStateId = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            if (graphicsStateId != null)
            {
                PdfTokenWriter.WriteText(stream, graphicsStateId.Value);
                // The space keeps the name apart from the operator token that base.Write adds.
                stream.WriteByte((byte)' ');
                base.Write(stream);
            }
        }

        #endregion //Internal Methods
    }

}
