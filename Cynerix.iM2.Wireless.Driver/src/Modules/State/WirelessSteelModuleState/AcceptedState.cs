using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Command.Obsolete;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.WirelessSteelModuleState
{
    // This state is done when the user has accepted the module.
    // Accepted means that the RunMode sent by the module is Run and
    // the user has decided accept the module.
    // On this state the module should send temperature spontaneous command
    // and the devicce is connected or message spontaneous command informing that the
    // device is disconnected.
    internal sealed class AcceptedState
        :BaseAcceptedState
    {
        public AcceptedState(Module module) : base(module)
        {
            ParseSampleCommand = false;
        }

        /// <summary>
        /// A fixed 1000 ms with no radio traffic means the module is lost.
        /// </summary>
        public override double TimeConnectionLost
        {
            get { return 1000; }
        }

        public override int RequestTimeout
        {
            get { return 2000; }
        }
    }
}
