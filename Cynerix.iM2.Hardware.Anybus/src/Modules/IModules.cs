/*
 * Entry point to the per-protocol module contracts, with one property each for Profibus, Profinet
 * IO, EtherNet/IP, Modbus TCP and Modbus RTU; some of these branch further by hardware variant.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus;
using Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo;
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp;
using Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp;
using Cynerix.iM2.Hardware.Anybus.Modules.ModbusRtu.M30;

namespace Cynerix.iM2.Hardware.Anybus.Modules
{
    internal interface IModules
    {
        IProfibusModule Profibus { get; }

        IProfinetIoModule Profinet { get; }

        IEthernetIpModule EthernetIp { get; }

        IModbusTcpModule ModbusTcp { get; }

        IModbusRtuModule ModbusRtu { get; }
    }
}
