using Cynerix.iM2.Hardware.Anybus.Modules;

namespace Cynerix.iM2.Hardware.Anybus.Provider
{
    /// <summary>
    /// Provides access to the module-specific functionality of the Anybus driver.
    /// </summary>
    internal interface IModuleProvider
    {
        /// <summary>
        /// Gets the available modules.
        /// </summary>
        IModules Modules { get; }
    }
}
