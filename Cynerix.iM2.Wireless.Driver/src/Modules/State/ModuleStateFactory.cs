/*
 * Base for the per-module state factories. Accepted, deprecated and new states must be supplied by
 * each factory; rejection is optional, and the firmware-update and unknown states are shared by
 * all modules.
 */
using Cynerix.iM2.Wireless.Common;
using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{
    // Creates all the possible states that can be created from a module.
    // Creation should be done only via ModuleStateFactory instance.
    internal abstract class ModuleStateFactory
    {
        public abstract BaseAcceptedState CreateAcceptedState(Module module);
        public abstract BaseDeprecatedState CreateDeprecatedState(Module module);
        public abstract BaseNewState CreateNewState(Module module);

        /// <summary>
        /// Throws NotImplementedException unless a derived factory overrides it, so only factories
        /// that override it support rejection.
        /// </summary>
        public virtual BaseRejectedState CreateRejectedState(Module module)
        {
            throw new NotImplementedException(string.Format("The {0} is not implemented by the {1}.", typeof(BaseRejectedState).Name, module.GetType().Name));
        }

        /// <summary>
        /// Every factory that does not override this returns the generic firmware-update state
        /// built on the given file stream.
        /// </summary>
        public virtual BaseFirmwareUpdateState CreateFirmwareUpdateState(Module module, System.IO.FileStream firmwareUpdateFile)
        {
            WirelessLogger.LogMessage(string.Format("Generic Module {0:X} -> FirmwareUpdateState", module.MAC));
            return new BaseFirmwareUpdateState(module, firmwareUpdateFile);
        }

        /// <summary>
        /// Not virtual, so every factory returns the same kind of UnknownState.
        /// </summary>
        public UnknownState CreateUnknownState(Module module)
        {
            return new UnknownState(module);
        }

        /// <summary>
        /// Does nothing when the module or its state is null.
        /// </summary>
        protected static void DisposePreviousModuleState(Module module)
        {
            if (module != null && module.State != null)
            {
                module.State.Dispose();
            }
        }
    }
}
