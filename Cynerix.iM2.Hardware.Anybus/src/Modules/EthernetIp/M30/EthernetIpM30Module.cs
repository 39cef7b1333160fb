/*
 * Holds one single-port and one dual-port M30 EtherNet/IP module, both created in the constructor
 * and exposed through read-only properties.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Dual;
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Single;
using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30
{
    internal class EthernetIpM30Module : IEthernetIpM30Module
    {
        public EthernetIpM30Module()
        {
            Single = new SingleEthernetIpModule();
            Dual = new DualEthernetIpModule();
        }

        public ISingleEthernetIpModule Single { get; }
        public IDualEthernetIpModule Dual { get; }
    }
}
