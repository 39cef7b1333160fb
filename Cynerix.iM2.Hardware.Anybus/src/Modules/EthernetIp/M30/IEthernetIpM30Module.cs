/*
 * M30 EtherNet/IP access, split into single-port and dual-port variants, each with its own
 * configuration contract.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Dual;
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Single;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30
{
    internal interface IEthernetIpM30Module
    {
        ISingleEthernetIpModule Single { get; }
        IDualEthernetIpModule Dual { get; }
    }
}
