using System.Collections.Generic;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents a message defragmenter.
    /// </summary>
    internal class MessageDefragmenter : IMessageDefragmenter
    {
        #region Attributes

        /// <summary>
        /// Flag indicating whether the <see cref="ObjectMessage"/> transmission has started.
        /// </summary>
        private bool _startedReceivingResponse;

        /// <summary>
        /// Flag indicating whether the request/response is completed.
        /// </summary>
        private bool _responseComplete;

        /// <summary>
        /// The byte array of the incoming message.
        /// </summary>
        private readonly List<byte> _incomingDataBytes;
        #endregion Attributes

        #region Construction

        /// <summary>
        /// Encapsulates the process of storing message frames and combine them once recived
        /// </summary>
        public MessageDefragmenter()
        {
            _incomingDataBytes = new List<byte>();
        }

        #endregion Construction

        #region IMessageDefragmenter implementation
        /// <summary>
        /// Gets the normalized message.
        /// </summary>
        public IObjectMessage Message { get; private set; }

        /// <summary>
        /// Processes the given frame recived
        /// </summary>
        /// <param name="frame">The <see cref="IIncomingTelegramFrame"/> received.</param>
        /// <returns>True if the complete message has been received, so the message is complete</returns>
        public bool ProcessFrame(IIncomingTelegramFrame frame)
        {
            // Every frame with the data flag adds its payload, and a later frame without the flag
            // marks the end of the message.
            if (frame.StatusHandshakeRegister.TelegramContainsMessageData)
            {
                // For instance, this happens when we are receiving a requeste from the module.
                _startedReceivingResponse = true;
                // Frames that arrive before any data, such as idle answers, add nothing and do not
                // end the message.
                foreach (byte dataByte in frame.Message)
                {
                    _incomingDataBytes.Add(dataByte);
                }
            }
            else if (_startedReceivingResponse)
            {
                // Once complete, later calls return true without building the message again; an
                // instance serves only one message.
                var message = new ObjectMessage(_incomingDataBytes.ToArray());
                Message = message;
                _responseComplete = true;

                if (message.Error)
                {
                    AnybusLogger.Warning($"Received error message from module: {message}");
                }
            }
            return _responseComplete;
        }
        #endregion IMessageDefragmenter implementation
    }
}
