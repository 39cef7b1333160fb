/*
 * Byte codes for gain settings; codes 1 and 2 have no name, so x8 is 3.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum GainValue : byte
    {
        x1 = 0x00,
        x8 = 0x03,
        x16 = 0x04,
        x32 = 0x05,
        x64 = 0x06,
        x128 = 0x07,
    }
}
