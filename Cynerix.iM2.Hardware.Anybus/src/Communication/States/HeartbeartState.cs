using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    /// <summary>
    /// Represents an IM2.Anybus communication state in which the system sends HB telegrams to the Anybus module and waits for the answer.
    /// </summary>
    internal class HeartbeartState : ICommunicationState, IDisposable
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
        private IHeartBeartCommand _command;

        #endregion Attributes

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="HeartbeartState"/> state.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        public HeartbeartState(IOperatableCommunicationManager manager)
        {
            // One heartbeat command is built per state instance and is reused by each DoWork call
            // until Dispose.
            _manager = manager;
            _command = _manager.ProtocolElementsFactory.CreateHeartBeatCommand();
        }

        #endregion Construction

        #region ICommunicationState implementation

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed => _disposing || _disposed;

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void DoWork()
        {
            // The guard reboots the link if Execute blocks for longer than the threshold;
            // disposing it after the call stops that timer.
            using (_manager.ProtocolElementsFactory.CreateCommunicationTimeoutGuard())
            {
                _command.Execute();
            }

            // A reboot during Execute can dispose this state; in that case it must not switch
            // states or read a frame that may be missing.
            if (IsDisposed)
            {
                return;
            }

            // If the module has some data ready to be sent, switch to the state of receiving this data.
            if (_command.ModuleIsRequestingData)
            {
                // The reply that raised the data flag already carries the first request frame, so
                // it is handed on and not fetched a second time.
                var firstFrame = _command.LastReceivedFrame;
                _manager.ChangeState<ModuleRequestsDataState>(firstFrame);
            }
            else
            {
                _manager.ChangeState<CheckWorkState>();
            }
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The check also covers the disposing phase, so a second call during cleanup does
            // nothing.
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;

            // The command is released before the flag is set, so IsDisposed reports true while the
            // release runs.
            _command.Dispose();
            _command = null;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommunicationState implementation
    }
}
