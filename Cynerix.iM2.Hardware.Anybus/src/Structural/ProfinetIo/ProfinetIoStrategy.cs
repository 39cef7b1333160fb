/*
 * Runs PROFINET IO setup, validation and exception-state queries through a sub-strategy chosen by
 * module type. Only M40 is accepted. Setup is wrapped in start, finish and failure logging, and
 * process data is returned unchanged in both directions.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ProfinetIo
{
    internal class ProfinetIoStrategy : IModuleStrategy
    {
        private readonly ProfinetIoConfiguration _configuration;

        public ProfinetIoStrategy(ProfinetIoConfiguration configuration, ConnectedModule connectedModule)
        {
            _configuration = configuration;

            // Any module type other than M40 throws NotSupportedException from the constructor.
            SubStrategy = connectedModule.ModuleType == ModuleType.M40
                              ? (IProfinetIoSubStrategy) new ProfinetIoM40Strategy()
                              : throw new NotSupportedException($"PROFINET IO {connectedModule.ModuleType} is not supported by the {GetType().Name}.");
        }

        /// <summary>
        /// Internally settable so another sub-strategy can replace the one chosen by module type.
        /// </summary>
        internal IProfinetIoSubStrategy SubStrategy { get; set; }

        public void Setup()
        {
            const string moduleType = "PROFINET IO";

            AnybusLogger.Info($"Started setup for {moduleType} module.");

            try
            {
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
            // No checks are made here beyond what the sub-strategy validates.
            SubStrategy.ValidateConfiguration(_configuration);
        }

        public byte[] ProcessOutgoingData(byte[] outgoingData)
        {
            // Both directions return the same array instance without changes.
            return outgoingData;
        }

        public byte[] ProcessIncomingData(byte[] incomingData)
        {
            return incomingData;
        }

        public string GetExceptionStateInformation()
        {
            return SubStrategy.GetNetworkObjectExceptionInformation();
        }
    }
}
