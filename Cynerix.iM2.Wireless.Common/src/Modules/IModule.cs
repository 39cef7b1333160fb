using System;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Common interface for all wireless modules.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Gets the MAC address of the module.
        /// </summary>
        UInt32 MAC { get; }
        /// <summary>
        /// Gets the product identifier of the module.
        /// </summary>
        ProductIdentifier ProductId { get; }

        /// <summary>
        /// Gets the battery charge of the module in mAh.
        /// </summary>
        ushort BatteryCharge { get; }

        /// <summary>
        /// Gets the number of channels supported by the module.
        /// </summary>
        int NumberOfSupportedChannels { get; }

        /// <summary>
        /// Gets the state of the module.
        /// </summary>
        ModuleState ModuleState { get; }

        /// <summary>
        /// This event is raised when there has been battery charge update from a module
        /// </summary>
        event EventHandler<WirelessEventArgs<ushort>> BatteryChargeUpdate;

        /// <summary>
        /// This event is raised when a communication error with a module has been detected
        /// </summary>
        event EventHandler ConnectionLost;

        /// <summary>
        /// This event is raised when a module indicates that is is going into sleep mode
        /// </summary>
        event EventHandler GoingToSleep;

        /// <summary>
        /// This event is raised when the driver receives an new sample report.
        /// </summary>
        event EventHandler<WirelessEventArgs<Sample>> NewSample;

        /// <summary>
        /// This event is raised when the driver receives an new samples report.
        /// </summary>
        event EventHandler<WirelessEventArgs<Samples>> NewSamplesV2;

        /// <summary>
        /// This event is raised when an RSSI update is indicated by the module
        /// </summary>
        event EventHandler<WirelessEventArgs<double>> RssiUpdate;

        /// <summary>
        /// This event is raised after a new event is received.
        /// </summary>
        event EventHandler<WirelessEventArgs<OccurredEventExtended>> NewEvent;

        /// <summary>
        /// This event is raised when the driver receives a message containing variable size data.
        /// </summary>
        event EventHandler<WirelessEventArgs<byte[]>> VariableDataReceived;

        /// <summary>
        /// Gets the application version of the bootloader.
        /// </summary>
        /// <returns>The version.</returns>
        ushort GetBootloaderAppVersion();

        /// <summary>
        /// Gets the application version of the firmware.
        /// </summary>
        /// <returns>The version.</returns>
        ushort GetFirmwareAppVersion();

        /// <summary>
        /// Pings a module.
        /// </summary>
        void Ping();

        /// <summary>
        /// Sends a time probe and calculates the response time.
        /// </summary>
        /// <returns>The response time.</returns>
        TimeSpan TimeProbe();

        /// <summary>
        /// Send a 'program' command to the given module.
        /// </summary>
        /// <param name="firmwareFile">The firmware image file</param>
        void ProgramFirmware(string firmwareFile);

        /// <summary>
        /// Retrieves the battery status.
        /// </summary>
        /// <returns>The selected information.</returns>
        ushort GetBatteryStatus(BatteryInformation requestBatteryInformation);

        /// <summary>
        /// Gets calibration data of the module
        /// </summary>
        /// <param name="channel">Which channel to request info for</param>
        /// <param name="gain">Which gain to request info for</param>
        /// <returns>Calibration result</returns>
        CalibrationData GetCalibrationData(byte channel, GainValue gain);

        /// <summary>
        /// Translates a time stamp given by the module to a UTC date and time.
        /// We don't know anything about the time zone of the device but we could assume that it is UTC.
        /// </summary>
        /// <param name="timeStamp">The time stamp to translate.</param>
        /// <returns>Corresponding date and time.</returns>
        DateTime TranslateTimeStamp(int timeStamp);
    }
}
