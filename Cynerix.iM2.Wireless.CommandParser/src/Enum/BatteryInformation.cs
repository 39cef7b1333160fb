/*
 * Names battery readings by byte code, numbered implicitly from 0 (StateOfCharge) to 7
 * (SerialNumber).
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum BatteryInformation : byte
    {
        StateOfCharge,
        TimeToEmpty,
        Health,
        CycleCount,
        Temperature,
        Voltage,
        Current,
        SerialNumber,
    }
}
