/*
 * Factory for dip module states. Each method logs the module's type name and hexadecimal MAC and
 * then returns a fresh state. Assigning that state to the module is left to the caller.
 */
using Cynerix.iM2.Wireless.Common;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState
{
    // All the possible states of a DipModule.
    // Differences to the base ModuleStateFactory are the states accepted & deprecated and the
    // support of the rejected state.
    internal sealed class DipModuleStateFactory
        :ModuleStateFactory
    {
        /// <summary>
        /// The new state's constructor already sets the module's ModuleState to Accepted.
        /// </summary>
        public override BaseAcceptedState CreateAcceptedState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("{0} {1:X} -> AcceptedState", module.GetType().Name, module.MAC));
            return new AcceptedState(module);
        }

        public override BaseDeprecatedState CreateDeprecatedState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("{0} {1:X} -> DeprecatedState", module.GetType().Name, module.MAC));
            return new DeprecatedState(module);
        }

        public override BaseNewState CreateNewState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("{0} {1:X} -> NewState", module.GetType().Name, module.MAC));
            return new NewState(module);
        }

        /// <summary>
        /// Overrides the base, which throws NotImplementedException, so dip modules can enter the
        /// rejected state.
        /// </summary>
        public override BaseRejectedState CreateRejectedState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("{0} {1:X} -> RejectedState", module.GetType().Name, module.MAC));
            return new RejectedState(module);
        }
    }
}
