/*
 * Modbus TCP module access, which offers only an M40 variant.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30;
using Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp
{
    internal interface IModbusTcpModule
    {
        IModbusTcpM40Module M40 { get; }
    }
}
