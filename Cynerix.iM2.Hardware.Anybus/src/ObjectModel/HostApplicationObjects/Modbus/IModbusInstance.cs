using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Modbus
{
    /// <summary>
    /// Provides access to Modbus configuration instances.
    /// </summary>
    internal interface IModbusInstance : IInstanceBase
    {
        /// <summary>
        /// Gets or sets the Device ID to use in slave mode.
        /// </summary>
        byte DeviceId { get; set; }
    }
}
