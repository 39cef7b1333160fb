/*
 * Bit flags meant to be combined with OR; None (0) has no bit set, and each named flag owns one
 * bit.
 */
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Utils
{
    [Flags]
    public enum SettingFlags
    {
        None = 0,
        ThermoCoupleIsUsed = 1 << 0,
        IsRepeatedValue    = 1 << 1,
        IsUltraSonicValue  = 1 << 2
    };
}
