using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a matrix used for transforming between coordinate systems.
    /// </summary>
    public class PdfMatrix
    {
        /// <summary>
        /// Just above 2.22e-16; an entry smaller in magnitude counts as zero when testing axis
        /// alignment.
        /// </summary>
        const double AxisTolerance = 2.220446049250313e-16;

        /// <summary>
        /// Fields follow the PDF [a b c d e f] order: M11, M12, M21, M22, TX, TY.
        /// </summary>
        double scaleX;
        double shearY;
        double shearX;
        double scaleY;
        double offsetX;
        double offsetY;

        /// <summary>
        /// Initializes a new instance of the PdfMatrix class.
        /// </summary>
        public PdfMatrix()
        {
            scaleX = 1;
            shearY = 0;
            shearX = 0;
            scaleY = 1;
            offsetX = 0;
            offsetY = 0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfMatrix class.
        /// </summary>
        /// <param name="m11">The value at row 1 column 1 position in the matrix.</param>
        /// <param name="m12">The value at row 1 column 2 position in the matrix.</param>
        /// <param name="m21">The value at row 2 column 1 position in the matrix.</param>
        /// <param name="m22">The value at row 2 column 2 position in the matrix.</param>
        /// <param name="tx">The value at row 1 column 3 position in the matrix.</param>
        /// <param name="ty">The value at row 2 column 3 position in the matrix.</param>
        public PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            scaleX = m11;
            shearY = m12;
            shearX = m21;
            scaleY = m22;
            offsetX = tx;
            offsetY = ty;
        }

        /// <summary>
        /// Expects at least six entries in [a b c d e f] order; a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal PdfMatrix(double[] matrix)
        {
            scaleX = matrix[0];
            shearY = matrix[1];
            shearX = matrix[2];
            scaleY = matrix[3];
            offsetX = matrix[4];
            offsetY = matrix[5];
        }

        /// <summary>
        /// Initializes a new instance of the PdfMatrix class.
        /// </summary>
        /// <param name="matrix">The PdfMatrix object to copy values from.</param>
        public PdfMatrix(PdfMatrix matrix)
            : this()
        {
            // A null source leaves the identity set by the chained constructor instead of
            // throwing.
            if (matrix != null)
            {
                scaleX = matrix.M11;
                shearY = matrix.M12;
                shearX = matrix.M21;
                scaleY = matrix.M22;
                offsetX = matrix.TX;
                offsetY = matrix.TY;
            }
        }

        /// <summary>
        /// Gets or sets the value at row 1 column 1 in the <see cref="PdfMatrix"/>.
        /// </summary>
        public double M11
        {
            get { return scaleX; }
            set { scaleX = value; }
        }

        /// <summary>
        /// Gets or sets the value at row 1 column 2 in the <see cref="PdfMatrix"/>.
        /// </summary>
        public double M12
        {
            get { return shearY; }
            set { shearY = value; }
        }

        /// <summary>
        /// Gets or sets the value at row 2 column 1 in the <see cref="PdfMatrix"/>.
        /// </summary>
        public double M21
        {
            get { return shearX; }
            set { shearX = value; }
        }

        /// <summary>
        /// Gets or sets the value at row 2 column 2 in the <see cref="PdfMatrix"/>.
        /// </summary>
        public double M22
        {
            get { return scaleY; }
            set { scaleY = value; }
        }

        /// <summary>
        /// Gets or sets the value at row 1 column 3 in the <see cref="PdfMatrix"/>.
        /// </summary>
        public double TX
        {
            get { return offsetX; }
            set { offsetX = value; }
        }

        /// <summary>
        /// Gets or sets the value at row 2 column 3 in the <see cref="PdfMatrix"/>.
        /// </summary>
        public double TY
        {
            get { return offsetY; }
            set { offsetY = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double XScale
        {
            get
            {
                // With no shear the length of the transformed x unit vector is just |M11|, so the
                // square root is skipped.
                if (shearY == 0)
                {
                    return scaleX > 0 ? scaleX : -scaleX;
                }
                else if (scaleX == 0)
                {
                    return shearY > 0 ? shearY : -shearY;
                }

                // Length of the image of (1, 0); for example M11 = 3, M12 = 4 gives 5.
                return Math.Sqrt(scaleX * scaleX + shearY * shearY);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double YScale
        {
            get
            {
                // Same shortcut as XScale, applied to the image of (0, 1).
                if (shearX == 0)
                {
                    return scaleY > 0 ? scaleY : -scaleY;
                }
                else if (scaleY == 0)
                {
                    return shearX > 0 ? shearX : -shearX;
                }

                return Math.Sqrt(shearX * shearX + scaleY * scaleY);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Expansion
        {
            get
            {
                // Square root of the absolute determinant, the mean linear scale; a scale of 2 by
                // 8 gives sqrt(16) = 4.
                return Math.Sqrt(Math.Abs((scaleX * scaleY) - (shearY * shearX)));
            }
        }

        internal bool IsAxisAligned
        {
            get
            {
                // True when both shear terms are near zero (pure scale) or both scale terms are
                // near zero (a 90 or 270 degree swap).
                return (Math.Abs(this.shearY) < AxisTolerance && Math.Abs(this.shearX) < AxisTolerance) ||
                       (Math.Abs(scaleX) < AxisTolerance && Math.Abs(scaleY) < AxisTolerance);
            }
        }

        /// <summary>
        /// Inverts the <see cref="PdfMatrix"/>.
        /// </summary>
        public void Invert()
        {
            // A singular matrix (determinant 0) makes this infinity, and the result fills with
            // infinities or NaN rather than throwing.
            double inverted = 1 / (scaleX * scaleY - shearY * shearX);
            double n11 = scaleY * inverted;
            double n12 = -shearY * inverted;
            double n21 = -shearX * inverted;
            double n22 = scaleX * inverted;
            // The new offset is the old one negated and passed through the inverted linear part,
            // so an offset of (10, 0) with scale 2 inverts to (-5, 0).
            double tx = -offsetX * n11 - offsetY * n21;
            double ty = -offsetX * n12 - offsetY * n22;

            scaleX = n11;
            shearY = n12;
            shearX = n21;
            scaleY = n22;
            offsetX = tx;
            offsetY = ty;

        }

        /// <summary>
        /// Multiplies the <see cref="PdfMatrix"/> by the specified matrix by prepending the specified matrix.
        /// </summary>
        /// <param name="matrix">The <see cref="PdfMatrix"/> to multiply the current matrix by.</param>
        public void Multiply(PdfMatrix matrix)
        {
            Multiply(matrix, false);
        }

        /// <summary>
        /// Multiplies the <see cref="PdfMatrix"/> by the specified matrix by either appending or prepending it.
        /// </summary>
        /// <param name="matrix">The <see cref="PdfMatrix"/> to multiply the current matrix by.</param>
        /// <param name="append">true to append the matrix; false for prepending the matrix.</param>
        public void Multiply(PdfMatrix matrix, bool append)
        {
            double m11, m22, m12, m21, tx, ty;

            // Prepend computes matrix × this: the argument is applied to a point first, then this
            // matrix.
            if (!append)
            {
                // The argument must not be null; its fields are read directly.
                m11 = scaleX * matrix.scaleX + shearX * matrix.shearY;
                m12 = shearY * matrix.scaleX + scaleY * matrix.shearY;
                m21 = scaleX * matrix.shearX + shearX * matrix.scaleY;
                m22 = shearY * matrix.shearX + scaleY * matrix.scaleY;
                ty = shearY * matrix.offsetX + scaleY * matrix.offsetY + offsetY;
                tx = scaleX * matrix.offsetX + shearX * matrix.offsetY + offsetX;
            }
            else
            {
                // Append computes this × matrix: this matrix is applied first, then the argument.
                m11 = scaleX * matrix.scaleX + shearY * matrix.shearX;
                m12 = scaleX * matrix.shearY + shearY * matrix.scaleY;
                m22 = shearX * matrix.shearY + scaleY * matrix.scaleY;
                m21 = shearX * matrix.scaleX + scaleY * matrix.shearX;
                tx = offsetX * matrix.scaleX + offsetY * matrix.shearX + matrix.offsetX;
                ty = offsetX * matrix.shearY + offsetY * matrix.scaleY + matrix.offsetY;
            }

            // Results are held in locals until here because every product above reads the old
            // fields.
            scaleX = m11;
            shearY = m12;
            shearX = m21;
            scaleY = m22;
            offsetX = tx;
            offsetY = ty;
        }

        /// <summary>
        /// Adds a translate transformation to this <see cref="PdfMatrix"/> by prepending it to the matrix.
        /// </summary>
        /// <param name="tx">The horizontal translation.</param>
        /// <param name="ty">The vertical translation.</param>
        public void Translate(double tx, double ty)
        {
            PdfMatrix matrix = new PdfMatrix(1, 0, 0, 1, tx, ty);
            Multiply(matrix, false);
        }

        /// <summary>
        /// Adds a rotation transformation around origin to this <see cref="PdfMatrix"/> by prepending it to the matrix.
        /// </summary>
        /// <param name="angle">The angle, in degrees, to rotate around origin.</param>
        public void Rotate(double angle)
        {
            // Degrees to radians; 90 gives PI/2, so cos is about 6e-17, not exactly 0.
            double radianAngle = Math.PI * angle / (double)180;
            double cos = Math.Cos(radianAngle);
            double sin = Math.Sin(radianAngle);


            PdfMatrix matrix = new PdfMatrix(cos, sin, -sin, cos, 0, 0);
            Multiply(matrix, false);
        }

        /// <summary>
        /// Adds a scaling transformation to this <see cref="PdfMatrix"/> by prepending it to the matrix.
        /// </summary>
        /// <param name="sx">The scalar value in the x-axis dimension.</param>
        /// <param name="sy">The scalar value in the y-axis dimension.</param>
        public void Scale(double sx, double sy)
        {
            PdfMatrix matrix = new PdfMatrix(sx, 0, 0, sy, 0, 0);
            Multiply(matrix, false);
        }

        /// <summary>
        /// Applies the transformation represented by <see cref="PdfMatrix"/> to the specified array of <see cref="PdfPoint"/> structures.
        /// </summary>
        /// <param name="points">An array of PdfPoint structures.</param>
        public void TransformPoints(PdfPoint[] points)
        {
            for (int index = 0; index < points.Length; index++)
            {
                // Each PdfPoint is a reference type and is changed in place; the array slots keep
                // the same objects.
                TransformPointInPlace(points[index]);
            }
        }

        /// <summary>
        /// Applies the transformation represented by <see cref="PdfMatrix"/> to an array of coordinates stored as a flat double array.
        /// </summary>
        /// <param name="points">A double array where each pair of values represents a point (x, y) coordinate.</param>
        public void TransformPoints(double[] points)
        {
            // Reads pairs (x, y); when the length is odd the last value is left unchanged.
            for (int index = 0; index <= points.Length - 2; index += 2)
            {
                double x = scaleX * points[index] + shearX * points[index + 1] + offsetX;
                double y = shearY * points[index] + scaleY * points[index + 1] + offsetY;
                points[index] = x;
                points[index + 1] = y;
            }
        }

        /// <summary>
        /// Applies only the scale and rotate components of this <see cref="PdfMatrix"/> to the specified array of <see cref="PdfPoint"/> structures.
        /// </summary>
        /// <param name="points">An array of PdfPoint structures.</param>
        public void TransformVectors(PdfPoint[] points)
        {
            // Unlike TransformPoints, this replaces each slot with a new PdfPoint and ignores the
            // offset.
            for (int index = 0; index < points.Length; index++)
            {
                points[index] = TransformVector(points[index]);
            }
        }

        /// <summary>
        /// Transforms a point using the given matrix.
        /// </summary>
        /// <param name="x">The x coordinate of the given point.</param>
        /// <param name="y">The y coordinate of the given point.</param>
        /// <returns>The transformed point.</returns>
        public PdfPoint TransformPoint(double x, double y)
        {
            PdfPoint point = new PdfPoint(x, y);
            TransformPointInPlace(point);
            return point;
        }

        /// <summary>
        /// Transforms a point using the given matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void TransformPoint(ref float x, ref float y)
        {
            double tempX = scaleX * x + shearX * y + offsetX;
            double tempY = shearY * x + scaleY * y + offsetY;
            // Computes in double and narrows to float only at the end.
            x = (float)tempX;
            y = (float)tempY;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void TransformPoint(ref double x, ref double y)
        {
            double tempX = scaleX * x + shearX * y + offsetX;
            double tempY = shearY * x + scaleY * y + offsetY;
            x = tempX;
            y = tempY;
        }

        /// <summary>
        /// Determines if this matrix is a scaling without noticeable rotation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsScaled()
        {
            // Treats shear as negligible when it is under a thousandth of the matching scale term;
            // zero scale terms always give false.
            return Math.Abs((M12 * 1000)) < Math.Abs(M11) && Math.Abs((M21 * 1000)) < Math.Abs(M22);
        }

        /// <summary>
        /// Determines if this matrix has been rotated 90 degrees.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Is90Rotated()
        {
            // The reverse test: scale terms under a thousandth of the shear terms.
            return Math.Abs((M11 * 1000)) < Math.Abs(M12) && Math.Abs((M22 * 1000)) < Math.Abs(M21);
        }

        /// <summary>
        /// Transforms a <see cref="PdfPoint"/> using the transformation represented by <see cref="PdfMatrix"/>.
        /// </summary>
        /// <param name="point">The point to transform.</param>
        /// <returns>The transformed point.</returns>
        public PdfPoint TransformPoint(PdfPoint point)
        {
            // Reads the fields directly, so a null point throws NullReferenceException.
            return TransformPoint(point.x, point.y);
        }

        /// <summary>
        /// Transforms a vector using the transformation represented by <see cref="PdfMatrix"/>.
        /// </summary>
        /// <param name="x">The x coordinate of the given vector.</param>
        /// <param name="y">The y coordinate of the given vector.</param>
        /// <returns>The transformed vector.</returns>
        public PdfPoint TransformVector(double x, double y)
        {
            PdfPoint point = new PdfPoint();
            point.X = scaleX * x + shearX * y;
            point.Y = shearY * x + scaleY * y;
            return point;
        }

        /// <summary>
        /// Transforms a vector using the transformation represented by <see cref="PdfMatrix"/>.
        /// </summary>
        /// <param name="point">The vector to transform.</param>
        /// <returns>The transformed vector.</returns>
        public PdfPoint TransformVector(PdfPoint point)
        {
            return TransformVector(point.X, point.Y);
        }

        /// <summary>
        /// Inverts the <see cref="PdfMatrix"/> and transforms a <see cref="PdfPoint"/> using the transformation represented by <see cref="PdfMatrix"/>.
        /// </summary>
        /// <param name="point">The point to transform.</param>
        /// <returns>The transformed point.</returns>
        public PdfPoint InverseTransformPoint(PdfPoint point)
        {
            return InverseTransformPoint(point.X, point.Y);
        }

        /// <summary>
        /// Inverts the <see cref="PdfMatrix"/> and transforms the specified point using the transformation represented by <see cref="PdfMatrix"/>.
        /// </summary>
        /// <param name="x">The x value component of the point to transform.</param>
        /// <param name="y">The y value component of the point to transform.</param>
        /// <returns>The transformed point.</returns>
        public PdfPoint InverseTransformPoint(double x, double y)
        {
            PdfPoint transformedPoint = new PdfPoint();

            // Solves the 2×2 system by Cramer's rule without changing this matrix; a determinant
            // of 0 gives infinity or NaN.
            transformedPoint.X = (scaleY * (x - offsetX) - shearX * (y - offsetY)) / (scaleY * scaleX - shearX * shearY);

            // Y is recovered from whichever equation has a non-zero divisor; when both shearX and
            // scaleY are 0 the division is by zero.
            if (shearX != 0)
                transformedPoint.Y = (x - offsetX - scaleX * transformedPoint.X) / shearX;
            else
                transformedPoint.Y = (y - offsetY - shearY * transformedPoint.X) / scaleY;

            return transformedPoint;
        }

        /// <summary>
        /// Inverts the <see cref="PdfMatrix"/> and applies the resulting transformation to the specified array of <see cref="PdfPoint"/> structures.
        /// </summary>
        /// <param name="points">An array of PdfPoint structures.</param>
        public void InverseTransformPoints(PdfPoint[] points)
        {
            for (int index = 0; index < points.Length; index++)
            {
                points[index] = InverseTransformPoint(points[index]);
            }
        }

        /// <summary>
        /// Returns a <see cref="PdfMatrix"/> representing a translation transformation.
        /// </summary>
        /// <param name="tx">The horizontal translation.</param>
        /// <param name="ty">The vertical translation.</param>
        /// <returns>The translation transformation matrix.</returns>
        public static PdfMatrix TranslatedMatrix(double tx, double ty)
        {
            return new PdfMatrix(1, 0, 0, 1, tx, ty);
        }

        /// <summary>
        /// Returns a <see cref="PdfMatrix"/> representing a rotation transformation around origin.
        /// </summary>
        /// <param name="angle">The angle, in degrees, to rotate around origin.</param>
        /// <returns>The rotation transformation matrix.</returns>
        public static PdfMatrix RotatedMatrix(double angle)
        {
            double radianAngle = Math.PI * angle / (double)180;
            double cos = Math.Cos(radianAngle);
            double sin = Math.Sin(radianAngle);

            return new PdfMatrix(cos, sin, -sin, cos, 0, 0);
        }

        /// <summary>
        /// Returns a <see cref="PdfMatrix"/> representing a scaling transformation.
        /// </summary>
        /// <param name="sx">The scalar value in the x-axis dimension.</param>
        /// <param name="sy">The scalar value in the y-axis dimension.</param>
        /// <returns>The scaling transformation matrix.</returns>
        public static PdfMatrix ScaledMatrix(double sx, double sy)
        {
            return new PdfMatrix(sx, 0, 0, sy, 0, 0);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] TransformRectangle(double x1, double y1, double x2, double y2)
        {
            double[] rectangle = new double[4] { x1, y1, x2, y2 };

            // A reversed x range is returned unchanged and untransformed; a reversed y range is
            // still transformed.
            if (x1 > x2)
                return rectangle;

            // All four corners are transformed, so a rotated rectangle yields its axis-aligned
            // bounding box.
            PdfPoint p1 = TransformPoint(x1, y1);
            PdfPoint p2 = TransformPoint(x1, y2);
            PdfPoint p3 = TransformPoint(x2, y2);
            PdfPoint p4 = TransformPoint(x2, y1);

            rectangle[0] = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            rectangle[1] = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            rectangle[2] = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
            rectangle[3] = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));

            return rectangle;
        }


        internal double GetRotationAngle()
        {
            // Angle in radians of the transformed x axis, in the range -PI to PI.
            return Math.Atan2(shearY, scaleX);
        }

        internal PdfPoint GetRotationScaleFactor()
        {
            PdfPoint[] orgVectors = new PdfPoint[] { new PdfPoint(1, 1) };
            PdfPoint[] clnVectors = new PdfPoint[] { new PdfPoint(1, 1) };

            // transform vectors
            double org = (GetRotationAngle() * 180 / Math.PI);
            PdfMatrix inverse = new PdfMatrix();
            // The angle goes through float, so the reference vector only roughly matches this
            // matrix's rotation.
            inverse.Rotate((float)org);
            inverse.TransformVectors(orgVectors);
            TransformVectors(clnVectors);

            // search for any scale factor
            PdfPoint scaleFactor = new PdfPoint(1, 1);
            // Each component compares this matrix's image of (1, 1) with a pure rotation's image;
            // a zero reference component gives a factor of 1.
            scaleFactor.X = (orgVectors[0].X == 0) ? 1 : Math.Abs(clnVectors[0].X / orgVectors[0].X);
            scaleFactor.Y = (orgVectors[0].Y == 0) ? 1 : Math.Abs(clnVectors[0].Y / orgVectors[0].Y);

            // If one factor comes out 0, the other is copied so the result never has only one zero
            // component.
            if (scaleFactor.Y == 0) scaleFactor.Y = scaleFactor.X;
            if (scaleFactor.X == 0) scaleFactor.X = scaleFactor.Y;

            return scaleFactor;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfPoint GetScaleFactor()
        {
            // search for any scale factor
            PdfPoint[] xUnitVector = new PdfPoint[] { new PdfPoint(1, 0) };
            TransformVectors(xUnitVector);
            double xScaleFactor = Math.Sqrt(xUnitVector[0].X * xUnitVector[0].X + xUnitVector[0].Y * xUnitVector[0].Y);
            // Values within 1e-7 of 1 snap to exactly 1 to absorb rounding from rotation.
            if (Math.Abs(1 - xScaleFactor) < 1e-7)
                xScaleFactor = 1;

            // search for any scale factor
            PdfPoint[] yUnitVector = new PdfPoint[] { new PdfPoint(0, 1) };
            TransformVectors(yUnitVector);
            double yScaleFactor = Math.Sqrt(yUnitVector[0].X * yUnitVector[0].X + yUnitVector[0].Y * yUnitVector[0].Y);
            if (Math.Abs(1 - yScaleFactor) < 1e-7)
                yScaleFactor = 1;

            return new PdfPoint(xScaleFactor, yScaleFactor);
        }

        internal void TransformPointInPlace(PdfPoint point)
        {
            // Both results are computed before either field is written, because y reads the old x.
            double x = scaleX * point.x + shearX * point.y + offsetX;
            double y = shearY * point.x + scaleY * point.y + offsetY;
            point.x = x;
            point.y = y;
        }
    }
}
