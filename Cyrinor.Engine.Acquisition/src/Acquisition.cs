/*
 * Holds one acquisition session's settings and counters as a value type, so assigning it copies
 * every property. The constructor turns millisecond durations into sample counts using a rate in
 * samples per millisecond. It stamps the start and last-read times with the local clock and
 * creates a dummy sample producer sized to the channel count.
 */
using Cyrinor.HDplus.Manager.Sample;
using System;
using Cyrinor.HDplus.Manager.Device;

namespace Cyrinor.Engine.Acquisition
{
    internal struct Acquisition
    {
        public bool IsOnReconnect { get; set; }

        public bool EnableWriter { get; private set; }

        public DateTime StartRTDateTime { get; private set; }

        /// <summary>
        /// last timestamp a buffer was successfully read
        /// </summary>
        public DateTime LastSuccesfullRead { get; set; }

        public ushort LastCallSamples { get; set; }

        public ushort FilterBufferSize { get; private set; }

        public ushort Asamples_count { get; private set; }

        public ushort NbtSamples_count { get; private set; }

        public float SamplesIn1ms { get; private set; }

        public DummySampleProducer DummmySampleProducer { get; private set; }

        /// <summary>
        /// from acquisition
        /// </summary>
        public RawSample NorSampleN { get; set; }


        public Acquisition(bool enableWriter, ushort notifySampleMs, float sampleIn1ms, ushort bufferSampleMs, ushort channelCount)
        {
            this.SamplesIn1ms = sampleIn1ms;
            IsOnReconnect = false;
            this.EnableWriter = enableWriter;
            this.StartRTDateTime = DateTime.Now;
            this.LastSuccesfullRead = System.DateTime.Now;
            this.LastCallSamples = 0;
            // Each count multiplies a duration by the rate and truncates. For example,
            // notifySampleMs 20 at 0.5 samples/ms gives 10.
            FilterBufferSize = (ushort)(notifySampleMs * sampleIn1ms);
            Asamples_count = (ushort)(bufferSampleMs * sampleIn1ms);
            // This is the sample count for one minute (60000 ms), e.g. 30000 at 0.5 samples/ms.
            NbtSamples_count = (ushort)(60000f * sampleIn1ms);
            DummmySampleProducer = new DummySampleProducer(sampleIn1ms, channelCount);

            NorSampleN = new RawSample(0, null, null, null, false, 0, null, 0, 0);
        }

    }
}
