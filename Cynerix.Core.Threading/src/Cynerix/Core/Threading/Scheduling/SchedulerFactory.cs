/*
 * Turns a SchedulerMode into the IScheduler that repeatedly calls the consumer's drain delegate,
 * naming it after the identifier with " scheduler" appended and handing on the general
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading.Scheduling;

internal static class SchedulerFactory
{
    public static IScheduler CreateScheduler(SchedulerMode mode, string identifier,
        Func<Task<bool>> consumeDelegate, ref CancellationToken generalCancellationToken)
    {
        switch (mode)
        {
            case SchedulerMode.DedicatedThread:
                // Both schedulers copy the token into a readonly field, so later changes to the
                // caller's variable are not seen.
                return new ThreadConsumerScheduler($"{identifier} scheduler", consumeDelegate,
                    in generalCancellationToken);
            case SchedulerMode.ThreadPoolThreads:
                return new TransientTaskConsumerScheduler($"{identifier} scheduler", consumeDelegate,
                    in generalCancellationToken);
            // Any other mode, CallerThread included, throws an ArgumentException whose Data
            // records the mode's name.
            default:
                throw new ArgumentException("The provided scheduler type is not supported.",
                    nameof(mode)) { Data = { { "UnsupportedScheduler", mode.ToString() } } };
        }
    }
}
