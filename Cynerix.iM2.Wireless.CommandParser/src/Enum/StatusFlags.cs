/*
 * Masks for the status byte read by Status: bits 0–2 hold the run mode, bits 3 and 4 are flags.
 */
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    [Flags]
    internal enum StatusFlags : byte
    {
        ProbeRemoved = 1 << 3,
        ModuleRelocated = 1 << 4,
        RunModeMask = 0x07
    }
}
