/*
 * Chooses and wraps the EtherNet/IP sub-strategy for the connected module. The constructor picks
 * one from the module type and identifier: an M30 with the EthernetIpM30 identifier gets the
 * single variant, any other M30 gets the dual variant, an M40 gets its own, and any other type
 * throws NotSupportedException. Setup, validation and exception information go to the sub-strategy
 * with the stored configuration. Process data passes through unchanged in both directions.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Structural.EthernetIp
{
    internal sealed class EthernetIpStrategy : IModuleStrategy
    {
        private readonly EthernetIpConfiguration _configuration;

        // The injectable property must be prepared right after creation of the instance, which is prior to Setup, ValidateConfiguration, Process...Data and GetExceptionStateInformation method call.
        internal IEthernetIpSubStrategy SubStrategy { get; set; }

        public EthernetIpStrategy(EthernetIpConfiguration configuration, ConnectedModule connectedModule)
        {
            _configuration = configuration;
            switch (connectedModule.ModuleType)
            {
                case ModuleType.M30:
                    if (connectedModule.ModuleId == UniqueModuleIdentifier.EthernetIpM30)
                    {
                        SubStrategy = new EthernetIpM30SingleStrategy();
                    }
                    else
                    {
                        SubStrategy = new EthernetIpM30DualStrategy();
                    }
                    break;
                case ModuleType.M40:
                    SubStrategy = new EthernetIpM40Strategy();
                    break;
                default: throw new NotSupportedException($"EtherNet/IP {connectedModule.ModuleType} is not supported by the {GetType().Name}.");
            }
        }

        public void Setup()
        {
            AnybusLogger.Info("Started setup for EtherNet/IP module.");
            // Setup failures are logged and rethrown, so the caller still sees the original
            // exception.
            try
            {
                SubStrategy.Setup(_configuration);
                AnybusLogger.Info("Finished setup for EtherNet/IP module.");
            }
            catch (Exception exception)
            {
                AnybusLogger.Exception(exception, "An error occured during setup for EtherNet/IP module...");
                throw;
            }
        }

        public void ValidateConfiguration()
        {
            SubStrategy.ValidateConfiguration(_configuration);
        }

        /// <summary>
        /// No transformation is applied; the same array is returned, not a copy.
        /// </summary>
        public byte[] ProcessOutgoingData(byte[] outgoingData)
        {
            return outgoingData;
        }

        public byte[] ProcessIncomingData(byte[] incomingData)
        {
            return incomingData;
        }

        /// <summary>
        /// Returns whatever the sub-strategy reports; ExceptionState skips it when it is empty or
        /// whitespace.
        /// </summary>
        public string GetExceptionStateInformation()
        {
            return SubStrategy.GetNetworkObjectExceptionInformation();
        }
    }
}
