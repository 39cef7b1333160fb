/*
 * Final step before the wire. Send checks the command with the interaction level manager,
 * serializes it, logs it and writes the bytes to the physical connection. A command the manager
 * refuses is dropped silently, and an already completed task is returned.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    internal class PhysicalProxy : IPhysicalProxy
    {
        private readonly IInteractionLevelManager _interactionManager;
        private readonly IRvpLogger _logger;

        public PhysicalProxy(IPhysicalRvp connection, IInteractionLevelManager interactionManager, IRvpLogger logger)
        {
            Connection = connection;
            _interactionManager = interactionManager;
            _logger = logger;
        }

        public IPhysicalRvp Connection { get; }
        public bool LogSamples { get; set; }

        public Task Send(IRvpSerializableCommand command)
        {
            if (!_interactionManager.IsSupported(command))
            {
                return TaskExtensions.CompletedTask;
            }

            // Serialization runs before the try, so exceptions from GetNetworkBytes reach the
            // caller.
            var buffer = command.GetNetworkBytes();
            try
            {
                // && binds tighter than ||, so this reads as (sample && LogSamples) || not sample.
                // Every non-sample command is logged, and sample commands only when LogSamples is
                // on.
                if (command is SampleCommand
                    && LogSamples || !(command is SampleCommand))
                {
                    _logger.LogData(TraceEventType.Verbose, $"Send {command.RetrievePayloadInformation()}");
                }

                return Connection.WriteAsync(buffer);
            }
            catch
            {
                // Only exceptions thrown synchronously while logging or starting WriteAsync land
                // here; a fault inside the returned task is not caught.
                _logger.LogData(TraceEventType.Information, $"Failure sending {command.RetrievePayloadInformation()}");
                return TaskExtensions.CompletedTask;
            }
        }
    }
}
