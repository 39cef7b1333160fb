/*
 * Pairs a command with an initially unsignaled AutoResetEvent and a settable Exception, so a
 * completion signal and any failure can be passed between threads.
 */
using System;
using System.Threading;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;

namespace Cynerix.iM2.Wireless.Driver
{
    internal class Request
    {
        public WirelessCommand Command { get; private set; }

        public AutoResetEvent WaitHandle { get; private set; }

        public Exception Exception { get; set; }

        public Request(WirelessCommand command)
        {
            Command = command;
            WaitHandle = new AutoResetEvent(false);
        }
    }
}
