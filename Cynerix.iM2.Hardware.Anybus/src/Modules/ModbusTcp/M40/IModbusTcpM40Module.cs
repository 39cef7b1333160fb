/*
 * Configuration steps for an M40 Modbus TCP module: validate, prepare objects, set the IP address,
 * subnet mask and DHCP, and read both ports' MAC addresses and the network exception text. Unlike
 * the EtherNet/IP contracts, there are no consuming or producing instance numbers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;
using System.Runtime.ExceptionServices;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40
{
    internal interface IModbusTcpM40Module
    {
        void ValidateConfiguration(ModbusTcpConfiguration configuration);

        void PrepareObjects();

        void ConfigureIpAddress(ModbusTcpConfiguration configuration);

        void ConfigureSubnetMask(ModbusTcpConfiguration configuration);

        void ConfigureDhcp(ModbusTcpConfiguration configuration);
        byte[] GetMacAddressPort1();
        byte[] GetMacAddressPort2();
        string GetNetworkObjectExceptionInformation();
    }
}
