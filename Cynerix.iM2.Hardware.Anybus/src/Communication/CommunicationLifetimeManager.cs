/*
 * Owns the link to the Anybus module on one port. It builds a state machine and a started
 * communication manager and publishes both through the shared provider, where other code reads
 * them. The state machine is always assigned before the manager that uses it is created.
 * RebootCommunication tears both down and reconnects with a fresh state machine, retrying a
 * limited number of times. Dispose releases whatever the provider holds at that moment.
 */
using System;
using System.Threading;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.StateMachine;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal class CommunicationLifetimeManager : ICommunicationLifetimeManager
    {
        /// <summary>
        /// Only passed on to analytics after a successful reboot; the reconnect steps are the same
        /// for every value.
        /// </summary>
        internal enum RebootReason
        {
            CommunicationLost,
            CommunicationSynchronisationLost,
            ExceptionState
        }

        private bool _disposing;

        private bool _disposed;
        private readonly string _port;
        private byte _retryCounter;
        /// <summary>
        /// Defaults to the shared provider singleton and a new factory; internal code can replace
        /// either before any method runs.
        /// </summary>
        internal IAssignableProvider Provider { private get; set; } = AnybusProvider.Instance;
        internal ICommunicationFactory CommunicationFactory { private get; set; } = new CommunicationFactory();

        public CommunicationLifetimeManager(string port)
        {
            _port = port;
        }

        public bool IsDisposed
        {
            get { return _disposing || _disposed; }
        }

        public void StartCommunication()
        {
            var stateMachine = CommunicationFactory.CreateStateMachine();
            Provider.AssignStateMachine(stateMachine);

            // If starting the manager throws, it has already been disposed and the exception
            // reaches the caller, while the new state machine stays assigned to the provider.
            var communicationManager = CreateCommunicationManager(stateMachine);
            Provider.AssignCommunicationManager(communicationManager);
        }

        public void RebootCommunication(RebootReason reason)
        {
            AnybusLogger.Info("Rebooting communication with Anybus module...");

            _retryCounter = 0;

            Provider.CommunicationManager.Dispose();
            Provider.StateMachine.Dispose();

            // Pause before the first attempt. With five attempts and a 10 second wait after each
            // of the first four failures, the call can block for about 2 + 40 = 42 seconds plus
            // connect time.
            Thread.Sleep(2000);

            var stateMachine = CommunicationFactory.CreateStateMachine();
            Provider.AssignStateMachine(stateMachine);
            while (_retryCounter < 5)
            {
                var newCommunicationManager = TryConnect(stateMachine);
                if (newCommunicationManager != null)
                {
                    AnybusLogger.Info("Reconnected successfully.");

                    AnybusAnalytics.CommunicationReboot(reason);

                    Provider.AssignCommunicationManager(newCommunicationManager);

                    return;
                }
                _retryCounter++;
                if (_retryCounter < 5)
                {
                    AnybusLogger.Info("Reconnecting failed. Trying again in 10 seconds.");
                    Thread.Sleep(10000);
                }
                else
                {
                    AnybusLogger.Info("Reconnecting failed.");
                }
            }
            // After five failures the new state machine is disposed and the timeout is only
            // logged; the method returns normally and the provider's manager is still the one
            // disposed at the start.
            Provider.StateMachine.Dispose();
            AnybusLogger.Exception(new TimeoutException(), "The communication with the anybus module has been cancelled.");
        }

        /// <summary>
        /// Returns null instead of throwing, so the retry loop can count failures;
        /// CreateCommunicationManager has already disposed a manager that failed to start.
        /// </summary>
        private ICommunicationManager TryConnect(IAnybusStateMachine stateMachine)
        {
            var cManager = (ICommunicationManager)null;
            try
            {
                AnybusLogger.Info("Trying to reconnect ...");
                cManager = CreateCommunicationManager(stateMachine);
            }
            catch
            {
                cManager?.Dispose();
                cManager = null;
            }
            return cManager;
        }

        private ICommunicationManager CreateCommunicationManager(IAnybusStateMachine stateMachine)
        {
            var communicationManager = CommunicationFactory.CreateCommunicationManager(_port, stateMachine);
            try
            {
                communicationManager.StartCommunication();
            }
            catch
            {
                communicationManager.Dispose();
                throw;
            }

            return communicationManager;
        }

        /// <summary>
        /// Releases the provider's current manager and state machine, which after a reboot are the
        /// replacements; _disposing makes a nested call return early.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;

            Provider.CommunicationManager.Dispose();
            Provider.StateMachine.Dispose();

            AnybusLogger.Trace("{0} disposed.", GetType().Name);

            _disposed = true;
            _disposing = false;
        }
    }
}
