/*
 * Communication channel kinds with Unknown at 0. Paired interfaces take separate numbers each,
 * such as Profibus1 at 2 and Profibus2 at 6, or MaOut1 and MaOut2.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum CommunicationType
    {
        Unknown = 0,
        Serial = 1,
        Profibus1 = 2,
        ModbusRtu1 = 3,
        Ethernet = 4,
        EthernetIp = 5,
        Profibus2 = 6,
        ModbusTcp = 7,
        MaOut1 = 8,
        MaOut2 = 9,
        ModbusRtu2 = 10,
        Profinet1 = 11,
        Profinet2 = 12,
        BCD1 = 13,
        BCD2 = 14,
        MaIn1 = 15,
        DigitalIn = 16,
        ProfinetLN = 17,
        PulseCounterLance = 18
    }
}
