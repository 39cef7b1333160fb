/*
 * Bit flags in a 16-bit status field that combine by OR, with Marker being the top bit.
 */
using System;

namespace Cynerix.MultilabGlobal.Telegrams.Input
{
    [Flags]
    public enum StatusFormat:ushort
    {
        Heatnumber = 1,
        Date = 2,
        Time = 4,
        RESERVED_QL_REMOTEVIEWER = 8,
        SettingsPreset = 16,
        Marker = 0x8000
    }
}
