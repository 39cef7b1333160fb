/*
 * Marks the place connection inactive while this state is current and active again once the
 * machine leaves it.
 */
using Cynerix.Core.Workflow;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow.States
{
    internal class InitializePlaceConnectionState : StateBase<IPlaceProcess>
    {
        public InitializePlaceConnectionState(IPlaceProcess stateMachine) : base(stateMachine)
        {
        }

        protected override void OnEnter()
        {
            StateMachine.PlaceConnectionActive = false;
        }

        protected override void OnExit()
        {
            StateMachine.PlaceConnectionActive = true;
        }
    }
}
