/*
 * Numbers detection event kinds; value 3 has no name, so BathLevelPostCalculationDetection is 4.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum EventType : byte
    {
        DDLSteelSensorDetection = 0,
        DDLSlagSensorDetection = 1,
        BathLevelDetection = 2,
        BathLevelPostCalculationDetection = 4,
    }
}
