namespace Cynerix.Core.Workflow.Contracts
{
    /// <summary>A workflow the caller drives: Dispatch queues, Run processes on the caller's thread.</summary>
    public interface IPassiveWorkflow : IWorkflow
    {
    }
}
