/*
 * Byte codes 0x00 to 0x06 naming sensor and ultrasonic quantities, such as state of charge, cycle
 * count, RSSI and auto gain.
 */
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum SensorStatusSubcommand : byte
    {
        SensorStateOfCharge = 0x00,
        SensorCycleCount = 0x01,
        SensorVoltage = 0x02,
        UltrasonicRssi = 0x03,
        UltrasonicAutoGain = 0x04,
        SensorFirmwareVersion = 0x05,
        SensorSerialNumber = 0x06
    }
}
