/*
 * Validates and applies a PROFIBUS configuration for the M30 module. Validation depends on the
 * buffer mode: a per-mode limit on input and output together is checked first, then a fixed
 * 244-byte limit for each direction. The node address goes through a network configuration
 * instance and the shared configurator. The buffer mode, ident number and configuration data are
 * written straight onto instance 1 of the host PROFIBUS object. The exception method reads the
 * module's reason code and maps codes 1 to 7 to text.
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
using System.Collections.Generic;
using System.Text;

namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30
{
    internal class ProfibusM30Module : IProfibusM30Module
    {
        /// <summary>
        /// The module identifier of the <i>BWU3259: HMS PROFIBUS bus module</i>.
        /// </summary>
        public const UniqueModuleIdentifier Identifier = UniqueModuleIdentifier.Profibus;

        /// <summary>
        /// Total buffer limit per buffer mode, filled once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly Dictionary<BufferMode, ushort> _maxBufferSizes;

        /// <summary>
        /// The default provider and configurator can be replaced through the internal setters; the
        /// getters are private, so only this class uses them.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        internal IConfigurator NetworkConfigurationInstanceConfigurator { private get; set; } = new NetworkConfigurationInstanceConfigurator();

        /// <summary>
        /// Initialize a new <see cref="M30.ProfibusM30Module" />-instance.
        /// </summary>
        public ProfibusM30Module()
        {
            // StandardMode shares the 152 limit of StandardMode2. A mode missing from this table makes
            // validation throw KeyNotFoundException rather than AnybusSetupException.
            _maxBufferSizes = new Dictionary<BufferMode, ushort>
            {
                {BufferMode.StandardMode,   152},
                {BufferMode.StandardMode2,  152},
                {BufferMode.ParameterDataMode2, 56},
                {BufferMode.ProcessDataMode2, 368},
            };
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ValidateConfiguration(ProfibusConfiguration)" />
        public void ValidateConfiguration(ProfibusConfiguration configuration, BufferMode mode)
        {
            // The lookup happens before any check, so the mode must be in the table. byte.MaxValue
            // - 11 is 244, the per-direction limit.
            ushort maximumBufferSize = _maxBufferSizes[mode];
            byte maximumInputBufferSize = byte.MaxValue - 11;
            byte maximumOutputBufferSize = byte.MaxValue - 11;

            // The sum is checked first. In StandardMode2, 100 input plus 60 output is 160, which
            // is above 152 and throws here. ProcessDataMode2 allows 368 in total, yet 244 input
            // plus 124 output is the most it accepts, since each direction is capped at 244.
            if (configuration.InputBufferSize + configuration.OutputBufferSize > maximumBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The PROFIBUS configuration is not valid.");
                stringBuilder.AppendLine($"The maximum buffer size (input & output together) when using buffermode {mode} is {maximumBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.InputBufferSize + configuration.OutputBufferSize} as a total buffer size.");
                stringBuilder.AppendLine($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
            // Reached only when the total fits, so this check matters in ProcessDataMode2: 250
            // input with 10 output totals 260, within 368, but still exceeds 244.
            if (configuration.InputBufferSize > maximumInputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The PROFIBUS configuration is not valid.");
                stringBuilder.AppendLine($"The maximum input buffer size is {maximumInputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.InputBufferSize} as input buffer size.");
                stringBuilder.AppendLine($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
            if (configuration.OutputBufferSize > maximumOutputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The PROFIBUS configuration is not valid.");
                stringBuilder.AppendLine($"The maximum output buffer size is {maximumOutputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.OutputBufferSize} as output buffer size.");
                stringBuilder.AppendLine($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureNodeAddress(ProfibusConfiguration)" />
        public void ConfigureNodeAddress(ProfibusConfiguration configuration)
        {
            // The instance is added before the configurator writes the node ID. A failed result
            // throws with the ID the module reports and skips the log.
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.NodeAddress);

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.NodeAddress, configuration.NodeId);
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring node ID to {configuration.NodeId} failed. (actual node ID: {result.CurrentValue})");
            }

            AnybusLogger.Info($"Configured the node ID to {configuration.NodeId}.");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureBufferMode(BufferMode)" />
        public void ConfigureBufferMode(BufferMode mode)
        {
            // The enum is stored as its byte value on host instance 1; nothing is checked here,
            // the value is simply written and logged.
            ProfibusObject.SingletonInstance.GetInstance(1).BufferMode = (byte)mode;
            AnybusLogger.Info($"Configured the buffermode to {mode}.");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureIdentNumber(ushort)" />
        public void ConfigureIdentNumber(ushort identificationNumber)
        {
            // The log reads the ident number back from the instance and prints it in hex with an h
            // suffix, so 0x0B2C is logged as B2Ch.
            IProfibusInstance instance = ProfibusObject.SingletonInstance.GetInstance(1);

            instance.IdentNumber = identificationNumber;
            AnybusLogger.Info($"Configured the ident number to {instance.IdentNumber:X}h.");
        }


        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.ConfigureConfigurationData(ProfibusConfiguration)" />
        public void ConfigureConfigurationData(ProfibusConfiguration configuration)
        {
            IProfibusInstance instance = ProfibusObject.SingletonInstance.GetInstance(1);

            // The byte array is assigned as given. BitConverter renders it as dash-separated hex,
            // so {0x10, 0x20} logs as 10-20, and BitConverter.ToString throws
            // ArgumentNullException for a null array.
            instance.ConfigurationData = configuration.ConfigurationData;
            AnybusLogger.Info($"Configured the configuration data to {BitConverter.ToString(configuration.ConfigurationData)}. (See definition of modules in GSD)");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.Profibus.IProfibusModule.GetNetworkObjectExceptionInformation()" />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetNetworkObjectExceptionInformation()
        {
            // Reads the reason code from network object instance 1 and sends the request through
            // the communication manager. Codes 1 to 7 each have a message, so 3 yields "Specific
            // message: Configuration error; ... (code:3)". An unlisted code such as 8 yields only
            // "(code:8)".
            var justification = Provider.ModuleObjects.NetworkObject.GetInstance(1).GetExceptionInformation();
            var reason = Provider.CommunicationManager.GetResponse(justification);

            string message = null;
            switch (reason)
            {
                case 0x01:
                    message = "Too much Configuration Data; the default Process Data map resulted in more Configuration Data than permitted by the current Buffer Mode.";
                    break;
                case 0x02:
                    message = "Too much Configuration Data; the ‘Configuration Data’-attribute (PROFIBUS DP-V1 Object (FDh)) holds more data than permitted by the current Buffer Mode.";
                    break;
                case 0x03:
                    message = "Configuration error; The ‘Configuration Data’-attribute does not match the actual Process Data map.";
                    break;
                case 0x04:
                    message = "Too much Process Data; the amount of mapped Process Data exceeds the capabilities of the current Buffer Mode.";
                    break;
                case 0x05:
                    message = "Implementation error; the host application has called Map_ADI_Specified_Read/Map_ADI_Specified_Write and specified Expected Configuration Data (‘Configuration Data’-attribute, PROFIBUS DP - V1 Object(FDh))";
                    break;
                case 0x06:
                    message = "Implementation error; support for the Set Slave Address (SAS) telegram has been disabled (‘SSA Enable’-attribute, PROFIBUS DP-V1 Object(FDh)), but no valid device address has been supplied by the application.";
                    break;
                case 0x07:
                    message = "Implementation error; invalid Buffer Mode specified (‘Buffer Mode’-attribute, PROFIBUS DP-V1 Object (FDh))";
                    break;
            }
            // The message prefix is added only when a code matched; the code in parentheses is
            // always appended.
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
