/*
 * Drives setup of the M40 PROFINET IO module through the Anybus object model. It checks buffer
 * sizes, logs Ethernet status changes, and writes the IP address, subnet mask and DHCP settings.
 * Each Configure method first registers the matching network configuration instance, then passes
 * the value to the configurator and throws AnybusSetupException if the result reports failure. The
 * read methods build a request from an object instance and let the provider's communication
 * manager fetch and parse the response. All methods share one provider and one configurator.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.ObjectModel;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural.Configurators;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.M40
{
    internal class DualProfinetIoModule : IProfinetIoM40Module
    {
        public const UniqueModuleIdentifier Identifier =
            UniqueModuleIdentifier.DualProfinetM40;
        /// <summary>
        /// Supplies the module objects and the communication manager used by every method here; it
        /// defaults to the shared AnybusProvider instance, and the internal setter lets code in
        /// this assembly substitute another provider.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;
        /// <summary>
        /// Writes network configuration values and returns a result carrying Failed and
        /// CurrentValue.
        /// </summary>
        internal IConfigurator NetworkConfigurationInstanceConfigurator { private get; set; } =
            new global::Cynerix.iM2.Hardware.Anybus.Structural.Configurators.NetworkConfigurationInstanceConfigurator();
        /// <summary>
        /// Checks both buffer sizes against an inclusive limit of 256, input first. The first size
        /// over the limit throws, so when both are too large only the input size is reported.
        /// Example: an InputBufferSize of 300 throws a message naming 256 and 300, followed by the
        /// configuration's own text in parentheses.
        /// </summary>
        public void ValidateConfiguration(ProfinetIoConfiguration configuration)
        {
            const ushort maxInputBufferSize = 256;
            const ushort maxOutputBufferSize = 256;
            if (configuration.InputBufferSize > maxInputBufferSize)
            {
                var exceptionbBuilder = new StringBuilder();
                exceptionbBuilder.AppendLine("The PROFINET IO configuration is not valid.");
                exceptionbBuilder.AppendLine($"The maximum input buffer size is {maxInputBufferSize}.");
                exceptionbBuilder.AppendLine(
                    $"The configuration contains {configuration.InputBufferSize} as input buffer size.");
                exceptionbBuilder.Append($"({configuration})");
                throw new AnybusSetupException(exceptionbBuilder.ToString());
            }
            if (configuration.OutputBufferSize > maxOutputBufferSize)
            {
                var exceptionbBuilder = new StringBuilder();
                exceptionbBuilder.AppendLine("The PROFINET IO configuration is not valid.");
                exceptionbBuilder.AppendLine($"The maximum output buffer size is {maxOutputBufferSize}.");
                exceptionbBuilder.AppendLine(
                    $"The configuration contains {configuration.OutputBufferSize} as output buffer size.");
                exceptionbBuilder.Append($"({configuration})");
                throw new AnybusSetupException(exceptionbBuilder.ToString());
            }
        }
        /// <summary>
        /// The handler is attached with +=, so each further call adds another handler and every
        /// status change is then logged once per call.
        /// </summary>
        public void PrepareObjects()
        {
            Provider.ModuleObjects.EthernetObject.GetInstance(1)
                .NetworkStatusUpdated += DualProfinetIoModule_NetworkStatusUpdated;
        }
        private void DualProfinetIoModule_NetworkStatusUpdated(ushort e)
        {
            // Casts the raw status word to NetworkStatus; a value the enum doesn't define is
            // logged as its number.
            var networkStatus = (NetworkStatus)e;
            AnybusLogger.Info($"Ethernet connection state changed to {networkStatus}.");
        }
        public void ConfigureIpAddress(ProfinetIoConfiguration configuration)
        {
            // Registration skips an id that is already present, so repeating this call adds no
            // duplicate. It runs before Configure so the IpAddress instance exists in the network
            // configuration object when the value is written.
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(
                NetworkConfigurationInstanceNumber.IpAddress);
            var configurationResult = NetworkConfigurationInstanceConfigurator.Configure(
                NetworkConfigurationInstanceNumber.IpAddress, configuration.Ip.GetAddressBytes());
            // On failure the message shows the requested address and the value read back, with its
            // elements joined by dots.
            if (configurationResult.Failed)
            {
                throw new AnybusSetupException(
                    $"Configuring IP address to {configuration.Ip} failed. (actual IP: {string.Join(".", configurationResult.CurrentValue)})");
            }
            AnybusLogger.Info($"Configured new IP address ({configuration.Ip}).");
        }
        public void ConfigureSubnetMask(ProfinetIoConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(
                NetworkConfigurationInstanceNumber.SubnetMask);
            var configurationResult = NetworkConfigurationInstanceConfigurator.Configure(
                NetworkConfigurationInstanceNumber.SubnetMask, configuration.SubnetMask.GetAddressBytes());
            if (configurationResult.Failed)
            {
                throw new AnybusSetupException(
                    $"Configuring subnet mask to {configuration.SubnetMask} failed. (actual subnet mask: {string.Join(".", configurationResult.CurrentValue)})");
            }
            AnybusLogger.Info($"Configured new subnet mask ({configuration.SubnetMask}).");
        }
        public void ConfigureDhcp(ProfinetIoConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(
                NetworkConfigurationInstanceNumber.Dhcp);
            var configurationResult =
                NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.Dhcp,
                    configuration.DhcpEnabled);
            if (configurationResult.Failed)
            {
                throw new AnybusSetupException(
                    $"Configuring DHCP to {configuration.DhcpEnabled} failed. (actual DHCP setting: {configurationResult.CurrentValue})");
            }
            // The log reports the value the configurator returned, not the value that was
            // requested.
            AnybusLogger.Info(configurationResult.CurrentValue ? "Enabled DHCP." : "Disabled DHCP.");
        }
        public byte[] GetMacAddressPort1()
        {
            // Reads attribute 2 of network Ethernet instance 1 for port 1, and returns the bytes
            // as the communication manager parsed them, without checking their count. Port 2
            // differs only in reading attribute 3.
            var parserWrapper =
                Provider.ModuleObjects.NetworkEthernetObject.GetInstance(1).GetAttribute(2);
            return Provider.CommunicationManager.GetResponse<byte[]>(parserWrapper);
        }
        public byte[] GetMacAddressPort2()
        {
            var parserWrapper =
                Provider.ModuleObjects.NetworkEthernetObject.GetInstance(1).GetAttribute(3);
            return Provider.CommunicationManager.GetResponse<byte[]>(parserWrapper);
        }
        [ExcludeFromCodeCoverage]
        public string GetNetworkObjectExceptionInformation()
        {
            // Asks network object instance 1 for its exception information and reads it as a
            // single byte code.
            var parserWrapper = Provider.ModuleObjects.NetworkObject.GetInstance(1).GetExceptionInformation();
            var exception = Provider.CommunicationManager.GetResponse<byte>(parserWrapper);
            string message = null;
            // Codes 1 to 8 get a text. Any other code, including 0, leaves message null, so only
            // the code is returned.
            switch (exception)
            {
                case 1:
                    message = "Illegal value.";
                    break;
                case 2:
                    message = "Wrong data size.";
                    break;
                case 3:
                    message = "Illegal response.";
                    break;
                case 4:
                    message = "Missing MAC address.";
                    break;
                case 5:
                    message = "Command timeout (an expected command not received within time limit).";
                    break;
                case 6:
                    message =
                        "The implementation of the Modular Device Object in the host application is not correct. Either Number of ADIs per module exceeds 4095 or an error response is received on the Get_List command.";
                    break;
                case 7:
                    message = "Wrong version in PROFIenergy object.";
                    break;
                case 8:
                    message = "Wrong number of instances in PROFIenergy object.";
                    break;
            }
            // Example: code 4 returns "Specific message: Missing MAC address. (code:4)", while
            // code 9 returns "(code:9)".
            var stringBuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(message))
            {
                stringBuilder.Append("Specific message: " + message + " ");
            }
            stringBuilder.Append($"(code:{exception})");
            return stringBuilder.ToString();
        }
    }
}
