/*
 * Models the content-stream instruction that sets the fill colour from an array of numeric
 * components in the current colour space. Write emits those numbers, followed by the operator
 * through the base class.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetFillColorOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The number of entries is not checked here; it is written as-is, so it has to suit the
        /// active fill colour space.
        /// </summary>
        private double[] colorComponents;

        #region Constructors and Destructor

        public PdfSetFillColorOperator()
            : base(PdfContentStreamOperatorType.SetFillColor)
        {
        }

        public PdfSetFillColorOperator(double[] colorComponents)
            : base(PdfContentStreamOperatorType.SetFillColor)
        {
            this.colorComponents = colorComponents;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double[] ColorComponents
        {
            get
            {
                return colorComponents;
            }
            set
            {
                // Null is refused because Write passes the array straight to WriteNumbers without
                // its own null check.
                if (value == null)
                {
                    throw new ArgumentNullException("ColorComponents");
                }

                colorComponents = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            PdfTokenWriter.WriteNumbers(stream, colorComponents);

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
