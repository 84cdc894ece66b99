/*
 * Carries the state a stroke needs as public mutable fields: the transformation matrix, flatness,
 * line join, cap, width and miter limit, dash settings and the current point. The default
 * constructor leaves everything at default values apart from two four-element arrays. The copy
 * constructor gives an independent snapshot, allocating new arrays and a new matrix so that later
 * changes to the copy's arrays or matrix do not reach the source.
 */
using Mivoza.Pdf.Graphics;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class StrokeContext
    {
        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfMatrix            Ctm;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               Flatness;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfLineJoin          LineJoin;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfLineCap           LineCap;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               LineWidth;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               MiterLimit;

        /// <summary>
        /// Both constructors allocate this with four entries. The copy constructor copies exactly
        /// four entries from the source, so any array assigned here needs at least four.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public double[]             Beg;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double[]             Seg;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public int                  Sn;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public int                  Bn;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool                 IsDot;

        /// <summary>
        /// May be null. The copy constructor keeps null as null and otherwise copies every element
        /// into a new array of the same length.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public double[]             DashPattern;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               DashPhase;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool                 Toggle;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public int                  Offset;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               Phase;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               CurrentX;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double               CurrentY;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public StrokeContext()
        {
            // Ctm and DashPattern stay null here, and every number and flag stays zero or false
            // until the caller sets it.
            Beg = new double[4];
            Seg = new double[4];
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public StrokeContext( StrokeContext src )
        {
            // A new PdfMatrix is built from the source, so the copy does not share the matrix
            // object with the source.
            Ctm = new PdfMatrix( src.Ctm );

            Flatness = src.Flatness;

            LineJoin = src.LineJoin;

            LineCap = src.LineCap;

            LineWidth = src.LineWidth;

            MiterLimit = src.MiterLimit;

            Beg = new double[4];

            System.Array.Copy( src.Beg, Beg, 4 );

            Seg = new double[4];

            System.Array.Copy( src.Seg, Seg, 4 );

            Sn = src.Sn;

            Bn = src.Bn;

            IsDot = src.IsDot;

            if (src.DashPattern != null)
            {
                DashPattern = new double[src.DashPattern.Length];
                System.Array.Copy( src.DashPattern, DashPattern, DashPattern.Length );
            }

            DashPhase = src.DashPhase;

            Toggle = src.Toggle;

            Offset = src.Offset;

            Phase = src.Phase;

            CurrentX = src.CurrentX;

            CurrentY = src.CurrentY;
        }
    }
}
