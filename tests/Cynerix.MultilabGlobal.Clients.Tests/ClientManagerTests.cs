using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using Xunit;

// One class: the client manager and the warning list are process-wide singletons.
public class ClientManagerTests
{
    /// <summary>An in-service client, as 023's internal clients are: interests via MlgClientBase.</summary>
    private class InternalProbe : MlgClientBase, IMlgClientInternal
    {
        public readonly ConcurrentQueue<MlgOperationArgumentBase> Received = new ConcurrentQueue<MlgOperationArgumentBase>();
        /// <summary>
        /// The interest is set before Register passes ClientInterests to the manager.
        /// </summary>
        public InternalProbe(Type interest) { RegisterInterest(interest); }
        protected override void InvokeOperations(MlgOperationArgumentBase arg) { Received.Enqueue(arg); }
        public void Register(MlgClientManager manager) { manager.RegisterClient(this, UniqueClientGuid, ClientInterests); }
    }

    /// <summary>A remote client's callback channel whose calls fail; a WCF channel raises Faulted on Abort.</summary>
    private class FailingChannel : IMlgClientCallbackHandler, ICommunicationObject
    {
        /// <summary>
        /// This is the number of delivery attempts. The tests assert it stays 1 after the client is
        /// dropped or the wrapper gives up.
        /// </summary>
        public int Calls;
        /// <summary>
        /// When false, Abort only sets Aborted, so the wrapper itself, not the Faulted event, must
        /// stop further calls.
        /// </summary>
        public bool RaiseFaultedOnAbort = true;
        public readonly ManualResetEventSlim Aborted = new ManualResetEventSlim();
        public void Excecute(MlgOperationArgumentBase arg) { Interlocked.Increment(ref Calls); throw new CommunicationException("unreachable"); }
        /// <summary>
        /// Raising Faulted from Abort lets the manager learn of the failure as it would from a real
        /// channel.
        /// </summary>
        public void Abort() { Aborted.Set(); if (RaiseFaultedOnAbort) Faulted?.Invoke(this, EventArgs.Empty); }
        public event EventHandler Faulted, Closed, Closing, Opened, Opening;
        /// <summary>
        /// The state is always Opened, so only the throwing call and Faulted reveal the broken
        /// channel.
        /// </summary>
        public CommunicationState State => CommunicationState.Opened;
        public void Close() { } public void Close(TimeSpan t) { } public void Open() { } public void Open(TimeSpan t) { }
        public IAsyncResult BeginClose(AsyncCallback c, object s) => null; public IAsyncResult BeginClose(TimeSpan t, AsyncCallback c, object s) => null;
        public IAsyncResult BeginOpen(AsyncCallback c, object s) => null; public IAsyncResult BeginOpen(TimeSpan t, AsyncCallback c, object s) => null;
        public void EndClose(IAsyncResult r) { } public void EndOpen(IAsyncResult r) { }
    }

    /// <summary>
    /// SpinUntil returns false after 5 s, so Assert.True fails instead of the test hanging.
    /// </summary>
    private static bool WaitFor(Func<bool> condition)
    {
        return SpinWait.SpinUntil(condition, 5000);
    }

    [Fact]
    public void ArgumentReachesTheRegisteredClientsThatWantIt()
    {
        // A fresh manager, not Instance, so clients registered by other tests receive none of
        // these arguments.
        var manager = new MlgClientManager();
        var warnings = new InternalProbe(typeof(MlgOperationArgumentUserWarningsChanged));
        var pings = new InternalProbe(typeof(MlgOperationArgumentPing));
        warnings.Register(manager);
        pings.Register(manager);

        Assert.True(manager.Execute(new MlgOperationArgumentUserWarningsChanged()));
        Assert.True(manager.Execute(new MlgOperationArgumentError()));   // errors go to every client

        // Arrival order is kept: the warning first, then the error. The ping client gets only the
        // error.
        Assert.Equal(new[] { "MlgOperationArgumentUserWarningsChanged", "MlgOperationArgumentError" }, warnings.Received.Select(a => a.GetType().Name));
        Assert.Equal(new[] { "MlgOperationArgumentError" }, pings.Received.Select(a => a.GetType().Name));
    }

    [Fact]
    public void RemoteClientWhoseCallbackFailsIsDropped()
    {
        var manager = new MlgClientManager();
        var channel = new FailingChannel();
        // Remote interests are upper-case full type names. Calls reaching 1 shows the ping is
        // matched in this form.
        manager.RegisterClient(channel, Guid.NewGuid(), new List<string> { typeof(MlgOperationArgumentPing).FullName.ToUpperInvariant() }, "127.0.0.1");
        Assert.Single(manager.GetRemoteClientConnections());

        manager.Execute(new MlgOperationArgumentPing());

        // The client is removed after the failed call, not within Execute, so the test polls for
        // it.
        Assert.True(WaitFor(() => manager.GetRemoteClientConnections().Length == 0));
        manager.Execute(new MlgOperationArgumentPing());
        // The second ping must not reach the dropped channel.
        Assert.Equal(1, channel.Calls);
    }

    [Fact]
    public void AfterAFailedDeliveryTheSenderReportsTheClientUnreachable()
    {
        // Without the Faulted event the wrapper must fail on its own after aborting.
        var channel = new FailingChannel { RaiseFaultedOnAbort = false };
        using (var wrapper = new MlgClientWCFWrapper(channel, Guid.NewGuid(), new List<string>(), "::1"))
        {
            // The CommunicationException does not reach the caller; the channel is aborted
            // instead.
            wrapper.Excecute(new MlgOperationArgumentPing());
            Assert.True(channel.Aborted.Wait(5000));

            // Later calls throw IOException without touching the channel, so Calls stays 1.
            Assert.Throws<IOException>(() => wrapper.Excecute(new MlgOperationArgumentPing()));
            Assert.Equal(1, channel.Calls);
        }
    }

    [Fact]
    public void UserWarningIsRaisedListedAndBroadcastOnChange()
    {
        var client = new InternalProbe(typeof(MlgOperationArgumentUserWarningsChanged));
        // Instance, because the warning list broadcasts through the shared manager; the client is
        // unregistered in finally.
        client.Register(MlgClientManager.Instance);
        try
        {
            UserWarningManager.Instance.LogWarning(UserWarningType.WirelessFirmwareOutdated, Places.Place2, "v1.2");
            // The same type and place again adds neither an entry nor a broadcast: Parameters keep
            // "v1.2" and one argument arrives.
            UserWarningManager.Instance.LogWarning(UserWarningType.WirelessFirmwareOutdated, Places.Place2, "v1.3");

            var listed = UserWarningManager.Instance.GetWarnings().Single(w => w.WarningType == UserWarningType.WirelessFirmwareOutdated);
            Assert.Equal(Places.Place2, listed.Place);
            Assert.Equal(new[] { "v1.2" }, listed.Parameters);
            Assert.Single(client.Received);

            UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareOutdated, Places.Place2);

            Assert.DoesNotContain(UserWarningManager.Instance.GetWarnings(), w => w.WarningType == UserWarningType.WirelessFirmwareOutdated);
            // Removal broadcasts again, for two arguments in all.
            Assert.Equal(2, client.Received.Count);
        }
        finally
        {
            MlgClientManager.Instance.UnregisterClient(client.UniqueClientGuid);
        }
    }
}
