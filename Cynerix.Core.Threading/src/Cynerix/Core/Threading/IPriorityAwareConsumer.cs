using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading;

/// <summary>
/// Consumer interface which is implemented by an async protected threaded workbench which can be accessed concurrently and
/// which allows for handling actions with different priority.
/// </summary>
/// <typeparam name="TPriority">The type which defines different priority levels. This type <b>must</b> be a numeric enumeration where
/// semantics are directed from small to high priority level. In that sense, the priority level that’s queried by
/// <see cref="GetCountForPriority"/> and set by the <i>ExecuteAsync</i> methods are supposed to be ascending and numeric
/// in terms of C#'s enumeration semantic. This way a priority is represented by a <b>simple integer value</b> so that code can
/// easily compare priority levels using the less-than or greater-than operator. For example <code>if(priority &lt; otherPriority)</code>.</typeparam>
public interface IPriorityAwareConsumer<in TPriority> : IConsumerCore where TPriority : Enum
{
    /// <summary>
    ///     Execute an async action on the scheduler thread in an async manner.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="priority">The priority which this action shall have during execution.</param>
    /// <param name="cancellationToken">
    ///     The cancellation token for this call. This is an <b>additional</b> token which is linked
    ///     with the <b>general</b> cancellation token. The linked token is passed to the action.
    /// </param>
    /// <returns>A task which completes when the provided delegate completed.</returns>
    Task ExecuteAsync(Action<CancellationToken> act, TPriority priority, CancellationToken cancellationToken);

    /// <summary>
    ///     Execute an async action on the scheduler thread with an additional parameter in an async manner.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">The parameter which will be delivered to the async act delegate as <b>first</b> parameter.</param>
    /// <param name="priority">The priority which this action shall have during execution.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumerCore.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <returns></returns>
    Task ExecuteAsync<TParameter>(Action<TParameter, CancellationToken> act, TParameter parameter, TPriority priority,
        CancellationToken cancellationToken);

    /// <summary>
    ///     Execute an async function on the scheduler thread which provides a result value for further processing.
    /// </summary>
    /// <param name="func">The delegate to invoke on the scheduler thread.</param>
    /// <param name="priority">The priority which this action shall have during execution.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumerCore.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <typeparam name="TResult">The type of the result value.</typeparam>
    /// <returns>A <see cref="Task{T}"/> which completes once the delegate completed. It provides the desired result.</returns>
    Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, TResult> func, TPriority priority, CancellationToken cancellationToken);

    /// <summary>
    ///     Asynchronously execute a function on the scheduler thread which provides a result value for further processing.
    /// </summary>
    /// <param name="func">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">An additional parameter which shall be passed to the delegate as <b>first</b> parameter.</param>
    /// <param name="priority">The priority which this action shall have during execution.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumerCore.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <typeparam name="TResult">The type of the result value.</typeparam>
    /// <typeparam name="TParameter">The type of the additional parameter.</typeparam>
    /// <returns>A <see cref="Task{T}"/> which completes once the delegate completed. It provides the desired result.</returns>
    Task<TResult> ExecuteAsync<TResult, TParameter>(Func<TParameter, CancellationToken, TResult> func,
        TParameter parameter, TPriority priority,
        CancellationToken cancellationToken);

    /// <summary>
    /// Gets the amount of pending work items for the specified priority level.
    /// </summary>
    /// <param name="priority">The priority to query for.</param>
    /// <returns>The amount of pending work items at this time.</returns>
    int GetCountForPriority(TPriority priority);
}
