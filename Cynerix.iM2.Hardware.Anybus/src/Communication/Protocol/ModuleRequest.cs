using System.Collections.Generic;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents an RX (module request) command.
    /// </summary>
    internal class ModuleRequest : IModuleRequest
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
        /// First <see cref="IIncomingTelegramFrame"/> received.
        /// </summary>
        private readonly IIncomingTelegramFrame _firstRequestFrame;

        /// <summary>
        /// The byte array of the incoming message.
        /// </summary>
        private List<byte> _incomingDataBytes;

        /// <summary>
        /// Flag indicating whether the transaction is completed.
        /// </summary>
        private bool _requestMessageComplete;

        /// <summary>
        /// Active transaction.
        /// </summary>
        private ITransaction _activeTransaction;
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets or sets the defragmenter used to receive and assign incoming frames.
        /// </summary>
        internal IMessageDefragmenter Defragmenter { private get; set; } = new MessageDefragmenter();

        #endregion Properties

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="ModuleRequest"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="firstRequestFrame">The <see cref="IIncomingTelegramFrame"/> received from the module to start the requesting of data from it.</param>
        public ModuleRequest(IOperatableCommunicationManager manager, IIncomingTelegramFrame firstRequestFrame)
        {
            _manager = manager;
            _firstRequestFrame = firstRequestFrame;
            _incomingDataBytes = new List<byte>();
            _requestMessageComplete = false;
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
        public IObjectMessage Execute()
        {
            // Process the first frame of the request
            ProcessFrame(_firstRequestFrame);

            // The module is polled with empty frames until a frame without data closes the
            // message.
            while (!_requestMessageComplete)
            {
                var frameToSend = _manager.FrameFactory.CreateEmpty();
                _activeTransaction = _manager.ProtocolElementsFactory.CreateTransaction(frameToSend);
                var incomingFrame = _activeTransaction.Execute();

                // Disposal during the wait returns null; callers must check IsDisposed before they
                // use the result.
                if (IsDisposed)
                {
                    return null;
                }

                ProcessFrame(incomingFrame);
            }

            // The defragmenter builds the message, and _incomingDataBytes stays empty.
            return Defragmenter.Message;
        }

        /// <summary>
        /// Processes the <see cref="IIncomingTelegramFrame"/> received.
        /// </summary>
        /// <param name="frame">
        /// The <see cref="IIncomingTelegramFrame"/> received from the module.
        /// </param>
        private void ProcessFrame(IIncomingTelegramFrame frame)
        {
            _requestMessageComplete = Defragmenter.ProcessFrame(frame);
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

            _incomingDataBytes.Clear();
            _incomingDataBytes = null;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommand implementation
    }
}
