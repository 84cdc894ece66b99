/*
 * Exercises the acquisition Core and CoreRunner singletons against a virtual eight-lead recorder.
 * Acquire subscribes to samples, opens and starts Core, starts CoreRunner, and runs the test body
 * while samples arrive on another thread. It then always stops and closes in a finally block. Each
 * test injects faults through the DeviceVirtual properties and checks sample continuity, counts
 * expected at RATE, electrode-fail reporting, reconnection with dummy samples, or that the disk
 * cache matches the notified samples. Handlers and settings are removed afterwards because the
 * singletons carry over into the next test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Cyrinor.Engine.Acquisition;
using Cyrinor.HDplus.Manager;
using Cyrinor.HDplus.Manager.Device;
using Cyrinor.HDplus.Manager.Sample;
using NBT;

namespace Acquisition.Tests
{
    /// <summary>
    /// Cyrinor.Engine.Acquisition's Core and CoreRunner (singletons, so these run one after another) on the virtual recorder.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Samples per second. Expected sample counts are derived from it.
        /// </summary>
        const int RATE = 500;

        /// <summary>
        /// Opens and starts Core on the recorder, runs CoreRunner while <paramref name="during"/> runs,
        /// then stops and closes; returns the samples Core notified.
        /// </summary>
        static List<LeadSample> Acquire(IHDplus hd, Action<DeviceVirtual, List<LeadSample>> during, Action<Core> beforeStart = null)
        {
            var core = Core.Instance;
            var samples = new List<LeadSample>();
            // Samples arrive on another thread, so every access to this list, including the test
            // bodies' reads of got, takes its lock.
            SamplesHandler onSamples = (s, e) => { lock (samples) samples.AddRange(e.Sample); };
            core.OnSamplesEvent += onSamples;
            try
            {
                Assert.True(core.Open(hd, false, true));
                // Runs between Open and Start, so settings made there are in effect when
                // acquisition starts.
                beforeStart?.Invoke(core);
                Assert.True(core.Start(hd, false, false));
                CoreRunner.Instance.Start();
                // The test bodies rely on CreateHDplusVirtual giving a DeviceVirtual, whose
                // properties they set to simulate faults.
                during((DeviceVirtual)hd.Device, samples);
            }
            finally
            {
                // Runs even when the body fails an assertion, so the singletons are stopped and
                // closed before the next test.
                CoreRunner.Instance.Stop();
                core.Stop(true);
                core.Close();
                core.OnSamplesEvent -= onSamples;
            }
            return samples;
        }

        static void AssertContinuous(List<LeadSample> samples)
        {
            for (int i = 0; i < samples.Count; i++)
            {
                // Indexes must start at 0 and rise by exactly 1, so a gap or a duplicate fails.
                Assert.Equal(i, samples[i].Index);
            }
        }

        static bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            var sw = Stopwatch.StartNew();
            // Polls every 10 ms. The final re-check lets a condition met right at the timeout
            // still count.
            while (!condition() && sw.ElapsedMilliseconds < timeoutMs)
            {
                Thread.Sleep(10);
            }
            return condition();
        }

        [Fact]
        public void Acquisition_delivers_continuous_filtered_samples_of_all_leads()
        {
            var sw = new Stopwatch();
            var samples = Acquire(Factory.CreateHDplusVirtual(8), (dev, got) => { sw.Start(); Thread.Sleep(1600); sw.Stop(); });

            AssertContinuous(samples);
            // With about 1600 ms measured, the expected count is 1600 * 500 / 1000 = 800. The
            // allowed range is 640 (80%) to 900.
            Assert.InRange(samples.Count, sw.ElapsedMilliseconds * RATE / 1000 * 8 / 10, sw.ElapsedMilliseconds * RATE / 1000 + 100);
            Assert.All(samples, s => Assert.Equal(8, s.Samples.Length));
            // Every lead carries the beat: R waves of 0.3 to 1.3 mV (400 counts = 1 mV) at 75 bpm.
            for (int lead = 0; lead < 8; lead++)
            {
                // 100 to 700 counts leaves margin around the 120 to 520 counts of the stated R
                // waves.
                Assert.InRange(samples.Max(s => Math.Abs((int)s.Samples[lead])), 100, 700);
            }
        }

        [Fact]
        public void Electrode_off_is_reported_and_cleared_after_the_hysteresis()
        {
            var reports = new List<(long ms, ELECTRODE mask)>();
            var sw = Stopwatch.StartNew();
            // Times are taken from a stopwatch started before acquisition, so they can be compared
            // with cleared.
            LeadInfoHandler onLeadInfo = (s, e) => { lock (reports) reports.Add((sw.ElapsedMilliseconds, e.LeadInfo.ElectrodeFail)); };
            Core.Instance.OnLeadInfoEvent += onLeadInfo;
            long cleared = 0;
            var samples = Acquire(Factory.CreateHDplusVirtual(8), (dev, got) =>
            {
                Thread.Sleep(300);
                dev.ElectrodeFail = ELECTRODE.V1;
                // The electrode report must show V1 within 1 s of the fault being set.
                Assert.True(WaitFor(() => { lock (reports) return reports.Any(r => r.mask == ELECTRODE.V1); }, 1000));
                // The channel flags come out of the HP filter with its delay.
                Assert.True(WaitFor(() => { lock (got) return got.Any(s => s.LeadFail.HasFlag(LEAD_DEVICE.V1)); }, 3000));
                dev.ElectrodeFail = ELECTRODE.NONE;
                // The hold time is measured from this moment, when the electrode comes back.
                cleared = sw.ElapsedMilliseconds;
                Assert.True(WaitFor(() => { lock (reports) return reports.Last().mask == ELECTRODE.NONE; }, 2000));
                Assert.True(WaitFor(() => { lock (got) return got.Last().LeadFail == LEAD_DEVICE.NONE; }, 3000));
            }, core => core.SetElectrodeFail(500));
            Core.Instance.OnLeadInfoEvent -= onLeadInfo;

            // The fail is held 500 ms (250 samples) after the electrode comes back.
            Assert.InRange(reports.Last().ms - cleared, 400, 900);
            // No lead other than V1 may ever be flagged.
            Assert.All(samples, s => Assert.True(s.LeadFail == LEAD_DEVICE.NONE || s.LeadFail == LEAD_DEVICE.V1));
        }

        [Fact]
        public void A_gap_reconnects_and_is_filled_with_continuous_dummy_samples()
        {
            int closed = 0, started = 0;
            CloseHandler onClose = (s, e) => closed++;
            // Only successful starts are counted, so the restart after reconnection makes the
            // total 2.
            StartHandler onStart = (s, e) => { if (e.IsTrue) started++; };
            Core.Instance.OnCloseEvent += onClose;
            Core.Instance.OnStartEvent += onStart;
            var sw = new Stopwatch();
            int inGap = 0;
            var samples = Acquire(Factory.CreateHDplusVirtual(8), (dev, got) =>
            {
                sw.Start();
                Thread.Sleep(500);
                // Simulates the recorder going out of range, which makes Core enter reconnection.
                dev.OutOfRange = true;
                Thread.Sleep(1500);
                // The gap count covers the second after 1.5 s of the outage: about 500 samples at
                // RATE, hence the 400 to 600 range asserted below.
                lock (got) inGap = got.Count;
                Thread.Sleep(1000);
                Assert.True(Core.Instance.IsOnReconnect);
                lock (got) inGap = got.Count - inGap;
                dev.OutOfRange = false;
                // The restart must follow reconnection within 3 s, with exactly one close in
                // between.
                Assert.True(WaitFor(() => started == 2 && !Core.Instance.IsOnReconnect, 3000));
                Assert.Equal(1, closed);
                Thread.Sleep(500);
                sw.Stop();
            });
            Core.Instance.OnCloseEvent -= onClose;
            Core.Instance.OnStartEvent -= onStart;

            // Dummy samples keep coming while the recorder is away, so nothing is missing.
            Assert.InRange(inGap, 400, 600);
            AssertContinuous(samples);
            // The lower bound is 90% of the expected count over the whole run, outage included, so
            // the outage must be filled.
            Assert.InRange(samples.Count, sw.ElapsedMilliseconds * RATE / 1000 * 9 / 10, sw.ElapsedMilliseconds * RATE / 1000 + 100);
        }

        [Fact]
        public void The_disk_cache_reads_back_the_notified_samples()
        {
            // The trailing slash makes the Uri name a directory, and the GUID keeps runs apart.
            var dir = Path.Combine(Path.GetTempPath(), "acq-cache-" + Guid.NewGuid().ToString("N")) + "/";
            List<LeadSample> samples;
            try
            {
                samples = Acquire(Factory.CreateHDplusVirtual(8), (dev, got) => Thread.Sleep(800), core =>
                {
                    core.WriteDiskCache = true;
                    core.DiskCachePathUri = new Uri(dir);
                });
                var cached = new List<(int idx, int[] smp)>();
                // Files are read in ordinal name order, and their combined content must match the
                // notified order exactly.
                foreach (var file in Directory.GetFiles(dir, "*.nbt").OrderBy(f => f, StringComparer.Ordinal))
                {
                    using (var f = File.OpenRead(file))
                    {
                        var root = NbtDocument.Load(f).DocumentRoot;
                        Assert.Equal("ECG", root.Name);
                        // Each child of the "ECG" root is a compound holding an IDX int and an SMP
                        // int array.
                        cached.AddRange(root.Value.Cast<TagCompound>().Select(t =>
                            (((TagInt)t.Value["IDX"]).Value, ((TagIntArray)t.Value["SMP"]).Value)));
                    }
                }
                // About 400 samples are expected in 800 ms at RATE. Requiring more than 300 keeps
                // the comparison from passing on a near-empty run.
                Assert.True(samples.Count > 300);
                Assert.Equal(samples.Select(s => s.Index), cached.Select(c => c.idx));
                // Values are compared as joined text because the notified samples and the cached
                // ints have different element types.
                Assert.Equal(samples.Select(s => string.Join(",", s.Samples)), cached.Select(c => string.Join(",", c.smp)));
            }
            finally
            {
                // Core is a singleton, so the cache setting would otherwise stay on for later
                // tests.
                Core.Instance.WriteDiskCache = false;
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
