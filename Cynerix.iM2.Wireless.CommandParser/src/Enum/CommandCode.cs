/*
 * Maps command names to their one-byte codes. The values are not listed in numeric order, so
 * ResetCommand (0x24), SetBathLevel (0x16) and ProbeRemovalAck (0x50) sit among higher codes, and
 * a new entry should be checked against the whole list for clashes.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum CommandCode : byte
    {
        /// <summary>
        /// Status, Sample and VariableData use the same codes as their SpontaneousCommandCode
        /// counterparts.
        /// </summary>
        Status = 0x01,
        Sample = 0x0B,
        SetGain = 0x10,
        SetDDL = 0x14,
        SetVolatileParameter = 0x1A,
        SetNonVolatileParameter = 0x1C,
        GetNonVolatileParameter = 0x1E,
        Ping = 0x20,
        SetRunMode = 0x22,
        SetBurnout = 0x26,
        SetOutput = 0x2A,
        GetOutput = 0x2C,
        ProgramHeader = 0x30,
        Program = 0x32,
        ProgramGetResult = 0x34,
        ProgramFirst = 0x36,
        ProgramGetSanity = 0x38,
        SetUserId = 0x3E,
        GetCalibrationData = 0x44,
        VariableData = 0x92,
        ProbeRemovalAck = 0x50,
        MeasurementStatus = 0x52,
        SetPanId = 0x60,
        SetOffsetAdjust = 0x66,
        GetOffsetAdjust = 0x68,
        GetBatteryStatus = 0x6A,
        SetPowerManagement = 0x6C,
        ResetCommand = 0x24,
        GetTimeProbe = 0x70,
        SetBathLevel = 0x16,
        SetBathLevelPostCalculation = 0x18,

        /// <summary>
        /// Marked obsolete without a message, so any reference to it raises a build warning.
        /// </summary>
        [System.Obsolete]
        Debug = 0x2E,

        LanceCheck = 0x74,
        GetLanceQuality = 0x76,
        GetSensorStatus = 0x78,
        SetUltrasonicGain = 0x7A,
        GetUltrasonicGain = 0x7C,
    }
}
