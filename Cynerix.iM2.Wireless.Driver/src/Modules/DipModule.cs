/*
 * Abstract base for modules driven through IDipModuleState. It starts with default
 * DipModuleParameters and sends Accept, Reject and SoftRestart to whatever state object it
 * currently holds. The `as` casts yield null, and the calls then throw, if that state does not
 * implement IDipModuleState.
 */
using System;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Common.Parameters;
using Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate;
using Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    abstract class DipModule : CommandQueueingModule, IDipModule
    {
        public abstract double InternalResistance { get; }

        public DipModuleParameters Parameters { get; private set; }

        public DipModule(UInt32 mac, WirelessDriver driver)
            : this(mac, driver, new NextGenerationFirmwareUpdateCommandFactory())
        {
        }

        public DipModule(UInt32 mac, WirelessDriver driver, IFirmwareUpdateCommandFactory updateFactory)
            : base(mac, driver, new DipModuleStateFactory(), updateFactory)
        {
            Parameters = new DipModuleParameters(1, 5000, 2000);
        }

        public void Accept(DipModuleParameters parameters)
        {
            // Parameters is set before the state's Accept runs, so the state already sees the new
            // values.
            Parameters = parameters;
            (State as IDipModuleState).Accept();
        }

        public void Reject()
        {
            (State as IDipModuleState).Reject();
        }

        public void SoftRestart()
        {
            (State as IDipModuleState).SoftRestart();
        }
    }
}
