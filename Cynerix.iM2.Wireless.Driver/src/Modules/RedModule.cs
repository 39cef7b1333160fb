/*
 * Red variant of DipModule that keeps all inherited behaviour and only reports
 * ProductIdentifier.RedModule and an internal resistance of 374e3, the same value the Orange and
 * Superheat LT modules return.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    internal class RedModule : DipModule, IRedModule
    {
        public RedModule(uint mac, WirelessDriver driver) : base(mac, driver) { }

        public override double InternalResistance
        {
            get { return 374e3; }
        }

        public override ProductIdentifier ProductId
        {
            get { return ProductIdentifier.RedModule; }
        }
    }
}
