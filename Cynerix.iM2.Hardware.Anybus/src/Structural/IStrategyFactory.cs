using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Identification;

namespace Cynerix.iM2.Hardware.Anybus.Structural
{
    /// <summary>
    /// Provides a conductor instance based on the connected module.
    /// </summary>
    internal interface IStrategyFactory
    {
        /// <summary>
        /// Creates the configuration conductor.
        /// </summary>
        /// <param name="currentConfiguration">The composite active configuration of the <see cref="AnybusDriver"/>.</param>
        /// <param name="connectedModule">Connected module as retrieved during initialization.</param>
        /// <returns>Instance implementing the <see cref="IModuleStrategy"/> interface.</returns>
        IModuleStrategy Create(IAnybusModuleConfiguration currentConfiguration, ConnectedModule connectedModule);
    }
}
