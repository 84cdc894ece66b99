// Stand-in for the configuration types of the ECG recorder's manager library (Cyrinor.HDplus.Manager.Config),
// which is not available here: only what 003_CyrinorEngineAcquisition and 025_Cyrinor reach.
namespace Cyrinor.HDplus.Manager.Config
{
    /// <summary>
    /// Real-time mode of a version-2 recorder (IDeviceHDV2.RealtimeMode).
    /// </summary>
    public enum REALTIME_MODE : byte
    {
        STANDARD = 0
    }
}
