using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading;

/// <summary>
/// A manual reset event that is awaited: every wait ends once it is set, until it is reset.
/// </summary>
internal sealed class AsyncManualResetEvent
{
    private readonly object _sync = new object();
    private TaskCompletionSource<bool> _tcs = NewSource();

    public AsyncManualResetEvent(bool initialState)
    {
        if (initialState)
            _tcs.TrySetResult(true);
    }

    public Task WaitAsync(CancellationToken cancellationToken)
    {
        lock (_sync)
            return _tcs.Task.WaitAsync(cancellationToken);
    }

    public void Set()
    {
        lock (_sync)
            _tcs.TrySetResult(true);
    }

    /// <summary>A reset while unset keeps the pending waits.</summary>
    public void Reset()
    {
        lock (_sync)
        {
            if (_tcs.Task.IsCompleted)
                _tcs = NewSource();
        }
    }

    // Continuations run asynchronously, so Set never runs a waiter's code on the setting thread.
    private static TaskCompletionSource<bool> NewSource() =>
        new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
}
