/*
 * Deprecated state for wireless steel modules. After the idle window it hands the module to an
 * UnknownState, so the next response identifies the concrete module again.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.WirelessSteelModuleState
{
    internal sealed class DeprecatedState
        : BaseDeprecatedState
    {
        public DeprecatedState(Module module) : base(module)
        {
        }

        /// <summary>
        /// Replaces the base behaviour, which would go to the factory's new state.
        /// </summary>
        protected override BaseState CreateNextState()
        {
            return _module.StateFactory.CreateUnknownState(_module);
        }
    }
}
