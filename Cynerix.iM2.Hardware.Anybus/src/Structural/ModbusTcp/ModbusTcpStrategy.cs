/*
 * Runs Modbus TCP setup, validation and exception-state queries through a sub-strategy chosen by
 * module type at construction. Only the M40 type is accepted. Setup is wrapped in start, finish
 * and failure logging. Data in both directions is byte-swapped when the configuration enables it.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ModbusTcp
{
    internal sealed class ModbusTcpStrategy : IModuleStrategy
    {
        private readonly ModbusTcpConfiguration _configuration;

        public ModbusTcpStrategy(ModbusTcpConfiguration configuration, ConnectedModule connectedModule)
        {
            _configuration = configuration;

            // Any module type other than M40 throws NotSupportedException from the constructor, so
            // no strategy object is produced for it.
            SubStrategy = connectedModule.ModuleType == ModuleType.M40
                              ? (IModbusTcpSubStrategy) new ModbusTcpM40Strategy()
                              : throw new NotSupportedException($"MODBUS TCP {connectedModule.ModuleType} is not supported by the {GetType().Name}.");
        }

        /// <summary>
        /// Internally settable so another sub-strategy can replace the one chosen by module type.
        /// </summary>
        internal IModbusTcpSubStrategy SubStrategy { get; set; }

        internal IModbusByteSwapper ByteSwapper { private get; set; } = new ModbusByteSwapper();

        public void Setup()
        {
            const string moduleType = "MODBUS TCP";

            AnybusLogger.Info($"Started setup for {moduleType} module.");

            try
            {
                // All module-specific writes happen in the sub-strategy; this method only adds
                // logging around them.
                SubStrategy.Setup(_configuration);

                AnybusLogger.Info($"Finished setup for {moduleType} module.");
            }
            catch (Exception e)
            {
                AnybusLogger.Exception(e, $"An error occured during setup for {moduleType} module...");
                // The bare throw keeps the original exception and stack trace after logging.
                throw;
            }
        }

        public void ValidateConfiguration()
        {
            SubStrategy.ValidateConfiguration(_configuration);
        }

        public byte[] ProcessOutgoingData(byte[] outgoingData)
        {
            // The same swapper handles both directions, and the configuration's
            // ByteSwappingEnabled flag decides whether it is used.
            return _configuration.ByteSwappingEnabled ? ByteSwapper.SwapBytes(outgoingData) : outgoingData;
        }

        public byte[] ProcessIncomingData(byte[] incomingData)
        {
            return _configuration.ByteSwappingEnabled ? ByteSwapper.SwapBytes(incomingData) : incomingData;
        }

        public string GetExceptionStateInformation()
        {
            return SubStrategy.GetNetworkObjectExceptionInformation();
        }
    }
}
