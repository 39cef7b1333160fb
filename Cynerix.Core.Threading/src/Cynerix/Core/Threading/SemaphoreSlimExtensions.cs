/*
 * Blocks on a SemaphoreSlim and returns a disposable token whose Dispose calls Release, so a using
 * block holds the semaphore for the body of the block.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Cynerix.Core.Threading
{
    internal static class SemaphoreSlimExtensions
    {
        [DebuggerStepThrough]
        public static IDisposable AccessBlocking(this SemaphoreSlim obj, CancellationToken cancellationToken)
        {
            return new AccessToken(obj, ref cancellationToken);
        }


        [DebuggerStepThrough]
        private sealed class AccessToken : IDisposable
        {
            private readonly SemaphoreSlim _sync;


            public AccessToken(SemaphoreSlim sync, ref CancellationToken cancellationToken)
            {
                _sync = sync;
                // Wait throws on cancellation before the constructor returns, so no token exists
                // and nothing can Release a slot that was never taken.
                sync.Wait(cancellationToken);
            }


            public void Dispose()
            {
                _sync.Release();
            }
        }
    }
}
