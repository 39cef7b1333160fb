/*
 * Run modes 0 to 7, decoded from the low three bits of the status flag byte in Status.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum RunMode : byte
    {
        Sleep = 0,
        Normal = 1,
        Calibration = 2,
        Association = 3,
        FirmwareUpdate = 4,
        Degraded = 5,
        Debug = 6,
        Reserved = 7
    }
}
