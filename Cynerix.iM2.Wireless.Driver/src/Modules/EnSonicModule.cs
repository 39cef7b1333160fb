/*
 * Defines the EnSonic module as a DIP module that reports its own product identifier and a fixed
 * internal resistance, and otherwise keeps base behaviour.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
	internal class EnSonicModule : DipModule, IEnSonicModule, IDipModule, IModule
	{
		public EnSonicModule(uint mac, WirelessDriver driver)
			: base(mac, driver)
		{
		}

        public override ProductIdentifier ProductId { get { return ProductIdentifier.EnSonicModule; } }

		public override double InternalResistance { get { return 374000.0; } }

	}
}
