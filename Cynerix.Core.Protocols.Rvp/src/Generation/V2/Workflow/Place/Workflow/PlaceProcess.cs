/*
 * State machine for a single place, with four registered states: initializing the connection,
 * config, idle and measuring. A Pinger for this place's Id is the first link of the component
 * chain. Ping success leaves the initializing state for Idle, and ping failure returns the machine
 * to the initializing state from any state. Both outcomes are forwarded to the general process as
 * events that carry the place Id. Stop deactivates the components and clears PlaceConnectionActive
 * but does not change the current state.
 */
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Components;
using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow.States;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;
using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Protocols.Rvp.Validation.V2;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow
{
    internal class PlaceProcess : StateMachineBase, IPlaceProcess
    {
        private readonly IAutoEventDispatcher _generalProcessDispatchBridge;

        public PlaceProcess(RvpConfiguration.Place placeConfiguration, IAutoEventDispatcher generalProcessDispatchBridge, ICommandExecutor physical, IRvpLogger logger)
        {
            _generalProcessDispatchBridge = generalProcessDispatchBridge;

            PlaceConfiguration = placeConfiguration;
            RvpLogger = logger;
            Validator = new DataValidator();
            CommandExecutor = physical;

            // The pinger receives this process and the place Id, and it becomes the first link in
            // ComponentChain.
            Pinger = new Pinger(this, PlaceConfiguration.Information.Id);
            ComponentChain.AttachFirstLink(Pinger);
            
            // Each of these state types is registered so that Transition.To<T> can move to it.
            Register(new InitializePlaceConnectionState(this));
            Register(new ConfigState(this));
            Register(new IdleState(this));
            Register(new MeasuringState(this));
        }

        public bool PlaceConnectionActive { get; set; }

        public RvpConfiguration.Place PlaceConfiguration { get; }
        public IDataValidator Validator { get; }

        public IRvpLogger RvpLogger { get; }
        public ICommandExecutor CommandExecutor { get; }
        public IComponent Pinger { get; }

        public void Start()
        {
            // The machine enters the initializing state before the pinger is activated.
            Transition.To<InitializePlaceConnectionState>();
            Pinger.Activate();
        }

        public void Stop()
        {
            ComponentChain.DeactivateAllComponents();
            PlaceConnectionActive = false;
        }

        public void HandleInternalPingSuccess()
        {
            // Only the initializing state is left on success; in Config, Idle or Measuring a
            // success just forwards the event.
            if (CurrentState is InitializePlaceConnectionState)
            {
                Transition.To<IdleState>();
            }

            _generalProcessDispatchBridge.Dispatch(new PingSuccessEvent(PlaceConfiguration.Information.Id));
        }

        public void HandleInternalPingFailed()
        {
            // A failure returns to the initializing state from any state, including Idle or
            // Measuring, before the failure is reported upward.
            Transition.To<InitializePlaceConnectionState>();

            _generalProcessDispatchBridge.Dispatch(new PingFailedEvent(PlaceConfiguration.Information.Id));
        }
    }
}
