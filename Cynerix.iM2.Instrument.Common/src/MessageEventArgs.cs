/*
 * Event data for a text message and its sender; a default instance has a null sender and an empty
 * message.
 */
using System;
namespace Cynerix.iM2.Instrument.Common
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs() : this(null, string.Empty)
        {
        }

        public MessageEventArgs( object sender, string message )
        {
            Sender = sender;
            Message = message;
        }

        public string Message { get; set; }

        public object Sender { get; set; }
    }
}
