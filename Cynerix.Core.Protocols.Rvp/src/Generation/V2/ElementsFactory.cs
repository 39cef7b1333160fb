/*
 * Builds the V2 generation parts: a new event dispatcher, a physical proxy over a physical
 * connection, a command executor, and a data transmission proxy. The logger passed to the
 * constructor is shared by the physical proxy and the command executor. The physical proxy
 * produced here is the kind of object the executor and transmission proxy overloads take, so the
 * parts can be chained.
 */
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    internal class ElementsFactory : IElementsFactory
    {
        private readonly IRvpLogger _logger;

        public ElementsFactory(IRvpLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Each call returns a new dispatcher rather than a shared one.
        /// </summary>
        public AutoEventDispatcher CreateDispatchBridge()
        {
            return new AutoEventDispatcher();
        }

        public IPhysicalProxy Create(IPhysicalRvp physical, IInteractionLevelManager interactionLevelManager)
        {
            return new PhysicalProxy(physical, interactionLevelManager, _logger);
        }

        public ICommandExecutorProcessor Create(IPhysicalProxy physical)
        {
            return new CommandExecutor(physical, _logger);
        }

        public IDataTransmissionProxy Create(IPhysicalProxy physicalProxy, IAutoEventDispatcher eventDispatcher, INativeCommandsLibrary nativeCommandsLibrary)
        {
            return new DataTransmissionProxy(physicalProxy, eventDispatcher, nativeCommandsLibrary);
        }
    }
}
