using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cynerix.iM2.General.Tasks;
using Xunit;

namespace Cynerix.iM2.General.Tests
{
    public class TasksTests
    {
        [Fact]
        public void Consumer_runs_posted_work_in_order_on_its_thread_and_stops_on_close()
        {
            // The consumer's thread takes the given name.
            var consumer = new Consumer("worker");
            var seen = new List<int>();
            var threads = new List<string>();
            for (int i = 0; i < 20; i++)
                consumer.Post(n => { seen.Add(n); threads.Add(Thread.CurrentThread.Name); }, i);   // typed Post<T>
            // Send blocks until the callback has run on the worker and returns its value.
            var sendThread = consumer.Send(() => Thread.CurrentThread.Name);
            var thread = consumer.InternalThread;
            // Close ends the thread. Any later Post throws ObjectDisposedException.
            consumer.Close();

            Assert.Equal("worker", sendThread);
            Assert.Equal(Enumerable.Range(0, 20), seen);
            Assert.All(threads, name => Assert.Equal("worker", name));
            Assert.False(thread.IsAlive);
            Assert.Throws<ObjectDisposedException>(() => consumer.Post(() => { }));
        }

        [Fact]
        public void Consumer_close_runs_work_that_a_running_callback_posts()
        {
            var consumer = new Consumer();
            var started = new ManualResetEventSlim();
            var ran = new ManualResetEventSlim();
            // The 300 ms sleep keeps this callback running while Close starts. Its nested Post
            // must still run before Close returns.
            consumer.Post(() => { started.Set(); Thread.Sleep(300); consumer.Post(() => ran.Set()); });
            started.Wait();
            // Close runs on a background thread so that a hang fails the 5 s Join instead of
            // blocking the run.
            var closer = new Thread(consumer.Close) { IsBackground = true };
            closer.Start();

            Assert.True(closer.Join(5000));
            Assert.True(ran.IsSet);
        }

        [Fact]
        public void Consumer_send_rethrows_the_callback_failure_and_keeps_running()
        {
            using (var consumer = new Consumer())
            {
                // The callback's exception reaches the caller wrapped in
                // TargetInvocationException.
                var error = Assert.Throws<TargetInvocationException>(() => consumer.Send(() => { throw new InvalidOperationException("boom"); }));
                Assert.Equal("boom", error.InnerException.Message);
                // A failing Post is not rethrown. The consumer keeps serving, as the next Send
                // shows.
                consumer.Post(() => { throw new InvalidOperationException("fire and forget"); });
                Assert.Equal(42, consumer.Send(() => 42));
            }
        }

        /// <summary>
        /// Logs every run and stop. With fail set, it throws from OnRun after logging.
        /// </summary>
        private class Step : RunnableTask
        {
            private readonly List<string> _log;
            private readonly bool _fail;
            public Step(string name, List<string> log, bool fail = false) { _name = name; _log = log; _fail = fail; }
            private readonly string _name;
            public override string Name { get { return _name; } }
            protected override void OnRun(IDictionary state)
            {
                _log.Add("run " + Name);
                if (_fail) throw new InvalidOperationException(Name + " failed");
            }
            protected override void OnStop() { _log.Add("stop " + Name); }
        }

        [Fact]
        public void Executor_runs_children_in_order_and_stops_them_in_reverse()
        {
            var log = new List<string>();
            var executor = new Executor { new Step("a", log), new Step("b", log), new Step("c", log) };
            var state = new Hashtable();
            executor.Run(state);
            // Every child gets the same state dictionary that was passed to Run.
            Assert.Same(state, executor[1].State);
            executor.Stop();
            Assert.Equal(new[] { "run a", "run b", "run c", "stop c", "stop b", "stop a" }, log);
        }

        [Fact]
        public void Executor_failure_stops_started_children_in_reverse_and_throws_the_root_cause()
        {
            var log = new List<string>();
            // c fails, so d never runs. c itself is stopped too, then b and a.
            var executor = new Executor { new Step("a", log), new Step("b", log), new Step("c", log, fail: true), new Step("d", log) };
            // The failing child's exception comes back as the inner exception.
            var error = Assert.Throws<RunnableException>(() => executor.Run(new Hashtable()));
            Assert.Equal("c failed", error.InnerException.Message);
            Assert.Equal(new[] { "run a", "run b", "run c", "stop c", "stop b", "stop a" }, log);
            Assert.False(executor.IsRunning);
        }
    }
}
