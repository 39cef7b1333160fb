using System;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading.Work;

/// <summary>
/// Generic work item interface which allows the <see cref="Consumer"/> internal workload
/// not distinguishing specific internal workload items.
/// </summary>
internal interface IWorkItem
{
    /// <summary>
    /// Invoke the action.
    /// </summary>
    /// <returns>A task which completes when the action completed.</returns>
    /// <remarks>
    /// This method throws an <see cref="System.Exception"/> if the internally existing action
    /// was canceled. This exception should be handled by the caller.
    /// </remarks>
    Task Invoke();

    /// <summary>
    /// Cancels the work item if it has been inactive for more than indicated by the provided referenec time.
    /// </summary>
    /// <param name="reference">The reference period of time to compare with.</param>
    /// <returns>True if the work items can be removed from the queue, false if work item should stay.</returns>
    /// <remarks>
    /// Same as with <see cref="Invoke"/> the invocation of this method results in throwing an <see cref="Exception"/> in case
    /// the internal action gets canceled inside.
    /// If the method decides to remove the work item from the queue, then the provided time reference, lastInvocation, works as
    /// the time value for comparing in order to compute the work items’ inactivity.
    /// </remarks>
    bool CancelIfOlderThan(in DateTime reference);
}
