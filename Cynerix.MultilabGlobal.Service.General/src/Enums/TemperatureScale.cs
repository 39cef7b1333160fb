/*
 * Temperature scales, with -1 for no scale and 0 to 2 for the IPTS and ITS standards.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum TemperatureScale
    {
        GS_NOSCALE = -1,
        GS_IPTS_48 = 0,
        GS_IPTS_68 = 1,
        GS_ITS_90 = 2
    }
}
