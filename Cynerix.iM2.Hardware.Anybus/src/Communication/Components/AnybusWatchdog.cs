/*
 * Watches one transaction with a one-shot 600 ms timer and escalates when it expires. While fewer
 * than two timeouts have been counted, each expiry bumps the count and calls Timeout on the
 * transaction. The next expiry calls CommunicationLost instead. Start resets the count, Restart
 * rearms the timer without resetting it, and Stop cancels a pending expiry.
 */
using System;
using System.Timers;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    internal class AnybusWatchdog : IAnybusWatchdog
    {
        private ITimeAwareTransaction _activeTransaction;

        private const byte MaxAmountOfTimeouts = 2;
        private const ushort ResendDelay = 600;

        private readonly Timer _timer;
        private byte _amountOfTimeouts;


        public AnybusWatchdog(ITimeAwareTransaction activeTransaction)
        {
            // set the transaction that has to be monitored
            _activeTransaction = activeTransaction;

            // With AutoReset false the timer raises Elapsed at most once per Start or Restart
            // call.
            _timer = new Timer(ResendDelay) { AutoReset = false };
            _timer.Elapsed += TimerElapsed;
        }

        /// <summary>
        /// Example: Start, expiry (count 1, Timeout), Restart, expiry (count 2, Timeout), Restart,
        /// expiry; 2 is not below 2, so CommunicationLost is called.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs args)
        {
            // if we haven't reached the max amount of timeouts
            if (_amountOfTimeouts < MaxAmountOfTimeouts)
            {
                _amountOfTimeouts++;

                // fire the #timeout event
                _activeTransaction.Timeout();
            }
            else
            {
                _activeTransaction.CommunicationLost();
            }
        }

        #region methods

        public void Start()
        {
            _amountOfTimeouts = 0;
            _timer.Start();
        }

        public void Restart()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            _timer.Elapsed -= TimerElapsed;
            _timer?.Dispose();
            _activeTransaction = null;
            AnybusLogger.Trace("{0} disposed.", GetType().Name);
        }

        #endregion

    }
}
