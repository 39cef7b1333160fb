/*
 * Sub-command codes 0 to 7 for battery status queries: charge, time to empty, health, cycles,
 * temperature, voltage, current, serial.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum BatteryStatusSubCommands
    {
        SubCmd_GetStateOfCharge = 0,
        SubCmd_GetTimeToEmpty = 1,
        SubCmd_GetBatteryHealth = 2,
        SubCmd_GetCycleCount = 3,
        SubCmd_GetTemperature = 4,
        SubCmd_GetVoltage = 5,
        SubCmd_GetCurrent = 6,
        SubCmd_GetSerial = 7,
    }
}
