/*
 * Carries one processed multi-channel sample: its index, lead-fail mask, pacemaker and QRS flags,
 * battery level, pressed button and sample type. Every value is set through the constructor and
 * can only be read afterwards. The sample array is copied on each read but not on construction.
 */
using Cyrinor.HDplus.Manager.Sample;
using System;

namespace Cyrinor.Engine.Acquisition
{


    [Serializable]
    public struct LeadSample
    {
        private int _index;

        private short[] _sample;

        private LEAD_DEVICE _leadFail;

        private bool _paceMaker;

        private bool _qrs;

        private ushort _batteryPercent;

        private BUTTON _buttonPressed;

        private SAMPLE_TYPE _type;







        /// <summary>
        /// The optional parameters default to no lead fail, no flags, zero battery, no button and
        /// an empty type, so new LeadSample(i, data) is enough for a plain sample.
        /// </summary>
        public LeadSample(int index, short[] samples, LEAD_DEVICE leadFail = LEAD_DEVICE.NONE, bool paceMaker = false, bool qrs = false, ushort batteryPercent = 0, BUTTON buttonPressed = BUTTON.NONE, SAMPLE_TYPE type = SAMPLE_TYPE.Empty)
        {
            // Every field gets a value first so the struct is definitely assigned before the
            // property setters below are called on it.
            this._index = 0;
            this._sample = null;
            this._leadFail = LEAD_DEVICE.NONE;
            this._paceMaker = false;
            this._qrs = false;
            this._batteryPercent = 0;
            this._buttonPressed = BUTTON.NONE;
            this._type = SAMPLE_TYPE.Empty;
            this.Index = index;
            // The caller's array is stored without copying, so the caller can still change the
            // values this sample holds; only reads through Samples get a copy.
            this._sample = samples;
            this.LeadFail = leadFail;
            this.PaceMaker = paceMaker;
            this.QRS = qrs;
            this.BatteryPercent = batteryPercent;
            this.ButtonPressed = buttonPressed;
            this.Type = type;
        }

        public int Index
        {
            get
            {
                return _index;
            }
            private set
            {
                _index = value;
            }
        }

        public short[] Samples
        {
            get
            {
                // Returning a clone keeps callers from altering the stored samples, at the cost of
                // allocating a new array on each read. A null array is returned as null.
                if (_sample != null)
                    return (short[])_sample.Clone();
                else
                    return _sample;
            }
            private set
            {
                _sample = value;
            }
        }

        public LEAD_DEVICE LeadFail
        {
            get
            {
                return _leadFail;
            }
            private set
            {
                _leadFail = value;
            }
        }


        public bool PaceMaker
        {
            get
            {
                return _paceMaker;
            }
            private set
            {
                _paceMaker = value;
            }
        }

        public bool QRS
        {
            get
            {
                return _qrs;
            }
            private set
            {
                _qrs = value;
            }
        }

        public ushort BatteryPercent
        {
            get
            {
                return _batteryPercent;
            }
            private set
            {
                _batteryPercent = value;
            }
        }

        /// <summary>
        /// button Pressed reference only channel 1 (sample[0])
        /// </summary>
        public BUTTON ButtonPressed
        {
            get
            {
                return _buttonPressed;
            }
            private set
            {
                _buttonPressed = value;
            }
        }


        /// <summary>
        /// Sample Type
        /// </summary>
        public SAMPLE_TYPE Type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }
    }
}
