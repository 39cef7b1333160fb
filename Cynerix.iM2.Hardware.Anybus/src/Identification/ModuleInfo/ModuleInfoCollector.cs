/*
 * Uses the network identifier to pick which module-specific request to make, then wraps the
 * result. Two-port modules report both port MAC addresses and the single-port EtherNet/IP M30
 * reports one. All other identifiers get an empty info object, so the result is never null.
 * Provider defaults to the shared Anybus provider and can be replaced inside the assembly.
 */
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo
{
  internal class ModuleInfoCollector : IModuleInfoCollector
  {
    internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

    public IModuleInfo RetrieveModuleInfo(UniqueModuleIdentifier moduleId)
    {
      switch (moduleId)
      {
        case UniqueModuleIdentifier.DualProfinetM40:
          // Each port's MAC address is a separate request, with port 1 fetched first.
          byte[] macProfinetPort1 = Provider.Modules.Profinet.M40.GetMacAddressPort1();
          byte[] macProfinetPort2 = Provider.Modules.Profinet.M40.GetMacAddressPort2();
          return new DualEthernetPortModuleInfo(macProfinetPort1, macProfinetPort2);
        case UniqueModuleIdentifier.EthernetIpM30:
          return new SingleEthernetPortModuleInfo(Provider.Modules.EthernetIp.M30.Single.GetMacAddress());
        case UniqueModuleIdentifier.DualEthernetIpM30:
          // The two-port M30 module is reached through a Dual sub-object, while the M40 modules
          // are reached directly.
          byte[] macEthernetIpPort1 = Provider.Modules.EthernetIp.M30.Dual.GetMacAddressPort1();
          byte[] macEthernetIpPort2 = Provider.Modules.EthernetIp.M30.Dual.GetMacAddressPort2();
          return new DualEthernetPortModuleInfo(macEthernetIpPort1, macEthernetIpPort2);
        case UniqueModuleIdentifier.DualEthernetIpM40:
          byte[] macEthernetPort1 = Provider.Modules.EthernetIp.M40.GetMacAddressPort1();
          byte[] macEthernetPort2 = Provider.Modules.EthernetIp.M40.GetMacAddressPort2();
          return new DualEthernetPortModuleInfo(macEthernetPort1, macEthernetPort2);
        case UniqueModuleIdentifier.DualModbusTcp:
          byte[] modbusTcpMacPort1 = Provider.Modules.ModbusTcp.M40.GetMacAddressPort1();
          byte[] modbusTcpMacPort2 = Provider.Modules.ModbusTcp.M40.GetMacAddressPort2();
          return new DualEthernetPortModuleInfo(modbusTcpMacPort1, modbusTcpMacPort2);
        // This case covers Profibus, Modbus RTU, both Profinet M30 variants and any unrecognised
        // identifier. They yield info whose GetInfo returns an empty string.
        default:
          return new NoAdditionalModuleInfo();
      }
    }
  }
}
