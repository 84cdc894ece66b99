/*
 * Holds a pixel rectangle with exclusive right and bottom edges, built from ints, from doubles or
 * from another box, and combines boxes by intersection and union.
 */
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
    /// <summary>
    /// Integer box in device pixels: X1, Y1 inclusive, X2, Y2 exclusive. Boxes given in doubles are
    /// widened outward to whole pixels.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BoundingBox
    {
        // Rounding noise of a transform (2550.0000000001) does not add a pixel.
        private const double Tolerance = 1e-6;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int X1;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Y1;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int X2;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Y2;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox(double x1, double y1, double x2, double y2)
        {
            // Starts round down and ends round up after a 1e-6 nudge inward: 10.4 to 20.2 gives 10
            // to 21, while 2550.0000000001 stays 2550.
            X1 = (int)Math.Floor(x1 + Tolerance);
            Y1 = (int)Math.Floor(y1 + Tolerance);
            X2 = (int)Math.Ceiling(x2 - Tolerance);
            Y2 = (int)Math.Ceiling(y2 - Tolerance);
        }

        /// <summary>
        /// Copies the four values, so changing the copy leaves the source as it was.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox(BoundingBox box)
            : this(box.X1, box.Y1, box.X2, box.Y2)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Width
        {
            // Because ends are exclusive, the width is X2 - X1: 10 to 21 spans 11 pixels.
            get { return X2 - X1; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Height
        {
            get { return Y2 - Y1; }
        }

        /// <summary>
        /// The common part of both boxes; boxes that do not meet give an empty box (width or height 0).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static BoundingBox Intersect(BoundingBox a, BoundingBox b)
        {
            BoundingBox result = new BoundingBox(Math.Max(a.X1, b.X1), Math.Max(a.Y1, b.Y1), Math.Min(a.X2, b.X2), Math.Min(a.Y2, b.Y2));
            // For disjoint boxes, a from 0 to 10 and b from 20 to 30 give X1 20 and X2 10, so X2
            // is raised to 20 and the width becomes 0 rather than negative.
            if (result.X2 < result.X1)
            {
                result.X2 = result.X1;
            }
            if (result.Y2 < result.Y1)
            {
                result.Y2 = result.Y1;
            }
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static BoundingBox Union(BoundingBox a, BoundingBox b)
        {
            // Takes the outer corners, so even an empty box pulls the union out to its position.
            return new BoundingBox(Math.Min(a.X1, b.X1), Math.Min(a.Y1, b.Y1), Math.Max(a.X2, b.X2), Math.Max(a.Y2, b.Y2));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool AreEqual(BoundingBox a, BoundingBox b)
        {
            // Equal means all four coordinates match, so two separate objects with the same values
            // compare equal.
            return a.X1 == b.X1 && a.Y1 == b.Y1 && a.X2 == b.X2 && a.Y2 == b.Y2;
        }
    }
}
