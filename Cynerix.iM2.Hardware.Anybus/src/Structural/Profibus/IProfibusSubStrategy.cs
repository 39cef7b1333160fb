using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Structural.Profibus
{
    /// <summary>
    /// Declares the module-specific configuration process for Profibus modules.
    /// </summary>
    internal interface IProfibusSubStrategy
    {
        /// <summary>
        /// Executes the configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void Setup(ProfibusConfiguration currentConfiguration);

        /// <summary>
        /// Validates the active configuration.
        /// </summary>
        /// <param name="currentConfiguration">The active configuration.</param>
        void ValidateConfiguration(ProfibusConfiguration currentConfiguration);

        /// <summary>
        /// Gets the exception information of the network object.
        /// </summary>
        /// <returns>Exception information as <see cref="string"/>.</returns>
        string GetNetworkObjectExceptionInformation();
    }
}
