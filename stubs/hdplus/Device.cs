// Stand-in for the device types of the ECG recorder's manager library (Cyrinor.HDplus.Manager.Device),
// which is not available here: the interfaces with the members that Cyrinor.Engine.Acquisition and
// Cyrinor call, and the virtual (demo) recorder's device, which streams a synthetic ECG in real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Cyrinor.HDplus.Manager.Config;
using Cyrinor.HDplus.Manager.Sample;

namespace Cyrinor.HDplus.Manager.Device
{
    public enum MODE : byte
    {
        Stop = 0,
        StartRealtime = 1
    }

    public class GenericEventArgs : EventArgs
    {
        public string Detail { get; private set; }

        public GenericEventArgs(string detail)
        {
            Detail = detail;
        }
    }

    public interface IDevice
    {
        MODE Mode { get; }
        ushort? ChannelsCount { get; }
        ushort? SampleResolution { get; }
        bool SetSampleResolution(ushort sampleResolution);
        event EventHandler<GenericEventArgs> OnSlowGetSampleEvent;
        event EventHandler<GenericEventArgs> OnFastGetSampleEvent;
        bool Start();
        bool Stop(bool wait, bool powerOff);
        /// <summary>
        /// The samples that arrived since the last call; false (and an empty list) when none did.
        /// </summary>
        bool GetSamples(out List<RawSample> samples);
        void PowerOff();
        /// <summary>
        /// The option memory of the recorder: ASCII binary digits, one per option bit.
        /// </summary>
        byte[] Memory { get; }
        bool? IsEncryptedDevice { get; }
    }

    public interface IDeviceHDV2 : IDevice
    {
        ushort Resolution { get; }
        bool SetResolution(ushort resolution);
        REALTIME_MODE RealtimeMode { get; }
        bool SetRealtimeMode(REALTIME_MODE mode);
        bool IsUSB { get; }
    }

    public interface IDeviceDongleV2 : IDevice
    {
        bool IsUSB { get; }
    }

    /// <summary>
    /// The device of the virtual recorder. Samples are paced by the clock from Start: each GetSamples
    /// returns those due since the last call, a PQRST beat at 75 bpm (400 counts = 1 mV) on every
    /// channel, or the rows of the demo file played in a loop. Electrode-fail bits, battery level,
    /// button and radio range are set by the caller and go into the following samples.
    /// </summary>
    public class DeviceVirtual : IDevice
    {
        const int BEATS_PER_MINUTE = 75;
        const int COUNTS_PER_MV = 400;

        // Wave centre and width in seconds from the start of the beat: P, Q, R, S, T.
        static readonly double[] WAVE_CENTER = { 0.10, 0.185, 0.20, 0.215, 0.42 };
        static readonly double[] WAVE_WIDTH = { 0.025, 0.008, 0.010, 0.008, 0.04 };
        // Wave amplitude in mV per channel: I, II, V1..V6, then the three extra channels.
        static readonly double[][] WAVE_MV =
        {
            new[] { 0.10, -0.05, 0.70, -0.10, 0.20 },
            new[] { 0.15, -0.10, 1.20, -0.25, 0.30 },
            new[] { 0.08, 0.00, 0.30, -1.00, -0.10 },
            new[] { 0.10, 0.00, 0.60, -1.20, 0.40 },
            new[] { 0.10, 0.00, 0.90, -0.80, 0.45 },
            new[] { 0.10, -0.05, 1.30, -0.50, 0.40 },
            new[] { 0.10, -0.08, 1.20, -0.30, 0.30 },
            new[] { 0.10, -0.08, 1.00, -0.20, 0.25 },
            new[] { 0.08, -0.08, 0.80, -0.15, 0.20 },
            new[] { 0.06, -0.06, 0.60, -0.10, 0.15 },
            new[] { 0.05, -0.05, 0.45, -0.08, 0.12 },
        };

        readonly int[][] _rows;
        readonly Func<bool> _isConnect;
        readonly Stopwatch _clock = new Stopwatch();
        long _delivered;

        public event EventHandler<GenericEventArgs> OnSlowGetSampleEvent;
        public event EventHandler<GenericEventArgs> OnFastGetSampleEvent;

        public MODE Mode { get; private set; } = MODE.Stop;
        public ushort? ChannelsCount { get; private set; }
        public ushort? SampleResolution { get; private set; } = 500;
        public bool? IsEncryptedDevice { get { return false; } }

        /// <summary>
        /// A demo recorder carries no option bit.
        /// </summary>
        public byte[] Memory { get; } = Encoding.ASCII.GetBytes(new string('0', 32));

        public ELECTRODE ElectrodeFail { get; set; } = ELECTRODE.NONE;
        public ushort BatteryPercent { get; set; } = 100;
        public BUTTON Button { get; set; } = BUTTON.NONE;

        /// <summary>
        /// True while the recorder is out of radio range: nothing arrives and it cannot be connected.
        /// </summary>
        public bool OutOfRange { get; set; }

        internal DeviceVirtual(ushort channelsCount, int[][] rows, Func<bool> isConnect)
        {
            ChannelsCount = channelsCount;
            _rows = rows;
            _isConnect = isConnect;
        }

        public bool SetSampleResolution(ushort sampleResolution)
        {
            if (sampleResolution != 500 && sampleResolution != 1000)
            {
                return false;
            }
            SampleResolution = sampleResolution;
            return true;
        }

        public bool Start()
        {
            if (!_isConnect())
            {
                return false;
            }
            _delivered = 0;
            _clock.Restart();
            Mode = MODE.StartRealtime;
            return true;
        }

        public bool Stop(bool wait, bool powerOff)
        {
            Mode = MODE.Stop;
            _clock.Reset();
            return true;
        }

        public void PowerOff()
        {
            Stop(false, true);
        }

        public bool GetSamples(out List<RawSample> samples)
        {
            samples = new List<RawSample>();
            if (Mode != MODE.StartRealtime || !_isConnect())
            {
                return false;
            }
            long due = (long)(_clock.Elapsed.TotalMilliseconds * SampleResolution.Value / 1000);
            if (OutOfRange)
            {
                // What is sent out of range is lost.
                _delivered = due;
                return false;
            }
            while (_delivered < due)
            {
                samples.Add(NextSample((int)_delivered++));
            }
            return samples.Count > 0;
        }

        RawSample NextSample(int index)
        {
            int rate = SampleResolution.Value;
            int beat = rate * 60 / BEATS_PER_MINUTE;
            int[] channels = _rows != null ? _rows[index % _rows.Length] : new int[ChannelsCount.Value];
            if (_rows == null)
            {
                double t = (double)(index % beat) / rate;
                for (int c = 0; c < channels.Length; c++)
                {
                    double mv = 0;
                    for (int w = 0; w < WAVE_CENTER.Length; w++)
                    {
                        double d = (t - WAVE_CENTER[w]) / WAVE_WIDTH[w];
                        mv += WAVE_MV[c][w] * Math.Exp(-d * d / 2);
                    }
                    channels[c] = (int)Math.Round(mv * COUNTS_PER_MV);
                }
            }
            bool qrs = _rows == null && index % beat == (int)(WAVE_CENTER[2] * rate);
            return new RawSample(index, channels, new LEAD_INFO(ElectrodeFail), PACE_MAKER.Empty, qrs, BatteryPercent, IMPEDANCE_INFO.Empty, Button, SAMPLE_TYPE.SYNC);
        }
    }
}
