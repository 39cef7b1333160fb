/*
 * Thermocouple types with explicit codes; None is -1, so a default 0 value means B.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum ThermoCoupleType
    {
        None = -1,
        S = 6,
        R = 5,
        B = 0,
        K = 3
    }
}
