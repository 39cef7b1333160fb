/*
 * Wraps SynchronizationContext.Send and Post so callers can pass parameterless or value-returning
 * delegates. Send runs the delegate synchronously on the target context and hands back its result
 * through a captured local. The long Post overload runs the work asynchronously on target, then
 * delivers either the result to c or the exception to e on the callback context cb. It uses Post
 * or Send for that delivery as postCb chooses, and the shorter overloads adapt to these two.
 */
using System;
using System.Threading;

namespace DeployAgent.Utils
{
    public static class SynchronizationContextExtensions
    {
        public static TResult Send<TResult>(this SynchronizationContext target,
            Func<object, TResult> d, object state)
        {
            TResult returnValue = default(TResult);
            // Send blocks until the delegate finishes, so returnValue is assigned before it is
            // returned.
            target.Send(x =>
            {
                returnValue = d(x);
            }, state);

            return returnValue;
        }

        public static void Post<TResult>(this SynchronizationContext target,
            Func<object, TResult> d, object state,
            Action<TResult> c, Action<Exception> e, SynchronizationContext cb, bool postCb)
        {
            TResult returnValue = default(TResult);
            target.Post(x =>
            {
                Exception exception = null;
                try
                {
                    returnValue = d(x);
                }
                catch (Exception ex)
                {
                    // With no error handler the exception is rethrown on the target context
                    // instead of being reported.
                    if (e == null)
                    {
                        throw;
                    }

                    exception = ex;
                }

                if (exception == null)
                {
                    if (postCb)
                    {
                        // The result travels as the state argument and is cast back to TResult in
                        // the callback.
                        cb.Post(y => c((TResult)y), returnValue);
                    }
                    else
                    {
                        cb.Send(y => c((TResult)y), returnValue);
                    }
                }
                else
                {
                    if (postCb)
                    {
                        cb.Post(y => e((Exception)y), exception);
                    }
                    else
                    {
                        cb.Send(y => e((Exception)y), exception);
                    }
                }
            }, state);
        }

        public static void Send(this SynchronizationContext target, Action d)
        {
            target.Send(x => d(), null);
        }

        public static TResult Send<TResult>(this SynchronizationContext target,
            Func<TResult> d)
        {
            return target.Send<TResult>(x => d(), null);
        }

        public static void Post(this SynchronizationContext target, Action d)
        {
            target.Post(x => d(), null);
        }

        public static void Post<TResult>(this SynchronizationContext target,
            Func<TResult> d, Action<TResult> c, Action<Exception> e, SynchronizationContext cb, bool postCb)
        {
            target.Post(x => d(), null, c, e, cb, postCb);
        }
    }
}
