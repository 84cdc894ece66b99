using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A path flattened to polylines: the items are transformed by a matrix and curves are split
    /// into straight pieces fine enough at the approximation scale (device pixels per unit of the
    /// result).
    /// </summary>
    internal class FlattenedPath
    {
        /// <summary>
        /// One subpath: its points as x, y pairs, whether it was closed, and whether it has any
        /// segment (a lone move has none).
        /// </summary>
        internal class Subpath
        {
            internal List<double> Points = new List<double>();
            internal bool Closed;
            internal bool HasSegments;
        }

        private readonly double approximationScale;
        private readonly List<Subpath> subpaths = new List<Subpath>();

        internal FlattenedPath(double approximationScale)
        {
            this.approximationScale = approximationScale;
        }

        internal List<Subpath> Subpaths
        {
            get { return subpaths; }
        }

        /// <summary>
        /// Adds the path that starts with item, transformed by matrix. With closeAll every
        /// subpath is closed, as filling needs.
        /// </summary>
        internal void AddPath(GraphicPathItem item, PdfMatrix matrix, bool closeAll)
        {
            Subpath current = null;
            double startX = 0, startY = 0, x = 0, y = 0;
            for (; item != null; item = item.Next)
            {
                double[] p = item.Points;
                switch (item.ItemCommand)
                {
                    case GraphicPathItemCommand.MoveTo:
                        x = startX = p[0];
                        y = startY = p[1];
                        current = StartSubpath(matrix, x, y);
                        break;
                    case GraphicPathItemCommand.LineTo:
                        if (current == null)
                        {
                            current = StartSubpath(matrix, x, y);
                        }
                        x = p[0];
                        y = p[1];
                        AddPoint(current, matrix, x, y);
                        break;
                    case GraphicPathItemCommand.CCurve:
                    case GraphicPathItemCommand.VCurve:
                    case GraphicPathItemCommand.YCurve:
                        if (current == null)
                        {
                            current = StartSubpath(matrix, x, y);
                        }
                        double x1, y1, x2, y2, x3, y3;
                        if (item.ItemCommand == GraphicPathItemCommand.CCurve)
                        {
                            x1 = p[0]; y1 = p[1]; x2 = p[2]; y2 = p[3]; x3 = p[4]; y3 = p[5];
                        }
                        else if (item.ItemCommand == GraphicPathItemCommand.VCurve)
                        {
                            x1 = x; y1 = y; x2 = p[0]; y2 = p[1]; x3 = p[2]; y3 = p[3];
                        }
                        else
                        {
                            x1 = p[0]; y1 = p[1]; x2 = p[2]; y2 = p[3]; x3 = p[2]; y3 = p[3];
                        }
                        AddCurve(current, matrix, x, y, x1, y1, x2, y2, x3, y3);
                        x = x3;
                        y = y3;
                        break;
                    case GraphicPathItemCommand.Close:
                        if (current != null)
                        {
                            current.Closed = true;
                            current.HasSegments = true;
                            current = null;
                        }
                        x = startX;
                        y = startY;
                        break;
                }
            }
            if (closeAll)
            {
                foreach (Subpath subpath in subpaths)
                {
                    subpath.Closed = true;
                }
            }
        }

        private Subpath StartSubpath(PdfMatrix matrix, double x, double y)
        {
            Subpath subpath = new Subpath();
            subpaths.Add(subpath);
            PdfPoint point = matrix.TransformPoint(x, y);
            subpath.Points.Add(point.X);
            subpath.Points.Add(point.Y);
            return subpath;
        }

        private static void AddPoint(Subpath subpath, PdfMatrix matrix, double x, double y)
        {
            PdfPoint point = matrix.TransformPoint(x, y);
            subpath.Points.Add(point.X);
            subpath.Points.Add(point.Y);
            subpath.HasSegments = true;
        }

        private void AddCurve(Subpath subpath, PdfMatrix matrix, double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfPoint p0 = matrix.TransformPoint(x0, y0);
            PdfPoint p1 = matrix.TransformPoint(x1, y1);
            PdfPoint p2 = matrix.TransformPoint(x2, y2);
            PdfPoint p3 = matrix.TransformPoint(x3, y3);
            // Uniform steps keep the distance to the curve below a quarter pixel: the error of n
            // steps is at most 3/4 * dd / n^2, dd being the largest second difference of the
            // control points.
            double dd = Math.Max(
                Math.Abs(p0.X - 2 * p1.X + p2.X) + Math.Abs(p0.Y - 2 * p1.Y + p2.Y),
                Math.Abs(p1.X - 2 * p2.X + p3.X) + Math.Abs(p1.Y - 2 * p2.Y + p3.Y));
            int steps = (int)Math.Ceiling(Math.Sqrt(3 * dd * approximationScale));
            steps = Math.Max(1, Math.Min(steps, 1000));
            for (int i = 1; i <= steps; i++)
            {
                double t = (double)i / steps;
                double u = 1 - t;
                double a = u * u * u, b = 3 * u * u * t, c = 3 * u * t * t, d = t * t * t;
                subpath.Points.Add(a * p0.X + b * p1.X + c * p2.X + d * p3.X);
                subpath.Points.Add(a * p0.Y + b * p1.Y + c * p2.Y + d * p3.Y);
            }
            subpath.HasSegments = true;
        }
    }
}
