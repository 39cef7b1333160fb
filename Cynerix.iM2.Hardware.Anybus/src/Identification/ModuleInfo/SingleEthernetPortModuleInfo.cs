/*
 * Holds the MAC address of a single-port Ethernet module and prints it as hyphen-separated hex
 * bytes.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo
{
  internal struct SingleEthernetPortModuleInfo : IModuleInfo
  {
    public SingleEthernetPortModuleInfo(byte[] macAddress)
    {
      MacAddress = macAddress;
    }
    public byte[] MacAddress { get; }
    public string GetInfo() { return $"MAC: {BitConverter.ToString(MacAddress)}"; }
  }
}
