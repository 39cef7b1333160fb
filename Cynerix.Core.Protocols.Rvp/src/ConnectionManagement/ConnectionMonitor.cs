/*
 * Tracks whether the physical link is up and passes only real state changes on to the physical
 * status handler, logging each one. IsConnected starts false, and the two Notify methods flip it,
 * so a repeated notice of the same state reaches the handler just once.
 */
using System;
using System.Diagnostics;

namespace Cynerix.Core.Protocols.Rvp.ConnectionManagement
{
    internal class ConnectionMonitor : IConnectionMonitor, IOperatableConnectionStatusHandler
    {
        private readonly IPhysicalConnectionStatusHandler _dataHandler;
        private readonly IRvpLogger _logger;
        private IDisposable _connectionLostAdapter;

        public ConnectionMonitor(IPhysicalConnectionStatusHandler dataHandler, IRvpLogger logger)
        {
            _dataHandler = dataHandler;
            _logger = logger;
        }

        public bool IsConnected { get; private set; }

        public void Subscribe(IPhysicalRvp physical)
        {
            ManageSubscription(physical, true);
        }

        public void Unsubscribe(IPhysicalRvp physical)
        {
            ManageSubscription(physical, false);
        }

        private void ManageSubscription(IPhysicalRvp physical, bool subscribe)
        {
        }

        public void NotifyConnectionLost()
        {
            // A repeated lost notice is ignored, so HandleConnectionLost runs only on a
            // true-to-false change. The flag is cleared before the handler is called.
            if (IsConnected)
            {
                IsConnected = false;
                _logger.LogData(TraceEventType.Verbose, "physical connection lost.");

                _dataHandler.HandleConnectionLost();
            }
        }

        public void NotifyConnectionEstablished()
        {
            // This mirrors NotifyConnectionLost: HandleConnectionEstablished runs only on a
            // false-to-true change.
            if (!IsConnected)
            {
                IsConnected = true;
                _logger.LogData(TraceEventType.Verbose, "physical connection established.");

                _dataHandler.HandleConnectionEstablished();
            }
        }
    }
}
