/*
 * EtherNet/IP module access, split into the M30 and M40 hardware variants.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30;
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp
{
    internal interface IEthernetIpModule
    {
        IEthernetIpM30Module M30 { get; }
        IEthernetIpM40Module M40 { get; }
    }
}
