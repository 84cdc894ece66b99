/*
 * Drives the single-record ECG display on the Forms main thread through FormsHost.Run, then checks
 * pixels in the trace bitmap and the wallpaper. CreateDisplay sets the static lead facility and
 * wallpaper colours, then applies display settings in a fixed order and ends with Layout.
 * PlotFrames feeds synthetic frames, and Traced reads a pixel relative to a channel's band.
 * Lead.wBitmap, DisplayECGsingle.channels, LeadFacility.Instance and the wallpaper colours are
 * static and shared across tests, so tests that switch to Seconds or hide arrows restore the
 * setting in finally.
 */
using System.Linq;
using System.Windows.Media.Imaging;
using Cyrinor;
using Cyrinor.ECG.SCPDefs;
using Cyrinor.uicontrols;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;

namespace Widgets.Tests
{
    public class DisplayTests
    {
        /// <summary>
        /// Width and Height size the Layout rectangle, and later assertions depend on them, such as
        /// the mid-screen split at Width / 2 = 307.
        /// </summary>
        private const int Width = 615;
        private const int Height = 480;
        /// <summary>
        /// The trace colour is compared as an ARGB int with the bitmap's pixels.
        /// </summary>
        private static readonly int Plot = System.Drawing.Color.Black.ToArgb();

        /// <summary>
        /// The display as the main form builds it: 12 leads (or 15), 25 mm/s, 10 mm/mV, 1 mm grid, all
        /// leads one above the other, then laid out on the screen.
        /// </summary>
        private static viwDisplayECGsingle CreateDisplay(float dpi, byte leads = 12)
        {
            LEAD[] rhythm = { LEAD.I, LEAD.II, LEAD.III };
            // With 15 leads V7 to V9 are added as the extra leads; with 12 none are passed. The
            // static instance this creates supplies the Order that the tests read later.
            Enumeration.LeadFacility.Create(leads, leads == 15 ? new[] { LEAD.V7, LEAD.V8, LEAD.V9 } : null, rhythm, LEAD.II, false);
            // The colours are set before the display exists, and the grid test expects them: white
            // paper, pink minor lines and red major lines.
            WallPaper.WallpaperColorBackground = System.Drawing.Color.White.ToArgb();
            WallPaper.WallpaperColorGrid = System.Drawing.Color.Pink.ToArgb();
            WallPaper.WallpaperColorGridHi = System.Drawing.Color.Red.ToArgb();
            WallPaper.GridColor = Enumeration.GRID_COLOR.Color;

            viwDisplayECGsingle display = new viwDisplayECGsingle();
            display.setNumOfLeads(leads);
            display.setRhythmLeads(rhythm);
            display.setDisplayType(Enumeration.DISPLAY_TYPE.Pixel);
            display.setDpi(dpi);
            display.setAntialias(false);
            display.setOrder(Enumeration.LEADS_ORDER.STANDARD, false, rhythm, LEAD.II);
            display.setGrid(Enumeration.GRID.DOUBLE);
            display.setRate(25);
            display.setGain(10);
            display.setLayout(Enumeration.LEADS_VIEW.SCATTER);
            // Layout comes after every setting. Bands and offsets are read only after this call,
            // and the size test expects exactly this rectangle.
            display.Layout(new Rectangle(0, 0, Width, Height));
            return display;
        }

        /// <summary>Frames [x][lead]: lead p at distance x is drawn value(p) pixels off its baseline.</summary>
        private static void PlotFrames(viwDisplayECGsingle display, int fromX, int toX, System.Func<int, int> value)
        {
            // Both ends are inclusive, so 0 to band - 1 gives band frames.
            int frames = toX - fromX + 1;
            int[][] samples = new int[frames][];
            double[] distance = new double[frames];
            for (int f = 0; f < frames; f++)
            {
                // Distance rises one per frame, so frame f lands one pixel after frame f - 1.
                distance[f] = fromX + f;
                // Each frame holds 15 values, enough for the 15-lead case, and value p belongs to
                // the lead whose Position is p, not to channel p.
                samples[f] = Enumerable.Range(0, 15).Select(value).ToArray();
            }
            display.Plot(samples, distance, new bool[frames], false);
        }

        /// <summary>
        /// dy is measured from the lead's baseline Offset, so negative values are above the
        /// baseline; bandX is measured from the band's left edge.
        /// </summary>
        private static bool Traced(Channel channel, int bandX, int dy)
        {
            return Lead.wBitmap.GetPixel(channel.lead.PointXStart + bandX, channel.lead.Offset + dy) == Plot;
        }

        [Fact]
        public void Plot_DrawsEachLeadInItsBand_AndTheEraseBarRunsAheadOfTheWrappedTrace() => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96);
            Assert.True(display.IsReady);
            Assert.Same(Lead.wBitmap, display.DisplayBitmap);
            Assert.Equal(new System.Drawing.Size(Width, Height), display.Size);

            Channel[] channels = DisplayECGsingle.channels;
            // band is the channel's drawing width in pixels, and one sweep fills it exactly.
            int band = channels[0].lead.PointXEnd - channels[0].lead.PointXStart;

            // First sweep: lead p sits (p + 1) * 2 px above its baseline, across the whole band.
            PlotFrames(display, 0, band - 1, p => -(p + 1) * 2);
            for (int i = 0; i < 12; i++)
            {
                // Channel i shows the lead at Order[i], so the expected height comes from that
                // lead's Position; for example, Position 2 is drawn 6 px above the baseline.
                int lead = Enumeration.LeadFacility.Instance.Order[i].Position;
                Assert.True(Traced(channels[i], 100, -(lead + 1) * 2), "channel " + i);
                Assert.False(Traced(channels[i], 100, 5), "channel " + i);
            }

            // The trace runs past the band's end and starts again at its left (distance band + 1
            // is band x 0), 5 px below the baseline; before each new stretch the rubber wipes
            // RubberWidth pixels ahead of the last point drawn.
            PlotFrames(display, band, band + 59, p => 5);
            PlotFrames(display, band + 60, band + 60, p => 5);
            // Distance band + 1 maps to x 0, so the last frame at distance band + 60 lands at x
            // 59.
            int newest = 59;
            // old is channel 3's height from the first sweep, which should survive only beyond the
            // rubber.
            int old = -(Enumeration.LeadFacility.Instance.Order[3].Position + 1) * 2;
            Assert.True(Traced(channels[3], 30, 5));
            // Halfway into the rubber, both the old trace and the new one must be gone.
            Assert.False(Traced(channels[3], newest + Lead.RubberWidth / 2, old));
            Assert.False(Traced(channels[3], newest + Lead.RubberWidth / 2, 5));
            // Twenty pixels past the rubber, the first sweep is still there, on channel 3 and,
            // below, on channel 9.
            Assert.True(Traced(channels[3], newest + Lead.RubberWidth + 20, old));
            Assert.True(Traced(channels[9], newest + Lead.RubberWidth + 20, -(Enumeration.LeadFacility.Instance.Order[9].Position + 1) * 2));
        });

        [Fact]
        public void ShowArrowOff_HidesTheArrowOfEveryChannel() => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96);
            System.Collections.Generic.List<Xamarin.Forms.Shapes.Shape> arrows = DisplayECGsingle.channels
                .SelectMany(c => c.Children.OfType<AbsoluteLayout>()).SelectMany(l => l.Children.OfType<Xamarin.Forms.Shapes.Shape>()).ToList();
            // One arrow per channel, so 12 for the 12-lead display.
            Assert.Equal(12, arrows.Count);
            Assert.All(arrows, a => Assert.True(a.IsVisible));
            try
            {
                display.setShowArrow(false);
                Assert.All(arrows, a => Assert.False(a.IsVisible));
            }
            finally
            {
                // Restoring in finally leaves the arrows shown even if an assertion fails.
                display.setShowArrow(true);
            }
        });

        [Fact]
        public void GridGainRateAndLayoutChanges_RedrawAsTheDisplaySays() => FormsHost.Run(() =>
        {
            // At 254 dpi one millimetre is 10 px.
            viwDisplayECGsingle display = CreateDisplay(254);
            Caliber caliber = ((Grid)display.Content).Children.OfType<Caliber>().Single();

            // 1 mm grid: minor lines every 10 px, major every 50 px; 5 mm grid: only the major.
            WriteableBitmap paper = display.WallpaperBitmap;
            // Pixel y 25 falls between the horizontal lines at 20 and 30, so x alone decides the
            // colour: x 10 is a minor line and x 50 is a major line.
            Assert.Equal(System.Drawing.Color.Pink.ToArgb(), paper.GetPixel(10, 25));
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), paper.GetPixel(50, 25));
            display.setGrid(Enumeration.GRID.SINGLE);
            // setGrid builds a new bitmap, so the old reference keeps the old grid.
            Assert.NotSame(paper, display.WallpaperBitmap);
            Assert.Equal(System.Drawing.Color.White.ToArgb(), display.WallpaperBitmap.GetPixel(10, 25));
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), display.WallpaperBitmap.GetPixel(50, 25));

            // The caliper measures 10 mm by 10 mm as time at the speed and voltage at the gain;
            // a change of either clears the measurement.
            display.DrawPointCaliber(new System.Drawing.PointF(100, 100));
            display.DrawPointCaliber(new System.Drawing.PointF(200, 200));
            // At 25 mm/s, 10 mm is 400 ms; at 10 mm/mV, 10 mm is 1 mV, which is 1000 uV.
            Assert.Equal("[ 400 ms; 1000 uV ]", caliber.Children.OfType<Label>().Last().Text);
            display.setGain(20);
            display.setRate(50);
            Assert.Empty(caliber.Children.OfType<Label>());
            display.DrawPointCaliber(new System.Drawing.PointF(100, 100));
            display.DrawPointCaliber(new System.Drawing.PointF(200, 200));
            // Doubling both settings halves both readings: at 50 mm/s and 20 mm/mV, 10 mm is 200
            // ms and 500 uV.
            Assert.Equal("[ 200 ms; 500 uV ]", caliber.Children.OfType<Label>().Last().Text);

            // Two columns of six: the traces are wiped and the second column starts mid-screen.
            PlotFrames(display, 0, 200, p => -4);
            Assert.Contains(Lead.wBitmap.Pixels, pixel => pixel == Plot);
            display.setLayout(Enumeration.LEADS_VIEW.WAVE_DOUBLE_COLUMN);
            Grid grid = ((Grid)display.Content).Children.OfType<Grid>().Single();
            Assert.Equal(2, grid.ColumnDefinitions.Count);
            Assert.Equal(6, grid.RowDefinitions.Count);
            // Channel 6 opens the second column, in the same row as channel 0.
            Assert.Equal(1, Grid.GetColumn(DisplayECGsingle.channels[6]));
            // Changing the layout leaves no trace pixel in the shared bitmap.
            Assert.DoesNotContain(Lead.wBitmap.Pixels, pixel => pixel == Plot);
            Channel[] channels = DisplayECGsingle.channels;
            // The second column starts at 307 plus the channel's canvas width.
            Assert.Equal(Width / 2 + channels[6].CanvasWidth, channels[6].lead.PointXStart);
            Assert.Equal(channels[0].lead.Offset, channels[6].lead.Offset);
        });

        [Theory]
        [InlineData(Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_II)]
        [InlineData(Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN_PLUS_III)]
        public void RhythmStrips_OnlyTheRubberAheadOfTheTraceWipesTheLastStrip(Enumeration.LEADS_VIEW view) => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96);
            display.setLayout(view);
            // The last rhythm strip, which spans the whole width, is the one tested.
            Channel last = DisplayECGsingle.channelsPlus.Last();
            int band = last.lead.PointXEnd - last.lead.PointXStart;
            PlotFrames(display, 0, band - 1, p => -4);
            PlotFrames(display, band, band + 59, p => 5);
            PlotFrames(display, band + 60, band + 60, p => 5);
            Assert.True(Traced(last, 30, 5));
            Assert.False(Traced(last, 59 + Lead.RubberWidth / 2, -4));
            // Range takes a start and a count, so band - 120 pixels from just past the rubber must
            // all keep the first sweep.
            Assert.All(Enumerable.Range(59 + Lead.RubberWidth + 2, band - 120), x => Assert.True(Traced(last, x, -4)));
        });

        [Fact]
        public void FourColumnsOfFifteenLeads_TheFifthColumnIsWipedAtTheWrap() => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96, 15);
            display.setLayout(Enumeration.LEADS_VIEW.FOUR_COLUMN_THREE_RHYTHM_ONETWO);
            Channel fifth = DisplayECGsingle.channels[12];
            int band = fifth.lead.PointXEnd - fifth.lead.PointXStart;
            PlotFrames(display, 0, band - 1, p => -4);
            PlotFrames(display, band, band + 19, p => 5);
            // The frame at band + 20 lands at x 19, so the check at 20 + RubberWidth / 2 lies
            // inside the rubber.
            PlotFrames(display, band + 20, band + 20, p => 5);
            Assert.False(Traced(fifth, 20 + Lead.RubberWidth / 2, -4));
        });

        [Fact]
        public void SizeChangeSkippedWhileFrozenInSeconds_LeavesTheTracesDrawing() => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96);
            display.setDisplayType(Enumeration.DISPLAY_TYPE.Seconds);
            display.Freeze = true;
            // The height shrinks by one pixel while frozen in Seconds, so the size change is
            // skipped; plotting in Pixel mode afterwards must still draw.
            display.Layout(new Rectangle(0, 0, Width, Height - 1));
            display.Freeze = false;
            display.setDisplayType(Enumeration.DISPLAY_TYPE.Pixel);
            PlotFrames(display, 0, 100, p => -4);
            Assert.Contains(Lead.wBitmap.Pixels, pixel => pixel == Plot);
        });

        [Fact]
        public void CloneInSeconds_KeepsSecondsMode() => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96);
            display.setDisplayType(Enumeration.DISPLAY_TYPE.Seconds);
            try
            {
                // DisplayType is read from the class, so the clone must not reset the shared mode.
                display.DisplayECGsingle.Clone();
                Assert.Equal(Enumeration.DISPLAY_TYPE.Seconds, DisplayECGsingle.DisplayType);
            }
            finally
            {
                // DisplayType is static, so it is put back to Pixel for the other tests.
                display.setDisplayType(Enumeration.DISPLAY_TYPE.Pixel);
            }
        });

        [Fact]
        public void PlotOffLine_TripleColumnInSeconds_DrawsTheBookmarkOnTheFirstColumn() => FormsHost.Run(() =>
        {
            viwDisplayECGsingle display = CreateDisplay(96, 15);
            display.setDisplayType(Enumeration.DISPLAY_TYPE.Seconds);
            display.setLayout(Enumeration.LEADS_VIEW.WAVE_TRIPLE_COLUMN);
            try
            {
                Channel first = DisplayECGsingle.channels[0];
                int frames = Width;
                // All samples are zero, so every lead draws on its baseline and only the bookmark
                // marks the band 5 px above it.
                short[][] samples = Enumerable.Range(0, frames).Select(f => new short[15]).ToArray();
                double[] distance = Enumerable.Range(0, frames).Select(f => (double)f).ToArray();
                int bookmarkX = first.lead.PointXStart + 40;
                // The bookmark sits 40 px into the first column, and the test only requires an
                // OrangeRed pixel somewhere across that band.
                display.PlotOffLine(samples, distance, true, new System.Collections.Generic.List<double> { bookmarkX }, new System.Collections.Generic.List<double>());

                int bookmark = System.Drawing.Color.OrangeRed.ToArgb();
                bool marked = Enumerable.Range(first.lead.PointXStart, first.lead.PointXEnd - first.lead.PointXStart)
                    .Any(x => Lead.wBitmap.GetPixel(x, first.lead.Offset - 5) == bookmark);
                Assert.True(marked);
            }
            finally
            {
                display.setDisplayType(Enumeration.DISPLAY_TYPE.Pixel);
            }
        });
    }
}
