/*
 * Byte codes for transmission power: High is 0 and Low is 3, with 1 and 2 unnamed.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum TransmissionPower : byte
    {
        High = 0,
        Low = 3
    }
}
