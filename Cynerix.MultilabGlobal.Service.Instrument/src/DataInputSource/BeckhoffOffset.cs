namespace Cynerix.MultilabGlobal.Service.Instrument.DataInputSource
{
    /// <summary>
    /// Index offsets of a wireless module's values in the driver's ADS area of its place (index
    /// group = the place): after the 60-byte sample block, the 4-byte status, the 8-byte module id,
    /// the 4-byte status timestamp, the battery percentage and the firmware version (2 bytes each).
    /// </summary>
    public enum BeckhoffOffset : long
    {
        Status = 60,
        ModuleId = 64,
        StausTimestamp = 72,
        BatteryPercentage = 76,
        FwVersion = 78
    }
}
