/*
 * Time format: 24-hour is 0 and so the default, AM_PM 1.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum TimeFormat
    {
        TwentyFourHours = 0,
        AM_PM
    }
}
