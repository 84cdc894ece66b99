using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Writes content stream operators for the graphics, and the geometry helpers they use. The
	/// graphics work in a top-left coordinate system (y grows downwards) set up by EditProcess;
	/// angles are in degrees and turn clockwise on the page.
	/// </summary>
	internal static class ContentOperatorWriter
	{
		#region Writing

		private static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Formats a number for a content stream: invariant, no exponent, at most 4 decimals.
		/// </summary>
		private static string Number(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				value = 0;
			}
			string text = Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture);
			return text == "-0" ? "0" : text;
		}

		private static void WriteOperator(Stream stream, string op, params double[] operands)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < operands.Length; i++)
			{
				sb.Append(Number(operands[i])).Append(' ');
			}
			sb.Append(op).Append('\n');
			Write(stream, sb.ToString());
		}

		private static void WriteColor(Stream stream, double[] color, int offset, int count, string patternName, string op)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				sb.Append(Number(color[offset + i])).Append(' ');
			}
			if (patternName != null)
			{
				sb.Append(patternName).Append(' ');
			}
			sb.Append(op).Append('\n');
			Write(stream, sb.ToString());
		}

		#endregion

		#region Graphics state

		/// <summary>q</summary>
		internal static void SaveState(Stream stream)
		{
			Write(stream, "q\n");
		}

		/// <summary>Q</summary>
		internal static void RestoreState(Stream stream)
		{
			Write(stream, "Q\n");
		}

		/// <summary>cm</summary>
		internal static void ConcatMatrix(Stream stream, double m11, double m12, double m21, double m22, double tx, double ty)
		{
			WriteOperator(stream, "cm", m11, m12, m21, m22, tx, ty);
		}

		/// <summary>w</summary>
		internal static void SetLineWidth(Stream stream, double lineWidth)
		{
			WriteOperator(stream, "w", lineWidth);
		}

		/// <summary>J</summary>
		internal static void SetLineCap(Stream stream, int lineCap)
		{
			WriteOperator(stream, "J", lineCap);
		}

		/// <summary>j</summary>
		internal static void SetLineJoin(Stream stream, int lineJoin)
		{
			WriteOperator(stream, "j", lineJoin);
		}

		/// <summary>M</summary>
		internal static void SetMiterLimit(Stream stream, double miterLimit)
		{
			WriteOperator(stream, "M", miterLimit);
		}

		/// <summary>d; a null or empty pattern gives a solid line.</summary>
		internal static void SetDash(Stream stream, double[] dashPattern, double dashPhase)
		{
			StringBuilder sb = new StringBuilder("[");
			if (dashPattern != null)
			{
				for (int i = 0; i < dashPattern.Length; i++)
				{
					sb.Append(i > 0 ? " " : "").Append(Number(dashPattern[i]));
				}
			}
			sb.Append("] ").Append(Number(dashPhase)).Append(" d\n");
			Write(stream, sb.ToString());
		}

		/// <summary>/Name gs</summary>
		internal static void SetGraphicsState(Stream stream, string graphicsStateName)
		{
			Write(stream, graphicsStateName + " gs\n");
		}

		/// <summary>/Name CS</summary>
		internal static void SetStrokeColorSpace(Stream stream, string colorSpaceName)
		{
			Write(stream, colorSpaceName + " CS\n");
		}

		/// <summary>/Name cs</summary>
		internal static void SetFillColorSpace(Stream stream, string colorSpaceName)
		{
			Write(stream, colorSpaceName + " cs\n");
		}

		/// <summary>Stroke color: SC, or SCN for spaces that need it.</summary>
		internal static void SetStrokeColor(Stream stream, PdfColorSpace colorSpace, double[] color, int offset, int count)
		{
			WriteColor(stream, color, offset, count, null, colorSpace.strokeOperator);
		}

		/// <summary>Fill color: sc, or scn for spaces that need it.</summary>
		internal static void SetFillColor(Stream stream, PdfColorSpace colorSpace, double[] color, int offset, int count)
		{
			WriteColor(stream, color, offset, count, null, colorSpace.fillOperator);
		}

		/// <summary>Stroke pattern: components of an uncolored pattern, the pattern name, SCN.</summary>
		internal static void SetStrokePattern(Stream stream, PdfColorSpace colorSpace, string patternName, double[] color, int offset, int count)
		{
			WriteColor(stream, color, offset, count, patternName, "SCN");
		}

		/// <summary>Fill pattern: components of an uncolored pattern, the pattern name, scn.</summary>
		internal static void SetFillPattern(Stream stream, PdfColorSpace colorSpace, string patternName, double[] color, int offset, int count)
		{
			WriteColor(stream, color, offset, count, patternName, "scn");
		}

		/// <summary>
		/// The page transform: a cm that makes (0, 0) the top-left corner of the visible box, with
		/// y growing downwards, for the page rotation (0, 90, 180, 270).
		/// </summary>
		internal static void PageTransform(Stream stream, double llx, double lly, double urx, double ury, int rotation)
		{
			switch (((rotation % 360) + 360) % 360)
			{
				case 90:
					ConcatMatrix(stream, 0, 1, 1, 0, llx, lly);
					break;
				case 180:
					ConcatMatrix(stream, -1, 0, 0, 1, urx, lly);
					break;
				case 270:
					ConcatMatrix(stream, 0, -1, -1, 0, urx, ury);
					break;
				default:
					ConcatMatrix(stream, 1, 0, 0, -1, llx, ury);
					break;
			}
		}

		#endregion

		#region Path construction and painting

		/// <summary>m</summary>
		internal static void MoveTo(Stream stream, double x, double y)
		{
			WriteOperator(stream, "m", x, y);
		}

		/// <summary>l</summary>
		internal static void LineTo(Stream stream, double x, double y)
		{
			WriteOperator(stream, "l", x, y);
		}

		/// <summary>c</summary>
		internal static void CurveTo(Stream stream, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			WriteOperator(stream, "c", x1, y1, x2, y2, x3, y3);
		}

		/// <summary>h</summary>
		internal static void ClosePath(Stream stream)
		{
			Write(stream, "h\n");
		}

		/// <summary>A line: m, l.</summary>
		internal static void Line(Stream stream, double x1, double y1, double x2, double y2)
		{
			MoveTo(stream, x1, y1);
			LineTo(stream, x2, y2);
		}

		/// <summary>A cubic Bezier curve from its four points: m, c.</summary>
		internal static void Bezier(Stream stream, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			MoveTo(stream, x1, y1);
			CurveTo(stream, x2, y2, x3, y3, x4, y4);
		}

		/// <summary>A rectangle turned by rotation about (x, y): re, or a closed polygon.</summary>
		internal static void Rectangle(Stream stream, double x, double y, double width, double height, double rotation)
		{
			if (rotation == 0)
			{
				WriteOperator(stream, "re", x, y, width, height);
				return;
			}
			double px, py;
			MoveTo(stream, x, y);
			RotatePoint(x, y, x + width, y, rotation, out px, out py);
			LineTo(stream, px, py);
			RotatePoint(x, y, x + width, y + height, rotation, out px, out py);
			LineTo(stream, px, py);
			RotatePoint(x, y, x, y + height, rotation, out px, out py);
			LineTo(stream, px, py);
			ClosePath(stream);
		}

		/// <summary>An ellipse inside the box, turned by rotation about (x, y).</summary>
		internal static void Ellipse(Stream stream, double x, double y, double width, double height, double rotation)
		{
			WriteSegments(stream, ArcToBezier(x, y, width, height, 0, 360), x, y, rotation, false);
			ClosePath(stream);
		}

		/// <summary>
		/// A rounded rectangle; ellipseWidth and ellipseHeight are the size of the corner ellipses.
		/// </summary>
		internal static void RoundedRectangle(Stream stream, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
		{
			double rx = Math.Min(Math.Abs(ellipseWidth) / 2, Math.Abs(width) / 2);
			double ry = Math.Min(Math.Abs(ellipseHeight) / 2, Math.Abs(height) / 2);
			List<double> segments = new List<double>();
			segments.AddRange(ArcToBezier(x + width - 2 * rx, y, 2 * rx, 2 * ry, 270, 90));
			segments.AddRange(ArcToBezier(x + width - 2 * rx, y + height - 2 * ry, 2 * rx, 2 * ry, 0, 90));
			segments.AddRange(ArcToBezier(x, y + height - 2 * ry, 2 * rx, 2 * ry, 90, 90));
			segments.AddRange(ArcToBezier(x, y, 2 * rx, 2 * ry, 180, 90));
			WriteSegments(stream, segments.ToArray(), x, y, rotation, false);
			ClosePath(stream);
		}

		/// <summary>Same as RoundedRectangle.</summary>
		internal static void RoundRectangle(Stream stream, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
		{
			RoundedRectangle(stream, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
		}

		/// <summary>
		/// An arc of the ellipse inside the box, turned by rotation about (x, y). The kind gives
		/// the shape: 0 arc, 1 pie (closed through the center), 2 chord (closed), 3 one side of a
		/// donut (the second side, drawn with connect set, closes it). With connect the arc is
		/// joined to the current point by a line, else it starts a new subpath.
		/// </summary>
		internal static void Arc(Stream stream, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation, int kind, bool connect)
		{
			double[] segments = ArcToBezier(x, y, width, height, startAngle, sweepAngle);
			if (kind == 1)
			{
				double cx, cy;
				RotatePoint(x, y, x + width / 2, y + height / 2, rotation, out cx, out cy);
				MoveTo(stream, cx, cy);
				WriteSegments(stream, segments, x, y, rotation, true);
				ClosePath(stream);
				return;
			}
			WriteSegments(stream, segments, x, y, rotation, connect);
			if (kind == 2 || (kind == 3 && connect))
			{
				ClosePath(stream);
			}
		}

		/// <summary>An arc added to a path, joined to the current point when fromCurrentPoint is set.</summary>
		internal static void PathArc(Stream stream, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation, bool fromCurrentPoint)
		{
			Arc(stream, x, y, width, height, startAngle, sweepAngle, rotation, 0, fromCurrentPoint);
		}

		private static void WriteSegments(Stream stream, double[] segments, double originX, double originY, double rotation, bool connect)
		{
			double[] p = new double[8];
			for (int k = 0; k < segments.Length; k += 8)
			{
				for (int i = 0; i < 8; i += 2)
				{
					RotatePoint(originX, originY, segments[k + i], segments[k + i + 1], rotation, out p[i], out p[i + 1]);
				}
				if (k == 0)
				{
					if (connect)
					{
						LineTo(stream, p[0], p[1]);
					}
					else
					{
						MoveTo(stream, p[0], p[1]);
					}
				}
				CurveTo(stream, p[2], p[3], p[4], p[5], p[6], p[7]);
			}
		}

		/// <summary>S</summary>
		internal static void Stroke(Stream stream)
		{
			Write(stream, "S\n");
		}

		/// <summary>f</summary>
		internal static void Fill(Stream stream)
		{
			Write(stream, "f\n");
		}

		/// <summary>f*</summary>
		internal static void FillEvenOdd(Stream stream)
		{
			Write(stream, "f*\n");
		}

		/// <summary>B</summary>
		internal static void FillStroke(Stream stream)
		{
			Write(stream, "B\n");
		}

		/// <summary>B*</summary>
		internal static void FillStrokeEvenOdd(Stream stream)
		{
			Write(stream, "B*\n");
		}

		/// <summary>W n: clip with the nonzero winding rule.</summary>
		internal static void Clip(Stream stream)
		{
			Write(stream, "W n\n");
		}

		/// <summary>W* n: clip with the even-odd rule.</summary>
		internal static void ClipEvenOdd(Stream stream)
		{
			Write(stream, "W* n\n");
		}

		/// <summary>/Name sh</summary>
		internal static void PaintShading(Stream stream, string shadingName)
		{
			Write(stream, shadingName + " sh\n");
		}

		/// <summary>
		/// Draws an XObject into the box at (x, y), turned by rotation about (x, y). The object's
		/// space is scaled by scaleX, scaleY (the box size for an image, box / form size for a
		/// form) and turned upright for the top-left coordinate system; a flip of -1 mirrors that axis.
		/// </summary>
		internal static void DrawXObject(Stream stream, string name, double x, double y, double width, double height, double rotation, double scaleX, double scaleY, int verticalFlip, int horizontalFlip, bool isPageContent)
		{
			double hx = horizontalFlip < 0 ? -1 : 1;
			double ox = horizontalFlip < 0 ? width : 0;
			double vy = verticalFlip < 0 ? 1 : -1;
			double oy = verticalFlip < 0 ? 0 : height;
			double angle = rotation * Math.PI / 180;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			SaveState(stream);
			ConcatMatrix(stream, hx * scaleX * cos, hx * scaleX * sin, -vy * scaleY * sin, vy * scaleY * cos,
				x + ox * cos - oy * sin, y + ox * sin + oy * cos);
			Write(stream, name + " Do\n");
			RestoreState(stream);
		}

		#endregion

		#region Text

		/// <summary>
		/// BT, rendering mode, character spacing and a text matrix that sets (x, y) upright in
		/// the top-left coordinate system, turned by rotation.
		/// </summary>
		internal static void BeginText(Stream stream, int renderingMode, double characterSpacing, double x, double y, double rotation)
		{
			Write(stream, "BT\n");
			SetTextRenderingMode(stream, renderingMode);
			SetCharacterSpacing(stream, characterSpacing);
			double angle = rotation * Math.PI / 180;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			WriteOperator(stream, "Tm", cos, sin, sin, -cos, x, y);
		}

		/// <summary>ET</summary>
		internal static void EndText(Stream stream)
		{
			Write(stream, "ET\n");
		}

		/// <summary>/Font size Tf</summary>
		internal static void SetFont(Stream stream, string fontName, double size)
		{
			Write(stream, fontName + " " + Number(size) + " Tf\n");
		}

		/// <summary>Tr</summary>
		internal static void SetTextRenderingMode(Stream stream, int renderingMode)
		{
			WriteOperator(stream, "Tr", renderingMode);
		}

		/// <summary>Tc</summary>
		internal static void SetCharacterSpacing(Stream stream, double characterSpacing)
		{
			WriteOperator(stream, "Tc", characterSpacing);
		}

		/// <summary>Td</summary>
		internal static void MoveText(Stream stream, double dx, double dy)
		{
			WriteOperator(stream, "Td", dx, dy);
		}

		/// <summary>
		/// Shows encoded text with TJ: the fonts give one string, or strings with the kerning and
		/// justification adjustments between them, e.g. (a)-250( b).
		/// </summary>
		internal static void ShowText(Stream stream, byte[] encodedText)
		{
			Write(stream, "[");
			stream.Write(encodedText, 0, encodedText.Length);
			Write(stream, "] TJ\n");
		}

		/// <summary>A whole text object showing one encoded string at (x, y).</summary>
		internal static void TextObject(Stream stream, byte[] encodedText, string fontName, double size, int renderingMode, double characterSpacing, double x, double y, double rotation)
		{
			BeginText(stream, renderingMode, characterSpacing, x, y, rotation);
			SetFont(stream, fontName, size);
			ShowText(stream, encodedText);
			EndText(stream);
		}

		#endregion

		#region Marked content

		/// <summary>/Tag BMC</summary>
		internal static void BeginMarkedContent(Stream stream, string tag)
		{
			Write(stream, tag + " BMC\n");
		}

		/// <summary>/Tag &lt;&lt;properties&gt;&gt; BDC</summary>
		internal static void BeginMarkedContent(Stream stream, string tag, PdfCosDictionary properties)
		{
			Write(stream, tag + " ");
			properties.Save(new SaveContext(0, stream, new PassThroughSecurityHandler(), false), 0);
			Write(stream, " BDC\n");
		}

		/// <summary>/OC /Name BDC: starts optional content.</summary>
		internal static void BeginOptionalContent(Stream stream, string optionalContentName)
		{
			Write(stream, "/OC " + optionalContentName + " BDC\n");
		}

		/// <summary>EMC</summary>
		internal static void EndMarkedContent(Stream stream)
		{
			Write(stream, "EMC\n");
		}

		#endregion

		#region Geometry

		/// <summary>
		/// Rotates (x, y) about (originX, originY) by angle degrees.
		/// </summary>
		internal static void RotatePoint(double originX, double originY, double x, double y, double angle, out double rotatedX, out double rotatedY)
		{
			if (angle == 0)
			{
				rotatedX = x;
				rotatedY = y;
				return;
			}
			double radians = angle * Math.PI / 180;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			double dx = x - originX;
			double dy = y - originY;
			rotatedX = originX + dx * cos - dy * sin;
			rotatedY = originY + dx * sin + dy * cos;
		}

		/// <summary>
		/// Splits an arc of the ellipse inside the box into cubic Bezier segments of at most 90
		/// degrees; each segment takes 8 numbers: its start point and the three curve points.
		/// </summary>
		internal static double[] ArcToBezier(double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			double rx = width / 2;
			double ry = height / 2;
			double cx = x + rx;
			double cy = y + ry;
			int count = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweepAngle) / 90 - 1e-9));
			double step = sweepAngle / count * Math.PI / 180;
			double k = 4.0 / 3.0 * Math.Tan(step / 4);
			double[] result = new double[8 * count];
			double a = startAngle * Math.PI / 180;
			for (int i = 0; i < count; i++)
			{
				double cos1 = Math.Cos(a), sin1 = Math.Sin(a);
				double cos2 = Math.Cos(a + step), sin2 = Math.Sin(a + step);
				result[8 * i] = cx + rx * cos1;
				result[8 * i + 1] = cy + ry * sin1;
				result[8 * i + 2] = cx + rx * (cos1 - k * sin1);
				result[8 * i + 3] = cy + ry * (sin1 + k * cos1);
				result[8 * i + 4] = cx + rx * (cos2 + k * sin2);
				result[8 * i + 5] = cy + ry * (sin2 - k * cos2);
				result[8 * i + 6] = cx + rx * cos2;
				result[8 * i + 7] = cy + ry * sin2;
				a += step;
			}
			return result;
		}

		/// <summary>
		/// The /Matrix of an appearance stream with the box (0, 0, w, h) turned by rotation degrees
		/// counterclockwise and moved back to positive coordinates.
		/// </summary>
		internal static double[] AppearanceMatrix(double[] bbox, double rotation)
		{
			double radians = rotation * Math.PI / 180;
			double cos = Math.Round(Math.Cos(radians), 10);
			double sin = Math.Round(Math.Sin(radians), 10);
			double minX = double.MaxValue, minY = double.MaxValue;
			double[] xs = { bbox[0], bbox[2] };
			double[] ys = { bbox[1], bbox[3] };
			foreach (double px in xs)
			{
				foreach (double py in ys)
				{
					minX = Math.Min(minX, px * cos - py * sin);
					minY = Math.Min(minY, px * sin + py * cos);
				}
			}
			return new double[] { cos, sin, -sin, cos, -minX, -minY };
		}

		/// <summary>
		/// Clips a polygon to the rectangle given by two corners (Sutherland-Hodgman).
		/// </summary>
		internal static PdfPoint[] ClipPolygon(PdfPoint[] rectangle, PdfPoint[] polygon)
		{
			double left = Math.Min(rectangle[0].X, rectangle[1].X), right = Math.Max(rectangle[0].X, rectangle[1].X);
			double bottom = Math.Min(rectangle[0].Y, rectangle[1].Y), top = Math.Max(rectangle[0].Y, rectangle[1].Y);
			List<PdfPoint> points = new List<PdfPoint>(polygon);
			for (int edge = 0; edge < 4 && points.Count > 0; edge++)
			{
				List<PdfPoint> input = points;
				points = new List<PdfPoint>();
				for (int i = 0; i < input.Count; i++)
				{
					PdfPoint current = input[i];
					PdfPoint previous = input[(i + input.Count - 1) % input.Count];
					bool currentInside = Inside(current, edge, left, right, bottom, top);
					bool previousInside = Inside(previous, edge, left, right, bottom, top);
					if (currentInside != previousInside)
					{
						points.Add(Intersect(previous, current, edge, left, right, bottom, top));
					}
					if (currentInside)
					{
						points.Add(current);
					}
				}
			}
			return points.ToArray();
		}

		private static bool Inside(PdfPoint p, int edge, double left, double right, double bottom, double top)
		{
			switch (edge)
			{
				case 0: return p.X >= left;
				case 1: return p.X <= right;
				case 2: return p.Y >= bottom;
				default: return p.Y <= top;
			}
		}

		private static PdfPoint Intersect(PdfPoint a, PdfPoint b, int edge, double left, double right, double bottom, double top)
		{
			double t;
			if (edge < 2)
			{
				double ex = edge == 0 ? left : right;
				t = (ex - a.X) / (b.X - a.X);
			}
			else
			{
				double ey = edge == 2 ? bottom : top;
				t = (ey - a.Y) / (b.Y - a.Y);
			}
			return new PdfPoint(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y));
		}

		/// <summary>
		/// True when the polygon overlaps the rectangle.
		/// </summary>
		internal static bool Intersects(PdfStandardRectangle rectangle, PdfPoint[] polygon)
		{
			return ClipPolygon(new PdfPoint[] { new PdfPoint(rectangle.LLX, rectangle.LLY), new PdfPoint(rectangle.URX, rectangle.URY) }, polygon).Length > 0;
		}

		/// <summary>
		/// True when the polygon lies wholly inside the rectangle.
		/// </summary>
		internal static bool Contains(PdfStandardRectangle rectangle, PdfPoint[] polygon)
		{
			double left = Math.Min(rectangle.LLX, rectangle.URX), right = Math.Max(rectangle.LLX, rectangle.URX);
			double bottom = Math.Min(rectangle.LLY, rectangle.URY), top = Math.Max(rectangle.LLY, rectangle.URY);
			foreach (PdfPoint p in polygon)
			{
				if (p.X < left || p.X > right || p.Y < bottom || p.Y > top)
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
