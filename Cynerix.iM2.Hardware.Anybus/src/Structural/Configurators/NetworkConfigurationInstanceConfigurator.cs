using System;
using System.Linq;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.Configurators
{
    /// <summary>
    /// Provides the configuration of instances of the network object (0x30).
    /// </summary>
    internal class NetworkConfigurationInstanceConfigurator : IConfigurator
    {
        /// <summary>
        /// Gets the provider.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        /// <summary>
        /// Configures the specified value to configure.
        /// </summary>
        public ConfigurationResult<byte[]> Configure(Enum instanceId, byte[] valueToConfigure)
        {
            // Writes the value and then reads it back. The result reflects the module's real
            // value, not the value sent.
            this.Provider.CommunicationManager.SendCommand(this.Provider.ModuleObjects.NetworkConfigurationObject.GetNetworkConfigurationInstance(instanceId).SetValue(valueToConfigure));
            ObjectMessageDataParserWrapper<byte[]> ipAddressMessage = this.Provider.ModuleObjects.NetworkConfigurationObject.GetNetworkConfigurationInstance(instanceId).GetValue();
            byte[] result = this.Provider.CommunicationManager.GetResponse(ipAddressMessage);
            // Comparison is byte by byte. A read-back of a different length also counts as failed.
            return new ConfigurationResult<byte[]>(!result.SequenceEqual(valueToConfigure), result);
        }


        /// <summary>
        /// Configures the specified value to configure.
        /// </summary>
        public ConfigurationResult<bool> Configure(Enum instanceId, bool valueToConfigure)
        {
            // True is written as the single byte 1 and false as 0. First() throws if the read-back
            // is empty.
            var configuration = Configure(instanceId, new[] { Convert.ToByte(valueToConfigure) });
            return new ConfigurationResult<bool>(configuration.Failed, Convert.ToBoolean(configuration.CurrentValue.First()));
        }

        /// <summary>
        /// Configures the specified value to configure.
        /// </summary>
        public ConfigurationResult<byte> Configure(Enum instanceId, byte valueToConfigure)
        {
            // Single() throws unless the module returns exactly one byte.
            var configuration = Configure(instanceId, new[] { valueToConfigure });
            return new ConfigurationResult<byte>(configuration.Failed, configuration.CurrentValue.Single());
        }
    }
}
