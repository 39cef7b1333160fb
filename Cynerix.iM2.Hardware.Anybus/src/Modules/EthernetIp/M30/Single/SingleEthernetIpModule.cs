/*
 * Sets up a one-port M30 EtherNet/IP module. It validates the configuration, logs Ethernet status
 * changes, writes the IP address, subnet mask and DHCP flag, stores the producing and consuming
 * instance numbers on the host application object, and reads back the MAC address and the network
 * exception code. Network settings go through the replaceable configurator, and reads go as
 * messages through the provider's communication manager. Every network setter first adds its
 * configuration instance to the module and only then configures it. Validation happens only when
 * ValidateConfiguration is called.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.EthernetIp;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural.Configurators;
using Cynerix.iM2.Hardware.Anybus.Utils;
using System;
using System.Text;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Single
{
    internal class SingleEthernetIpModule : ISingleEthernetIpModule
    {
        public const UniqueModuleIdentifier Identifier = UniqueModuleIdentifier.EthernetIpM30;
        /// <summary>
        /// Defaults to the shared provider. The setter is internal and the getter private, so other
        /// code in the assembly can substitute a provider without reading it.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;
        /// <summary>
        /// Returns, for each configured instance, a result with a Failed flag and the value
        /// currently on the module.
        /// </summary>
        internal IConfigurator NetworkConfigurationInstanceConfigurator { private get; set; } = new NetworkConfigurationInstanceConfigurator();


        /// <summary>
        /// The checks run in order (input size, output size, then the instance pair), and the first
        /// failure throws AnybusSetupException with the configuration appended.
        /// </summary>
        public void ValidateConfiguration(EthernetIpConfiguration configuration)
        {
            var inputBufferSizeMaximum = (ushort)256;
            var outputBufferSizeMaximum = (ushort)256;

            // A size equal to 256 is allowed; only larger sizes are rejected.
            if (configuration.InputBufferSize > inputBufferSizeMaximum)
            {
                var exceptionMessage = new StringBuilder();
                exceptionMessage.AppendLine($"The EtherNet/IP configuration is not valid.");
                exceptionMessage.AppendLine($"The maximum input buffer size is {inputBufferSizeMaximum}.");
                exceptionMessage.AppendLine($"The configuration contains {configuration.InputBufferSize} as input buffer size.");
                exceptionMessage.Append($"({configuration})");

                throw new AnybusSetupException(exceptionMessage.ToString());
            }

            if (configuration.OutputBufferSize > outputBufferSizeMaximum)
            {
                var exceptionMessage = new StringBuilder();
                exceptionMessage.AppendLine($"The EtherNet/IP configuration is not valid.");
                exceptionMessage.AppendLine($"The maximum output buffer size is {outputBufferSizeMaximum}.");
                exceptionMessage.AppendLine($"The configuration contains {configuration.OutputBufferSize} as output buffer size.");
                exceptionMessage.Append($"({configuration})");

                throw new AnybusSetupException(exceptionMessage.ToString());
            }

            // Both numbers must be present for the equality check. One missing number skips it, so
            // producing 5 with consuming 5 fails, but producing 5 alone passes.
            if (configuration.ProducingInstanceNumber.HasValue)
            {
                if (configuration.ConsumingInstanceNumber.HasValue)
                {
                    if (configuration.ProducingInstanceNumber.Value == configuration.ConsumingInstanceNumber.Value)
                    {
                        var exceptionMessage = new StringBuilder();
                        exceptionMessage.AppendLine($"The EtherNet/IP configuration is not valid.");
                        exceptionMessage.AppendLine($"The producing and consuming instance numbers are equal! This is not allowed.");
                        exceptionMessage.Append($"({configuration})");

                        throw new AnybusSetupException(exceptionMessage.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to Ethernet instance 1. Repeated calls stack handlers, and each status change
        /// is then logged once per call.
        /// </summary>
        public void PrepareObjects()
        {
            var networkObject = Provider.ModuleObjects.EthernetObject.GetInstance(1);
            networkObject.NetworkStatusUpdated += SingleEthernetIpModule_NetworkStatusUpdated;
        }

        /// <summary>
        /// An undefined status value is still cast and logged, appearing as a plain number.
        /// </summary>
        void SingleEthernetIpModule_NetworkStatusUpdated(ushort rawNetworkStatus)
        {
            var networkStatus = (NetworkStatus)rawNetworkStatus;
            AnybusLogger.Info($"Ethernet connection state changed to {networkStatus}.");
        }

        /// <summary>
        /// Registering the IP-address instance comes before configuring it. On failure the
        /// exception shows the value the module holds, its elements joined by dots.
        /// </summary>
        public void ConfigureIpAddress(EthernetIpConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.IpAddress);

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.IpAddress, configuration.Ip.GetAddressBytes());
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring IP address to {configuration.Ip} failed. (actual IP: {String.Join(".", result.CurrentValue)})");
            }

            AnybusLogger.Info($"Configured new IP address ({configuration.Ip}).");
        }

        /// <summary>
        /// Uses the same register-then-configure order for the subnet-mask instance.
        /// </summary>
        public void ConfigureSubnetMask(EthernetIpConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.SubnetMask);

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.SubnetMask, configuration.SubnetMask.GetAddressBytes());
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring subnet mask to {configuration.SubnetMask} failed. (actual subnet mask: {String.Join(".", result.CurrentValue)})");
            }

            AnybusLogger.Info($"Configured new subnet mask ({configuration.SubnetMask}).");
        }

        /// <summary>
        /// The log text depends on the DHCP value read back in the result rather than on the
        /// requested one.
        /// </summary>
        public void ConfigureDhcp(EthernetIpConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.Dhcp);

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.Dhcp, configuration.DhcpEnabled);

            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring DHCP to {configuration.DhcpEnabled} failed. (actual DHCP setting: {result.CurrentValue})");
            }

            AnybusLogger.Info(result.CurrentValue ? "Enabled DHCP." : "Disabled DHCP.");
        }

        /// <summary>
        /// A null consuming number leaves the host object untouched and logs nothing. The object is
        /// taken from the EthernetIpObject singleton, not from Provider.
        /// </summary>
        public void ConfigureConsumingInstanceNumber(EthernetIpConfiguration configuration)
        {
            var hostApplicationObject = EthernetIpObject.SingletonInstance.GetInstance();
            if (configuration.ConsumingInstanceNumber.HasValue)
            {
                hostApplicationObject.ConsumingInstanceNumber = configuration.ConsumingInstanceNumber.Value;

                AnybusLogger.Info($"The consuming instance number is set to {hostApplicationObject.ConsumingInstanceNumber})");
            }
        }

        /// <summary>
        /// Behaves like the consuming-number method for the producing number.
        /// </summary>
        public void ConfigureProducingInstanceNumber(EthernetIpConfiguration configuration)
        {
            var hostApplicationObject = EthernetIpObject.SingletonInstance.GetInstance();
            if (configuration.ProducingInstanceNumber.HasValue)
            {
                hostApplicationObject.ProducingInstanceNumber = configuration.ProducingInstanceNumber.Value;

                AnybusLogger.Info($"The producing instance number is set to {hostApplicationObject.ProducingInstanceNumber})");
            }
        }

        /// <summary>
        /// Requests the MAC address attribute of network Ethernet instance 1 and returns the raw
        /// response bytes.
        /// </summary>
        public byte[] GetMacAddress()
        {
            var message = Provider.ModuleObjects.NetworkEthernetObject.GetInstance(1).GetAttribute(NetworkEthernetInstance.AttributeNumber.MACAddress);
            return Provider.CommunicationManager.GetResponse(message);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetNetworkObjectExceptionInformation()
        {
            var message = Provider.ModuleObjects.NetworkObject.GetInstance(1).GetExceptionInformation();
            var exceptionInformation = Provider.CommunicationManager.GetResponse(message);

            string specificExceptionMessage = null;
            // Codes 0 and 1 map to texts; every other code is reported only by its number.
            switch (exceptionInformation)
            {
                case 0:
                    {
                        specificExceptionMessage = "No information available";
                        break;
                    }
                case 1:
                    {
                        specificExceptionMessage = "Invalid assembly instance mapping.";
                        break;
                    }

            }

            // For example, code 0 yields "Specific message: No information available (code:0)",
            // and code 4 yields "(code:4)".
            var exceptionMessage = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(specificExceptionMessage))
            {
                exceptionMessage.Append("Specific message: " + specificExceptionMessage + " ");
            }
            exceptionMessage.Append($"(code:{exceptionInformation})");
            return exceptionMessage.ToString();
        }
    }
}
