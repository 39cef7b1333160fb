/*
 * Factory for wireless steel module states. It logs a fixed module name with the hexadecimal MAC
 * before returning accepted, deprecated or new states. Rejection is unsupported, and
 * firmware-update and unknown states come from the base factory.
 */
using Cynerix.iM2.Wireless.Common;
using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.WirelessSteelModuleState
{
    // All the possible states of a WirelessSteelModule.
    internal sealed class WirelessSteelModuleStateFactory
        : ModuleStateFactory
    {
        public override BaseAcceptedState CreateAcceptedState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("WirelessSteelModule {0:X} -> AcceptedState", module.MAC));
            return new AcceptedState(module);
        }

        public override BaseDeprecatedState CreateDeprecatedState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("WirelessSteelModule {0:X} -> DeprecatedState", module.MAC));
            return new DeprecatedState(module);
        }

        public override BaseNewState CreateNewState(Module module)
        {
            WirelessLogger.LogMessage(string.Format("WirelessSteelModule {0:X} -> NewState", module.MAC));
            return new NewState(module);
        }

        /// <summary>
        /// Throws NotImplementedException with its own message, so requesting a rejected state for
        /// this module always fails.
        /// </summary>
        public override BaseRejectedState CreateRejectedState(Module module)
        {
            throw new NotImplementedException("This state is not supported for a WirelessSteelModule");
        }
    }
}
