/*
 * Turns device-space polygons into per-row anti-aliased coverage. Fills enter through AddPath;
 * strokes enter through AddStroke, which splits subpaths into dashes and builds rectangles, joins
 * and caps with StrokeBuilder. Both paths end in AddPolygon, which clips each edge in ClipLine and
 * passes the pieces to Cells as fixed-point move and line commands through AddLine. After all
 * shapes are added, RewindScanlines must run before the MinX, MaxX, MinY and MaxY bounds and
 * SweepScanline are used, and SweepScanline then fills a Scanline one row at a time. The clip box,
 * the fill rule and the pen position are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Anti-aliasing scanline rasterizer: polygons (filled paths, or the outline of a stroke) are
    /// clipped to the clip box and accumulated as cells in pathToken, then swept row by row into
    /// scanlines of coverage under the non-zero or even-odd rule.
    /// </summary>
    internal class ScanlineRasterizer
    {
        // Cells are kept in 24.8 fixed point.
        private const double SubpixelScale = 256;

        /// <summary>
        /// Receives every clipped edge; RewindScanlines sorts its cells and SweepScanline reads
        /// them back row by row.
        /// </summary>
        internal CellAccumulator Cells;

        /// <summary>
        /// Until SetClipBox is called, the box reaches from -999999 to 999999 on both axes.
        /// </summary>
        private double clipX1 = -999999, clipY1 = -999999, clipX2 = 999999, clipY2 = 999999;
        /// <summary>
        /// Set by SetFillMode and forced to false by AddStroke; Alpha reads it during the sweep, so
        /// the value in effect then decides the rule for every polygon added.
        /// </summary>
        private bool evenOdd;
        /// <summary>
        /// Pen state of AddLine: started is cleared for each polygon, and lastX, lastY hold the end
        /// of the last line so a line starting there continues without a new MoveTo.
        /// </summary>
        private bool started;
        private double lastX, lastY;

        internal ScanlineRasterizer(RasterCellPool cells)
        {
            Cells = new CellAccumulator(cells);
        }

        /// <summary>
        /// Sets the clip box in device pixels (x2, y2 exclusive).
        /// </summary>
        internal void SetClipBox(int x1, int y1, int x2, int y2)
        {
            clipX1 = x1;
            clipY1 = y1;
            clipX2 = x2;
            clipY2 = y2;
        }

        internal void SetFillMode(PdfFillMode fillMode)
        {
            // Any mode other than EvenOdd selects the non-zero rule.
            evenOdd = fillMode == PdfFillMode.EvenOdd;
        }

        /// <summary>
        /// Adds every subpath of the outline as a closed polygon.
        /// </summary>
        internal void AddPath(FlattenedPath outline, int pathId)
        {
            // The points go to AddPolygon untransformed, so they must already be in device
            // coordinates, and each subpath is filled as closed because AddPolygon always adds the
            // edge back to the first point.
            foreach (FlattenedPath.Subpath subpath in outline.Subpaths)
            {
                AddPolygon(subpath.Points);
            }
        }

        /// <summary>
        /// Adds the outline of the stroke of the outline's subpaths. The subpaths are in user
        /// space; the stroke pieces are built there with the line width, caps, joins and dashes of
        /// stroke and are transformed by matrix. scale widens the device scale used to round the
        /// round joins and caps. Lines thinner than a device pixel are drawn one pixel wide.
        /// </summary>
        internal void AddStroke(FlattenedPath outline, StrokeContext stroke, PdfMatrix matrix, double scale, bool closeAll, bool isTextPath)
        {
            // Stroke pieces overlap and share one orientation, so they are summed under the
            // non-zero rule; even-odd would punch holes where a join overlaps a segment rectangle.
            evenOdd = false;
            double expansion = matrix.Expansion;
            double halfWidth = stroke.LineWidth / 2;
            // Example: LineWidth 0.2 under an expansion of 2 would be 0.4 pixels wide, so
            // halfWidth becomes 0.25, which is 0.5 pixels on each side and one pixel in all. The
            // expansion > 0 test keeps the division away from zero.
            if (expansion > 0 && stroke.LineWidth * expansion < 1)
            {
                halfWidth = 0.5 / expansion;
            }
            // A chord spanning angle 2a on a circle of radius r departs from the circle by r(1 -
            // cos a); holding that to a quarter pixel gives pi / acos(1 - 0.25 / r) steps.
            // Example: deviceRadius 4 gives acos(0.9375) ≈ 0.355 and 3.14 / 0.355 ≈ 8.8, so 9
            // steps; the count is then held between 8 and 256.
            double deviceRadius = halfWidth * expansion * Math.Max(1, Math.Abs(scale));
            int roundSteps = deviceRadius <= 0.5 ? 8 : (int)Math.Ceiling(Math.PI / Math.Acos(Math.Max(-1, 1 - 0.25 / deviceRadius)));
            roundSteps = Math.Max(8, Math.Min(roundSteps, 256));
            StrokeBuilder builder = new StrokeBuilder(this, stroke, matrix, halfWidth, roundSteps);
            foreach (FlattenedPath.Subpath subpath in outline.Subpaths)
            {
                // A subpath whose HasSegments is false adds nothing, whatever its caps.
                if (!subpath.HasSegments)
                {
                    continue;
                }
                // Each dash is stroked on its own with caps at both ends; an undashed piece keeps
                // the subpath's Closed flag, so a closed subpath gets joins all round and no caps.
                foreach (DashPiece piece in Dash(subpath, stroke))
                {
                    builder.Stroke(piece.Points, piece.Closed);
                }
            }
        }

        /// <summary>
        /// One stretch of a subpath to stroke, as flat x, y pairs; only undashed pieces set Closed,
        /// so every dash is stroked open.
        /// </summary>
        private class DashPiece
        {
            internal List<double> Points;
            internal bool Closed;
        }

        /// <summary>
        /// Splits a subpath into its dashes; without a dash pattern the subpath stays whole.
        /// </summary>
        private static IEnumerable<DashPiece> Dash(FlattenedPath.Subpath subpath, StrokeContext stroke)
        {
            double[] pattern = stroke.DashPattern;
            double total = 0;
            if (pattern != null)
            {
                foreach (double value in pattern)
                {
                    total += Math.Abs(value);
                }
            }
            List<double> points = subpath.Points;
            // A null or empty pattern, or one whose entries are all zero, leaves nothing to dash.
            if (pattern == null || pattern.Length == 0 || total <= 0)
            {
                yield return new DashPiece { Points = points, Closed = subpath.Closed };
                yield break;
            }
            List<double> path = new List<double>(points);
            // The first point is repeated so the walk below also covers the closing edge of a
            // closed subpath.
            if (subpath.Closed)
            {
                path.Add(points[0]);
                path.Add(points[1]);
            }
            // The phase moves into the pattern; an odd count of entries repeats the pattern twice
            // so dashes and gaps alternate.
            int index = 0;
            double remaining = Math.Abs(pattern[0]);
            bool on = true;
            double phase = stroke.DashPhase % (pattern.Length % 2 == 0 ? total : 2 * total);
            if (phase < 0)
            {
                phase += pattern.Length % 2 == 0 ? total : 2 * total;
            }
            // Skips whole entries until the phase is used up. Example: pattern [2, 1] with phase
            // 2.5 uses up the 2-unit dash, leaving 0.5 for the 1-unit gap, so the walk starts off
            // with 0.5 of that gap remaining.
            while (phase > 0)
            {
                if (phase >= remaining)
                {
                    phase -= remaining;
                    index = (index + 1) % pattern.Length;
                    remaining = Math.Abs(pattern[index]);
                    on = !on;
                }
                else
                {
                    remaining -= phase;
                    phase = 0;
                }
            }
            // A dash is open at the first point only when the walk starts on; otherwise the first
            // dash begins at a cut point inside the loop.
            List<double> current = null;
            if (on)
            {
                current = new List<double> { path[0], path[1] };
            }
            for (int i = 2; i < path.Count; i += 2)
            {
                double x0 = path[i - 2], y0 = path[i - 1], x1 = path[i], y1 = path[i + 1];
                double length = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
                double done = 0;
                // Cuts the segment wherever the current dash or gap ends inside it. Example: a
                // 5-unit segment, pattern [2, 1], starting on with 2 left: a dash ends at 2, a gap
                // runs to 3, and a new dash takes the last 2 units, leaving remaining 0. Because
                // remaining never drops below zero, a zero-length segment never enters the loop,
                // so t never divides by zero.
                while (length - done > remaining)
                {
                    done += remaining;
                    double t = done / length;
                    double x = x0 + (x1 - x0) * t, y = y0 + (y1 - y0) * t;
                    if (on)
                    {
                        current.Add(x);
                        current.Add(y);
                        yield return new DashPiece { Points = current };
                        current = null;
                    }
                    else
                    {
                        current = new List<double> { x, y };
                    }
                    on = !on;
                    index = (index + 1) % pattern.Length;
                    remaining = Math.Abs(pattern[index]);
                }
                remaining -= length - done;
                if (on)
                {
                    current.Add(x1);
                    current.Add(y1);
                }
            }
            // A dash still open at the end is yielded only if it holds at least two points.
            if (on && current != null && current.Count >= 4)
            {
                yield return new DashPiece { Points = current };
            }
        }

        /// <summary>
        /// Builds the pieces of a stroke (segment quads, joins, caps) and adds each as a polygon.
        /// </summary>
        private class StrokeBuilder
        {
            /// <summary>
            /// One builder serves a whole AddStroke call, with halfWidth already widened for thin
            /// lines and roundSteps fixed for every circle it draws.
            /// </summary>
            private readonly ScanlineRasterizer target;
            private readonly StrokeContext stroke;
            private readonly PdfMatrix matrix;
            private readonly double halfWidth;
            private readonly int roundSteps;

            internal StrokeBuilder(ScanlineRasterizer target, StrokeContext stroke, PdfMatrix matrix, double halfWidth, int roundSteps)
            {
                this.target = target;
                this.stroke = stroke;
                this.matrix = matrix;
                this.halfWidth = halfWidth;
                this.roundSteps = roundSteps;
            }

            internal void Stroke(List<double> points, bool closed)
            {
                // Repeated points carry no direction and are dropped.
                List<double> p = new List<double>();
                // Only exactly equal neighbours are dropped; nearly equal points stay.
                for (int i = 0; i < points.Count; i += 2)
                {
                    if (p.Count == 0 || points[i] != p[p.Count - 2] || points[i + 1] != p[p.Count - 1])
                    {
                        p.Add(points[i]);
                        p.Add(points[i + 1]);
                    }
                }
                int count = p.Count / 2;
                // The closing point that repeats the first is removed so the wrap-around segment
                // below has non-zero length.
                if (closed && count > 1 && p[0] == p[p.Count - 2] && p[1] == p[p.Count - 1])
                {
                    p.RemoveRange(p.Count - 2, 2);
                    count--;
                }
                // A single remaining point comes from a zero-length dash or repeated points. Butt
                // caps then draw nothing, round caps draw a full circle, and square caps draw two
                // half squares aligned with the user-space x axis.
                if (count == 1)
                {
                    // A zero-length subpath shows as a dot with round caps and a square with
                    // square caps.
                    if (stroke.LineCap == PdfLineCap.Round)
                    {
                        Circle(p[0], p[1]);
                    }
                    else if (stroke.LineCap == PdfLineCap.Square)
                    {
                        Cap(p[0], p[1], 1, 0);
                        Cap(p[0], p[1], -1, 0);
                    }
                    return;
                }
                // One rectangle per segment, offset by halfWidth along the left normal (-dy, dx)
                // on both sides; for a closed path j wraps to 0, so the closing segment is
                // included.
                int segments = closed ? count : count - 1;
                for (int i = 0; i < segments; i++)
                {
                    int j = (i + 1) % count;
                    double x0 = p[2 * i], y0 = p[2 * i + 1], x1 = p[2 * j], y1 = p[2 * j + 1];
                    double dx, dy;
                    Direction(x0, y0, x1, y1, out dx, out dy);
                    double nx = -dy * halfWidth, ny = dx * halfWidth;
                    Polygon(x0 + nx, y0 + ny, x1 + nx, y1 + ny, x1 - nx, y1 - ny, x0 - nx, y0 - ny);
                }
                // Open paths get joins only at inner vertices; closed paths get them at every
                // vertex, with previous and next wrapping around.
                for (int i = closed ? 0 : 1; i < (closed ? count : count - 1); i++)
                {
                    int previous = (i + count - 1) % count, next = (i + 1) % count;
                    Join(p[2 * previous], p[2 * previous + 1], p[2 * i], p[2 * i + 1], p[2 * next], p[2 * next + 1]);
                }
                if (!closed)
                {
                    double dx, dy;
                    // The start direction runs from the second point toward the first so it points
                    // out of the line, as Cap expects.
                    Direction(p[2], p[3], p[0], p[1], out dx, out dy);
                    Cap(p[0], p[1], dx, dy);
                    Direction(p[p.Count - 4], p[p.Count - 3], p[p.Count - 2], p[p.Count - 1], out dx, out dy);
                    Cap(p[p.Count - 2], p[p.Count - 1], dx, dy);
                }
            }

            private static void Direction(double x0, double y0, double x1, double y1, out double dx, out double dy)
            {
                // Stroke always passes distinct neighbouring points here, so length is non-zero
                // for those calls.
                double length = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
                dx = (x1 - x0) / length;
                dy = (y1 - y0) / length;
            }

            /// <summary>
            /// The cap at an end point, dx, dy pointing out of the line.
            /// </summary>
            private void Cap(double x, double y, double dx, double dy)
            {
                // A butt cap adds nothing, because the segment rectangle already ends flush with
                // the end point.
                if (stroke.LineCap == PdfLineCap.Round)
                {
                    Circle(x, y);
                }
                else if (stroke.LineCap == PdfLineCap.Square)
                {
                    // ex, ey reach halfWidth past the end point, so a square cap lengthens the
                    // stroke by half its width.
                    double nx = -dy * halfWidth, ny = dx * halfWidth, ex = dx * halfWidth, ey = dy * halfWidth;
                    Polygon(x + nx, y + ny, x + nx + ex, y + ny + ey, x - nx + ex, y - ny + ey, x - nx, y - ny);
                }
            }

            private void Join(double x0, double y0, double x, double y, double x1, double y1)
            {
                if (stroke.LineJoin == PdfLineJoin.Round)
                {
                    Circle(x, y);
                    return;
                }
                double d1x, d1y, d2x, d2y;
                Direction(x0, y0, x, y, out d1x, out d1y);
                Direction(x, y, x1, y1, out d2x, out d2y);
                // A straight continuation and an exact reversal both leave the cross product near
                // zero and add no join.
                double cross = d1x * d2y - d1y * d2x;
                if (Math.Abs(cross) < 1e-9)
                {
                    return;
                }
                // The join fills the gap on the outer side of the turn.
                double side = cross > 0 ? -1 : 1;
                // With a positive cross product, side is -1 and the normals flip to the right of
                // the travel direction. a and b are the outer corners of the incoming and outgoing
                // rectangles at the vertex, and triangle x, a, b is the bevel.
                double n1x = -d1y * side, n1y = d1x * side, n2x = -d2y * side, n2y = d2x * side;
                double ax = x + n1x * halfWidth, ay = y + n1y * halfWidth, bx = x + n2x * halfWidth, by = y + n2y * halfWidth;
                if (stroke.LineJoin == PdfLineJoin.Miter)
                {
                    // m is the sum of the two unit normals, so its length is 2 cos h, where h is
                    // half the angle between them. 1 / cosHalf is then the miter length over the
                    // line width, which is compared with the limit. Example: a right-angle turn
                    // gives length √2, cosHalf ≈ 0.707 and a ratio of about 1.414, and the tip
                    // lies halfWidth × 1.414 along the bisector. A limit below 1 acts as 1, and a
                    // ratio above the limit falls through to the bevel.
                    double mx = n1x + n2x, my = n1y + n2y;
                    double length = Math.Sqrt(mx * mx + my * my);
                    double cosHalf = length / 2;
                    if (cosHalf > 1e-9 && 1 / cosHalf <= Math.Max(1, stroke.MiterLimit))
                    {
                        double reach = halfWidth / cosHalf;
                        Polygon(x, y, ax, ay, x + mx / length * reach, y + my / length * reach, bx, by);
                        return;
                    }
                }
                Polygon(x, y, ax, ay, bx, by);
            }

            private void Circle(double x, double y)
            {
                // The vertices lie on a circle of radius halfWidth in user space, so the matrix
                // may turn it into an ellipse; roundSteps sets how closely the chords follow the
                // curve.
                double[] points = new double[2 * roundSteps];
                for (int i = 0; i < roundSteps; i++)
                {
                    double angle = 2 * Math.PI * i / roundSteps;
                    points[2 * i] = x + Math.Cos(angle) * halfWidth;
                    points[2 * i + 1] = y + Math.Sin(angle) * halfWidth;
                }
                Polygon(points);
            }

            /// <summary>
            /// Adds a polygon given in user space; every piece is turned the same way, so
            /// overlapping pieces add up under the non-zero rule.
            /// </summary>
            private void Polygon(params double[] points)
            {
                // Points are transformed first so the orientation test is made in device space,
                // where a mirroring matrix may have reversed it.
                List<double> device = new List<double>(points.Length);
                double area = 0;
                for (int i = 0; i < points.Length; i += 2)
                {
                    PdfPoint point = matrix.TransformPoint(points[i], points[i + 1]);
                    device.Add(point.X);
                    device.Add(point.Y);
                }
                // The shoelace sum is twice the signed area; a negative sum reverses the points,
                // so every piece reaches AddPolygon with a non-negative area and zero-area pieces
                // pass unchanged.
                for (int i = 0; i < device.Count; i += 2)
                {
                    int j = (i + 2) % device.Count;
                    area += device[i] * device[j + 1] - device[j] * device[i + 1];
                }
                if (area < 0)
                {
                    List<double> reversed = new List<double>(device.Count);
                    for (int i = device.Count - 2; i >= 0; i -= 2)
                    {
                        reversed.Add(device[i]);
                        reversed.Add(device[i + 1]);
                    }
                    device = reversed;
                }
                target.AddPolygon(device);
            }
        }

        /// <summary>
        /// Adds a closed polygon given as device x, y pairs.
        /// </summary>
        private void AddPolygon(List<double> points)
        {
            // Fewer than three points enclose no area.
            if (points.Count < 6)
            {
                return;
            }
            // Cleared so the first edge of each polygon starts with a MoveTo instead of joining
            // the end of the previous polygon.
            started = false;
            for (int i = 2; i < points.Count; i += 2)
            {
                ClipLine(points[i - 2], points[i - 1], points[i], points[i + 1]);
            }
            // The closing edge from the last point back to the first.
            ClipLine(points[points.Count - 2], points[points.Count - 1], points[0], points[1]);
        }

        /// <summary>
        /// Adds the part of a line inside the clip box. Parts above or below the box are dropped;
        /// parts left or right of it run along the box edge instead, which keeps the winding of
        /// the rows inside the box.
        /// </summary>
        private void ClipLine(double x1, double y1, double x2, double y2)
        {
            // Drops lines wholly above or below the box, including horizontal ones outside it.
            if ((y1 < clipY1 && y2 < clipY1) || (y1 > clipY2 && y2 > clipY2) || y1 == y2 && (y1 < clipY1 || y1 > clipY2))
            {
                return;
            }
            if (y1 != y2)
            {
                // Example: y from -10 to 10 with the box from 0 to 100 gives t1 = 0.5 and t2 =
                // 5.5, so tMin = 0.5, tMax = 1, and the part from y = 0 to y = 10 remains.
                double t1 = (clipY1 - y1) / (y2 - y1), t2 = (clipY2 - y1) / (y2 - y1);
                double tMin = Math.Max(0, Math.Min(t1, t2)), tMax = Math.Min(1, Math.Max(t1, t2));
                if (tMin > tMax)
                {
                    return;
                }
                double ax = x1 + (x2 - x1) * tMin, ay = y1 + (y2 - y1) * tMin;
                double bx = x1 + (x2 - x1) * tMax, by = y1 + (y2 - y1) * tMax;
                x1 = ax; y1 = ay; x2 = bx; y2 = by;
            }
            // Split where the line crosses the left and right edges, then clamp x.
            List<double> ts = new List<double> { 0, 1 };
            if (x1 != x2)
            {
                foreach (double edge in new[] { clipX1, clipX2 })
                {
                    double t = (edge - x1) / (x2 - x1);
                    if (t > 0 && t < 1)
                    {
                        ts.Add(t);
                    }
                }
                ts.Sort();
            }
            for (int i = 1; i < ts.Count; i++)
            {
                double sx = x1 + (x2 - x1) * ts[i - 1], sy = y1 + (y2 - y1) * ts[i - 1];
                double ex = x1 + (x2 - x1) * ts[i], ey = y1 + (y2 - y1) * ts[i];
                AddLine(Clamp(sx, clipX1, clipX2), sy, Clamp(ex, clipX1, clipX2), ey);
            }
        }

        private static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        private void AddLine(double x1, double y1, double x2, double y2)
        {
            if (!started || x1 != lastX || y1 != lastY)
            {
                // Scaling by 256 and rounding gives 24.8 fixed point; for example, 10.5 becomes
                // 2688. A MoveTo is issued only when this line does not start where the last one
                // ended, so the clipped pieces of one polygon stay one connected chain.
                Cells.MoveTo((int)Math.Round(x1 * SubpixelScale), (int)Math.Round(y1 * SubpixelScale));
                started = true;
            }
            Cells.LineTo((int)Math.Round(x2 * SubpixelScale), (int)Math.Round(y2 * SubpixelScale));
            lastX = x2;
            lastY = y2;
        }

        /// <summary>
        /// Sorts the cells into rows; false when there is nothing to sweep.
        /// </summary>
        internal bool RewindScanlines()
        {
            Cells.SortCells();
            // True only when the accumulator reports both cells and a sorted state.
            return Cells.HasCells && Cells.IsSorted;
        }

        internal int MinX
        {
            // Each bound is the cells' extent cut to the clip box.
            get { return Math.Max(Cells.MinX, (int)clipX1); }
        }

        internal int MaxX
        {
            get { return Math.Min(Cells.MaxX, (int)clipX2); }
        }

        internal int MinY
        {
            get { return Math.Max(Cells.MinY, (int)clipY1); }
        }

        internal int MaxY
        {
            // clipY2 is exclusive, so the inclusive last row is one less.
            get { return Math.Min(Cells.MaxY, (int)clipY2 - 1); }
        }

        /// <summary>
        /// Builds the spans of row y into the scanline; false when the row has none.
        /// </summary>
        internal bool SweepScanline(Scanline scanline, int y)
        {
            scanline.ResetSpans();
            RasterCell cell = Cells.RowCells((uint)y);
            // cover is the running winding sum from the left of the row; each cell's Cover carries
            // on to every pixel to its right.
            int cover = 0;
            int right = (int)clipX2;
            while (cell != null)
            {
                int x = cell.X;
                int area = cell.Area;
                cover += cell.Cover;
                cell = cell.NextInRow;
                // Cells with equal X are merged, which relies on SortCells having placed them next
                // to each other.
                while (cell != null && cell.X == x)
                {
                    area += cell.Area;
                    cover += cell.Cover;
                    cell = cell.NextInRow;
                }
                // Cells at or right of the exclusive right edge end the row.
                if (x >= right)
                {
                    break;
                }
                // A cell with area is only partly covered, so it gets its own coverage from cover
                // shifted by 9 minus area, and the run after it starts one pixel to its right.
                if (area != 0)
                {
                    int alpha = Alpha((cover << 9) - area);
                    if (alpha != 0 && x >= clipX1)
                    {
                        scanline.AddCell(x, alpha);
                    }
                    x++;
                }
                // Pixels between this cell and the next take the running winding alone and form
                // one span, cut to the clip box. Example: cover 256, one full crossing, gives
                // Alpha(256 << 9) = 255.
                if (cell != null && cell.X > x)
                {
                    int alpha = Alpha(cover << 9);
                    if (alpha != 0)
                    {
                        int start = Math.Max(x, (int)clipX1);
                        int end = Math.Min(cell.X, right);
                        if (end > start)
                        {
                            scanline.AddSpan(start, end - start, alpha);
                        }
                    }
                }
            }
            // A row with no spans is not finalized, so Scanline.Row keeps its previous value.
            if (scanline.SpanCount() == 0)
            {
                return false;
            }
            scanline.Finalize(y);
            return true;
        }

        /// <summary>
        /// Coverage 0..255 of an accumulated area (256 * 256 * 2 for a full pixel).
        /// </summary>
        private int Alpha(int area)
        {
            int cover = area >> 9;
            // The absolute value makes the result independent of winding direction; under
            // non-zero, any winding of one or more clamps to 255.
            if (cover < 0)
            {
                cover = -cover;
            }
            if (evenOdd)
            {
                // Even-odd folds the count with a period of 512, two full windings. 512 (winding
                // 2) becomes 0, 768 (winding 3) becomes 256 and clamps to 255, and a partial 300
                // becomes 212.
                cover &= 511;
                if (cover > 256)
                {
                    cover = 512 - cover;
                }
            }
            if (cover > 255)
            {
                cover = 255;
            }
            return cover;
        }
    }
}
