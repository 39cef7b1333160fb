using System;
using Cynerix.Core.Protocols.Rvp.ConnectionManagement;
using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place;
using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow
{
    internal interface IConnectionManagementProcess : IStateMachine
    {
        /// <summary>
        /// Both events pass the new value directly as their argument.
        /// </summary>
        event Action<bool> RvpInitializedChanged;
        event Action<bool> ConnectionStatusChanged;

        IPhysicalRvp Physical { get; }
        ICommandExecutor CommandExecutor { get; }
        IRvpLogger RvpLogger { get; }
        RvpConfiguration RvpConfiguration { get; }
        IOperatableInteractionLevelManager InteractionLevelManager { get; }
        /// <summary>
        /// ConnectionMonitor and PlaceDrivers have setters, so they are assigned after creation.
        /// </summary>
        IConnectionMonitor ConnectionMonitor { get; set; }
        IRvpPlaceDriver[] PlaceDrivers { get; set; }

        void UpdateRvpInitialized(bool rvpInitialized);
        void UpdateConnectionState(bool isConnected);
        void Initialize();
        void Stop();
    }

    internal interface IConnectionManagementProcessFactory
    {
        /// <summary>
        /// The factory takes neither a monitor nor place drivers; those are set on the result
        /// afterwards.
        /// </summary>
        IConnectionManagementProcess Create(IAutoEventDispatcher generalProcessDispatchBridge, IPhysicalRvp physical, ICommandExecutor commandExecutor, RvpConfiguration configuration);
    }
}
