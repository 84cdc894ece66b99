/*
 * Draws barcode primitives through a PdfGraphics that the caller assigns: thin lines, filled bars,
 * and caption text over an optional filled rectangle at the top or bottom of a box. Graphics must
 * be set before any draw call, because every method uses that field directly.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    class BarcodePainter
    {
        private PdfGraphics _graphics;
        internal BarcodePainter()
        {
        }

        internal PdfGraphics Graphics
        {
            set { _graphics = value; }
            get { return _graphics; }
        }
        internal void DrawLine(double x1, double y1, double x2, double y2, PdfColor color)
        {
            PdfPen pen = new PdfPen(color, 0.3f);
            _graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        internal void FillBar(double x, double y, double width, double height, PdfColor color)
        {
            // A zero-height bar is skipped; any other height, negative included, is drawn.
            if (height == 0)
                return;
            PdfBrush brush = new PdfBrush(color);
            _graphics.DrawRectangle(null, brush, x, y, width, height, 0);
        }

        internal void DrawText(string text, PdfFont font, double x, double y, double width, double height, double cornerX, PdfStringVerticalAlign align, PdfColor background, PdfColor color)
        {
            DrawText(text, font, x, y, width, height, cornerX, PdfStringHorizontalAlign.Center, align, background, color);
        }

        /// <summary>
        /// The text is drawn with a brush made from background, and color, when not null, fills a
        /// rectangle cornerX wide and one font size high. That rectangle is centered on the box
        /// whatever halign is, so x 10, width 100, cornerX 40 puts it at x 40.
        /// </summary>
        internal void DrawText(string text, PdfFont font, double x, double y, double width, double height, double cornerX, PdfStringHorizontalAlign halign, PdfStringVerticalAlign align, PdfColor background, PdfColor color)
        {
            PdfBrush brush = new PdfBrush(background);
            PdfBrush rectangleBrush = null;
            if (color != null)
                rectangleBrush = new PdfBrush(color);
            double fontSize = font.Size;
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
            layout.HorizontalAlign = halign;
            layout.VerticalAlign = align;
            // The anchor X is the left edge, the box center or the right edge; any other value
            // falls back to the left edge.
            switch (halign)
            {
                case PdfStringHorizontalAlign.Left:
                default:
                    layout.X = x;
                    break;

                case PdfStringHorizontalAlign.Center:
                    layout.X = x + (width / 2);
                    break;

                case PdfStringHorizontalAlign.Right:
                    layout.X = x + width;
                    break;
            }

            if (align == PdfStringVerticalAlign.Top)
            {
                _graphics.DrawRectangle(null, rectangleBrush, (x + (width / 2)) - (cornerX / 2), y, cornerX, fontSize, 0);
                layout.Y = y;
            }
            // Bottom fills the last font size of the box and puts the text a tenth of the font
            // size above the box bottom, so y 0, height 50, size 10 gives a rectangle at y 40 and
            // text Y 49.
            if (align == PdfStringVerticalAlign.Bottom)
            {
                _graphics.DrawRectangle(null, rectangleBrush, (x + (width / 2)) - (cornerX / 2), (y + height) - fontSize, cornerX, fontSize, 0);
                layout.Y = (y + height) - (fontSize * 0.1);
            }
            _graphics.DrawString(text, appearance, layout);
        }
    }
}
