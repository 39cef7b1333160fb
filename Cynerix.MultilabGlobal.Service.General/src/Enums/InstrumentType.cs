/*
 * Instrument kinds, with Unknown at 0 as the default value.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum InstrumentType
    {
        Unknown = 0,
        Sensorlab = 1,
        SensorlabSteel = 2,
        MCI = 3,
    }
}
