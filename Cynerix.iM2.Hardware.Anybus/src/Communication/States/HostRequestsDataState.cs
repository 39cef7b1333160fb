using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    /// <summary>
    /// Represents an IM2.Anybus communication state in which the system sends HMO telegrams to the Anybus module and waits for the answer (multi complete).
    /// </summary>
    internal class HostRequestsDataState : ICommunicationState, IDisposable
    {
        #region Attributes

        /// <summary>
        /// Flag indicating whether this instance is disposing.
        /// </summary>
        private bool _disposing;

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// IM2.Anybus communication manager.
        /// </summary>
        private readonly IOperatableCommunicationManager _manager;

        /// <summary>
        /// Command to execute in this state.
        /// </summary>
        private IHostCommand _command;

        #endregion Attributes

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="HostRequestsDataState"/> state.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="command">The command sent by the host.</param>
        public HostRequestsDataState(IOperatableCommunicationManager manager, IHostCommand command)
        {
            // The command is owned from this point: Dispose releases it, which also fires its
            // Complete callback if it did not finish.
            _manager = manager;
            _command = command;
        }

        #endregion Construction

        #region ICommunicationState implementation

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed => _disposing || _disposed;

        /// <summary>
        /// Executes the <see cref="IHostCommand"/> and waits for the answer of the module.
        /// </summary>
        public void DoWork()
        {
            using (_manager.ProtocolElementsFactory.CreateCommunicationTimeoutGuard())
            {
                _command.Execute();
            }

            // Return without changing state when a reboot has disposed this state during the
            // blocking call.
            if (IsDisposed)
            {
                return;
            }

            // After a host command ends, control always goes back to CheckWorkState.
            _manager.ChangeState<CheckWorkState>();
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;

            _command.Dispose();
            _command = null;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommunicationState implementation
    }
}
