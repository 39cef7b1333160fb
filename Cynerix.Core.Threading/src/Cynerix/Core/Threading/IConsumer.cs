using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading;

/// <summary>
/// The consumer interface which specifies functions to be implemented by an protected workbench which can be accessed concurrently.
/// </summary>
public interface IConsumer : IConsumerCore
{
    /// <summary>
    ///     Execute an action on the scheduler thread.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    void Execute(Action act);

    /// <summary>
    ///     Execute an action on the scheduler thread with an additional parameter which will be delivered to the action
    ///     invoke.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">The parameter which will be delivered to the action as <b>first</b> parameter.</param>
    /// <typeparam name="TParameter">The type of the additional parameter.</typeparam>
    void Execute<TParameter>(Action<TParameter> act, TParameter parameter);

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
    TResult Execute<TResult>(Func<TResult> func);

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
    TResult Execute<TResult, TParameter>(Func<TParameter, TResult> func, TParameter parameter);

    /// <summary>
    ///     Execute an async action on the scheduler thread in an async manner.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="cancellationToken">
    ///     The cancellation token for this call. This is an <b>additional</b> token which is linked
    ///     with the <b>general</b> cancellation token. The linked token is passed to the action.
    /// </param>
    /// <returns>A task which completes when the provided delegate completed.</returns>
    Task ExecuteAsync(Action<CancellationToken> act, CancellationToken cancellationToken);

    /// <summary>
    ///     Execute an async action on the scheduler thread with an additional parameter in an async manner.
    /// </summary>
    /// <param name="act">The delegate to invoke on the scheduler thread.</param>
    /// <param name="parameter">The parameter which will be delivered to the async act delegate as <b>first</b> parameter.</param>
    /// <param name="cancellationToken">
    ///     An additional <see cref="CancellationToken"/> which will be used <b>in addition</b> to
    ///     the <see cref="IConsumer.CancellationToken"/> of this object’s instance.
    /// </param>
    /// <returns></returns>
    Task ExecuteAsync<TParameter>(Action<TParameter, CancellationToken> act, TParameter parameter, CancellationToken cancellationToken);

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
    Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, TResult> func, CancellationToken cancellationToken);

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
    Task<TResult> ExecuteAsync<TResult, TParameter>(Func<TParameter, CancellationToken, TResult> func, TParameter parameter,
        CancellationToken cancellationToken);
}
