/*
 * Owns one communication session on a named port and rebuilds it on request. StartCommunication
 * gets a fresh state machine from the factory, builds a communication manager bound to the port
 * and that machine, starts the manager, and only then hands it to the state machine.
 * RebootCommunication tears down the current manager, starts a new session the same way and raises
 * CommunicationRestarted with the reason. Dispose only tears down the current manager.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.States;
using Cynerix.iM2.Hardware.Anybus.Components.DataHelperClasses;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal class CommunicationLifetimeManager : ICommunicationLifetimeManager
    {
        #region members

        private readonly ICommunicationFactory _communicationFactory;
        /// <summary>
        /// Holds the manager of the running session; it is null before the first start and after
        /// cleanup.
        /// </summary>
        private ICommunicationAccess _communicationAccess;
        private readonly string _comPort;

        #endregion members

        public CommunicationLifetimeManager(ICommunicationFactory communicationFactory, string port)
        {
            _communicationFactory = communicationFactory;
            _comPort = port;
        }

        #region ICommunicationLifetimeManager implementation

        public void Dispose()
        {
            CleanUpCurrentCommunicationAccess();
        }

        public void StartCommunication()
        {
            var stateMachine = _communicationFactory.CreateStateMachine();
            _communicationAccess = _communicationFactory.CreateCommunicationManager(_comPort, stateMachine);

            // The manager is started before the state machine receives it, so the machine is
            // initialized against a session that is already running.
            _communicationAccess.StartCommunication();

            stateMachine.InitializeCommunication(_communicationAccess);
        }

        /// <summary>
        /// Cleanup runs first, so the old manager is disposed before a new one is built for the
        /// same port. The event fires only after StartCommunication returns, so an exception during
        /// the restart means no event is raised.
        /// </summary>
        public void RebootCommunication(RebootReason reason)
        {
            // restart the communication
            CleanUpCurrentCommunicationAccess();

            // start new communication
            StartCommunication();

            // Fire the communication restarted event
            CommunicationRestarted?.Invoke(this, new CustomEventArgs<RebootReason>(reason));
        }

        #region Event

        /// <summary>
        /// The event to inform the consumer that the communication has been restarted
        /// </summary>
        public event EventHandler<CustomEventArgs<RebootReason>> CommunicationRestarted;

        #region nested types

        public enum RebootReason
        {
            Unknown,
            ToggleBit
        }

        #endregion nested types

        #endregion Event

        #endregion ICommunicationLifetimeManager implementation

        #region private methods

        /// <summary>
        /// Method <c>CleanUpCurrentCommunicationAccess</c>
        /// Handles the correct dispose of the used communication accesses
        /// </summary>
        private void CleanUpCurrentCommunicationAccess()
        {
            _communicationAccess?.Dispose();
            // Clearing the field, together with the null-conditional call above, turns a second
            // cleanup into a no-op, for example Dispose after a reboot.
            _communicationAccess = null;
        }

        #endregion
    }
}
