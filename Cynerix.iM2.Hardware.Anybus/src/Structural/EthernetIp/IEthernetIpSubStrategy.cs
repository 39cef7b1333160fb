using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Structural.EthernetIp
{
    /// <summary>
    /// Declares the module-specific configuration process for EtherNet/IP modules.
    /// </summary>
    internal interface IEthernetIpSubStrategy
    {
        /// <summary>
        /// Executes the configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void Setup(EthernetIpConfiguration currentConfiguration);

        /// <summary>
        /// Validates the active configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void ValidateConfiguration(EthernetIpConfiguration currentConfiguration);

        /// <summary>
        /// Gets the exception information of the network object.
        /// </summary>
        /// <returns>Exception information as <see cref="string"/>.</returns>
        string GetNetworkObjectExceptionInformation();
    }
}
