using System;
using System.Threading.Tasks;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Common.Parameters;
using Cynerix.iM2.Wireless.Driver;
using WirelessReceiver;
using Xunit;

namespace Cynerix.iM2.Wireless.Driver.Tests
{
    /// <summary>The receiver box stand-in on a pseudo-terminal and a driver on its port.</summary>
    public sealed class ReceiverFixture : IDisposable
    {
        public ReceiverBox Box { get; } = new ReceiverBox(7);

        public IWirelessDriver Driver { get; }

        public ReceiverFixture()
        {
            Driver = WirelessDriverFactory.Instance.GetDriver(new SerialSettings(Box.PortName));
        }

        /// <summary>Puts the module in range and accepts it once the driver reports it as new.</summary>
        public T Accept<T>(ProbeModule probe, byte maxMissingSamples = 20) where T : class, IDipModule
        {
            // Completes only once. TrySetResult ignores later reports of the same module.
            var found = new TaskCompletionSource<T>();
            Action<IDipModule> report = m => { if (m.MAC == probe.Mac) found.TrySetResult(m as T); };
            // There are handlers for both kinds because the probe may be reported as grey or
            // orange. Both feed the same MAC check.
            Action<IGreyModule> grey = m => report(m);
            Action<IOrangeModule> orange = m => report(m);
            // Subscribed before the module is added, so its first report cannot be missed.
            Driver.NewGreyModule += grey;
            Driver.NewOrangeModule += orange;
            Box.AddModule(probe);
            Assert.True(found.Task.Wait(5000), "module not reported");
            // Unsubscribed so handlers do not pile up across calls.
            Driver.NewGreyModule -= grey;
            Driver.NewOrangeModule -= orange;
            // Null if the module was reported as a kind other than T.
            var module = found.Task.Result;
            module.Accept(new DipModuleParameters(maxMissingSamples, 5000, 2000));
            return module;
        }

        public void Dispose()
        {
            Driver.Dispose();
            Box.Dispose();
        }
    }
}
