/*
 * Request flags that fit in one byte and combine by OR, e.g. SyncDateTime|RequestStart is 0x03;
 * bits 5 to 7 are spare.
 */
using System;

namespace Cynerix.MultilabGlobal.Telegrams.Input.TelegramData
{
    [Flags]
    public enum QuikTapStatus
    {
        SyncDateTime = 0x01,

        RequestStart = 0x02,

        RequestCheck = 0x04,

        RequestCalibration = 0x08,

        ActivatePreset = 0x10,
        Spare5 = 0x20,
        Spare6 = 0x40,
        Spare7 = 0x80,
    }
}
