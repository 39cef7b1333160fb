using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    /// <summary>
    /// Represents an IM2.Anybus communication state in which the system receives an RX telegram from the Anybus module and answers with an RXACK telegram.
    /// </summary>
    internal class ModuleRequestsDataState : ICommunicationState, IDisposable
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
        /// Incoming command from the module to execute in this state.
        /// </summary>
        private IModuleRequest _request;

        /// <summary>
        /// Reply to the module's request.
        /// </summary>
        /// <remarks>
        /// This acts as an RxAck command.
        /// </remarks>
        private IHostReply _reply;
        #endregion Attributes

        #region IModuleRequestsDataState implementation

        /// <summary>
        /// Gets or sets the provider of the AnybusModuleDriver.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        /// <summary>
        /// Creates a new instance of the <see cref="ModuleRequestsDataState"/> state.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="firstRequestFrame">The first <see cref="IIncomingTelegramFrame"/> received from the module.</param>
        public ModuleRequestsDataState(IOperatableCommunicationManager manager, IIncomingTelegramFrame firstRequestFrame)
        {
            // The request is built at once from the first frame, which has already been received,
            // so no frame is lost between states.
            _manager = manager;
            _request = _manager.ProtocolElementsFactory.CreateModuleRequest(firstRequestFrame);
        }

        #endregion IModuleRequestsDataState implementation

        #region ICommunicationState implementation

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed => _disposing || _disposed;

        /// <summary>
        /// Receives the request of the module and sends the <see cref="IHostReply"/> to it.
        /// </summary>
        public void DoWork()
        {
            // Get the message from the module.
            IObjectMessage requestMessage;
            // Reading the whole request, which may need several polling frames, must finish within
            // one timeout guard period.
            using (_manager.ProtocolElementsFactory.CreateCommunicationTimeoutGuard())
            {
                requestMessage = _request.Execute();
            }

            // A reboot during the read disposes this state, and Execute then returns null; the
            // check prevents building a response from that null.
            if (IsDisposed)
            {
                return;
            }

            // Create a response to the module.
            IObjectMessage responseMessage = CreateResponse(requestMessage);

            // Start replying to the module.
            _reply = _manager.ProtocolElementsFactory.CreateHostReply(responseMessage);
            // The reply uses its own guard, so reading the request and sending the reply each get
            // a full timeout period.
            using (_manager.ProtocolElementsFactory.CreateCommunicationTimeoutGuard())
            {
                _reply.Execute();
            }

            if (IsDisposed)
            {
                return;
            }

            // The module can flag new data in its answer to the reply; the same state type is
            // entered again for that request.
            if (_reply.ModuleIsRequestingData)
            {
                var firstRequestFrame = _reply.LastReceivedFrame;
                _manager.ChangeState<ModuleRequestsDataState>(firstRequestFrame);
            }
            else
            {
                _manager.ChangeState<CheckWorkState>();
            }
        }

        /// <summary>
        /// Creates a <see cref="IObjectMessage"/> response to the module
        /// for the given <see cref="IObjectMessage"/> request.
        /// </summary>
        /// <param name="request">The <see cref="IObjectMessage"/> request.</param>
        /// <returns>A new <see cref="IObjectMessage"/> response to the module.</returns>
        private IObjectMessage CreateResponse(IObjectMessage request)
        {
            AnybusLogger.Trace("Module command received - {0}", request.Command);
            // The module objects build the reply; anything that is not a response type stops the
            // exchange with an exception.
            var response = Provider.ModuleObjects.GetResponse(request);
            if (response.MessageType != ObjectMessageType.Response)
            {
                throw new ArgumentException("Message must be a response!");
            }

            // The request's SourceId is copied so the module can match the reply to its request.
            response.SourceId = request.SourceId;
            
            return response;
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

            // The null checks are needed because the reply exists only after DoWork has reached
            // its send step.
            _request?.Dispose();
            _request = null;

            _reply?.Dispose();
            _reply = null;
            
            _disposed = true;
            _disposing = false;
        }

        #endregion ICommunicationState implementation
    }
}
