/*
 * Runs the RVP connection as a state machine with four registered states and one place driver for
 * each configured place. The driver calls Initialize, which builds the place drivers and enters
 * InitState; everything that needs the workflow reaches it through the shared dispatch bridge.
 * Physical link changes are reported by a ConnectionMonitor to this class and turned into events
 * on the bridge, while Update methods raise the status events the driver subscribes to. Stop
 * detaches the monitor and deactivates the components; Dispose then disposes the place drivers.
 */
namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow
{
    using System;
    using System.Collections.Generic;
    using Cynerix.Core.Protocols.Rvp.Commands;
    using Cynerix.Core.Protocols.Rvp.ConnectionManagement;
    using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
    using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place;
    using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.States;
    using Cynerix.Core.Protocols.Rvp.Utilities;
    using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;
    using Cynerix.Core.Workflow;
    using Cynerix.Core.Workflow.Contracts;

    internal class ConnectionManagementProcess : StateMachineBase, IConnectionManagementProcess, ILogEnabledStateMachine, IPhysicalConnectionStatusHandler
    {
        public ConnectionManagementProcess(IAutoEventDispatcher generalProcessDispatchBridge, IPhysicalRvp physical, ICommandExecutor commandExecutor, IRvpLogger logger, RvpConfiguration rvpConfiguration, IOperatableInteractionLevelManager interactionLevelManager) :
            base(new ConnectionManagementProcessLogger(logger))
        {
            // The same bridge is handed to every place driver and receives the physical link
            // events.
            _generalProcessDispatchBridge = generalProcessDispatchBridge;

            Physical              = physical;
            CommandExecutor       = commandExecutor;
            RvpLogger             = logger;
            RvpConfiguration      = rvpConfiguration;
            InteractionLevelManager = interactionLevelManager;

            // The monitor gets this process as its link-status handler, so its reports arrive at
            // HandleConnectionLost and HandleConnectionEstablished.
            ConnectionMonitor = new ConnectionMonitor(this, RvpLogger);
            
            // Registration only makes the states known; the machine enters InitState in
            // Initialize.
            Register(new InitState(this));
            Register(new DisconnectedState(this));
            Register(new ConnectingState(this));
            Register(new ConnectedState(this));
        }
        
        private readonly IAutoEventDispatcher _generalProcessDispatchBridge;

        public void Initialize()
        {
            var placeDrivers = new List<IRvpPlaceDriver>();

            foreach (var place in RvpConfiguration.Places)
            {
                var placeDriver = new RvpPlaceDriver(place, _generalProcessDispatchBridge, CommandExecutor, RvpLogger);
                // Each place driver is initialized before it is kept; if one throws, PlaceDrivers
                // stays unset.
                placeDriver.Initialize();
                placeDrivers.Add(placeDriver);
            }

            // With no configured places this is an empty array, not null.
            PlaceDrivers = placeDrivers.ToArray();
            
            // The transition happens only after all place drivers exist.
            Transition.To<InitState>();
        }
        
        //--------------------------------------------------------------------------------
        // Events
        
        public event Action<bool> RvpInitializedChanged;
        public event Action<bool> ConnectionStatusChanged;

        //--------------------------------------------------------------------------------
        // Properties
        
        public IPhysicalRvp                     Physical                { get; }
        public ICommandExecutor                 CommandExecutor         { get; }
        public IRvpLogger                       RvpLogger               { get; }
        public RvpConfiguration                 RvpConfiguration        { get; }
        public IOperatableInteractionLevelManager   InteractionLevelManager { get; }
        public IConnectionMonitor               ConnectionMonitor       { get; set; }
        public IRvpPlaceDriver[]                PlaceDrivers            { get; set; }

        //--------------------------------------------------------------------------------
        // Interfaces

        public void UpdateRvpInitialized(bool rvpInitialized)
        {
            // RvpDriver subscribes here and ignores values that match its current flag.
            RvpInitializedChanged?.Invoke(rvpInitialized);
        }

        public void UpdateConnectionState(bool isConnected)
        {
            ConnectionStatusChanged?.Invoke(isConnected);
        }
        
        public void HandleConnectionLost()
        {
            // The event goes through the bridge to the workflow host assigned by the driver.
            _generalProcessDispatchBridge.Dispatch(new PhysicalConnectionLostEvent());
        }

        public void HandleConnectionEstablished()
        {
            _generalProcessDispatchBridge.Dispatch(new PhysicalConnectionEstablishedEvent());
        }
        
        public void Stop()
        {
            // The monitor is detached first so no link event arrives while components deactivate.
            ConnectionMonitor.Unsubscribe(Physical);
            ComponentChain.DeactivateAllComponents();
        }

        protected override void Dispose(bool disposing)
        {
            // PlaceDrivers is null when Initialize never ran.
            if (PlaceDrivers != null)
            {
                foreach (IRvpPlaceDriver driver in PlaceDrivers)
                {
                    driver.Dispose();
                }
            }
        }
    }
}
