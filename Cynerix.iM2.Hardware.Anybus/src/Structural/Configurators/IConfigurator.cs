using System;

namespace Cynerix.iM2.Hardware.Anybus.Structural.Configurators
{
    /// <summary>
    /// Configures values of network configuration instances.
    /// </summary>
    internal interface IConfigurator
    {
        /// <summary>
        /// Configures a byte array value.
        /// </summary>
        /// <param name="instanceId">The instance that should be configured.</param>
        /// <param name="valueToConfigure">The value to configure.</param>
        /// <returns>The result of the configuration.</returns>
        ConfigurationResult<byte[]> Configure(Enum instanceId, byte[] valueToConfigure);

        /// <summary>
        /// Configures a boolean value.
        /// </summary>
        /// <param name="instanceId">The instance that should be configured.</param>
        /// <param name="valueToConfigure">The value to configure.</param>
        /// <returns>The result of the configuration.</returns>
        ConfigurationResult<bool> Configure(Enum instanceId, bool valueToConfigure);

        /// <summary>
        /// Configures a byte value.
        /// </summary>
        /// <param name="instanceId">The instance that should be configured.</param>
        /// <param name="valueToConfigure">The value to configure.</param>
        /// <returns>The result of the configuration.</returns>
        ConfigurationResult<byte> Configure(Enum instanceId, byte valueToConfigure);
    }
}
