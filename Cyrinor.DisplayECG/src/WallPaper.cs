/*
 * Builds the ECG grid paper drawn behind the traces, both as a screen bitmap and directly onto a
 * print Graphics. All geometry and colour live in static fields, so every WallPaper instance
 * shares one size, one palette and the one bitmap in wBitmap. Initialize, which the constructor
 * calls with a 10x10 rectangle, stores the pixel size and its extent in grid units at
 * DisplayECGsingle.Dpi. setGrid reads those values, so after a resize or DPI change Initialize
 * must run again before setGrid. Screen colours are copied from the Wallpaper* integers only when
 * GridColor is assigned, while setGridPrint takes its spacing from the Graphics DPI and its
 * colours from the print setters and the default printer.
 */
using System.Windows.Media;
using Cyrinor.ECG.SCPDefs;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Cyrinor.uicontrols
{
    using static Cyrinor.Enumeration;

    public class WallPaper
    {
        /// <summary>
        /// Pixel size of the bitmap that setGrid builds; only Initialize replaces it.
        /// </summary>
        private static System.Drawing.Size size = new System.Drawing.Size(100, 100);

        /// <summary>
        /// Style reused by the parameterless setGrid; each setGrid(GRID) call overwrites it.
        /// </summary>
        private static GRID displayGrid = GRID.DOUBLE;


        /// <summary>
        /// Extent of the bitmap in the units Utilities returns, set by Initialize; the setGrid
        /// loops run from 0 up to and including these values.
        /// </summary>
        private static double widthXmm =    0;
        private static double heighXmm = 0;

        /// <summary>
        /// Value Utilities returns for a single pixel at the display DPI; setGrid divides a grid
        /// position by it to get a pixel column or row. Every constructor runs Initialize, so these
        /// are set before any instance can call setGrid.
        /// </summary>
        private static double oneWidthPixelXmm = 0;
        private static double oneHeighPixelXmm = 0;


        /// <summary>
        /// Colours setGrid actually paints with; they start as built-in light tints and are
        /// overwritten each time GridColor is assigned.
        /// </summary>
        private static System.Drawing.Color colorBackground = System.Drawing.Color.FromArgb(255, 247, 248, 253);
        private static System.Drawing.Color colorGrid = System.Drawing.Color.FromArgb(255, 238, 240, 251);
        private static System.Drawing.Color colorGridHi = System.Drawing.Color.FromArgb(255, 204, 211, 242);

        /// <summary>
        /// Packed ARGB values for printed minor and major lines, write-only and read only by the
        /// colour branch of setGridPrint.
        /// </summary>
        private static int printColorGrid;
        private static int printColorGridHi;
        public static int PrintColorGrid
        {
            set { printColorGrid = value; }
        }
        public static int PrintColorGridHi
        {
            set { printColorGridHi = value; }
        }

        private static GRID_COLOR gridColor = GRID_COLOR.COLOR_GRID_COLOR;
        public static GRID_COLOR GridColor
        {
            get
            {
                return gridColor;
            }
            // Assigning copies one palette into the drawing colours: the colour value takes the
            // WallpaperColor* integers, any other value takes the WallpaperBW* ones. The copy
            // happens now, so those setters must run first, later changes to them need GridColor
            // assigned again, and the bitmap itself changes only on the next setGrid.
            set
            {
                gridColor = value;

                if (gridColor == GRID_COLOR.COLOR_GRID_COLOR)
                {
                    // Color.FromArgb(int) unpacks a 32-bit ARGB value with alpha in the top byte,
                    // so a value such as 0x00RRGGBB gives a fully transparent colour.
                    colorBackground = System.Drawing.Color.FromArgb(wallpaperColorBackground);

                    colorGrid = System.Drawing.Color.FromArgb(wallpaperColorGrid);

                    colorGridHi = System.Drawing.Color.FromArgb(wallpaperColorGridHi);
                }
                else
                {
                    colorBackground = System.Drawing.Color.FromArgb(wallpaperBWBackground);

                    colorGrid = System.Drawing.Color.FromArgb(wallpaperBWGrid);

                    colorGridHi = System.Drawing.Color.FromArgb(wallpaperBWGridHi);
                }
            }
        }

        /// <summary>
        /// Colour-palette sources, stored as packed ARGB integers and consumed only by the
        /// GridColor setter.
        /// </summary>
        private static int wallpaperColorBackground;
        public static int WallpaperColorBackground
        {
            set { wallpaperColorBackground = value; }
        }

        private static int wallpaperColorGrid;
        public static int WallpaperColorGrid
        {
            set { wallpaperColorGrid = value; }
        }

        private static int wallpaperColorGridHi;
        public static int WallpaperColorGridHi
        {
            set { wallpaperColorGridHi = value; }
        }

        /// <summary>
        /// Black-and-white palette sources; the grid pair is also used by setGridPrint for BW
        /// output on a colour printer.
        /// </summary>
        private static int wallpaperBWBackground;
        public static int WallpaperBWBackground
        {
            set { wallpaperBWBackground = value; }
        }

        private static int wallpaperBWGrid;
        public static int WallpaperBWGrid
        {
            set { wallpaperBWGrid = value; }
        }

        private static int wallpaperBWGridHi;
        public static int WallpaperBWGridHi
        {
            set { wallpaperBWGridHi = value; }
        }




        // constructor
        public WallPaper()
        {
            Initialize(new System.Drawing.Rectangle(0, 0, 10, 10));
        }

        /// <summary>
        /// Shared grid bitmap, replaced by each setGrid call and left null for any GRID value other
        /// than SINGLE or DOUBLE; the view reads it through WallpaperBitmap.
        /// </summary>
        public static WriteableBitmap wBitmap = null;

        /// <summary>
        /// Rebuilds the bitmap with the last chosen style, for example after Initialize has been
        /// given a new size.
        /// </summary>
        public void setGrid()
        {
            setGrid(displayGrid);
        }

        public void setGrid(GRID grid)
        {
            displayGrid = grid;

            // A new bitmap is made on every call, so anyone holding the previous reference keeps
            // the old picture.
            wBitmap = BitmapFactory.New(size.Width, size.Height);
            wBitmap.FillRectangle(0, 0, size.Width, size.Height, System.Drawing.Color.FromArgb(colorBackground.A, colorBackground.R, colorBackground.G, colorBackground.B));
            short cnt;
            switch (displayGrid)
            {
                case GRID.SINGLE:
                    {
                        // SINGLE draws only major lines every 5 units. With a one-pixel value of
                        // 0.25, x = 0, 5, 10 map to columns 0, 20, 40; the (int) cast truncates
                        // fractional positions.
                        for (int x = 0; x <= widthXmm; x += 5)
                        {
                            wBitmap.DrawLine((int)(x / oneWidthPixelXmm), 0, (int)(x / oneWidthPixelXmm), size.Height, System.Drawing.Color.FromArgb(colorGridHi.A, colorGridHi.R, colorGridHi.G, colorGridHi.B));
                        }
                        for (int y = 0; y <= heighXmm; y += 5)
                        {
                            wBitmap.DrawLine(0, (int)(y / oneHeighPixelXmm), size.Width, (int)(y / oneHeighPixelXmm), System.Drawing.Color.FromArgb(colorGridHi.A, colorGridHi.R, colorGridHi.G, colorGridHi.B));
                        }

                        break;
                    }
                case GRID.DOUBLE:
                    {
                        // cnt rises with x from 0, so cnt % 5 == 0 exactly when x is a multiple of
                        // 5; those positions are skipped here because the major pass below draws
                        // them.
                        cnt = 0;
                        for (int x = 0; x <= widthXmm; x += 1)
                        {
                            if ((cnt++ % 5) != 0)
                            {
                                wBitmap.DrawLine((int)(x / oneWidthPixelXmm), 0, (int)(x / oneWidthPixelXmm), size.Height, System.Drawing.Color.FromArgb(colorGrid.A, colorGrid.R, colorGrid.G, colorGrid.B));
                            }
                        }
                        cnt = 0;
                        for (int y = 0; y <= heighXmm; y += 1)
                        {
                            if ((cnt++ % 5) != 0)
                            {
                                wBitmap.DrawLine(0, (int)(y / oneHeighPixelXmm), size.Width, (int)(y / oneHeighPixelXmm), System.Drawing.Color.FromArgb(colorGrid.A, colorGrid.R, colorGrid.G, colorGrid.B));
                            }
                        }
                        // Major lines are drawn after the minor pass, so they sit on top where the
                        // two cross.
                        for (int x = 0; x <= widthXmm; x += 5)
                        {
                            wBitmap.DrawLine((int)(x / oneWidthPixelXmm), 0, (int)(x / oneWidthPixelXmm), size.Height, System.Drawing.Color.FromArgb(colorGridHi.A, colorGridHi.R, colorGridHi.G, colorGridHi.B));
                        }
                        for (int y = 0; y <= heighXmm; y += 5)
                        {
                            wBitmap.DrawLine(0, (int)(y / oneHeighPixelXmm), size.Width, (int)(y / oneHeighPixelXmm), System.Drawing.Color.FromArgb(colorGridHi.A, colorGridHi.R, colorGridHi.G, colorGridHi.B));
                        }
                        break;
                    }
                default:
                    {
                        // Any other style leaves no bitmap, so readers of wBitmap must allow for
                        // null.
                        wBitmap = null;
                        break;
                    }
            }

        }

        /// <summary>
        /// Draws the grid straight onto a print Graphics within Size, in device pixels. It keeps no
        /// state and does not touch wBitmap.
        /// </summary>
        public void setGridPrint(Graphics xGraphics, RectangleF Size, GRID printGrid, GRID_COLOR printColor)
        {
            bool dashed = false;
            bool color = true;

            // new PrinterSettings() describes the system default printer, so the style depends on
            // that printer's colour support.
            color = new PrinterSettings().SupportsColor;

            System.Drawing.Color pColorGrid;
            System.Drawing.Color pColorGridHi;
            // COLOR on a colour printer uses PrintColorGrid and PrintColorGridHi with solid lines.
            // BW on a colour printer reuses the screen BW grid colours, also solid. Every other
            // case, including any choice on a printer without colour, gives black lines with
            // dashed minor lines.
            if ((printColor == GRID_COLOR.COLOR_GRID_COLOR) && color)
            {
                dashed = false;
                System.Drawing.Color pColorBackground = System.Drawing.Color.White;
                pColorGrid = System.Drawing.Color.FromArgb(printColorGrid);
                pColorGridHi = System.Drawing.Color.FromArgb(printColorGridHi);
            }
            else if ((printColor == GRID_COLOR.BW_GRID_COLOR) && color)
            {
                System.Drawing.Color pColorBackground = System.Drawing.Color.White;
                pColorGrid = System.Drawing.Color.FromArgb(wallpaperBWGrid);
                pColorGridHi = System.Drawing.Color.FromArgb(wallpaperBWGridHi);
            }
            else
            {
                dashed = true;
                System.Drawing.Color pColorBackground = System.Drawing.Color.White;
                pColorGrid = System.Drawing.Color.Black;
                pColorGridHi = System.Drawing.Color.Black;
            }
            // From here on, coordinates are device pixels, matching the rectangle and the
            // DPI-based spacing.
            xGraphics.PageUnit = GraphicsUnit.Pixel;
            RectangleF ClipRectangle = Size;
            double oneWidthPixelXmm = Utilities.WidthXmm(1, xGraphics.DpiX);
            double oneHeighPixelXmm = Utilities.WidthXmm(1, xGraphics.DpiY);

            System.Drawing.Pen pen = new System.Drawing.Pen(pColorGrid);
            pen.Width = 1;
            // The width cancels, leaving s = 1 / oneWidthPixelXmm, the pixel length of one minor
            // step; if one pixel reports 0.1, s is 10 pixels. Both axes use this horizontal value.
            float s = (float)(ClipRectangle.Width / (oneWidthPixelXmm * (float)ClipRectangle.Width));
            if (dashed)
            {
                // With a pen width of 1 the pattern is in pixels: s/5 drawn, s/5 gap, shifted by
                // one dash, so s = 10 gives 2-pixel dashes.
                pen.DashPattern = new float[] { s / 5, s / 5 };
                pen.DashOffset = s / 5;
            }


            System.Drawing.Pen penHi = new System.Drawing.Pen(pColorGridHi);

            // Major lines stay solid. They are 1.5 wide only when the minor lines are not dashed.
            if (dashed)
            {
                penHi.Width = 1;
            }
            else
            {
                penHi.Width = 1.5f;
            }
            penHi.DashOffset = 0;

            switch (printGrid)
            {
                case GRID.SINGLE:
                    {
                        // Both bounds reach s - 1 past the far edge, so a line that falls within
                        // that margin beyond Right or Bottom is still drawn.
                        for (float x = ClipRectangle.X; x <= ClipRectangle.Right + s - 1; x += (5 * s))
                        {
                            xGraphics.DrawLine(penHi, x, ClipRectangle.Y, x, ClipRectangle.Bottom);
                        }
                        for (float y = ClipRectangle.Y; y <= ClipRectangle.Bottom + s - 1; y += (5 * s))
                        {
                            xGraphics.DrawLine(penHi, ClipRectangle.X, y, ClipRectangle.Right, y);
                        }
                        break;
                    }
                case GRID.DOUBLE:
                    {
                        // Same skip rule as the bitmap: cnt counts steps, so every fifth step,
                        // starting with the first, is left for the major pass.
                        short cnt = 0;
                        for (float x = ClipRectangle.X; x <= ClipRectangle.Right + s - 1; x += s)
                        {

                            if ((cnt++ % 5) != 0)
                            {
                                // color here is the printer capability, not printColor: a colour
                                // printer gets one full line, others get the line in pieces of
                                // length s.
                                if (color)
                                {
                                    // draw line vertical segment
                                    xGraphics.DrawLine(pen, x, ClipRectangle.Y, x, ClipRectangle.Bottom);
                                }
                                else
                                {
                                    // Each piece runs from y to y + s and is drawn only if it ends
                                    // within Bottom + s - 1.
                                    for (float y = ClipRectangle.Y; y <= ClipRectangle.Bottom + s - 1; y += s)
                                    {
                                        if ((y + s) <= ClipRectangle.Bottom + s - 1)
                                        {
                                            // draw line vertical segment
                                            xGraphics.DrawLine(pen, x, y, x, y + s);
                                        }
                                    }
                                }
                            }
                        }

                        cnt = 0;
                        for (float y = ClipRectangle.Y; y <= ClipRectangle.Bottom + s - 1; y += s)
                        {
                            if ((cnt++ % 5) != 0)
                            {
                                if (color)
                                {
                                    // draw line on horizontal segment
                                    xGraphics.DrawLine(pen, ClipRectangle.X, y, ClipRectangle.Right, y);
                                }
                                else
                                {
                                    // Horizontal pieces follow the same rule, from x to x + s,
                                    // ending within Right + s - 1.
                                    for (float x = ClipRectangle.X; x <= ClipRectangle.Right + s - 1; x += s)
                                    {
                                        if ((x + s) <= ClipRectangle.Right + s - 1)
                                        {
                                            // draw line on horizontal segment
                                            xGraphics.DrawLine(pen, x, y, x + s, y);
                                        }
                                    }
                                }
                            }
                        }

                        // Major lines every 5 s, drawn last so they lie over the minor lines.
                        for (float x = ClipRectangle.X; x <= ClipRectangle.Right + s - 1; x += (5 * s))
                        {
                            xGraphics.DrawLine(penHi, x, ClipRectangle.Y, x, ClipRectangle.Bottom);
                        }
                        for (float y = ClipRectangle.Y; y <= ClipRectangle.Bottom + s - 1; y += (5 * s))
                        {
                            xGraphics.DrawLine(penHi, ClipRectangle.X, y, ClipRectangle.Right, y);
                        }

                        break;
                    }
            }
        }


        /// <summary>
        /// Uses only the rectangle's Width and Height, ignoring its position, and converts them to
        /// grid units at DisplayECGsingle.Dpi. Nothing is redrawn here, so call setGrid afterwards.
        /// </summary>
        public void Initialize(System.Drawing.Rectangle size)
        {
            WallPaper.size = new System.Drawing.Size(size.Width, size.Height);

            widthXmm = Utilities.WidthXmm(size.Width, DisplayECGsingle.Dpi);
            heighXmm = Utilities.HeighXmm(size.Height, DisplayECGsingle.Dpi);

            oneWidthPixelXmm = Utilities.WidthXmm(1, DisplayECGsingle.Dpi);
            oneHeighPixelXmm = Utilities.HeighXmm(1, DisplayECGsingle.Dpi);
        }
    }

}
