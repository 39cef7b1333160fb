/*
 * Represents a module that reports the WirelessSteelModule product identifier and passes a
 * wireless-steel state factory and firmware-update command factory to CommandQueueingModule. Its
 * only added operation is Accept, which forwards to the current state.
 */
using Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate;
using Cynerix.iM2.Wireless.Driver.Modules.State.WirelessSteelModuleState;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    internal class WirelessSteelModule : CommandQueueingModule, IWirelessSteelModule
    {
        #region Construction

        public WirelessSteelModule(uint mac, WirelessDriver driver)
            : base(mac, driver, new WirelessSteelModuleStateFactory(), new WirelessSteelFirmwareUpdateCommandFactory())
        {
        }

        #endregion Construction

        #region IWirelessSteelModule implementation

        /// <summary>
        /// Accept does nothing, and reports nothing, when the current state does not implement
        /// IWirelessSteelModuleState. A null State is handled the same way, since the as cast
        /// yields null.
        /// </summary>
        public void Accept()
        {
            var state = State as IWirelessSteelModuleState;
            if (state != null)
            {
                state.Accept();
            }
        }

        #endregion IWirelessSteelModule implementation

        #region Module overrides

        public override ProductIdentifier ProductId
        {
            get
            {
                return ProductIdentifier.WirelessSteelModule;
            }
        }

        #endregion Module overrides
    }
}
