using Cyrinor.HDplus.Manager.Sample;
using System;


namespace Cyrinor.Engine.Acquisition
{
    /// <summary>
    /// This debounces the electrode-fail bits. A failing bit is held for _histeresys calls after
    /// its last raw report.
    /// </summary>
    internal sealed class ElectrodeFailHisteresys
    {
        /// <summary>
        /// Filter realisation for electrode fail i mean each electrode in down state go in working state 
        /// if for at least  histeresys times were detected Impedance under threshold. 
        /// Count indiacte how many sample lag go out from electrode down state
        /// </summary>
        private readonly int _histeresys;

        /// <summary>
        /// histeresys flag for common mode reference and electrodes 8 leads named rx_x rx_y rx_xa rx_rf ShIbLFL ShIbLFR ShIbRFL ShIbRFR
        /// </summary>
        private int[] _electrodeHistory;

        /// <summary>
        /// Impedance histeresys file fot leads named rx_x rx_y rx_xa rx_rf ShIbLFL ShIbLFR ShIbRFL ShIbRFR
        /// </summary>
        private LEAD_INFO.IMPEDANCE[] _impedanceHistory;

        /// <summary>
        /// internal current electrodeFail filtered mask;
        /// </summary>
        private ELECTRODE _currentElFailMask;

        private bool _maskChanged;

        private readonly uint _channelCount = 8;



        public ElectrodeFailHisteresys(int history_depth_samples, ushort channelCount)
        {
            this._histeresys = history_depth_samples;
            // The size is the channel count plus 2 for the ERR_ALL and ERR_CM bits. For 8 channels
            // it is 10 entries.
            _electrodeHistory = new int[channelCount + 2];
            _impedanceHistory = new Cyrinor.HDplus.Manager.Sample.LEAD_INFO.IMPEDANCE[channelCount + 2];
            for (int i = 0; i < channelCount + 2; i++)
            {
                _impedanceHistory[i] = LEAD_INFO.IMPEDANCE.UNDEFINED;
            }
            this._channelCount = channelCount;


        }

        /// <summary>
        /// Filter electrodFailMask and LeadInfo for change state and inform with state property <see cref="MaskIsChanged"/>;
        /// </summary>
        /// <param name="leadInfo"></param>
        internal void RegisterElectrodeFailMask(LEAD_INFO leadInfo)
        {
            //electrodeFailmask is 10 bits ERR_ALL, ERR_CM, CHANNEL_10, CHANNEL_9, CHANNEL_8,  CHANNEL_7,  CHANNEL_6,  CHANNEL_5,  CHANNEL_4, CHANNEL_3
            uint newElFailMask = (uint)leadInfo.ElectrodeFail;// Inzio nella colonna ERR_ALL
            uint imask = 0;
            for (int i = 0; i < _electrodeHistory.Length; i++)
            {
                // Bit i of the raw mask maps to slot i, so the mask layout must match the history
                // order.
                uint bit = (uint)(1 << i);

                if ((newElFailMask & bit) != 0)
                { //on nuovo e-fail di canale
                    // A fresh fail reloads the counter. With _histeresys 3, the bit stays set 3
                    // more calls after the raw bit clears.
                    _electrodeHistory[i] = _histeresys;
                    imask |= bit;
                }
                else
                {
                    if (0 < _electrodeHistory[i])
                    {
                        _electrodeHistory[i]--;
                        imask |= bit;
                    }
                }

            }

            if (_currentElFailMask == (ELECTRODE)(ushort)imask)
            {
                _maskChanged = false;
            }
            else
            {
                _maskChanged = true;
                _currentElFailMask = (ELECTRODE)(ushort)imask;
            }

            // Impedance changes are checked only when the mask did not change. They also mark the
            // state as changed.
            if (!_maskChanged)
            {
                for (int i = 0; i < _impedanceHistory.Length; i++)
                {
                    // This indexes Impedance for every history slot, so the array needs at least
                    // channelCount + 2 entries.
                    if (leadInfo.Impedance != null && _impedanceHistory[i] != leadInfo.Impedance[i])
                    {
                        _impedanceHistory[i] = leadInfo.Impedance[i];
                        if (!_maskChanged) _maskChanged = true;
                    }
                }
            }


        }


        /// <summary>
        /// Indicate that after <see cref="RegisterElectrodeFailMask"/> eFailmask has a last eFailMask change.
        /// </summary>
        internal bool MaskIsChanged
        {
            get
            {
                return _maskChanged;
            }
        }


        /// <summary>
        /// Get <see cref="_currentElFailMask"/> mask after <see cref="RegisterElectrodeFailMask"/>
        /// </summary>
        /// <returns></returns>
        internal ELECTRODE GetDebouncedEFMask()
        {
            return _currentElFailMask;
        }


        /// <summary>
        /// Reset whole status of filter;
        /// </summary>
        internal void Reset()
        {
            for (int i = 0; i < _electrodeHistory.Length; i++)
            {
                _electrodeHistory[i] = 0;
                _impedanceHistory[i] = LEAD_INFO.IMPEDANCE.UNDEFINED;
            }
            _maskChanged = false;
            _currentElFailMask = ELECTRODE.NONE;
        }


        /// <summary>
        /// Return the channel fail mask of the ele. fail mask;
        /// </summary>
        internal CHANNEL_DEVICE ConvertToChFail()
        {
            // NONE maps to an empty channel mask before any other bit test.
            if (this._currentElFailMask == ELECTRODE.NONE) return default(CHANNEL_DEVICE);

            short mask_limit = 512;
            if (this._channelCount == 11)
                mask_limit = 4096;
            short channel_device_ret = 0;

            // Whole-device and common-mode failures mark every channel failed.
            if ((this._currentElFailMask & ELECTRODE.ERR_ALL) == ELECTRODE.ERR_ALL) return CHANNEL_DEVICE.ALL_CHANNEL;

            if ((this._currentElFailMask & ELECTRODE.ERR_CM) == ELECTRODE.ERR_CM) return CHANNEL_DEVICE.ALL_CHANNEL;

            // These two electrode bits fail both limb leads they feed and all the augmented leads.
            if ((this._currentElFailMask & ELECTRODE.ERR_AVRLA) == ELECTRODE.ERR_AVRLA) channel_device_ret |=
                    (int)CHANNEL_DEVICE.I | (int)CHANNEL_DEVICE.II | (int)CHANNEL_DEVICE.aVR | (int)CHANNEL_DEVICE.aVL | (int)CHANNEL_DEVICE.aVF;

            if ((this._currentElFailMask & ELECTRODE.ERR_AVLLF) == ELECTRODE.ERR_AVLLF) channel_device_ret |=
                    (int)CHANNEL_DEVICE.II | (int)CHANNEL_DEVICE.III | (int)CHANNEL_DEVICE.aVR | (int)CHANNEL_DEVICE.aVL | (int)CHANNEL_DEVICE.aVF;


            // Electrode bits from 0x0010 map one-to-one to channel bits starting at V1. The limit
            // is 512 for 8 channels and 4096 for 11.
            short sCh = 0x0010, sChFail = (short)CHANNEL_DEVICE.V1;
            while (sCh <= mask_limit)
            {
                if (((short)this._currentElFailMask & sCh) == sCh)
                {
                    channel_device_ret |= sChFail;
                }
                sCh <<= 1;
                sChFail <<= 1;
            }


            return (CHANNEL_DEVICE)channel_device_ret;

        }

        /// <summary>
        /// Convert <see cref="CHANNEL_DEVICE"/> to <see cref="LEAD_DEVICE"/> the result mask has a derived bits coherent with level of 
        /// lower input, in detail if have only a bit device V1, V2 ... V6 the result mask sett a,b to true and I, II, III, aVR, aVL, aVF! 
        /// consequently
        /// </summary>
        internal static LEAD_DEVICE ConvertToLead(CHANNEL_DEVICE chfail_mask, ushort channelCount)
        {
            LEAD_DEVICE leadDevice = LEAD_DEVICE.NONE;

            // ALL_CHANNEL is returned at once, so individual bits are not also set.
            if ((chfail_mask & (CHANNEL_DEVICE.ALL_CHANNEL)) == CHANNEL_DEVICE.ALL_CHANNEL)
            {
                leadDevice = LEAD_DEVICE.ALL;
                return leadDevice;
            }


            ////Check for V1.. V6
            for (short i_check = (short)CHANNEL_DEVICE.V1; i_check <= (short)CHANNEL_DEVICE.V6; i_check <<= 1)
            {
                if (((ushort)chfail_mask & i_check) == i_check)
                {
                    leadDevice |= (LEAD_DEVICE)i_check;
                }
            }

            if (channelCount == 11)
            {
                ////Check for V7.. V9
                short sCh = 0x0100, sLead = (short)LEAD_DEVICE.V7;
                while (sCh <= 0x0400)
                {
                    if (((ushort)chfail_mask & sCh) == sCh) leadDevice |= (LEAD_DEVICE)sLead;
                    sCh <<= 1;
                    sLead <<= 1;
                }
            }



            ////I,II III aVR along...
            if ((chfail_mask & CHANNEL_DEVICE.I) == CHANNEL_DEVICE.I)
                leadDevice |= LEAD_DEVICE.I | LEAD_DEVICE.III | LEAD_DEVICE.aVR | LEAD_DEVICE.aVL | LEAD_DEVICE.aVF;

            if ((chfail_mask & CHANNEL_DEVICE.II) == CHANNEL_DEVICE.II)
                leadDevice |= LEAD_DEVICE.II | LEAD_DEVICE.III | LEAD_DEVICE.aVR | LEAD_DEVICE.aVL | LEAD_DEVICE.aVF;

            return leadDevice;


        }
   
    }
}
