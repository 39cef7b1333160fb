/*
 * Contract for receiving a DateTime time stamp through the TwinCatRestarted method.
 */
using System;

namespace Cynerix.iM2.Level2.PhysicalLayer.Beckhoff
{
    public interface INotifyTwinCatRestarted
    {
        void TwinCatRestarted(DateTime timeStamp);
    }
}
