/*
 * Draws a signal strip into a WriteableBitmap that a Xamarin.Forms image displays, with second
 * ticks, time labels, numbered bookmarks and two translucent overlay zones. SizeChanged creates
 * the bitmap and marks the bar ready. Initialize binds the companion viwProgressBar, whose thumb
 * canvas and lead label several properties read and write, so it must run before those are used.
 * In online mode, Start plots each sample at its distance minus the amount already scrolled, and
 * shifts the picture left by the Scrolling step once the trace reaches the right edge.
 * StartOffLine instead sizes a bitmap to the whole segment, plots it once and saves a clean copy,
 * which ScrollingZone and SelectZone blit back to erase their earlier overlays. Many settings, the
 * colors and the baseline offset are static, so every instance shares them.
 */
using System;
using System.Drawing;
using System.Linq;
using NLog;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cyrinor.Localization;

using Cyrinor.ECG;

namespace Cyrinor.controls
{
    using Rect = System.Drawing.RectangleF;
    using Int32Rect = System.Drawing.Rectangle;

    public class ProgressBar : Xamarin.Forms.Image
    {
        /// <summary>
        /// Static, so every instance shares one subscription list. ChangeLeadRhytm invokes it
        /// directly, which needs at least one handler attached.
        /// </summary>
        public static event EventHandler CHANGE_RHYTMEvent;

        // We want to retain the image zone that we redrew.
        private struct ImageZone
        {
            /// <summary>
            /// For ScrollImageZone this is the clean copy of the plotted trace taken at the end of
            /// StartOffLine. Blitting it back removes any overlay painted since then.
            /// </summary>
            public WriteableBitmap ImageSource;
            /// <summary>
            /// For ScrollImageZone this is the bitmap as it stood after the last successful
            /// ScrollingZone call. SelectZone restores from it, so erasing a selection keeps the
            /// scroll overlay.
            /// </summary>
            public WriteableBitmap ImageDestination;
            /// <summary>
            /// Area painted so far. Rect.Empty means there is nothing to restore; otherwise it is
            /// the union of every rectangle drawn since the zone was last reset.
            /// </summary>
            public Rect Zone;            
        }
        /// <summary>
        /// Both zones start empty after ClearImageZone. ScrollingZone also restores and empties
        /// SelectImageZone whenever it repaints.
        /// </summary>
        private ImageZone ScrollImageZone;
        private ImageZone SelectImageZone;
        /// <summary>
        /// Multiplied by Decimation to give the step of counter_samplesInOneSecond. With the
        /// default decimation of 5, each second is worth 5000.
        /// </summary>
        private const short ONE_SECOND_IN_MS = 1000;

        /// <summary>
        /// Shows or hides the canvas that holds the review thumbs. Reads and writes go straight to
        /// control, so Initialize must have run first.
        /// </summary>
        public bool ReviewLimitIsEnabled 
        {
            get {
                if (control.myAVGCanvas.IsVisible)
                    return true;
                else
                    return false;
            }
            set {
                if (value)
                    control.myAVGCanvas.IsVisible = true;
                else
                    control.myAVGCanvas.IsVisible = false;
            }
                
        }
        /// <summary>
        /// Last range assigned through the setter. The getter compares its pixels with the thumbs
        /// to tell whether they have been dragged since.
        /// </summary>
        Enumeration.PIXEL_RANGE _reviewPixelRange = new Enumeration.PIXEL_RANGE(0, 0, 0, 0, 0, 0);
        public Enumeration.PIXEL_RANGE ReviewPixelRange
        {
            // When either thumb has moved, a new range is built from the thumb positions. It keeps
            // the cached FromIdx and ToIdx, and the cache itself is not updated. A left thumb at 0
            // is reported as 1. Example: a cache of 10..200 with thumbs at 0 and 250 gives 1..250
            // with the old indices.
            get
            {
                // First and second thumb pixel ranges
                if (_reviewPixelRange.FromPx != control.myAVGCanvas.Thumbs.First().Left || _reviewPixelRange.ToPx != control.myAVGCanvas.Thumbs.Last().Left)
                {
                    double startPx = control.myAVGCanvas.Thumbs.First().Left;
                    double endPx = control.myAVGCanvas.Thumbs.Last().Left;
                    if (startPx == 0)
                        startPx = 1; 
                    return new Enumeration.PIXEL_RANGE(startPx, endPx, 0, _reviewPixelRange.FromIdx, _reviewPixelRange.ToIdx, 0);
                }
                return _reviewPixelRange;
            }

            set
            {
                // Moves the first and last thumbs before caching, so a read right after finds
                // matching pixels and returns the value as set.
                control.myAVGCanvas.Thumbs.First().Left = value.FromPx;
                control.myAVGCanvas.Thumbs.Last().Left = value.ToPx;
                _reviewPixelRange = value;
            }
        }
        public void ChangeLeadRhytm(object sender, EventArgs e)
        {
            CHANGE_RHYTMEvent(sender, e);
        }

        public bool IsReady
        {
            get{
                return isReady;
            }
        }

        /// <summary>
        /// Writes the static Dpi, so the value applies to every instance.
        /// </summary>
        public void setDpi(float dpi)
        {
            Dpi = dpi;
        }

        /// <summary>
        /// Same as setting the static Antialias property, which Plot and DrawZone use to pick the
        /// line style.
        /// </summary>
        public void setAntialias(bool antialias)
        {
            ProgressBar.antialias = antialias;
        }

        /// <summary>
        /// Current threshold for the next second mark, in index*Decimation*SampleTime units. It
        /// grows by 1000*Decimation after each mark.
        /// </summary>
        public int Counter_second_in_samples
        {
            get { return counter_samplesInOneSecond; }
        }
        public static bool Antialias
        {
            get { return antialias; }
            set { antialias = value; }
        }

        /// <summary>
        /// While true, SizeChanged ignores new sizes and keeps the current bitmap. Initialize sets
        /// it back to false.
        /// </summary>
        public bool Freeze
        {
            get { return freeze; }
            set { freeze = value; }
        }

        /// <summary>
        /// Write-only. Later fills and Erase use the new color, but the control's background brush
        /// is set from it only in Initialize.
        /// </summary>
        public int ColorBackgroundArgb
        {
            // Colore di background
            set
            {
                ProgressBar.colorBackground = System.Drawing.Color.FromArgb(value);
            }
        }
        public int ColorPlotArgb
        {
            // Colore del plot
            set
            {
                ProgressBar.colorPlot = System.Drawing.Color.FromArgb(value);
            }
        }
        /// <summary>
        /// Shares its backing field with ColorSelectZoneArgb. SelectZone fills its rectangle with
        /// this color.
        /// </summary>
        public System.Drawing.Color ColorSecondBar
        {
            // Colore per la selezione della second bar
            get { return colorSecondBar; }
            set { colorSecondBar = value; }
        }
        public int ColorSelectZoneArgb
        {
            // Colore per la selezione della second bar
            get { return colorSecondBar.ToArgb(); }
            set { colorSecondBar = System.Drawing.Color.FromArgb(value); }
        }
        /// <summary>
        /// The setter keeps only the RGB part and forces alpha to 80, so the getter returns alpha
        /// 80 whatever alpha was set. Example: 0xFFFF0000 is stored as red with alpha 80.
        /// </summary>
        public int ColorScrollingZoneArgb
        {
            // Colore per la selezione della zona di scroll
            get { return colorScrollingZone.ToArgb(); }
            set 
            {
                System.Drawing.Color color = System.Drawing.Color.FromArgb(value);
                colorScrollingZone = System.Drawing.Color.FromArgb(80, color);
            }
        }

        public System.Drawing.Color ColorScrollingZone
        {
            // Colore per la selezione della zona di scroll
            get { return colorScrollingZone; }
            set { colorScrollingZone = value; }
        }
        /// <summary>
        /// Used for bookmark numbers and second labels.
        /// </summary>
        public System.Drawing.Color ColorText
        {
            // Colore per il testo
            get { return colorText; }
            set { colorText = value; }
        }

        /// <summary>
        /// Width of the current bitmap, which after StartOffLine equals the rounded distance of the
        /// last sample. It needs a bitmap from SizeChanged or StartOffLine.
        /// </summary>
        public double ScrollContentSize
        {
            get { return wBitmap.Width; }
        }

        /// <summary>
        /// Handed to the thumb canvas by InitializeThumbs, so set it before that call.
        /// </summary>
        public double PxFor10Seconds { get; set; }

        /// <summary>
        /// The size asked of the layout, which is also the size the bitmap is drawn to.
        /// </summary>
        public new double Width { get { return WidthRequest; } set { WidthRequest = value; } }
        /// <summary>
        /// Start compares distances against these requested sizes, not laid-out sizes, to decide
        /// when to scroll. DrawZone, SelectZone, SizeChanged and StartOffLine take their heights
        /// from them.
        /// </summary>
        public new double Height { get { return HeightRequest; } set { HeightRequest = value; } }

        private static System.Drawing.Color colorNull = System.Drawing.Color.Transparent;
        private System.Drawing.Size size = System.Drawing.Size.Empty;
        public static double campioniPerPixel = 0;
        /// <summary>
        /// Vertical baseline added to every sample value. It is computed in SizeChanged and shared
        /// by all instances.
        /// </summary>
        private static int offset = 0;
        /// <summary>
        /// Pixels the picture shifts on each scroll step. It is also the width of second labels and
        /// bookmark flags.
        /// </summary>
        private static int scrolling = 4;
        /// <summary>
        /// With Decimation, scales sample indices in the second-mark test: a mark falls when
        /// index*SampleTime reaches the next multiple of 1000.
        /// </summary>
        private static int sampletime = 2;
        private static int decimation = 5;
        private static float dpi = 96F;

        private static Cyrinor.ECG.SCPDefs.LEAD lead = Cyrinor.ECG.SCPDefs.LEAD.V2;
        private static Enumeration.LEADS_ORDER order = Enumeration.LEADS_ORDER.STANDARD;

        /// <summary>
        /// Last plotted point. Both sample routines treat (0,0) as meaning there is no point yet.
        /// </summary>
        private PointF pPrec = PointF.Empty;
        /// <summary>
        /// Latest plotted point. StartOffLine also draws its closing label here.
        /// </summary>
        private PointF pNext = PointF.Empty;
        /// <summary>
        /// Pending bookmark request set by SetBookmark. PointF.Empty means none, and DrawBookmark
        /// clears it.
        /// </summary>
        private PointF pBookMark = PointF.Empty;
        private static NLog.Logger myLogger = NLog.LogManager.GetLogger("default");

        private static bool antialias = true;
        /// <summary>
        /// Static, so one instance's Initialize or SizeChanged changes IsReady for all of them.
        /// </summary>
        private static bool isReady = false;

        private static System.Drawing.Color colorBackground = System.Drawing.Color.WhiteSmoke;
        private static System.Drawing.Color colorPlot = System.Drawing.Color.Black;
        private static System.Drawing.Color colorSecondBar = System.Drawing.Color.FromArgb(80, 80, 80, 80);
        private static System.Drawing.Color colorSecond = System.Drawing.Color.FromArgb(0, 185, 234);
        private static System.Drawing.Color colorScrollingZone = System.Drawing.Color.FromArgb(80, 239, 107, 27);
        private static System.Drawing.Color colorBookmark = System.Drawing.Color.OrangeRed;
        private static System.Drawing.Color colorText = System.Drawing.Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Starts one second ahead: the first mark falls when index*Decimation*SampleTime reaches
        /// 1000*Decimation.
        /// </summary>
        private int counter_samplesInOneSecond = ONE_SECOND_IN_MS * decimation;

        /// <summary>
        /// Distance already scrolled out on the left. Start subtracts it from each incoming
        /// distance to get an x inside the bitmap.
        /// </summary>
        private double intervallo = 0;
        /// <summary>
        /// Number of second marks passed to DrawNumber so far, which DrawNumber uses to pick the
        /// label text.
        /// </summary>
        private int count = 0;

        private bool freeze = false;
        /// <summary>
        /// Numbers bookmarks from 1. Only Initialize resets it, so numbering continues across
        /// StartOffLine calls. Being a ushort, it wraps to 0 after 65535.
        /// </summary>
        private ushort countBookmark = 0;

        public int Scrolling
        {
            get { return scrolling; }
            set { scrolling = value; }
        }

        public int SampleTime
        {
            get { return sampletime; }
            set { sampletime = value; }
        }

        public static float Dpi
        {
            get { return dpi; }
            set { dpi = value; }
        }

        /// <summary>
        /// Changing it also restarts the second-mark threshold at 1000*Decimation, so marks count
        /// again from the first second. With 0, every sample passes the test and the threshold
        /// stops growing.
        /// </summary>
        public int Decimation
        {
            get { return decimation; }
            set 
            { 
                decimation = value;
                counter_samplesInOneSecond = ONE_SECOND_IN_MS * decimation;
            }
        }

        /// <summary>
        /// Setting ORDERED while the lead is AVR re-assigns Lead, so the label switches to the
        /// AVR_NEG text.
        /// </summary>
        public Enumeration.LEADS_ORDER Order
        {
            get { return order; }
            set 
            {
                order = value;
                if (order == Enumeration.LEADS_ORDER.ORDERED && lead == Cyrinor.ECG.SCPDefs.LEAD.AVR)
                    Lead = lead;
            }
        }

        /// <summary>
        /// The setter stores the lead and writes its localized name to the control's label, looked
        /// up under enumeration.lead. plus the lower-case lead name. In ORDERED order, AVR is shown
        /// with the AVR_NEG key. It needs Initialize to have set control.
        /// </summary>
        public Cyrinor.ECG.SCPDefs.LEAD Lead
        {
            get { return lead; }
            set 
            {
                string ecgLead = string.Empty;
                lead = value;
                if (order == Enumeration.LEADS_ORDER.ORDERED && lead == Cyrinor.ECG.SCPDefs.LEAD.AVR)
                {
                    ecgLead = ResourceLocalizer.LocalizeString("enumeration.lead."+Cyrinor.ECG.SCPDefs.LEAD.AVR_NEG.ToString().ToLowerInvariant());
                }
                else
                {
                    ecgLead = ResourceLocalizer.LocalizeString("enumeration.lead." + lead.ToString().ToLowerInvariant());
                }

                control.lblLead.Content = ecgLead; 
            }
        }

        /// <summary>
        /// Companion view set by Initialize. It holds the thumb canvas, the lead label and the
        /// ScrollContentSize that Center uses.
        /// </summary>
        private viwProgressBar control;
        /// <summary>
        /// Drawing surface, replaced by SizeChanged and StartOffLine. The image Source is pointed
        /// at it after each redraw.
        /// </summary>
        private WriteableBitmap wBitmap;

        

        /// <summary>
        /// Initialize variables
        /// </summary>
        public void Initialize(viwProgressBar progressBarWpf)
        {
            // Cleared first. If a size was recorded earlier, SizeChanged rebuilds the bitmap and
            // sets it again, but SizeChanged returns early while freeze is still true, because
            // freeze is reset only further down.
            isReady = false;

            if (size.Width != 0 && size.Height != 0)
                SizeChanged(size);

            // Register any fonts you are going to use
            BitmapFont.RegisterFont("arial", 10);
            // DrawBookmark and DrawNumber measure and draw text with these two faces at size 10.
            BitmapFont.RegisterFont("calibri", 10);

            control = progressBarWpf;
            // Copies the static background color into the view's brush once. Later
            // ColorBackgroundArgb changes do not reach this brush.
            control.Background = new Xamarin.Forms.SolidColorBrush(Xamarin.Forms.Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A));

            pPrec = new PointF(0, 0);
            pNext = new PointF(0, 0);

            // Resets label numbering and the second-mark threshold, so the next trace starts again
            // at its first second.
            count = 0;
            counter_samplesInOneSecond = ONE_SECOND_IN_MS * decimation;

            freeze = false;

            countBookmark = 0;
        }

        /// <summary>
        /// Return a Point array that contains onset and offset point centered if it's possible
        /// </summary>
        public System.Drawing.Point[] Center(System.Drawing.Point pointProgressStart, System.Drawing.Point pointProgressEnd, int horizontalOffset)
        {
            // Shifts the span so that the original start sits at its middle, then clamps it to the
            // bar. centerPoint is half the span rounded up, so an odd span grows by one. Example:
            // start 100 and end 110 give 95 and 105; start 100 and end 111 give 94 and 106.
            int difference = pointProgressEnd.X - pointProgressStart.X;
            int centerPoint = difference / 2;

            if (difference % 2 != 0)
                centerPoint++;

            // Width of the companion view's scroll content, the right limit of the clamp.
            int pb_width = (int)Math.Round(control.ScrollContentSize);

            pointProgressStart.X -= centerPoint;
            pointProgressEnd.X -= (difference - centerPoint);

            // If the start falls left of the visible origin, the end goes back to its original x
            // and the start is pinned at -horizontalOffset.
            if (pointProgressStart.X + horizontalOffset < 0)
            {
                pointProgressEnd.X += (difference - centerPoint);
                pointProgressStart.X = -horizontalOffset;
            }

            // If the end passes the right edge, the end is pinned there and the start is placed
            // the original span before it. The start is then pinned at -horizontalOffset if it
            // lies further left.
            if (pointProgressEnd.X + horizontalOffset > pb_width)
            {
                pointProgressEnd.X = pb_width - horizontalOffset;
                pointProgressStart.X = pointProgressEnd.X - difference;

                if (pointProgressStart.X < 0 && Math.Abs(pointProgressStart.X) > horizontalOffset)
                    pointProgressStart.X = -horizontalOffset;
            }

            return new System.Drawing.Point[] { pointProgressStart, pointProgressEnd };
        }

        public void ScrollingZone(PointF pPrec, PointF pNext, System.Drawing.Color color)
        {
            // Restores the previous scroll overlay from the clean copy made by StartOffLine, which
            // must exist before a second call. Any selection overlay is erased the same way and
            // its zone emptied.
            using (BitmapContext context = this.wBitmap.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                // If zone is not empty
                if (ScrollImageZone.Zone != Rect.Empty)
                {
                    // Redraw placed
                    context.WriteableBitmap.Blit(ScrollImageZone.Zone, ScrollImageZone.ImageSource, ScrollImageZone.Zone);

                    // If select zone is not empty
                    if (SelectImageZone.Zone != Rect.Empty)
                    {
                        // Redraw placed
                        context.WriteableBitmap.Blit(SelectImageZone.Zone, ScrollImageZone.ImageSource, SelectImageZone.Zone);

                        // Reset the select zone
                        SelectImageZone.Zone = Rect.Empty; 
                    }
                }

                // pNext is a struct parameter, so clamping it changes only this call's copy, not
                // the field of the same name.
                if (pNext.X > wBitmap.Width)
                    pNext.X = (float)wBitmap.Width;

                Rect r = Rect.Empty;
                // A negative width, for example when pNext lies left of pPrec, is refused. Such a
                // zone is logged and skipped.
                try
                {
                    if (pNext.X < pPrec.X)
                        throw new ArgumentException("The zone ends before it starts.", nameof(pNext));
                    r = new Rect((int)pPrec.X, 0, (int)(pNext.X - pPrec.X), (int)wBitmap.Height);
                }
                catch (Exception err)
                {
                    // Returning here leaves the old overlay erased, and neither ImageDestination
                    // nor Source is refreshed.
                    myLogger.Warn(err);
                    return;
                }

                // Takes corner coordinates: the right edge is passed as the second x, and the
                // height as the second y, since the rectangle starts at y 0.
                context.WriteableBitmap.FillRectangleBlend((int)r.X, (int)r.Top, (int)r.Right, (int)r.Height, color);
                // The tracked zone grows as a union, so the next call restores everything overlaid
                // since the last reset.
                ScrollImageZone.Zone = ScrollImageZone.Zone.IsEmpty ? r : Rect.Union(ScrollImageZone.Zone, r);

                if (ScrollImageZone.Zone.Width > wBitmap.Width)
                    ScrollImageZone.Zone.Width = wBitmap.Width;

                // Marks the whole tracked zone dirty, so the display picks up both the restored
                // area and the newly painted one.
                context.WriteableBitmap.AddDirtyRect(new Int32Rect((int)ScrollImageZone.Zone.Left, (int)ScrollImageZone.Zone.Top, (int)ScrollImageZone.Zone.Width, (int)ScrollImageZone.Zone.Height));
            }

            // Snapshot including the scroll overlay, the base SelectZone restores from. It is
            // taken only after a successful fill.
            ScrollImageZone.ImageDestination = wBitmap.Clone();

            this.Source = wBitmap;
        }

        public void SelectZone(PointF pPrec, PointF pNext, System.Drawing.Color color)
        {
            // Erases the previous selection by blitting from ImageDestination, so a scroll overlay
            // underneath stays. That copy exists only after ScrollingZone has succeeded once.
            using (BitmapContext context = this.wBitmap.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                // Wheter Scrolling zone is not empty 
                if (SelectImageZone.Zone != Rect.Empty)
                {
                    // Redraw placed
                    context.WriteableBitmap.Blit(SelectImageZone.Zone, ScrollImageZone.ImageDestination, SelectImageZone.Zone);
                }

                // Clamps to the last pixel column, one less than the clamp in ScrollingZone. As
                // there, only the local copy of the point changes.
                if (pNext.X > wBitmap.Width)
                    pNext.X = (float)(wBitmap.Width-1);

                Rect r = new Rect((int)pPrec.X, 0, (int)(pNext.X - pPrec.X), (int)this.Height);

                // Fills with ColorSecondBar. The second x is one pixel left of the rectangle's
                // right edge.
                context.WriteableBitmap.FillRectangleBlend((int)r.Left, (int)r.Top, (int)r.Right-1, (int)r.Bottom, colorSecondBar);
                SelectImageZone.Zone = SelectImageZone.Zone.IsEmpty ? r : Rect.Union(SelectImageZone.Zone, r);

                if (SelectImageZone.Zone.Width > wBitmap.Width)
                    SelectImageZone.Zone.Width = wBitmap.Width;

                context.WriteableBitmap.AddDirtyRect(new Int32Rect((int)SelectImageZone.Zone.Left, (int)SelectImageZone.Zone.Top, (int)SelectImageZone.Zone.Width, (int)SelectImageZone.Zone.Height));
            }

            this.Source = wBitmap;
        }

        /// <summary>
        /// Draws one segment in the plot color, truncating both points to whole pixels. The static
        /// Antialias flag picks the smoothed line or the plain one.
        /// </summary>
        public void Plot(BitmapContext context, PointF pPrec, PointF pNext)
        {
            if (antialias)
                context.WriteableBitmap.DrawLineAa((int)pPrec.X, (int)pPrec.Y, (int)pNext.X, (int)pNext.Y, colorPlot.ToArgb());
            else
                context.WriteableBitmap.DrawLine((int)pPrec.X, (int)pPrec.Y, (int)pNext.X, (int)pNext.Y, colorPlot.ToArgb());
        }

        /// <summary>
        /// Draw second for the selected point passed as parameter
        /// </summary>
        public void DrawZone(BitmapContext context, PointF pPoint)
        {
            // The vertical tick runs from y 0 to the requested Height rather than the bitmap
            // height.
            if (antialias)
                context.WriteableBitmap.DrawLineAa((int)pPoint.X, 0, (int)pPoint.X, (int)this.Height, colorSecond.ToArgb());
            else
                context.WriteableBitmap.DrawLine((int)pPoint.X, 0, (int)pPoint.X, (int)this.Height, colorSecond.ToArgb());
        }

        public RectangleF DrawBookmark(BitmapContext context, PointF pPoint)
        {
            // Each call takes the next number, so numbering follows drawing order.
            countBookmark++;

            string text = countBookmark.ToString();
            System.Drawing.Size textSize = BitmapFont.MeasureString(text, "calibri", 10);

            // Halves the measured width for numbers of two or more digits. The result is added to
            // the flag's left edge as the text x, and half the text height minus 2 becomes the
            // text y.
            if (countBookmark > 9)
                textSize.Width = textSize.Width / 2;

            textSize.Height = (textSize.Height / 2) - 2;

            int xpos = (int)Math.Round(pPoint.X);

            // A bar 2 pixels wide, ending at x, runs the full height. A flag Scrolling pixels wide
            // sits to its left between y 0 and 15.
            context.WriteableBitmap.FillRectangle(xpos - 2, 0, xpos, (int)wBitmap.Height, colorBookmark.ToArgb());
            context.WriteableBitmap.FillRectangle(xpos - scrolling, 15, xpos - 1, 0, colorBookmark.ToArgb());
            BitmapFont.DrawString(context, text, xpos - scrolling + textSize.Width, textSize.Height, "calibri", 10, colorText);

            // Consumes a pending SetBookmark request, so Start draws it only once.
            pBookMark = PointF.Empty;

            // The flag's column at full height, which Start uses as its dirty rectangle.
            return new RectangleF(xpos - scrolling, 0, scrolling, (float)wBitmap.Height);
        }

        /// <summary>
        /// Draw seconds number by passing PointF for width value
        /// </summary>
        public RectangleF DrawNumber(BitmapContext context, PointF pPoint)
        {
            // Counts every call even when no label is drawn, so the numbers stay in step with
            // elapsed seconds.
            count++;
            System.Drawing.Size textSize = System.Drawing.Size.Empty;
            
            // Labels each of the first 10 seconds, then 20s to 50s, then whole minutes. Example:
            // count 7 gives 7s, 25 gives nothing, 30 gives 30s, 60 gives 1m, 70 gives nothing and
            // 120 gives 2m.
            if (count <= 10 || (count < 60 && count % 10 == 0))
            {
                textSize = BitmapFont.MeasureString(count.ToString() + "s", "calibri", 10);
                // Turns the measured width into a left margin, so the text ends at the right side
                // of a box Scrolling pixels wide. Half the text height minus 2 is the y.
                textSize.Width = scrolling - textSize.Width;
                textSize.Height = (textSize.Height / 2) - 2;

                context.WriteableBitmap.FillRectangle((int)pPoint.X, 0, (int)pPoint.X + scrolling, 15, colorSecond.ToArgb());
                BitmapFont.DrawString(context, count.ToString() + "s", (int)(pPoint.X + textSize.Width), textSize.Height, "calibri", 10, colorText);
            }
            else if (count % 60 == 0)
            {
                textSize = BitmapFont.MeasureString(((count / 60).ToString() + "m"), "arial", 10);
                textSize.Width = scrolling - textSize.Width;
                textSize.Height = (textSize.Height / 2) - 2;

                context.WriteableBitmap.FillRectangle((int)pPoint.X, 0, (int)pPoint.X + scrolling, 15, colorSecond.ToArgb());
                BitmapFont.DrawString(context, ((count / 60).ToString() + "m"), (int)(pPoint.X + textSize.Width), textSize.Height, "arial", 10, colorText);
            }

            // Returned whether or not a label was drawn: a column Scrolling pixels wide and full
            // height at the point.
            return new RectangleF(pPoint.X, 0, scrolling, (float)wBitmap.Height);
        }

        /// <summary>
        /// It clears the inner graph
        /// </summary>
        public void Erase(PointF pPoint)
        {
            // Works on wBitmap directly, without a context, filling from one pixel right of the
            // point to the right edge.
            wBitmap.FillRectangle((int)pPoint.X + 1, 0, (int)wBitmap.Width, (int)this.Height, colorBackground.ToArgb());
        }

        /// <summary>
        /// Blit method to bitmap portion specified by offSet
        /// </summary>
        public void Blit(BitmapContext context, int pixelToBlit)
        {
            // Moves everything left by pixelToBlit within the same bitmap, then paints the freed
            // right strip with the background. Example: width 400 and a shift of 4 copy x 4..400
            // onto 0..396 and fill 396..400.
            Rect src = new Rect(pixelToBlit, 0, wBitmap.Width - pixelToBlit, wBitmap.Height);
            Rect dest = new Rect(0, 0, wBitmap.Width - pixelToBlit, wBitmap.Height);

            context.WriteableBitmap.Blit(dest, wBitmap, src, WriteableBitmapExtensions.BlendMode.None);
            context.WriteableBitmap.FillRectangle((int)wBitmap.Width - pixelToBlit, 0, (int)wBitmap.Width, (int)wBitmap.Height, colorBackground.ToArgb());
        }

        public void InitializeThumbs(viwProgressBar progressBarWpf, double limitOffsetPx)
        {
            // Resets the review canvas: the left thumb at 0 and the right one at the rounded
            // limit, both shown, enabled and as tall as the canvas. It uses Thumbs[0] and
            // Thumbs[1], the same thumbs ReviewPixelRange reads as First and Last when the list
            // holds two.
            progressBarWpf.myAVGCanvas.PxFor10Seconds = this.PxFor10Seconds;
            progressBarWpf.myAVGCanvas.OffSetStart.X = 0;
            progressBarWpf.myAVGCanvas.OffSetEnd.X = (int)Math.Round(limitOffsetPx);

            progressBarWpf.myAVGCanvas.Thumbs[0].IsVisible = true;
            progressBarWpf.myAVGCanvas.Thumbs[0].Name = "LEFT";
            progressBarWpf.myAVGCanvas.Thumbs[0].Height = progressBarWpf.myAVGCanvas.Height;
            progressBarWpf.myAVGCanvas.Thumbs[0].Left = 0;
            progressBarWpf.myAVGCanvas.Thumbs[0].IsEnabled = true;
            progressBarWpf.myAVGCanvas.Thumbs[1].IsVisible = true;
            progressBarWpf.myAVGCanvas.Thumbs[1].Name = "RIGHT";
            progressBarWpf.myAVGCanvas.Thumbs[1].Height = progressBarWpf.myAVGCanvas.Height;
            progressBarWpf.myAVGCanvas.Thumbs[1].Left = progressBarWpf.myAVGCanvas.OffSetEnd.X;
            progressBarWpf.myAVGCanvas.Thumbs[1].IsEnabled = true;
        }

        /// <summary>
        /// When user selects a segment and wants to view it off-line
        /// </summary>
        /// <param name="sample">Array of samples in the segment</param>
        /// <param name="distance">Array of distance (the distance is normalized from 0 of the first samples of the array)</param>
        /// <param name="index">Array of index(which sample is supply the signal)</param>
        /// <param name="bookmarks">List of bookmark</param>
        public void StartOffLine(Int16[] sample, double[] distance, int[] index, List<int> bookmarks)
        {
            // An empty array leaves the current bitmap and zones as they are.
            int num_sample = sample.Count();

            if (num_sample == 0)
                return;

            // Drops the old bitmap and overlay zones. The new bitmap is as wide as the last
            // distance, rounded, and as tall as the requested Height.
            this.Source = null;
            this.wBitmap = null;

            ClearImageZone();

            int pb_width = (int)Math.Round(distance[num_sample - 1]);
            this.wBitmap = BitmapFactory.New(pb_width, (int)this.Height);

            using (BitmapContext context = this.wBitmap.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                context.WriteableBitmap.FillRectangle(0, 0, (int)wBitmap.Width, (int)wBitmap.Height, colorBackground.ToArgb());
                // The trace starts at the left edge on the baseline, so the first segment runs
                // from there to the first sample. If offset is 0, the per-sample overload instead
                // takes the first sample as its own start.
                pPrec = new PointF(0, offset);
                count = 0;
                counter_samplesInOneSecond = ONE_SECOND_IN_MS * decimation;

                bool lastBook = false;

                for (int numSample = 0; numSample < num_sample - 1; numSample++)
                {
                    StartOffLine(context, sample[numSample], distance[numSample], index[numSample]);

                    // Analyze bookmark
                    foreach (int bk in bookmarks)
                    {
                        // After the sample is drawn, pPrec holds its point. A bookmark with a
                        // matching index, or one left pending, is drawn there and the scan ends.
                        if (index[numSample] == bk || lastBook)
                        {
                            DrawBookmark(context, pPrec);
                            lastBook = false;
                            break;
                        }
                        else if (numSample == 0)
                        {
                            // At the first sample there is no previous index, so only the first
                            // bookmark in the list is compared.
                            break;
                        }
                        else if (index[numSample - 1] < bk && index[numSample] > bk)
                        {
                            // For a bookmark that falls between two indices: if the current index
                            // is farther from it than the previous one, it is drawn now; otherwise
                            // lastBook defers it to the next sample. Example: previous 98, current
                            // 103 and bookmark 100 draw now; previous 97 and current 101 defer.
                            if (index[numSample] - bk > bk - index[numSample - 1])
                            {
                                DrawBookmark(context, pPrec);
                                break;
                            }
                            else
                            {
                                lastBook = true;
                                break;
                            }
                        }
                    }
                }

                // Draw last second
                DrawNumber(context, pNext);
                wBitmap.AddDirtyRect(new Int32Rect(0, 0, (int)wBitmap.Width, (int)wBitmap.Height));
            }

            // Clean copy without overlays, which ScrollingZone blits back to erase earlier zones.
            this.ScrollImageZone.ImageSource = wBitmap.Clone();
            this.Source = wBitmap;

            // The control then requests the full size of the trace.
            this.Height = wBitmap.Height;
            this.Width = wBitmap.Width;
        }

        private void ClearImageZone()
        {
            // Fresh structs drop the saved copies as well as the zones, so ScrollingZone and
            // SelectZone start with nothing to restore.
            this.ScrollImageZone = new ImageZone();
            this.SelectImageZone = new ImageZone();
            this.ScrollImageZone.Zone = Rect.Empty;
            this.SelectImageZone.Zone = Rect.Empty;
        }

        public void SetBookmark()
        {
            // Only records a request at the current point; the next online sample draws it at its
            // own point. A request made while pPrec is (0,0) equals PointF.Empty and is not drawn.
            pBookMark = new PointF(pPrec.X, pPrec.Y);
        }

        /// <summary>
        /// Start visualization off line
        /// </summary>
        public void StartOffLine(BitmapContext context, Int16 sample, double distance, int index)
        {
            // (0,0) means there is no previous point, so the first sample also becomes the segment
            // start and draws a single dot.
            if (pPrec.X == 0 && pPrec.Y == 0)
            {
                pPrec = new PointF((float)distance, (float)(sample + offset));
            }
            
            // y is the sample value added to the baseline, so larger values land lower in the
            // bitmap.
            pNext = new PointF((float)distance, (float)(sample + offset));
            Plot(context, pPrec, pNext);

            // Start
            if (index == 0)
            {
                // After a reset, count is 0, so this first label reads 1s.
                DrawNumber(context, pNext);
            }
            
            // Check whatever sample is in the interval to draw second
            if ((index * decimation * sampletime) >= counter_samplesInOneSecond)
            {
                // With Decimation divided out, a mark falls each time index*SampleTime reaches the
                // next multiple of 1000. Example: SampleTime 2 puts marks at indices 500, 1000 and
                // 1500. At most one mark is added per sample, so a jump over several seconds
                // advances the threshold by only one second.
                DrawNumber(context, pNext);
                DrawZone(context, pNext);
                counter_samplesInOneSecond += (ONE_SECOND_IN_MS * decimation);
            }

            // Update previously point
            pPrec = pNext;
        }
        
        /// <summary>
        /// Start visualization on line
        /// </summary>
        public void Start(Int16[] sample, double[] distance, int[] index)
        {
            // Needs a bitmap from SizeChanged.
            int num_sample = sample.Length;

            using(BitmapContext context = this.wBitmap.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                for (int numSample = 0; numSample < num_sample; numSample++)
                {
                    // After SizeChanged, the first sample of the next batch restarts x at 0 by
                    // taking its distance as the scrolled amount, and it clears the bitmap.
                    if(resetDistance && numSample == 0)
                    {
                        pPrec = new PointF(0, offset);
                        intervallo = distance[numSample];
                    
                        context.Clear();

                        resetDistance = false;
                    }
                
                    // Each sample returns the rectangle it changed. Only non-empty ones are marked
                    // dirty, and a failing AddDirtyRect is logged at debug level without stopping
                    // the batch.
                    Int32Rect rect = Start(context, sample[numSample], distance[numSample], index[numSample]);
                
                    try
                    {
                        if (rect != Int32Rect.Empty)
                            wBitmap.AddDirtyRect(rect);
                    }
                    catch (Exception ex)
                    {
                        myLogger.Debug(ex);
                    }
                }
            }
        }

        private Int32Rect Start(BitmapContext context, Int16 sample, double distance, int index)
        {
            bool scrolled = false;
            Int32Rect returnRect = Int32Rect.Empty;
            RectangleF returnRectF = RectangleF.Empty;

             // Start
            if (pPrec.X == 0 && pPrec.Y == 0)
            {
                // Without a previous point, the trace starts at the left edge on the baseline.
                pPrec = new PointF(0, offset);
            }

            // Scrolls when the new point plus one step would reach the requested Width, by at most
            // one step per sample. Example: Width 400, Scrolling 4, intervallo 100 and distance
            // 497 give 401, so intervallo becomes 104, the picture shifts 4 pixels and the point
            // lands at x 393.
            if ((distance - intervallo + scrolling) >= this.Width)
            {
                intervallo += scrolling;
                // The previous point moves with the picture, so the new segment joins it.
                pPrec = new System.Drawing.PointF(pPrec.X - scrolling, pPrec.Y);
                Blit(context, scrolling);
                // After a shift the whole bitmap has changed, so all of it is dirty.
                returnRect = new Int32Rect(0,0,(int)wBitmap.Width, (int)wBitmap.Height);
                scrolled = true;
            }
            else
            {
                scrolled = false;
            }
            
            distance -= intervallo;

            pNext = new PointF((float)distance, (float)(sample + offset));
            Plot(context, pPrec, pNext);

            // Refresh image
            if (!scrolled)
            {
                // Without a scroll, only the strip from the previous x to the new x needs
                // refreshing.
                returnRect = new Int32Rect((int)pPrec.X, 0, (int)pNext.X - (int)(pPrec.X), (int)wBitmap.Height);
            }

            // Check whatever sample is in the interval to draw second
            if ((index * decimation * sampletime) >= counter_samplesInOneSecond)
            {
                DrawZone(context, pNext);
                // The first threshold crossing draws only the tick; later ones also label it, so
                // after Initialize the first label, 1s, sits on the second tick. When a label is
                // drawn without a scroll, its column becomes the returned rectangle.
                if (counter_samplesInOneSecond != (ONE_SECOND_IN_MS * decimation))
                {
                    RectangleF tempRect = DrawNumber(context, pNext);
                    if (!scrolled)
                    {
                        returnRect.X = (int)Math.Round(tempRect.X);
                        returnRect.Y = (int)Math.Round(tempRect.Y);
                        returnRect.Width = (int)Math.Round(tempRect.Width);
                        returnRect.Height = (int)Math.Round(tempRect.Height);
                    }
                }
                
                counter_samplesInOneSecond += (ONE_SECOND_IN_MS * decimation);
            }

            // Update previously point
            pPrec = pNext;

            // A pending SetBookmark request is drawn at the new point, and DrawBookmark clears it.
            if (pBookMark != PointF.Empty)
            {
                returnRectF = DrawBookmark(context, pNext);
                if (!scrolled)
                {
                    returnRect.X = (int)Math.Round(returnRectF.X);
                    returnRect.Y = (int)Math.Round(returnRectF.Y);
                    returnRect.Width = (int)Math.Round(returnRectF.Width);
                    returnRect.Height = (int)Math.Round(returnRectF.Height);
                }
            }

            return returnRect;
        }

        public System.Drawing.Point ScrollPosition(System.Drawing.Point pointMouse)
        {
            // Keeps the horizontal mouse position and pins y to the top.
            return new System.Drawing.Point(pointMouse.X, 0);
        }

        public void SizeChanged(System.Drawing.Size size)
        {
            // While frozen, the current bitmap is kept whatever the new size. Negative sizes are
            // ignored, but zero is accepted.
            if (freeze)
                return;

            if (size.Height < 0 || size.Width < 0)
                return;

            this.size = size;

            this.Width  = size.Width;
            this.Height = size.Height;
            // Baseline for samples: half of the height left after subtracting
            // viwProgressBar.HorizontalScrollBarHeightKey. Example: height 60 and a value of 20
            // give 20. Being static, it moves the trace of every instance.
            offset = (int)(size.Height - viwProgressBar.HorizontalScrollBarHeightKey) / 2;

            // A new bitmap filled with the background replaces the old one, so the drawn trace is
            // lost.
            this.wBitmap = BitmapFactory.New((int)this.Width, (int)this.Height);
            this.wBitmap.FillRectangle(0, 0, (int)wBitmap.Width, (int)wBitmap.Height, colorBackground.ToArgb());

            // Resetto la variabile che tiene in memoria l'ultima distanza calcolata 
            resetDistance = true;

            this.Source = wBitmap;
            // The bar can draw once it has a bitmap of its size.
            isReady = true;
        }
        /// <summary>
        /// Set by SizeChanged and consumed by the first sample of the next Start batch.
        /// </summary>
        private bool resetDistance = false;


    }
}
