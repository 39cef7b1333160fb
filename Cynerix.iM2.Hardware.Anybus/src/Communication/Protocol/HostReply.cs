using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents an IM2.Anybus RXACK command.
    /// </summary>
    internal class HostReply : IHostReply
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
        /// <remarks>The message may be divided into multiple frames if the chunk has the maximum length of data.</remarks>
        /// </summary>
        private readonly ITransaction[] _transactions;

        /// <summary>
        /// Active transaction.
        /// </summary>
        private ITransaction _activeTransaction;
        #endregion Attributes

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="HostReply"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="message">An outgoing message to send to the module.</param>
        public HostReply(IOperatableCommunicationManager manager, IObjectMessage message)
        {
            // The transactions are made here, so their toggle bits are taken in the order the
            // reply objects are built.
            var framesToSend = manager.FrameFactory.Create(message);
            _transactions = manager.ProtocolElementsFactory.CreateTransactions(framesToSend);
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
            foreach (var transaction in _transactions)
            {
                _activeTransaction = transaction;
                // Only the last answer is kept, because its data flag decides the next state.
                var incomingFrame = _activeTransaction.Execute();

                if (IsDisposed)
                {
                    // It stops without recording the frame, so LastReceivedFrame keeps the
                    // previous answer or stays null.
                    break;
                }

                ProcessReceivedFrame(incomingFrame);
            }
        }

        /// <summary>
        /// Processes the <see cref="IIncomingTelegramFrame"/> received.
        /// </summary>
        /// <param name="frame">
        /// The <see cref="IIncomingTelegramFrame"/> received from the module.
        /// </param>
        private void ProcessReceivedFrame(IIncomingTelegramFrame frame)
        {
            LastReceivedFrame = frame;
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

            // Only the active transaction is disposed; transactions that never ran are not
            // released here.
            _activeTransaction?.Dispose();
            _activeTransaction = null;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommand implementation
    }
}
