/*
 * Wireless module run modes from Sleep at 0 to DebugMode at 6, with Normal at 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum WirelessRunMode
    {
        Sleep = 0,
        Normal = 1,
        CalibrationMode = 2,
        AssociationMode = 3,
        FirmwareUpdateMode = 4,
        DegradedMode = 5,
        DebugMode = 6,
    }
}
