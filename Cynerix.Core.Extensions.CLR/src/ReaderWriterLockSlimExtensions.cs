/*
 * Wraps ReaderWriterLockSlim read, upgradeable-read and write locking in disposable tokens, so a
 * using block holds the lock for its body. Each token enters its lock in the constructor, blocking
 * without a timeout, and exits it in Dispose. The upgradeable token can hand out a write token
 * through the same Write extension.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Cynerix.Core.Extensions.CLR
{
	public static class ReaderWriterLockSlimExtensions
	{
		[DebuggerStepThrough]
		public static IDisposable Read(this ReaderWriterLockSlim obj)
		{
			return new ReadLockToken(obj);
		}

		[DebuggerStepThrough]
		public static ReadUpgradableLockToken ReadUpgradable(this ReaderWriterLockSlim obj)
		{
			return new ReadUpgradableLockToken(obj);
		}

		[DebuggerStepThrough]
		public static IDisposable Write(this ReaderWriterLockSlim obj)
		{
			return new WriteLockToken(obj);
		}


		[DebuggerStepThrough]
		private sealed class ReadLockToken : IDisposable
		{
			private readonly ReaderWriterLockSlim _sync;

			public ReadLockToken(ReaderWriterLockSlim sync)
			{
				_sync = sync;
				sync.EnterReadLock();
			}

			public void Dispose()
			{
				_sync.ExitReadLock();
			}
		}

		[DebuggerStepThrough]
		public sealed class ReadUpgradableLockToken : IDisposable
		{
			private readonly ReaderWriterLockSlim _sync;

			public ReadUpgradableLockToken(ReaderWriterLockSlim sync)
			{
				_sync = sync;
				sync.EnterUpgradeableReadLock();
			}

			/// <summary>
			/// The returned write token should be disposed before this token, so the write lock is
			/// exited before the upgradeable read lock.
			/// </summary>
			public IDisposable Upgrade()
			{
				return _sync.Write();
			}

			/// <summary>
			/// Explicit implementation, so Dispose is reachable only through IDisposable, for
			/// example by a using statement.
			/// </summary>
			void IDisposable.Dispose()
			{
				_sync.ExitUpgradeableReadLock();
			}
		}

		private sealed class WriteLockToken : IDisposable
		{
			private readonly ReaderWriterLockSlim _sync;

			public WriteLockToken(ReaderWriterLockSlim sync)
			{
				_sync = sync;
				sync.EnterWriteLock();
			}

			public void Dispose()
			{
				_sync.ExitWriteLock();
			}
		}
	}
}
