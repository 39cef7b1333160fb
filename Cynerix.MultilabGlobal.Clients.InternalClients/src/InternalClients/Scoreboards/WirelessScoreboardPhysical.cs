/*
 * Adapts a wireless scoreboard module to the physical RVP interface. The constructor subscribes to
 * the module's connection-lost, RSSI and data events, and Start accepts the module and launches a
 * thread that pings about once a second. Writes and pings go to one consumer and event handling to
 * another, and one shared cancellation source stops the ping loop and is passed to queued work. A
 * lost connection and Dispose both unsubscribe from the module and cancel that source. Only the
 * lost connection also reports the disconnect to the client manager and raises ConnectionLost.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Protocols.Rvp;
using Cynerix.iM2.Logging;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Common.Parameters;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    public class WirelessScoreboardPhysical : IPhysicalRvp
    {
        private IScoreboardModule _module;
        private readonly Core.Threading.IConsumer _eventConsumer;
        private readonly Core.Threading.IConsumer _writeConsumer;
        /// <summary>
        /// Holds the last ten RSSI percentages and is touched only from work queued on the event
        /// consumer.
        /// </summary>
        private readonly List<double> _rssiPercentages;
        private readonly CancellationTokenSource _cts;

        /// <summary>
        /// Set in Start; used for the disconnect log's duration and for the connection state
        /// reports.
        /// </summary>
        private DateTime _connectedSince;

        private bool _disposing;

        public bool IsDisposed { get; private set; }

        public byte PanId { get; }

        public byte PanIdSubIdentifier { get; }

        public string Identifier { get; set; }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Example: PanId 12 with sub-identifier 1 gives "12B".
        /// </summary>
        public string FullPanId => $"{PanId}{PanIdSubIdentifierHelper.ToCharacter(PanIdSubIdentifier)}";

        public event Action<Byte[]> DataReceived;

        public event Action ConnectionLost;

        public WirelessScoreboardPhysical(IScoreboardModule module, byte panId, byte panIdSubIdentifier)
        {
            // The MAC formatted as upper-case hex names both consumers and appears in the logs and
            // reports.
            Identifier = module.MAC.ToString("X");
            _eventConsumer = new Core.Threading.Consumer(GetType().Name + "_" + Identifier + " event consumer");
            _writeConsumer = new Core.Threading.Consumer(GetType().Name + "_" + Identifier + " write consumer");
            _cts = new CancellationTokenSource();
            _rssiPercentages = new List<double>();
            PanId = panId;
            PanIdSubIdentifier = panIdSubIdentifier;

            _module = module;
            _module.ConnectionLost += module_ConnectionLost;
            _module.RssiUpdate += module_RssiUpdate;
            _module.VariableDataReceived += _module_VariableDataReceived;
        }

        public void Start()
        {
            // The module is accepted before the object is marked started and before the ping
            // thread begins.
            _module.Accept(new DipModuleParameters(40, 5000, 1000));
            IsStarted = true;
            WirelessConnectionLogger.LogMessage(FullPanId + " WirelessScoreboard '" + Identifier + "' connected", TraceEventType.Information);
            _connectedSince = DateTime.Now;
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // the loop sees cancellation.
            new Thread(SendPing).Start();
        }

        public void Stop()
        {
            // Only cancels; event subscriptions and consumers stay in place until Dispose or a
            // lost connection.
            _cts?.Cancel();
        }

        public Task WriteAsync(byte[] data)
        {
            return _writeConsumer.ExecuteAsync(_ => { _module?.WriteData(data); }, _cts.Token);
        }

        private void module_ConnectionLost(object sender, EventArgs e)
        {
            _eventConsumer.Clear();
            // The place is read before unsubscribing and is used only for the log line's letter.
            // The disconnect report uses the sub-identifier through FullPanId.
            byte place = _module.RequestedPlace;
            _module.ConnectionLost -= module_ConnectionLost;
            _module.RssiUpdate -= module_RssiUpdate;
            _module.VariableDataReceived -= _module_VariableDataReceived;
            WirelessConnectionLogger.LogMessage($"{PanId}{PanIdSubIdentifierHelper.ToCharacter(place)} WirelessScoreboard '{Identifier}' disconnected (connection duration: {(DateTime.Now - _connectedSince)})",
                TraceEventType.Information);
            // Cancelling ends the ping loop on its next pass and signals work queued with this
            // token.
            _cts?.Cancel();

            // Notify client that wireless scoreboard has lost the connection (e.g. for CloudReporting)
            MlgOperationArgumentScoreboardDisconnected arg = new MlgOperationArgumentScoreboardDisconnected
            {
                PanId = FullPanId,
                ConnectionIdentifier = Identifier
            };
            MlgClientManager.Instance.Execute(arg);

            ConnectionLost?.Invoke();
        }

        private void module_RssiUpdate(object sender, WirelessEventArgs<double> e)
        {
            _eventConsumer.ExecuteAsync(_ =>
            {
                // Readings above 80 count as 100 percent, and lower ones scale linearly from 40: a
                // reading of 60 gives (60 - 40) / 40 * 100 = 50. The report carries the mean of
                // the last ten values.
                double percentage = e.Value > 80 ? 100.0 : ((e.Value - 40) / 40 * 100);
                _rssiPercentages.Add(percentage);
                if (_rssiPercentages.Count > 10)
                {
                    _rssiPercentages.RemoveAt(0);
                }

                MlgOperationArgumentWirelessScoreboardRssiUpdate arg = new MlgOperationArgumentWirelessScoreboardRssiUpdate
                {
                    ConnectionIdentifier = Identifier,
                    RssiPercentage = _rssiPercentages.Average()
                };
                MlgClientManager.Instance.Execute(arg);
            }, _cts.Token);
        }

        private void _module_VariableDataReceived(object sender, WirelessEventArgs<byte[]> e)
        {
            _eventConsumer.ExecuteAsync(_ =>
            {
                DataReceived?.Invoke(e.Value);
            }, _cts.Token);
        }

        private void SendPing()
        {
            // Each pass aims at one second. The stopwatch times the ping call and the queuing of
            // the report, and only the remainder is slept. A 300 ms ping is followed by a 700 ms
            // sleep, and a ping longer than a second by none.
            TimeSpan ping = TimeSpan.FromSeconds(1);
            Stopwatch stopWatch = new Stopwatch();
            while (true)
            {
                // Stop the ping if requested (and lost main event reference)
                if(_cts == null || _cts.IsCancellationRequested)
                {
                    break;
                }

                try
                {
                    // Break the ping loop if the connection got lost
                    if (_module == null)
                    {
                        break;
                    }

                    stopWatch.Restart();
                    _writeConsumer.Execute(() => _module.Ping());

                    _eventConsumer.ExecuteAsync(_ =>
                    {
                        MlgOperationArgumentWirelessScoreboardConnectionState arg = new MlgOperationArgumentWirelessScoreboardConnectionState
                        {
                            PanId = FullPanId,
                            ConnectionIdentifier = Identifier,
                            ConnectedSince = _connectedSince
                        };
                        MlgClientManager.Instance.Execute(arg);
                    }, _cts.Token);
                }
                catch
                {
                    // A failed ping is only logged; the loop keeps going until cancellation.
                    WirelessConnectionLogger.LogScoreboardPingFailed(PanId, PanIdSubIdentifier, Identifier);
                }

                TimeSpan sleepTime = ping - stopWatch.Elapsed;
                if (sleepTime > TimeSpan.Zero)
                {
                    Thread.Sleep(sleepTime);
                }
            }
        }

        public void Dispose()
        {
            if (_disposing || IsDisposed)
            {
                // Happens sometimes (maybe connectionLost event and releasing manually) => doesn't matter (and should not happen)
                return;
            }

            // Cancelling before disposing the source lets the ping loop and queued work see the
            // cancellation. The module reference is kept, so the loop ends through the token
            // rather than its null check.
            _disposing = true;
            _module.ConnectionLost -= module_ConnectionLost;
            _module.RssiUpdate -= module_RssiUpdate;
            _module.VariableDataReceived -= _module_VariableDataReceived;
            _cts?.Cancel();
            _cts?.Dispose();
            _writeConsumer?.Dispose();
            _eventConsumer?.Dispose();
            IsDisposed = true;
        }
    }
}
