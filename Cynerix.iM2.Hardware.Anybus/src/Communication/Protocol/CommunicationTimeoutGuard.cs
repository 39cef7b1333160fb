using System;
using System.Timers;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Limits the time for the execution of commands.
    /// </summary>
    internal class CommunicationTimeoutGuard : IDisposable
    {
        #region Constants

        /// <summary>
        /// Timeout threshold in milliseconds.
        /// </summary>
        public const ushort TimeoutThreshold = 10000;
        #endregion Constants

        #region Properties

        /// <summary>
        /// Gets or sets the provider of the AnybusModuleDriver.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        #endregion Properties

        #region Attributes

        /// <summary>
        /// Timer used to timeout the respected command.
        /// </summary>
        private readonly Timer _timer;
        #endregion Attributes

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="CommunicationTimeoutGuard"/> class.
        /// </summary>
        public CommunicationTimeoutGuard()
        {
            // The interval is in milliseconds, so the guard fires once after 10 seconds unless it
            // is disposed first.
            _timer = new Timer(TimeoutThreshold);
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
        }

        #endregion Construction

        #region Events implementation

        /// <summary>
        /// Called when the threshold of the timer elapses.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // To make sure this doesn't fire twice.
            _timer.Elapsed -= _timer_Elapsed;

            // System.Timers.Timer has AutoReset on by default; this stop and the unhook keep the
            // reboot from firing more than once.
            _timer.Stop();

            AnybusLogger.Warning("A communication timeout has occured. The communication will be reset.");
            // This runs on a thread-pool thread, at the same time as the blocked command.
            Provider.LifetimeManager.RebootCommunication(CommunicationLifetimeManager.RebootReason.CommunicationSynchronisationLost);
        }

        #endregion Events implementation

        #region IDisposable implementation

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Disposing stops the timer; an Elapsed callback already running can still finish.
            _timer.Dispose();
        }

        #endregion IDisposable implementation
    }
}
