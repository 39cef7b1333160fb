/*
 * Configuration steps for an M30 Modbus RTU module: validate the configuration, set the node
 * address, communication settings and mode, and read the network object's exception information as
 * text. Unlike the Ethernet contracts, it has no object preparation, IP address or MAC address
 * steps.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Utils;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using System.Runtime.ExceptionServices;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusRtu.M30
{
    internal interface IModbusRtuModule
    {
        void ValidateConfiguration(ModbusRtuConfiguration configuration);

        void ConfigureNodeAddress(ModbusRtuConfiguration configuration);

        void ConfigureCommunicationSettings(ModbusRtuConfiguration configuration);

        void ConfigureMode(ModbusRtuConfiguration configuration);
        string GetNetworkObjectExceptionInformation();
    }
}
