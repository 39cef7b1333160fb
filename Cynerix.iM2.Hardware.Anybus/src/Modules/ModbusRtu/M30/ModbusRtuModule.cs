/*
 * Validates and applies a Modbus RTU configuration for the M30 module. ValidateConfiguration
 * checks the buffer sizes and slave ID against fixed limits and throws AnybusSetupException on the
 * first violation. Each Configure method follows the same steps. It adds a network configuration
 * instance to the provider's module objects and hands the value to the shared configurator. It
 * throws with the module's reported value when the result fails, and logs only on success.
 * Exception information is not read from this module, so that method returns null.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Modbus;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural.Configurators;
using Cynerix.iM2.Hardware.Anybus.Utils;
using System.Text;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusRtu.M30
{
    internal class ModbusRtuModule : IModbusRtuModule
    {
        /// <summary>
        /// The module identifier of the <i>BWU3649: Anybus M30 Modbus RTU module</i>.
        /// </summary>
        public const UniqueModuleIdentifier Identifier = UniqueModuleIdentifier.ModbusRtuM30;

        /// <summary>
        /// Source of the module objects used by the Configure methods. The setter is internal and
        /// the getter private, so only this class reads it, and a replacement must be set before
        /// any Configure call.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        /// <summary>
        /// Writes a value to a network configuration instance and returns a result carrying a
        /// failure flag and the value now held. All three Configure methods share it.
        /// </summary>
        internal IConfigurator NetworkConfigurationInstanceConfigurator { private get; set; } = new NetworkConfigurationInstanceConfigurator();

        /// <inheritdoc cref="Hardware.Anybus.Modules.ModbusRtu.IModbusRtuModule.ValidateConfiguration(ModbusRtuConfiguration)" />
        public void ValidateConfiguration(ModbusRtuConfiguration configuration)
        {
            // The limits are local and checked in order, so only the first violation is reported.
            // An input size of 257 throws here even if the slave ID is also out of range, while
            // exactly 256 passes.
            ushort maximumInputBufferSize = 256;
            ushort maximumOutputBufferSize = 256;

            if (configuration.InputBufferSize > maximumInputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The MODBUS RTU configuration is not valid.");
                stringBuilder.AppendLine($"The maximum input buffer size is {maximumInputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.InputBufferSize} as input buffer size.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
            if (configuration.OutputBufferSize > maximumOutputBufferSize)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The MODBUS RTU configuration is not valid.");
                stringBuilder.AppendLine($"The maximum output buffer size is {maximumOutputBufferSize}.");
                stringBuilder.AppendLine($"The configuration contains {configuration.OutputBufferSize} as output buffer size.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
            // Valid slave IDs are 1 through 247 inclusive; 0 and 248 both throw.
            if (configuration.SlaveId < 1 || configuration.SlaveId > 247)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The MODBUS RTU configuration is not valid.");
                stringBuilder.AppendLine($"The node ID must be between 1 and 247 (boundaries included), but was {configuration.SlaveId}.");
                stringBuilder.Append($"({configuration})");

                throw new AnybusSetupException(stringBuilder.ToString());
            }
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.ModbusRtu.IModbusRtuModule.ConfigureNodeAddress(ModbusRtuConfiguration)" />
        public void ConfigureNodeAddress(ModbusRtuConfiguration configuration)
        {
            // The node address instance is added before the configurator writes to it. The slave
            // ID is also stored as the device ID on the host Modbus object, and that happens even
            // if the configure step below fails.
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.NodeAddress);

            ModbusObject.SingletonInstance.GetInstance().DeviceId = configuration.SlaveId;

            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.NodeAddress, configuration.SlaveId);
            // On failure the message shows both the requested ID and the value the module reports,
            // and nothing is logged.
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring node ID to {configuration.SlaveId} failed. (actual node ID: {result.CurrentValue})");
            }

            AnybusLogger.Info($"Configured new node ID ({configuration.SlaveId}).");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.ModbusRtu.IModbusRtuModule.ConfigureCommunicationSettings(ModbusRtuConfiguration)" />
        public void ConfigureCommunicationSettings(ModbusRtuConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.CommunicationSettings);

            // The combined communication setting is written as one value; baud rate and parity
            // appear only in the messages.
            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.CommunicationSettings, configuration.CommunicationSetting);
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring communcation settings to {configuration.CommunicationSetting}({configuration.BaudRate} & {configuration.Parity}) failed. (actual settings: {result.CurrentValue})");
            }

            AnybusLogger.Info($"Configured new communication settings ({configuration.CommunicationSetting})({configuration.BaudRate} & {configuration.Parity}).");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.ModbusRtu.IModbusRtuModule.ConfigureMode(ModbusRtuConfiguration)" />
        public void ConfigureMode(ModbusRtuConfiguration configuration)
        {
            Provider.ModuleObjects.NetworkConfigurationObject.AddNetworkConfigurationInstance(NetworkConfigurationInstanceNumber.Mode);

            // The mode enum is written as its byte value. A failed result is cast back to the enum
            // so the message names the mode the module holds, or shows the number if that value
            // has no name.
            var result = NetworkConfigurationInstanceConfigurator.Configure(NetworkConfigurationInstanceNumber.Mode, (byte)configuration.Mode);
            if (result.Failed)
            {
                throw new AnybusSetupException($"Configuring mode to {configuration.Mode} failed. (actual Mode: {(ModbusRtuConfiguration.CommunicationMode)result.CurrentValue})");
            }

            AnybusLogger.Info($"Configured new mode ({configuration.Mode}).");
        }

        /// <inheritdoc cref="Hardware.Anybus.Modules.ModbusRtu.IModbusRtuModule.GetNetworkObjectExceptionInformation()" />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetNetworkObjectExceptionInformation()
        {
            // The Anybus M30 Modbus RTU module does not support extra exception information, as required by
            // 'Anybus Module Objects Design Guide Doc. Part 2 1.1'
            return null;
        }
    }
}
