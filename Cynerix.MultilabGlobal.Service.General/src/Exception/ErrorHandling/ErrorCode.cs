/*
 * Serializable error codes starting at NO_ERROR 1, so 0 is no member. Codes 1 to 23 run without
 * gaps, and simulation data errors use 99.
 */
namespace Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling
{
    using System;
    
    [Serializable]
    public enum ErrorCode
    {
        NO_ERROR = 1,
        WIRE_BREAK = 2,
        NO_EVALUATION = 3,
        LINK_BROKEN = 4,
        LINK_BAD = 5,
        UNSUPPORTED_PROBE = 6,
        NO_STEEL = 7,
        NO_CJC = 8,
        MeasuredValueOutOfMinimumRangeStop = 9,
        MeasuredValueOutOfRangePreBufferNotFilled = 10,
        ABORTED = 11,
        TC_EVAL_TIMEOUT = 12,
        NO_PROBE = 13,
        Q_TAP_DET = 14,
        QubeParadise = 15,
        SmartPack = 16,
        InvalidMeasurement = 17,
        Attention = 18,
        QubeNotConnected = 19,
        QubeBatteryLow = 20,
        Unknown = 21,
        /// <summary>
        /// The wire break warning at 22 is a separate code from WIRE_BREAK at 2.
        /// </summary>
        WIRE_BREAK_WARNING = 22,
        CLAMP_MISSING = 23,
        SIMULATION_DATA_ERROR = 99,        
    }
}
