/*
 * Computes a device-space axis-aligned box [minX, minY, maxX, maxY] for a linked list of path
 * items by passing each stored point through the matrix and widening the result for the stroke.
 * The state overload reads the matrix, line width and miter limit from a graphics state and passes
 * false for the pen position. The main overload seeds the box from the first item's first point,
 * can add the transformed origin, walks the list through Next, then pads all four sides by one
 * amount.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
  using System;
  using System.Linq;

  using Mivoza.Pdf.Graphics;
  using Mivoza.Pdf.Rendering;
  using Mivoza.Pdf.Rendering.Core;

  internal class PathBoundsCalculator
  {
    #region Public Constructors

    public PathBoundsCalculator()
    {
    }

    #endregion Public Constructors



    #region Internal Methods

    internal static double[] GetBounds(GraphicPathItem source, PdfGraphicsState state, bool includeLineWidth)
    {
      return GetBounds(source, state.CTM, state.LineWidth, state.MiterLimit, includeLineWidth, false);
    }

    internal static double[] GetBounds(
                                GraphicPathItem source,
                                PdfMatrix ctm,
                                double lineWidth,
                                double miterLimit,
                                bool includeLineWidth,
                                bool includePenPosition)
    {
      // Starts as zeros, so a null source gives [0, 0, 0, 0] plus any origin and padding; a
      // non-null source overwrites the zeros so (0, 0) does not leak into the box.
      double[] res = new double[4];
      PdfPoint point = new PdfPoint();

      if (source != null)
      {
        point.X = source.Points[0];
        point.Y = source.Points[1];
        point = ctm.TransformPoint(point);
        res[0] = res[2] = point.X;
        res[1] = res[3] = point.Y;
      }

      // The pen position is the user-space origin (0, 0), taken through the same matrix as the
      // path points.
      if (includePenPosition)
      {
        point.X = 0;
        point.Y = 0;
        point = ctm.TransformPoint(point);
        res = IncludePoint(res, point);
      }

      while (source != null)
      {
        switch (source.ItemCommand)
        {
          case GraphicPathItemCommand.MoveTo:
          case GraphicPathItemCommand.LineTo:
            {
              point.X = source.Points[0];
              point.Y = source.Points[1];
              point = ctm.TransformPoint(point);
              res = IncludePoint(res, point);
            }
            break;
          // Three points (six numbers) are read; covering all control points bounds the curve,
          // since a Bézier curve stays inside the hull of its control points, though the box can
          // come out larger than the drawn curve.
          case GraphicPathItemCommand.CCurve:
            {
              point.X = source.Points[0];
              point.Y = source.Points[1];
              point = ctm.TransformPoint(point);
              res = IncludePoint(res, point);
              point.X = source.Points[2];
              point.Y = source.Points[3];
              point = ctm.TransformPoint(point);
              res = IncludePoint(res, point);
              point.X = source.Points[4];
              point.Y = source.Points[5];
              point = ctm.TransformPoint(point);
              res = IncludePoint(res, point);
            }
            break;

          // These commands store two points; any command not listed, such as a close, adds
          // nothing.
          case GraphicPathItemCommand.VCurve:
          case GraphicPathItemCommand.YCurve:
            {
              point.X = source.Points[0];
              point.Y = source.Points[1];
              point = ctm.TransformPoint(point);
              res = IncludePoint(res, point);
              point.X = source.Points[2];
              point.Y = source.Points[3];
              point = ctm.TransformPoint(point);
              res = IncludePoint(res, point);
            }
            break;
        }
        source = source.Next;
      }
      if (includeLineWidth)
      {
        // Half of the larger of sin(miterLimit / 2) and the line width; the sine is at most 1, so
        // it only wins for lines thinner than that. With lineWidth 2 and miterLimit 10, sin(5) is
        // about -0.96, so each side moves out by 1. The pad is added as is, without going through
        // the matrix.
        double bound = Math.Max(Math.Sin(miterLimit * .5), lineWidth) * .5;
        res[0] -= bound;
        res[1] -= bound;
        res[2] += bound;
        res[3] += bound;
      }
      return res;
    }

    /// <summary>
    /// Grows the array in place and returns the same instance, so callers may ignore the return
    /// value.
    /// </summary>
    private static double[] IncludePoint(double[] bbox, PdfPoint point)
    {
      if (point.X < bbox[0]) bbox[0] = point.X;
      if (point.Y < bbox[1]) bbox[1] = point.Y;
      if (point.X > bbox[2]) bbox[2] = point.X;
      if (point.Y > bbox[3]) bbox[3] = point.Y;
      return bbox;
    }

    #endregion Internal Methods
  }
}
