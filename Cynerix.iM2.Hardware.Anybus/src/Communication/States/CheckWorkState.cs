/*
 * Picks the next communication step: if a host command is queued, the manager switches to
 * HostRequestsDataState with that command, otherwise to HeartbeartState with no argument.
 */
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    class CheckWorkState : ICommunicationState
    {
        private readonly IOperatableCommunicationManager _manager;

        public CheckWorkState(IOperatableCommunicationManager manager)
        {
            _manager = manager;
        }

        public void DoWork()
        {
            Protocol.IHostCommand command;
            // Only one command is taken per call, and any others stay in the queue.
            if (_manager.Commands.TryDequeue(out command))
            {
                _manager.ChangeState<HostRequestsDataState>(command);
            }
            else
            {
                _manager.ChangeState<HeartbeartState>(null);
            }
        }

        public void Dispose()
        {
            AnybusLogger.Trace("{0} disposed.", GetType().Name);
        }
    }
}
