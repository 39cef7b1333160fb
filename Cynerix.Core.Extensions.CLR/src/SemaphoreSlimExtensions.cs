/*
 * Turns SemaphoreSlim entry into disposable tokens whose Dispose releases one count. The plain
 * Access waits synchronously for up to thirty seconds and throws if no count is free by then. The
 * overload taking a cancellation token starts WaitAsync in the token's constructor, awaits it
 * without a time limit, and returns the token only after the wait has finished.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Extensions.CLR
{
	public static class SemaphoreSlimExtensions
	{
		[DebuggerStepThrough]
		public static IDisposable Access(this SemaphoreSlim obj)
		{
			return new AccessToken(obj);
		}

		[DebuggerStepThrough]
		public static async Task<IDisposable> Access(this SemaphoreSlim obj, CancellationToken cancellationToken)
		{
			var token = new AsyncAccessToken(obj, cancellationToken);
			// If the token is cancelled, this await throws and no token reaches the caller.
			await token.WaitHandle;
			return token;
		}

		[DebuggerStepThrough]
		private sealed class AccessToken : IDisposable
		{
			private readonly SemaphoreSlim _sync;
			private static readonly TimeSpan WaitDuration = TimeSpan.FromSeconds(30);

			public AccessToken(SemaphoreSlim sync)
			{
				if (sync.Wait(WaitDuration))
				{
					_sync = sync;
					return;
				}

				// The wait timed out, so no count was taken and no token exists to release one.
				throw new SynchronizationLockException($"Cannot obtain read rights. (waited for {WaitDuration})");
			}

			public void Dispose()
			{
				_sync.Release();
			}
		}

		[DebuggerStepThrough]
		private sealed class AsyncAccessToken : IDisposable
		{
			private readonly SemaphoreSlim _sync;
			internal Task WaitHandle { get; }

			public AsyncAccessToken(SemaphoreSlim sync, in CancellationToken cancellationToken)
			{
				_sync = sync;
				WaitHandle = sync.WaitAsync(cancellationToken);
			}

			public void Dispose()
			{
				var waiter = WaitHandle;
				// Releases only after a wait that actually obtained a count; a canceled or faulted
				// wait took nothing.
				if (waiter != null && waiter.IsCompleted && !waiter.IsCanceled && !waiter.IsFaulted)
				{
					_sync.Release();
				}

				WaitHandle.Dispose();
			}
		}
	}
}
