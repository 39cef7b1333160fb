/*
 * Groups the Anybus network module families behind one IModules object. It creates one PROFIBUS,
 * PROFINET IO, EtherNet/IP, Modbus TCP and Modbus RTU module on construction and exposes each
 * through a read-only property.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp;
using Cynerix.iM2.Hardware.Anybus.Modules.ModbusRtu.M30;
using Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp;
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus;
using Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo;

namespace Cynerix.iM2.Hardware.Anybus.Modules
{
    internal class Modules : IModules
    {
        /// <summary>
        /// Every module is built here, and the getter-only properties can't be reassigned, so each
        /// property returns the same module object for this instance's lifetime.
        /// </summary>
        public Modules()
        {
            Profibus = new global::Cynerix.iM2.Hardware.Anybus.Modules.Profibus.ProfibusModule();
            Profinet = new global::Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.ProfinetIoModule();
            EthernetIp = new global::Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.EthernetIpModule();
            ModbusTcp = new global::Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.ModbusTcpModule();
            ModbusRtu = new global::Cynerix.iM2.Hardware.Anybus.Modules.ModbusRtu.M30.ModbusRtuModule();
        }
        public IProfibusModule Profibus { get; }
        public IProfinetIoModule Profinet { get; }
        public IEthernetIpModule EthernetIp { get; }
        public IModbusTcpModule ModbusTcp { get; }
        public IModbusRtuModule ModbusRtu { get; }
    }
}
