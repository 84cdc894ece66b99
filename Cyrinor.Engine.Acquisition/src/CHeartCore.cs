using System;
using System.Collections.Generic;
using Cyrinor.HDplus.Manager;
using Cyrinor.HDplus.Manager.Device;
using NLog;


namespace Cyrinor.Engine.Acquisition {
    [Flags]
    public enum CHANNEL_DEVICE : ushort {
        I = 1,
        II = 2,
        V1 = 4,
        V2 = 8,
        V3 = 16,
        V4 = 32,
        V5 = 64,
        V6 = 128,
        E1 = 256,
        E2 = 512,
        E3 = 1024,
        // III, aVR, aVL and aVF are derived from I and II: no channel of their own (see ConvertToLead).
        III = 0,
        aVR = 0,
        aVL = 0,
        aVF = 0,
        ALL_CHANNEL = 2047
    }
    [Flags]
    public enum LEAD_DEVICE : uint {
        NONE = 0u,
        I = 1u,
        II = 2u,
        V1 = 4u,
        V2 = 8u,
        V3 = 16u,
        V4 = 32u,
        V5 = 64u,
        V6 = 128u,
        III = 256u,
        aVR = 512u,
        aVL = 1024u,
        aVF = 2048u,
        E1 = 4096u,
        E2 = 8192u,
        E3 = 16384u,
        /// <summary>
        /// V7 shares E1's bit 4096, so a mask cannot tell the two apart.
        /// </summary>
        V7 = E1,
        aVR_NEG = 262144u,
        /// <summary>
        /// 262143 is 2^18 - 1, every bit from 1 through 131072. It covers all the named leads but
        /// leaves out aVR_NEG at 262144.
        /// </summary>
        ALL = 262143u
    }
    public enum HPFreq : byte {
        hpfreqOff = 0,
        hpfreqOn = 1
    }
    public enum ACFreq : byte {
        acfreqOff = 0,
        acfreq50Hz = 50,
        acfreq60Hz = 60
    }

    internal enum SAMPLEN_TAG: int {  // index of n_tag == paramater
        ECG = 0,
        IDX = 1,
        SMP = 2,
        LF = 3,
        PM = 4,
        QRS = 5,
        BAT = 6,
        BUT = 7,
        ERR = 8,
        LO = 9,
        DU=10,
    }

    // delegates of the external API
    public delegate void CloseHandler(object sender, BoolEventArgs e);
    public delegate void ButtonHandler(object sender, ButtonEventArgs e);
    public delegate void BatteryHandler(object sender, BatteryEventArgs e);
    public delegate void LostHandler(object sender, LostEventArgs e);
    public delegate void SlowFastHandler(object sender, GenericEventArgs e);
    public delegate void StartHandler(object sender, BoolEventArgs e);
    public delegate void OpenHandler(object sender, BoolEventArgs e);
    public delegate void StopHandler(object sender, BoolEventArgs e);
    public delegate void SamplesHandler(object sender, SamplesEventArgs e);
    public delegate void LeadInfoHandler(object sender, LeadInfoEventArgs e);
    public delegate void PaceMakerHandler(object sender, PaceMakerEventArgs e);
    public delegate void QrsHandler(object sender, QrsEventArgs e);
    public delegate void SearchHandler(object sender, BoolEventArgs e);

    internal interface IHeartCore
    {
        event SamplesHandler OnSamplesEvent;
        event OpenHandler OnOpenEvent;
        List<Alarm> Alarms { get; set; }

        bool Start(IHDplus device, bool async, bool force);
        void Stop(bool inSync = false);
        bool Open(IHDplus device, bool async, bool force);
        void ShutDown(bool inSync = false);
    }
 }
