/*
 * Represents a module that reports the ScoreboardModule product identifier and an infinite
 * internal resistance, and supports one real operation: WriteData wraps a caller's byte array in a
 * VariableDataOutCommand and hands it to the inherited HandleRequest. Every other operation it
 * overrides throws InvalidOperationException, so callers must avoid them for this type. The
 * constructor only forwards the MAC and driver to DipModule and keeps no state of its own.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using System.Collections.Generic;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    /// <summary>
    /// Implementing IScoreboardModule matters outside this class: BaseAcceptedState.ResetTimer
    /// checks for this interface and does not restart the connection-lost timer on Status messages
    /// from such modules.
    /// </summary>
    internal class ScoreboardModule : DipModule, IScoreboardModule
    {
        #region Construction

        public ScoreboardModule(uint mac, WirelessDriver driver)
            : base(mac, driver)
        {

        }

        #endregion Construction

        #region DipModule implementation

        /// <summary>
        /// Returned as double.PositiveInfinity rather than a large finite number, so arithmetic on
        /// it follows IEEE rules: 1 / ∞ gives 0 and ∞ - ∞ gives NaN.
        /// </summary>
        public override double InternalResistance
        {
            get { return double.PositiveInfinity; }
        }

        public override ProductIdentifier ProductId
        {
            get { return ProductIdentifier.ScoreboardModule; }
        }

        #endregion DipModule implementation

        #region ScoreboardModule implementation

        /// <summary>
        /// The byte array goes into the command unchanged. Any value HandleRequest returns is
        /// ignored here, so a send that fails or gets no response is not reported to the caller of
        /// WriteData.
        /// </summary>
        public void WriteData(byte[] data)
        {
            var command = new VariableDataOutCommand(data);
            HandleRequest(command);
        }

        #endregion ScoreboardModule implementation

        #region Unsupported operations
        
        /// <summary>
        /// Each override from here on throws InvalidOperationException before doing anything else.
        /// The message is built from GetType().Name, so a subclass would report its own type name
        /// rather than ScoreboardModule.
        /// </summary>
        public override void SetGain(params Gain[] gains)
        {
            throw new InvalidOperationException("Cannot set gains for " + GetType().Name + ".");
        }

        public override void ConfigureProductIdentifier(ProductIdentifier identifier)
        {
            throw new InvalidOperationException("Cannot configure product identifier for " + GetType().Name + ".");
        }

        public override void SetDLL(bool enable, int thresholdCh0, int thresholdCh1)
        {
            throw new InvalidOperationException("Cannot set DDL for " + GetType().Name + ".");
        }
        
        public override void SetBathLevel(BathLevelSetting setting)
        {
            throw new InvalidOperationException("Cannot set bath level for " + GetType().Name + ".");
        }
        
        public override void SetVolatileParameter(VolatileParameter parameter)
        {
            throw new InvalidOperationException("Cannot set volatile parameters for " + GetType().Name + ".");
        }
        
        public override void SetRunMode(RunMode mode)
        {
            throw new InvalidOperationException("Cannot set run mode for " + GetType().Name + ".");
        }
        
        public override void SetBurnout(params Burnout[] burnouts)
        {
            throw new InvalidOperationException("Cannot set burnout for " + GetType().Name + ".");
        }
        
        public override void SetOutput(Output output)
        {
            throw new InvalidOperationException("Cannot set output for " + GetType().Name + ".");
        }
        
        /// <summary>
        /// The getters throw as well, so there is no default Output, offset list, battery value or
        /// calibration result to fall back on; callers must catch the exception.
        /// </summary>
        public override Output GetOutput()
        {
            throw new InvalidOperationException("Cannot get output for " + GetType().Name + ".");
        }
        
        public override void ProbeRemovalAck()
        {
            throw new InvalidOperationException("Cannot acknowledge probe removal for " + GetType().Name + ".");
        }
        
        public override void MeasurementStatus(MeasurementStatus status)
        {
            throw new InvalidOperationException("Cannot set measurement status for " + GetType().Name + ".");
        }
        
        public override void SetPanId(PanCoordinator coordinator, byte panId)
        {
            throw new InvalidOperationException("Cannot set PanID for " + GetType().Name + ".");
        }
        
        public override void SetOffSetAdjust(List<Offset> offsets)
        {
            throw new InvalidOperationException("Cannot set offset adjusts for " + GetType().Name + ".");
        }

        /// <summary>
        /// The channels argument is never read, and the exception is thrown whatever channels are
        /// passed, including none.
        /// </summary>
        public override List<Offset> GetOffSetAdjust(params byte[] channels)
        {
            throw new InvalidOperationException("Cannot get offset adjusts for " + GetType().Name + ".");
        }

        public override ushort GetBatteryStatus(BatteryInformation requestBatteryInformation)
        {
            throw new InvalidOperationException("Cannot get battery status for " + GetType().Name + ".");
        }

        public override void SetPowerManagement(PowerSetting ps)
        {
            throw new InvalidOperationException("Cannot set power management for " + GetType().Name + ".");
        }
        
        public override void SetUserId(ushort id)
        {
            throw new InvalidOperationException("Cannot set user ID for " + GetType().Name + ".");
        }
        
        public override CalibrationData GetCalibrationData(byte channel, GainValue gain)
        {
            throw new InvalidOperationException("Cannot get calibration data for " + GetType().Name + ".");
        }
       
        /// <summary>
        /// Throws at once, so the timeout argument has no effect and no waiting happens.
        /// </summary>
        public override LanceQuality PerformLanceCheck(byte primaryChannelNumber, TimeSpan timeout)
        {
            throw new InvalidOperationException("Cannot perform lance check for " + GetType().Name + ".");
        }
        
        public override void SetTransmissionPower(TransmissionPower transmissionPower)
        {
            throw new InvalidOperationException("Cannot set tramsission power for " + GetType().Name + ".");
        }

        public override uint GetSensorStatus(SensorStatusSubcommand subcommand)
        {
            throw new InvalidOperationException("Cannot get sensor status for " + GetType().Name + ".");
        }
        
        public override void SetRunModeToDebug()
        {
            throw new InvalidOperationException("Cannot set runmode to DEBUG for " + GetType().Name + ".");
        }
        
        /// <summary>
        /// Both ultrasonic gain operations throw, whatever memory, gain or shortPole value is
        /// given.
        /// </summary>
        public override void SetUsGain(Memory memory, UsGain gain, bool shortPole)
        {
            throw new InvalidOperationException("Cannot set US gain power for " + GetType().Name + ".");
        }
        
        public override UltrasonicGains GetUsGain()
        {
            throw new InvalidOperationException("Cannot get US gain power for " + GetType().Name + ".");
        }
        #endregion Unsupported operations        
    }
}
