/*
 * Sleeps for a given span in short slices and checks the cancellation token between slices, so a
 * cancellation ends the wait early. The default slice is 50 ms.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Cynerix.Core.Protocols.Rvp.Utilities
{
    public static class ThreadExtensions
    {
        public static void Sleep(TimeSpan timespan, CancellationToken cts)
        {
            Sleep(timespan, TimeSpan.FromMilliseconds(50), cts);
        }

        public static void Sleep(TimeSpan timespan, TimeSpan interval, CancellationToken cts)
        {
            // A span shorter than one slice sleeps once and never checks the token.
            if (timespan < interval)
            {
                System.Threading.Thread.Sleep(timespan);
                return;
            }

            var sw = new Stopwatch();
            sw.Start();
            // The last slice can overshoot: 120 ms with 50 ms slices sleeps three slices, about
            // 150 ms.
            while (sw.Elapsed < timespan)
            {
                if (cts.IsCancellationRequested)
                {
                    sw.Stop();
                    return;
                }

                System.Threading.Thread.Sleep(interval);
            }
        }
    }
}
