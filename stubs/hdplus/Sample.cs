// Stand-in for the sample types of the ECG recorder's manager library (Cyrinor.HDplus.Manager.Sample),
// which is not available here: only the members that Cyrinor.Engine.Acquisition and Cyrinor use.
namespace Cyrinor.HDplus.Manager.Sample
{
    /// <summary>
    /// Electrode-fail bits of a sample. Bit i is slot i of the acquisition engine's hysteresis: ERR_ALL,
    /// ERR_CM, the two limb electrodes, then one bit per chest electrode (V1..V6) and extra electrode.
    /// Cyrinor.Engine.Acquisition and Cyrinor name the same bits differently; both names are kept on one value.
    /// </summary>
    [System.Flags]
    public enum ELECTRODE : ushort
    {
        NONE = 0,
        OK = NONE,
        NOISE_CLEAR = NONE,
        ERR_ALL = 0x0001,
        FAULT = ERR_ALL,
        ERR_CM = 0x0002,
        ERR_AVRLA = 0x0004,
        RA = ERR_AVRLA,
        ERR_AVLLF = 0x0008,
        LA = ERR_AVLLF,
        V1 = 0x0010,
        V2 = 0x0020,
        V3 = 0x0040,
        V4 = 0x0080,
        V5 = 0x0100,
        V6 = 0x0200,
        RL = 0x0400,
        ECGX = 0x0800,
        ECGY = 0x1000
    }

    /// <summary>
    /// The recorder's button. Its values are those of the engine's ButtonEventArgs.BUTTON (one button,
    /// the centre one); a released button reads as NONE.
    /// </summary>
    public enum BUTTON : byte
    {
        NONE = 0,
        RELEASED = NONE,
        PUSHED = 1
    }

    /// <summary>
    /// Kind of a sample; SYNC, a normal sample, is 0 (Cyrinor counts any other value as a lost packet).
    /// </summary>
    public enum SAMPLE_TYPE : byte
    {
        SYNC = 0,
        Empty = 1,
        LostSequence = 2,
        ErrorHash = 3
    }

    /// <summary>
    /// Sample rate in Hz.
    /// </summary>
    public enum SAMPLE_RESOLUTION : ushort
    {
        HZ500 = 500,
        HZ1000 = 1000
    }

    public struct LEAD_INFO
    {
        public enum IMPEDANCE : byte
        {
            UNDEFINED = 0
        }

        public static readonly LEAD_INFO Empty = new LEAD_INFO(ELECTRODE.NONE);
        public static readonly LEAD_INFO All = new LEAD_INFO(ELECTRODE.ERR_ALL);

        public ELECTRODE ElectrodeFail { get; private set; }

        /// <summary>
        /// Impedance per electrode slot, or null when the recorder does not measure it.
        /// </summary>
        public IMPEDANCE[] Impedance { get; private set; }

        public LEAD_INFO(ELECTRODE electrodeFail, IMPEDANCE[] impedance = null)
        {
            ElectrodeFail = electrodeFail;
            Impedance = impedance;
        }

        public void SetElecrodeMask(ELECTRODE mask)
        {
            ElectrodeFail = mask;
        }
    }

    public struct PACE_MAKER
    {
        public static readonly PACE_MAKER Empty = new PACE_MAKER(false);

        public bool IsPM { get; private set; }

        public PACE_MAKER(bool isPM)
        {
            IsPM = isPM;
        }
    }

    public struct IMPEDANCE_INFO
    {
        public static readonly IMPEDANCE_INFO Empty = new IMPEDANCE_INFO();
    }

    /// <summary>
    /// One sample of all channels as the recorder sends it, in recorder units (400 = 1 mV).
    /// </summary>
    public class RawSample
    {
        public int Index { get; private set; }
        public int[] Channels { get; private set; }
        public LEAD_INFO LeadInfo { get; private set; }
        public PACE_MAKER PaceMaker { get; private set; }
        public bool QRS { get; private set; }
        public ushort BatteryPercent { get; private set; }
        public IMPEDANCE_INFO ImpedanceInfo { get; private set; }
        public BUTTON ButtonPressed { get; private set; }
        public SAMPLE_TYPE Type { get; private set; }

        public RawSample(int index, int[] channels, LEAD_INFO? leadInfo, PACE_MAKER? paceMaker, bool qrs, ushort batteryPercent, IMPEDANCE_INFO? impedanceInfo, BUTTON buttonPressed, SAMPLE_TYPE type)
        {
            Index = index;
            Channels = channels;
            LeadInfo = leadInfo ?? LEAD_INFO.Empty;
            PaceMaker = paceMaker ?? PACE_MAKER.Empty;
            QRS = qrs;
            BatteryPercent = batteryPercent;
            ImpedanceInfo = impedanceInfo ?? IMPEDANCE_INFO.Empty;
            ButtonPressed = buttonPressed;
            Type = type;
        }

        public void SetLeadInfo(LEAD_INFO leadInfo)
        {
            LeadInfo = leadInfo;
        }
    }
}
