using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.ObjectModel;
using Cynerix.iM2.Hardware.Anybus.StateMachine;

namespace Cynerix.iM2.Hardware.Anybus.Provider
{
    /// <summary>
    /// Provides references to the crucial components of the Anybus driver.
    /// </summary>
    internal interface IProvider
    {
        /// <summary>
        /// Gets the instances of the module objects used by the driver.
        /// </summary>
        IModuleObjects ModuleObjects { get; }

        /// <summary>
        /// Gets the used <see cref="ICommunicationManager"/> implementation.
        /// </summary>
        ICommunicationManager CommunicationManager { get; }

        /// <summary>
        /// Gets the used <see cref="IOperatableAnybusDriver"/> implementation.
        /// </summary>
        IOperatableAnybusDriver Driver { get; }

        /// <summary>
        /// Gets the used <see cref="IAnybusStateMachine"/> implementation.
        /// </summary>
        IAnybusStateMachine StateMachine { get; }

        /// <summary>
        /// Gets the used <see cref="ICommunicationLifetimeManager"/> implementation.
        /// </summary>
        ICommunicationLifetimeManager LifetimeManager { get; }
    }
}
