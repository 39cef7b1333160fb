/*
 * Enums for the protocol kinds, with 0 as Unknown, and for the module types with their numeric
 * codes.
 */
namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal enum ProtocolType
    {
        Unknown = 0x0,
        Profibus = 0x1,
        EthernetIp = 0x2,
        ModbusRtu = 0x3,
        ModbusTcp = 0x4,
        ProfinetIo = 0x5
    }

    internal enum ModuleType
    {
        M30 = 0x401,
        M40 = 0x403,
    }
}
