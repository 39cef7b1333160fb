using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading;
using Cynerix.Core.Threading.Exceptions;
using Xunit;

public class ConsumerTests
{
    [Fact]
    public void RunsPostedWorkInOrderOnItsOwnThreadAndStopsOnDispose()
    {
        var consumer = new Consumer("test");
        var order = new List<int>();
        var threads = new HashSet<int>();

        var posted = Enumerable.Range(0, 5)
            .Select(i => consumer.ExecuteAsync(_ => { order.Add(i); threads.Add(Environment.CurrentManagedThreadId); }))
            .ToArray();
        Assert.True(Task.WaitAll(posted, 5000));
        var worker = consumer.Execute(() => Thread.CurrentThread);

        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, order);
        Assert.Equal(new[] { worker.ManagedThreadId }, threads);
        Assert.NotEqual(Environment.CurrentManagedThreadId, worker.ManagedThreadId);

        consumer.Dispose();
        Assert.True(worker.Join(5000));
        Assert.Throws<ObjectDisposedException>(() => consumer.Execute(() => { }));
    }

    [Fact]
    public void WorkAfterAnAwaitingItemStillRunsOnTheConsumerThread()
    {
        using var consumer = new Consumer("test");
        var worker = consumer.Execute(() => Thread.CurrentThread);

        Assert.True(consumer.ExecuteAsync(_ => Task.Delay(50)).Wait(5000));

        Assert.Same(worker, consumer.Execute(() => Thread.CurrentThread));
    }

    [Fact]
    public async Task FailuresReachTheCallerWrapped()
    {
        using var consumer = new Consumer("test");

        var sync = Assert.Throws<ConsumeException>(() => consumer.Execute(() => throw new InvalidOperationException("boom")));
        var posted = consumer.ExecuteAsync(_ => throw new InvalidOperationException("boom"));
        await Task.WhenAny(posted, Task.Delay(5000));
        var async = Assert.IsType<ConsumeException>(posted.Exception?.InnerException);
        // A blocking call from the worker would wait for itself.
        var nested = Assert.Throws<ConsumeException>(() => consumer.Execute(() => consumer.Execute(() => { })));

        Assert.Equal("boom", sync.InnerException.Message);
        Assert.Equal("boom", async.InnerException.Message);
        Assert.IsType<ConsumerDeadlockException>(nested.InnerException);
    }

    [Fact]
    public void AddingWorkWhileAnItemRunsInThreadPoolModeDoesNotDeadlock()
    {
        var consumer = new Consumer("pool", SchedulerMode.ThreadPoolThreads);
        var inner = new TaskCompletionSource<bool>();
        var release = new ManualResetEventSlim();

        var outer = consumer.ExecuteAsync(_ =>
        {
            consumer.ExecuteAsync(__ => inner.SetResult(true));
            release.Wait(5000);
        });
        // Work added from another thread while the first item still runs.
        var fromOutside = Task.Run(() => consumer.ExecuteAsync(_ => { }));
        Thread.Sleep(100);
        release.Set();

        Assert.True(Task.WhenAll(outer, inner.Task, fromOutside).Wait(5000));

        // After an awaiting item the work goes on on the thread that ended the wait; a blocking
        // call from there would wait for itself.
        var gate = new TaskCompletionSource<bool>();
        var started = new ManualResetEventSlim();
        var awaiting = consumer.ExecuteAsync(_ => { started.Set(); return gate.Task; });
        var nested = consumer.ExecuteAsync(_ => consumer.Execute(() => { }));
        new Thread(() => { started.Wait(5000); Thread.Sleep(100); gate.SetResult(true); }) { IsBackground = true }.Start();
        var e = Assert.Throws<AggregateException>(() => nested.Wait(5000));
        Assert.IsType<ConsumerDeadlockException>(e.InnerException.InnerException);
        Assert.True(awaiting.Wait(5000));
        consumer.Dispose();
    }
}
