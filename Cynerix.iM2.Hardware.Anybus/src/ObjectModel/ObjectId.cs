/*
 * Gives each object a byte id. The module objects used elsewhere here sit between 1 and 12, and
 * the host application objects between 248 and 254.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <summary>
    /// Ids of the module and host application objects.
    /// </summary>
    internal enum ObjectId : byte
    {
        AnybusObject = 1,
        DiagnosticObject = 2,
        NetworkObject = 3,
        NetworkConfigurationObject = 4,
        NetworkProfibus = 11,
        NetworkEthernet = 12,
        NetworkProfiNetIo = 14,
        ProfiNetIo = 246,
        EthernetIpObject = 248,
        EthernetObject = 249,
        ModbusObject = 250,
        ProfibusObject = 253,
        ApplicationDataObject = 254,
        ApplicationObject = 255
    }
}
