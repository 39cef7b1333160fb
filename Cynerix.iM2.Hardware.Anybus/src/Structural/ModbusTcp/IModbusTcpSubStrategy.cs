using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ModbusTcp
{
    /// <summary>
    /// Declares the module-specific configuration process for Modbus TCP modules.
    /// </summary>
    internal interface IModbusTcpSubStrategy
    {
        /// <summary>
        /// Executes the configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void Setup(ModbusTcpConfiguration currentConfiguration);

        /// <summary>
        /// Validates the active configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void ValidateConfiguration(ModbusTcpConfiguration currentConfiguration);

        /// <summary>
        /// Gets the exception information of the network object.
        /// </summary>
        /// <returns>Exception information as <see cref="string"/>.</returns>
        string GetNetworkObjectExceptionInformation();
    }
}
