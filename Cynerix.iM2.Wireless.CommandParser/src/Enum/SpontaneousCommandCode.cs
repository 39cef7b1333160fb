/*
 * Byte codes for spontaneous frames; Status, Sample and VariableData share their values with
 * CommandCode.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum SpontaneousCommandCode : byte
    {
        Status = 0x01,
        Samples = 0x09,
        Sample = 0x0B,
        Event = 0x0D,
        VariableData = 0x92
    }
}
