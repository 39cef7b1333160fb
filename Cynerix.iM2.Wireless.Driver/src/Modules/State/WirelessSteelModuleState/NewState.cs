using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Command.Obsolete;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.WirelessSteelModuleState
{
    internal sealed class NewState
        : BaseNewState, IWirelessSteelModuleState
    {
        public NewState(Module module) : base(module)
        {
        }

        public override void OnStatusCommand()
        {
            _module.Driver.OnNewModule(_module);
        }

        public void Accept()
        {
            // The state is switched before the request is sent, so HandleRequest runs under the
            // accepted state.
            _module.State = _module.StateFactory.CreateAcceptedState(_module);

            // It can happen that a WirelessModule is connected to battery and with a hot device,
            // so the module will sent instantly upon a connection the process command.
            // To force a run mode the SetRunModeObsoleteCommand is send instead of a normal SetRunModeCommand
            // the reason is that if a spontaneous command arrives between the SetRunModeCommand and the
            // SetRunModeeResponseCommand in theory it could try to convert the state with an unknown state
            // which will convert into the module and then close the module state (this one).
            // This SetRunModeObsoleteCommand will return a response faster and the probability that a spontaneous
            // command could arrive between the response is sent and the command is not implemented yet.
            if (_module.CurrentRunMode != RunMode.Normal)
            {
                _module.HandleRequest(new SetRunModeObsoleteCommand(RunMode.Normal));
            }
        }
    }
}
