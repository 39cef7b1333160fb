/*
 * Waits 1.5 seconds, then hands the manager over to CheckWorkState.
 */
using System.Threading;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    class InitiateState : ICommunicationState
    {
        private readonly IOperatableCommunicationManager _manager;

        public InitiateState(IOperatableCommunicationManager manager)
        {
            _manager = manager;
        }

        public void DoWork()
        {
            // Blocks the calling thread for the whole delay before any state change happens.
            Thread.Sleep(1500);
            // CheckWorkState reads the command queue itself, so no argument is passed.
            _manager.ChangeState<CheckWorkState>(null);
        }

        public void Dispose()
        {
            AnybusLogger.Trace("{0} disposed.", GetType().Name);
        }
    }
}
