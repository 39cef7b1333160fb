using Cynerix.iM2.Instrument.Common.Ads;
using System;

namespace Cynerix.iM2.Level2.PhysicalLayer.Beckhoff
{
    /// <summary>
    /// Bus on TwinCAT ADS; also notified when the TwinCAT runtime restarts.
    /// </summary>
    public interface IAdsBus : IPhysicalBus, INotifyTwinCatRestarted
        {
            /// <summary>
            /// Raised after the ADS device has received data.
            /// </summary>
            event EventHandler<AdsInputBufferEventArgs> InputReceived;
        }
}
