/*
 * These tests check the ECG filters on sine waves sampled at 500 Hz. They measure each frequency's
 * amplitude after the first second, once the filters have settled. HPFilter and ACFilter are
 * static and are set up by their init calls for a number of channels. LPFilter runs either on a
 * whole lead or as a disposable object fed one sample per channel at a time.
 */
using System;

namespace Cyrinor.ECG.Tests
{
    public class FilterTests
    {
        const int Rate = 500;

        static double Sine(double hz, int n, double amplitude = 1000) => amplitude * Math.Sin(2 * Math.PI * hz * n / Rate);

        // amplitude of the hz component over the samples from 'from' on
        static double Amplitude(short[] x, double hz, int from)
        {
            // The signal is correlated with a sine and a cosine of the frequency; the length of
            // that pair, times 2 over the sample count, gives the amplitude whatever the phase.
            // For example, 500 samples holding exactly 10 cycles of a 10 Hz wave of amplitude 1000
            // give about 1000.
            double s = 0, c = 0;
            for (int n = from; n < x.Length; n++)
            {
                s += x[n] * Math.Sin(2 * Math.PI * hz * n / Rate);
                c += x[n] * Math.Cos(2 * Math.PI * hz * n / Rate);
            }
            return 2 * Math.Sqrt(s * s + c * c) / (x.Length - from);
        }

        [Fact]
        public void AcFilterRemovesMainsAndKeepsTheEcgBand()
        {
            // as filter.cs: HP then AC in place, one sample of every channel per call
            HPFilter.HPinit(1, Rate);
            ACFilter.ACinit(1, ACFilter.ACFreq.acfreq50Hz, Rate);
            var output = new short[2 * Rate];
            for (int n = 0; n < output.Length; n++)
            {
                var result = new short[1];
                // HPfilter takes the raw int values and writes shorts into result, and ACfilter
                // then filters that same array in place.
                HPFilter.HPfilter(new[] { (int)(Sine(50, n) + Sine(10, n)) }, 0, false, result, out short flags, out bool pm);
                ACFilter.ACfilter(result, result);
                output[n] = result[0];
            }
            // Starting at sample Rate skips the first second; mains must drop below 3% of its
            // input of 1000, while 10 Hz stays within 5%.
            Assert.True(Amplitude(output, 50, Rate) < 30);
            Assert.InRange(Amplitude(output, 10, Rate), 950, 1050);
        }

        [Fact]
        public void LowPassFilterOfAStoredLeadRemovesTheHighBand()
        {
            var lead = new short[2 * Rate];
            for (int n = 0; n < lead.Length; n++)
                lead[n] = (short)(Sine(5, n) + Sine(150, n));
            short[] filtered = LPFilter.FilterLead(LPFilter.LPFreq.lpfreq40Hz, false, Rate, lead);
            Assert.True(Amplitude(filtered, 150, Rate) < 20);
            Assert.InRange(Amplitude(filtered, 5, Rate), 950, 1050);
        }

        [Fact]
        public void LeadFailAndPacemakerFlagsComeOutWithTheFilterDelay()
        {
            using (var lp = new LPFilter(2, LPFilter.LPFreq.lpfreq40Hz, Rate, false))
            {
                int pmAt = -1, failAt = -1;
                for (int n = 0; n < 60; n++)
                {
                    var output = new short[2];
                    // The lead-fail bits and the pacemaker mark enter at sample 10 only, and the
                    // loop records the sample at which each comes out.
                    lp.Filter(new short[] { 0, 0 }, (short)(n == 10 ? 0x0003 : 0), n == 10, output, out short flags, out bool pm);
                    if (pm) pmAt = n;
                    // The test requires the flags and the pacemaker mark to come out together, at
                    // the same sample.
                    if (flags == 0x0003) failAt = n;
                }
                Assert.InRange(pmAt, 11, 30); // the 4th-order 40 Hz low-pass delays by about 10 ms
                Assert.Equal(pmAt, failAt);
            }

            // the high-pass takes the recorder's raw values with their DC offset: no delay, offset removed
            HPFilter.HPinit(2, Rate);
            var hp = new short[2];
            HPFilter.HPfilter(new[] { 100000, -70000 }, 0x0001, true, hp, out short hpFlags, out bool hpPm);
            Assert.Equal((0x0001, true), (hpFlags, hpPm));
            // Both channels give 0 on the very first sample, so the offset is removed from the
            // start and not settled toward over time.
            Assert.Equal(new short[] { 0, 0 }, hp);
        }
    }
}
