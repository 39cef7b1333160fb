/*
 * Groups the two EthernetIP module variants, creating one M30 module and one M40 dual module in
 * the constructor and exposing each through a read-only property for the object's lifetime.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30;
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp
{
    internal class EthernetIpModule : IEthernetIpModule
    {
        public EthernetIpModule()
        {
            M30 = new global::Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.EthernetIpM30Module();
            M40 = new global::Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M40.DualEthernetIpModule();
        }

        public IEthernetIpM30Module M30 { get; }

        public IEthernetIpM40Module M40 { get; }
    }
}
