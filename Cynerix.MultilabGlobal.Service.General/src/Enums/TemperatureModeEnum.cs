/*
 * Temperature modes numbered 1 to 4; 0 is no member.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum TemperatureModeEnum
    {
        Celsius = 1,
        Fahrenheit = 2,
        APPLICATION = 3,
        CUSTOM = 4
    }
}
