/*
 * Single shared entry point that logs an error and then notifies subscribers. Each shorter
 * overload fills in defaults and passes through to the overload that takes context text. That
 * overload has ErrorLogger write the log row and build the message, then raises the event with it.
 * Logging happens before the event, so a failing write means subscribers are never told.
 */
using Cynerix.MultilabGlobal.Service.General.Place;
using System;

namespace Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling
{
    public class ErrorDispatcher
    {
        private class Nested
        {
            /// <summary>
            /// The runtime creates this instance once, on the first access to Instance.
            /// </summary>
            internal static readonly ErrorDispatcher factory = new ErrorDispatcher();
        }

        public static ErrorDispatcher Instance { get { return Nested.factory; } }

        private ErrorLogger _logger = new ErrorLogger();

        public delegate void ErrorEventHandler(ErrorMesssage errorInformation);
        public event ErrorEventHandler DoErrorEventHandler;

        public void DispatchError(ErrorCode code, Places place, string context, int channelNumber)
        {
            ErrorMesssage error = _logger.LogError(code, place, context, channelNumber);
            // The event is null when nobody has subscribed, so this check skips the call.
            if (DoErrorEventHandler != null)
            {
                DoErrorEventHandler(error);
            }
        }

        public void DispatchError(ErrorCode code, Places place, System.Exception ex, int channelNumber = -1)
        {
            // Only the exception's message is kept as context, so the stack trace is not logged.
            DispatchError(code, place, ex.Message, channelNumber);
        }


        public void DispatchError(ErrorCode code, Places place, int channelNumber = -1)
        {
            DispatchError(code, place, string.Empty, channelNumber);
        }

        public void DispatchError(ErrorCode code, int channelNumber = -1)
        {
            // The place becomes Undefined and the context empty. The channel defaults to -1 when
            // not given.
            DispatchError(code, Places.Undefined, string.Empty, channelNumber);
        }
    }
}
