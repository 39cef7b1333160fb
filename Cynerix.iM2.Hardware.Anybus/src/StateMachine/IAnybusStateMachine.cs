using System;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine
{
    /// <summary>
    /// Represents the anybus state machine that holds the reference to the current
    /// anybus state and switches between the different states automatically.
    /// </summary>
    internal interface IAnybusStateMachine : IDisposable
    {
        /// <summary>
        /// Transitions the <see cref="IAnybusStateMachine"/> to the passed <see cref="AnybusState"/>.
        /// </summary>
        /// <param name="newState">New <see cref="AnybusState"/> that should be transitioned to.</param>
        void TransitionTo(AnybusState newState);

        /// <summary>
        /// Handles incoming data and passes it on to the state to handle.
        /// </summary>
        /// <param name="receivedData">The payload to handle.</param>
        void HandleReceivedData(byte[] receivedData);

        /// <summary>
        /// Gets or sets a boolean value that specifies if the setup procedure of the module is complete.
        /// </summary>
        bool SetupComplete { get; set; }
    }
}
