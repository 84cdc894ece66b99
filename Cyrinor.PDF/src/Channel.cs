/*
 * Draws one signal channel either on the pages of a PdfFixedDocument or on a
 * System.Drawing.Graphics surface. The channel is drawn as a trace with its name, a calibration
 * pulse, an "HR ... bpm" label and start and end times. Public methods take object parameters and
 * pick the PDF or GDI+ overload by testing for PdfFixedDocument or PdfPage; anything else is cast
 * to the GDI+ types. InitializePdf must run first to set the horizontal span and baseline offset
 * that every drawing method reads, and ResetPdf makes StartDrawLines restart its horizontal origin
 * at the next batch's first point. StartDrawLines shifts the caller's points in place, splits them
 * where they overrun the span and draws each piece with its labels; StartDrawVector draws a small
 * axis cross with 1mV ticks and the given points shifted onto it.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace Cyrinor.PDF
{
    internal class Channel
    {
        /// <summary>
        /// Static, so a value assigned through ColorPlot applies to every Channel instance at once.
        /// </summary>
        private static System.Drawing.Color colorPlot = System.Drawing.Color.Black;
        private static System.Drawing.Color colorNull = System.Drawing.Color.Transparent;
        /// <summary>
        /// Built once at type initialization from the initial black colorPlot; assigning ColorPlot
        /// later leaves this value unchanged.
        /// </summary>
        private static PdfRgbColor xColorPlot = new PdfRgbColor(colorPlot.R, colorPlot.G, colorPlot.B);
        public int ColorPlot
        {
            // Takes a packed ARGB integer as Color.FromArgb(int) does, with alpha in the top byte,
            // so 0x00FF0000 yields a fully transparent red.
            set { colorPlot = System.Drawing.Color.FromArgb(value); }
        }

        /// <summary>
        /// Right edge of the span; StartDrawLines starts a new segment when a point lies more than
        /// (end - start) past the current origin.
        /// </summary>
        public float PointXEndPdf
        {
            get { return pointXEndPdf; }
        }

        public float PointXStartPdf
        {
            get { return pointXStartPdf; }
        }
        /// <summary>
        /// True by default; StartDrawLines also forces it on when given an empty point array, so
        /// SetChannelName then draws the "|" marker.
        /// </summary>
        private bool DrawLeadMarker = true;

        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        #region PdfPrivate Parametr
        /// <summary>
        /// Vertical baseline: added to every Y in StartDrawLines and used as the reference height
        /// for labels and the calibration pulse.
        /// </summary>
        private float offsetPdf;
        private float pointXStartPdf;
        private float pointXEndPdf;
        /// <summary>
        /// Set to the baseline start by ResetPdf and to the last shifted point at the end of
        /// StartDrawLines.
        /// </summary>
        private System.Drawing.PointF pPrecPdf;
        private System.Drawing.PointF pNextPdf = new System.Drawing.PointF(0, 0);
        /// <summary>
        /// X value subtracted, truncated to an integer, from incoming points so each segment starts
        /// at pointXStartPdf; replaced whenever a point begins a new segment.
        /// </summary>
        private float intervalloPdf;
        /// <summary>
        /// Set by ResetPdf; makes the next StartDrawLines take its first point's X as origin
        /// without counting that point as a cut.
        /// </summary>
        private bool resetDistancePdf;
        private bool DrawCalibrationMark;
        private System.Drawing.SizeF Leadsize;
        private string name;
        private Int32 _pagenumber;
        #endregion



        /// <summary>
        /// For PDF output, index of the first page that StartDrawLines and StartDrawVector draw on;
        /// for Graphics output, which segment of the split points StartDrawLines draws.
        /// </summary>
        public int Page
        {
            get { return _pagenumber; }
            set { _pagenumber = value; }
        }

        public bool CalibrationMark
        {
            get { return DrawCalibrationMark; }
            set { DrawCalibrationMark = value; }
        }

        public bool LeadMark
        {
            get { return DrawLeadMarker; }
            set { DrawLeadMarker = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Must be called before any drawing: stores the span from PointXstart to PointXend and the
        /// vertical Offset that all positions derive from. It does not reset segment state;
        /// ResetPdf does that.
        /// </summary>
        public void InitializePdf(System.Drawing.SizeF size, float PointXstart, float PointXend, float Offset)
        {
            Leadsize = size;
            pointXStartPdf = PointXstart;
            pointXEndPdf = PointXend;
            offsetPdf = Offset;
        }

        /// <summary>
        /// Puts the previous point at the left end of the baseline and sets resetDistancePdf so the
        /// next StartDrawLines restarts its origin at its first incoming point.
        /// </summary>
        public void ResetPdf()
        {
            pPrecPdf = new System.Drawing.PointF(pointXStartPdf, offsetPdf);
            pNextPdf = new System.Drawing.PointF(pointXStartPdf, offsetPdf);
            intervalloPdf = 0;
            resetDistancePdf = true;
        }

        /// <summary>
        /// Routes to the PDF overload when page is a PdfPage; any other object is cast to Graphics
        /// and pen to System.Drawing.Pen, so a mismatched pair throws InvalidCastException.
        /// </summary>
        public void Plot(object page, System.Drawing.PointF[] pPoints, object pen)
        {
            if (page is PdfPage)
            {
                Plot((PdfPage)page, pPoints, (PdfPen)pen);
                return;
            }
            Plot((System.Drawing.Graphics)page, pPoints, (System.Drawing.Pen)pen);
        }
        private void Plot(PdfPage page, System.Drawing.PointF[] pPoints, PdfPen pen)
        {
            // Arrays with fewer than four points draw nothing, which is why StartDrawVector pads
            // each two-point line to four by repeating both ends.
            if (pPoints.Count() < 4)
                return;
            PdfPath path = new PdfPath();
            path.StartSubpath(pPoints[0].X, pPoints[0].Y);
            // The loop also adds a line to the first point, giving a zero-length first segment
            // before the real polyline.
            foreach (var x in pPoints)
                path.AddLineTo(x.X, x.Y);
            page.Graphics.DrawPath(pen, path);
        }

        /// <summary>
        /// Dispatches on PdfFixedDocument; otherwise document must be a Graphics and both fonts
        /// System.Drawing.Font.
        /// </summary>
        public void StartDrawVector(object document, System.Drawing.PointF[] pPoints, System.Drawing.RectangleF canvasSize, string labelAxys,
            float Pixelmm, double gainPixel, object font, object smallFont)
        {
            if (document is PdfFixedDocument)
            {
                StartDrawVector((PdfFixedDocument)document, pPoints, canvasSize, labelAxys, Pixelmm, gainPixel, (PdfFont)font, (PdfFont)smallFont);
                return;
            }
            StartDrawVector((System.Drawing.Graphics)document, pPoints, canvasSize, labelAxys, Pixelmm, gainPixel, (System.Drawing.Font)font, (System.Drawing.Font)smallFont);
        }

        /// <summary>
        /// Draws an axis cross with two text labels and a 1mV tick on each axis, then the caller's
        /// points translated so their (0,0) lands on the cross origin.
        /// </summary>
        private void StartDrawVector(System.Drawing.Graphics document, System.Drawing.PointF[] pPoints, System.Drawing.RectangleF canvasSize, string labelAxys,
            float Pixelmm, double gainPixel, System.Drawing.Font font, System.Drawing.Font smallFont)
        {
            if (pPoints == null)
                return;
            Pen pPen = new System.Drawing.Pen(System.Drawing.Color.Black, 0.5f);
            pPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Flat);
            Pen pButton = new System.Drawing.Pen(System.Drawing.Color.Black, 0.4f);
            pPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Flat);
            // pmm is five Pixelmm units, the grid step used for every offset below.
            float pmm = Pixelmm * 5;
            float x1 = pointXStartPdf;
            // Snaps the span start down to a multiple of pmm, subtracts the canvas X, then moves
            // ten steps right; e.g. start 23, pmm 5 and canvas X 0 give 20, so x1 = 70 and x2 =
            // 110.
            x1 -= x1 % pmm + canvasSize.X;
            x1 += pmm * 10;
            float x2 = x1 + pmm * 8;
            // The cross spans eight steps each way, with origin (x11, y11) one step right of x1
            // and seven steps down from y1.
            float y1 = canvasSize.Y + pmm + offsetPdf;
            float y2 = y1 + pmm * 8;
            float x11 = x1 + pmm;
            float y11 = y1 + pmm * 7;
            // Shifts the caller's array in place, so an array passed twice is shifted twice.
            for (int i = 0; i < pPoints.Length; i++)
            {
                pPoints[i].X += x11;
                pPoints[i].Y += y11;
            }
            // Each line repeats both endpoints to reach the four points Plot requires.
            PointF[] pBase = new PointF[4];
            pBase[0] = new PointF(x1, y11);
            pBase[1] = new PointF(x1, y11);
            pBase[2] = new PointF(x2, y11);
            pBase[3] = new PointF(x2, y11);
            Plot(document, pBase, pButton);
            pBase[0] = new PointF(x11, y1);
            pBase[1] = new PointF(x11, y1);
            pBase[2] = new PointF(x11, y2);
            pBase[3] = new PointF(x11, y2);
            Plot(document, pBase, pButton);

            // labelAxys must contain at least one '|', else labels[1] throws
            // IndexOutOfRangeException; the first part goes at (x2, y2) and the second at (x1,
            // y1).
            string[] labels = labelAxys.Split(new char[1] { '|' });
            Brush bButton = Brushes.Black;

            document.DrawString(labels[0], smallFont, bButton, new PointF(x2, y2));
            document.DrawString(labels[1], smallFont, bButton, new PointF(x1, y1));

            // Vertical tick one pmm tall, centred on the horizontal axis gainPixel right of the
            // origin, labelled 1mV beneath it.
            pBase[0] = new PointF(x11 + (float)gainPixel, y11 - pmm / 2);
            pBase[1] = new PointF(x11 + (float)gainPixel, y11 - pmm / 2);
            pBase[2] = new PointF(x11 + (float)gainPixel, pBase[0].Y + pmm);
            pBase[3] = new PointF(x11 + (float)gainPixel, pBase[0].Y + pmm);
            Plot(document, pBase, pButton);
            document.DrawString("1mV", smallFont, bButton, new PointF(x11 + (float)gainPixel, pBase[0].Y + pmm));

            // Horizontal tick one pmm wide, centred on the vertical axis gainPixel above the
            // origin (smaller Y), labelled 1mV one step to its left.
            pBase[0] = new PointF(x11 - pmm / 2, y11 - (float)gainPixel);
            pBase[1] = new PointF(x11 - pmm / 2, y11 - (float)gainPixel);
            pBase[2] = new PointF(pBase[0].X + pmm, y11 - (float)gainPixel);
            pBase[3] = new PointF(pBase[0].X + pmm, y11 - (float)gainPixel);
            Plot(document, pBase, pButton);
            document.DrawString("1mV", smallFont, bButton, new PointF(pBase[0].X - pmm, y11 - (float)gainPixel));
            // Drawn last, over the cross; with fewer than four points the trace is skipped.
            Plot(document, pPoints, pPen);
        }
        /// <summary>
        /// Same layout as the Graphics overload, but every element goes to Pages[_pagenumber] and
        /// each label is placed in a 10 by 10 rectangle at the same anchor point.
        /// </summary>
        private void StartDrawVector(PdfFixedDocument document, System.Drawing.PointF[] pPoints, System.Drawing.RectangleF canvasSize, string labelAxys,
            float Pixelmm, double gainPixel, PdfFont font, PdfFont smallFont)
        {
            if (pPoints == null)
                return;
            // Trace pen 0.5 wide and axis pen 0.4 wide, both with round caps and joins.
            PdfPen pPen = new PdfPen(PdfRgbColor.Black, 0.5);
            pPen.LineCap = PdfLineCap.Round;
            pPen.LineJoin = PdfLineJoin.Round;
            PdfPen pButton = new PdfPen(PdfRgbColor.Black, 0.4);
            pButton.LineCap = PdfLineCap.Round;
            pButton.LineJoin = PdfLineJoin.Round;
            float pmm = Pixelmm * 5;
            float x1 = pointXStartPdf;
            x1 -= x1 % pmm + canvasSize.X;
            x1 += pmm * 10;
            float x2 = x1 + pmm * 8;
            float y1 = canvasSize.Y + pmm + offsetPdf;
            float y2 = y1 + pmm * 8;
            float x11 = x1 + pmm;
            float y11 = y1 + pmm * 7;
            for (int i = 0; i < pPoints.Length; i++)
            {
                pPoints[i].X += x11;
                pPoints[i].Y += y11;
            }
            PointF[] pBase = new PointF[4];
            pBase[0] = new PointF(x1, y11);
            pBase[1] = new PointF(x1, y11);
            pBase[2] = new PointF(x2, y11);
            pBase[3] = new PointF(x2, y11);
            Plot(document.Pages[_pagenumber], pBase, pButton);
            pBase[0] = new PointF(x11, y1);
            pBase[1] = new PointF(x11, y1);
            pBase[2] = new PointF(x11, y2);
            pBase[3] = new PointF(x11, y2);
            Plot(document.Pages[_pagenumber], pBase, pButton);

            string[] labels = labelAxys.Split(new char[1] { '|' });
            PdfBrush bButton = new PdfBrush(PdfRgbColor.Black);

            document.Pages[_pagenumber].Graphics.DrawString(labels[0], smallFont, bButton, new PdfVisualRectangle(x2, y2, 10, 10));
            document.Pages[_pagenumber].Graphics.DrawString(labels[1], smallFont, bButton, new PdfVisualRectangle(x1, y1, 10, 10));

            pBase[0] = new PointF(x11 + (float)gainPixel, y11 - pmm / 2);
            pBase[1] = new PointF(x11 + (float)gainPixel, y11 - pmm / 2);
            pBase[2] = new PointF(x11 + (float)gainPixel, pBase[0].Y + pmm);
            pBase[3] = new PointF(x11 + (float)gainPixel, pBase[0].Y + pmm);
            Plot(document.Pages[_pagenumber], pBase, pButton);
            document.Pages[_pagenumber].Graphics.DrawString("1mV", smallFont, bButton, new PdfVisualRectangle(x11 + (float)gainPixel, pBase[0].Y + pmm, 10, 10));

            pBase[0] = new PointF(x11 - pmm / 2, y11 - (float)gainPixel);
            pBase[1] = new PointF(x11 - pmm / 2, y11 - (float)gainPixel);
            pBase[2] = new PointF(pBase[0].X + pmm, y11 - (float)gainPixel);
            pBase[3] = new PointF(pBase[0].X + pmm, y11 - (float)gainPixel);
            Plot(document.Pages[_pagenumber], pBase, pButton);
            document.Pages[_pagenumber].Graphics.DrawString("1mV", smallFont, bButton, new PdfVisualRectangle(pBase[0].X - pmm, y11 - (float)gainPixel, 10, 10));
            Plot(document.Pages[_pagenumber], pPoints, pPen);
        }

        /// <summary>
        /// Casting to object binds the call to the public overload, which re-tests the type at run
        /// time.
        /// </summary>
        private void StartDrawLines(System.Drawing.Graphics graphics, System.Drawing.PointF[] pPoints, Int32 measureHr, DateTime? dateTimeStart, DateTime? dateTimeEnd, float Pixelmm, double gainPixel, System.Drawing.Font font, System.Drawing.Font smallFont)
        {
            StartDrawLines((object)graphics, pPoints, measureHr, dateTimeStart, dateTimeEnd, Pixelmm, gainPixel, font, smallFont);
        }
        private void StartDrawLines(PdfFixedDocument document, System.Drawing.PointF[] pPoints, Int32 measureHr, DateTime? dateTimeStart, DateTime? dateTimeEnd, float Pixelmm, double gainPixel, PdfFont font, PdfFont smallFont)
        {
            StartDrawLines((object)document, pPoints, measureHr, dateTimeStart, dateTimeEnd, Pixelmm, gainPixel, font, smallFont);
        }

        /// <summary>
        /// Shifts pPoints in place onto the channel span and cuts them into segments where a point
        /// runs past the span width from the current origin. Each segment is drawn with name,
        /// calibration mark, HR and times. For a PdfFixedDocument every segment gets its own page
        /// starting at Pages[Page]; for Graphics only segment number Page is drawn.
        /// </summary>
        public void StartDrawLines(object pdfORgraphics, System.Drawing.PointF[] pPoints, Int32 measureHr, DateTime? dateTimeStart, DateTime? dateTimeEnd, float Pixelmm, double gainPixel, object font, object smallFont)
        {
            if (pPoints == null)
                return;
            object pPen = null;
            if (pdfORgraphics is PdfFixedDocument)
            {
                // The PDF pen is 0.4 wide; the Graphics pen below is 3.25 wide; both are
                // round-capped and round-joined.
                pPen = new PdfPen(PdfRgbColor.Black, 0.4);
               ((PdfPen)pPen).LineCap = PdfLineCap.Round;
                ((PdfPen)pPen).LineJoin = PdfLineJoin.Round;
            }
            else
            {
                pPen = new System.Drawing.Pen(System.Drawing.Color.Black, 3.25f);
                ((System.Drawing.Pen)pPen).SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
                ((System.Drawing.Pen)pPen).LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }
            
            // An empty batch draws no trace: it turns the lead marker on and, for PDF only, writes
            // the name and calibration mark on Pages[_pagenumber]; Graphics output gets nothing.
            if (pPoints.GetLength(0) == 0)
            {
                LeadMark = true;
                if (pdfORgraphics is PdfFixedDocument)
                {
                    SetChannelName(((PdfFixedDocument)pdfORgraphics).Pages[_pagenumber], Pixelmm, font);
                    SetCalibrationMark(((PdfFixedDocument)pdfORgraphics).Pages[_pagenumber], (PdfPen)pPen, gainPixel, Pixelmm);
                }
                return;
            }
            List<int> cutIndex = new List<int>();
            bool next = false;
            // After ResetPdf the first point's X becomes the origin, and next keeps that first
            // point from being recorded as a cut.
            if (resetDistancePdf)
            {
                pPrecPdf = new PointF(pointXStartPdf, offsetPdf);
                intervalloPdf = pPoints[0].X;
                resetDistancePdf = false;
                next = true;
            }

            int count = pPoints.Count();
            for (int i = 0; i < count; i++)
            {
                // A point starts a new segment when it lies exactly at the origin or more than
                // (end - start) past it, and becomes the new origin. Example: width 200, origin 0
                // and X values 0, 100, 200, 250, 300 give shifted X 0, 100, 200, 0, 50 (plus
                // start) and one cut at index 3.
                if ((pPoints[i].X - intervalloPdf) == 0 || (pPoints[i].X - intervalloPdf) > (pointXEndPdf - pointXStartPdf))
                {
                    intervalloPdf = pPoints[i].X;
                    // Subtracts the origin truncated to int, so a fractional origin such as 100.7
                    // leaves 0.7 on that point.
                    pPoints[i].X -= (int)intervalloPdf;
                    if (next)
                        next = false;
                    else
                        cutIndex.Add(i);
                }
                else
                    pPoints[i].X -= (int)intervalloPdf;
                pPoints[i].X += pointXStartPdf;
                pPoints[i].Y += offsetPdf;
            }
            int sect = 0;
            // Appending the total count closes the last segment, so cutIndex ends up with one more
            // entry than there were cuts.
            cutIndex.Add(count);

            int startCnt = 0;
            int endCnt = 0;
            // PDF output draws every segment. Graphics output draws only segment Page, starting at
            // the previous cut: cutIndex [3, 5] with Page 1 draws indices 3 and 4. Page must be
            // below cutIndex.Count.
            if (pdfORgraphics is PdfFixedDocument)
                endCnt = cutIndex.Count();
            else
            {
                if (Page != 0)
                    sect = cutIndex[Page - 1];
                startCnt =Page ;
                endCnt = Page + 1;
            }
            for (int x = startCnt; x < endCnt; x++)
            {
                object _graphics = null;
                // Segment x of a PDF goes to page Page + x, so the document must already have that
                // many pages.
                if (pdfORgraphics is PdfFixedDocument)
                    _graphics = ((PdfFixedDocument)pdfORgraphics).Pages[Page + x];
                else
                    _graphics = pdfORgraphics;
                // sect marks where the previous segment ended; a segment under four points draws
                // no line but still gets its labels.
                PointF[] values = pPoints.Skip(sect).Take(cutIndex[x] - sect).ToArray();
                Plot(_graphics, values, pPen);
                SetChannelName(_graphics, Pixelmm, font);
                SetCalibrationMark(_graphics, pPen, gainPixel, Pixelmm);
                SetHeartRate(_graphics, Pixelmm, smallFont, measureHr);
                SetTime(_graphics, Pixelmm, smallFont, dateTimeStart);
                SetTimeEnd(_graphics, Pixelmm, smallFont, dateTimeEnd);
                sect += values.Count();
            }
            // Remembers the last shifted point for the next batch.
            pPrecPdf = new PointF(pPoints[count - 1].X, pPoints[count - 1].Y);
        }

        private void SetChannelName(object page, float onePixelToMm, object streamFont)
        {
            if (page is PdfPage)
            {
                SetChannelName((PdfPage)page, onePixelToMm, (PdfFont)streamFont);
                return;
            }
            SetChannelName((System.Drawing.Graphics)page, onePixelToMm, (System.Drawing.Font)streamFont);
        }
        /// <summary>
        /// When LeadMark is set, draws "|" at the span start, raised a further quarter font size.
        /// Name goes 1.5 font sizes to the right. Both sit two pmm above the baseline, with pmm
        /// rounded to a whole number.
        /// </summary>
        private void SetChannelName(PdfPage page, float onePixelToMm, PdfFont streamFont)
        {
            PdfBrush rFont = new PdfBrush(PdfRgbColor.Black);
            int pmm = (int)Math.Round(onePixelToMm * 5);
            //SetLead Channel
            if (LeadMark)
            {
                string leadChar = "|";
                page.Graphics.DrawString(leadChar, streamFont, rFont, pointXStartPdf, offsetPdf - 2 * pmm - (float)((float)streamFont.Size / 4));
            }
            //Set Name Channel
            page.Graphics.DrawString(Name, streamFont, rFont, pointXStartPdf + (float)(1.5 * streamFont.Size), offsetPdf - 2 * pmm);
        }

        /// <summary>
        /// Dispatches like Plot: a PdfPage selects the PDF overload, anything else is cast to the
        /// GDI+ types.
        /// </summary>
        public void SetCalibrationMark(object page, object pen, double gain, float onePixelToMm)
        {
            if (page is PdfPage)
            {
                SetCalibrationMark((PdfPage)page, (PdfPen)pen, gain, onePixelToMm);
                return;
            }
            SetCalibrationMark((System.Drawing.Graphics)page, (System.Drawing.Pen)pen, gain, onePixelToMm);
        }
        /// <summary>
        /// Does nothing unless CalibrationMark is set. Draws a rectangular pulse: 1 unit flat, up
        /// by gain, 3 units across, down, 1 unit flat. Example: onePixelToMm 4, start 40, offset
        /// 100 and gain 40 give (20,100) (24,100) (24,60) (36,60) (36,100) (40,100), ending at the
        /// span start.
        /// </summary>
        private void SetCalibrationMark(PdfPage page, PdfPen pen, double gain, float onePixelToMm)
        {
            if (!CalibrationMark)
                return;
            PdfPoint[] points = new PdfPoint[6];
            int pmm = (int)Math.Round(onePixelToMm * 5);
            points[0] = new PdfPoint(pointXStartPdf - pmm, offsetPdf);
            points[1] = new PdfPoint(points[0].X + 1 * onePixelToMm, points[0].Y);
            points[2] = new PdfPoint(points[1].X, points[1].Y - (float)gain);
            points[3] = new PdfPoint(points[2].X + 3 * onePixelToMm, points[2].Y);
            points[4] = new PdfPoint(points[3].X, points[3].Y + (float)gain);
            points[5] = new PdfPoint(points[4].X + 1 * onePixelToMm, points[4].Y);
            PdfPath path = new PdfPath();
            path.StartSubpath(points[0].X, points[0].Y);
            path.AddPolyLineTo(points);
            page.Graphics.DrawPath(pen, path);
        }
        
        public void SetTimeEnd(object page, float onePixelToMm, object streamFont, DateTime? timeRelative)
        {
            if (page is PdfPage)
            {
                SetTimeEnd((PdfPage)page, onePixelToMm, (PdfFont)streamFont, timeRelative);
                return;
            }
            SetTimeEnd((System.Drawing.Graphics)page, onePixelToMm, (System.Drawing.Font)streamFont, timeRelative);
        }

        public void SetTime(object page, float onePixelToMm, object streamFont, DateTime? timeRelative)
        {
            if (page is PdfPage)
            {
                SetTime((PdfPage)page, onePixelToMm, (PdfFont)streamFont, timeRelative);
                return;
            }
            SetTime((System.Drawing.Graphics)page, onePixelToMm, (System.Drawing.Font)streamFont, timeRelative);
        }

        /// <summary>
        /// Nothing is drawn for null; prints only minutes and seconds (mm:ss, invariant culture)
        /// 3.5 font sizes left of the span end, one pmm above the baseline.
        /// </summary>
        private void SetTimeEnd(PdfPage page, float onePixelToMm, PdfFont streamFont, DateTime? timeRelative)
        {
            if (!timeRelative.HasValue)
                return;
            PdfBrush rFont = new PdfBrush(PdfRgbColor.Black);
            int pmm = (int)Math.Round(onePixelToMm * 5);
            page.Graphics.DrawString(timeRelative.Value.ToString("mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                streamFont, rFont, pointXEndPdf - (float)(3.5 * streamFont.Size), offsetPdf - pmm);
        }
        /// <summary>
        /// Same format as SetTimeEnd, placed 3.5 font sizes right of the span start.
        /// </summary>
        private void SetTime(PdfPage page, float onePixelToMm, PdfFont streamFont, DateTime? timeRelative)
        {
            if (!timeRelative.HasValue)
                return;
            PdfBrush rFont = new PdfBrush(PdfRgbColor.Black);
            int pmm = (int)Math.Round(onePixelToMm * 5);
            page.Graphics.DrawString(timeRelative.Value.ToString("mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                streamFont, rFont, pointXStartPdf + (float)(3.5 * streamFont.Size), offsetPdf - pmm);
        }

        public void SetHeartRate(object page, float onePixelToMm, object streamFont, Int32 measureHR)
        {
            if (page is PdfPage)
            {
                SetHeartRate((PdfPage)page, onePixelToMm, (PdfFont)streamFont, measureHR);
                return;
            }
            SetHeartRate((System.Drawing.Graphics)page, onePixelToMm, (System.Drawing.Font)streamFont, measureHR);
        }
        /// <summary>
        /// A zero reading is skipped; otherwise "HR n bpm" goes seven font sizes right of the span
        /// start, one pmm above the baseline, on the same line as the times.
        /// </summary>
        private void SetHeartRate(PdfPage page, float onePixelToMm, PdfFont streamFont, Int32 measureHR)
        {
            if (measureHR == 0)
                return;
            PdfBrush rFont = new PdfBrush(PdfRgbColor.Black);
            int pmm = (int)Math.Round(onePixelToMm * 5);
            page.Graphics.DrawString(String.Format("HR {0} bpm", measureHR.ToString()), streamFont, rFont, pointXStartPdf + (float)(7 * streamFont.Size), offsetPdf - pmm);
        }

        private void SetTime(System.Drawing.Graphics graphics, float onePixelToMm, System.Drawing.Font streamFont, DateTime? timeRelative)
        {
            if (!timeRelative.HasValue)
                return;
            System.Drawing.Brush rFont = System.Drawing.Brushes.Black;
            int pmm = (int)Math.Round(onePixelToMm * 5);
            graphics.DrawString(timeRelative.Value.ToString("mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                streamFont, rFont, pointXStartPdf + (float)(3.5 * streamFont.Size), offsetPdf - pmm);
        }
        /// <summary>
        /// Unlike the PDF overload, the end time here is placed 3.5 font sizes to the right of the
        /// span end.
        /// </summary>
        private void SetTimeEnd(System.Drawing.Graphics graphics, float onePixelToMm, System.Drawing.Font streamFont, DateTime? timeRelative)
        {
            if (!timeRelative.HasValue)
                return;
            System.Drawing.Brush rFont = System.Drawing.Brushes.Black;
            int pmm = (int)Math.Round(onePixelToMm * 5);
            graphics.DrawString(timeRelative.Value.ToString("mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                streamFont, rFont, pointXEndPdf + (float)(3.5 * streamFont.Size), offsetPdf - pmm);
        }

        private void SetHeartRate(System.Drawing.Graphics graphics, float onePixelToMm, System.Drawing.Font streamFont, Int32 measureHR)
        {
            if (measureHR == 0)
                return;
            System.Drawing.Brush rFont = System.Drawing.Brushes.Black;
            int pmm = (int)Math.Round(onePixelToMm * 5);
            graphics.DrawString(String.Format("HR {0} bpm", measureHR.ToString()), streamFont, rFont, pointXStartPdf + streamFont.Size * 7, offsetPdf - pmm);
        }

        /// <summary>
        /// Needs at least four points, like the PDF overload; DrawLines connects them in order.
        /// </summary>
        private void Plot(System.Drawing.Graphics graphics, System.Drawing.PointF[] pPoints, System.Drawing.Pen pen)
        {
            if (pPoints.Count() < 4)
                return;
            graphics.DrawLines(pen, pPoints.ToArray());
        }
        /// <summary>
        /// The lead marker is nudged left and up by fractions of font size times onePixelToMm, and
        /// the name sits 5.5 font sizes right of the start, against 1.5 in the PDF layout.
        /// </summary>
        private void SetChannelName(System.Drawing.Graphics graphics, float onePixelToMm, System.Drawing.Font font)
        {
            System.Drawing.SolidBrush rFont = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            int pmm = (int)Math.Round(onePixelToMm * 5);
            //SetLead Channel
            if (LeadMark)
            {
                string leadChar = "|";
                graphics.DrawString(leadChar, font, rFont, pointXStartPdf - ((float)font.Size * onePixelToMm / 10), offsetPdf - 2 * pmm - ((float)font.Size * onePixelToMm / 8));
            }
            //Set Name Channel
            graphics.DrawString(Name, font, rFont, pointXStartPdf + (float)(5.5 * font.Size), offsetPdf - 2 * pmm);
        }

        /// <summary>
        /// Same six-point pulse as the PDF overload, drawn with DrawLines; Flush asks GDI+ to carry
        /// out pending drawing operations.
        /// </summary>
        private void SetCalibrationMark(System.Drawing.Graphics graphics, System.Drawing.Pen pen, double gain, float onePixelToMm)
        {
            if (!CalibrationMark)
                return;
            System.Drawing.PointF[] points = new System.Drawing.PointF[6];
            int pmm = (int)Math.Round(onePixelToMm * 5);
            points[0] = new System.Drawing.PointF(pointXStartPdf - pmm, offsetPdf);
            points[1] = new System.Drawing.PointF(points[0].X + 1 * onePixelToMm, points[0].Y);
            points[2] = new System.Drawing.PointF(points[1].X, points[1].Y - (float)gain);
            points[3] = new System.Drawing.PointF(points[2].X + 3 * onePixelToMm, points[2].Y);
            points[4] = new System.Drawing.PointF(points[3].X, points[3].Y + (float)gain);
            points[5] = new System.Drawing.PointF(points[4].X + 1 * onePixelToMm, points[4].Y);
            graphics.DrawLines(pen, points);
            graphics.Flush();
        }

    }

}
