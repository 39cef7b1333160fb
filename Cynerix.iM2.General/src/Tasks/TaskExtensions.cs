using System;
using System.Threading;

namespace Cynerix.iM2.General.Tasks
{
	/// <summary>
	/// Extension methods for <see cref="SynchronizationContext"/>.
	/// </summary>
	public static class TaskExtensions
	{
		/// <summary>
		/// Extension method to help in the use of <see cref="SynchronizationContext.Post"/> 
		/// with <see cref="Action"/>.
		/// </summary>
		/// <param name="target">Target that the post will be executed.</param>
		/// <param name="action">Action that will be executed by the post.</param>
		public static void Post(this SynchronizationContext target, Action action)
		{
			// Adapts the Action to SendOrPostCallback; the state is null.
			target.Post((args) => action(), null);
		}

		/// <summary>
		/// Extension method to help in the use of <see cref="SynchronizationContext.Post"/> 
		/// with <see cref="Action{TArg}"/>.
		/// </summary>
		/// <typeparam name="TArg"></typeparam>
		/// <param name="target">Target that the post will be executed.</param>
		/// <param name="action">Action that will be executed by the post.</param>
		/// <param name="arg">Argument that will be passed for the action.</param>
		public static void Post<TArg>(this SynchronizationContext target, Action<TArg> action, TArg arg)
		{
			// arg passes through the object state and is cast back, so value types round-trip.
			target.Post((args) => action((TArg)args), arg);
		}

		/// <summary>
		/// Extension method to help in the use of <see cref="SynchronizationContext.Send"/> 
		/// with <see cref="Action"/>.
		/// </summary>
		/// <param name="target">Target that the send will be executed.</param>
		/// <param name="action">Action that will be executed by the send.</param>
		public static void Send(this SynchronizationContext target, Action action)
		{
			// Exceptions depend on the target context; Consumer wraps them in
			// TargetInvocationException.
			target.Send((args) => action(), null);
		}

		/// <summary>
		/// Extension method to help in the use of <see cref="SynchronizationContext.Send"/> 
		/// with <see cref="Action{TArg}"/>.
		/// </summary>
		/// <typeparam name="TArg"></typeparam>
		/// <param name="target">Target that the send will be executed.</param>
		/// <param name="action">Action that will be executed by the send.</param>
		/// <param name="arg">Argument that will be passed for the action.</param>
		public static void Send<TArg>(this SynchronizationContext target, Action<TArg> action, TArg arg)
		{
			target.Send((args) => action((TArg)args), arg);
		}

		/// <summary>
		/// Extension method to help in the use of <see cref="SynchronizationContext.Send"/> 
		/// with <see cref="Func{TResult}"/>.
		/// </summary>
		/// <param name="target">Target that the send will be executed.</param>
		/// <param name="function">Function that will be executed by the send.</param>
		public static TResult Send<TResult>(this SynchronizationContext target, Func<TResult> function)
		{
			TResult result = default(TResult);
			// result is read after Send returns. This relies on the context running the callback
			// before returning; otherwise default(TResult) is returned.
			target.Send((args) => { result = function(); }, null);
			return result;
		}

		/// <summary>
		/// Extension method to help in the use of <see cref="SynchronizationContext.Send"/> 
		/// with <see cref="Func{TArg, TResult}"/>.
		/// </summary>
		/// <typeparam name="TArg"></typeparam>
		/// <param name="target">Target that the send will be executed.</param>
		/// <param name="function">Function that will be executed by the send.</param>
		/// <param name="arg">Argument that will be passed for the function.</param>
		public static TResult Send<TArg, TResult>(this SynchronizationContext target, Func<TArg, TResult> function, TArg arg)
		{
			TResult result = default(TResult);
			// Same closure pattern as above, with arg passed through the state.
			target.Send((args) => { result = function((TArg)args); }, arg);
			return result;
		}
	}
}
