using System.Collections.Generic;

using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common.Parameters;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Description of WirelessModule.
    /// </summary>
    public interface IDipModule : IModule
    {
        /// <summary>
        /// Gets the requested place.
        /// The dip switch setting the module had when it was first detected.
        /// </summary>
        byte RequestedPlace { get; }

        /// <summary>
        /// Gets the internal resistance of the module.
        /// Will return zero until a valid configuration has been done.
        /// </summary>
        double InternalResistance { get; }

        /// <summary>
        /// Accepts the module as part of the network.
        /// </summary>
        /// <param name="parameters">The DIP parameters to accept the module with.</param>
        void Accept(DipModuleParameters parameters);

        /// <summary>
        /// Rejects the module.
        /// </summary>
        void Reject();

        /// <summary>
        /// Performs a soft restart of the module.
        /// </summary>
        void SoftRestart();

        /// <summary>
        /// Sets the run mode.
        /// </summary>
        /// <param name="mode">The mode to be set.</param>
        void SetRunMode(RunMode mode);

        /// <summary>
        /// Starts/ends a measurement.
        /// </summary>
        /// <param name="status">The status of the measurement.</param>
        void MeasurementStatus(MeasurementStatus status);

        /// <summary>
        /// Sets the pan id state.
        /// </summary>
        /// <param name="coordinator"></param>
        /// <param name="panId">The pan id to be set.</param>
        void SetPanId(PanCoordinator coordinator, byte panId);

        /// <summary>
        /// Sets offset adjust values.
        /// </summary>
        /// <param name="offsets">The adjust values.</param>
        void SetOffSetAdjust(List<Offset> offsets);

        /// <summary>
        /// Retrieves the offset adjust values.
        /// </summary>
        /// <param name="channels">The channels to retrieve.</param>
        /// <returns></returns>
        List<Offset> GetOffSetAdjust(params byte[] channels);

        /// <summary>
        /// Sets the power management settings.
        /// </summary>
        /// <param name="ps">The settings to be applied.</param>
        void SetPowerManagement(PowerSetting ps);

        /// <summary>
        /// Sets the transmission power.
        /// </summary>
        /// <param name="transmissionPower">The transmission power.</param>
        void SetTransmissionPower(TransmissionPower transmissionPower);
    }
}
