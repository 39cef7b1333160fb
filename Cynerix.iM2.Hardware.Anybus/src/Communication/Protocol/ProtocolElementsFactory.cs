using System.Linq;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents an abstract factory that creates protocol elements.
    /// </summary>
    internal class ProtocolElementsFactory : IProtocolElementsFactory
    {
        #region Attributes

        /// <summary>
        /// IM2.Anybus communication manager.
        /// </summary>
        private readonly IOperatableCommunicationManager _manager;

        /// <summary>
        /// Controller used for communicating with the module.
        /// </summary>
        private readonly ISerialPortController _serialPortController;

        /// <summary>
        /// Inverts the toggle bit.
        /// </summary>
        private readonly IBitFlipper _toggleBitFlipper;

        #endregion Attributes

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="ProtocolElementsFactory"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="serialPortController">Controller used for the communication with the module.</param>
        public ProtocolElementsFactory(IOperatableCommunicationManager manager, ISerialPortController serialPortController) : this(manager, serialPortController, new BitFlipper())
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="ProtocolElementsFactory"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="serialPortController">Controller used for the communication with the module.</param>
        /// <param name="toggleBitFlipper">Inverts the toggle bit.</param>
        public ProtocolElementsFactory(IOperatableCommunicationManager manager, ISerialPortController serialPortController, IBitFlipper toggleBitFlipper)
        {
            _manager = manager;
            _serialPortController = serialPortController;
            _toggleBitFlipper = toggleBitFlipper;
        }

        #endregion Construction

        #region IProtocolElementsFactory implementation

        /// <summary>
        /// Create a transaction object to send a frame and receive an answer.
        /// </summary>
        /// <param name="frameToSend">The <see cref="IOutgoingTelegramFrame"/> to sent to the module.</param>
        public ITransaction CreateTransaction(IOutgoingTelegramFrame frameToSend)
        {
            // Each new transaction takes the opposite toggle bit from the one before, so the order
            // of creation sets the bit sequence.
            var currentBit = _toggleBitFlipper.Flip();
            return new Transaction(_manager, _serialPortController, currentBit, frameToSend);
        }

        /// <summary>
        /// Create a collection of transaction objects to send data frames and receive their answers.
        /// </summary>
        /// <param name="framesToSend">An array of <see cref="IOutgoingTelegramFrame"/> to sent to the module.</param>
        public ITransaction[] CreateTransactions(IOutgoingTelegramFrame[] framesToSend)
        {
            // Select keeps the frame order, so the bits alternate across the frames of one
            // message.
            return framesToSend.Select(CreateTransaction).ToArray();
        }

        /// <summary>
        /// Creates the heart beat command.
        /// </summary>
        public IHeartBeartCommand CreateHeartBeatCommand()
        {
            return new HeartBeartCommand(_manager);
        }

        /// <summary>
        /// Creates the RX command.
        /// </summary>
        /// <param name="firstRequestFrame">The first frame of the received request.</param>
        public IModuleRequest CreateModuleRequest(IIncomingTelegramFrame firstRequestFrame)
        {
            return new ModuleRequest(_manager, firstRequestFrame);
        }

        /// <summary>
        /// Creates the RXACK command.
        /// </summary>
        /// <param name="responseMessage">The <see cref="ObjectMessage"/> response to the module request.</param>
        public IHostReply CreateHostReply(IObjectMessage responseMessage)
        {
            return new HostReply(_manager, responseMessage);
        }

        /// <summary>
        /// Creates a new instance of IHostCommand.
        /// </summary>
        /// <param name="objectMessage">The message to send to the module.</param>
        public IHostCommand CreateHostCommand(IObjectMessage objectMessage)
        {
            return new HostCommand(_manager, objectMessage);
        }

        /// <summary>
        /// Creates a guard that limits the time for the execution of a command.
        /// </summary>
        public System.IDisposable CreateCommunicationTimeoutGuard()
        {
            // A new guard is made for every call; the caller must dispose it so the timer stops.
            return new CommunicationTimeoutGuard();
        }

        #endregion IProtocolElementsFactory implementation
    }
}
