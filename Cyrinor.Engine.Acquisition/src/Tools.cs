/*
 * Maps a lead status whose electrode-fail mask has ERR_ALL set to LEAD_INFO.All, and returns any
 * other status unchanged.
 */
using Cyrinor.HDplus.Manager.Device;
using Cyrinor.HDplus.Manager.Sample;


namespace Cyrinor.Engine.Acquisition
{
    internal sealed class Tools
    {
        public static LEAD_INFO PreProcessFrontEndLeadFail(LEAD_INFO leadInfo)
        {
            if (leadInfo.ElectrodeFail.HasFlag(ELECTRODE.ERR_ALL))
            {
                return LEAD_INFO.All;
            }

            return leadInfo;
        }
    }
}
