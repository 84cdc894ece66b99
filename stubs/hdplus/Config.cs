// Stand-in for the configuration types of the ECG recorder's manager library (Cyrinor.HDplus.Manager.Config),
// which is not available here: only what Cyrinor.Engine.Acquisition and Cyrinor reach.
namespace Cyrinor.HDplus.Manager.Config
{
    /// <summary>
    /// Real-time mode of a version-2 recorder (IDeviceHDV2.RealtimeMode).
    /// </summary>
    public enum REALTIME_MODE : byte
    {
        STANDARD = 0
    }

    /// <summary>
    /// Sample settings of the recorder (Cyrinor's SettingsCore names the rate Sample.SAMPLE_RESOLUTION).
    /// </summary>
    public static class Sample
    {
        /// <summary>
        /// Sample rate in Hz; HZ500/HZ1000 are the names the settings store, RES_500 the one the code uses.
        /// </summary>
        public enum SAMPLE_RESOLUTION : ushort
        {
            HZ500 = 500,
            HZ1000 = 1000,
            RES_500 = HZ500
        }
    }
}
