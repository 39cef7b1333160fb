/*
 * Byte-sized colors numbered 0 to 7, rising implicitly from Black at 0.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    [Serializable]
    public enum ScoreboardResultColor : byte
    {
        Black = 0x0,
        Blue,
        Green,
        Cyan,
        Red,
        Magenta,
        Yellow,
        White
    }
}
