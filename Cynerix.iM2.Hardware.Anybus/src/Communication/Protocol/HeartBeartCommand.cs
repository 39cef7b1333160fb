using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents an IM2.Anybus HB command.
    /// </summary>
    internal class HeartBeartCommand : IHeartBeartCommand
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
        /// Encapsulates the process of sending a frame to the port and receiving an answer.
        /// </summary>
        private ITransaction _transaction;
        #endregion Attributes

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="HeartBeartCommand"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        public HeartBeartCommand(IOperatableCommunicationManager manager)
        {
            // A heartbeat always sends an empty frame; the only result needed is the module's
            // status byte in the answer.
            var frameToSend = manager.FrameFactory.CreateEmpty();
            _transaction = manager.ProtocolElementsFactory.CreateTransaction(frameToSend);
        }

        #endregion Construction

        #region ICommand implementation

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed => _disposing || _disposed;

        /// <summary>
        /// Gets a value indicating whether the module is ready to send some data.
        /// </summary>
        public bool ModuleIsRequestingData => LastReceivedFrame.StatusHandshakeRegister.TelegramContainsMessageData;

        /// <summary>
        /// Gets the last received frame from the module.
        /// </summary>
        public IIncomingTelegramFrame LastReceivedFrame { get; private set; }

        /// <summary>
        /// Executes this command.
        /// </summary>
        public void Execute()
        {
            // The result is null if the transaction is disposed while it waits, and
            // ModuleIsRequestingData would then throw.
            LastReceivedFrame = _transaction.Execute();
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

            _transaction?.Dispose();
            _transaction = null;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommand implementation
    }
}
