using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Cyrinor.uicontrols
{
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;
    using Color = System.Drawing.Color;
    using Rect = System.Drawing.RectangleF;
    using Int32Rect = System.Drawing.Rectangle;

    /// <summary>
    /// One trace band on the shared static bitmap; plot colours, the disable flag and the bookmark
    /// counter are static, so changing them affects every lead.
    /// </summary>
    public class Lead
    {
        private const string CLASS_NAME = "Lead";

        private const double SAMPLETIME = 2.0; // The ECG signal's sampling interval: usually 2ms = 500Hz
        private static ushort countBookmark = 0; // Bookmark Count
        public static WriteableBitmap wBitmap = null; // WriteableBitmap

        public int ColorPlot
        {
            set
            {
                colorPlot = Color.FromArgb(value);
            }
        }

        public int ColorBookmark
        {
            set
            {
                colorBookmark = Color.FromArgb(value);
            }
        }

        public bool DrawingOffBorderDisable
        {
            get { return drawingOffLineBorderDisable; }
            set { drawingOffLineBorderDisable = value; }
        }

        public Color ColorSelect
        {
            set
            {
                colorSelect = value;
            }
        }

        public int ColorNull
        {
            get
            {
                int clear = 0;
                // Always returns fully transparent black, regardless of what the setter was given.
                clear = Color.FromArgb(0, 0, 0, 0).ToArgb();
                return clear;
            }

            // Writes colorNull, keeping the RGB of the value with alpha forced to 0.
            set
            {
                Color col = Color.FromArgb(value);
                colorNull = Color.FromArgb(0, col);
            }
        }

        public float Intervallo // difference in pixels from one ECG lead to another
        {
            get
            {
                return intervallo;
            }

            set
            {
                intervallo = value;
            }
        }

        public bool Saturation // saturation
        {
            get
            {
                return saturation;
            }

            set
            {
                saturation = value;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }

            set
            {
                visible = value;
            }
        }

        public static bool Disable
        {
            get
            {
                return disable;
            }

            set
            {
                disable = value;
            }
        }

        /// <summary>
        /// The getter throws if no bitmap has been created yet, because wBitmap starts null.
        /// </summary>
        public static Size BitmapSize
        {
            get
            {
                return new Size((int)wBitmap.Width,
                        (int)wBitmap.Height);
            }

            set
            {
                // "change" is true when the size is unchanged: the existing bitmap is wiped and
                // reused instead of reallocated, so holders of the old reference keep seeing it.
                bool change = false;
                if (wBitmap != null)
                {
                    if (wBitmap.Width == value.Width && wBitmap.Height == value.Height)
                    {
                        change = true;
                    }
                }

                if (change)
                {
                    // azzera il wBitmap
                    wBitmap.FillRectangle(0, 0, (int)wBitmap.Width, (int)wBitmap.Height, Color.Transparent);
                }
                else
                {
                    wBitmap = BitmapFactory.New(value.Width, value.Height);
                }
            }
        }

        public bool FirstLeadPrint // first lead
        {
            get
            {
                return firstLeadPrint;
            }

            set
            {
                firstLeadPrint = value;
            }
        }

        public bool LastLeadPrint // last lead
        {
            get
            {
                return lastLeadPrint;
            }

            set
            {
                lastLeadPrint = value;
            }
        }

        public int ColumnPrint // column shown when printing
        {
            get
            {
                return columnPrint;
            }
        }

        public bool FirstLead // first lead
        {
            get
            {
                return firstLead;
            }

            set
            {
                firstLead = value;
            }
        }

        public bool LastLead // last lead
        {
            get
            {
                return lastLead;
            }

            set
            {
                lastLead = value;
            }
        }

        public int Column // column shown
        {
            get
            {
                return column;
            }
        }

        public int Offset // vertical shift
        {
            get
            {
                return offset;
            }

            set
            {
                offset = value;
            }
        }

        public int OffsetPrint // vertical shift for printing
        {
            get
            {
                return offsetPrint;
            }

            set
            {
                offsetPrint = value;
            }
        }

        public int PointXStart // starting x-coordinate of ECG lead area
        {
            get
            {
                return pointXStart;
            }

            set
            {
                pointXStart = value;
            }
        }

        public int PointXEnd // ending x-coordinate of ECG lead area
        {
            get
            {
                return pointXEnd;
            }

            set
            {
                pointXEnd = value;
            }
        }

        public Size Size
        {
            get { return size; }
        }

        public Size SizePrint
        {
            get { return sizePrint; }
        }

        public int PointXStartPrint // starting x-coordinate of ECG lead for printing
        {
            get
            {
                return pointXStartPrint;
            }

            set
            {
                pointXStartPrint = value;
            }
        }

        public int PointXEndPrint // ending x-coordinate of ECG lead area for printing
        {
            get
            {
                return pointXEndPrint;
            }

            set
            {
                pointXEndPrint = value;
            }
        }

        /// <summary>
        /// Shared by all leads; Erase clears this many pixels ahead of the trace, wrapping to the
        /// band start when it would pass PointXEnd.
        /// </summary>
        public static int RubberWidth = 50; // Width between lines in the ECG areas occupied by an ECG lead (displays a more natural trailing signal running over from one lead to another, replacing the hard stop)

        private Size size = new Size(100, 100);
        private Size sizePrint = new Size(100, 100);
        private static Color colorPlot = Color.Black; // default color for an ECG lead waveform
        private static Color colorNull = Color.Transparent;
        private static Color colorBookmark = Color.OrangeRed; // default color for bookmark
        private static Color colorSelect = Color.FromArgb(80, 80, 80, 80);
        private static Color colorText = Color.White; // default color for text inside of bookmark
        private PointF pPrec = PointF.Empty; // area for a particular column used to track the last ECG lead drawn
        private PointF pNext = PointF.Empty; // position of bookmark
        private float intervallo = 0;
        private float intervalloPrint = 0;
        private bool resetDistance = false; // force the intervallo to be reset
        private bool resetDistancePrint = false;
        private bool drawingOffLineBorderDisable = false; // disables border when drawing offLine
        private bool saturation = false; // ECG lead saturation
        public string Name = string.Empty;
        private static bool disable = false;
        private bool visible = true;
        public List<PointF> aNextPrint = new List<PointF>(); // ECG signal to be printed
        public int aPointerPrint = 0; // index of ECG signal to be printed
        private int _rubberYEnd;
        private int _rubberYStart;
        public double campioniPerPixel = 0; // The number of samples which take place per pixel

        private ImageZone SelectImageZone;

        public struct ImageZone
        {
            public WriteableBitmap ImageSource;
            public WriteableBitmap ImageDestination;
            public Rect Zone;
        }

        private int offset; // The position of an individual band from top to bottom
        private int pointXStart = 0;
        private int pointXEnd = 0;
        private int offsetPrint = 0;
        private int pointXStartPrint = 0;
        private int pointXEndPrint = 0;
        private bool firstLead = false;
        private bool lastLead = false;
        private int column = 0;

        private bool firstLeadPrint = false;
        private bool lastLeadPrint = false;
        private int columnPrint = 0;

        private Point pStartPrec = Point.Empty;

        public Lead()
        {
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="size"></param>
        /// <param name="Offset"></param>
        /// <param name="Column"></param>
        public void Initialize(Size size,
                                int PointXstart,
                                int PointXend,
                                int Offset,
                                int Column,
                                int rubberPixStart,
                                int rubberPixHeight)
        {
            this.size = size;
            pointXStart = PointXstart;
            pointXEnd = PointXend;
            offset = Offset;
            _rubberYStart = rubberPixStart;
            // The value is used as an absolute bottom y, not a height: the erase rectangles use
            // _rubberYEnd - _rubberYStart as their height.
            _rubberYEnd = rubberPixHeight; // Rubber needs to go just a bit past the waveform so it completely isn't erased

            column = Column;
        }

        /// <summary>
        /// InitializePrint
        /// </summary>
        /// <param name="size"></param>
        /// <param name="Offset"></param>
        /// <param name="Column"></param>
        public void InitializePrint(Size size,
                                int PointXstart,
                                int PointXend,
                                int Offset,
                                int Column)
        {
            sizePrint = size;
            pointXStartPrint = PointXstart;
            pointXEndPrint = PointXend;
            offsetPrint = Offset;
            columnPrint = Column;
        }

        /// <summary>
        /// PlotPrint
        /// </summary>
        /// <param name="pPoints"></param>
        /// <param name="isEnd"></param>
        /// <returns></returns>
        private bool PlotPrint(int[] pPoints, bool isEnd)
        {
            bool ret = false;

            if (!visible)
            {
                return ret;
            }

            // Only the first x/y pair is stored; any further values in pPoints are ignored.
            PointF pNew = new PointF(pPoints[0], pPoints[1]);

            aNextPrint.Add(pNew);

            // True only when the x wrapped past the print end and this is the last lead,
            // signalling a full printed page.
            if (isEnd && lastLeadPrint)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Clear
        /// </summary>
        public static void Clear() // The internal WriteableBitmap which contains the ECG waveform, gaps, lead labels, bookmarks, etc. gets completely cleared (wiped clean)
        {
            wBitmap.FillRectangle(0, 0, (int)wBitmap.Width, (int)wBitmap.Height, colorNull.ToArgb()); // Erase all of the waveforms that have been drawn so far on the waveform bitmap
        }

        /// <summary>
        /// Plot
        /// </summary>
        /// <param name="pPoints"></param>
        public void Plot(BitmapContext context, int[] pPoints, bool[] paceMaker)
        {
            if (visible && !disable)
            {
                // A polyline needs at least two points (four ints); shorter runs are skipped along
                // with the pacemaker marker.
                if (pPoints.Count() < 4)
                {
                    return;
                }

                if (DisplayECGsingle.Antialias)
                {
                    context.WriteableBitmap.DrawPolylineAa(pPoints, colorPlot.ToArgb());
                }
                else
                {
                    context.WriteableBitmap.DrawPolyline(pPoints, colorPlot.ToArgb());
                }

                // The marker is a two-pixel-wide vertical line at the first x, from HeightPaceInPx
                // down to twice that height.
                if (firstLead && paceMaker.Any(x=>x==true)) // Only draw once above the first lead
                {
                    int[] paceMakerMarkerPoints = { pPoints[0], DisplayECGsingle.HeightPaceInPx, pPoints[0], DisplayECGsingle.HeightPaceInPx * 2, pPoints[0] + 1, DisplayECGsingle.HeightPaceInPx, pPoints[0] + 1, DisplayECGsingle.HeightPaceInPx * 2 };
                    context.WriteableBitmap.DrawPolyline(paceMakerMarkerPoints, Color.Red.ToArgb());
                }
            }
        }

        /// <summary>
        /// Erase
        /// </summary>
        /// <param name="pPrec"></param>
        /// <returns></returns>
        public Rectangle[] Erase(BitmapContext context, PointF pPrec)
        {
            if (!visible)
            {
                return null;
            }

            if (disable)
            {
                return null;
            }

            Rectangle rArea = Rectangle.Empty;
            Rectangle rArea1 = Rectangle.Empty;
            Int32 BiteNull = 0;

            PointF pFill = new PointF(pPrec.X, pPrec.Y);

            // Inside the band, the clear starts one pixel right of the last drawn x so that last
            // column of trace survives.
            if (pFill.X > pointXStart && pFill.X < pointXEnd)
            {
                pFill.X += 1;
            }

            Int32 wX = (Int32)pFill.X;

            if (wX + RubberWidth > pointXStart)
            {
                // BiteNull is the part of the rubber that fits before the band end; the remainder,
                // RubberWidth - BiteNull, is cleared from pointXStart. Example: end 500, x 480,
                // width 50 gives 20 at the end and 30 at the start.
                if (wX + RubberWidth > pointXEnd)
                {
                    BiteNull = pointXEnd - wX;
                    wX = pointXEnd;
                    if (DisplayECGsingle.Antialias)
                    {
                        // With antialiasing the edge pixel is also cleared, but never past the
                        // last bitmap column.
                        if (wX < wBitmap.Width - 1)
                        {
                            wX += 1;
                        }
                    }
                }
                else
                {
                    wX = wX + RubberWidth;
                }
            }
            else
            {
                wX = wX + RubberWidth;
            }

            if (wX <= 0)
            {
                return null;
            }
            // The extra pixel keeps the rubber just ahead of the next segment's first column.
            ++wX;

            rArea = new Rectangle((Int32)pFill.X,
                                    _rubberYStart,
                                    (Int32)(wX - pFill.X),
                                    _rubberYEnd - _rubberYStart);

            // pulizia
            context.WriteableBitmap.FillRectangle(rArea.X, rArea.Y, rArea.Right, rArea.Bottom, ColorNull);

            if (BiteNull != 0)
            {
                rArea1 = new Rectangle(pointXStart,
                                        _rubberYStart,
                                        RubberWidth - BiteNull,
                                        _rubberYEnd - _rubberYStart);

                if (DisplayECGsingle.Antialias) // avoid that the ECG lead starts drawing over the bookmark
                {
                    rArea1.X -= 1;
                }

                context.WriteableBitmap.FillRectangle(rArea1.X, rArea1.Y, rArea1.Right, rArea1.Bottom, ColorNull);
            }

            // The second rectangle is empty when no wrap happened.
            return new Rectangle[2] { rArea, rArea1 };
        }

        /// <summary>
        /// Start
        /// </summary>
        /// <param name="pPoints">sequenza di Points; == null nessuna sequenza di points (da cancellare)</param>
        public Rectangle[] Start(BitmapContext context, int[] pPoints, bool[] paceMaker)
        {
            // pPoints == null, da paint si deve cancellare l'area di stampa

            if (pPoints == null)
            {
                return null;
            }

            List<int> aNext = new List<int>();
            List<Point> aNew = new List<Point>();

            Rectangle[] rErase = null;

            // la x del pPrec rappresenta dove inizia la prima riga di ogni banda
            if (resetDistance)
            {
                // After Reset the new run starts at the band's left edge and vertical offset, with
                // no carried horizontal shift.
                pPrec = new PointF(pointXStart, offset);
                intervallo = 0;
                resetDistance = false;
            }

            int[] pP = null;

            // aggiungo in testa i valori della X Y precedente
            pP = new int[pPoints.Count() + 2];
            // The previous end point is prepended so the new segment joins the last one drawn; its
            // x is already in bitmap coordinates, so the loop does not add pointXStart to index 0.
            pP[0] = (Int32)pPrec.X;
            pP[1] = (Int32)pPrec.Y;

            // copia i valori x/y nell'array
            for (int i = 2; i < pP.Count(); i++)
            {
                pP[i] = pPoints[i - 2];
            }

            // aggiusta le x/y
            for (int i = 0; i < pP.Count(); i += 2)
            {
                if (i != 0)
                {
                    pP[i] += pointXStart;
                }

                // When the shifted x lands on 0 or passes the band end, intervallo is rebased so
                // this x maps back to pointXStart, and a split index is recorded so no line is
                // drawn across the wrap.
                if ((pP[i] - intervallo) == 0 || (pP[i] - intervallo) > pointXEnd)
                {
                    intervallo = pP[i] - pointXStart; // Prevents the ECG wave from falling after the ECG lead band area
                    pP[i] -= Convert.ToInt32(intervallo); // in caso di reset imposta a 0 destra per la x
                    aNext.Add(i); // put the updated number in the array aNext

                }
                else if (i != 0)
                {
                    pP[i] -= Convert.ToInt32(intervallo); // Values are between the first drawn value and memory error
                }

                if (i != 0)
                {
                    // Index 0's y is already absolute and is left unshifted.
                    pP[i + 1] += offset; // Shift the waveform from N ECG lead band areas to N ECG lead band areas
                }
            }

            // La cancellazione dei valori alla sinistra viene fatta chiamando la funzione da codice
            if (firstLead)
            {
                // Only the first lead erases; its band limits define the rubber for the whole
                // sweep.
                rErase = Erase(context,pPrec);
            }

            int iPrec = 0;
            // The final split at the array length makes the loop draw the last piece after any
            // wrap points.
            aNext.Add(pP.Count());

            for (int i = 0; i < aNext.Count(); i++)
            {
                Int32[] pPoints1 = pP.Skip(iPrec).Take(aNext[i] - iPrec).ToArray();
                Plot(context, pPoints1, paceMaker);
                iPrec += pPoints1.Count();
            }

            // Stored in bitmap coordinates so the next call can prepend it directly.
            pPrec = new PointF(pP[pP.Count() - 2], pP[pP.Count() - 1]);

            return rErase;
        }

        public void StartOffLine(BitmapContext context, int[] pPoints, Dictionary<UInt16, int> bookmark, List<int> paceMaker = null)
        {
            // pPoints == null, da paint si deve cancellare l'area di stampa

            if (pPoints == null)
            {
                return;
            }

            List<int> aNext = new List<int>();
            List<Point> aNew = new List<Point>();

            // la x del pPrec rappresenta dove inizia la prima riga di ogni banda
            if (resetDistance)
            {
                pPrec = new PointF(pointXStart, offset);
                intervallo = 0;
                resetDistance = false;
            }

            // Works on a copy so the caller's array is not shifted in place.
            int[] pP = (int[])pPoints.Clone();

            // aggiusta le x/y
            for (int i = 0; i < pP.Count(); i += 2)
            {
                pP[i] += pointXStart;

                if ((pP[i] - intervallo) == 0 || (pP[i] - intervallo) > pointXEnd)
                {
                    // When the border is disabled the x keeps its offset and is not split, so the
                    // trace may run past pointXEnd.
                    if (!drawingOffLineBorderDisable)
                    {
                        intervallo = pP[i] - pointXStart; // Prevents the ECG wave from falling after the ECG band area
                        pP[i] -= Convert.ToInt32(intervallo); // in caso di reset imposta a 0 destra per la x
                        aNext.Add(i); // put the updated number in the array aNext
                    }
                }
                else
                {
                    pP[i] -= Convert.ToInt32(intervallo); // Values are between the first drawn value and memory error
                }

                pP[i + 1] += offset; // Shift the waveform from N ECG lead band areas to N ECG lead band areas

                // Bookmark values are int indices into pPoints compared against i, so only even
                // indices can match; the first key with that index is used.
                if (bookmark.ContainsValue(i))
                {
                    DrawBookmark(context, new PointF(pP[i], offset - (size.Height / 2)), bookmark.Where(p => p.Value == i).First().Key);
                }
            }


            int iPrec = 0;
            aNext.Add(pP.Count());

            for (int i = 0; i < aNext.Count(); i++)
            {
                Int32[] pPoints1 = pP.Skip(iPrec).Take(aNext[i] - iPrec).ToArray();
                Plot(context, pPoints1, new bool[4] { false, false, false, false});
                iPrec += pPoints1.Count();
            }

            for (int i = 0; i < pP.Count(); i += 2)
            {
                // Pacemaker entries are matched against the x with pointXStart added back, so they
                // are expressed in that shifted coordinate space.
                if (paceMaker != null && paceMaker.Contains((int)(pP[i] + pointXStart - intervallo)))
                {
                    // Column 0 gets twice pointXStart as the horizontal correction; other columns
                    // get it once.
                    int factor = pointXStart * 2;
                    if (column != 0) factor = pointXStart;
                    DrawPaceMaker(context, new PointF(pP[i] + factor - intervallo, (float)(offset - (size.Height / 2) + Utilities.MmXpx(2, DisplayECGsingle.Dpi))), new PointF(pP[i] + factor - intervallo, (float)(offset - (size.Height / 2) + Utilities.MmXpx(4, DisplayECGsingle.Dpi))));
                }
            }

            return;
        }

        /// <summary>
        /// DrawBookmark
        /// </summary>
        /// <param name="pNext"></param>
        public void DrawBookmark(BitmapContext context, PointF pNext, UInt16 countBookmark)
        {
            // draw bookmark
            if (visible && !disable)
            {
                context.WriteableBitmap.FillRectangle((int)pNext.X, (int)pNext.Y, (int)pNext.X + 2, (int)pNext.Y + size.Height, colorBookmark.ToArgb());

                if (firstLead)
                {
                    // The label box, 17 px wide to the left of the bar, is drawn only for the
                    // first lead so the number appears once per column.
                    context.WriteableBitmap.FillRectangle((int)pNext.X - 17, (int)pNext.Y + 15, (int)pNext.X, (int)pNext.Y, colorBookmark.ToArgb());
                    int WidthNumber = 10;

                    // Two-digit numbers start further left so they fit inside the box.
                    if (countBookmark >= 10)
                    {
                        WidthNumber = 14;
                    }
                    // The displayed number is one more than the count passed in; the increment
                    // only changes the local parameter, not the static counter.
                    BitmapFont.DrawString(context, (++countBookmark).ToString(), (int)pNext.X - WidthNumber, (int)pNext.Y + 2, "calibri", 10, colorText);

                }
            }
        }

        public void DrawPaceMaker(BitmapContext context, PointF pNext, PointF pEnd)
        {
            // Draw line to indicate where a pace maker waveform occurred

            if (visible && !disable)
            {
                context.WriteableBitmap.DrawLine((int)pNext.X, (int)pNext.Y, (int)pEnd.X, (int)pEnd.Y, colorBookmark.ToArgb());
            }
        }

        /// <summary>
        /// StartPrint
        /// </summary>
        /// <param name="pPoints"></param>
        /// <returns></returns>
        public bool StartPrint(int[] pPoints)
        {
            bool ret = false;

            // pPoints == null, da paint si deve cancellare l'area di stampa

            if (pPoints == null)
            {
                return false;
            }

            if (pPoints.Count() == 0)
            {
                return ret;
            }

            bool reset = false;

            // The first point after ResetPrint sets the shift so printing starts at
            // pointXStartPrint.
            if (resetDistancePrint)
            {
                intervalloPrint = pPoints[0] - pointXStartPrint;
                resetDistancePrint = false;
            }

            if (pPoints[0] - intervalloPrint > pointXEndPrint)
            {
                intervalloPrint = pPoints[0] - pointXStartPrint;
                reset = true;
            }

            // The caller's array is changed in place.
            pPoints[0] -= Convert.ToInt32(intervalloPrint);

            pPoints[1] += offsetPrint;

            ret = PlotPrint(pPoints, reset);

            return ret;
        }

        /// <summary>
        /// ClearImageZone
        /// </summary>
        public void ClearImageZone()
        {
            pStartPrec = Point.Empty;
            SelectImageZone = new ImageZone() { Zone = Rect.Empty };
        }


        /// <summary>
        /// IsSelectedZone
        /// </summary>
        public bool IsSelectedZone()
        {
            if (SelectImageZone.Zone != Rect.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ClearZone
        /// </summary>
        public void ClearZone()
        {
            if (SelectImageZone.Zone != Rect.Empty)
            {
                // Opened ReadOnly but written via Blit; AddDirtyRect marks the area so WPF redraws
                // it.
                using (var context = WallPaper.wBitmap.GetBitmapContext(ReadWriteMode.ReadOnly))
                {
                    // clear previous rect
                    context.WriteableBitmap.Blit(SelectImageZone.Zone, SelectImageZone.ImageSource, SelectImageZone.Zone);
                    context.WriteableBitmap.AddDirtyRect(new Int32Rect((int)SelectImageZone.Zone.Left,
                                                                            (int)SelectImageZone.Zone.Top,
                                                                            (int)SelectImageZone.Zone.Width,
                                                                            (int)SelectImageZone.Zone.Height));
                }
                SelectImageZone.Zone = Rect.Empty;
            }
        }

        /// <summary>
        /// SelectZone
        /// </summary>
        /// <param name="pStart"></param>
        /// <param name="pEnd"></param>
        public void SelectZone(PointF pStart, PointF pEnd)
        {
            bool clear = false;

            // A start left of the band moves both ends right by the same amount, keeping the
            // selection width.
            if (pStart.X < pointXStart)
            {
                float v = pointXStart - pStart.X;
                pStart.X += v;
                pEnd.X += v;

            }

            if (pStart.X > pointXEnd)
            {
                pStart.X = pointXEnd;
            }

            if (pEnd.X > pointXEnd)
            {
                pEnd.X = pointXEnd;
            }

            // An empty or inverted range only removes the old highlight.
            if (pStart.X >= pEnd.X)
            {
                clear = true;
            }

            if (SelectImageZone.Zone == Rect.Empty)
            {
                // The snapshot is taken only when nothing is selected, so the highlight is never
                // captured into it.
                SelectImageZone.ImageSource = WallPaper.wBitmap.Clone();
            }

            using (var context = WallPaper.wBitmap.GetBitmapContext(ReadWriteMode.ReadOnly))
            {
                if (SelectImageZone.Zone != Rect.Empty)
                {
                    // clear previous rect
                    context.WriteableBitmap.Blit(SelectImageZone.Zone, SelectImageZone.ImageSource, SelectImageZone.Zone);
                    context.WriteableBitmap.AddDirtyRect(new Int32Rect((int)SelectImageZone.Zone.Left,
                                                                            (int)SelectImageZone.Zone.Top,
                                                                            (int)SelectImageZone.Zone.Width,
                                                                            (int)SelectImageZone.Zone.Height));

                    SelectImageZone.Zone = Rect.Empty;
                }

                if (clear)
                {
                    return;
                }

                // pEnd.Y is used as the height, not as a bottom coordinate.
                var rect = new Rect(pStart.X, pStart.Y, pEnd.X - pStart.X, pEnd.Y);
                // Right - 1 keeps the blend inside the zone width recorded below.
                context.WriteableBitmap.FillRectangleBlend((int)rect.Left, (int)rect.Top, (int)rect.Right - 1, (int)rect.Bottom, colorSelect);

                SelectImageZone.Zone = rect;

                context.WriteableBitmap.AddDirtyRect(new Int32Rect((int)SelectImageZone.Zone.Left,
                                (int)SelectImageZone.Zone.Top,
                                (int)SelectImageZone.Zone.Width,
                                (int)SelectImageZone.Zone.Height));
            }
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <param name="all"></param>
        public void Reset(bool all, bool DrawingOffBorderDisable)
        {
            // Static, so resetting any lead zeroes the bookmark count for all leads.
            countBookmark = 0;
            pPrec = new PointF(PointXStart, offset);
            pNext = new PointF(PointXStart, offset);
            intervallo = 0;
            // Makes the next Start or StartOffLine rebase pPrec and intervallo to the band origin.
            resetDistance = true;
            drawingOffLineBorderDisable = DrawingOffBorderDisable;

            // When "all" is false, the first and last lead roles survive the reset.
            if (all)
            {
                firstLead = false;
                lastLead = false;
            }
        }

        /// <summary>
        /// ResetPrint
        /// </summary>
        public void ResetPrint()
        {
            intervalloPrint = 0;
            resetDistancePrint = true;
            // Drops collected print points so a new print pass starts empty.
            aNextPrint.Clear();
            aPointerPrint = 0;
        }
    }
}
