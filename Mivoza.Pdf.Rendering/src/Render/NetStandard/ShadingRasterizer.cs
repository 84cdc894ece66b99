/*
 * Rasterizes function, axial, radial, free-form triangle and lattice mesh shadings straight into
 * surface pixels without blending: each painted pixel is overwritten with the shading colour and
 * the given opacity as alpha. For the parametric types each device pixel is mapped back into
 * shading space with an inverted matrix and either evaluated directly or looked up in a 256-entry
 * colour table; the mesh types read vertices through MeshShadingReader and scan-fill triangles
 * with interpolated colours. Each type has overloads for int and byte strip surfaces indexed by
 * row and for flat int or byte surfaces, differing only in addressing and byte order. Pixels
 * outside the shape or domain stay untouched.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ShadingRasterizer
	{
		/// <summary>
		/// Number of colour table entries; each entry is 4 bytes, hence the 1024-byte tables.
		/// </summary>
		internal const int ShadingSteps = 256;

		public ShadingRasterizer()
		{
		}

		/// <summary>
		/// Returns the map from device pixels to shading space: the inverse of the device matrix
		/// combined with the inverse of the shading's own Matrix entry, which stays a default
		/// PdfMatrix when the entry is missing.
		/// </summary>
		private static PdfMatrix GetShadingMatrix(GraphicShading shading, PdfMatrix matrix)
		{
			var pdfMatrix = new PdfMatrix();

			var pdfCosArray = shading.CosShading[PdfNames.Matrix] as PdfCosArray;
			if (pdfCosArray != null)
			{
				pdfMatrix = new PdfMatrix(
					pdfCosArray.GetElementAsNumber(0), pdfCosArray.GetElementAsNumber(1), pdfCosArray.GetElementAsNumber(2),
					pdfCosArray.GetElementAsNumber(3), pdfCosArray.GetElementAsNumber(4), pdfCosArray.GetElementAsNumber(5));
			}

			var updateMappingsMatrix = new PdfMatrix(matrix);
			updateMappingsMatrix.Invert();

			var objectShadingMatrix = new PdfMatrix(pdfMatrix);
			objectShadingMatrix.Invert();

			updateMappingsMatrix.Multiply(objectShadingMatrix, true);
			return updateMappingsMatrix;
		}

		/// <summary>
		/// Finds where the edge from (x1, y1) to (x2, y2) crosses row y, counting both end rows;
		/// horizontal edges never count. For the edge (0, 0) to (10, 20), y = 5 gives x = 2.5.
		/// </summary>
		private static bool IntersectScanline(int y, double x1, double y1, double x2, double y2, ref double x)
		{
			if (y1 == y2)
				return false;

			if (y1 < y2)
			{
				if (y < y1 || y > y2)
					return false;
			}
			else
			{
				if (y < y2 || y > y1)
					return false;
			}

			x = x1 + (x2 - x1) * (y - y1) / (y2 - y1);
			return true;
		}

		/// <summary>
		/// Evaluates the shading function for every surface pixel whose shading-space point lies
		/// inside Domain, read as x min, x max, y min, y max and defaulting to the unit square. A
		/// Domain with fewer than four numbers draws nothing.
		/// </summary>
		internal static void FillFunctionShading(GraphicShading shading, PdfStripRenderingSurface<int> surface, PdfMatrix matrix, int opacity)
		{
			PdfMatrix shadingMatrix = GetShadingMatrix(shading, matrix);
			if (shadingMatrix == null)
				return;

			PdfCosArray cosDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (cosDomain != null && cosDomain.Length < 4)
				return;

			double domainMinX = cosDomain != null ? cosDomain.GetElementAsNumber(0) : 0d;
			double domainMaxX = cosDomain != null ? cosDomain.GetElementAsNumber(1) : 1d;
			double domainMinY = cosDomain != null ? cosDomain.GetElementAsNumber(2) : 0d;
			double domainMaxY = cosDomain != null ? cosDomain.GetElementAsNumber(3) : 1d;

			int width = surface.Width;
			int height = surface.Height;

			double[] cosC = new double[2];
			double[] values;

			byte[] tmpColor = new byte[4];
			tmpColor[3] = (byte)opacity;

			var bitmap = surface.Bitmap;
			for (int yC = 0; yC < height; yC++)
			{
				for (int xC = 0; xC < width; xC++)
				{
					float x = xC;
					float y = yC;
					shadingMatrix.TransformPoint(ref x, ref y);

					// The bounds are inclusive, so points exactly on a Domain edge are drawn.
					if (!(x < domainMinX) && !(x > domainMaxX) && !(y < domainMinY) && !(y > domainMaxY))
					{
						cosC[0] = x;
						cosC[1] = y;

						values = shading.CalculateColor(cosC);
						shading.ColorSpace.ConvertToRgb(values, 0, tmpColor, 0);
						// The first converted component goes to bits 16-23, the next to 8-15 and
						// 0-7, with opacity in bits 24-31.
						bitmap[yC][xC] = (opacity << 24) + (tmpColor[0] << 16) + (tmpColor[1] << 8) + tmpColor[2];
					}
				}
			}
		}

		/// <summary>
		/// Same as the int strip overload, but the four bytes, converted colour then opacity, are
		/// copied into the row as they are.
		/// </summary>
		internal static void FillFunctionShading(GraphicShading shading, PdfStripRenderingSurface<byte> surface, PdfMatrix matrix, int opacity)
		{
			PdfMatrix shadingMatrix = GetShadingMatrix(shading, matrix);
			if (shadingMatrix == null)
				return;

			PdfCosArray cosDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (cosDomain != null && cosDomain.Length < 4)
				return;

			double domainMinX = cosDomain != null ? cosDomain.GetElementAsNumber(0) : 0d;
			double domainMaxX = cosDomain != null ? cosDomain.GetElementAsNumber(1) : 1d;
			double domainMinY = cosDomain != null ? cosDomain.GetElementAsNumber(2) : 0d;
			double domainMaxY = cosDomain != null ? cosDomain.GetElementAsNumber(3) : 1d;

			int width = surface.Width;
			int height = surface.Height;

			double[] cosC = new double[2];
			double[] values;

			byte[] tmpColor = new byte[4];
			// Byte 3 holds the opacity for every pixel, and all four bytes are copied as one pixel
			// after the conversion writes the colour from index 0.
			tmpColor[3] = (byte)opacity;

			var bitmap = surface.Bitmap;
			for (int yC = 0; yC < height; yC++)
			{
				for (int xC = 0; xC < width; xC++)
				{
					float x = xC;
					float y = yC;
					shadingMatrix.TransformPoint(ref x, ref y);

					if (!(x < domainMinX) && !(x > domainMaxX) && !(y < domainMinY) && !(y > domainMaxY))
					{
						cosC[0] = x;
						cosC[1] = y;

						values = shading.CalculateColor(cosC);
						shading.ColorSpace.ConvertToRgb(values, 0, tmpColor, 0);
						Buffer.BlockCopy(tmpColor, 0, bitmap[yC], xC * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Projects each pixel onto the axis from (x0, y0) to (x1, y1) and looks up one of 256
		/// precomputed colours; Extend decides whether pixels before the start or past the end get
		/// the end colours or stay untouched. Coords needs at least four numbers.
		/// </summary>
		internal static void FillAxialShading(GraphicShading shading, PdfStripRenderingSurface<int> surface, PdfMatrix matrix, int opacity)
		{
			PdfCosArray funcCoords = shading.CosShading[PdfNames.Coords] as PdfCosArray;
			if (funcCoords == null || funcCoords.Length < 4)
				return;

			double x0 = funcCoords.GetElementAsNumber(0);
			double y0 = funcCoords.GetElementAsNumber(1);
			double x1 = funcCoords.GetElementAsNumber(2);
			double y1 = funcCoords.GetElementAsNumber(3);

			double t0 = 0d;
			double t1 = 1d;

			PdfCosArray funcDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			// A Domain with fewer than two numbers keeps the parameter range 0 to 1.
			if (funcDomain != null && funcDomain.Length > 1)
			{
				t0 = funcDomain.GetElementAsNumber(0);
				t1 = funcDomain.GetElementAsNumber(1);
			}

			int width = surface.Width;
			int height = surface.Height;

			double dx = x1 - x0;
			double dy = y1 - y0;
			// dv is the squared axis length, so the projection below is 0 at the start point and 1
			// at the end point.
			double dv = dx * dx + dy * dy;

			PdfMatrix shadingMatrix = new PdfMatrix(matrix);
			shadingMatrix.Invert();

			var bitmap = surface.Bitmap;

			const int cnstShadingSteps = ShadingRasterizer.ShadingSteps;

			const int blue = 2;
			const int green = 1;
			const int red = 0;
			const int alpha = 3;

			double[] values = new double[1];
			double[] rgbValues;
			byte[] rgbTable = new byte[1024];
			byte[] tmpRgb = new byte[3];
			for (int i = 0; i < cnstShadingSteps; i++)
			{
				// Entry i holds the colour at t0 + (t1 - t0) * i / 256, so with Domain 0..1 entry
				// 128 is t = 0.5 and entry 255 is just short of t1.
				values[0] = (t1 - t0) * i / cnstShadingSteps + t0;
				rgbValues = shading.CalculateColor(values);

				shading.ColorSpace.ConvertToRgb(rgbValues, 0, tmpRgb, 0);
				rgbTable[4 * i + alpha] = (byte)opacity;
				// The first converted component goes to byte 2, the second to byte 1 and the third
				// to byte 0, so on a little-endian machine the block copy into the int row puts
				// them in bits 16-23, 8-15 and 0-7, the layout the function shading packs.
				rgbTable[4 * i + blue] = tmpRgb[0];
				rgbTable[4 * i + green] = tmpRgb[1];
				rgbTable[4 * i + red] = tmpRgb[2];
			}

			for (int yC = 0; yC < height; yC++)
			{
				for (int xC = 0; xC < width; xC++)
				{
					float x = xC;
					float y = yC;

					shadingMatrix.TransformPoint(ref x, ref y);

					// Axis (0, 0) to (100, 0) and point x = 50 give 5000 / 10000 * 255 = 127.5,
					// truncated to 127; truncation goes toward zero, so points just before the
					// start still give 0 and are drawn.
					int step = (int)(((x - x0) * dx + (y - y0) * dy) / dv * 255);
					if (step < 0)
					{
						if (!shading.Extend[0])
							continue;

						step = 0;
					}
					else if (step >= cnstShadingSteps)
					{
						if (!shading.Extend[1])
							continue;

						// Steps of 256 and above, t from about 256 / 255, use the last entry only
						// when Extend[1] is set; t exactly 1 maps to 255 and is always drawn.
						step = 255;
					}

					// Buffer.BlockCopy counts offsets in bytes even for an int row, so pixel xC
					// starts at byte xC * 4.
					Buffer.BlockCopy(rgbTable, step * 4, bitmap[yC], xC * 4, 4);
				}
			}
		}

		/// <summary>
		/// Same as the int strip overload, but the converted components are stored in bytes 0, 1
		/// and 2 in conversion order with opacity in byte 3, as the byte function shading does.
		/// </summary>
		internal static void FillAxialShading(GraphicShading shading, PdfStripRenderingSurface<byte> surface, PdfMatrix matrix, int opacity)
		{
			PdfCosArray funcCoords = shading.CosShading[PdfNames.Coords] as PdfCosArray;
			if (funcCoords == null || funcCoords.Length < 4)
				return;

			double x0 = funcCoords.GetElementAsNumber(0);
			double y0 = funcCoords.GetElementAsNumber(1);
			double x1 = funcCoords.GetElementAsNumber(2);
			double y1 = funcCoords.GetElementAsNumber(3);

			double t0 = 0d;
			double t1 = 1d;

			PdfCosArray funcDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (funcDomain != null)
			{
				if (funcDomain.Length > 1)
				{
					t0 = funcDomain.GetElementAsNumber(0);
					t1 = funcDomain.GetElementAsNumber(1);
				}
			}

			int width = surface.Width;
			int height = surface.Height;

			double dx = x1 - x0;
			double dy = y1 - y0;
			double dv = dx * dx + dy * dy;

			PdfMatrix shadingMatrix = new PdfMatrix(matrix);
			shadingMatrix.Invert();

			var bitmap = surface.Bitmap;

			const int cnstShadingSteps = ShadingRasterizer.ShadingSteps;

			const int blue = 0;
			const int green = 1;
			const int red = 2;
			const int alpha = 3;

			double[] values = new double[1];
			double[] rgbValues;
			byte[] rgbTable = new byte[1024];
			byte[] tmpRgb = new byte[3];
			for (int i = 0; i < cnstShadingSteps; i++)
			{
				values[0] = (t1 - t0) * i / cnstShadingSteps + t0;
				rgbValues = shading.CalculateColor(values);

				shading.ColorSpace.ConvertToRgb(rgbValues, 0, tmpRgb, 0);
				rgbTable[4 * i + alpha] = (byte)opacity;
				rgbTable[4 * i + blue] = tmpRgb[0];
				rgbTable[4 * i + green] = tmpRgb[1];
				rgbTable[4 * i + red] = tmpRgb[2];
			}

			for (int yC = 0; yC < height; yC++)
			{
				for (int xC = 0; xC < width; xC++)
				{
					float x = xC;
					float y = yC;

					shadingMatrix.TransformPoint(ref x, ref y);

					int step = (int)(((x - x0) * dx + (y - y0) * dy) / dv * 255);
					if (step < 0)
					{
						if (!shading.Extend[0])
							continue;

						step = 0;
					}
					else if (step >= cnstShadingSteps)
					{
						if (!shading.Extend[1])
							continue;

						step = 255;
					}

					Buffer.BlockCopy(rgbTable, step * 4, bitmap[yC], xC * 4, 4);
				}
			}
		}

		/// <summary>
		/// For each pixel solves for the parameter s of the circle centred on the line from (x0,
		/// y0) to (x1, y1), with radius r0 + s * (r1 - r0), that passes through the point, then
		/// uses the colour table as the axial shading does. Coords needs six numbers.
		/// </summary>
		internal static void FillRadialShading(GraphicShading shading, PdfStripRenderingSurface<int> surface, PdfMatrix matrix, int opacity)
		{
			PdfCosArray funcCoords = shading.CosShading[PdfNames.Coords] as PdfCosArray;
			if (funcCoords == null || funcCoords.Length < 6)
				return;

			double x0 = funcCoords.GetElementAsNumber(0);
			double y0 = funcCoords.GetElementAsNumber(1);
			double r0 = funcCoords.GetElementAsNumber(2);
			double x1 = funcCoords.GetElementAsNumber(3);
			double y1 = funcCoords.GetElementAsNumber(4);
			double r1 = funcCoords.GetElementAsNumber(5);

			double t0 = 0d;
			double t1 = 1d;

			PdfCosArray funcDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (funcDomain != null)
			{
				if (funcDomain.Length > 1)
				{
					t0 = funcDomain.GetElementAsNumber(0);
					t1 = funcDomain.GetElementAsNumber(1);
				}
			}

			// Expanding |p - c(s)|² = r(s)² gives a s² + b s + c = 0 with this a, which depends
			// only on the two circles; b and c are computed per pixel below.
			double a = (x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1) - (r0 - r1) * (r0 - r1);

			int width = surface.Width;
			int height = surface.Height;

			PdfMatrix shadingMatrix = new PdfMatrix(matrix);
			shadingMatrix.Invert();

			bool extendMinus = false;

			if (r0 > r1)
			{
				// extendMinus is set when the end circle lies inside the start circle: r0 50, r1
				// 10 and centres 20 apart give 20 < 40. The smaller root is then preferred below.
				if ((int)Math.Sqrt((x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1)) < r0 - r1)
				{
					extendMinus = true;
				}
			}

			var bitmap = surface.Bitmap;

			const int blue = 2;
			const int green = 1;
			const int red = 0;
			const int alpha = 3;

			const int cnstShadingSteps = ShadingRasterizer.ShadingSteps;

			double[] values = new double[1];
			double[] rgbValues;
			byte[] rgbTable = new byte[1024];
			byte[] tmpRgb = new byte[3];
			for (int i = 0; i < cnstShadingSteps; i++)
			{
				values[0] = (t1 - t0) * i / cnstShadingSteps + t0;
				rgbValues = shading.CalculateColor(values);

				shading.ColorSpace.ConvertToRgb(rgbValues, 0, tmpRgb, 0);
				rgbTable[4 * i + alpha] = (byte)opacity;
				rgbTable[4 * i + blue] = tmpRgb[0];
				rgbTable[4 * i + green] = tmpRgb[1];
				rgbTable[4 * i + red] = tmpRgb[2];
			}

			for (int yC = 0; yC < height; yC++)
			{
				for (int xC = 0; xC < width; xC++)
				{
					float x = xC;
					float y = yC;

					shadingMatrix.TransformPoint(ref x, ref y);

					double b = -2 * ((x - x0) * (x1 - x0) + (y - y0) * (y1 - y0) + r0 * (r1 - r0));
					double c = (x - x0) * (x - x0) + (y - y0) * (y - y0) - r0 * r0;

					double step;

					// When the centre distance and the radius difference are equal, a is 0 and the
					// equation is linear, s = -c / b.
					if (a == 0)
					{
						step = -c / b;
					}
					else
					{
						// Concentric circles with r0 0 and r1 100 give a = -10000; the point (50,
						// 0) has b = 0 and c = 2500, so d = 100000000, tmp1 = 0.5 and the table
						// index is 127.
						double d = b * b - 4 * a * c;
						if (d < 0)
							continue;

						double sqrtd = Math.Sqrt(d);
						double tmp0, tmp1;
						// Dividing by a negative a reverses the order, so the swap keeps tmp1 as
						// the larger root in both branches.
						if (a > 0)
						{
							tmp0 = (-b - sqrtd) / (2 * a);
							tmp1 = (-b + sqrtd) / (2 * a);
						}
						else
						{
							tmp1 = (-b - sqrtd) / (2 * a);
							tmp0 = (-b + sqrtd) / (2 * a);
						}

						if (extendMinus)
						{
							if (tmp0 >= 0 || shading.Extend[0])
								step = tmp0;
							else
								step = tmp1;
						}
						else
						{
							// Normally the larger root wins, falling back to the smaller one when
							// the larger lies past 1 and the end is not extended.
							if (tmp1 <= 1 || shading.Extend[1])
								step = tmp1;
							else
								step = tmp0;
						}

						// A negative radius at the chosen s gives no circle through the point, so
						// the pixel is skipped.
						if (r0 + step * (r1 - r0) < 0)
							continue;
					}

					// Clamping follows the axial shading: indices below 0 need Extend[0] and
					// indices of 256 and above need Extend[1].
					int d255step = (int)(step * 255);
					if (d255step < 0)
					{
						if (!shading.Extend[0])
							continue;

						d255step = 0;
					}

					if (d255step >= cnstShadingSteps)
					{
						if (!shading.Extend[1])
							continue;

						d255step = 255;
					}

					Buffer.BlockCopy(rgbTable, d255step * 4, bitmap[yC], xC * 4, 4);
				}
			}
		}

		/// <summary>
		/// Same as the int strip overload except for the table byte order: components in bytes 0, 1
		/// and 2 and opacity in byte 3.
		/// </summary>
		internal static void FillRadialShading(GraphicShading shading, PdfStripRenderingSurface<byte> surface, PdfMatrix matrix, int opacity)
		{
			PdfCosArray funcCoords = shading.CosShading[PdfNames.Coords] as PdfCosArray;
			if (funcCoords == null || funcCoords.Length < 6)
				return;

			double x0 = funcCoords.GetElementAsNumber(0);
			double y0 = funcCoords.GetElementAsNumber(1);
			double r0 = funcCoords.GetElementAsNumber(2);
			double x1 = funcCoords.GetElementAsNumber(3);
			double y1 = funcCoords.GetElementAsNumber(4);
			double r1 = funcCoords.GetElementAsNumber(5);

			double t0 = 0d;
			double t1 = 1d;

			PdfCosArray funcDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (funcDomain != null)
			{
				if (funcDomain.Length > 1)
				{
					t0 = funcDomain.GetElementAsNumber(0);
					t1 = funcDomain.GetElementAsNumber(1);
				}
			}

			double a = (x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1) - (r0 - r1) * (r0 - r1);

			int width = surface.Width;
			int height = surface.Height;

			PdfMatrix shadingMatrix = new PdfMatrix(matrix);
			shadingMatrix.Invert();

			bool extendMinus = false;
			if (r0 > r1)
			{
				if ((int)Math.Sqrt((x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1)) < r0 - r1)
				{
					extendMinus = true;
				}
			}

			var bitmap = surface.Bitmap;

			const int blue = 0;
			const int green = 1;
			const int red = 2;
			const int alpha = 3;

			const int cnstShadingSteps = ShadingRasterizer.ShadingSteps;

			double[] values = new double[1];
			double[] rgbValues;
			byte[] rgbTable = new byte[1024];
			byte[] tmpRgb = new byte[3];
			for (int i = 0; i < cnstShadingSteps; i++)
			{
				values[0] = (t1 - t0) * i / cnstShadingSteps + t0;
				rgbValues = shading.CalculateColor(values);

				shading.ColorSpace.ConvertToRgb(rgbValues, 0, tmpRgb, 0);
				rgbTable[4 * i + alpha] = (byte)opacity;
				rgbTable[4 * i + blue] = tmpRgb[0];
				rgbTable[4 * i + green] = tmpRgb[1];
				rgbTable[4 * i + red] = tmpRgb[2];
			}

			for (int yC = 0; yC < height; yC++)
			{
				for (int xC = 0; xC < width; xC++)
				{
					float x = xC;
					float y = yC;

					shadingMatrix.TransformPoint(ref x, ref y);

					double b = -2 * ((x - x0) * (x1 - x0) + (y - y0) * (y1 - y0) + r0 * (r1 - r0));
					double c = (x - x0) * (x - x0) + (y - y0) * (y - y0) - r0 * r0;

					double step;

					if (a == 0)
					{
						step = -c / b;
					}
					else
					{
						double d = b * b - 4 * a * c;
						if (d < 0)
							continue;

						double sqrtd = Math.Sqrt(d);
						double tmp0, tmp1;
						if (a > 0)
						{
							tmp0 = (-b - sqrtd) / (2 * a);
							tmp1 = (-b + sqrtd) / (2 * a);
						}
						else
						{
							tmp1 = (-b - sqrtd) / (2 * a);
							tmp0 = (-b + sqrtd) / (2 * a);
						}

						if (extendMinus)
						{
							if (tmp0 >= 0 || shading.Extend[0])
								step = tmp0;
							else
								step = tmp1;
						}
						else
						{
							if (tmp1 <= 1 || shading.Extend[1])
								step = tmp1;
							else
								step = tmp0;
						}

						if (r0 + step * (r1 - r0) < 0)
							continue;
					}

					int d255step = (int)(step * 255);
					if (d255step < 0)
					{
						if (!shading.Extend[0])
							continue;

						d255step = 0;
					}

					if (d255step >= cnstShadingSteps)
					{
						if (!shading.Extend[1])
							continue;

						d255step = 255;
					}

					Buffer.BlockCopy(rgbTable, d255step * 4, bitmap[yC], xC * 4, 4);
				}
			}
		}

		/// <summary>
		/// Reads a free-form triangle mesh: each vertex comes with an edge flag, and every vertex
		/// read after the first triangle forms a new triangle with two earlier ones, which is
		/// filled at once.
		/// </summary>
		internal static void FillFreeFormShading(GraphicShading shading, PdfStripRenderingSurface<int> surface, PdfMatrix matrix, int opacity)
		{
			MeshShadingReader builder = new MeshShadingReader();
			if (!builder.Open(shading))
				return;

			var previous = new[] { new MeshVertex(), new MeshVertex(), new MeshVertex() };

			while (!builder.IsAtEnd)
			{
				var current = new MeshVertex();
				int point = builder.ReadVertex(current, matrix);

				// Flag 0 starts a triangle from this vertex and the next two, which are read into
				// the existing vertex objects.
				if (point == 0)
				{
					previous[0] = current;
					for (int i = 1; i < 3; i++)
					{
						builder.ReadVertex(previous[i], matrix);
					}
				}
				else
				{
					// Flag 1 keeps the last two vertices and any other flag keeps the first and
					// last, so from triangle A, B, C a new vertex D gives B, C, D or A, C, D, the
					// two continuations of PDF free-form shadings.
					if (point == 1)
					{
						previous[0] = previous[1];
					}
					previous[1] = previous[2];
					previous[2] = current;
				}

				FillTriangle(surface, opacity, previous);
			}
		}

		/// <summary>
		/// Same vertex handling as the int strip overload; only the triangle fill differs.
		/// </summary>
		internal static void FillFreeFormShading(GraphicShading shading, PdfStripRenderingSurface<byte> surface, PdfMatrix matrix, int opacity)
		{
			MeshShadingReader builder = new MeshShadingReader();
			if (!builder.Open(shading))
				return;

			var previous = new[] { new MeshVertex(), new MeshVertex(), new MeshVertex() };

			while (!builder.IsAtEnd)
			{
				var current = new MeshVertex();
				int point = builder.ReadVertex(current, matrix);

				if (point == 0)
				{
					previous[0] = current;
					for (int i = 1; i < 3; i++)
					{
						builder.ReadVertex(previous[i], matrix);
					}
				}
				else
				{
					if (point == 1)
					{
						previous[0] = previous[1];
					}
					previous[1] = previous[2];
					previous[2] = current;
				}

				FillTriangle(surface, opacity, previous);
			}
		}

		/// <summary>
		/// Fills a lattice mesh one pair of rows at a time. VerticesPerRow, read with a default of
		/// 0, must be at least 2, and the upper limit keeps the doubled array size from
		/// overflowing. Both rows live in one array, each half VerticesPerRow long, and the halves
		/// swap roles after every row.
		/// </summary>
		internal static void FillLatticeShading(GraphicShading shading, PdfStripRenderingSurface<int> surface, PdfMatrix matrix, int opacity)
		{
			int verticesPerRow = (int)shading.CosShading.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0);
			if (verticesPerRow < 2 || verticesPerRow > int.MaxValue / 2)
				return;

			MeshShadingReader builder = new MeshShadingReader();
			if (!builder.Open(shading))
				return;

			var current = new MeshVertex[verticesPerRow * 2];
			for (int i = 0; i < current.Length; i++)
			{
				current[i] = new MeshVertex();
			}
			// The first row must be read in full, or nothing is drawn.
			if (!builder.ReadVertices(current, 0, verticesPerRow, matrix))
				return;

			int rowNow = 0, count, countOld;
			while (true)
			{
				// count is the start of the row read earlier and countOld the half the next row is
				// read into; with 3 vertices a row, the first pass has count 0 and countOld 3, the
				// second count 3 and countOld 0.
				count = rowNow * verticesPerRow;
				countOld = (1 - rowNow) * verticesPerRow;
				// The loop ends only when a full row can no longer be read.
				if (!builder.ReadVertices(current, countOld, verticesPerRow, matrix))
					return;

				var triangle = new MeshVertex[3];

				// Cell i between columns i - 1 and i is split into two triangles sharing the
				// diagonal from the earlier row's vertex i to the new row's vertex i - 1.
				for (int i = 1; i < verticesPerRow; i++)
				{
					triangle[0] = current[count + i];
					triangle[1] = current[countOld + i - 1];
					triangle[2] = current[count + i - 1];
					FillTriangle(surface, opacity, triangle);

					// The second triangle keeps the first two vertices and swaps in the new row's
					// vertex i.
					triangle[2] = current[countOld + i];
					FillTriangle(surface, opacity, triangle);
				}


				rowNow = 1 - rowNow;
			}
		}

		/// <summary>
		/// Same lattice walk as the int strip overload.
		/// </summary>
		internal static void FillLatticeShading(GraphicShading shading, PdfStripRenderingSurface<byte> surface, PdfMatrix matrix, int opacity)
		{
			int verticesPerRow = (int)shading.CosShading.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0);
			if (verticesPerRow < 2 || verticesPerRow > int.MaxValue / 2)
				return;

			MeshShadingReader builder = new MeshShadingReader();
			if (!builder.Open(shading))
				return;

			var current = new MeshVertex[verticesPerRow * 2];
			for (int i = 0; i < current.Length; i++)
			{
				current[i] = new MeshVertex();
			}
			if (!builder.ReadVertices(current, 0, verticesPerRow, matrix))
				return;

			int rowNow = 0, count, countOld;
			while (true)
			{
				count = rowNow * verticesPerRow;
				countOld = (1 - rowNow) * verticesPerRow;
				if (!builder.ReadVertices(current, countOld, verticesPerRow, matrix))
					return;

				var triangle = new MeshVertex[3];

				for (int i = 1; i < verticesPerRow; i++)
				{
					triangle[0] = current[count + i];
					triangle[1] = current[countOld + i - 1];
					triangle[2] = current[count + i - 1];
					FillTriangle(surface, opacity, triangle);

					triangle[2] = current[countOld + i];
					FillTriangle(surface, opacity, triangle);
				}


				rowNow = 1 - rowNow;
			}
		}

		/// <summary>
		/// Scan-fills a triangle with colours interpolated along its edges and then across each
		/// row. Rows run from the floor of the lowest Y to the ceiling of the highest, clipped to
		/// the surface, so Y 2.3 to 7.6 gives rows 2 to 8; a triangle with all vertices at one Y
		/// draws nothing.
		/// </summary>
		private static void FillTriangle(PdfStripRenderingSurface<int> surface, int opacity, MeshVertex[] vertices)
		{
			double minY = vertices[0].Y, maxY = vertices[0].Y;
			for (int i = 1; i < 3; i++)
			{
				if (minY > vertices[i].Y) minY = vertices[i].Y;
				if (maxY < vertices[i].Y) maxY = vertices[i].Y;
			}
			if (minY == maxY)
				return;

			int yStart = (int)Math.Floor(minY);
			int yEnd = (int)Math.Ceiling(maxY);
			if (yStart < 0) yStart = 0;

			int width = surface.Width;
			int height = surface.Height;

			var color = new byte[4];

			int pRed = 0;
			int pGreen = 0;
			int pBlue = 0;
			int pAlpha = 0;

			// Three slots because a row through a vertex can meet all three edges; only rows with
			// exactly two crossings are filled.
			var modelArray = new double[3];
			var rModelArray = new double[3];
			var gModelArray = new double[3];
			var bModelArray = new double[3];

			int model;
			var bitmap = surface.Bitmap;

			// R, G and B go to bytes 2, 1 and 0 with opacity in byte 3, the layout of the other
			// int strip overloads.
			pRed = 2;
			pGreen = 1;
			pBlue = 0;
			pAlpha = 3;

			color[pAlpha] = (byte)opacity;

			if (yEnd >= height)
				yEnd = height - 1;

			for (int y = yStart; y <= yEnd; y++)
			{
				model = 0;
				for (int count = 0; count < 3; count++)
				{
					MeshVertex vert1 = vertices[count];
					MeshVertex vert2 = vertices[(count + 1) % 3];

					if (IntersectScanline(y, vert1.X, vert1.Y, vert2.X, vert2.Y, ref modelArray[model]))
					{
						// Each crossing gets the edge's R, G and B interpolated by how far y lies
						// between the edge's end points.
						rModelArray[model] = vert1.R + (vert2.R - vert1.R) * (y - vert1.Y) / (vert2.Y - vert1.Y);
						gModelArray[model] = vert1.G + (vert2.G - vert1.G) * (y - vert1.Y) / (vert2.Y - vert1.Y);
						bModelArray[model] = vert1.B + (vert2.B - vert1.B) * (y - vert1.Y) / (vert2.Y - vert1.Y);

						model++;
					}
				}

				if (model == 2)
				{
					int xStart, end, smin, smax;

					if (modelArray[0] < modelArray[1])
					{
						// The left crossing becomes smin and the right one smax, so the colour
						// steps always run left to right.
						xStart = (int)Math.Floor(modelArray[0]);
						end = (int)Math.Ceiling(modelArray[1]);

						smin = 0;
						smax = 1;
					}
					else
					{
						xStart = (int)Math.Floor(modelArray[1]);
						end = (int)Math.Ceiling(modelArray[0]);

						smin = 1;
						smax = 0;
					}

					int lbound = xStart;
					int rbound = end;

					if (lbound < 0) lbound = 0;
					// The span covers floor(left) to ceil(right) and is clipped to columns 0 to
					// width - 1; the start colour below is advanced by the clipped-off pixels so
					// colours stay in place.
					if (rbound > width) rbound = width;

					// When both crossings are the same whole number, end equals xStart, the steps
					// divide by zero and the loop below runs no times.
					double cstep = (rModelArray[smax] - rModelArray[smin]) / (end - xStart);
					double mstep = (gModelArray[smax] - gModelArray[smin]) / (end - xStart);
					double hstep = (bModelArray[smax] - bModelArray[smin]) / (end - xStart);

					// For a span from xStart 10 to end 14 with R going 0 to 1, the step is 0.25;
					// it is added before each write, so pixels 10 to 13 get 0.25, 0.5, 0.75 and 1.
					double cnow = rModelArray[smin] + (lbound - xStart) * cstep;
					double mnow = gModelArray[smin] + (lbound - xStart) * mstep;
					double hnow = bModelArray[smin] + (lbound - xStart) * hstep;

					for (int x = lbound; x < rbound; x++)
					{
						cnow += cstep;
						mnow += mstep;
						hnow += hstep;

						// Components are multiplied by 255 and rounded by adding 0.5, so 0.5 gives
						// 128.
						color[pRed] = (byte)(cnow * 255d + 0.5);
						color[pGreen] = (byte)(mnow * 255d + 0.5);
						color[pBlue] = (byte)(hnow * 255d + 0.5);

						Buffer.BlockCopy(color, 0, bitmap[y], x * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Same fill as the int strip overload, but R, G and B go to bytes 0, 1 and 2.
		/// </summary>
		private static void FillTriangle(PdfStripRenderingSurface<byte> surface, int opacity, MeshVertex[] vertices)
		{
			double minY = vertices[0].Y, maxY = vertices[0].Y;
			for (int i = 1; i < 3; i++)
			{
				if (minY > vertices[i].Y) minY = vertices[i].Y;
				if (maxY < vertices[i].Y) maxY = vertices[i].Y;
			}
			if (minY == maxY)
				return;

			int yStart = (int)Math.Floor(minY);
			int yEnd = (int)Math.Ceiling(maxY);
			if (yStart < 0) yStart = 0;

			int width = surface.Width;
			int height = surface.Height;

			var color = new byte[4];

			int pRed = 0;
			int pGreen = 0;
			int pBlue = 0;
			int pAlpha = 0;

			var modelArray = new double[3];
			var rModelArray = new double[3];
			var gModelArray = new double[3];
			var bModelArray = new double[3];

			int model;
			var bitmap = surface.Bitmap;

			pRed = 0;
			pGreen = 1;
			pBlue = 2;
			pAlpha = 3;

			color[pAlpha] = (byte)opacity;

			if (yEnd >= height)
				yEnd = height - 1;

			for (int y = yStart; y <= yEnd; y++)
			{
				model = 0;
				for (int count = 0; count < 3; count++)
				{
					MeshVertex vert1 = vertices[count];
					MeshVertex vert2 = vertices[(count + 1) % 3];

					if (IntersectScanline(y, vert1.X, vert1.Y, vert2.X, vert2.Y, ref modelArray[model]))
					{
						rModelArray[model] = vert1.R + (vert2.R - vert1.R) * (y - vert1.Y) / (vert2.Y - vert1.Y);
						gModelArray[model] = vert1.G + (vert2.G - vert1.G) * (y - vert1.Y) / (vert2.Y - vert1.Y);
						bModelArray[model] = vert1.B + (vert2.B - vert1.B) * (y - vert1.Y) / (vert2.Y - vert1.Y);

						model++;
					}
				}

				if (model == 2)
				{
					int xStart, end, smin, smax;

					if (modelArray[0] < modelArray[1])
					{
						xStart = (int)Math.Floor(modelArray[0]);
						end = (int)Math.Ceiling(modelArray[1]);

						smin = 0;
						smax = 1;
					}
					else
					{
						xStart = (int)Math.Floor(modelArray[1]);
						end = (int)Math.Ceiling(modelArray[0]);

						smin = 1;
						smax = 0;
					}

					int lbound = xStart;
					int rbound = end;

					if (lbound < 0) lbound = 0;
					if (rbound > width) rbound = width;

					double cstep = (rModelArray[smax] - rModelArray[smin]) / (end - xStart);
					double mstep = (gModelArray[smax] - gModelArray[smin]) / (end - xStart);
					double hstep = (bModelArray[smax] - bModelArray[smin]) / (end - xStart);

					double cnow = rModelArray[smin] + (lbound - xStart) * cstep;
					double mnow = gModelArray[smin] + (lbound - xStart) * mstep;
					double hnow = bModelArray[smin] + (lbound - xStart) * hstep;

					for (int x = lbound; x < rbound; x++)
					{
						cnow += cstep;
						mnow += mstep;
						hnow += hstep;

						color[pRed] = (byte)(cnow * 255d + 0.5);
						color[pGreen] = (byte)(mnow * 255d + 0.5);
						color[pBlue] = (byte)(hnow * 255d + 0.5);

						Buffer.BlockCopy(color, 0, bitmap[y], x * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Flat-surface function shading: an int surface gets packed pixels at yC * width + xC and
		/// a byte surface four bytes at four times that index, with Width as the row stride; other
		/// surface types draw nothing.
		/// </summary>
		internal static void FillFunctionShading(GraphicShading shading, PdfRenderingSurface surface, PdfMatrix matrix, int opacity)
		{
			PdfMatrix shadingMatrix = GetShadingMatrix(shading, matrix);
			if (shadingMatrix == null)
				return;

			PdfCosArray cosDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (cosDomain != null && cosDomain.Length < 4)
				return;

			double domainMinX = cosDomain != null ? cosDomain.GetElementAsNumber(0) : 0d;
			double domainMaxX = cosDomain != null ? cosDomain.GetElementAsNumber(1) : 1d;
			double domainMinY = cosDomain != null ? cosDomain.GetElementAsNumber(2) : 0d;
			double domainMaxY = cosDomain != null ? cosDomain.GetElementAsNumber(3) : 1d;

			int width = surface.Width;
			int height = surface.Height;

			double[] cosC = new double[2];
			double[] values;

			byte[] tmpColor = new byte[4];
			tmpColor[3] = (byte)opacity;

			var intRenderingSurface = surface as PdfIntRenderingSurface;
			if (intRenderingSurface != null)
			{
				var bitmap = intRenderingSurface.Bitmap;
				for (int yC = 0; yC < height; yC++)
				{
					for (int xC = 0; xC < width; xC++)
					{
						float x = xC;
						float y = yC;
						shadingMatrix.TransformPoint(ref x, ref y);

						if (!(x < domainMinX) && !(x > domainMaxX) && !(y < domainMinY) && !(y > domainMaxY))
						{
							cosC[0] = x;
							cosC[1] = y;

							values = shading.CalculateColor(cosC);
							shading.ColorSpace.ConvertToRgb(values, 0, tmpColor, 0);
							bitmap[yC * width + xC] = (opacity << 24) + (tmpColor[0] << 16) + (tmpColor[1] << 8) + tmpColor[2];
						}
					}
				}
			}
			else
			{
				var byteRenderingSurface = surface as PdfByteRenderingSurface;
				if (byteRenderingSurface != null)
				{
					var bitmap = byteRenderingSurface.Bitmap;
					for (int yC = 0; yC < height; yC++)
					{
						for (int xC = 0; xC < width; xC++)
						{
							float x = xC;
							float y = yC;
							shadingMatrix.TransformPoint(ref x, ref y);

							if (!(x < domainMinX) && !(x > domainMaxX) && !(y < domainMinY) && !(y > domainMaxY))
							{
								cosC[0] = x;
								cosC[1] = y;

								values = shading.CalculateColor(cosC);
								shading.ColorSpace.ConvertToRgb(values, 0, tmpColor, 0);
								Buffer.BlockCopy(tmpColor, 0, bitmap, (yC * width + xC) * 4, 4);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Flat-surface axial shading; it picks the bitmap and byte positions by surface type and
		/// draws nothing for other types.
		/// </summary>
		internal static void FillAxialShading(GraphicShading shading, PdfRenderingSurface surface, PdfMatrix matrix, int opacity)
		{
			PdfCosArray funcCoords = shading.CosShading[PdfNames.Coords] as PdfCosArray;
			if (funcCoords == null || funcCoords.Length < 4)
				return;

			double x0 = funcCoords.GetElementAsNumber(0);
			double y0 = funcCoords.GetElementAsNumber(1);
			double x1 = funcCoords.GetElementAsNumber(2);
			double y1 = funcCoords.GetElementAsNumber(3);

			double t0 = 0d;
			double t1 = 1d;

			PdfCosArray funcDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (funcDomain != null)
			{
				if (funcDomain.Length > 1)
				{
					t0 = funcDomain.GetElementAsNumber(0);
					t1 = funcDomain.GetElementAsNumber(1);
				}
			}

			int width = surface.Width;
			int height = surface.Height;

			double dx = x1 - x0;
			double dy = y1 - y0;
			double dv = dx * dx + dy * dy;

			PdfMatrix shadingMatrix = new PdfMatrix(matrix);
			shadingMatrix.Invert();

			Array bitmap = null;

			int red = 0;
			int green = 0;
			int blue = 0;
			int alpha = 0;

			{
				var intRenderingSurface = surface as PdfIntRenderingSurface;
				if (intRenderingSurface != null)
				{
					// For int surfaces the first converted component lands in byte 2 and the third
					// in byte 0, as in the int strip overloads; byte surfaces store them in order.
					bitmap = intRenderingSurface.Bitmap;
					alpha = 3;
					red = 2;
					green = 1;
					blue = 0;
				}
				else
				{
					var byteRenderingSurface = surface as PdfByteRenderingSurface;
					if (byteRenderingSurface != null)
					{
						red = 0;
						green = 1;
						blue = 2;
						alpha = 3;
						bitmap = byteRenderingSurface.Bitmap;
					}
				}
			}

			if (bitmap != null)
			{

				const int cnstShadingSteps = ShadingRasterizer.ShadingSteps;

				double[] values = new double[1];
				double[] rgbValues;
				byte[] rgbTable = new byte[1024];
				byte[] tmpRgb = new byte[3];
				for (int i = 0; i < cnstShadingSteps; i++)
				{
					values[0] = (t1 - t0) * i / cnstShadingSteps + t0;
					rgbValues = shading.CalculateColor(values);

					shading.ColorSpace.ConvertToRgb(rgbValues, 0, tmpRgb, 0);
					rgbTable[4 * i + alpha] = (byte)opacity;
					rgbTable[4 * i + red] = tmpRgb[0];
					rgbTable[4 * i + green] = tmpRgb[1];
					rgbTable[4 * i + blue] = tmpRgb[2];
				}

				for (int yC = 0; yC < height; yC++)
				{
					for (int xC = 0; xC < width; xC++)
					{
						float x = xC;
						float y = yC;

						shadingMatrix.TransformPoint(ref x, ref y);

						int step = (int)(((x - x0) * dx + (y - y0) * dy) / dv * 255);
						if (step < 0)
						{
							if (!shading.Extend[0])
								continue;

							step = 0;
						}
						else if (step >= cnstShadingSteps)
						{
							if (!shading.Extend[1])
								continue;

							step = 255;
						}

						// The Array overload of BlockCopy takes byte offsets for both int[] and
						// byte[] targets, so one copy serves both surface types.
						Buffer.BlockCopy(rgbTable, step * 4, bitmap, (yC * width + xC) * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Flat-surface radial shading, with the root selection of the strip overloads and the
		/// surface-type dispatch of the flat axial shading.
		/// </summary>
		internal static void FillRadialShading(GraphicShading shading, PdfRenderingSurface surface, PdfMatrix matrix, int opacity)
		{
			PdfCosArray funcCoords = shading.CosShading[PdfNames.Coords] as PdfCosArray;
			if (funcCoords == null || funcCoords.Length < 6)
				return;

			double x0 = funcCoords.GetElementAsNumber(0);
			double y0 = funcCoords.GetElementAsNumber(1);
			double r0 = funcCoords.GetElementAsNumber(2);
			double x1 = funcCoords.GetElementAsNumber(3);
			double y1 = funcCoords.GetElementAsNumber(4);
			double r1 = funcCoords.GetElementAsNumber(5);

			double t0 = 0d;
			double t1 = 1d;

			PdfCosArray funcDomain = shading.CosShading[PdfNames.Domain] as PdfCosArray;
			if (funcDomain != null)
			{
				if (funcDomain.Length > 1)
				{
					t0 = funcDomain.GetElementAsNumber(0);
					t1 = funcDomain.GetElementAsNumber(1);
				}
			}

			double a = (x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1) - (r0 - r1) * (r0 - r1);

			int width = surface.Width;
			int height = surface.Height;

			PdfMatrix shadingMatrix = new PdfMatrix(matrix);
			shadingMatrix.Invert();

			bool extendMinus = false;

			if (r0 > r1)
			{
				if ((int)Math.Sqrt((x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1)) < r0 - r1)
				{
					extendMinus = true;
				}
			}

			Array bitmap = null;

			int red = 0;
			int green = 0;
			int blue = 0;
			int alpha = 0;

			{
				var intRenderingSurface = surface as PdfIntRenderingSurface;
				if (intRenderingSurface != null)
				{
					bitmap = intRenderingSurface.Bitmap;
					alpha = 3;
					red = 2;
					green = 1;
					blue = 0;
				}
				else
				{
					var byteRenderingSurface = surface as PdfByteRenderingSurface;
					if (byteRenderingSurface != null)
					{
						red = 0;
						green = 1;
						blue = 2;
						alpha = 3;
						bitmap = byteRenderingSurface.Bitmap;
					}
				}
			}

			if (bitmap != null)
			{

				const int cnstShadingSteps = ShadingRasterizer.ShadingSteps;

				double[] values = new double[1];
				double[] rgbValues;
				byte[] rgbTable = new byte[1024];
				byte[] tmpRgb = new byte[3];
				for (int i = 0; i < cnstShadingSteps; i++)
				{
					values[0] = (t1 - t0) * i / cnstShadingSteps + t0;
					rgbValues = shading.CalculateColor(values);

					shading.ColorSpace.ConvertToRgb(rgbValues, 0, tmpRgb, 0);
					rgbTable[4 * i + alpha] = (byte)opacity;
					rgbTable[4 * i + red] = tmpRgb[0];
					rgbTable[4 * i + green] = tmpRgb[1];
					rgbTable[4 * i + blue] = tmpRgb[2];
				}

				for (int yC = 0; yC < height; yC++)
				{
					for (int xC = 0; xC < width; xC++)
					{
						float x = xC;
						float y = yC;

						shadingMatrix.TransformPoint(ref x, ref y);

						double b = -2 * ((x - x0) * (x1 - x0) + (y - y0) * (y1 - y0) + r0 * (r1 - r0));
						double c = (x - x0) * (x - x0) + (y - y0) * (y - y0) - r0 * r0;

						double step;

						if (a == 0)
						{
							step = -c / b;
						}
						else
						{
							double d = b * b - 4 * a * c;
							if (d < 0)
								continue;

							double sqrtd = Math.Sqrt(d);
							double tmp0, tmp1;
							if (a > 0)
							{
								tmp0 = (-b - sqrtd) / (2 * a);
								tmp1 = (-b + sqrtd) / (2 * a);
							}
							else
							{
								tmp1 = (-b - sqrtd) / (2 * a);
								tmp0 = (-b + sqrtd) / (2 * a);
							}

							if (extendMinus)
							{
								if (tmp0 >= 0 || shading.Extend[0])
									step = tmp0;
								else
									step = tmp1;
							}
							else
							{
								if (tmp1 <= 1 || shading.Extend[1])
									step = tmp1;
								else
									step = tmp0;
							}

							if (r0 + step * (r1 - r0) < 0)
								continue;
						}

						int d255step = (int)(step * 255);
						if (d255step < 0)
						{
							if (!shading.Extend[0])
								continue;

							d255step = 0;
						}

						if (d255step >= cnstShadingSteps)
						{
							if (!shading.Extend[1])
								continue;

							d255step = 255;
						}

						Buffer.BlockCopy(rgbTable, d255step * 4, bitmap, (yC * width + xC) * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Flat-surface free-form mesh; vertex flags are handled as in the strip overloads.
		/// </summary>
		internal static void FillFreeFormShading(GraphicShading shading, PdfRenderingSurface surface, PdfMatrix matrix, int opacity)
		{
			MeshShadingReader builder = new MeshShadingReader();
			if (!builder.Open(shading))
				return;

			var previous = new[] { new MeshVertex(), new MeshVertex(), new MeshVertex() };

			while (!builder.IsAtEnd)
			{
				var current = new MeshVertex();
				int point = builder.ReadVertex(current, matrix);

				if (point == 0)
				{
					previous[0] = current;
					for (int i = 1; i < 3; i++)
					{
						builder.ReadVertex(previous[i], matrix);
					}
				}
				else
				{
					if (point == 1)
					{
						previous[0] = previous[1];
					}
					previous[1] = previous[2];
					previous[2] = current;
				}

				FillTriangle(surface, opacity, previous);
			}
		}

		/// <summary>
		/// Flat-surface lattice mesh, walked two rows at a time as in the strip overloads.
		/// </summary>
		internal static void FillLatticeShading(GraphicShading shading, PdfRenderingSurface surface, PdfMatrix matrix, int opacity)
		{
			int verticesPerRow = (int)shading.CosShading.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0);
			if (verticesPerRow < 2 || verticesPerRow > int.MaxValue / 2)
				return;

			MeshShadingReader builder = new MeshShadingReader();
			if (!builder.Open(shading))
				return;

			var current = new MeshVertex[verticesPerRow * 2];
			for (int i = 0; i < current.Length; i++)
			{
				current[i] = new MeshVertex();
			}
			if (!builder.ReadVertices(current, 0, verticesPerRow, matrix))
				return;

			int rowNow = 0, count, countOld;
			while (true)
			{
				count = rowNow * verticesPerRow;
				countOld = (1 - rowNow) * verticesPerRow;
				if (!builder.ReadVertices(current, countOld, verticesPerRow, matrix))
					return;

				var triangle = new MeshVertex[3];

				for (int i = 1; i < verticesPerRow; i++)
				{
					triangle[0] = current[count + i];
					triangle[1] = current[countOld + i - 1];
					triangle[2] = current[count + i - 1];
					FillTriangle(surface, opacity, triangle);

					triangle[2] = current[countOld + i];
					FillTriangle(surface, opacity, triangle);
				}


				rowNow = 1 - rowNow;
			}
		}

		/// <summary>
		/// Flat-surface triangle fill; byte positions follow the surface type as in the flat axial
		/// shading.
		/// </summary>
		private static void FillTriangle(PdfRenderingSurface surface, int opacity, MeshVertex[] vertices)
		{
			double minY = vertices[0].Y, maxY = vertices[0].Y;
			for (int i = 1; i < 3; i++)
			{
				if (minY > vertices[i].Y) minY = vertices[i].Y;
				if (maxY < vertices[i].Y) maxY = vertices[i].Y;
			}
			if (minY == maxY)
				return;

			int yStart = (int)Math.Floor(minY);
			int yEnd = (int)Math.Ceiling(maxY);
			if (yStart < 0) yStart = 0;

			int width = surface.Width;
			int height = surface.Height;

			var color = new byte[4];

			int pRed = 0;
			int pGreen = 0;
			int pBlue = 0;
			int pAlpha = 0;

			var modelArray = new double[3];
			var rModelArray = new double[3];
			var gModelArray = new double[3];
			var bModelArray = new double[3];

			Array bitmap = null;

			{
				var intRenderingSurface = surface as PdfIntRenderingSurface;
				if (intRenderingSurface != null)
				{
					bitmap = intRenderingSurface.Bitmap;
					pAlpha = 3;
					pRed = 2;
					pGreen = 1;
					pBlue = 0;
				}
				else
				{
					var byteRenderingSurface = surface as PdfByteRenderingSurface;
					if (byteRenderingSurface != null)
					{
						pRed = 0;
						pGreen = 1;
						pBlue = 2;
						pAlpha = 3;
						bitmap = byteRenderingSurface.Bitmap;
					}
				}
			}

			color[pAlpha] = (byte)opacity;

			if (yEnd >= height)
				yEnd = height - 1;

			for (int y = yStart; y <= yEnd; y++)
			{
				int model = 0;
				for (int count = 0; count < 3; count++)
				{
					MeshVertex vert1 = vertices[count];
					MeshVertex vert2 = vertices[(count + 1) % 3];

					if (IntersectScanline(y, vert1.X, vert1.Y, vert2.X, vert2.Y, ref modelArray[model]))
					{
						rModelArray[model] = vert1.R + (vert2.R - vert1.R) * (y - vert1.Y) / (vert2.Y - vert1.Y);
						gModelArray[model] = vert1.G + (vert2.G - vert1.G) * (y - vert1.Y) / (vert2.Y - vert1.Y);
						bModelArray[model] = vert1.B + (vert2.B - vert1.B) * (y - vert1.Y) / (vert2.Y - vert1.Y);

						model++;
					}
				}

				if (model == 2)
				{
					int xStart, end, smin, smax;

					if (modelArray[0] < modelArray[1])
					{
						xStart = (int)Math.Floor(modelArray[0]);
						end = (int)Math.Ceiling(modelArray[1]);

						smin = 0;
						smax = 1;
					}
					else
					{
						xStart = (int)Math.Floor(modelArray[1]);
						end = (int)Math.Ceiling(modelArray[0]);

						smin = 1;
						smax = 0;
					}

					int lbound = xStart;
					int rbound = end;

					if (lbound < 0) lbound = 0;
					if (rbound > width) rbound = width;

					double cstep = (rModelArray[smax] - rModelArray[smin]) / (end - xStart);
					double mstep = (gModelArray[smax] - gModelArray[smin]) / (end - xStart);
					double hstep = (bModelArray[smax] - bModelArray[smin]) / (end - xStart);

					double cnow = rModelArray[smin] + (lbound - xStart) * cstep;
					double mnow = gModelArray[smin] + (lbound - xStart) * mstep;
					double hnow = bModelArray[smin] + (lbound - xStart) * hstep;

					for (int x = lbound; x < rbound; x++)
					{
						cnow += cstep;
						mnow += mstep;
						hnow += hstep;

						color[pRed] = (byte)(cnow * 255d + 0.5);
						color[pGreen] = (byte)(mnow * 255d + 0.5);
						color[pBlue] = (byte)(hnow * 255d + 0.5);

						// Pixel (x, y) starts at byte (y * width + x) * 4 in either bitmap type.
						Buffer.BlockCopy(color, 0, bitmap, (y * width + x) * 4, 4);
					}
				}
			}
		}

	}
}
