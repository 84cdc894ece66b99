/*
 * Lays out and draws multi-lead ECG traces into one shared bitmap, either live, offline from a
 * stored recording, or as print pages. The channels array and most settings are static, so every
 * instance shares them; the view, freeze flag and print failure list belong to each instance.
 * Initialize builds the channels and calls setOrder, which maps display slots to lead positions
 * and ends in setLayout. setLayout rebuilds the Xamarin.Forms grid in ChangeLayout, then
 * SizeToChange computes each channel's pixel geometry. Plot, PlotOffLine and PlotPrint turn
 * frame-major samples into per-lead arrays of alternating x and y values, routed through that
 * mapping.
 */
using static Cyrinor.ECG.SCP2000;
using Cyrinor.ECG.SCPDefs;
using Cyrinor.Localization;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Xamarin.Forms;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Every instance works on the same static channels, bitmaps and settings. Creating another
    /// instance, as Clone does, replaces the shared channels array, so any earlier instance from
    /// then on draws through the new channels as well.
    /// </summary>
    public class DisplayECGsingle
    {
        private static Logger myLogger = LogManager.GetLogger("default");
        /// <summary>
        /// Becomes true when SizeToChange finishes a layout, and false again whenever Initialize
        /// rebuilds the channels, so IsReady tells whether channel geometry has been computed since
        /// the last rebuild.
        /// </summary>
        private static bool isReady = false;
        /// <summary>
        /// Grid style last given to setGrid or to the GridType setter; Clone reads it back so the
        /// copy gets the same wallpaper grid.
        /// </summary>
        private static Enumeration.GRID gridType;
        /// <summary>
        /// Lead order stored by setOrder and passed back into setOrder by Initialize and Clone;
        /// ChangeLayout also compares it with CUSTOM to decide whether an AVR label is replaced by
        /// the LEAD_MINUS_AVR label.
        /// </summary>
        private static Enumeration.LEADS_ORDER order = Enumeration.LEADS_ORDER.FACILITY;
        /// <summary>
        /// Leads of the rhythm strips. The RhythmLead setter copies into this array element by
        /// element, so the array object is never replaced, and a value with other than three
        /// entries leaves it as it was.
        /// </summary>
        private static LEAD[] rhythmLeads = { LEAD.I, LEAD.II, LEAD.III };
        /// <summary>
        /// Lead drawn across every row in the WAVE_SINGOLA view: PlotOffLine reads this column of
        /// each frame, and ChangeLayout uses its name as the label of each row.
        /// </summary>
        private static LEAD rhythmProgressLead = LEAD.I;
        /// <summary>
        /// Stored by setGain or by the Gain setter; only setGain also clears the caliber overlay.
        /// </summary>
        private static double gain;
        /// <summary>
        /// Read by SizeChangedSeconds: in Seconds mode the display width is capped at the pixel
        /// width Utilities.MmXpx gives for rate × 10 at the current Dpi.
        /// </summary>
        private static int rate;
        /// <summary>
        /// Pixel or Seconds. Initialize resets it to Pixel. In Seconds mode SizeToChange caps the
        /// width, PlotOffLine keeps only the samples inside each column's x range, and
        /// setDisplayType sets every separator width to 0.
        /// </summary>
        private static Enumeration.DISPLAY_TYPE displayType = Enumeration.DISPLAY_TYPE.Pixel;
        private static bool pediatric = false;
        private static Enumeration.LPFreq filterMuscolar;

        /// <summary>
        /// Label used instead of AVR when the order is CUSTOM and the labelled lead is AVR; its
        /// ToString text is appended to the localization key prefix like any other lead name.
        /// </summary>
        private const LEAD LEAD_MINUS_AVR = (LEAD)65;

        /// <summary>
        /// Computed only in Initialize from 2 at the Dpi current at that moment; changing Dpi
        /// afterwards does not update it until Initialize runs again.
        /// </summary>
        public static int HeightPaceInPx { get; private set; } = 0;
        /// <summary>
        /// Shared by all instances and replaced by Initialize with NrOfLeads new channels. Display
        /// slot i always draws the lead at index iLeadsOrder[i] of each frame.
        /// </summary>
        public static Channel[] channels;
        /// <summary>
        /// Last rectangle laid out for display. Clear and setLayout lay out again at this size, and
        /// while it is still empty SizeToChange returns at once.
        /// </summary>
        private static System.Drawing.Rectangle mySize;
        /// <summary>
        /// Last rectangle laid out for print; print layouts store their size here so mySize keeps
        /// the display size.
        /// </summary>
        private static System.Drawing.Rectangle mySizePrint;

        private static bool antialias = true;
        /// <summary>
        /// Dots per inch handed to Utilities.MmXpx for the pace height and for the Seconds-mode
        /// width cap; 96 until setDpi or the Dpi setter changes it.
        /// </summary>
        private static float dpi = 96;

        #region Plus
        /// <summary>
        /// Arrow flag given to each rhythm strip ChangeLayout creates, and pushed to existing
        /// channels and strips by setShowArrow.
        /// </summary>
        static public bool showArrow = true;
        /// <summary>
        /// Separator width given to new strips and restored on each channel when setDisplayType
        /// switches back to Pixel; SelectZone also offsets selections between columns by it.
        /// </summary>
        static public int separatorWidth = 15;
        static public System.Drawing.Color separatorColor = System.Drawing.Color.FromArgb(255, 239, 107, 27); //arancione
        static public System.Drawing.Color selectColor = System.Drawing.Color.FromArgb(100, 90, 90, 90); //grigio
        /// <summary>
        /// Rhythm strips drawn below the lead grid. ChangeLayout replaces this list each time: one
        /// strip for the PLUS_II views, three for the PLUS_III views, none otherwise. Plot and
        /// PlotOffLine feed them the leads in iLeadsPositionPlus, in list order.
        /// </summary>
        static public System.Collections.Generic.List<Channel> channelsPlus = new System.Collections.Generic.List<Channel>();
        /// <summary>
        /// Grid background, created by Initialize; only display layouts resize it and hand its
        /// bitmap to the control.
        /// </summary>
        static public WallPaper wallpaper = null;
        #endregion

        /// <summary>
        /// Maps display slot to lead index within a frame, filled by setOrder from
        /// LeadFacility.Instance.Order. Example: if iLeadsOrder[0] is 2, the first channel draws
        /// Sample[frame][2]. Initialize sizes it to NrOfLeads before setOrder fills it.
        /// </summary>
        private static int[] iLeadsOrder;
        /// <summary>
        /// Lead index within a frame for each rhythm strip, in strip order, taken from
        /// LeadFacility.Instance.FindPosition by setOrder; PLUS_III layouts read three entries.
        /// </summary>
        private static int[] iLeadsPositionPlus = new int[3];

        // Evita che la resize della finestra possa andare oltre la traccia massima disponibile.
        static bool isSizeAlreadyCalled = false;
        /// <summary>
        /// Widest display width SizeToChange has received; it only grows, only display requests
        /// change it, and in Seconds mode it bounds the width laid out.
        /// </summary>
        static System.Drawing.Size MaxSize = new System.Drawing.Size(0, 0);

        /// <summary>
        /// SetLabelDemo appends MODE_PREVIEW to a label while previewMode is set, or else MODE_DEMO
        /// while demoMode is set.
        /// </summary>
        private static bool previewMode = false;
        private static bool demoMode = false;
        private const string MODE_DEMO = " DEMO DEMO DEMO DEMO DEMO DEMO DEMO DEMO DEMO DEMO";
        private const string MODE_PREVIEW = " PREVIEW MODE NOT SUITABLE FOR COMMERCIAL VERSION";

        private const string CLASS_NAME = "DisplayECGsingle";

        /// <summary>
        /// View that owns the grid, the bitmaps and the caliber overlay. Initialize clears its grid
        /// straight away, so the constructor stores it before calling Initialize.
        /// </summary>
        private viwDisplayECGsingle control;

        /// <summary>
        /// Raised by PlotPrint with a Dictionary&lt;int, List&lt;PointF&gt;&gt; as sender, keyed by
        /// channel index. The EventArgs is null when no batch since the last page reported a lead
        /// fail, and a new EventArgs when at least one did.
        /// </summary>
        public static event System.EventHandler PrintPageEvent;

        /// <summary>
        /// Invokes PrintPageEvent directly with the sender and arguments it is given.
        /// </summary>
        public static void PrintPage_Click(object page, System.EventArgs e)
        {
            PrintPageEvent(page, e);
        }

        /*---------------------------------------------------------------------------*
        *    PROPERTY
        * --------------------------------------------------------------------------*/
        #region DISPLAY LEAD PROPERTY
        private bool freeze = false;

        /// <summary>
        /// While true, SizeToChange ignores resizes coming from the user control in Seconds mode;
        /// Pixel mode and calls with callFromUserControl false are not affected.
        /// </summary>
        public bool Freeze
        {
            get { return freeze; }
            set
            {
                freeze = value;
            }
        }

        /// <summary>
        /// The getter reads only the first channel's flag; the setter writes every channel and
        /// rhythm strip, so they agree as long as only this setter changes them. With no channels
        /// the getter returns false.
        /// </summary>
        public bool DrawingOffBorderDisable
        {
            get
            {
                if (channels.Count() == 0)
                    return false;

                return channels[0].lead.DrawingOffBorderDisable;
            }

            set
            {
                for (int i = 0; i < channels.Count(); i++)
                {
                    channels[i].lead.DrawingOffBorderDisable = value;
                }
                if (channelsPlus != null)
                {
                    for (int i = 0; i < channelsPlus.Count(); i++)
                    {
                        channelsPlus[i].lead.DrawingOffBorderDisable = value;
                    }
                }
            }
        }

        public static Enumeration.DISPLAY_TYPE DisplayType
        {
            get { return displayType; }
        }

        /// <summary>
        /// Reads the grid colour that setGridColor writes, which is shared by every instance.
        /// </summary>
        public Enumeration.GRID_COLOR GridColor
        {
            get { return WallPaper.GridColor; }
        }

        public WallPaper WallPaper
        {
            get { return wallpaper; }
        }

        public bool IsReady
        {
            get { return isReady; }
        }

        /// <summary>
        /// Size of the last display layout; zero before the first SizeToChange with a non-empty
        /// rectangle.
        /// </summary>
        public System.Drawing.Size Size
        {
            get { return mySize.Size; }
        }

        /// <summary>
        /// These static setters only store values; nothing is laid out again until setOrder,
        /// Initialize or setLayout runs.
        /// </summary>
        public static bool Pediatric
        {
            set { pediatric = value; }
        }

        public static LEAD RhythmProgressLead
        {
            set { rhythmProgressLead = value; }
        }
        /// <summary>
        /// Accepts exactly three leads and copies them into the existing array; a value of any
        /// other length is ignored without error.
        /// </summary>
        public static LEAD[] RhythmLead
        {
            set
            {
                if (value.Length == 3)
                {
                    rhythmLeads[0] = value[0];
                    rhythmLeads[1] = value[1];
                    rhythmLeads[2] = value[2];
                }
            }
        }

        /// <summary>
        /// Stores the view without laying anything out; setLayout assigns it through here and then
        /// rebuilds the grid and the geometry.
        /// </summary>
        public Enumeration.LEADS_VIEW View
        {
            set { view = value; }
        }

        public static bool Antialias
        {
            get { return antialias; }
            set { antialias = value; }
        }

        /// <summary>
        /// Unlike setGain, this setter leaves the caliber overlay as drawn.
        /// </summary>
        public static double Gain
        {
            get { return gain; }
            set { gain = value; }
        }

        public static float Dpi
        {
            get { return dpi; }
            set { dpi = value; }
        }

        public static Enumeration.GRID GridType
        {
            set
            {
                gridType = value;
            }
        }

        public static int Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        public static Enumeration.LPFreq FilterMuscolar
        {
            set
            {
                filterMuscolar = value;
            }
        }

        public static Enumeration.LEADS_ORDER Order
        {
            set
            {
                order = value;
            }
        }
        #endregion

        /// <summary>
        /// Pixel span of the first channel, PointXEnd minus PointXStart, or 0 when channels is
        /// null. In WAVE_SINGOLA each row shows this many pixels of the single strip, which
        /// SelectZone relies on.
        /// </summary>
        public int LenghtInPxForChannel
        {
            get
            {
                int l = 0;
                if (channels != null && channels[0] != null)
                {
                    l = (channels.First().lead.PointXEnd - channels.First().lead.PointXStart);
                }
                return l;
            }
        }

        /// <summary>
        /// Row height used by SelectZone in WAVE_SINGOLA; every other view returns 0.
        /// </summary>
        public int HeightInPxForChannel
        {
            get
            {
                int h = 0;
                if (channels == null || channels[0] == null)
                    return h;

                switch (view)
                {
                    case Enumeration.LEADS_VIEW.WAVE_SINGOLA:
                        h = (int)(channels.First().Height);
                        break;
                }
                return h;
            }
        }

        /// <summary>
        /// Total trace width for the current view, read from channel 1, so at least two channels
        /// are needed. WAVE_SINGOLA rows are consecutive pieces of one strip, so its width is one
        /// span times the channel count, e.g. 500 × 12 = 6000. In Seconds mode the triple-column
        /// and PLUS views return the display width.
        /// </summary>
        public int LenghtInPx
        {
            get
            {
                int nrLeads = channels.Count();
                switch (view)
                {
                    case Enumeration.LEADS_VIEW.WAVE_SINGOLA:
                        return (channels[1].lead.PointXEnd - channels[1].lead.PointXStart) * nrLeads;

                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN:
                        if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                        {
                            return mySize.Width;
                        }
                        else
                        {
                            return (channels[1].lead.PointXEnd - channels[1].lead.PointXStart);
                        }
                    case Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN:
                    case Enumeration.LEADS_VIEW.WAVE_1_6_MACRO:
                        if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                            return channels[8].lead.PointXEnd - channels[1].lead.PointXStart * 2;
                        else
                            return (channels[1].lead.PointXEnd - channels[1].lead.PointXStart);
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS:
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II:
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_III:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_SIX_RHYTHM_ONETWO:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONE:
                        if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                            return mySize.Width;
                        else
                            return (channels[1].lead.PointXEnd - channels[1].lead.PointXStart);

                    default:
                        return (channels[1].lead.PointXEnd - channels[1].lead.PointXStart);
                }
            }
        }

        /// <summary>
        /// CanvasWidth of channel 1; SelectZone treats it as the extra room to the right of each
        /// row's span in WAVE_SINGOLA.
        /// </summary>
        public int LenghtCanvasInPx
        {
            get { return channels[1].CanvasWidth; }
        }

        /// <summary>
        /// Rebuilds the shared channel array with NrOfLeads channels, clears the grid, resets the
        /// display type to Pixel and isReady, then calls setOrder, which lays the grid out again
        /// for the current view. Anything already drawn or laid out is discarded, which
        /// setNumOfLeads and setRhythmLeads depend on to apply their change.
        /// </summary>
        public void Initialize()
        {
            displayType = Enumeration.DISPLAY_TYPE.Pixel;
            isReady = false;
            channels = new Channel[NrOfLeads];
            // Allocated here because setOrder fills one entry per slot and would fail on a null
            // array.
            iLeadsOrder = new int[NrOfLeads];
            for (int i = 0; i < NrOfLeads; i++)
            {
                channels[i] = new Channel(control);
            }

            control.myGrid.Children.Clear();
            control.myGrid.RowDefinitions.Clear();
            control.myGrid.RowDefinitions.Add(new RowDefinition());

            // setOrder ends in setLayout, which rebuilds the grid and calls SizeToChange with
            // mySize; before the first sizing mySize is empty, so no channel geometry is computed
            // yet.
            setOrder(order, pediatric, rhythmLeads, rhythmProgressLead);

            wallpaper = new WallPaper();
            // Registers calibri and arial at size 10 with BitmapFont each time Initialize runs.
            BitmapFont.RegisterFont("calibri", new int[] { 10 });
            BitmapFont.RegisterFont("arial", new int[] { 10 });
            HeightPaceInPx = Utilities.MmXpx(2d, Dpi);
        }

        /// <summary>
        /// Per-instance view. Field initializers run before the constructor body, so it is already
        /// SCATTER when the constructor calls Initialize, and the first layout uses the SCATTER
        /// grid unless setLayout changes it.
        /// </summary>
        private Enumeration.LEADS_VIEW view = Enumeration.LEADS_VIEW.SCATTER;

        /// <summary>
        /// One entry per PlotPrint call since the last page or the last ResetLeadsPointPrint; a
        /// single true entry marks the next page as having a lead fail.
        /// </summary>
        private List<bool> _printIsLeadFail = new List<bool>();

        /// <summary>
        /// Channel count that Initialize allocates; setNumOfLeads changes it and rebuilds
        /// everything.
        /// </summary>
        public byte NrOfLeads { get; set; } = 12;

        /// <summary>
        /// The view is stored first because Initialize immediately clears its grid and lays out
        /// through it.
        /// </summary>
        public DisplayECGsingle(viwDisplayECGsingle obj)
        {
            this.control = obj;
            Initialize();
        }

        #region method

        /// <summary>
        /// Walks interleaved x, y pairs, so points must have an even length. A pair whose x differs
        /// from the previous input pair's x, and the very first pair, are appended; a pair with the
        /// same x and a higher y than the previous input pair removes entries from the end of the
        /// kept list and appends itself instead; a same-x pair with a lower or equal y is dropped.
        /// </summary>
        private int[] TurningPoint(int[] points)
        {
            // -- converte una serie continua di punti nella migliore
            // approssimazione con segmenti di retta che non si sovrappongono
            int i;
            System.Drawing.Point p_M = new System.Drawing.Point(0, 0);
            List<int> p_t;
            int len_t;
            bool base_level_defined = true;

            p_t = new List<int>();
            len_t = 0;

            for (i = 0; i < points.Count(); i += 2)
            {
                // base_level_defined is true only on the first pass, which makes the first pair
                // always kept.
                if (p_M.X != points[i] ||
                    base_level_defined == true)
                {
                    /* se il punto non è al di fuori del piano abbandono la
                    minimizzazzione */
                    p_t.Add(points[i]);
                    p_t.Add(points[i + 1]);
                    len_t++;
                    base_level_defined = false;
                }
                else
                {
                    /* minimizzazzione se il punto non è al di fuori del piano */
                    if (p_M.Y < points[i + 1])
                    {
                        // Looking for the  maximum peak of our points
                        // we pick the higuest Y value
                        p_t.RemoveAt(len_t - 1);
                        p_t.RemoveAt(len_t - 1);

                        p_t.Add(points[i]);
                        p_t.Add(points[i + 1]);
                    }
                }

                // -- MEMORIZZO L'ULTIMO PUNTO IN POSIZIONE GIUSTA --
                // -- NON POSSO USARE p_M=(Point)points[i]; PERCHE' SOVRRASCRIVERETTI IL VALORE CON UN Point --
                // IN POSIZIONE SBAGLIATA (Y E Y)
                // perche Point invertiva le coordinate
                p_M.X = points[i];
                p_M.Y = points[i + 1];

            }

            return p_t.ToArray();
        }

        /// <summary>
        /// Same as the four-argument Plot with stop false.
        /// </summary>
        public void Plot(int[][] Sample, double[] Distance, bool[] paceMaker)
        {
            Plot(Sample, Distance, paceMaker, false);
        }

        /// <summary>
        /// Draws one batch of live frames. Sample is indexed [frame][lead] and Distance holds one x
        /// per frame, so both must cover the same frames; Sample needs at least one frame, because
        /// the lead count is read from Sample[0], and each frame must have that many leads.
        /// </summary>
        public void Plot(int[][] Sample, double[] Distance, bool[] paceMaker, bool stop)
        {
            // With stop set nothing is drawn and the bitmap stays as it is.
            if (stop)
                return;

            int NoFrames = Sample.Count();
            int nrLeads = Sample[0].Count();

            int[][] newSample = new int[nrLeads][];

            // Turns frame-major input into one array per lead of alternating x and y. Example:
            // Distance {0, 1.6} and Sample {{10, 20}, {11, 21}} give lead 0 the array {0, 10, 1,
            // 11}; the cast truncates 1.6 to 1.
            for (int i = 0; i < nrLeads; i++)
            {
                int x = 0, j = 0;
                newSample[i] = new int[NoFrames * 2];
                for (int a = 0; a < NoFrames; a++)
                {
                    newSample[i][x++] = (int)Distance[j++];
                    newSample[i][x++] = Sample[a][i];
                }
            }

            // One read-only context on the shared Lead bitmap serves every channel of the batch
            // and is released when the using block ends.
            using (BitmapContext context = Lead.wBitmap.GetBitmapContext(ReadWriteMode.ReadOnly))
            {
                System.Drawing.Rectangle[] aRect = null;

                for (int i = 0; i < channels.Length; i++)
                {
                    // Slot i draws the lead picked by iLeadsOrder; Start returns the areas it
                    // changed, of which entries 0 and 1 are read.
                    aRect = channels[i].Start(
                        context, newSample[iLeadsOrder[i]], paceMaker);

                    if (aRect != null)
                    {
                        for (int m = 0; m < 2; m++)
                        {
                            if (aRect[m] != System.Drawing.Rectangle.Empty)
                            {
                                // Each changed area is moved one pixel to the left, with its width
                                // unchanged, before being marked dirty on the shared bitmap.
                                System.Drawing.Rectangle iRect = new System.Drawing.Rectangle(
                                      aRect[m].X - 1,
                                      aRect[m].Y,
                                      aRect[m].Width,
                                      aRect[m].Height);
                                // A failure to mark an area dirty is logged at Debug level and the
                                // loops go on with the remaining areas and channels.
                                try
                                {
                                    Lead.wBitmap.AddDirtyRect(iRect);
                                }
                                catch (Exception ex)
                                {
                                    myLogger.Debug(ex);
                                }
                            }
                        }
                    }
                }

                // Rhythm strips draw the leads listed in iLeadsPositionPlus in strip order, so
                // that array needs an entry per strip; their changed areas are not marked dirty
                // here.
                int j = 0;
                foreach (Channel aChannel in channelsPlus)
                {
                    aRect = aChannel.Start(
                    context, newSample[iLeadsPositionPlus[j++]], paceMaker);
                }
            }
        }

        /// <summary>
        /// Feeds one batch to the print buffers and, once a channel reports its buffer full, hands
        /// the collected points to PrintPageEvent. Batches accumulate until that happens; each
        /// call's isLeadFail is kept until a page is raised or ResetLeadsPointPrint runs. The
        /// interleaving of x and y is the same as in Plot.
        /// </summary>
        public void PlotPrint(short[][] Sample, double[] Distance, bool isLeadFail)
        {
            int NoFrames = Sample.Count();
            int nrLeads = Sample[0].Count();

            int[][] newSample = new int[nrLeads][];
            int nrChannel = channels.Count();

            // Recorded before anything is buffered, so a failed batch counts toward the next page
            // even when it fills no buffer.
            _printIsLeadFail.Add(isLeadFail);
            bool load = false;
            for (int i = 0; i < nrLeads; i++)
            {
                int x = 0, j = 0;
                newSample[i] = new int[NoFrames * 2];
                for (int a = 0; a < NoFrames; a++)
                {
                    newSample[i][x++] = (int)Distance[j++];
                    newSample[i][x++] = Sample[a][i];
                }
            }
            // Visible channels are fed in slot order and the loop stops at the first StartPrint
            // that returns true, so channels after it get nothing from this batch. A hidden
            // channel leaves load as the previous channel set it.
            for (int i = 0; i < nrChannel; i++)
            {
                if (channels[i].lead.Visible)
                {
                    load = channels[i].StartPrint(newSample[iLeadsOrder[i]]);
                }

                if (load)
                    break;
            }

            // Almeno una traccia è stata acquisita
            if (load)
            {
                // Maps channel index to that channel's page of points; only visible channels with
                // at least two buffered points get an entry.
                Dictionary<int, List<System.Drawing.PointF>> returnValue = new Dictionary<int, List<System.Drawing.PointF>>();

                for (int i = 0; i < nrChannel; i++)
                {
                    // j is the buffer length minus one, so the last point stays in the buffer and
                    // becomes the first point of the next page. Example: 5 buffered points give a
                    // page of points 0 to 3, and point 4 remains.
                    int j = channels[i].lead.aNextPrint.Count - 1;
                    // A buffer holding one point or none gives j of 0 or less and is skipped.
                    if (channels[i].lead.Visible && j > 0)
                    {
                        // GetRange copies the points into a new list, so the list handed to the
                        // print handler does not change when RemoveRange trims the channel buffer.
                        var a = channels[i].lead.aNextPrint.GetRange(0, j);

                        try
                        {
                            channels[i].lead.aNextPrint.RemoveRange(0, j);
                        }
                        catch (Exception ex)
                        {
                            // A failure to trim is logged as a warning; the copied page is still
                            // added to the result.
                            myLogger.Warn(ex);
                        }
                        returnValue.Add(i, a);
                    }
                }

                // No event is raised when no channel has points or the first channel's page is
                // empty; the lead-fail entries are then kept and count toward the next page.
                if (returnValue.Count() == 0 || returnValue.First().Value.Count() == 0)
                    return;

                // The page is marked as failed when any batch since the last page failed.
                bool isLeadFails = false;
                for (int i = 0; i < _printIsLeadFail.Count; i++)
                {
                    if (_printIsLeadFail[i])
                    {
                        isLeadFails = true;
                        break;
                    }
                }
                // The fail entries are renewed before the event is raised, so the next page starts
                // with none.
                _printIsLeadFail = new List<bool>();
                // Subscribers read the fail state from the EventArgs argument: null means no
                // failed batch, a new EventArgs means at least one.
                if (!isLeadFails)
                    DisplayECGsingle.PrintPage_Click(returnValue, null);
                else
                    DisplayECGsingle.PrintPage_Click(returnValue, new EventArgs());
            }
        }

        /// <summary>
        /// Draws a stored recording in one pass for the current view. Bookmark and PaceMaker hold x
        /// positions in the same units as Distance. Bookmarks become indices into each channel's
        /// interleaved array, pacemaker marks become rounded x values, and both go to StartOffLine
        /// with the samples.
        /// </summary>
        public void PlotOffLine(short[][] Sample, double[] Distance, bool ResetPrec, List<double> Bookmark, List<double> PaceMaker)
        {
            int NoFrames = Sample.Count();
            int nrLeads = Sample[0].Count();

            int[][] newSample = new int[nrLeads][];
            int[][] newSampleRhythm = null;
            Dictionary<ushort, int>[] dictionaryIndexBookmark = null;
            // Collects pacemaker x positions for one call; in the column views it keeps growing
            // across columns and every channel receives the same list.
            List<int> paceMaker = new List<int>();

            // Set when a bookmark lies between two samples and is at least as close to the later
            // one; the next bookmark check, for the next bookmark of this sample or the first of
            // the next sample, then records index h − 2 under the key it is examining.
            bool removePointBMk = false;
            bool removePointRhythm = false;
            // x of the last recorded bookmark; the cases that test it take a straddled bookmark
            // only when the current x is more than 2 past it.
            double oldDistanceBmk = 0;
            double oldDistanceRhythm = 0;
            int nrChannel = channels.Count();

            using (BitmapContext context = Lead.wBitmap.GetBitmapContext())
            {
                switch (view)
                {
                    // One lead, rhythmProgressLead, is cut into consecutive pieces, one per
                    // channel, each as wide as the channel's span, with x measured from the start
                    // of its piece. Each channel keeps its own bookmark dictionary and pacemaker
                    // list.
                    case Enumeration.LEADS_VIEW.WAVE_SINGOLA:
                        {
                            List<List<int>> rhythmTrack = new List<List<int>>();
                            dictionaryIndexBookmark = new Dictionary<ushort, int>[nrChannel];

                            oldDistanceBmk = 0;

                            int h = 0, g = 0;

                            for (int i = 0; i < nrChannel; i++)
                            {
                                newSample[i] = new int[NoFrames * 2];
                                dictionaryIndexBookmark[i] = new Dictionary<ushort, int>();
                                rhythmTrack.Add(new List<int>());
                            }
                            for (int i = 0; i < NoFrames; i++)
                            {
                                // Moves to the next channel once x reaches the end of the current
                                // piece. Example: spans of 500 and Distance 1000.4 while filling
                                // channel 1 reach 1000, so channel 1 is trimmed to what was
                                // written and the sample goes to channel 2 at x round(1000.4 −
                                // 1000) = 0. Only one channel is advanced per sample.
                                if (Distance[i] >= ((channels[g].lead.PointXEnd - channels[g].lead.PointXStart) * (g + 1)))
                                {
                                    // Trims the finished channel to the values written, since each
                                    // array was sized for every frame.
                                    Array.Resize(ref newSample[g], h);
                                    g++;
                                    h = 0;
                                }

                                newSample[g][h++] = (int)Math.Round(Distance[i] - ((channels[g].lead.PointXEnd - channels[g].lead.PointXStart) * (g)));
                                newSample[g][h++] = Sample[i][(int)rhythmProgressLead];

                                // Marcatore
                                // Serie singola viene visualizzato su tutti i canali
                                if (i != 0)
                                {
                                    // Skipped for the first frame because the straddle test reads
                                    // Distance[i − 1]. A bookmark is tied to index h − 2, the x
                                    // slot of the sample just written, in the current channel's
                                    // dictionary; an older entry for the same bookmark is removed
                                    // first, so the latest one wins.
                                    for (ushort b = 0; b < Bookmark.Count; b++)
                                    {
                                        // An exact x match, or a mark deferred by the previous
                                        // check, is recorded at the current sample.
                                        if (Distance[i] == Bookmark[b] || removePointBMk)
                                        {
                                            if (dictionaryIndexBookmark[g].ContainsKey(b))
                                            {
                                                dictionaryIndexBookmark[g].Remove(b);
                                            }
                                            dictionaryIndexBookmark[g].Add(b, h - 2);
                                            removePointBMk = false;
                                            oldDistanceBmk = Distance[i];
                                        }
                                        else if (Distance[i - 1] < Bookmark[b] & Distance[i] > Bookmark[b] && oldDistanceBmk + 2 < Distance[i])
                                        {
                                            // Example: previous x 10, current 14. A bookmark at 11
                                            // gives 3 > 1, so it is recorded at the current sample
                                            // at once; one at 13 gives 1 > 3, false, so
                                            // removePointBMk defers it to the next check.
                                            if (Distance[i] - Bookmark[b] > Bookmark[b] - Distance[i - 1])
                                            {
                                                if (dictionaryIndexBookmark[g].ContainsKey(b))
                                                {
                                                    dictionaryIndexBookmark[g].Remove(b);
                                                }
                                                dictionaryIndexBookmark[g].Add(b, h - 2);
                                                oldDistanceBmk = Distance[i];
                                            }
                                            else
                                            {
                                                removePointBMk = true;
                                            }
                                        }
                                    }
                                }

                                // Pacemaker
                                if (i != 0)
                                {
                                    // Pacemaker marks follow the same exact, straddle and deferred
                                    // rules with their own flag and spacing, but store the x
                                    // relative to the channel's piece instead of an index.
                                    for (ushort j = 0; j < PaceMaker.Count; j++)
                                    {
                                        if (Distance[i] == PaceMaker[j] || removePointRhythm)
                                        {
                                            if (rhythmTrack[g].Contains(j))
                                                rhythmTrack[g].Remove(j);

                                            // MidpointRounding.ToEven rounds halves to the even
                                            // neighbour: x 1002.5 on channel 2 with spans of 500
                                            // gives round(2.5) = 2, and 3.5 would give 4.
                                            rhythmTrack[g].Add((int)Math.Round(
                                                    Distance[i] - ((channels[g].lead.PointXEnd - channels[g].lead.PointXStart) * (g)),
                                                    MidpointRounding.ToEven));

                                            removePointRhythm = false;
                                            oldDistanceRhythm = Distance[i];
                                        }
                                        else if (Distance[i - 1] < PaceMaker[j] & Distance[i] > PaceMaker[j] && oldDistanceRhythm + 2 < Distance[i])
                                        {
                                            if (Distance[i] - PaceMaker[j] > PaceMaker[j] - Distance[i - 1])
                                            {
                                                if (rhythmTrack[g].Contains(j))
                                                    rhythmTrack[g].Remove(j);

                                                rhythmTrack[g].Add((int)Math.Round(
                                                    Distance[i] - ((channels[g].lead.PointXEnd - channels[g].lead.PointXStart) * (g)),
                                                    MidpointRounding.ToEven));
                                                oldDistanceRhythm = Distance[i];
                                            }
                                            else
                                            {
                                                removePointRhythm = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // Trims the last channel filled; channels after it keep full-length
                            // arrays of zeros.
                            Array.Resize(ref newSample[g], h);

                            // Each channel is drawn with its own piece, its own bookmark indices
                            // and its own pacemaker positions.
                            for (int i = 0; i < nrChannel; i++)
                            {
                                channels[i].StartOffLine(context, newSample[i], dictionaryIndexBookmark[i], rhythmTrack[i]);
                            }
                        }
                        break;
                    // Draws the three rhythm leads full width, one per channel, and every frame is
                    // written, so no trim is needed. Pacemaker and bookmark marks are worked out
                    // on the first strip only and shared by all three; g runs in step with j.
                    case Enumeration.LEADS_VIEW.WAVE_RHYTHM:
                        {
                            dictionaryIndexBookmark = new Dictionary<ushort, int>[1];
                            dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();

                            for (int k = 0; k < 3; k++)
                            {
                                oldDistanceBmk = 0;
                                int h = 0;
                                int g = 0;
                                newSample[iLeadsPositionPlus[k]] = new int[NoFrames * 2];
                                for (int j = 0; j < NoFrames; j++)
                                {
                                    newSample[iLeadsPositionPlus[k]][h++] = (int)Math.Round(Distance[g]);
                                    newSample[iLeadsPositionPlus[k]][h++] = Sample[j][iLeadsPositionPlus[k]];

                                    if (k == 0 & j != 0)
                                    {
                                        for (ushort p = 0; p < PaceMaker.Count; p++)
                                        {
                                            // Only exact x matches count as pacemaker marks in
                                            // this case.
                                            if (PaceMaker[p] == Distance[g])
                                            {
                                                paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                            }
                                        }
                                    }

                                    // Marcatore
                                    if (k == 0 & j != 0)
                                    {
                                        for (ushort b = 0; b < Bookmark.Count; b++)
                                        {
                                            if (Distance[g] == Bookmark[b] || removePointBMk)
                                            {
                                                if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                {
                                                    dictionaryIndexBookmark[0].Remove(b);
                                                }
                                                dictionaryIndexBookmark[0].Add(b, h - 2);
                                                removePointBMk = false;
                                                oldDistanceBmk = Distance[g];
                                            }
                                            else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b] && oldDistanceBmk + 2 < Distance[g])
                                            {
                                                if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                {
                                                    if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                    {
                                                        dictionaryIndexBookmark[0].Remove(b);
                                                    }
                                                    dictionaryIndexBookmark[0].Add(b, h - 2);
                                                    oldDistanceBmk = Distance[g];
                                                }
                                                else
                                                {
                                                    removePointBMk = true;
                                                }
                                            }
                                        }
                                    }
                                    g++;
                                }
                            }

                            for (int k = 0; k < 3; k++)
                            {
                                // Channel k draws rhythm lead k, with the shared bookmarks and
                                // pacemaker list.
                                channels[k].StartOffLine(context, newSample[iLeadsPositionPlus[k]], dictionaryIndexBookmark[0], paceMaker);
                            }
                        }
                        break;
                    // Each channel gets the samples of its own lead. In Seconds mode the bookmark
                    // dictionary is replaced at channels 6 and 12, so each column's marks are
                    // worked out afresh on its first channel, while the pacemaker list keeps
                    // growing across columns.
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN:
                        {
                            dictionaryIndexBookmark = new Dictionary<ushort, int>[1];
                            dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();

                            for (int i = 0; i < nrChannel; i++)
                            {
                                if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                                {
                                    if (i == 6 || i == 12)
                                    {
                                        dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();
                                    }
                                }

                                oldDistanceBmk = 0;
                                int h = 0;
                                int g = 0;

                                newSample[iLeadsOrder[i]] = new int[NoFrames * 2];
                                for (int j = 0; j < NoFrames; j++)
                                {
                                    if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                                    {
                                        // Keeps only the samples in this channel's x range,
                                        // extended left by its CanvasWidth. Example: PointXStart
                                        // 400, PointXEnd 799 and CanvasWidth 20 keep x from 380 to
                                        // 799; g still advances for samples that are skipped.
                                        if (Distance[g] + channels[i].CanvasWidth >= channels[i].lead.PointXStart && Distance[g] <= channels[i].lead.PointXEnd)
                                        {
                                            newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                            newSample[iLeadsOrder[i]][h++] = Sample[j][iLeadsOrder[i]];

                                            // Marks are worked out on the first channel of each
                                            // column (0, 6 or 12).
                                            if ((i == 0 | i == 6 | i == 12) && j != 0)
                                            {
                                                for (ushort p = 0; p < PaceMaker.Count; p++)
                                                {
                                                    if (PaceMaker[p] == Distance[g])
                                                    {
                                                        paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                                    }
                                                }
                                            }

                                            if ((i == 0 | i == 6 | i == 12) && j != 0)
                                            {
                                                for (ushort b = 0; b < Bookmark.Count(); b++)
                                                {
                                                    if (Distance[g] == Bookmark[b] || removePointBMk)
                                                    {
                                                        if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                        {
                                                            dictionaryIndexBookmark[0].Remove(b);
                                                        }
                                                        dictionaryIndexBookmark[0].Add(b, h - 2);
                                                        removePointBMk = false;
                                                        oldDistanceBmk = Distance[g];
                                                    }
                                                    else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b])
                                                    {
                                                        // In this case a straddled bookmark is taken without
                                                        // the 2-pixel spacing test.
                                                        if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                        {
                                                            if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                            {
                                                                dictionaryIndexBookmark[0].Remove(b);
                                                            }
                                                            dictionaryIndexBookmark[0].Add(b, h - 2);
                                                            oldDistanceBmk = Distance[g];
                                                        }
                                                        else
                                                        {
                                                            removePointBMk = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        g++;
                                    }
                                    else
                                    {
                                        // In Pixel mode every frame is kept and marks come only
                                        // from channel 0.
                                        newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                        newSample[iLeadsOrder[i]][h++] = Sample[j][iLeadsOrder[i]];

                                        if (i == 0 && j != 0)
                                        {
                                            for (ushort p = 0; p < PaceMaker.Count; p++)
                                            {
                                                if (PaceMaker[p] == Distance[g])
                                                {
                                                    paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                                }
                                            }
                                        }

                                        // Marcatore
                                        if (i == 0 && j != 0)
                                        {
                                            for (ushort b = 0; b < Bookmark.Count; b++)
                                            {
                                                if (Distance[g] == Bookmark[b] || removePointBMk)
                                                {
                                                    if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                    {
                                                        dictionaryIndexBookmark[0].Remove(b);
                                                    }
                                                    dictionaryIndexBookmark[0].Add(b, h - 2);
                                                    removePointBMk = false;
                                                    oldDistanceBmk = Distance[g];
                                                }
                                                else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b])
                                                {
                                                    if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                    {
                                                        if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                        {
                                                            dictionaryIndexBookmark[0].Remove(b);
                                                        }
                                                        dictionaryIndexBookmark[0].Add(b, h - 2);
                                                        oldDistanceBmk = Distance[g];
                                                    }
                                                    else
                                                    {
                                                        removePointBMk = true;
                                                    }
                                                }
                                            }
                                        }
                                        g++;
                                    }
                                }

                                // Shrinks the array to the samples kept; in Pixel mode this is the
                                // full length.
                                Array.Resize(ref newSample[iLeadsOrder[i]], h);

                                channels[i].StartOffLine(context, newSample[iLeadsOrder[i]], dictionaryIndexBookmark[0], paceMaker);
                            }
                        }
                        break;
                    // Same scheme with two columns: in Seconds mode marks restart at channel 6,
                    // and channels 0 and 6 each add pacemaker and bookmark marks for their column.
                    case Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN:
                    case Enumeration.LEADS_VIEW.WAVE_1_6_MACRO:
                        {
                            dictionaryIndexBookmark = new Dictionary<ushort, int>[1];
                            dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();

                            for (int i = 0; i < nrChannel; i++)
                            {
                                if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                                {
                                    if (i == 6)
                                    {
                                        dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();
                                    }
                                }
                                oldDistanceBmk = 0;
                                int h = 0;
                                int g = 0;
                                newSample[iLeadsOrder[i]] = new int[NoFrames * 2];
                                for (int index = 0; index < NoFrames; index++)
                                {
                                    if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                                    {
                                        if (Distance[g] + channels[i].CanvasWidth >= channels[i].lead.PointXStart && Distance[g] <= channels[i].lead.PointXEnd)
                                        {
                                            newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                            newSample[iLeadsOrder[i]][h++] = Sample[index][iLeadsOrder[i]];
                                            if ((i == 0 | i == 6) && index != 0)
                                            {
                                                for (ushort p = 0; p < PaceMaker.Count; p++)
                                                {
                                                    if (PaceMaker[p] == Distance[g])
                                                    {
                                                        paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                                    }
                                                }
                                            }

                                            if ((i == 0 | i == 6) && index != 0)
                                            {
                                                for (ushort b = 0; b < Bookmark.Count; b++)
                                                {
                                                    if (Distance[g] == Bookmark[b] || removePointBMk)
                                                    {
                                                        if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                        {
                                                            dictionaryIndexBookmark[0].Remove(b);
                                                        }
                                                        dictionaryIndexBookmark[0].Add(b, h - 2);
                                                        removePointBMk = false;
                                                        oldDistanceBmk = Distance[g];
                                                    }
                                                    else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b])
                                                    {
                                                        if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                        {
                                                            if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                            {
                                                                dictionaryIndexBookmark[0].Remove(b);
                                                            }
                                                            dictionaryIndexBookmark[0].Add(b, h - 2);
                                                            oldDistanceBmk = Distance[g];
                                                        }
                                                        else
                                                        {
                                                            removePointBMk = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        g++;
                                    }
                                    else
                                    {
                                        newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                        newSample[iLeadsOrder[i]][h++] = Sample[index][iLeadsOrder[i]];

                                        if (i == 0 && index != 0)
                                        {
                                            for (ushort p = 0; p < PaceMaker.Count; p++)
                                            {
                                                if (PaceMaker[p] == Distance[g])
                                                {
                                                    paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                                }
                                            }
                                        }

                                        // Marcatore
                                        if (i == 0 && index != 0)
                                        {
                                            for (ushort b = 0; b < Bookmark.Count; b++)
                                            {
                                                // Pixel mode here indexes Distance by index, which
                                                // equals g, and leaves the loop at the first
                                                // bookmark that matches or straddles, so at most one
                                                // bookmark is handled per sample.
                                                if (Distance[index] == Bookmark[b] || removePointBMk)
                                                {
                                                    if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                    {
                                                        dictionaryIndexBookmark[0].Remove(b);
                                                    }
                                                    dictionaryIndexBookmark[0].Add(b, h - 2);
                                                    removePointBMk = false;
                                                    oldDistanceBmk = Distance[g];
                                                    break;
                                                }
                                                else if (Distance[index - 1] < Bookmark[b] & Bookmark[b] < Distance[index])
                                                {
                                                    if (Distance[index] - Bookmark[b] > Bookmark[b] - Distance[index - 1])
                                                    {
                                                        if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                        {
                                                            dictionaryIndexBookmark[0].Remove(b);
                                                        }
                                                        dictionaryIndexBookmark[0].Add(b, h - 2);
                                                        oldDistanceBmk = Distance[index];
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        removePointBMk = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        g++;
                                    }
                                }

                                Array.Resize(ref newSample[iLeadsOrder[i]], h);

                                channels[i].StartOffLine(context, newSample[iLeadsOrder[i]], dictionaryIndexBookmark[0], paceMaker);
                            }
                        }
                        break;
                    // Grid channels follow the column scheme with three rows per column, so in
                    // Seconds mode marks restart at channels 3, 6, 9 and 12. Rhythm strips are
                    // then filled with every frame and drawn after the grid.
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS:
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II:
                    case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_III:
                    case Enumeration.LEADS_VIEW.FOUR_COLUMN_SIX_RHYTHM_ONETWO:
                        {
                            // Indexed by lead position like newSample, and filled only at the
                            // leads of the rhythm strips.
                            newSampleRhythm = new int[nrLeads][];
                            dictionaryIndexBookmark = new Dictionary<ushort, int>[1];
                            dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();

                            for (int i = 0; i < nrChannel; i++)
                            {
                                if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                                {
                                    if (i == 3 | i == 6 | i == 9 | i == 12)
                                    {
                                        dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();
                                    }
                                }

                                oldDistanceBmk = 0;
                                int h = 0;
                                int g = 0;

                                newSample[iLeadsOrder[i]] = new int[NoFrames * 2];
                                for (int j = 0; j < NoFrames; j++)
                                {
                                    if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                                    {
                                        if (Distance[g] + channels[i].CanvasWidth >= channels[i].lead.PointXStart && Distance[g] <= channels[i].lead.PointXEnd)
                                        {
                                            newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                            newSample[iLeadsOrder[i]][h++] = Sample[j][iLeadsOrder[i]];

                                            // Pacemaker marks come from the first channel of every
                                            // column, 0, 3, 6, 9 and 12, in both modes; bookmarks
                                            // in Pixel mode come from channel 0 only.
                                            if ((i == 0 | i == 3 | i == 6 | i == 9 | i == 12) && j != 0)
                                            {
                                                for (ushort p = 0; p < PaceMaker.Count; p++)
                                                {
                                                    if (PaceMaker[p] == Distance[g])
                                                    {
                                                        paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                                    }
                                                }
                                            }

                                            if ((i == 0 | i == 3 | i == 6 | i == 9 | i == 12) && j != 0)
                                            {
                                                for (ushort b = 0; b < Bookmark.Count(); b++)
                                                {
                                                    if (Distance[g] == Bookmark[b] || removePointBMk)
                                                    {
                                                        if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                        {
                                                            dictionaryIndexBookmark[0].Remove(b);
                                                        }
                                                        dictionaryIndexBookmark[0].Add(b, h - 2);
                                                        removePointBMk = false;
                                                        oldDistanceBmk = Distance[g];
                                                    }
                                                    else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b])
                                                    {
                                                        if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                        {
                                                            if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                            {
                                                                dictionaryIndexBookmark[0].Remove(b);
                                                            }
                                                            dictionaryIndexBookmark[0].Add(b, h - 2);
                                                            oldDistanceBmk = Distance[g];
                                                        }
                                                        else
                                                        {
                                                            removePointBMk = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        g++;
                                    }
                                    else
                                    {
                                        newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                        newSample[iLeadsOrder[i]][h++] = Sample[j][iLeadsOrder[i]];

                                        if ((i == 0 | i == 3 | i == 6 | i == 9 | i == 12) && j != 0)
                                        {
                                            for (ushort p = 0; p < PaceMaker.Count; p++)
                                            {
                                                if (PaceMaker[p] == Distance[g])
                                                {
                                                    paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                                }
                                            }
                                        }
                                        // Marcatore
                                        if (i == 0 && j != 0)
                                        {
                                            for (ushort b = 0; b < Bookmark.Count; b++)
                                            {
                                                if (Distance[g] == Bookmark[b] || removePointBMk)
                                                {
                                                    if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                    {
                                                        dictionaryIndexBookmark[0].Remove(b);
                                                    }
                                                    dictionaryIndexBookmark[0].Add(b, h - 2);
                                                    removePointBMk = false;
                                                    oldDistanceBmk = Distance[g];
                                                }
                                                else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b])
                                                {
                                                    if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                    {
                                                        if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                        {
                                                            dictionaryIndexBookmark[0].Remove(b);
                                                        }
                                                        dictionaryIndexBookmark[0].Add(b, h - 2);
                                                        oldDistanceBmk = Distance[g];
                                                    }
                                                    else
                                                    {
                                                        removePointBMk = true;
                                                    }
                                                }
                                            }
                                        }
                                        g++;
                                    }
                                }

                                Array.Resize(ref newSample[iLeadsOrder[i]], h);

                                channels[i].StartOffLine(context, newSample[iLeadsOrder[i]], dictionaryIndexBookmark[0], paceMaker);
                            }

                            // Traccia Ritmo
                            for (int i = 0; i < channelsPlus.Count(); i++)
                            {
                                // Each rhythm strip gets every frame of its lead at full width.
                                // Bookmarks from the first strip go into the same dictionary the
                                // grid used last, this time with the 2-pixel spacing test.
                                oldDistanceBmk = 0;
                                int h = 0;
                                int g = 0;

                                newSampleRhythm[iLeadsPositionPlus[i]] = new int[NoFrames * 2];
                                for (int j = 0; j < NoFrames; j++)
                                {
                                    newSampleRhythm[iLeadsPositionPlus[i]][h++] = (int)Math.Round(Distance[g]);
                                    newSampleRhythm[iLeadsPositionPlus[i]][h++] = Sample[j][iLeadsPositionPlus[i]];

                                    // Marcatore
                                    if (i == 0 && j != 0)
                                    {
                                        for (ushort b = 0; b < Bookmark.Count; b++)
                                        {
                                            if (Distance[g] == Bookmark[b] || removePointBMk)
                                            {
                                                if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                {
                                                    dictionaryIndexBookmark[0].Remove(b);
                                                }
                                                dictionaryIndexBookmark[0].Add(b, h - 2);
                                                removePointBMk = false;
                                                oldDistanceBmk = Distance[g];
                                            }
                                            else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b] && oldDistanceBmk + 2 < Distance[g])
                                            {
                                                if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                {
                                                    if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                    {
                                                        dictionaryIndexBookmark[0].Remove(b);
                                                    }
                                                    dictionaryIndexBookmark[0].Add(b, h - 2);
                                                    oldDistanceBmk = Distance[g];
                                                }
                                                else
                                                {
                                                    removePointBMk = true;
                                                }
                                            }
                                        }
                                    }
                                    g++;
                                }
                                channelsPlus[i].StartOffLine(context, newSampleRhythm[iLeadsPositionPlus[i]], dictionaryIndexBookmark[0], paceMaker);
                            }
                        }
                        break;
                    // Every channel gets every frame of its lead and marks come from channel 0;
                    // the channels are drawn only after all arrays are built.
                    default:
                        {
                            dictionaryIndexBookmark = new Dictionary<ushort, int>[1];
                            dictionaryIndexBookmark[0] = new Dictionary<ushort, int>();
                            for (int i = 0; i < nrChannel; i++)
                            {
                                oldDistanceBmk = 0;
                                int h = 0;
                                int g = 0;

                                newSample[iLeadsOrder[i]] = new int[NoFrames * 2];
                                for (int j = 0; j < NoFrames; j++)
                                {
                                    newSample[iLeadsOrder[i]][h++] = (int)Math.Round(Distance[g]);
                                    newSample[iLeadsOrder[i]][h++] = Sample[j][iLeadsOrder[i]];

                                    // Pacemaker matches are checked from the first frame here,
                                    // since that test does not read the previous x; bookmarks
                                    // still skip frame 0 because their straddle test does.
                                    if (i == 0)
                                    {
                                        for (ushort p = 0; p < PaceMaker.Count; p++)
                                        {
                                            if (PaceMaker[p] == Distance[g])
                                            {
                                                paceMaker.Add((int)Math.Round(Distance[g], MidpointRounding.ToEven));
                                            }
                                        }
                                    }
                                    if (i == 0 && j != 0)
                                    {
                                        for (ushort b = 0; b < Bookmark.Count; b++)
                                        {
                                            if (Distance[g] == Bookmark[b] || removePointBMk)
                                            {
                                                if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                {
                                                    dictionaryIndexBookmark[0].Remove(b);
                                                }
                                                dictionaryIndexBookmark[0].Add(b, h - 2);
                                                removePointBMk = false;
                                                oldDistanceBmk = Distance[g];
                                            }
                                            else if (Distance[g - 1] < Bookmark[b] & Distance[g] > Bookmark[b] && oldDistanceBmk + 2 < Distance[g])
                                            {
                                                if (Distance[g] - Bookmark[b] > Bookmark[b] - Distance[g - 1])
                                                {
                                                    if (dictionaryIndexBookmark[0].ContainsKey(b))
                                                    {
                                                        dictionaryIndexBookmark[0].Remove(b);
                                                    }
                                                    dictionaryIndexBookmark[0].Add(b, h - 2);
                                                    oldDistanceBmk = Distance[g];
                                                }
                                                else
                                                {
                                                    removePointBMk = true;
                                                }
                                            }
                                        }
                                    }
                                    g++;
                                }
                            }

                            // Drawn after the loop, so each channel receives the complete bookmark
                            // dictionary and pacemaker list.
                            for (int i = 0; i < nrChannel; i++)
                            {
                                channels[i].StartOffLine(context, newSample[iLeadsOrder[i]], dictionaryIndexBookmark[0], paceMaker);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Lays the display out again at its current size, which hides and resets every channel,
        /// then clears the shared trace bitmap. Nothing happens before the first layout, while
        /// mySize has no width or height.
        /// </summary>
        public void Clear()
        {
            if (mySize.Width != 0 && mySize.Height != 0)
            {
                this.SizeToChange(mySize, Enumeration.OUTPUT_TYPE.DISPLAY, false);
                Lead.Clear();
            }
        }

        /// <summary>
        /// Entry point for every size change, for display or print. Lead.Disable is set while the
        /// channels are laid out again and cleared afterwards. A return before the layout, which
        /// happens in Seconds mode, leaves Lead.Disable and isReady unchanged.
        /// </summary>
        public void SizeToChange(System.Drawing.Rectangle size, Enumeration.OUTPUT_TYPE OutputType, bool callFromUserControl)
        {
            // An empty rectangle, such as mySize before any layout, leaves everything as it is.
            if (size.IsEmpty)
            {
                return;
            }
            // MaxSize only grows and only from display requests. Example: requests of 800 and then
            // 600 leave it at 800.
            if (OutputType == Enumeration.OUTPUT_TYPE.DISPLAY && MaxSize.Width < size.Width)
            {
                MaxSize.Width = size.Width;
            }

            if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
            {
                // Problema della dimensione corretta viene chieto chiamato il metodo
                if (callFromUserControl)
                {
                    if (freeze)
                        return;

                    // A display layout sets isSizeAlreadyCalled; the next user-control call clears
                    // it and stops here if the size has not changed, so the same size is not laid
                    // out twice in a row. A different size is stored in mySize before the layout
                    // runs.
                    if (isSizeAlreadyCalled)
                    {
                        isSizeAlreadyCalled = false;
                        if (mySize == size)
                            return;

                        mySize = size;
                    }
                }
            }

            // Lead.Disable stays true while the channels are re-initialised and is cleared at the
            // end.
            Lead.Disable = true;

            // Questo if deve per forza stare dopo il controllo sulla dimensione corretta.
            if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                this.SizeChangedSeconds(size, OutputType, callFromUserControl);
            else
                this.SizeChangedPixel(size, OutputType, callFromUserControl);

            // Only display layouts arm the same-size check for the next user-control call.
            if (OutputType == Enumeration.OUTPUT_TYPE.DISPLAY)
                isSizeAlreadyCalled = true;

            Lead.Disable = false;

            isReady = true;
        }

        /// <summary>
        /// For display, the width is capped and the control is asked for the resulting size; print
        /// goes to the common layout without a cap, and display then continues through
        /// SizeChangedPixel.
        /// </summary>
        private void SizeChangedSeconds(System.Drawing.Rectangle size, Enumeration.OUTPUT_TYPE OutputType, bool callFromUserControl = false)
        {
            if (OutputType == Enumeration.OUTPUT_TYPE.DISPLAY)
            {
                int wiSecond = Utilities.MmXpx(rate * 10, Dpi);

                // Takes the smaller of MaxSize.Width and the rate width. Example: MaxSize.Width
                // 1200 with MmXpx returning 945 lays out 945 pixels; MaxSize.Width 800 lays out
                // 800.
                if (MaxSize.Width > wiSecond)
                    size.Width = wiSecond;
                else
                    size.Width = MaxSize.Width;

                control.WidthRequest = size.Width;
                control.HeightRequest = size.Height;
            }

            if (OutputType == Enumeration.OUTPUT_TYPE.PRINT)
            {
                SizeChangedSeconds_Print(size, callFromUserControl);
                return;
            }

            // Display in Seconds mode continues with the same layout as Pixel mode, at the capped
            // width.
            SizeChangedPixel(size, OutputType, callFromUserControl);
        }

        /// <summary>
        /// Print layout in Seconds mode uses the common layout with the width as given.
        /// </summary>
        private void SizeChangedSeconds_Print(System.Drawing.Rectangle size, bool callFromUserControl = false)
        {
            SizeChangedPixel_Universal(size, Enumeration.OUTPUT_TYPE.PRINT, callFromUserControl);
        }

        /// <summary>
        /// Computes each channel's x range, row y and vertical bounds for the current view and
        /// passes them to Channel.Initialize with the column index. Display layouts first hide and
        /// reset every channel, then re-show the ones the view uses, and store the size in mySize;
        /// print layouts store it in mySizePrint. Both end by resetting the print buffers.
        /// </summary>
        private void SizeChangedPixel_Universal(System.Drawing.Rectangle size, Enumeration.OUTPUT_TYPE OutputType, bool callFromUserControl = false)
        {
            // INPUT SIZE, con esso invalida i tracciati inoltre ricalcola la dimensione dei pixel del canale
            if (OutputType == Enumeration.OUTPUT_TYPE.DISPLAY)
            {
                ResetLeads(true, false);
                mySize = size;
            }
            else
            {
                mySizePrint = size;
            }
            int nrOfChannel = channels.Count();

            // First and last markers for display and print are cleared before the view sets the
            // ones it uses.
            foreach (Channel c in channels)
            {
                c.lead.FirstLead = false;
                c.lead.LastLead = false;

                c.lead.FirstLeadPrint = false;
                c.lead.LastLeadPrint = false;
            }

            // pointYStart is a row's mid-height y: the first row sits half a row below size.Y and
            // each further row adds one row height.
            int pointYStart = 0;
            int pointXStart = 0;
            int pointXStart2Column = 0;
            int pointXStart3Column = 0;
            int pointXStart4Column = 0;
            int pointXStart5Column = 0;
            int pointXEnd = 0;
            int pointXEnd2Column = 0;
            int pointXEnd3Column = 0;
            int pointXeEnd4Column = 0;
            int pointXeEnd5Column = 0;
            // intervalo is passed to Channel.Initialize as a top y and yBordoInferiore as a bottom
            // y; most grid views pass size.Y and size.Height, and the rhythm strips pass the band
            // below the grid.
            int intervalo = 0;

            int yBordoInferiore = 0;

            System.Drawing.Size sizeLead = new System.Drawing.Size(0, 0);
            System.Drawing.Size sizeLead2Column = new System.Drawing.Size(0, 0);
            System.Drawing.Size sizeLead3Column = new System.Drawing.Size(0, 0);
            System.Drawing.Size sizeLead4Column = new System.Drawing.Size(0, 0);
            System.Drawing.Size sizeLead5Column = new System.Drawing.Size(0, 0);

            switch (view)
            {
                // Every channel spans the full width, with height size.Height divided by the
                // channel count. Example: 12 channels in 600 pixels give rows of 50 at y 25, 75
                // and so on to 575. Every row is marked as first lead and channel 11 as last, so
                // at least twelve channels are needed.
                case Enumeration.LEADS_VIEW.WAVE_SINGOLA:
                    pointXStart = size.X;
                    pointXEnd = size.Width;
                    sizeLead.Height = size.Height / nrOfChannel;
                    sizeLead.Width = size.Width;
                    pointYStart = (int)(sizeLead.Height / 2.0) + size.Y;
                    yBordoInferiore = size.Height;
                    intervalo = 0;

                    for (int i = 0; i < nrOfChannel; i++)
                    {
                        channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channels[i].Visible = true;
                        pointYStart = sizeLead.Height + pointYStart;
                        channels[i].lead.FirstLead = true;
                        channels[i].lead.FirstLeadPrint = true;
                    }
                    channels[11].lead.LastLead = true;
                    channels[11].lead.LastLeadPrint = true;
                    break;
                // Three full-width rows; 600 pixels give rows of 200 at y 100, 300 and 500.
                case Enumeration.LEADS_VIEW.WAVE_RHYTHM:
                    pointXStart = size.X;
                    pointXEnd = size.Width;
                    sizeLead.Height = size.Height / 3;
                    sizeLead.Width = size.Width;
                    pointYStart = (sizeLead.Height / 2) + size.Y;
                    yBordoInferiore = size.Height;
                    intervalo = size.Y;
                    for (int j = 0; j < 3; j++)
                    {
                        channels[j].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channels[j].Visible = true;
                        pointYStart = sizeLead.Height + pointYStart;
                    }
                    channels[0].lead.FirstLead = true;
                    channels[2].lead.LastLead = true;
                    channels[0].lead.FirstLeadPrint = true;
                    channels[2].lead.LastLeadPrint = true;
                    break;
                // Two columns of six rows. For display, column one runs from size.X to half the
                // width plus size.X and column two from there to size.Width; for print, column one
                // ends at half the width and column two starts 2 × size.X after it and ends at
                // size.Width plus size.X.
                case Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN:
                case Enumeration.LEADS_VIEW.WAVE_1_6_MACRO:
                    pointXStart = size.X;
                    if (OutputType == Enumeration.OUTPUT_TYPE.DISPLAY)
                    {
                        pointXEnd = (size.Width / 2) + size.X;
                        pointXStart2Column = pointXEnd;
                        pointXEnd2Column = size.Width;
                    }
                    else
                    {
                        pointXEnd = size.Width / 2;
                        pointXStart2Column = pointXEnd + size.X * 2;
                        pointXEnd2Column = size.Width + size.X;
                    }

                    sizeLead = new System.Drawing.Size(0, 0);
                    sizeLead2Column = new System.Drawing.Size(0, 0);

                    sizeLead.Height = size.Height / 6;
                    sizeLead.Width = size.Width / 2;
                    sizeLead2Column.Width = size.Width / 2;
                    sizeLead2Column.Height = size.Height / 6;

                    // An odd width drops the last pixel of column two. Example: display width 801
                    // at X 0 gives columns 0 to 400 and 400 to 800.
                    if (size.Width % 2 != 0)
                        pointXEnd2Column--;

                    pointYStart = (sizeLead.Height / 2) + size.Y;
                    yBordoInferiore = size.Height;
                    intervalo = size.Y;

                    for (int j = 0; j < 12; j++)
                    {
                        if (j < 6)
                        {
                            channels[j].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                            myLogger.Trace(channels[j].Name + " sizeLead:" + sizeLead.ToString());
                            myLogger.Trace(channels[j].Name + " PointXstart:" + pointXStart.ToString());
                            myLogger.Trace(channels[j].Name + " PointXend:" + pointXEnd.ToString());

                        }
                        else
                        {
                            channels[j].Initialize(sizeLead2Column, pointXStart2Column, pointXEnd2Column, pointYStart, intervalo, yBordoInferiore, 1, OutputType);
                            myLogger.Trace(channels[j].Name + " sizeLead2Column:" + sizeLead2Column.ToString());
                            myLogger.Trace(channels[j].Name + " PointXstart2Column:" + pointXStart2Column.ToString());
                            myLogger.Trace(channels[j].Name + " PointXend2Column:" + pointXEnd2Column.ToString());
                        }
                        // Channel 5 ends the first column, so y restarts at the top for channel 6.
                        if (j == 5)
                            pointYStart = (sizeLead.Height / 2) + size.Y;
                        else
                            pointYStart = sizeLead.Height + pointYStart;

                        channels[j].Visible = true;
                    }

                    channels[0].lead.FirstLead = true;
                    channels[6].lead.FirstLead = true;
                    channels[11].lead.LastLead = true;
                    channels[0].lead.FirstLeadPrint = true;
                    channels[11].lead.LastLeadPrint = true;
                    break;
                // Three columns of six rows. Example: width 900 at X 0 gives columns 0 to 299, 300
                // to 599 and 600 to 899, with rows of size.Height / 6; channel 14 is marked last,
                // so fifteen channels are needed.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN:
                    {

                        int NrCol = 3;
                        pointXStart = 0 + size.X;
                        pointXStart2Column = (size.Width / NrCol) + size.X;
                        pointXStart3Column = (size.Width / NrCol) * 2 + size.X;
                        pointXEnd = pointXStart2Column - 1 - size.X;
                        pointXEnd2Column = pointXStart3Column - 1 - size.X;
                        pointXEnd3Column = (size.Width / NrCol) * 3 - 1;

                        sizeLead.Height = size.Height / 6;
                        sizeLead.Width = size.Width / NrCol + size.X;
                        sizeLead2Column.Height = size.Height / 6;
                        sizeLead2Column.Width = size.Width / NrCol + size.X;
                        sizeLead3Column.Height = size.Height / 6;
                        sizeLead3Column.Width = size.Width / NrCol + size.X;

                        yBordoInferiore = size.Height;
                        intervalo = size.Y;

                        for (int i = 0; i < nrOfChannel; i++)
                        {
                            // y restarts at the top at channels 0, 6 and 12.
                            if (i % 6 == 0)
                                pointYStart = (sizeLead.Height / 2) + size.Y;
                            else
                                pointYStart = sizeLead.Height + pointYStart;

                            if (i < 6)
                            {
                                channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                            }
                            else if (i >= 6 & i < 12)
                            {
                                channels[i].Initialize(sizeLead2Column, pointXStart2Column, pointXEnd2Column, pointYStart, intervalo, yBordoInferiore, 1, OutputType);
                            }
                            else
                            {
                                channels[i].Initialize(sizeLead3Column, pointXStart3Column, pointXEnd3Column, pointYStart * 2, intervalo, yBordoInferiore, 2, OutputType);
                            }
                            channels[i].Visible = true;
                        }
                        channels[0].lead.FirstLead = true;
                        channels[6].lead.FirstLead = true;
                        channels[12].lead.FirstLead = true;
                        channels[0].lead.FirstLeadPrint = true;
                        channels[6].lead.FirstLeadPrint = true;
                        channels[12].lead.FirstLeadPrint = true;
                        channels[14].lead.LastLead = true;
                        channels[14].lead.LastLeadPrint = true;
                    }
                    break;
                // Three full-width rows starting at the channel whose index is the numeric value
                // of the view, so each of these members' values must be a channel index with two
                // more channels after it.
                case Enumeration.LEADS_VIEW.WAVE_1_3:
                case Enumeration.LEADS_VIEW.WAVE_4_6:
                case Enumeration.LEADS_VIEW.WAVE_7_9:
                case Enumeration.LEADS_VIEW.WAVE_10_12:
                case Enumeration.LEADS_VIEW.WAVE_13_15:
                    pointXStart = size.X;
                    pointXEnd = size.Width + size.X;
                    sizeLead.Height = size.Height / 3;
                    sizeLead.Width = size.Width + size.X;
                    pointYStart = sizeLead.Height / 2 + size.Y;
                    yBordoInferiore = size.Height;
                    intervalo = size.Y;
                    for (int i = (int)view; i < (int)view + 3; i++)
                    {
                        channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channels[i].Visible = true;
                        pointYStart = sizeLead.Height + pointYStart;
                    }
                    channels[(int)view].lead.FirstLead = true;
                    channels[(int)view + 2].lead.LastLead = true;
                    channels[(int)view].lead.FirstLeadPrint = true;
                    channels[(int)view + 2].lead.LastLeadPrint = true;
                    break;
                // Four columns for 12 channels, otherwise five, each three rows high and filling
                // the whole height. Example: width 1000 at X 0 with 12 channels gives a column
                // width of 250 and columns 0 to 250, 251 to 500, 501 to 750 and 751 to 1000.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONE:
                    {
                        // Any count other than 12 is laid out as five columns, which reads
                        // channels 12 to 14.
                        int partX = nrOfChannel == 12 ? 4 : 5;
                        int partRowY = 3;
                        int partX8 = size.Width / partX;

                        pointXStart = 0 + size.X;
                        pointXStart2Column = partX8 + 1 + size.X;
                        pointXStart3Column = partX8 * 2 + 1 + size.X;
                        pointXStart4Column = partX8 * 3 + 1 + size.X;
                        pointXStart5Column = partX8 * 4 + 1 + size.X;
                        pointXEnd = partX8 + size.X;
                        pointXEnd2Column = pointXStart3Column - 1;
                        pointXEnd3Column = pointXStart4Column - 1;
                        if (partX == 4)
                        {
                            pointXeEnd4Column = size.Width - 1;
                        }
                        else
                        {
                            pointXeEnd4Column = pointXStart5Column - 1;
                            pointXeEnd5Column = size.Width - 1;
                        }
                        sizeLead.Height = size.Height / partRowY;
                        sizeLead.Width = size.Width / partX;

                        sizeLead2Column.Height = size.Height / partRowY;
                        sizeLead2Column.Width = size.Width / partX;

                        sizeLead3Column.Height = size.Height / partRowY;
                        sizeLead3Column.Width = size.Width / partX;

                        sizeLead4Column.Height = size.Height / partRowY;
                        sizeLead4Column.Width = size.Width / partX;

                        sizeLead5Column.Height = size.Height / partRowY;
                        sizeLead5Column.Width = size.Width / partX;

                        // When the width does not divide evenly, the last column ends at
                        // size.Width − 1 and is one pixel narrower. Example: width 1001 with four
                        // columns gives a last column 249 wide ending at 1000.
                        if (size.Width % partX != 0)
                        {
                            if (partX == 4)
                            {
                                pointXeEnd4Column = size.Width - 1;
                                sizeLead4Column.Width = size.Width / partX - 1;
                            }
                            else
                            {
                                pointXeEnd5Column = size.Width - 1;
                                sizeLead5Column.Width = size.Width / partX - 1;
                            }
                        }
                        else
                        {
                            if (partX == 4)
                            {
                                pointXeEnd4Column = size.Width;
                                sizeLead4Column.Width = size.Width / partX;
                            }
                            else
                            {
                                pointXeEnd5Column = size.Width;
                                sizeLead5Column.Width = size.Width / partX;
                            }
                        }
                        yBordoInferiore = size.Height;
                        intervalo = size.Y;

                        for (int i = 0; i < nrOfChannel; i++)
                        {
                            // Rows restart at the top every three channels.
                            if (i % 3 == 0)
                                pointYStart = (sizeLead.Height / 2) + size.Y;
                            else
                                pointYStart = sizeLead.Height + pointYStart;

                            if (i < 3)
                            {
                                channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                            }
                            else if (i >= 3 & i < 6)
                            {
                                channels[i].Initialize(sizeLead2Column, pointXStart2Column, pointXEnd2Column, pointYStart, intervalo, yBordoInferiore, 1, OutputType);
                            }
                            else if (i >= 6 & i < 9)
                            {
                                channels[i].Initialize(sizeLead3Column, pointXStart3Column, pointXEnd3Column, pointYStart, intervalo, yBordoInferiore, 2, OutputType);
                            }
                            else if (i >= 9 & i < 12)
                            {
                                channels[i].Initialize(sizeLead4Column, pointXStart4Column, pointXeEnd4Column, pointYStart, intervalo, yBordoInferiore, 3, OutputType);
                            }
                            else
                            {
                                channels[i].Initialize(sizeLead5Column, pointXStart5Column, pointXeEnd5Column, pointYStart, intervalo, yBordoInferiore, 4, OutputType);
                            }
                            channels[i].Visible = true;
                        }
                        // The top channel of each column is marked as first lead.
                        channels[0].lead.FirstLead = true;
                        channels[3].lead.FirstLead = true;
                        channels[6].lead.FirstLead = true;
                        channels[9].lead.FirstLead = true;
                        channels[0].lead.FirstLeadPrint = true;
                        channels[3].lead.FirstLeadPrint = true;
                        channels[6].lead.FirstLeadPrint = true;
                        channels[9].lead.FirstLeadPrint = true;
                        if (partX == 5)
                        {
                            channels[12].lead.FirstLead = true;
                            channels[12].lead.LastLeadPrint = true;
                        }
                    }
                    break;
                // Same columns, but the height is split into four rows: the grid uses the top
                // three, so its bottom is three row heights, and one full-width rhythm strip fills
                // the fourth. Example: height 600 gives rows of 150, a grid bottom of 450, and the
                // strip at y 525 with its top at 450.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_III:
                    {
                        int partX = nrOfChannel == 12 ? 4 : 5;
                        int partRowY = 4;
                        int partX8 = size.Width / partX;

                        pointXStart = 0 + size.X;
                        pointXStart2Column = partX8 + 1 + size.X;
                        pointXStart3Column = partX8 * 2 + 1 + size.X;
                        pointXStart4Column = partX8 * 3 + 1 + size.X;
                        pointXStart5Column = partX8 * 4 + 1 + size.X;
                        pointXEnd = partX8 + size.X;
                        pointXEnd2Column = pointXStart3Column - 1;
                        pointXEnd3Column = pointXStart4Column - 1;
                        if (partX == 4)
                        {
                            pointXeEnd4Column = size.Width - 1;
                        }
                        else
                        {
                            pointXeEnd4Column = pointXStart5Column - 1;
                            pointXeEnd5Column = size.Width - 1;
                        }
                        sizeLead.Height = size.Height / partRowY;
                        sizeLead.Width = size.Width / partX;

                        sizeLead2Column.Height = size.Height / partRowY;
                        sizeLead2Column.Width = size.Width / partX;

                        sizeLead3Column.Height = size.Height / partRowY;
                        sizeLead3Column.Width = size.Width / partX;

                        sizeLead4Column.Height = size.Height / partRowY;
                        sizeLead4Column.Width = size.Width / partX;

                        sizeLead5Column.Height = size.Height / partRowY;
                        sizeLead5Column.Width = size.Width / partX;

                        if (size.Width % partX != 0)
                        {
                            if (partX == 4)
                            {
                                pointXeEnd4Column = size.Width - 1;
                                sizeLead4Column.Width = size.Width / partX - 1;
                            }
                            else
                            {
                                pointXeEnd5Column = size.Width - 1;
                                sizeLead5Column.Width = size.Width / partX - 1;
                            }
                        }
                        else
                        {
                            if (partX == 4)
                            {
                                pointXeEnd4Column = size.Width;
                                sizeLead4Column.Width = size.Width / partX;
                            }
                            else
                            {
                                pointXeEnd5Column = size.Width;
                                sizeLead5Column.Width = size.Width / partX;
                            }
                        }
                        // Bottom of the grid area, three row heights down, leaving the fourth row
                        // to the strip.
                        yBordoInferiore = (size.Height / partRowY) * 3;
                        intervalo = size.Y;

                        for (int i = 0; i < nrOfChannel; i++)
                        {
                            if (i % 3 == 0)
                                pointYStart = (sizeLead.Height / 2) + size.Y;
                            else
                                pointYStart = sizeLead.Height + pointYStart;

                            if (i < 3)
                            {
                                channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                            }
                            else if (i >= 3 & i < 6)
                            {
                                channels[i].Initialize(sizeLead2Column, pointXStart2Column, pointXEnd2Column, pointYStart, intervalo, yBordoInferiore, 1, OutputType);
                            }
                            else if (i >= 6 & i < 9)
                            {
                                channels[i].Initialize(sizeLead3Column, pointXStart3Column, pointXEnd3Column, pointYStart, intervalo, yBordoInferiore, 2, OutputType);
                            }
                            else if (i >= 9 & i < 12)
                            {
                                channels[i].Initialize(sizeLead4Column, pointXStart4Column, pointXeEnd4Column, pointYStart, intervalo, yBordoInferiore, 3, OutputType);
                            }
                            else
                            {
                                channels[i].Initialize(sizeLead5Column, pointXStart5Column, pointXeEnd5Column, pointYStart, intervalo, yBordoInferiore, 4, OutputType);
                            }
                            channels[i].Visible = true;
                        }
                        channels[0].lead.FirstLead = true;
                        channels[3].lead.FirstLead = true;
                        channels[6].lead.FirstLead = true;
                        channels[9].lead.FirstLead = true;
                        channels[0].lead.FirstLeadPrint = true;
                        channels[3].lead.FirstLeadPrint = true;
                        channels[6].lead.FirstLeadPrint = true;
                        channels[9].lead.FirstLeadPrint = true;
                        if (partX == 5)
                        {
                            channels[12].lead.FirstLead = true;
                            channels[12].lead.LastLeadPrint = true;
                        }

                        pointXStart = size.X;
                        pointXEnd = size.Width;
                        sizeLead = new System.Drawing.Size(0, 0);

                        sizeLead.Height = size.Height / partRowY;
                        pointYStart = (size.Height - sizeLead.Height / 2) + size.Y;
                        yBordoInferiore = size.Height;
                        intervalo = (size.Height - sizeLead.Height) + size.Y;
                        // Needs the strip that ChangeLayout creates for this view; it spans the
                        // full width and is marked both first and last lead.
                        channelsPlus[0].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channelsPlus[0].lead.FirstLead = true;
                        channelsPlus[0].lead.LastLead = true;
                        channelsPlus[0].lead.FirstLeadPrint = true;
                        channelsPlus[0].lead.LastLeadPrint = true;
                        channelsPlus[0].Visible = true;
                        break;
                    }
                // Six row heights: the grid takes the top three and three full-width rhythm strips
                // take the bottom three. Example: height 600 gives grid rows at y 50, 150 and 250
                // and strips at 350, 450 and 550. Needs the three strips that ChangeLayout creates
                // for this view.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_SIX_RHYTHM_ONETWO:
                    {
                        int partX = nrOfChannel == 12 ? 4 : 5;
                        int partRowY = 6;
                        int partX8 = size.Width / partX;
                        pointXStart = size.X;
                        pointXStart2Column = partX8 + 1 + size.X;
                        pointXStart3Column = partX8 * 2 + 1 + size.X;
                        pointXStart4Column = partX8 * 3 + 1 + size.X;
                        pointXStart5Column = partX8 * 4 + 1 + size.X;
                        pointXEnd = partX8 + size.X;
                        pointXEnd2Column = pointXStart3Column - 1;
                        pointXEnd3Column = pointXStart4Column - 1;
                        if (partX == 4)
                        {
                            pointXeEnd4Column = size.Width - 1;
                        }
                        else
                        {
                            pointXeEnd4Column = pointXStart5Column - 1;
                            pointXeEnd5Column = size.Width - 1;
                        }
                        sizeLead.Height = size.Height / partRowY;
                        sizeLead.Width = size.Width / partX;
                        sizeLead2Column.Height = size.Height / partRowY;
                        sizeLead2Column.Width = size.Width / partX;
                        sizeLead3Column.Height = size.Height / partRowY;
                        sizeLead3Column.Width = size.Width / partX;
                        sizeLead4Column.Height = size.Height / partRowY;
                        sizeLead4Column.Width = size.Width / partX;
                        sizeLead5Column.Height = size.Height / partRowY;
                        sizeLead5Column.Width = size.Width / partX;

                        if (size.Width % partX != 0)
                        {
                            if (partX == 4)
                            {
                                pointXeEnd4Column = size.Width - 1;
                                sizeLead4Column.Width = size.Width / partX - 1;
                            }
                            else
                            {
                                pointXeEnd5Column = size.Width - 1;
                                sizeLead5Column.Width = size.Width / partX - 1;
                            }
                        }
                        else
                        {
                            if (partX == 4)
                            {
                                pointXeEnd4Column = size.Width;
                                sizeLead4Column.Width = size.Width / partX;
                            }
                            else
                            {
                                pointXeEnd5Column = size.Width;
                                sizeLead5Column.Width = size.Width / partX;
                            }
                        }
                        yBordoInferiore = (size.Height / partRowY) * 3;
                        intervalo = size.Y;
                        for (int i = 0; i < nrOfChannel; i++)
                        {
                            if (i % 3 == 0)
                                pointYStart = (sizeLead.Height / 2) + size.Y;
                            else
                                pointYStart = sizeLead.Height + pointYStart;
                            if (i < 3)
                            {
                                channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                            }
                            else if (i >= 3 & i < 6)
                            {
                                channels[i].Initialize(sizeLead2Column, pointXStart2Column, pointXEnd2Column, pointYStart, intervalo, yBordoInferiore, 1, OutputType);
                            }
                            else if (i >= 6 & i < 9)
                            {
                                channels[i].Initialize(sizeLead3Column, pointXStart3Column, pointXEnd3Column, pointYStart, intervalo, yBordoInferiore, 2, OutputType);
                            }
                            else if (i >= 9 & i < 12)
                            {
                                channels[i].Initialize(sizeLead4Column, pointXStart4Column, pointXeEnd4Column, pointYStart, intervalo, yBordoInferiore, 3, OutputType);
                            }
                            else
                            {
                                channels[i].Initialize(sizeLead5Column, pointXStart5Column, pointXeEnd5Column, pointYStart, intervalo, yBordoInferiore, 4, OutputType);
                            }
                            channels[i].Visible = true;
                        }
                        channels[0].lead.FirstLead = true;
                        channels[3].lead.FirstLead = true;
                        channels[6].lead.FirstLead = true;
                        channels[9].lead.FirstLead = true;
                        channels[0].lead.FirstLeadPrint = true;
                        channels[3].lead.FirstLeadPrint = true;
                        channels[6].lead.FirstLeadPrint = true;
                        channels[9].lead.FirstLeadPrint = true;
                        if (partX == 5)
                        {
                            channels[12].lead.FirstLead = true;
                            channels[12].lead.FirstLeadPrint = true;
                        }

                        pointXStart = size.X;
                        pointXEnd = size.Width;
                        sizeLead = new System.Drawing.Size(0, 0);

                        sizeLead.Height = size.Height / partRowY;
                        // The three rhythm strips are each stacked one row height below the y of
                        // the last grid channel. Only the first strip erases, so its rubber spans
                        // the three strip rows.
                        pointYStart = sizeLead.Height + pointYStart;
                        yBordoInferiore = size.Height;
                        intervalo = (size.Height - sizeLead.Height * 3) + size.Y;
                        channelsPlus[0].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channelsPlus[0].lead.FirstLead = true;
                        channelsPlus[0].lead.LastLead = false;
                        channelsPlus[0].lead.FirstLeadPrint = true;
                        channelsPlus[0].lead.LastLeadPrint = false;
                        channelsPlus[0].Visible = true;


                        pointXStart = size.X;
                        pointXEnd = size.Width;
                        sizeLead = new System.Drawing.Size(0, 0);

                        sizeLead.Height = size.Height / partRowY;
                        // The second and third strips are bounded to their own row: for height
                        // 600, from 400 to 500 and from 500 to 600.
                        intervalo = (size.Height - (sizeLead.Height * 2)) + size.Y;
                        yBordoInferiore = intervalo + sizeLead.Height;
                        pointYStart = sizeLead.Height + pointYStart;
                        channelsPlus[1].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channelsPlus[1].lead.FirstLead = false;
                        channelsPlus[1].lead.LastLead = false;
                        channelsPlus[1].lead.FirstLeadPrint = false;
                        channelsPlus[1].lead.LastLeadPrint = false;
                        channelsPlus[1].Visible = true;


                        pointXStart = size.X;
                        pointXEnd = size.Width;
                        sizeLead = new System.Drawing.Size(0, 0);

                        sizeLead.Height = size.Height / partRowY;
                        intervalo = (size.Height - sizeLead.Height) + size.Y;
                        yBordoInferiore = intervalo + sizeLead.Height;
                        pointYStart = sizeLead.Height + pointYStart;
                        channelsPlus[2].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channelsPlus[2].lead.FirstLead = false;
                        channelsPlus[2].lead.LastLead = true;
                        channelsPlus[2].lead.FirstLeadPrint = false;
                        channelsPlus[2].lead.LastLeadPrint = true;
                        channelsPlus[2].Visible = true;
                        break;
                    }
                // Fifteen rows of size.Height / 15, one per channel; channel 14 is marked last, so
                // fifteen channels are needed.
                case Enumeration.LEADS_VIEW.SINGLE_ALL_LEAD:
                    pointXStart = size.X;
                    pointXEnd = size.Width + size.X;
                    sizeLead.Height = size.Height / 15;
                    sizeLead.Width = size.Width + size.X;
                    pointYStart = sizeLead.Height / 2 + size.Y;
                    yBordoInferiore = size.Height;
                    intervalo = 0;
                    for (int i = 0; i < nrOfChannel; i++)
                    {
                        channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channels[i].Visible = true;
                        pointYStart = sizeLead.Height + pointYStart;
                    }
                    channels[0].lead.FirstLead = true;
                    channels[14].lead.LastLead = true;
                    channels[0].lead.FirstLeadPrint = true;
                    channels[14].lead.LastLeadPrint = true;
                    break;
                // Rows are size.Height / 12 tall, one channel per row, with channel 11 marked
                // last.
                case Enumeration.LEADS_VIEW.SCATTER:
                default:
                    pointXStart = size.X;
                    pointXEnd = size.Width + size.X;
                    sizeLead.Height = size.Height / 12;
                    sizeLead.Width = size.Width + size.X;
                    pointYStart = sizeLead.Height / 2 + size.Y;
                    yBordoInferiore = size.Height;
                    intervalo = 0;
                    for (int i = 0; i < nrOfChannel; i++)
                    {
                        channels[i].Initialize(sizeLead, pointXStart, pointXEnd, pointYStart, intervalo, yBordoInferiore, 0, OutputType);
                        channels[i].Visible = true;
                        pointYStart = sizeLead.Height + pointYStart;
                    }
                    channels[0].lead.FirstLead = true;
                    channels[11].lead.LastLead = true;
                    channels[0].lead.FirstLeadPrint = true;
                    channels[11].lead.LastLeadPrint = true;
                    break;
            }
            #region logger
            myLogger.Trace
                (
                "size.Width=" + size.Width.ToString() +
                ":sizeLead=" + sizeLead.Width.ToString() +
                ":sizeLead2Column=" + sizeLead2Column.Width.ToString() +
                ":PointXstart=" + pointXStart.ToString() +
                ":PointXend=" + pointXEnd.ToString() +
                ":PointXstart2Column=" + pointXStart2Column.ToString() +
                ":PointXendt2Column=" + pointXEnd2Column.ToString());
            myLogger.Trace
                (
                "sizeLead3Column=" + sizeLead3Column.Width.ToString() +
                ":PointXstart3Column=" + pointXStart3Column.ToString() +
                ":PointXend3Column=" + pointXEnd3Column.ToString() +
                ":PointXstart4Column=" + pointXStart4Column.ToString() +
                ":PointXendt4Column=" + pointXeEnd4Column.ToString());
            #endregion

            // Only display layouts resize the wallpaper and the trace bitmap and hand both bitmaps
            // to the control.
            if (OutputType == Enumeration.OUTPUT_TYPE.DISPLAY)
            {
                wallpaper.Initialize(size);
                wallpaper.setGrid();

                Lead.BitmapSize = size.Size;
                control.WallpaperBitmap = WallPaper.wBitmap;
                control.DisplayBitmap = Lead.wBitmap;
            }

            // Print buffers are reset after every layout, display or print, so points waiting for
            // a page are discarded.
            ResetLeadsPointPrint();
        }

        private void SizeChangedPixel(System.Drawing.Rectangle size, Enumeration.OUTPUT_TYPE OutputType, bool callFromUserControl = false)
        {
            myLogger.Trace("BEGIN");
            SizeChangedPixel_Universal(size, OutputType, callFromUserControl);
        }

        /// <summary>
        /// Hides and resets every channel and strip, first copying channel 0's Intervallo to all of
        /// them so they share one value; SizeChangedPixel_Universal calls this with all set before
        /// each display layout.
        /// </summary>
        public void ResetLeads(bool all, bool drawingOffBorderDisable)
        {
            float value = 0;
            for (int i = 0; i < channels.Length; i++)
            {
                if (i == 0)
                    value = channels[i].lead.Intervallo;
                channels[i].Visible = false;
                channels[i].lead.Intervallo = value;

                channels[i].lead.Reset(all, drawingOffBorderDisable);
            }
            foreach (Channel c in channelsPlus)
            {
                c.Visible = false;
                c.lead.Intervallo = value;

                c.lead.Reset(all, drawingOffBorderDisable);
            }
        }

        /// <summary>
        /// Clears the print buffers of all channels and strips and the pending lead-fail entries,
        /// so the next page starts empty.
        /// </summary>
        public void ResetLeadsPointPrint()
        {
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].lead.ResetPrint();
            }
            foreach (Channel c in channelsPlus)
            {
                c.lead.ResetPrint();
            }
            _printIsLeadFail = new List<bool>();
        }

        /// <summary>
        /// Resets the trace points with the all flag and the border option both false.
        /// </summary>
        public void ResetLeadsPoint()
        {
            ResetLeadsPoint(false, false);
        }
        public void ResetLeadsPoint(bool all, bool drawingOffBorderDisable)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].lead.Reset(all, drawingOffBorderDisable);
            }
            foreach (Channel c in channelsPlus)
            {
                c.lead.Reset(all, drawingOffBorderDisable);
            }
        }

        /// <summary>
        /// Parses lead names with Enum.Parse, which throws ArgumentException for a name that is not
        /// a LEAD member, then applies the typed overload.
        /// </summary>
        public void setOrder(Enumeration.LEADS_ORDER order, bool pediatric, string[] rhytmLead, string rhytmProgressLead)
        {
            var leads = rhytmLead.Select(a => (LEAD)Enum.Parse(typeof(LEAD), a)).Cast<LEAD>().ToArray();

            LEAD rpl = (LEAD)(Enum.Parse(typeof(LEAD), rhytmProgressLead));

            setOrder(order, pediatric, leads, rpl);
        }

        /// <summary>
        /// Stores order, pediatric and the rhythm leads, rebuilds both slot-to-lead mappings from
        /// LeadFacility.Instance and lays the current view out again. Needs iLeadsOrder allocated
        /// by Initialize.
        /// </summary>
        public void setOrder(Enumeration.LEADS_ORDER order, bool pediatric, LEAD[] rhythmLeads, LEAD rhythmProgressLead)
        {
            DisplayECGsingle.order = order;
            DisplayECGsingle.pediatric = pediatric;
            RhythmLead = rhythmLeads;
            RhythmProgressLead = rhythmProgressLead;

            // Slot i takes the Position of the i-th entry of LeadFacility.Instance.Order; the
            // order argument is stored but not passed to LeadFacility here.
            for (int i = 0; i < iLeadsOrder.Length; i++)
            {
                iLeadsOrder[i] = Enumeration.LeadFacility.Instance.Order[i].Position;
            }

            // Strip positions come from the rhythmLeads argument.
            iLeadsPositionPlus = Enumeration.LeadFacility.Instance.FindPosition(rhythmLeads);

            // Layout
            setLayout(view);
        }


        /// <summary>
        /// Rebuilds the Xamarin.Forms grid for the current view: clears rows, columns and children,
        /// creates new rhythm strips where the view has them, labels each channel from the
        /// localized lead list and places it. No pixel geometry is set here; SizeToChange does that
        /// afterwards.
        /// </summary>
        private void ChangeLayout()
        {
            int k = 0;
            // Old rhythm strips are dropped; only the PLUS_II and PLUS_III cases add new ones.
            channelsPlus = new List<Channel>();

            control.myGrid.Children.Clear();
            control.myGrid.RowDefinitions.Clear();
            control.myGrid.ColumnDefinitions.Clear();

            int nrOfLeads = channels.Count();

            // Row spans from an earlier triple-column layout are reset to one.
            foreach (Channel c in channels)
            {
                Grid.SetRowSpan(c, 1);
            }

            switch (view)
            {
                // Three columns of up to six channels; rows are added only while filling the first
                // column. Channels 12 to 14 span two rows each at rows 0, 2 and 4: k 12 with i 0
                // gives row 0, k 13 with i 1 gives row 2, k 14 with i 2 gives row 4.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN:
                    k = 0;
                    for (int x = 0; x < 3; x++)
                    {
                        control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        for (int i = 0; i < 6; i++)
                        {
                            if (k >= channels.Length)
                                break;
                            if (x % 3 == 0)
                                control.myGrid.RowDefinitions.Add(new RowDefinition());
                            channels[k].HorizontalOptions = LayoutOptions.Start;
                            channels[k].VerticalOptions = LayoutOptions.Start;
                            channels[k].Width = Double.NaN;
                            channels[k].Height = Double.NaN;
                            // Labels are localization keys built from the lead id in lower case.
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                            SetLabelDemo(channels[k]);
                            Grid.SetColumn(channels[k], x);

                            if (k < 12)
                            {
                                Grid.SetRow(channels[k], i);
                            }
                            else
                            {
                                // Only the third column reaches k of 12 or more.
                                if (k == 13)
                                    Grid.SetRow(channels[k], i + 1);
                                else if (k == 14)
                                    Grid.SetRow(channels[k], i + 2);
                                else
                                    Grid.SetRow(channels[k], i);

                                Grid.SetRowSpan(channels[k], 2);
                            }

                            control.myGrid.Children.Add(channels[k]);
                            k++;
                        }
                    }
                    break;

                // Two columns of six; it reads channels 0 to 11, so at least twelve channels are
                // needed.
                case Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN:
                case Enumeration.LEADS_VIEW.WAVE_1_6_MACRO:
                    k = 0;
                    for (int x = 0; x < 2; x++)
                    {
                        control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        for (int i = 0; i < 6; i++)
                        {
                            if (x % 2 == 0)
                                control.myGrid.RowDefinitions.Add(new RowDefinition());
                            channels[k].HorizontalOptions = LayoutOptions.Start;
                            channels[k].VerticalOptions = LayoutOptions.Start;
                            channels[k].Width = Double.NaN;
                            channels[k].Height = Double.NaN;
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                            SetLabelDemo(channels[k]);
                            Grid.SetColumn(channels[k], x);
                            Grid.SetRow(channels[k], i);

                            control.myGrid.Children.Add(channels[k]);
                            k++;
                        }
                    }
                    break;

                // Every row is labelled with the progress lead, since every row shows a piece of
                // that lead.
                case Enumeration.LEADS_VIEW.WAVE_SINGOLA:
                    k = 0;

                    control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    for (int i = 0; i < nrOfLeads; i++)
                    {
                        control.myGrid.RowDefinitions.Add(new RowDefinition());
                        channels[k].HorizontalOptions = LayoutOptions.Start;
                        channels[k].VerticalOptions = LayoutOptions.Start;
                        // With a CUSTOM order and AVR as progress lead, the label uses
                        // LEAD_MINUS_AVR instead.
                        if (order == Enumeration.LEADS_ORDER.CUSTOM && rhythmProgressLead == LEAD.AVR)
                        {
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + LEAD_MINUS_AVR.ToString().ToLowerInvariant());
                        }
                        else
                        {
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + (rhythmProgressLead.ToString().ToLowerInvariant()));
                        }

                        SetLabelDemo(channels[k]);
                        Grid.SetColumn(channels[k], 0);
                        Grid.SetRow(channels[k], i);

                        control.myGrid.Children.Add(channels[k]);
                        k++;
                    }
                    break;

                // Three rows labelled from LeadFacility.Instance.RhythmLeads; k and i both run
                // from 0, so channels[k] and channels[i] are the same channel.
                case Enumeration.LEADS_VIEW.WAVE_RHYTHM:
                    k = 0;
                    int start = 0;
                    int end = 3;

                    control.myGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    for (int i = start; i < end; i++)
                    {
                        var row = new RowDefinition();
                        control.myGrid.RowDefinitions.Add(row);

                        channels[k].HorizontalOptions = LayoutOptions.Start;
                        channels[k].VerticalOptions = LayoutOptions.Start;
                        if (order == Enumeration.LEADS_ORDER.CUSTOM && Enumeration.LeadFacility.Instance.RhythmLeads[i] == LEAD.AVR)
                        {
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + LEAD_MINUS_AVR.ToString().ToLowerInvariant());
                        }
                        else
                        {
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + (Enumeration.LeadFacility.Instance.RhythmLeads[i].ToString().ToLowerInvariant()));
                        }

                        SetLabelDemo(channels[k]);
                        Grid.SetColumn(channels[i], 0);
                        Grid.SetRow(channels[i], k);

                        control.myGrid.Children.Add(channels[i]);
                        k++;
                    }
                    break;

                case Enumeration.LEADS_VIEW.WAVE_1_3:
                case Enumeration.LEADS_VIEW.WAVE_4_6:
                case Enumeration.LEADS_VIEW.WAVE_7_9:
                case Enumeration.LEADS_VIEW.WAVE_10_12:
                case Enumeration.LEADS_VIEW.WAVE_13_15:
                    k = 0;
                    // necessary because this function can be called when no ECG has been opened
                    if (nrOfLeads <= (int)view)
                    {
                        view = Enumeration.LEADS_VIEW.WAVE_10_12;
                    }

                    // The three channels from the view's value onward go in rows 0 to 2 of a
                    // single auto-width column.
                    start = (int)view;
                    end = (int)view + 3;

                    control.myGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    for (int i = start; i < end; i++)
                    {
                        var row = new RowDefinition();
                        control.myGrid.RowDefinitions.Add(row);

                        channels[i].HorizontalOptions = LayoutOptions.Start;
                        channels[i].VerticalOptions = LayoutOptions.Start;
                        channels[i].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[i].Id.ToString().ToLowerInvariant());

                        SetLabelDemo(channels[i]);
                        Grid.SetColumn(channels[i], 0);
                        Grid.SetRow(channels[i], k);
                        control.myGrid.Children.Add(channels[i]);
                        k++;
                    }
                    break;
                // Four columns for twelve channels, otherwise five, each of three channels.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONE:
                    k = 0;
                    int nrLeads = nrOfLeads == 12 ? 4 : 5;

                    for (int x = 0; x < nrLeads; x++)
                    {
                        control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        for (int i = 0; i < 3; i++)
                        {
                            // With x at most 4, this holds only for column 0, so three rows are
                            // added, all while filling the first column.
                            if (x % 3 == 0 && x % 2 == 0)
                                control.myGrid.RowDefinitions.Add(new RowDefinition());
                            channels[k].HorizontalOptions = LayoutOptions.Start;
                            channels[k].VerticalOptions = LayoutOptions.Start;
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                            SetLabelDemo(channels[k]);
                            Grid.SetColumn(channels[k], x);
                            Grid.SetRow(channels[k], i);

                            control.myGrid.Children.Add(channels[k]);
                            k++;
                        }
                    }
                    break;
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_III:
                    nrLeads = nrOfLeads == 12 ? 4 : 5;
                    int rowweight = 4;
                    k = 0;

                    for (int x = 0; x < nrLeads; x++)
                    {
                        control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        for (int i = 0; i < 3; i++)
                        {
                            if (x % 3 == 0 && x % 2 == 0)
                                control.myGrid.RowDefinitions.Add(new RowDefinition());
                            channels[k].HorizontalOptions = LayoutOptions.Start;
                            channels[k].VerticalOptions = LayoutOptions.Start;
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                            SetLabelDemo(channels[k]);

                            Grid.SetColumn(channels[k], x);
                            Grid.SetRow(channels[k], i);
                            control.myGrid.Children.Add(channels[k]);
                            k++;
                        }
                    }

                    // One full-width rhythm strip in row 3, spanning four columns and labelled
                    // with the lead at iLeadsPositionPlus[0]; it takes the current arrow,
                    // separator width and separator colour.
                    var channel = new Channel(control);
                    channel.HorizontalOptions = LayoutOptions.Start;
                    channel.VerticalOptions = LayoutOptions.Start;
                    channel.Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Lead[iLeadsPositionPlus[0]].Id.ToString().ToLowerInvariant());

                    SetLabelDemo(channel);
                    channel.ShowArrow = showArrow;
                    channel.SeparatorWidth = separatorWidth;
                    channel.SeparatorColor = separatorColor;
                    channelsPlus.Add(channel);
                    control.myGrid.RowDefinitions.Add(new RowDefinition());
                    Grid.SetColumnSpan(channel, 4);
                    Grid.SetRow(channel, rowweight - 1);
                    control.myGrid.Children.Add(channel);
                    break;
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_SIX_RHYTHM_ONETWO:
                    k = 0;
                    nrLeads = nrOfLeads == 12 ? 4 : 5;
                    for (int x = 0; x < nrLeads; x++)
                    {
                        control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());

                        for (int i = 0; i < 3; i++)
                        {
                            if (x % 3 == 0 && x % 2 == 0)
                                control.myGrid.RowDefinitions.Add(new RowDefinition());
                            channels[k].HorizontalOptions = LayoutOptions.Start;
                            channels[k].VerticalOptions = LayoutOptions.Start;
                            channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                            SetLabelDemo(channels[k]);
                            Grid.SetColumn(channels[k], x);
                            Grid.SetRow(channels[k], i);
                            control.myGrid.Children.Add(channels[k]);
                            k++;
                        }
                    }

                    // Three rhythm strips in rows 3, 4 and 5, labelled with the leads at
                    // iLeadsPositionPlus[0], [1] and [2], so that array must hold three entries;
                    // each takes the current arrow and separator settings.
                    var channel1 = new Channel(control);
                    channel1.HorizontalOptions = LayoutOptions.Start;
                    channel1.VerticalOptions = LayoutOptions.Start;
                    channel1.Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Lead[iLeadsPositionPlus[0]].Id.ToString().ToLowerInvariant());

                    SetLabelDemo(channel1);
                    channel1.ShowArrow = showArrow;
                    channel1.SeparatorWidth = separatorWidth;
                    channel1.SeparatorColor = separatorColor;
                    channelsPlus.Add(channel1);
                    control.myGrid.RowDefinitions.Add(new RowDefinition());
                    Grid.SetColumnSpan(channel1, 4);
                    Grid.SetRow(channel1, 3);
                    control.myGrid.Children.Add(channel1);

                    var channel2 = new Channel(control);
                    channel2.Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Lead[iLeadsPositionPlus[1]].Id.ToString().ToLowerInvariant());

                    SetLabelDemo(channel2);
                    channel2.HorizontalOptions = LayoutOptions.Start;
                    channel2.VerticalOptions = LayoutOptions.Start;
                    channel2.ShowArrow = showArrow;
                    channel2.SeparatorWidth = separatorWidth;
                    channel2.SeparatorColor = separatorColor;
                    channelsPlus.Add(channel2);
                    control.myGrid.RowDefinitions.Add(new RowDefinition());
                    Grid.SetColumnSpan(channel2, 4);
                    Grid.SetRow(channel2, 4);
                    control.myGrid.Children.Add(channel2);

                    var channel3 = new Channel(control);
                    channel3.Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Lead[iLeadsPositionPlus[2]].Id.ToString().ToLowerInvariant());

                    SetLabelDemo(channel3);
                    channel3.HorizontalOptions = LayoutOptions.Start;
                    channel3.VerticalOptions = LayoutOptions.Start;
                    channel3.ShowArrow = showArrow;
                    channel3.SeparatorWidth = separatorWidth;
                    channel3.SeparatorColor = separatorColor;
                    channelsPlus.Add(channel3);
                    control.myGrid.RowDefinitions.Add(new RowDefinition());
                    Grid.SetColumnSpan(channel3, 4);
                    Grid.SetRow(channel3, 5);
                    control.myGrid.Children.Add(channel3);
                    break;

                // One column with one row per channel.
                case Enumeration.LEADS_VIEW.SINGLE_ALL_LEAD:
                    k = 0;
                    control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    for (int i = 0; i < nrOfLeads; i++)
                    {
                        control.myGrid.RowDefinitions.Add(new RowDefinition());
                        channels[k].HorizontalOptions = LayoutOptions.Start;
                        channels[k].VerticalOptions = LayoutOptions.Start;
                        channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                        SetLabelDemo(channels[k]);
                        Grid.SetColumn(channels[k], 0);
                        Grid.SetRow(channels[k], i);

                        control.myGrid.Children.Add(channels[k]);
                        k++;
                    }
                    break;

                // Always twelve rows, so at least twelve channels are needed; channels beyond the
                // twelfth are not added to the grid.
                case Enumeration.LEADS_VIEW.SCATTER:
                default:
                    k = 0;
                    control.myGrid.ColumnDefinitions.Add(new ColumnDefinition());

                    for (int i = 0; i < 12; i++)
                    {
                        control.myGrid.RowDefinitions.Add(new RowDefinition());
                        channels[k].HorizontalOptions = LayoutOptions.Start;
                        channels[k].VerticalOptions = LayoutOptions.Start;
                        channels[k].Name = ResourceLocalizer.LocalizeString("enumeration.lead." + Enumeration.LeadFacility.Instance.Order[k].Id.ToString().ToLowerInvariant());

                        SetLabelDemo(channels[k]);
                        Grid.SetColumn(channels[k], 0);
                        Grid.SetRow(channels[k], i);

                        control.myGrid.Children.Add(channels[k]);
                        k++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends the preview or demo suffix to the channel's current name when the channel is
        /// enabled, preview taking precedence; the suffix is added to whatever name is there, which
        /// ChangeLayout sets fresh just before.
        /// </summary>
        private void SetLabelDemo(Channel c)
        {
            if (previewMode == true)
            {
                if (c.IsEnabled)
                    c.Name += MODE_PREVIEW;
            }
            else if (demoMode == true)
            {
                if (c.IsEnabled)
                    c.Name += MODE_DEMO;
            }
        }

        /// <summary>
        /// Stores the gain and clears the caliber overlay; no layout runs here.
        /// </summary>
        public void setGain(Double gain)
        {
            DisplayECGsingle.gain = gain;
            control.myCaliber.Clear();
        }

        /// <summary>
        /// Stores the rate, which sets the Seconds-mode width cap at the next layout, and clears
        /// the caliber overlay.
        /// </summary>
        public void setRate(int rate)
        {
            DisplayECGsingle.rate = rate;
            control.myCaliber.Clear();
        }

        public void setDpi(Single dpi)
        {
            DisplayECGsingle.Dpi = dpi;
        }

        public void setFilterMuscolar(Enumeration.LPFreq filterMuscolar)
        {
            DisplayECGsingle.filterMuscolar = filterMuscolar;
        }

        /// <summary>
        /// Stores the flag for strips created later and pushes it to every existing channel and
        /// strip.
        /// </summary>
        public void setShowArrow(bool showArrow)
        {
            DisplayECGsingle.showArrow = showArrow;

            if (channels == null)
                return;

            // Imposto per i 12 derivazioni
            for (int i = 0; i < channels.Count(); i++)
            {
                channels[i].ShowArrow = showArrow;
            }

            // Imposto per i parziali
            if (channelsPlus == null)
                return;

            for (int i = 0; i < channelsPlus.Count(); i++)
            {
                channelsPlus[i].ShowArrow = showArrow;
            }
        }

        /// <summary>
        /// Stores the width for later strips and for Pixel mode, and pushes it to every existing
        /// channel and strip.
        /// </summary>
        public void setSeparatorWidth(int separatorWidth)
        {
            DisplayECGsingle.separatorWidth = separatorWidth;

            if (channels == null)
                return;

            // Imposto per i 12 derivazioni
            for (int i = 0; i < channels.Count(); i++)
            {
                channels[i].SeparatorWidth = separatorWidth;
            }

            // Imposto per i parziali
            if (channelsPlus == null)
                return;

            for (int i = 0; i < channelsPlus.Count(); i++)
            {
                channelsPlus[i].SeparatorWidth = separatorWidth;
            }
        }

        /// <summary>
        /// Stores the colour for later strips and pushes it to every existing channel and strip.
        /// </summary>
        public void setSeparatorColor(System.Drawing.Color separatorColor)
        {
            DisplayECGsingle.separatorColor = separatorColor;

            if (channels == null)
                return;

            // Imposto per i 12 derivazioni
            for (int i = 0; i < channels.Count(); i++)
            {
                channels[i].SeparatorColor = separatorColor;
            }

            // Imposto per i parziali
            if (channelsPlus == null)
                return;

            for (int i = 0; i < channelsPlus.Count(); i++)
            {
                channelsPlus[i].SeparatorColor = separatorColor;
            }
        }

        /// <summary>
        /// Color.FromArgb(int) reads the value as 32-bit ARGB: 0xFFEF6B1B gives alpha 255, red 239,
        /// green 107 and blue 27, which is the default separator colour.
        /// </summary>
        public void setSeparatorColor(int separatorColor)
        {
            System.Drawing.Color c = System.Drawing.Color.FromArgb(separatorColor);
            setSeparatorColor(c);
        }

        /// <summary>
        /// Stores the selection colour and pushes it to every existing channel and strip.
        /// </summary>
        public void setSelectColor(System.Drawing.Color selectColor)
        {
            DisplayECGsingle.selectColor = selectColor;

            if (channels == null)
                return;

            // Imposto per i 12 derivazioni
            for (int i = 0; i < channels.Count(); i++)
            {
                channels[i].SelectColor = selectColor;
            }

            // Imposto per i parziali
            if (channelsPlus == null)
                return;

            for (int i = 0; i < channelsPlus.Count(); i++)
            {
                channelsPlus[i].SelectColor = selectColor;
            }
        }

        /// <summary>
        /// Stores the leads and runs Initialize, which rebuilds every channel, resets to Pixel mode
        /// and lays the view out again.
        /// </summary>
        public void setRhythmLeads(LEAD[] rhythmLeads)
        {
            RhythmLead = rhythmLeads;
            Initialize();
        }

        /// <summary>
        /// Changes the channel count; Initialize then allocates that many channels and slot
        /// mappings.
        /// </summary>
        public void setNumOfLeads(byte nrOfLeads)
        {
            NrOfLeads = nrOfLeads;
            Initialize();
        }

        /// <summary>
        /// Only stores the flag; labels take the suffix when ChangeLayout next names the channels.
        /// </summary>
        public void setPreviewMode(bool value)
        {
            previewMode = value;
        }

        /// <summary>
        /// Stores the flag and appends the suffix to the current labels of the grid channels
        /// straight away.
        /// </summary>
        public void setDemoMode(bool value)
        {
            demoMode = value;

            foreach (Channel c in channels)
            {
                SetLabelDemo(c);
            }
        }

        public void setSelectColor(int separatorColor)
        {
            System.Drawing.Color c = System.Drawing.Color.FromArgb(separatorColor);
            setSelectColor(c);
        }

        /// <summary>
        /// Parses a GRID_COLOR name with Enum.Parse, which throws ArgumentException for an unknown
        /// name.
        /// </summary>
        public void setGridColor(String gridColor)
        {
            this.setGridColor((Enumeration.GRID_COLOR)Enum.Parse(typeof(Enumeration.GRID_COLOR), gridColor));
        }
        /// <summary>
        /// Sets the shared grid colour and redraws the grid on the wallpaper.
        /// </summary>
        public void setGridColor(Enumeration.GRID_COLOR gridColor)
        {
            WallPaper.GridColor = gridColor;
            wallpaper.setGrid();
        }

        /// <summary>
        /// Views that need fifteen channels fall back to their twelve-channel counterparts when the
        /// count is not 15, e.g. WAVE_TRIPLE_COLUMN becomes WAVE_DOUBLE_COLUMN and SINGLE_ALL_LEAD
        /// becomes SCATTER.
        /// </summary>
        public void setLayout(Enumeration.LEADS_VIEW view)
        {
            int nrOfLeds = channels.Count();
            if (view == Enumeration.LEADS_VIEW.SINGLE_ALL_LEAD && nrOfLeds != 15)
                view = Enumeration.LEADS_VIEW.SCATTER;
            else if (view == Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN && nrOfLeds != 15)
                view = Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN;
            else if (view == Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO && nrOfLeds != 15)
                view = Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS;
            else if (view == Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_III && nrOfLeds != 15)
                view = Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II;
            else if (view == Enumeration.LEADS_VIEW.FOUR_COLUMN_SIX_RHYTHM_ONETWO && nrOfLeds != 15)
                view = Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III;

            // ChangeLayout runs before SizeToChange because the layout initialises the strips
            // ChangeLayout creates; before the first sizing mySize is empty and no geometry is
            // computed.
            View = view;

            ChangeLayout();
            SizeToChange(mySize, Enumeration.OUTPUT_TYPE.DISPLAY, false);

            control.myCaliber.Clear();
        }

        /// <summary>
        /// Switching to Seconds sets every separator width to 0; switching back restores the stored
        /// separatorWidth. Nothing is laid out again here.
        /// </summary>
        public void setDisplayType(Enumeration.DISPLAY_TYPE displayType)
        {
            DisplayECGsingle.displayType = displayType;

            if (channels == null)
                return;

            for (int i = 0; i < channels.Count(); i++)
            {
                if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                {
                    channels[i].SeparatorWidth = 0;
                }
                else
                {
                    channels[i].SeparatorWidth = separatorWidth;
                }
            }

            if (channelsPlus == null)
                return;

            for (int i = 0; i < channelsPlus.Count(); i++)
            {
                if (displayType == Enumeration.DISPLAY_TYPE.Seconds)
                {
                    channelsPlus[i].SeparatorWidth = 0;
                }
                else
                {
                    channelsPlus[i].SeparatorWidth = separatorWidth;
                }
            }
        }

        public void setAntialias(bool antialias)
        {
            DisplayECGsingle.antialias = antialias;
        }

        /// <summary>
        /// Stores the grid style, redraws the wallpaper with it and hands the wallpaper bitmap to
        /// the control again.
        /// </summary>
        public void setGrid(Enumeration.GRID displayGrid)
        {
            gridType = displayGrid;
            wallpaper.setGrid(displayGrid);
            control.WallpaperBitmap = WallPaper.wBitmap;
        }

        /// <summary>
        /// Clears the selection image of every channel and strip.
        /// </summary>
        public void ClearZone()
        {
            if (channels != null)
            {
                for (int i = 0; i < channels.Count(); i++)
                {
                    channels[i].lead.ClearImageZone();
                }
            }
            if (channelsPlus != null)
            {
                for (int i = 0; i < channelsPlus.Count(); i++)
                {
                    channelsPlus[i].lead.ClearImageZone();
                }
            }
        }

        /// <summary>
        /// Highlights a horizontal selection on the channels of the current view. pStart and pEnd
        /// are display pixels; in WAVE_SINGOLA bufferPxLenght is the length of recorded data along
        /// the single strip and keeps the selection inside it.
        /// </summary>
        public void SelectZone(System.Drawing.PointF pStart, System.Drawing.PointF pEnd, int bufferPxLenght)
        {
            System.Drawing.PointF newpStart = new System.Drawing.PointF(pStart.X, pStart.Y);
            System.Drawing.PointF newpEnd = new System.Drawing.PointF(pEnd.X, pEnd.Y);

            float diff2d = newpEnd.X - newpStart.X;

            int count = channels.Count();

            switch (view)
            {
                case Enumeration.LEADS_VIEW.WAVE_SINGOLA:

                    // Y corretto come posizione del canale
                    int channelY = (int)(pStart.Y / HeightInPxForChannel); // ritrovo l'esatta posizione del canale
                    // Example: rows 50 high and pStart.Y 130 give row 2, starting at y 100; the
                    // end point's Y holds the row height, not a coordinate.
                    newpStart.Y = channelY * HeightInPxForChannel;
                    newpEnd.Y = HeightInPxForChannel;

                    float pxdX = 0f;
                    float correction = 0f;
                    // A selection running past this row's span plus its canvas width is cut at
                    // that edge, and pxdX, the end x minus the span, continues on the following
                    // rows; it is dropped when the cut end already lies beyond the recorded data.
                    if (newpEnd.X > LenghtInPxForChannel + LenghtCanvasInPx)
                    {
                        pxdX = newpEnd.X - LenghtInPxForChannel;

                        newpEnd.X = LenghtInPxForChannel + LenghtCanvasInPx;
                        if (newpEnd.X + (LenghtInPxForChannel * channelY) > bufferPxLenght)
                        {
                            pxdX = 0f;
                        }
                    }

                    // An end past the recorded data is pulled back: with a carry, the carry is
                    // shortened by the overrun; without one, the selection moves to the last row
                    // holding data and ends where the data ends.
                    if (newpEnd.X + (LenghtInPxForChannel * channelY) + pxdX > bufferPxLenght)
                    {
                        if (pxdX != 0)
                        {
                            var ex = (newpEnd.X + (LenghtInPxForChannel * channelY) + pxdX) - bufferPxLenght;
                            newpEnd.X = LenghtInPxForChannel + LenghtCanvasInPx;
                            pxdX = pxdX - ex;
                            newpStart.X = newpEnd.X - (diff2d - pxdX);
                        }
                        else
                        {
                            // Example: span 500, canvas 20, data 1200 and a 150-wide selection on
                            // row 3 move to row 2, ending at x 200 and starting at 50. With data
                            // 1100 the end is x 100, the start −50 is raised to 20, and the 70
                            // pixels lost are drawn on row 1 from x 450 to 520.
                            channelY = bufferPxLenght / LenghtInPxForChannel;
                            newpStart.Y = channelY * HeightInPxForChannel;
                            newpEnd.X = bufferPxLenght - (LenghtInPxForChannel * channelY);
                            newpStart.X = newpEnd.X - diff2d;
                            if (newpStart.X < 0)
                                newpStart.X = LenghtCanvasInPx;

                            // If the end still lies before the start, the selection is redone as
                            // the last diff2d pixels of the row's span.
                            if (newpEnd.X < newpStart.X)
                            {
                                this.SelectZone(
                                    new System.Drawing.PointF(LenghtInPxForChannel - diff2d, channelY * HeightInPxForChannel),
                                    new System.Drawing.PointF(LenghtInPxForChannel, HeightInPxForChannel)
                                    , bufferPxLenght);
                                return;
                            }
                            else if (newpEnd.X - newpStart.X < diff2d)
                            {
                                correction = diff2d - (newpEnd.X - newpStart.X);
                            }
                        }
                    }

                    // Every row's selection is cleared first, so only this selection remains in
                    // this view.
                    for (int i = 0; i < count; i++)
                    {
                        channels[i].lead.ClearZone();
                    }

                    channels[channelY].lead.SelectZone(newpStart, newpEnd);

                    // Applico il correttivo sul canale precedente
                    if (correction != 0)
                    {
                        // The shortfall is drawn at the right end of earlier rows, walking upward;
                        // the loop stops at the first row whose start x is above 0.
                        for (int i = channelY - 1; i >= 0; i--)
                        {
                            System.Drawing.PointF pS = new System.Drawing.PointF(
                                LenghtInPxForChannel - correction + LenghtCanvasInPx,
                                HeightInPxForChannel * i);
                            System.Drawing.PointF pE = new System.Drawing.PointF(
                                LenghtInPxForChannel + LenghtCanvasInPx,
                                HeightInPxForChannel);

                            channels[i].lead.SelectZone(pS, pE);

                            if (pS.X > 0)
                                break;
                        }
                    }

                    // Applico il correttivo sul canale successivo
                    if (pxdX != 0)
                    {
                        // The carry is drawn from x 0 on the following rows; while it is longer
                        // than a row's span, the rest moves on to the next row.
                        for (int i = channelY + 1; i < count; i++)
                        {
                            System.Drawing.PointF pS = new System.Drawing.PointF(0,
                                HeightInPxForChannel * i);
                            System.Drawing.PointF pE = new System.Drawing.PointF(pxdX,
                                HeightInPxForChannel);

                            channels[i].lead.SelectZone(pS, pE);

                            if (pE.X <= LenghtInPxForChannel)
                                break;
                            else
                            {
                                // resetto pxdX sulla base dei dati di questo ciclo, in modo da applicare
                                // il prossimo ciclo su quanto non ancora evidenziato
                                pxdX = pE.X - LenghtInPxForChannel;
                                pE.X = LenghtInPxForChannel;
                            }
                        }
                    }

                    break;
                // Selects the same x offset in the slots whose lead index in iLeadsOrder is a
                // multiple of six. If the start lies left of channel 0's trace, both points shift
                // so the start sits at separatorWidth; otherwise later columns are moved left by
                // separatorWidth. Example: separatorWidth 15 and pStart.X 5 give a shift of 10.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN:
                    float newPX = 0;
                    newpStart.Y = 0;
                    newpEnd.Y = Size.Height;

                    for (int i = 0; i < count; i++)
                    {
                        newpStart = new System.Drawing.PointF(pStart.X, pStart.Y);
                        newpEnd = new System.Drawing.PointF(pEnd.X, pEnd.Y);

                        if (iLeadsOrder[i] % 6 == 0)
                        {
                            if (i == 0)
                            {
                                if (pStart.X < channels[i].lead.PointXStart)
                                {
                                    newPX = separatorWidth - newpStart.X;
                                    newpStart.X = newpStart.X + newPX;
                                    newpEnd.X = newpEnd.X + newPX;
                                    newPX = 0;
                                }
                                else
                                {
                                    newPX = -separatorWidth;
                                }
                            }
                            else
                            {
                                newpStart.X = newpStart.X + channels[i].lead.PointXStart + newPX;
                                newpEnd.X = newpEnd.X + channels[i].lead.PointXStart + newPX;
                            }
                            channels[i].lead.SelectZone(newpStart, newpEnd);
                        }
                    }

                    break;

                // Selects in channels 0 and 6. The points are not refreshed between them, so a
                // shift applied for channel 0 carries into channel 6, which is then moved right by
                // its PointXStart less separatorWidth; hidden channels are skipped.
                case Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN:
                case Enumeration.LEADS_VIEW.WAVE_1_6_MACRO:
                    newpStart.Y = 0;
                    newpEnd.Y = Size.Height;

                    for (int i = 0; i < count; i++)
                    {
                        if (i % 6 == 0)
                        {
                            if (i == 0)
                            {
                                if (newpStart.X < channels[i].lead.PointXStart)
                                {
                                    float newX1 = channels[i].lead.PointXStart - newpStart.X;
                                    newpStart.X = newpStart.X + newX1;
                                    newpEnd.X = newpEnd.X + newX1;
                                }
                            }
                            else
                            {
                                newpStart.X = newpStart.X + channels[i].lead.PointXStart - separatorWidth;
                                newpEnd.X = newpEnd.X + channels[i].lead.PointXStart - separatorWidth;
                            }
                            if (channels[i].lead.Visible == true)
                                channels[i].lead.SelectZone(newpStart, newpEnd);
                        }
                    }
                    break;

                // Same as the triple-column case, with columns found by lead indices that are
                // multiples of three.
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS:
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II:
                case Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_III:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_SIX_RHYTHM_ONETWO:
                case Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONE:
                    float pxd = 0f;
                    newpStart.Y = 0;
                    newpEnd.Y = Size.Height;

                    for (int i = 0; i < count; i++)
                    {
                        newpStart = new System.Drawing.PointF(pStart.X, pStart.Y);
                        newpEnd = new System.Drawing.PointF(pEnd.X, pEnd.Y);

                        if (iLeadsOrder[i] % 3 == 0)
                        {
                            if (i == 0)
                            {
                                if (pStart.X < channels[i].lead.PointXStart)
                                {
                                    pxd = separatorWidth - newpStart.X;

                                    newpStart.X = newpStart.X + pxd;
                                    newpEnd.X = newpEnd.X + pxd;
                                    pxd = 0;
                                }
                                else
                                {
                                    pxd = -separatorWidth;
                                }
                            }
                            else
                            {
                                newpStart.X = newpStart.X + channels[i].lead.PointXStart + pxd;
                                newpEnd.X = newpEnd.X + channels[i].lead.PointXStart + pxd;
                            }
                            channels[i].lead.SelectZone(newpStart, newpEnd);
                        }
                    }
                    break;

                // Only channel 0 is selected, with the start moved right to its PointXStart when
                // it lies before it.
                default:
                    newpStart.Y = 0;
                    newpEnd.Y = Size.Height;

                    if (newpStart.X < channels[0].lead.PointXStart)
                    {
                        float pxd1 = channels[0].lead.PointXStart - newpStart.X;
                        newpStart.X = newpStart.X + pxd1;
                        newpEnd.X = newpEnd.X + pxd1;
                    }
                    channels[0].lead.SelectZone(newpStart, newpEnd);

                    break;
            }
            // The shared trace bitmap is handed to the control again so the highlight shows.
            control.DisplayBitmap = Lead.wBitmap;
        }

        /// <summary>
        /// Builds a second display on the same view control and copies the current settings across.
        /// Most of these settings are static and so are shared with this instance, and Initialize
        /// replaces the shared channel array. Initialize also resets the shared display type to Pixel,
        /// so it is read before the new display is built.
        /// </summary>
        public DisplayECGsingle Clone()
        {
            Enumeration.DISPLAY_TYPE displayType = DisplayECGsingle.displayType;
            DisplayECGsingle displayECGsingle = new DisplayECGsingle(control);
            displayECGsingle.Initialize();
            displayECGsingle.setAntialias(antialias);
            displayECGsingle.setDisplayType(displayType);
            displayECGsingle.setOrder(order, pediatric, rhythmLeads, rhythmProgressLead);
            displayECGsingle.setGrid(gridType);
            // setLayout runs after setOrder so the grid is built with the copied mappings;
            // setOrder has already laid out once with the copy's own SCATTER view.
            displayECGsingle.setLayout(view);
            displayECGsingle.setRate(rate);
            displayECGsingle.setGain(gain);
            displayECGsingle.setFilterMuscolar(filterMuscolar);
            displayECGsingle.setGridColor(GridColor);
            displayECGsingle.setShowArrow(showArrow);
            displayECGsingle.setSeparatorWidth(separatorWidth);
            displayECGsingle.setSeparatorColor(separatorColor);
            displayECGsingle.setSelectColor(selectColor);

            return displayECGsingle;
        }

        /// <summary>
        /// Adds one point to the caliber overlay; setGain, setRate and setLayout clear it.
        /// </summary>
        public void DrawPointCaliber(System.Drawing.PointF point)
        {
            control.myCaliber.Add(point);
        }

        /// <summary>
        /// True when any grid channel reports a selection; rhythm strips are not checked, and a
        /// null or empty channel array gives false.
        /// </summary>
        public bool IsSelectedZone()
        {
            if (channels == null || channels.Length < 1)
            {
                return false;
            }
            for (int i = 0; i < channels.Length; i++)
            {
                if (channels[i].lead.IsSelectedZone() == true)
                {
                    return true;
                }
            }

            return false;
        }

        public void DrawFiducialPoints(FiductialPoints fp)
        {
        }
        #endregion
    }
}
