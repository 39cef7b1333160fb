/*
 * Holds the MAC addresses of both ports of a two-port Ethernet module and prints them as
 * hyphen-separated hex, for example {0x0A, 0xFF} as 0A-FF.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo
{
  internal struct DualEthernetPortModuleInfo : IModuleInfo
  {
    public DualEthernetPortModuleInfo(byte[] macAddressPort1, byte[] macAddressPort2)
    {
      MacAddressPort1 = macAddressPort1;
      MacAddressPort2 = macAddressPort2;
    }

    public byte[] MacAddressPort1 { get; }
    public byte[] MacAddressPort2 { get; }
    public string GetInfo() { return $"MAC port 1: {BitConverter.ToString(MacAddressPort1)}, MAC port 2: {BitConverter.ToString(MacAddressPort2)}"; }
  }
}
