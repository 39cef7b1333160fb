namespace Cynerix.Core.Workflow.Contracts
{
    /// <summary>A workflow with its own thread: events dispatched are processed there.</summary>
    public interface IActiveWorkflow : IWorkflow, IActiveEventDispatcher
    {
    }
}
