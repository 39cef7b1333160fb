/*
 * Drives PROFIBUS setup and validation through a sub-strategy chosen by module type, either M30 or
 * M40. Any other type is rejected when the strategy is constructed. Validation first checks the
 * node ID range itself, then defers to the sub-strategy. Setup is wrapped in start, finish and
 * failure logging. Process data passes through unchanged in both directions.
 */
using System;
using System.Text;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Structural.Profibus
{
    internal sealed class ProfibusStrategy : IModuleStrategy
    {
        private readonly ProfibusConfiguration _configuration;

        public ProfibusStrategy(ProfibusConfiguration configuration, ConnectedModule connectedModule)
        {
            _configuration = configuration;

            // M30 and M40 each map to their own sub-strategy; any other module type throws
            // NotSupportedException, so no strategy object results.
            SubStrategy = connectedModule.ModuleType == ModuleType.M30
                              ? (IProfibusSubStrategy) new ProfibusM30Strategy()
                              : connectedModule.ModuleType == ModuleType.M40
                                  ? new ProfibusM40Strategy()
                                  : throw new NotSupportedException($"PROFIBUS {connectedModule.ModuleType} is not supported by the {GetType().Name}.");
        }

        internal IProfibusSubStrategy SubStrategy { get; set; }

        public void Setup()
        {
            const string moduleType = "PROFIBUS";

            AnybusLogger.Info($"Started setup for {moduleType} module.");

            try
            {
                // The module-specific writes happen in the sub-strategy; this wrapper only logs
                // and rethrows.
                SubStrategy.Setup(_configuration);

                AnybusLogger.Info($"Finished setup for {moduleType} module.");
            }
            catch (Exception e)
            {
                AnybusLogger.Exception(e, $"An error occured during setup for {moduleType} module...");
                throw;
            }
        }

        public void ValidateConfiguration()
        {
            // Valid node IDs are 1 through 125 inclusive; for example, 0 or 126 throws before the
            // sub-strategy is consulted.
            if (_configuration.NodeId < 1 || _configuration.NodeId > 125)
            {
                var sb = new StringBuilder();

                sb.AppendLine("The PROFIBUS configuration is not valid.");
                sb.AppendLine($"The node ID must be between 1 and 125, but was is {_configuration.NodeId}.");
                // The configuration's own string form is appended in parentheses to the exception
                // message.
                sb.Append($"({_configuration})");

                throw new AnybusSetupException(sb.ToString());
            }

            // Reached only after the node ID check passes.
            SubStrategy.ValidateConfiguration(_configuration);
        }

        public byte[] ProcessOutgoingData(byte[] outgoingData)
        {
            // PROFIBUS data needs no byte reordering here, so both directions return the same
            // array instance.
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
