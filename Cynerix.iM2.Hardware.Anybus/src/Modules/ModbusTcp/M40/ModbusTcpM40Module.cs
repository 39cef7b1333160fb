/*
 * Validates and applies a Modbus TCP configuration for the M40 module, and reads its identity and
 * error data. ValidateConfiguration rejects buffer sizes above fixed limits with an
 * AnybusSetupException. The IP address, subnet mask and DHCP methods each add a network
 * configuration instance, write the value through the configurator and throw with the module's
 * reported value on failure. PrepareObjects hooks Ethernet instance 1 so that status changes are
 * logged. The MAC address methods send an attribute request and return the raw response bytes, and
 * the exception method turns the module's reason code into text.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural.Configurators;
using Cynerix.iM2.Hardware.Anybus.Utils;
using System.Text;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40
{
    internal class ModbusTcpM40Module : IModbusTcpM40Module
    {
        /// <summary>
        /// The module identifier of the <i>BWU3750: Anybus M40 Modbus TCP module</i>
        /// </summary>
        public const UniqueModuleIdentifier Identifier = UniqueModuleIdentifier.DualModbusTcp;

        /// <summary>
        /// Provider and configurator default to the shared provider and a new configurator. The
        /// internal setters let code in the same assembly swap them before the configure methods
        /// run.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        internal IConfigurator NetworkConfigurationInstanceConfigurator { private get; set; } = new NetworkConfigurationInstanceConfigurator();

        public void ValidateConfiguration(ModbusTcpConfiguration configuration)
        {
            // Both limits are 1536, so a size of 1537 in either direction throws. The input check
            // runs first, so only the input error is reported when both sizes are too large.
            ushort maximumInputBufferSize = 1536;
            ushort maximumOutputBufferSize = 1536;

            if (configuration.InputBufferSize > maximumInputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The MODBUS TCP configuration is not valid.");
                stringBuilder.AppendLine($"The maximum input buffer size is {maximumInputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.InputBufferSize} as input buffer size.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
            if (configuration.OutputBufferSize > maximumOutputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The MODBUS TCP configuration is not valid.");
                stringBuilder.AppendLine($"The maximum output buffer size is {maximumOutputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.OutputBufferSize} as output buffer size.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
        }

        // This is an edge case that has not been observed, but is stated in the Software Design Document (5-04b)
        // "There are configuration cases that, together with network configuration changes, can cause a mismatch
        // between configured and actual Ethernet Configuration Instance values. This is also true even in the cases
        // where Configuration object configuration was successful at startup. Whenever there is any doubt, the host
        // application must check whether the latest Ethernet Link status attribute indicates linking or not."
        public void PrepareObjects()
        {
            // Each call adds another handler, so calling this twice logs every status change
            // twice; nothing here removes it.
            Provider.ModuleObjects.EthernetObject.GetInstance(1).NetworkStatusUpdated += ModbusTcpM40Module_NetworkStatusUpdated;
        }

        private void ModbusTcpM40Module_NetworkStatusUpdated(ushort networkStatus)
        {
            // The raw status is cast to the enum only for logging; a value with no named member
            // prints as its number.
            var currentNetworkStatus = (NetworkStatus)networkStatus;
            AnybusLogger.Info($"Ethernet connection state changed to {currentNetworkStatus}.");
        }

        public void ConfigureIpAddress(ModbusTcpConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.IpAddress);

            // The address is written as its byte array. On failure the reported bytes are joined
            // with dots, so {192, 168, 0, 10} reads as 192.168.0.10.
            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.IpAddress, configuration.Ip.GetAddressBytes());
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring IP address to {configuration.Ip} failed. (actual IP: {string.Join(".", result.CurrentValue)})");
            }

            AnybusLogger.Info($"Configured new IP address ({configuration.Ip}).");
        }

        public void ConfigureSubnetMask(ModbusTcpConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.SubnetMask);

            // Same flow as the IP address: the mask goes out as bytes, and a failed result is
            // shown in dotted form.
            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.SubnetMask, configuration.SubnetMask.GetAddressBytes());
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring subnet mask to {configuration.SubnetMask} failed. (actual subnet mask: {string.Join(".", result.CurrentValue)})");
            }

            AnybusLogger.Info($"Configured new subnet mask ({configuration.SubnetMask}).");
        }

        public void ConfigureDhcp(ModbusTcpConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.Dhcp);

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.Dhcp, configuration.DhcpEnabled);
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring DHCP to {configuration.DhcpEnabled} failed. (actual DHCP setting: {result.CurrentValue})");
            }

            // The log reflects the value the module reports back, not the requested one.
            AnybusLogger.Info(result.CurrentValue ? "Enabled DHCP." : "Disabled DHCP.");
        }

        public byte[] GetMacAddressPort1()
        {
            // Builds a request for the MAC address attribute of network Ethernet instance 1 and
            // returns the response exactly as the communication manager delivers it.
            var request = Provider.ModuleObjects.NetworkEthernetObject.GetInstance(1).GetAttribute(NetworkEthernetInstance.AttributeNumber.MACAddress);
            return Provider.CommunicationManager.GetResponse(request);
        }

        public byte[] GetMacAddressPort2()
        {
            // Reads the port 2 MAC address attribute of network Ethernet instance 1.
            var request = Provider.ModuleObjects.NetworkEthernetObject.GetInstance(1).GetAttribute(NetworkEthernetInstance.AttributeNumber.Port2MACAddress);
            return Provider.CommunicationManager.GetResponse(request);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetNetworkObjectExceptionInformation()
        {
            // The reason code is read from network object instance 1. Codes 1 and 2 get a text and
            // any other code yields only the code. For example, 2 gives "Specific message: Missing
            // MAC address. (code:2)" and 5 gives "(code:5)".
            var justification = Provider.ModuleObjects.NetworkObject.GetInstance(1).GetExceptionInformation();
            var reason = Provider.CommunicationManager.GetResponse(justification);

            string message = null;
            switch (reason)
            {
                case 1:
                    message = "Invalid assembly instance mapping.";
                    break;
                case 2:
                    message = "Missing MAC address.";
                    break;
            }
            var stringBuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(message))
            {
                stringBuilder.Append("Specific message: " + message + " ");
            }
            stringBuilder.Append($"(code:{reason})");

            return stringBuilder.ToString();
        }
    }
}
