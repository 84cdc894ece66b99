/*
 * Fills areas with a repeating hatch by drawing one cell into a colored tiling pattern that backs
 * the brush's pattern color. The constructor creates the pattern with the given cell size (20 by
 * 20 and Cross by default), sets a black 1.0-wide pen and draws the cell. Changing Style,
 * HatchColor or HatchBackgroundColor clears the pattern's graphics and redraws the whole cell.
 * Width and Height have no setter here; they are read back from the pattern.
 */
namespace Mivoza.Pdf.Graphics
{
    public class PdfHatchBrush : PdfPatternBrush
    {
        private PdfHatchBrushStyle style;

        /// <summary>
        /// Strokes the lines and circles. Its color also fills the checkerboard squares, diamonds
        /// and discs.
        /// </summary>
        private PdfPen hatchPen;

        /// <summary>
        /// Optional fill painted under the figure; null means no background is drawn.
        /// </summary>
        private PdfBrush backgroundBrush;

        public PdfHatchBrush()
            : this(20.0, 20.0)
        {
        }

        /// <summary>
        /// this() first draws a Cross cell; the Style setter then redraws only if the requested
        /// style is different.
        /// </summary>
        public PdfHatchBrush(PdfHatchBrushStyle style)
            : this()
        {
            Style = style;
        }

        public PdfHatchBrush(double width, double height)
            : this(width, height, PdfHatchBrushStyle.Cross)
        {
        }

        public PdfHatchBrush(double width, double height, PdfHatchBrushStyle style)
            : base(new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(width, height))))
        {
            this.style = style;
            hatchPen = new PdfPen(PdfRgbColor.Black, 1.0);
            backgroundBrush = null;
            UpdatePattern();
        }

        public PdfHatchBrushStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                // Redraws only on an actual change. The pen and background setters always redraw,
                // even when they are given the same object again.
                if (style != value)
                {
                    style = value;
                    UpdatePattern();
                }
            }
        }

        public PdfPen HatchColor
        {
            get
            {
                return hatchPen;
            }
            set
            {
                // A null pen is allowed; the cell then shows only the background, if one is set.
                hatchPen = value;
                UpdatePattern();
            }
        }

        public PdfBrush HatchBackgroundColor
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                backgroundBrush = value;
                UpdatePattern();
            }
        }

        /// <summary>
        /// Read through the inherited color field from the tiling pattern built in the constructor.
        /// </summary>
        public double Width => (((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Width);

        public double Height => (((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Height);

        /// <summary>
        /// Reset clears the previous drawing before BeginGraphics, so figures from an earlier style
        /// never accumulate in the cell. The background is drawn first so the figure lies on top. A
        /// style with no case here leaves only the background.
        /// </summary>
        private void UpdatePattern()
        {
            double width = Width;
            double height = Height;
            PdfGraphics graphics = ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Graphics;
            graphics.Reset();
            graphics.GraphicsContainer.BeginGraphics();
            if (backgroundBrush != null)
            {
                graphics.DrawRectangle(backgroundBrush, 0.0, 0.0, width, height);
            }
            if (hatchPen != null)
            {
                switch (style)
                {
                    case PdfHatchBrushStyle.Cross:
                        DrawCross(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.DiagonalCross:
                        DrawDiagonalCross(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.ForwardDiagonal:
                        DrawForwardDiagonal(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.BackwardDiagonal:
                        DrawBackwardDiagonal(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.Horizontal:
                        DrawHorizontal(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.Vertical:
                        DrawVertical(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.CheckerBoard:
                        DrawCheckerBoard(graphics, width, height);
                        break;
                    case PdfHatchBrushStyle.LargeDiamond:
                        DrawDiamond(graphics, 0.0, 0.0, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallDiamond:
                        // The small variants place the figure in the central half of the cell; for
                        // a 20 by 20 cell, the box starts at (5, 5) and is 10 by 10.
                        DrawDiamond(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
                        break;
                    case PdfHatchBrushStyle.LargeDisc:
                        DrawDisc(graphics, 0.0, 0.0, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallDisc:
                        DrawDisc(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
                        break;
                    case PdfHatchBrushStyle.LargeCircle:
                        DrawCircle(graphics, 0.0, 0.0, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallCircle:
                        DrawCircle(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
                        break;
                }
            }
        }

        private void DrawCross(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, width / 2.0, 0.0, width / 2.0, height);
            graphics.DrawLine(hatchPen, 0.0, height / 2.0, width, height / 2.0);
        }

        private void DrawDiagonalCross(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, 0.0, 0.0, width, height);
            graphics.DrawLine(hatchPen, 0.0, height, width, 0.0);
        }

        /// <summary>
        /// Draws three parallel lines. The middle one joins (0, h) and (w, 0), and the outer two
        /// pass through the opposite corners (0, 0) and (w, h). This adds stroke around the corners
        /// where neighbouring tiles meet.
        /// </summary>
        private void DrawForwardDiagonal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, -width, height, width, -height);
            graphics.DrawLine(hatchPen, 0.0, height, width, 0.0);
            graphics.DrawLine(hatchPen, 0.0, 2.0 * height, 2.0 * width, 0.0);
        }

        /// <summary>
        /// The mirror of the forward diagonal. The middle line joins (0, 0) and (w, h), and the
        /// outer lines pass through (0, h) and (w, 0).
        /// </summary>
        private void DrawBackwardDiagonal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, -width, 0.0, width, 2.0 * height);
            graphics.DrawLine(hatchPen, 0.0, 0.0, width, height);
            graphics.DrawLine(hatchPen, 0.0, -height, 2.0 * width, height);
        }

        private void DrawHorizontal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, 0.0, height / 2.0, width, height / 2.0);
        }

        private void DrawVertical(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, width / 2.0, 0.0, width / 2.0, height);
        }

        /// <summary>
        /// Fills the quadrant at the origin and the diagonally opposite quadrant with the pen's
        /// color. A pattern color needs a PdfPatternBrush, and any other color uses a plain
        /// PdfBrush.
        /// </summary>
        private void DrawCheckerBoard(PdfGraphics graphics, double width, double height)
        {
            PdfBrush brush = null;
            PdfPatternColor patternColor = hatchPen.Color as PdfPatternColor;
            if (patternColor != null)
            {
                brush = new PdfPatternBrush(patternColor);
            }
            else
            {
                brush = new PdfBrush(hatchPen.Color);
            }
            graphics.DrawRectangle(brush, 0.0, 0.0, width / 2.0, height / 2.0);
            graphics.DrawRectangle(brush, width / 2.0, height / 2.0, width / 2.0, height / 2.0);
        }

        /// <summary>
        /// The vertices sit at the midpoints of the box's edges; for a 20 by 20 box at the origin,
        /// they are (0, 10), (10, 0), (20, 10) and (10, 20).
        /// </summary>
        private void DrawDiamond(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfBrush brush = null;
            PdfPatternColor patternColor = hatchPen.Color as PdfPatternColor;
            if (patternColor != null)
            {
                brush = new PdfPatternBrush(patternColor);
            }
            else
            {
                brush = new PdfBrush(hatchPen.Color);
            }
            PdfPath path = new PdfPath();
            path.StartSubpath(x, y + height / 2.0);
            path.AddLineTo(x + width / 2.0, y);
            path.AddLineTo(x + width, y + height / 2.0);
            path.AddLineTo(x + width / 2.0, y + height);
            path.CloseSubpath();
            graphics.DrawPath(brush, path);
        }

        /// <summary>
        /// A filled ellipse in the pen's color, whereas DrawCircle strokes the same outline with
        /// the pen itself.
        /// </summary>
        private void DrawDisc(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfBrush brush = null;
            PdfPatternColor patternColor = hatchPen.Color as PdfPatternColor;
            if (patternColor != null)
            {
                brush = new PdfPatternBrush(patternColor);
            }
            else
            {
                brush = new PdfBrush(hatchPen.Color);
            }
            graphics.DrawEllipse(brush, x, y, width, height);
        }

        private void DrawCircle(PdfGraphics graphics, double x, double y, double width, double height)
        {
            graphics.DrawEllipse(hatchPen, x, y, width, height);
        }
    }
}
