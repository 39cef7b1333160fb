/*
 * Defines the Grey module as a DIP module that reports its product identifier and a fixed internal
 * resistance. It passes a Grey-specific firmware update command factory to its base constructor.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    internal class GreyModule : DipModule, IGreyModule, IColorModule, IDipModule, IModule
	{
		public GreyModule(uint mac, WirelessDriver driver)
            : base(mac, driver, new GreyModuleFirmwareUpdateCommandFactory())
		{
		}

		public override double InternalResistance { get { return 374000.0; } }

		public override ProductIdentifier ProductId { get { return ProductIdentifier.GreyModule; } }

	}
}
