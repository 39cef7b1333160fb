/*
 * Drives a module while it is in the accepted state. HandleRequest sends a command through the
 * driver, retrying with exponential backoff, then blocks until HandleResponse, which is called
 * separately for each incoming message, signals that the matching reply arrived, or until the
 * remaining time runs out. HandleResponse also passes spontaneous messages (status, samples,
 * events, variable data) to the module's callbacks. The pending command and its wait handle are
 * single shared fields, so only one request is tracked at a time. A one-shot timer is restarted by
 * incoming traffic and by one-way sends; if it elapses, or a status reports sleep, the module
 * moves to a deprecated state.
 */
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Driver.Modules;
using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{
    internal abstract class BaseAcceptedState : BaseState
    {
        #region Attributes

        /// <summary>
        /// The request awaiting a reply, or null when none is pending; HandleResponse reads it to
        /// match replies, and both HandleRequest and HandleResponse lock on this object while
        /// touching it.
        /// </summary>
        private WirelessCommand _command;
        private AutoResetEvent _waitHandle;
        /// <summary>
        /// One-shot countdown to connection loss: AutoReset is false, so it fires at most once per
        /// Start, and each Stop/Start pair restarts the full interval.
        /// </summary>
        private Timer _deprecatedTimer;
        private bool _parseSampleCommand = true;
        private bool _disposed;
        #endregion Attributes

        #region Construction, Destruction

        public BaseAcceptedState(Module module) : base(module, ModuleState.Accepted)
        {
            // TimeConnectionLost is abstract and is read here in the base constructor, so the
            // subclass override runs before the subclass constructor body and must not rely on
            // fields that body sets.
            _deprecatedTimer = new Timer
            {
                AutoReset = false,
                Interval = TimeConnectionLost
            };

            // Runs on a thread-pool thread when the countdown expires. The module's state is
            // replaced first, so handlers of OnConnectionLost already see the deprecated state.
            _deprecatedTimer.Elapsed += (o, e) =>
            {
                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> DeprecatedTimer has elapsed. (Interval={2})", GetType().Name, _module.MAC, _deprecatedTimer.Interval));
                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> State changed to {2} (connection lost occurred in BaseAcceptedState).", GetType().Name, _module.MAC, _module.State.GetType().Name));
                _module.OnConnectionLost();
                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Connection lost raised.", GetType().Name, _module.MAC));
            };
        }

        #endregion Construction, Destruction

        #region IModuleState implementation

        public abstract double TimeConnectionLost { get; }

        public abstract int RequestTimeout { get; }

        public override bool HandleRequest(WirelessCommand command)
        {
            bool response;
            try
            {
                _command = command;
                _waitHandle = new AutoResetEvent(false);
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                int attempt = 1;
                bool result;
                _command.RoundTripTimer.Start();

                // The wait doubles after each failed send. With RequestTimeout = 1000 and instant
                // failures, the sleeps are 50, 100, 200, 400 and 800 ms, and the loop ends near
                // 1550 ms because the timeout is checked only after sleeping.
                int waitingTime = 50;
                string delaymsg = "";
                do
                {
                    // Each attempt gets a fresh sequence number. HandleResponseCommand signals
                    // only when the reply's sequence number equals the current request's, so a
                    // late reply to an earlier attempt is not accepted.
                    _command.CreateRequestSequenceNumber(_module.SequenceGenerator.Generate());
                    WirelessLogger.LogMessage(string.Format("Module {0:X} handles the {1} (Sequence={2}|Attempt=#{3}{4}) request.", _module.MAC, _command.GetType().Name, command.SequenceNumber.Request, attempt, delaymsg));
                    result = _module.Driver.HandleRequest(_module.MAC, (byte)_command.Request.CommandCode, _command.DataToSend, _command.NumberOfRetries);
                    if (!result)
                    {
                        Thread.Sleep(waitingTime);
                        delaymsg = string.Format("|Delayed={0}ms",waitingTime);
                        waitingTime *=  2;
                        attempt++;
                    }
                }
                while (!result && stopwatch.ElapsedMilliseconds < RequestTimeout);
                stopwatch.Stop();

                // One-way commands expect no reply, so response becomes true regardless of result,
                // and the connection-lost countdown restarts.
                if (_command.OneWay)
                {
                    response = true;
                    _deprecatedTimer.Stop();
                    _deprecatedTimer.Start();
                }
                else
                {
                    // This is whatever budget the sends left: sends that took 150 ms of a 1000 ms
                    // budget leave 850 ms. If the sends overran, Math.Max clamps the value to 0
                    // and WaitOne only checks the current signal.
                    int timeout = (int)Math.Max(0, RequestTimeout - stopwatch.ElapsedMilliseconds);
                    WirelessLogger.LogMessage(string.Format("Module {0:X} {1} Seq={2}: waiting for response for {3}ms", _module.MAC, _command.GetType().Name, command.SequenceNumber.Request, timeout));
                    // The wait happens even when every send failed; in that case it returns false
                    // unless a reply still signals the event.
                    response = _waitHandle.WaitOne(timeout);
                    string msg = response ? "SUCCESS" : "FAIL";
                    WirelessLogger.LogMessage(string.Format("Module {0:X} {1} Seq={2}: response {3}", _module.MAC, _command.GetType().Name, command.SequenceNumber.Request, msg));
                    if (result && !response)
                    {
                        WirelessLogger.LogMessage(string.Format("Module {0:X} didn't send a response for {1}", _module.MAC, _command.GetType().Name));
                    }
                }

                if(!result)
                {
                    WirelessLogger.LogMessage(string.Format("Unable to send {0} to module {1:X}  (#{2} attempts)", _command.GetType().Name, _module.MAC, attempt-1));
                }

                // Taking the lock that HandleResponse takes while matching a reply means a reply
                // already being matched finishes before the field is cleared.
                lock (_command)
                {
                    _command = null;
                }
            }
            finally
            {
                _waitHandle?.Dispose();
            }
            
            return response;
        }

        public override void HandleResponse(Response response)
        {
            // Any incoming message, spontaneous or reply, restarts the countdown (ResetTimer has
            // one exception) and updates RSSI before dispatch.
            ResetTimer(response);
            _module.OnRssiUpdate(Rssi.ConvertToPercentage(response.Rssi));

            // A null result means the code is not a spontaneous one, and the message is treated as
            // the reply to the pending request.
            SpontaneousCommand command = SpontaneousCommand.GetSpontaneousCommand((SpontaneousCommandCode)response.CommandCode);
            if (command != null)
            {
                command.ReceivedData = response.Data;

                switch ((SpontaneousCommandCode)command.CommandCode)
                {
                    case SpontaneousCommandCode.Status:
                        HandleStatusCommand((((command as StatusCommand)).Parse()));
                        break;

                    case SpontaneousCommandCode.Sample:
                        // With ParseSampleCommand false the samples are dropped, although the
                        // timer was already restarted above.
                        if (ParseSampleCommand)
                        {
                            var samples = ((command as SampleCommand)).Parse();
                            _module.OnNewSamples(samples);
                        }
                        break;

                    case SpontaneousCommandCode.Samples:
                        if (ParseSampleCommand)
                        {
                            var samples = ((command as SamplesCommand)).Parse();
                            _module.OnNewSamples(samples);
                        }
                        break;

                    case SpontaneousCommandCode.Event:
                        var e = ((command as EventCommand)).Parse();
                        _module.OnNewEvent(new OccurredEventExtended(e, _module.TranslateTimeStamp(e.TimeStamp)));
                        break;
                    case SpontaneousCommandCode.VariableData:
                        {
                            var payload = ((command as VariableDataInCommand)).Parse();
                            _module.OnVariableDataReceived(payload);
                            break;
                        }
                }

                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Handle {2}({3} = {4}), Rssi={5}.", typeof(WirelessDriver).Name, _module.MAC, command.GetType().Name, (byte)command.CommandCode, BitConverter.ToString(command.Data), Rssi.ConvertToPercentage(response.Rssi)));
            }
            else
            {
                if (_command != null)
                {
                    lock (_command)
                    {
                        // A reply with any other code is logged and dropped, leaving HandleRequest
                        // to wait until its timeout.
                        if ((byte)_command.Response.CommandCode == response.CommandCode)
                        {
                            HandleResponseCommand(response.Data);
                            return;
                        }
                        else
                        {
                            WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Expected {2} as response code but received {3} instead. ({4})", typeof(WirelessDriver).Name, _module.MAC, _command.Response.CommandCode, response.CommandCode, CommandFailure.InvalidResponseCode.GetDisplayName()));
                        }
                    }
                }
                else
                {
                    WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Command response received that was not intended for this module. ({2})", typeof(WirelessDriver).Name, _module.MAC, CommandFailure.UnexpectedResponse.GetDisplayName()));
                }
            }
        }

        /// <summary>
        /// Battery charge is updated on every status. On Sleep run mode the timer is disposed so it
        /// cannot later raise connection lost; then the state changes and OnGoingToSleep is raised.
        /// </summary>
        private void HandleStatusCommand(Status status)
        {
            _module.BatteryCharge = status.BatteryCharge;
            if (status.RunMode == RunMode.Sleep)
            {
                this._deprecatedTimer.Dispose();

                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> State changed to {2} (going to sleep).", GetType().Name, _module.MAC, _module.State.GetType().Name));
                _module.OnGoingToSleep();
            }
        }

        private void HandleResponseCommand(byte[] responseBytes)
        {
            _command.ReceivedData = responseBytes;

            // On a sequence mismatch the event is not set, so the waiting HandleRequest returns
            // false when its time runs out.
            if (_command.SequenceNumber.Request == _command.SequenceNumber.Response)
            {
                _command.RoundTripTimer.Stop();
                string strData = string.Empty;
                if (_command.Response.Data != null)
                {
                    strData = BitConverter.ToString(_command.Response.Data);
                }

                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Handle {2} response (Sequence={3}|RoundTrip={4}ms|Data={5})", typeof(WirelessDriver).Name, _module.MAC, _command.GetType().Name, _command.SequenceNumber?.Request, _command.RoundTripTimer.ElapsedMilliseconds, strData));

                if (_waitHandle != null)
                {
                    _waitHandle.Set();
                }
            }
            else
            {
                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Handle {2} expected sequence number {3} but was {4} instead. ({5})", typeof(WirelessDriver).Name, _module.MAC, _command.GetType().Name, _command.SequenceNumber.Request, _command.SequenceNumber.Response, CommandFailure.InvalidSequenceNumber.GetDisplayName()));
            }
        }

        /// <summary>
        /// For modules implementing IScoreboardModule, Status messages alone do not keep the
        /// connection alive. Such a module is treated as lost unless other traffic arrives within
        /// TimeConnectionLost.
        /// </summary>
        private void ResetTimer(Response response)
        {
            bool statusResponse = (response.CommandCode == (byte)SpontaneousCommandCode.Status);

            if ((_module is IScoreboardModule) && (statusResponse == true))
            {
                 return;
            }
            
            _deprecatedTimer.Stop();
            _deprecatedTimer.Start();
        }

        #endregion IModuleState implementation

        #region Properties

        public bool ParseSampleCommand { get { return _parseSampleCommand; } set { _parseSampleCommand = value; } }

        #endregion Properties

        #region Dispose code
        public override void Dispose()
        {
            CleanUp(true);
        }

        ~BaseAcceptedState()
        {
            CleanUp(false);
        }

        /// <summary>
        /// The _disposed flag means repeated Dispose calls, or the finalizer running after Dispose,
        /// dispose the timer only once. SuppressFinalize runs only on the explicit Dispose path.
        /// </summary>
        private void CleanUp(bool dispose)
        {
            if (!this._disposed)
            {
                if (_deprecatedTimer != null)
                {
                    _deprecatedTimer.Dispose();
                }

                if (dispose)
                {
                    GC.SuppressFinalize(this);
                }

                _disposed = true;
            }
        }
        #endregion Dispose code
    }

}
