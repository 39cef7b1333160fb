using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.StateMachine;

namespace Cynerix.iM2.Hardware.Anybus.Provider
{
    /// <summary>
    /// Declares assignability for the sub-components of the <see cref="IProvider"/> interface.
    /// </summary>
    internal interface IAssignableProvider : IProvider
    {
        /// <summary>
        /// Assigns a communication manager.
        /// </summary>
        /// <param name="manager">The manager will be assigned.</param>
        void AssignCommunicationManager(ICommunicationManager manager);

        /// <summary>
        /// Assigns a Anybus state machine.
        /// </summary>
        /// <param name="stateMachine">The machine will be assigned.</param>
        void AssignStateMachine(IAnybusStateMachine stateMachine);

        /// <summary>
        /// Assigns a <see cref="IOperatableAnybusDriver"/> implementation.
        /// </summary>
        /// <param name="driver">The driver will be assigned.</param>
        void AssignDriver(IOperatableAnybusDriver driver);

        /// <summary>
        /// Assigns a communication lifetime manager.
        /// </summary>
        /// <param name="manager">The manager will be assigned.</param>
        void AssignLifetimeManager(ICommunicationLifetimeManager manager);
    }
}
