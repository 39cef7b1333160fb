using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ProfinetIo
{
    /// <summary>
    /// Declares the module-specific configuration process for Profinet IO modules.
    /// </summary>
    internal interface IProfinetIoSubStrategy
    {
        /// <summary>
        /// Executes the configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void Setup(ProfinetIoConfiguration currentConfiguration);

        /// <summary>
        /// Validates the active configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void ValidateConfiguration(ProfinetIoConfiguration currentConfiguration);

        /// <summary>
        /// Gets the exception information of the network object.
        /// </summary>
        /// <returns>Exception information as <see cref="string"/>.</returns>
        string GetNetworkObjectExceptionInformation();
    }
}
