/*
 * Checks viwProgressBar, the recording overview strip. CreateBar gives every test the same bar:
 * 250 px per ten seconds, decimation 5, lead II, laid out 800 x 100. Thumbs reaches the canvas
 * that carries the two range thumbs by going from Content's grid through its ScrollView to an
 * inner grid. Drag plays a whole pan gesture on one thumb. The first test covers the live overview
 * and its stored review span; the second covers offline review and dragging the thumbs.
 */
using System.Linq;
using Cyrinor;
using Cyrinor.controls;
using Cyrinor.ECG.SCPDefs;
using Xamarin.Forms;

namespace Widgets.Tests
{
    public class ProgressBarTests
    {
        private static readonly int Plot = System.Drawing.Color.Black.ToArgb();

        /// <summary>The overview bar as the main form builds it, laid out 800 x 100.</summary>
        private static viwProgressBar CreateBar()
        {
            viwProgressBar bar = new viwProgressBar();
            bar.Initialize();
            // This scale sets the ten-second gap the second test expects between the thumbs: 250
            // px.
            bar.PxFor10Seconds = 250;
            bar.Scrolling = 25;
            bar.SampleTime = 2;
            bar.Decimation = 5;
            bar.Order = Enumeration.LEADS_ORDER.STANDARD;
            bar.Lead = LEAD.II;
            bar.ColorBackgroundArgb = System.Drawing.Color.WhiteSmoke.ToArgb();
            bar.ColorPlotArgb = Plot;
            bar.setDpi(96);
            bar.Layout(new Rectangle(0, 0, 800, 100));
            return bar;
        }

        private static AVGCanvas Thumbs(viwProgressBar bar)
        {
            // Single throws if the bar's visual tree stops holding exactly one ScrollView and one
            // canvas at these levels.
            ScrollView scroll = ((Grid)bar.Content).Children.OfType<ScrollView>().Single();
            return ((Grid)scroll.Content).Children.OfType<AVGCanvas>().Single();
        }

        private static void Drag(Thumb thumb, double x)
        {
            // The recognizer is used through IPanGestureController so events can be sent as the
            // platform would; 1 is the gesture id.
            IPanGestureController pan = (IPanGestureController)thumb.GestureRecognizers.OfType<PanGestureRecognizer>().Single();
            pan.SendPanStarted(thumb, 1);
            // The x given here is the total move since the pan started, not a step.
            pan.SendPan(thumb, x, 0, 1);
            pan.SendPanCompleted(thumb, 1);
        }

        [Fact]
        public void RealtimePrint_StoresItsSpanInReviewPixelRange_AndTheThumbsFollowIt() => FormsHost.Run(() =>
        {
            viwProgressBar bar = CreateBar();
            Assert.True(bar.IsReady);

            // The live overview runs past its width and scrolls.
            short[] samples = Enumerable.Repeat((short)-10, 1000).ToArray();
            double[] distance = Enumerable.Range(0, 1000).Select(i => (double)i).ToArray();
            // Each plotted point maps to sample i * 5, matching Decimation 5: point 999 is sample
            // 4995.
            int[] index = Enumerable.Range(0, 1000).Select(i => i * 5).ToArray();
            bar.Start(samples, distance, index, false);

            // First press: where the span starts (pixels and sample index); second press: where it
            // ends; the buffer trimmed meanwhile shifts both by a delta.
            bar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(120, 0, 0, 6000, 0, 0);
            Enumeration.PIXEL_RANGE range = bar.ReviewPixelRange;
            bar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(range.FromPx, 300, range.DeltaPx, range.FromIdx, 15000, range.DeltaIdx);
            range = bar.ReviewPixelRange;
            bar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(range.FromPx, range.ToPx, range.DeltaPx + 40, range.FromIdx, range.ToIdx, range.DeltaIdx + 2000);
            range = bar.ReviewPixelRange;
            Assert.Equal((120.0, 300.0, 40.0, 6000, 15000, 2000), (range.FromPx, range.ToPx, range.DeltaPx, range.FromIdx, range.ToIdx, range.DeltaIdx));
            AVGCanvas canvas = Thumbs(bar);
            // The thumbs sit at FromPx and ToPx (120 and 300), not moved by DeltaPx.
            Assert.Equal((120.0, 300.0), (canvas.Thumbs[0].Left, canvas.Thumbs[1].Left));
        });

        [Fact]
        public void Review_ThumbsMarkTheSpan_AndADraggedThumbKeepsTenSecondsFromTheOther() => FormsHost.Run(() =>
        {
            viwProgressBar bar = CreateBar();
            short[] samples = Enumerable.Repeat((short)5, 700).ToArray();
            double[] distance = Enumerable.Range(0, 700).Select(i => (double)i).ToArray();
            int[] index = Enumerable.Range(0, 700).Select(i => i * 5).ToArray();
            // Offline review takes 700 points and an empty list, then selects the whole record.
            bar.StartOffLine(samples, distance, index, new System.Collections.Generic.List<int>());
            AVGCanvas canvas = Thumbs(bar);

            // The whole record is selected; a left thumb at 0 counts as pixel 1.
            Enumeration.PIXEL_RANGE range = bar.ReviewPixelRange;
            // 700 points give pixels up to 699; the left thumb at 0 is reported as pixel 1.
            Assert.Equal((1.0, 699.0), (range.FromPx, range.ToPx));

            Drag(canvas.Thumbs[1], -100);
            Assert.Equal(599.0, bar.ReviewPixelRange.ToPx);
            // After the pan completes, no thumb stays selected.
            Assert.False(canvas.IsThumbSelected());
            Drag(canvas.Thumbs[0], 500);
            // Dragging the left thumb 500 px from pixel 1 would reach about 501. It stops 250 px
            // (ten seconds) before the right thumb instead: 599 - 250 = 349.
            Assert.Equal(599.0 - 250, bar.ReviewPixelRange.FromPx);
        });
    }
}
