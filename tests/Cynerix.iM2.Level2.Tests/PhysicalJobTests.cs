using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.iM2.Level2.PhysicalLayer;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class PhysicalJobTests
    {
        /// <summary>A link whose writes wait until the test lets them through.</summary>
        private sealed class GatedPhysical : PhysicalBase
        {
            public readonly ManualResetEventSlim Writing = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            public override void CloseAndCleanUp() => Dispose();

            protected override void OnWrite(byte[] data)
            {
                Writing.Set();
                Release.Wait();
            }
        }

        [Fact]
        public void ASendStillQueuedWhenDisposeStartsEndsWithItsFailure()
        {
            var physical = new GatedPhysical();
            Task first = Task.Run(() => physical.Send(new byte[] { 1 }));
            Assert.True(physical.Writing.Wait(5000));
            Task second = Task.Run(() => physical.Send(new byte[] { 2 }));
            Thread.Sleep(300);
            Task dispose = Task.Run(() => physical.Dispose());
            Wait.For(() => physical.IsDisposing, disposing => disposing);
            physical.Release.Set();

            Assert.True(Task.WaitAll(new[] { first, dispose }, 5000));
            Assert.Same(second, Task.WhenAny(second, Task.Delay(5000)).Result);
            var failure = Assert.IsType<TargetInvocationException>(second.Exception.InnerException);
            Assert.IsType<InvalidOperationException>(failure.InnerException);
        }
    }
}
