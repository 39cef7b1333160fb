using System;
using System.Collections.Generic;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents an IM2.Anybus HMO command.
    /// </summary>
    internal class HostCommand : IHostCommand
    {
        #region Events

        /// <summary>
        /// Occurs when the command is completed (error or success).
        /// </summary>
        public event Action<byte[]> Complete;
        #endregion Events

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
        /// Message to send using this command instance.
        /// </summary>
        private readonly IObjectMessage _message;

        /// <summary>
        /// Encapsulates the process of sending a frame to the port and receiving an answer.
        /// <remarks>The message may be divided into multiple frames if the chunk has the maximum length of data.</remarks>
        /// </summary>
        private readonly ITransaction[] _transactions;

        /// <summary>
        /// Active transaction.
        /// </summary>
        private ITransaction _activeTransaction;

        /// <summary>
        /// The byte array of the incoming message.
        /// </summary>
        private List<byte> _incomingDataBytes;

        /// <summary>
        /// Flag indicating whether the request/response is completed.
        /// </summary>
        private bool _responseComplete;
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets or sets the defragmenter used to receive and assign incoming frames.
        /// </summary>
        internal IMessageDefragmenter Defragmenter { private get; set; } = new MessageDefragmenter();
        #endregion Properties

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="HostCommand"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="message">An outgoing message to send to the module.</param>
        public HostCommand(IOperatableCommunicationManager manager, IObjectMessage message)
        {
            // A new id overwrites the caller's SourceId; the reply is checked against this id.
            message.SourceId = manager.GetUniqueMessageId();
            _manager = manager;
            _message = message;
            _incomingDataBytes = new List<byte>();
            // A long message is split into several frames, and each one gets its own transaction
            // with the next toggle bit.
            var framesToSend = manager.FrameFactory.Create(message);
            _transactions = _manager.ProtocolElementsFactory.CreateTransactions(framesToSend);
        }

        #endregion Construction

        #region ICommand implementation

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed => _disposing || _disposed;

        /// <summary>
        /// Executes this command.
        /// </summary>
        public void Execute()
        {
            // The frames must go in order, since each waits for the module's answer before the
            // next is sent.
            foreach (var transaction in _transactions)
            {
                _activeTransaction = transaction;
                var incomingFrame = _activeTransaction.Execute();

                // A null frame after disposal must not reach the defragmenter, which reads its
                // status register.
                if (IsDisposed)
                {
                    return;
                }
                // The module can start answering while later frames are still being sent, so each
                // answer goes to the defragmenter.
                ProcessReceivedFrame(incomingFrame);
            }

            //Wait for response if Host was sending
            while (!_responseComplete)
            {
                // Poll the module with an empty frame until the response is complete
                var frameToSend = _manager.FrameFactory.CreateEmpty();
                // Each poll needs a new transaction so that the toggle bit flips; a resent old
                // transaction would repeat the previous bit.
                _activeTransaction = _manager.ProtocolElementsFactory.CreateTransaction(frameToSend);
                var incomingFrame = _activeTransaction.Execute();
                
                if (IsDisposed)
                {
                    return;
                }
                
                ProcessReceivedFrame(incomingFrame);
            }

            var completeMessage = Defragmenter.Message;
            // A mismatch is only logged; the data is still passed to Complete.
            if (completeMessage.SourceId != _message.SourceId)
            {
                AnybusLogger.Warning($"SourceId error. (Expected {_message.SourceId} but was {completeMessage.SourceId}");
            }
            Complete?.Invoke(completeMessage.MessageData);
        }

        /// <summary>
        /// Processes the <see cref="IIncomingTelegramFrame"/> received, checking if the
        /// transmission has started and douing the necessary reassembly of it.
        /// </summary>
        /// <param name="frame">
        /// The <see cref="IIncomingTelegramFrame"/> received from the module.
        /// </param>
        private void ProcessReceivedFrame(IIncomingTelegramFrame frame)
        {
            _responseComplete = Defragmenter.ProcessFrame(frame);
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

            _activeTransaction?.Dispose();
            _activeTransaction = null;

            // This list is never filled; only the defragmenter holds incoming bytes.
            _incomingDataBytes.Clear();
            _incomingDataBytes = null;

            // Subscribers always get one Complete call; an empty array means the command was cut
            // short by disposal.
            if (!_responseComplete)
            {
                // SlaveReply interrupted.
                Complete?.Invoke(new byte[] {});
            }
            Complete = null;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommand implementation
    }
}
