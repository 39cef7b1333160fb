/*
 * Creates cast module states: each change calls DisposePreviousModuleState on the module, logs the
 * transition with its MAC, then returns a new state bound to that module. The factory never
 * assigns module.State itself, so callers must store the returned state.
 */
using Cynerix.iM2.Wireless.Common;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.CastModuleState
{
    internal sealed class CastModuleStateFactory : ModuleStateFactory
    {
        public override BaseAcceptedState CreateAcceptedState(Module module)
        {
            DisposePreviousModuleState(module);

            // {0:X} writes the MAC in uppercase hex, so a MAC of 255 appears as FF.
            WirelessLogger.LogMessage(string.Format("CastModule {0:X} -> AcceptedState", module.MAC));

            return new AcceptedState(module);
        }

        public override BaseDeprecatedState CreateDeprecatedState(Module module)
        {
            DisposePreviousModuleState(module);

            WirelessLogger.LogMessage(string.Format("CastModule {0:X} -> DeprecatedState", module.MAC));

            return new DeprecatedState(module);
        }

        public override BaseNewState CreateNewState(Module module)
        {
            DisposePreviousModuleState(module);

            WirelessLogger.LogMessage(string.Format("CastModule {0:X} -> NewState", module.MAC));

            return new NewState(module);
        }
    }
}
