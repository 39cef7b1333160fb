/*
 * Configures a Modbus RTU module directly through the provider's Modbus RTU handlers. No
 * sub-strategy is chosen by module type. Setup writes node address, communication settings and
 * mode, logging start, finish or failure. Process data in both directions goes through the same
 * byte swapper when the configuration enables swapping, and is otherwise returned untouched.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ModbusRtu
{
    internal class ModbusRtuStrategy : IModuleStrategy
    {
        private readonly ModbusRtuConfiguration _configuration;

        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        /// <summary>
        /// A fresh swapper is created per strategy; the setter lets another implementation be
        /// supplied.
        /// </summary>
        internal IModbusByteSwapper ByteSwapper { private get; set; } = new ModbusByteSwapper();

        public ModbusRtuStrategy(ModbusRtuConfiguration configuration, ConnectedModule connectedModule)
        {
            _configuration = configuration;
        }

        public void Setup()
        {
            const string moduleType = "MODBUS RTU";

            AnybusLogger.Info($"Started setup for {moduleType} module.");

            try
            {
                // Node address, communication settings and mode are written in this order, and a
                // failure skips the later steps.
                Provider.Modules.ModbusRtu.ConfigureNodeAddress(_configuration);
                Provider.Modules.ModbusRtu.ConfigureCommunicationSettings(_configuration);
                Provider.Modules.ModbusRtu.ConfigureMode(_configuration);

                AnybusLogger.Info($"Finished setup for {moduleType} module.");
            }
            catch (Exception e)
            {
                AnybusLogger.Exception(e, $"An error occured during setup for {moduleType} module...");
                // The bare throw rethrows the original exception with its stack trace after it has
                // been logged.
                throw;
            }
        }

        public void ValidateConfiguration()
        {
            Provider.Modules.ModbusRtu.ValidateConfiguration(_configuration);
        }

        public byte[] ProcessOutgoingData(byte[] outgoingData)
        {
            // Incoming and outgoing data use the same swap, and both depend on one configuration
            // flag.
            return _configuration.ByteSwappingEnabled ? ByteSwapper.SwapBytes(outgoingData) : outgoingData;
        }

        public byte[] ProcessIncomingData(byte[] incomingData)
        {
            return _configuration.ByteSwappingEnabled ? ByteSwapper.SwapBytes(incomingData) : incomingData;
        }

        public string GetExceptionStateInformation()
        {
            return Provider.Modules.ModbusRtu.GetNetworkObjectExceptionInformation();
        }
    }
}
