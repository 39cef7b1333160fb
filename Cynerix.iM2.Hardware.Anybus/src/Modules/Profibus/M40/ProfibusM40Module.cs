/*
 * Validates and applies a PROFIBUS configuration for the M40 module. Validation uses a fixed
 * 244-byte limit for input and output separately, with no buffer-mode dependence and no limit on
 * their sum, and throws AnybusSetupException on the first violation. The node address is written
 * through a network configuration instance and the shared configurator. The ident number and
 * configuration data go straight onto instance 1 of the host PROFIBUS object. The exception method
 * maps the module's reason code to text where one is defined.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural.Configurators;
using Cynerix.iM2.Hardware.Anybus.Utils;
using System;
using System.Text;

namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M40
{
    internal class ProfibusM40Module : IProfibusM40Module
    {
        /// <summary>
        /// The module identifier of the <i>BWU3960: Anybus M40 PROFIBUS module</i>.
        /// </summary>
        public const UniqueModuleIdentifier Identifier = UniqueModuleIdentifier.Profibus;

        /// <summary>
        /// Provider and configurator have defaults that code in the same assembly can replace
        /// through the internal setters before any configure call.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        internal IConfigurator NetworkConfigurationInstanceConfigurator { private get; set; } = new NetworkConfigurationInstanceConfigurator();

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ValidateConfiguration(ProfibusConfiguration)" />
        public void ValidateConfiguration(ProfibusConfiguration configuration)
        {
            // Input is checked first, so 245 input bytes throw here even if output is also too
            // large, while 244 input and 244 output together pass.
            byte maximumInputBufferSize = 244;
            byte maximumOutputBufferSize = 244;

            if (configuration.InputBufferSize > maximumInputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The PROFIBUS configuration is not valid.");
                stringBuilder.AppendLine($"The maximum input buffer size is {maximumInputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.InputBufferSize} as input buffer size.");
                stringBuilder.AppendLine("This can occur when one configures too much input modules.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
            if (configuration.OutputBufferSize > maximumOutputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The PROFIBUS configuration is not valid.");
                stringBuilder.AppendLine($"The maximum output buffer size is {maximumOutputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.OutputBufferSize} as output buffer size.");
                stringBuilder.AppendLine("This can occur when one configures too much output modules.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureNodeAddress(ProfibusConfiguration)" />
        public void ConfigureNodeAddress(ProfibusConfiguration configuration)
        {
            // The node address instance is added before the configurator writes the ID. A failed
            // result throws with the value the module reports, and the log runs only on success.
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.NodeAddress);

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.NodeAddress, configuration.NodeId);
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring node ID to {configuration.NodeId} failed. (actual node ID: {result.CurrentValue})");
            }

            AnybusLogger.Info($"Configured the node ID to {configuration.NodeId}.");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureIdentNumber(ushort)" />
        public void ConfigureIdentNumber(ushort identificationNumber)
        {
            // The logged value is read back from the instance and formatted as hex with an h
            // suffix.
            IProfibusInstance instance = ProfibusObject.SingletonInstance.GetInstance(1);

            instance.IdentNumber = identificationNumber;
            AnybusLogger.Info($"Configured the ident number to {instance.IdentNumber:X}h.");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureConfigurationData(ProfibusConfiguration)" />
        public void ConfigureConfigurationData(ProfibusConfiguration configuration)
        {
            IProfibusInstance instance = ProfibusObject.SingletonInstance.GetInstance(1);

            // The array is assigned as given and logged as dash-separated hex;
            // BitConverter.ToString throws ArgumentNullException when it is null.
            instance.ConfigurationData = configuration.ConfigurationData;
            AnybusLogger.Info($"Configured the configuration data to {BitConverter.ToString(configuration.ConfigurationData)}. (See definition of modules in GSD)");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.GetNetworkObjectExceptionInformation()" />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetNetworkObjectExceptionInformation()
        {
            // The reason code comes from network object instance 1 via the communication manager.
            // Codes 4 and 5 fall through with no message, as do unlisted codes, so they yield only
            // the code, for example "(code:4)". Code 0x0C gives "Specific message: The Modular
            // Device Object has mapped process data on slot 0. (code:12)".
            var justification = Provider.ModuleObjects.NetworkObject.GetInstance(1).GetExceptionInformation();
            var reason = Provider.CommunicationManager.GetResponse(justification);

            string message = null;
            switch (reason)
            {
                case 0x01:
                    message = "The ADI mapping resulted in too much configuration data.";
                    break;
                case 0x02:
                    message = "The configuration data attribute in the PROFIBUS DP-V1 object contains too much data.";
                    break;
                case 0x03:
                    message = "Configuration error. The ‘Configuration Data’ attribute does not match the actual Process Data map.";
                    break;
                case 0x04:
                case 0x05:
                    break;
                case 0x06:
                    message = "Implementation error; support for the Set Slave Address (SAS) telegram has been disabled (‘SSA Enable’-attribute, PROFIBUS DP-V1 Object(FDh)), but no valid device address has been supplied by the application.";
                    break;
                case 0x0C:
                    message = "The Modular Device Object has mapped process data on slot 0.";
                    break;
                case 0x0D:
                    message = "The Modular Device Object has mapped data on an empty slot.";
                    break;
            }
            var stringBuilder = new StringBuilder();
            // The prefix appears only when a message was set; the code is always appended in
            // parentheses.
            if (!string.IsNullOrWhiteSpace(message))
            {
                stringBuilder.Append("Specific message: " + message + " ");
            }
            stringBuilder.Append($"(code:{reason})");

            return stringBuilder.ToString();
        }
    }
}
