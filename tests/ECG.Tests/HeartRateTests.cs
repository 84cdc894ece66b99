/*
 * Feeds a synthetic ECG with a steady 0.8 s RR interval through the real-time QRS detector one
 * 8-channel sample at a time, passes each detection to the running RR average, and checks the beat
 * count and the final averages.
 */
namespace Cyrinor.ECG.Tests
{
    public class HeartRateTests
    {
        [Fact]
        public void QrsDetectionOnTheLiveStreamReportsTheAverageRr()
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            RealtimeDetect.InitializeHRLibrary(SyntheticEcg.Rate);
            RealtimeDetect.ResetComputeAvgRRState();
            RealtimeDetect.SynchQRSInit(RealtimeDetect.SENSITIVITY.STANDARD, true);

            int beats = 0, updates = 0;
            short rr = 0, hr = 0;
            for (int n = 0; n < SyntheticEcg.Samples; n++)
            {
                // the recorder's 8 channels: I, II, V1..V6; V2 flagged as failed and noisy
                var sample = new short[8];
                sample[0] = leads[SyntheticEcg.I][n];
                sample[1] = leads[SyntheticEcg.II][n];
                for (int k = 0; k < 6; k++)
                    sample[2 + k] = leads[SyntheticEcg.V1 + k][n];
                // Overwrites V2 with a sawtooth of 0, 300, ..., 1800 repeating every 7 samples;
                // the mask 1 << 3 = 8 passed below sets bit 3, the same channel index.
                sample[3] = (short)(n % 7 * 300);
                bool beat = RealtimeDetect.FastQRSDetector(sample, false, 1 << 3);
                beats += beat ? 1 : 0;
                if (RealtimeDetect.ComputeAvgRR(beat, out short avgRr, out short avgHr))
                {
                    updates++;
                    (rr, hr) = (avgRr, avgHr);
                }
            }
            Assert.InRange(beats, 10, 11); // 13 beats, the first 2 s are learning
            // The first detected beat is expected to produce no average, so updates trail beats by
            // exactly one.
            Assert.Equal(beats - 1, updates);
            // 0.8 s RR gives 800 ms and 60 / 0.8 = 75 bpm, hence the narrow ranges.
            Assert.InRange(rr, 790, 810);
            Assert.InRange(hr, 74, 76);
        }
    }
}
