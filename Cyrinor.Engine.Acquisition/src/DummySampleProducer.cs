/*
 * Generates synthetic raw samples for testing as a square wave over a 400-sample cycle. The wave
 * is zero for half the cycle and sits at a fixed per-channel level for each of the other two
 * quarters. One overload builds a fixed number of consecutive samples. The other sleeps until real
 * time has passed and returns as many samples as that time covers, advancing a virtual clock
 * between calls.
 */
using Cyrinor.HDplus.Manager.Sample;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cyrinor.Engine.Acquisition
{
    internal class DummySampleProducer
    {
        public bool Stop { get; set; }
        float _samplesIn1ms = 0.5f;
        readonly int[] _quadValueP = new int[] { -200, -500, -300, -300, -300, -300, -300, -300 };
        readonly int[] _quadValueN = new int[] { 200, 500, 300, 300, 300, 300, 300, 300 };
        ushort _channelCount = 8;

        DateTime _dtpVirtual = DateTime.Now;
        public DummySampleProducer(float samplesIn1ms, ushort channelCount)
        {
            this._samplesIn1ms = samplesIn1ms;
            this._channelCount = channelCount;
            // With 11 channels the level arrays are widened to match; any other channel count
            // keeps the 8-entry arrays.
            if (channelCount == 11)
            {
                _quadValueP = new int[] { -200, -500, -300, -300, -300, -300, -300, -300, -300, -300, -300 };
                _quadValueN = new int[] { 200, 500, 300, 300, 300, 300, 300, 300, 300, 300, 300 };
            }
        }
        /// <summary>
        /// Method for testing;
        /// </summary>
        /// <param name="index"></param>
        /// <param name="numberOf"></param>
        /// <returns></returns>
        public List<RawSample> GetRTSample(int index, ushort numberOf)
        {
            List<RawSample> sampleList = new List<RawSample>(numberOf);

            for (int i = 0; i < numberOf; i++)
            {
                sampleList.Add(GetSample(index++));
            }
            return sampleList;
        }

        /// <summary>
        /// Method for testing;
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IList<object> GetRTSample(int index)
        {
            int ms;
            TimeSpan elapsedTime;
            IList<object> sampleList = new List<object>();
            int waitMs = 2;
            if (_samplesIn1ms == 1)
                waitMs = 1;
            // Sleeps in small steps until more than waitMs has passed since the virtual clock. ms
            // is the whole-millisecond remainder of the elapsed time modulo 2.
            do
            {
                Thread.Sleep(waitMs);

                elapsedTime = (DateTime.Now - _dtpVirtual);
                ms = (int)(elapsedTime.TotalMilliseconds % 2);

            }
            while (elapsedTime.TotalMilliseconds <= waitMs);
            // Produces about one sample per 2 ms, all with the same index. For example, 7.3 ms
            // gives ms = 1 and (7.3 + 1) / 2 = 4.15, so i runs from 1 to 4 and four samples are
            // added.
            for (int i = 1; i < (elapsedTime.TotalMilliseconds + ms) /2  ; i++)
            {
                sampleList.Add(GetSample(index));

            }
            // Moving the virtual clock forward by the measured span makes the next call count only
            // time it has not yet covered.
            _dtpVirtual += elapsedTime;
            return sampleList == null || sampleList.Count == 0 ? null : sampleList;
        }

        private RawSample GetSample(int index)
        {
            int[] buffLeadSample;
            buffLeadSample = new int[_channelCount];

            // Indexes 100–199 use _quadValueP, 300–399 use _quadValueN, and the rest keep the
            // zero-filled array. For example, index 1150 maps to 350 and gets _quadValueN.
            double index2 = index % 400;
            if (index2 >= 100 & index2 < 200)
                buffLeadSample = _quadValueP;
            else
            {
                if (index2 >= 300 & index2 < 400)
                    buffLeadSample = _quadValueN;
            } 

            return new RawSample(index, buffLeadSample, LEAD_INFO.Empty, PACE_MAKER.Empty, false, 0, IMPEDANCE_INFO.Empty, 0, SAMPLE_TYPE.SYNC);
        }
    }

}
