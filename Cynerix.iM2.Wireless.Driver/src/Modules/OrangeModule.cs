/*
 * Orange variant of DipModule that keeps all inherited behaviour and only reports
 * ProductIdentifier.OrangeModule and an internal resistance of 374e3, the same value the Red and
 * Superheat LT modules return.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    internal class OrangeModule : DipModule, IOrangeModule
    {
        public OrangeModule(uint mac, WirelessDriver driver) : base(mac, driver) { }

        public override double InternalResistance
        {
            get { return 374e3; }
        }

        public override ProductIdentifier ProductId
        {
            get { return ProductIdentifier.OrangeModule; }
        }
    }
}
