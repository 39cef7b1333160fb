using System;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Exceptions;

namespace Cynerix.Core.Threading.Testing;

/// <summary>
/// Non threaded consumer. This class is supposed to be exchanged with a <see cref="Consumer"/>
/// when running unit tests on code which uses <see cref="IConsumer"/> objects. This
/// change leads to execute all incoming calls on the calling thread. It is not accepted
/// to use this type for reasons other than unit testing.
/// </summary>
public class NonThreadedConsumer : IConsumer
{
    /// <summary>
    /// Both flags are volatile so a call on another thread sees a Dispose in progress;
    /// ThrowIfDisposed rejects calls while either flag is set.
    /// </summary>
    private volatile bool _disposing;
    private volatile bool _disposed;

    private readonly CancellationTokenSource _cts;
    /// <summary>
    /// Count of delegates currently inside a MultiAccessGuard. Any value above 1 means a delegate
    /// called back into this consumer, which MultiAccessGuard reports as a deadlock.
    /// </summary>
    private volatile int _activeWorkItems;

    /// <summary>
    /// Creates an instance of <see cref="NonThreadedConsumer"/>.
    /// </summary>
    public NonThreadedConsumer()
    {
        // Source of the general token. Linked tokens and the Task waits in the Execute methods
        // observe it, and Dispose cancels it.
        _cts = new CancellationTokenSource();
    }

    #region implement IConsumer

    /// <summary>
    ///     Gets the current count of requests which are still waiting to be executed.
    /// </summary>
    /// <value>The count of still pending requests.</value>
    public int Count
    {
        get
        {
            ThrowIfDisposed();
            // Work runs inline on the caller, so nothing is ever left pending.
            return 0;
        }
    }

    /// <summary>
    /// Returns if the calling context is the thread where the scheduling is executed at tha moment.
    /// </summary>
    /// <returns>True if the context which requests this information is the <see cref="Consumer"/> thread.</returns>
    public bool CurrentlyOnConsumerThread()
    {
        ThrowIfDisposed();

        // Always true, because every delegate runs on whichever thread calls in.
        return true;
    }

    /// <summary>
    ///     Gets a <see cref="CancellationToken"/> to ask for cancellation in downstream context.
    /// </summary>
    /// <value>The general linked cancellation token.</value>
    public CancellationToken CancellationToken
    {
        get
        {
            ThrowIfDisposed();
            return _cts.Token;
        }
    }

    /// <summary>
    ///     Execute an action on the scheduler thread.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    public void Execute(Action act)
    {
        // Every failure, including ObjectDisposedException and ConsumerDeadlockException from the
        // guard, reaches the caller wrapped in a ConsumeException.
        try
        {
            using var _ = new MultiAccessGuard(this);
            act.Invoke();
        }
        catch (Exception ex)
        {
            throw new ConsumeException(string.Empty, ex);
        }
    }

    /// <summary>
    ///     Execute an action on the scheduler thread with an additional parameter which will be delivered to the action
    ///     invoke.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">The parameter which will be delivered to the action as <b>first</b> parameter.</param>
    /// <typeparam name="TParameter">The type of the additional parameter.</typeparam>
    public void Execute<TParameter>(Action<TParameter> act, TParameter parameter)
    {
        try
        {
            using var _ = new MultiAccessGuard(this);
            act.Invoke(parameter);
        }
        catch (Exception ex)
        {
            throw new ConsumeException(string.Empty, ex);
        }
    }

    /// <summary>
    ///     Execute a function on the scheduler thread which provides a result value for further processing.
    /// </summary>
    /// <param name="func">The delegate to invoke on the scheduler thread.</param>
    /// <typeparam name="TResult">The type of the result value.</typeparam>
    /// <returns>An instance of the requested result type.</returns>
    /// <remarks>
    ///     If the intended delegate is supposed to call <i>asynchronous</i> code with an <code>await</code> statement
    ///     inside, be aware that this won’t work. In this case the delegate may not be <code>async</code> and hence it
    ///     must not use the <code>await</code> keyword to generate code like
    ///     <code>
    /// var client = new HttpCline();
    /// var result = await client.GetAsync();
    /// </code>
    ///     .
    /// </remarks>
    public TResult Execute<TResult>(Func<TResult> func)
    {
        // The guard counts this call as active until the returned Task has been waited on, so a
        // nested call during that wait is reported as a deadlock.
        try
        {
            using var _ = new MultiAccessGuard(this);
            var result = func.Invoke();

            // When the result type is Task, which at compile time redirects to this method, do wait synchronously
            // until the task completes in order to prevent deadlocks. Note that this is only the case for type "Task"
            // because we have no Task<?> constraint here.
            if (result is Task t)
                t.Wait(CancellationToken);

            // The result Task is returned as it is, already complete, so callers still await the
            // same object.
            return result;
        }
        catch (Exception ex)
        {
            // Exceptions from t.Wait arrive as AggregateException and are wrapped whole here,
            // unlike in the ExecuteAsync variants.
            throw new ConsumeException(string.Empty, ex);
        }
    }

    /// <summary>
    ///     Execute a function on the scheduler thread which provides a result value for further processing.
    /// </summary>
    /// <param name="func">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">The parameter which will be delivered to the <i>func delegate</i> as <b>first</b> parameter.</param>
    /// <typeparam name="TResult">The type of the result value.</typeparam>
    /// <typeparam name="TParameter">The type of the additional parameter.</typeparam>
    /// <returns>An instance of the requested result type.</returns>
    /// <remarks>
    ///     If the intended delegate is supposed to call <i>asynchronous</i> code with an <code>await</code> statement
    ///     inside, be aware that this won’t work. In this case the delegate may not be <code>async</code> and hence it
    ///     must not use the <code>await</code> keyword to generate code like
    ///     <code>
    /// var client = new HttpCline();
    /// var result = await client.GetAsync();
    /// </code>
    ///     .
    /// </remarks>
    public TResult Execute<TResult, TParameter>(Func<TParameter, TResult> func, TParameter parameter)
    {
        try
        {
            using var _ = new MultiAccessGuard(this);

            var result = func.Invoke(parameter);

            // When the result type is Task, which at compile time redirects to this method, do wait synchronously
            // until the task completes in order to prevent deadlocks. Note that this is only the case for type "Task"
            // because we have no Task<?> constraint here.
            if (result is Task t)
                t.Wait(CancellationToken);

            return result;
        }
        catch (Exception ex)
        {
            throw new ConsumeException(string.Empty, ex);
        }
    }

    /// <summary>
    ///     Execute an async action on the scheduler thread in an async manner.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="cancellationToken">
    ///     The cancellation token for this call. This is an <b>additional</b> token which is linked
    ///     with the <b>general</b> cancellation token. The linked token is passed to the action.
    /// </param>
    /// <returns>A task which completes when the provided delegate completed.</returns>
    public Task ExecuteAsync(Action<CancellationToken> act, CancellationToken cancellationToken = default)
    {
        // Unlike the synchronous Execute overloads, failures are returned as a faulted Task, not
        // thrown, so the async contract holds even though the work runs inline.
        try
        {
            using var _ = new MultiAccessGuard(this);

            // The linked source ends with this call, so the token given to the delegate must not
            // be kept after the delegate returns.
            using var lcts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
            act.Invoke(lcts.Token);

            // Returned only after the delegate has fully run, so the Task is already complete.
            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(new ConsumeException(string.Empty, ex));
        }
    }

    /// <summary>
    ///     Execute an async action on the scheduler thread with an additional parameter in an async manner.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">The parameter which will be delivered to the async act delegate as <b>first</b> parameter.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumer.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <typeparam name="TParameter">The type of the additional parameter.</typeparam>
    /// <returns></returns>
    public Task ExecuteAsync<TParameter>(Action<TParameter, CancellationToken> act, TParameter parameter,
        CancellationToken cancellationToken = default)
    {
        try
        {
            using var _ = new MultiAccessGuard(this);

            using var lcts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
            act.Invoke(parameter, lcts.Token);

            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(new ConsumeException(string.Empty, ex));
        }
    }

    /// <summary>
    ///     Execute an async function on the scheduler thread which provides a result value for further processing.
    /// </summary>
    /// <param name="func">The delegate to invoke on the scheduler thread.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumer.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <typeparam name="TResult">The type of the result value.</typeparam>
    /// <returns>A <see cref="Task{T}"/> which completes once the delegate completed. It provides the desired result.</returns>
    public Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, TResult> func,
        CancellationToken cancellationToken = default)
    {
        // The returned Task is always already complete, either with the result or as faulted.
        try
        {
            using var _ = new MultiAccessGuard(this);

            using var lcts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
            var result = func.Invoke(lcts.Token);

            // When the result type is Task, which at compile time redirects to this method, do wait synchronously
            // until the task completes in order to prevent deadlocks. Note that this is only the case for type "Task"
            // because we have no Task<?> constraint here.
            if (result is Task t)
                t.Wait(CancellationToken);

            return Task.FromResult(result);
        }
        catch (AggregateException ae)
        {
            // A single inner exception, usually from t.Wait, is unwrapped so the ConsumeException
            // points at the real cause. Several inner exceptions are kept together.
            if (ae.InnerExceptions.Count > 1)
                return Task.FromException<TResult>(new ConsumeException(string.Empty, ae));
            return Task.FromException<TResult>(new ConsumeException(string.Empty, ae.InnerException ?? ae));
        }
        catch (Exception ex)
        {
            return Task.FromException<TResult>(new ConsumeException(string.Empty, ex));
        }
    }

    /// <summary>
    ///     Asynchronously execute a function on the scheduler thread which provides a result value for further processing.
    /// </summary>
    /// <param name="func">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">An additional parameter which shall be passed to the delegate as <b>first</b> parameter.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumer.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <typeparam name="TResult">The type of the result value.</typeparam>
    /// <typeparam name="TParameter">The type of the additional parameter.</typeparam>
    /// <returns>A <see cref="Task{T}"/> which completes once the delegate completed. It provides the desired result.</returns>
    public Task<TResult> ExecuteAsync<TResult, TParameter>(Func<TParameter, CancellationToken, TResult> func,
        TParameter parameter,
        CancellationToken cancellationToken = default)
    {
        try
        {
            using var _ = new MultiAccessGuard(this);

            using var lcts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
            var result = func.Invoke(parameter, lcts.Token);

            // When the result type is Task, which at compile time redirects to this method, do wait synchronously
            // until the task completes in order to prevent deadlocks. Note that this is only the case for type "Task"
            // because we have no Task<?> constraint here.
            if (result is Task t)
                t.Wait(CancellationToken);

            return Task.FromResult(result);
        }
        catch (AggregateException ae)
        {
            if (ae.InnerExceptions.Count > 1)
                return Task.FromException<TResult>(new ConsumeException(string.Empty, ae));
            return Task.FromException<TResult>(new ConsumeException(string.Empty, ae.InnerException ?? ae));
        }
        catch (Exception ex)
        {
            return Task.FromException<TResult>(new ConsumeException(string.Empty, ex));
        }
    }

    /// <summary>
    ///     Wait for this consumer to become idle where the provided cancellation token is used to
    ///     cancel waiting until the wait handle will be tested the next time in case the specified
    ///     token gets canceled.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token for cancellation while waiting.</param>
    /// <returns>A task which informs about completion of the wait.</returns>
    /// <remarks>
    ///     After waiting for a consumer to become idle, there is no guarantee anymore that the consumer is idle when the
    ///     closure code (in async form await) continues. For example work items might be added by other threads in the meantime.
    ///     This depends on the timing. Same can be said for the provided cancellation token.
    /// </remarks>
    public Task WaitUntilAllIsProcessed(CancellationToken cancellationToken)
    {
        ThrowIfDisposed();

        return Task.CompletedTask;
    }

    /// <summary>
    ///     Wait for this consumer to become idle where the provided <paramref name="timeout"/> is used to
    ///     cancel waiting after the specified amount of time.
    /// </summary>
    /// <param name="timeout">A maximum amount of time to wait for the consumer to become idle.</param>
    /// <returns>A task which informs about completion of the wait.</returns>
    /// <remarks>
    ///     After waiting for a consumer to become idle, there is no guarantee anymore that the consumer is idle when the
    ///     closure code (in async form await) continues. For example work items might be added by other threads in the meantime.
    ///     This depends on the timing. Same can be said for the provided cancellation token.
    /// </remarks>
    public Task WaitUntilAllIsProcessed(TimeSpan timeout)
    {
        ThrowIfDisposed();

        return Task.CompletedTask;
    }

    /// <summary>
    ///     Clears the consumer queues from all pending requests.
    /// </summary>
    public void Clear()
    {
        ThrowIfDisposed();
    }

    #endregion

    #region IDisposable Support

    /// <summary>
    /// Also throws while Dispose is running, because _disposing is set before the guard is taken.
    /// </summary>
    private void ThrowIfDisposed()
    {
        if (_disposing || _disposed)
            throw new ObjectDisposedException(
                "The consumer is disposed. No more actions are allowed on this instance.");
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // A repeated or concurrent Dispose returns early. Two threads could still both pass this
        // check before either one sets the flag.
        if (_disposing || _disposed)
            return;

        // Set first so new calls fail at once while teardown runs.
        _disposing = true;
        // Passes skipDisposeTest because _disposing is already set. If Dispose is called from
        // inside a running delegate, the count goes above 1 and this throws
        // ConsumerDeadlockException.
        using var _ = new MultiAccessGuard(this, true);

        // Cancel before Dispose so tokens already handed out see the cancellation. Touching the
        // source after Dispose would throw.
        _cts.Cancel();
        _cts.Dispose();

        _disposed = true;
        _disposing = false;
    }

    #endregion

    /// <summary>
    /// Per-call scope. It checks for disposal, counts one active delegate, and rejects re-entry. A
    /// using statement keeps the decrement paired with the increment.
    /// </summary>
    private class MultiAccessGuard : IDisposable
    {
        private readonly NonThreadedConsumer _owner;

        public MultiAccessGuard(NonThreadedConsumer owner, bool skipDisposeTest = false)
        {
            _owner = owner;

            if (!skipDisposeTest)
                _owner.ThrowIfDisposed();

            // The increment comes before the check, and the count is lowered again when the check
            // throws, so a rejected call never leaves the count raised.
            Interlocked.Increment(ref owner._activeWorkItems);

            try
            {
                ThrowIfUnconcurrent();
            }
            catch
            {
                Interlocked.Decrement(ref owner._activeWorkItems);
                throw;
            }
        }

        private void ThrowIfUnconcurrent()
        {
            if (_owner._activeWorkItems > 1)
                throw new ConsumerDeadlockException(
                    "A consumer deadlock situation was detected. This exception was thrown to prevent that.");
        }


        public void Dispose()
        {
            Interlocked.Decrement(ref _owner._activeWorkItems);
        }
    }
}
