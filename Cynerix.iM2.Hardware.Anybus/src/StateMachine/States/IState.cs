using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine.States
{
    /// <summary>
    /// Represents a communication state of the anybus driver.
    /// </summary>
    internal interface IState
    {
        /// <summary>
        /// Enter-routine of the <see cref="IState"/>.
        /// </summary>
        void Enter();

        /// <summary>
        /// Exit-routine of the <see cref="IState"/>.
        /// </summary>
        void Exit();

        /// <summary>
        /// Handler-routine of the <see cref="IState"/> that enables reasoning over incoming payload.
        /// </summary>
        /// <param name="receivedData">The payload that was received.</param>
        void HandleReceivedData(byte[] receivedData);
    }
}
