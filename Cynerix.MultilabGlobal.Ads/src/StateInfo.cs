using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Ads
{
    /// <summary>
    /// State info object to store a verbouse state of the instrument
    /// </summary>
	public class StateInfo
    {
        public AdsState adsState;
        public short deviceState;

        public StateInfo(TwinCAT.Ads.StateInfo si)
        {
            this.adsState = (AdsState)si.AdsState;
            this.deviceState = si.DeviceState;
        }
    }
}
