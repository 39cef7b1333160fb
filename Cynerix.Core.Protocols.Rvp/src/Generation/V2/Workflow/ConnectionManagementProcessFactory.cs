/*
 * Creates connection-management processes, keeping the logger and interaction-level manager from
 * its constructor and taking the dispatch bridge, physical, executor and configuration on each
 * call. RvpDriver passes itself as the logger.
 */
namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow
{
    using Cynerix.Core.Protocols.Rvp.Utilities;
    using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;

    internal class ConnectionManagementProcessFactory : IConnectionManagementProcessFactory
    {
        public ConnectionManagementProcessFactory(IRvpLogger logger, IOperatableInteractionLevelManager interactionLevelManager)
        {
            _logger                 = logger;
            _interactionLevelManager = interactionLevelManager;
        }
        
        private readonly IRvpLogger                      _logger;
        private readonly IOperatableInteractionLevelManager _interactionLevelManager;

        public IConnectionManagementProcess Create(IAutoEventDispatcher generalProcessDispatchBridge, IPhysicalRvp physical, ICommandExecutor commandExecutor, RvpConfiguration configuration)
        {
            // Each call builds a new process; nothing is cached between calls.
            return new ConnectionManagementProcess(generalProcessDispatchBridge, physical, commandExecutor, _logger, configuration, _interactionLevelManager);
        }
    }
}
