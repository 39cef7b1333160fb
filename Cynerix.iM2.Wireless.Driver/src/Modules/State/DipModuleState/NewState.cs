using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Command;
using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState
{
    // It is important to know that a Cast module when it is connected to the battery
    // will reply to SetRunModeCommand(RunMode.Sleep) with a SetRunModeResponseCommand and status,
    // but if the Cast module is not connected to battery, only the status will be sent.
    // On this scenario, if the module is not accepted, the module will be on NewState and if the case is accepted,
    // the module will be on AcceptedState; On this scenario, as the responses are not sent, after a timeout the module
    // will go to DeprecatedState and then on the first spontaneous command received it will be converted and disposed.
    // The UnknownState will create the concrete module and dispose itself.
    internal sealed class NewState
        : BaseNewState, IDipModuleState
    {
        public NewState(Module module)
            : base(module)
        {
        }

        public override void OnStatusCommand()
        {
            _module.Driver.OnNewModule(_module);
        }

        public void Accept()
        {
            // The state is switched first so the request can be sent. If it fails, the module is
            // moved to the deprecated state and the exception is thrown again.
            _module.State = _module.StateFactory.CreateAcceptedState(_module);
            try
            {
                // the Cast module can have a hot device connected then the process will be send
                // and when the driver request the run mode standby will respond with a process command instead
                // of sending SetRunModeResponseCommand
                // The status run mode field has no "process" value, so only Normal (standby) skips the request.
                if (_module.CurrentRunMode != RunMode.Normal)
                {
                    _module.HandleRequest(new SetRunModeCommand(RunMode.Normal));
                }
            }
            catch
            {
                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
                throw;
            }
        }

        public void Reject()
        {
            // Moves the module to the rejected state. It goes back to the new state on its own
            // once RejectTimeout has passed.
            _module.State = _module.StateFactory.CreateRejectedState(_module);
        }

        public void SoftRestart()
        {
            throw new InvalidOperationException(string.Format("It is not possible to soft restart a module when it is in a {0}.", _module.State.GetType().Name));
        }
    }
}
