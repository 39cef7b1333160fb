/*
 * Station mode of an instrument: dual is 0, single 1.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum InstrumentMode
    {
        DualStationMode = 0,
        SingleStationMode = 1
    }
}
