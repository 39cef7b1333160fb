namespace Cynerix.Core.Workflow.Contracts
{
    /// <summary>Marks a state machine that logs through its own workflow logger.</summary>
    public interface ILogEnabledStateMachine
    {
    }
}
