/*
 * Byte order; HighByteFirst and BigEndain share 0, LowByteFirst and LittleEndian share 1.
 */
using System;

namespace Cynerix.MultilabGlobal.Telegrams
{

    [Serializable]
    public enum Endianness
    {
        HighByteFirst = 0,
        LowByteFirst = 1,
        BigEndain = 0,
        LittleEndian = 1
    }

}
