/*
 * Names module network types as ushort codes. The members are not in numeric order, so a new code
 * must be checked against all nine existing ones.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network
{
    /// <summary>
    /// Network types reported by the module.
    /// </summary>
    internal enum UniqueModuleIdentifier : ushort
    {
        Profibus = 5,
        DualModbusTcp = 147,
        ModbusRtuM30 = 69,
        ProfinetM30 = 132,
        EthernetIpM30 = 133,
        DualProfinetM30 = 150,
        DualEthernetIpM30 = 156,
        DualProfinetM40 = 137,
        DualEthernetIpM40 = 155
    }
}
