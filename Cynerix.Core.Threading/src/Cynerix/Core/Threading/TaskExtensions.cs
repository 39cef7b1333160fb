/*
 * Lets a caller stop awaiting a task when a token fires, without cancelling the task itself. Each
 * WaitAsync overload first tries two shortcuts, then hands off to WaitCore. WaitCore races the
 * task against a TaskCompletionSource that the token's registration cancels, and returns whichever
 * of the two finishes first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading
{
    public static class TaskExtensions
    {
        public static Task WaitAsync(this Task @this, CancellationToken cancellationToken)
        {
            // A token that can never fire cannot change the outcome, so the original task is
            // returned as is, with no allocation.
            if (!cancellationToken.CanBeCanceled)
                return @this;
            // An already-cancelled token yields a cancelled task at once, even if the task has
            // already completed.
            if (cancellationToken.IsCancellationRequested)
                return Task.FromCanceled(cancellationToken);

            return WaitCore(@this, cancellationToken);
        }


        public static Task<TSource> WaitAsync<TSource>(this Task<TSource> @this, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled)
                return @this;
            if (cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<TSource>(cancellationToken);

            return WaitCore(@this, cancellationToken);
        }


        internal static async Task WaitCore(Task task, CancellationToken cancellationToken)
        {
            // RunContinuationsAsynchronously keeps the code after the await from running inline
            // inside the token's Cancel call.
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The registration is disposed when WaitCore returns, so a long-lived token does not
            // keep the completion source alive.
            using var registration = cancellationToken.Register(
                                                                state =>
                                                                {
                                                                    var @this = (TaskCompletionSource<object>)state;
                                                                    @this.TrySetCanceled(cancellationToken);
                                                                },
                                                                tcs
                                                               );

            // WhenAny returns the task that finished first, and awaiting it rethrows that task's
            // fault or cancellation. If the token wins, a TaskCanceledException surfaces here
            // while the original task keeps running.
            await (await Task.WhenAny(task, tcs.Task)
                             .ConfigureAwait(false))
                            .ConfigureAwait(false);
        }


        internal static async Task<TSource> WaitCore<TSource>(Task<TSource> task, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<TSource>(TaskCreationOptions.RunContinuationsAsynchronously);

            using var registration = cancellationToken.Register(
                                                                state =>
                                                                {
                                                                    var @this = (TaskCompletionSource<TSource>)state;
                                                                    @this.TrySetCanceled(cancellationToken);
                                                                },
                                                                tcs
                                                               );

            // Same race as the non-generic WaitCore; if the task wins, its own result or exception
            // is passed through.
            return await (await Task.WhenAny(task, tcs.Task)
                                    .ConfigureAwait(false))
                                    .ConfigureAwait(false);
        }
    }
}
