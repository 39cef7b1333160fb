using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{
    // A derived state can be converted into this state depends on the second
    // byte of spontaneous command received.
    // I.e. In the base deprecated state when a spontaneous command is received
    // and the response has status current in the second byte it will convert to New
    // state for the WirelessSteelModule and to Deprecated for the DipModule
    // - Status: Use it to handle new modules
    // - Temperature: Device connected
    // - Message: Device disconnected
    // - Error: Sensor error
    // - ResetIndicator: The module did a soft reset.
    // - Process: Process or idle (DipModule does not support it)
    internal abstract class BaseNewState
        : BaseState
    {
        public BaseNewState(Module module)
            : base(module, ModuleState.New)
        {
        }

        /// <summary>
        /// Only a status command updates the module's details and raises OnStatusCommand. Every
        /// other response is ignored in this state.
        /// </summary>
        public override void HandleResponse(Response response)
        {
            SpontaneousCommand spontaneousCommand = SpontaneousCommand.GetSpontaneousCommand((SpontaneousCommandCode)response.CommandCode);
            if (spontaneousCommand != null)
            {
                if (spontaneousCommand is StatusCommand)
                {
                    spontaneousCommand.ReceivedData = response.Data;
                    Status status = ((StatusCommand)spontaneousCommand).Parse();
                    _module.FirmwareAppVersion = status.FirmwareAppVersion;
                    _module.BootloaderAppVersion = status.BootloaderAppVersion;
                    _module.RequestedPlace = status.RequestedPlace;
                    _module.BatteryCharge = status.BatteryCharge;
                    _module.CurrentRunMode = status.RunMode;
                    OnStatusCommand();
                    return;
                }
            }
        }

        public abstract void OnStatusCommand();
    }
}
