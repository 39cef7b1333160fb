/*
 * Instance numbers 1 to 4 of the Modbus RTU network configuration objects.
 */
namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusRtu.M30
{
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        NodeAddress = 0x1,
        CommunicationSettings = 0x2,
        Mode = 0x3,
        Timeout = 0x4
    }
}
