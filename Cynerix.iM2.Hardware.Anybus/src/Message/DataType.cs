/*
 * Data type codes. Values 0 to 8 are contiguous, then the two 64-bit integers and Float use 16 to
 * 18.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Message
{
    internal enum DataType
    {
        Bool = 0,
        SInt8 = 1,
        SInt16 = 2,
        SInt32 = 3,
        UInt8 = 4,
        UInt16 = 5,
        UInt32 = 6,
        Char = 7,
        Enum = 8,
        SInt64 = 16,
        UInt64 = 17,
        Float = 18
    }
}
