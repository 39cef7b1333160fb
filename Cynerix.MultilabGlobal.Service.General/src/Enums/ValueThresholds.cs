/*
 * Byte-sized thresholds: zero 0, min 1, max 2.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{    
    [Serializable]
    public enum ValueThresholds : byte
    {
        Zero = 0,
        MinValue,
        MaxValue
    }
}
