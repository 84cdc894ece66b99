/*
 * Static helpers that read a PDF transform matrix from a six-number array, measure its scale, test
 * whether it keeps axes aligned, and map a rectangle through it. They share no state, and
 * TransformRectangle overwrites the caller's array with its result.
 */
using System; 
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics; 
using System.Linq; 

namespace Mivoza.Pdf.Render.NetStandard
{
internal class MatrixHelper
{
	/// <summary>
	/// Double-precision machine epsilon; matrix entries with a smaller magnitude count as zero.
	/// </summary>
	private const double Epsilon = 2.220446049250313e-16;

	public MatrixHelper()
	{
	}

	internal static double GetScaleFactor(PdfMatrix matrix)
	{
		// Square root of the absolute determinant of the linear part: scaling x by 2 and y by 8
		// gives sqrt(16) = 4, and a pure rotation gives 1.
		return Math.Sqrt(Math.Abs(matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21));
	}

	internal static bool IsAxisAligned(PdfMatrix matrix)
	{
		// True for pure scales or flips (off-diagonal entries zero) or for axis swaps such as
		// 90-degree rotations (diagonal entries zero).
		return (Math.Abs(matrix.M12) < Epsilon && Math.Abs(matrix.M21) < Epsilon) || (Math.Abs(matrix.M11) < Epsilon && Math.Abs(matrix.M22) < Epsilon);
	}

	internal static PdfMatrix FromArray(PdfCosArray array)
	{
		// Elements 0 to 5 are read in order as a, b, c, d, e, f of the PDF matrix [a b c d e f].
		double a = array.GetElementAsNumber(0);
		double b = array.GetElementAsNumber(1);
		double c = array.GetElementAsNumber(2);
		double d = array.GetElementAsNumber(3);
		double e = array.GetElementAsNumber(4);
		double f = array.GetElementAsNumber(5);
		return new PdfMatrix(a, b, c, d, e, f);
	}

	internal static void TransformRectangle(PdfMatrix matrix, double[] rectangle)
	{
		// Without rotation or skew the two stored corners map directly; otherwise the bounding box
		// of all four mapped corners is stored, which can be larger than the rotated shape.
		if (Math.Abs(matrix.M12) < Epsilon && Math.Abs(matrix.M21) < Epsilon)
		{
			// A negative scale reverses order, so swapping first keeps an ordered input ordered:
			// M11 = -1 and x = [0, 10] swap to [10, 0] and map to [-10, 0].
			if (matrix.M11 < 0.0)
			{
				double temp = rectangle[0];
				rectangle[0] = rectangle[2];
				rectangle[2] = temp;
			}

			if (matrix.M22 < 0.0)
			{
				double temp = rectangle[1];
				rectangle[1] = rectangle[3];
				rectangle[3] = temp;
			}

			var tempPoint1 = matrix.TransformPoint(rectangle[0], rectangle[1]);
			var tempPoint2 = matrix.TransformPoint(rectangle[2], rectangle[3]);
			rectangle[0] = tempPoint1.X;
			rectangle[1] = tempPoint1.Y;
			rectangle[2] = tempPoint2.X;
			rectangle[3] = tempPoint2.Y;
			return ;
		}

		PdfPoint[] corners = { new PdfPoint(rectangle[0], rectangle[1]),
									new PdfPoint(rectangle[0], rectangle[3]),
									new PdfPoint(rectangle[2], rectangle[3]),
									new PdfPoint(rectangle[2], rectangle[1]) };

		matrix.TransformPoints(corners);
		rectangle[0] = Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X));
		rectangle[1] = Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y));
		rectangle[2] = Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X));
		rectangle[3] = Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y));
	}
}
}
