/*
 * Runs a firmware update on one module as a fixed series of steps, each retried by RetryStrategy:
 * switch to firmware-update run mode, send the header, send blocks until the file has none left,
 * then get result, program first, get sanity and cold reset. ProgramFirmware runs the steps on the
 * caller's thread, and HandleRequest sends each command and blocks until HandleResponse signals a
 * response with a matching code and sequence number. Every response restarts a connection-lost
 * timer. The timer's expiry, a sleep status or the end of the steps moves the module to its
 * deprecated state, after which requests throw and the steps stop.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using System;
using System.Timers;
using System.Threading;
using System.IO;
using Cynerix.iM2.Wireless.Driver;
using Cynerix.iM2.Wireless.CommandParser;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{
    internal class BaseFirmwareUpdateState
        : BaseState
    {
        /// <summary>
        /// The request now waiting for a response. HandleResponse matches incoming codes against
        /// it, and it is null between requests, so a late response is not matched.
        /// </summary>
        private WirelessCommand
            _command;

        /// <summary>
        /// Created fresh for each request and signalled by HandleResponseCommand when the matching
        /// response arrives. It is null when no request is waiting.
        /// </summary>
        private AutoResetEvent
            _waitHandle;

        private double
            _timeConnectionLost = 10000;
        /// <summary>
        /// Milliseconds with no response before the connection counts as lost. The constructor
        /// reads it once to set the timer interval.
        /// </summary>
        public double TimeConnectionLost
        {
            get { return _timeConnectionLost; }
            private set { _timeConnectionLost = value; }
        }

        private int
            _requestTimeout = 2000;
        /// <summary>
        /// Milliseconds that HandleRequest waits for a response, and that ProgramStart waits for
        /// the firmware-update status, on each attempt.
        /// </summary>
        public int RequestTimeout
        {
            get { return _requestTimeout; }
            private set { _requestTimeout = value; }
        }

        private int
            _minPercentBattery = 50;
        public int MinPercentBattery
        {
            get { return _minPercentBattery; }
            private set { _minPercentBattery = value; }
        }

        private int
            _minPercentRSSI = 50;
        public int MinPercentRSSI
        {
            get { return _minPercentRSSI; }
            private set { _minPercentRSSI = value; }
        }

        private int
            _messageRetries = 10;
        /// <summary>
        /// Number of attempts each step gets in RetryStrategy before the update fails.
        /// </summary>
        public int MessageRetries
        {
            get { return _messageRetries; }
            private set { _messageRetries = value; }
        }

        /// <summary>
        /// One-shot connection-lost timer. It is not started in the constructor, only by ResetTimer
        /// when a response arrives, so it cannot expire before the first response.
        /// </summary>
        private System.Timers.Timer
            _deprecatedTimer;

        /// <summary>
        /// Non-null only while ProgramFirmwareOnModule runs, which also rejects a second run
        /// started at the same time. HandleStatusCommand sets it when the module reports
        /// firmware-update run mode.
        /// </summary>
        private AutoResetEvent
            _startProgramming;

        /// <summary>
        /// Set by ConnectionLost, so the wait in ProgramFirmware ends whichever way the update
        /// finishes.
        /// </summary>
        private AutoResetEvent
             _programmingOnGoing = new AutoResetEvent(false);

        private EfwFile
            _efwFile;

        /// <summary>
        /// Set to true only after every step has passed. ProgramFirmware throws while it is still
        /// false.
        /// </summary>
        private volatile
            bool _firmwareUpdateSuccessful;

        public BaseFirmwareUpdateState(Module module, FileStream firmwareUpdateFile)
            : base(module, ModuleState.FirmwareUpdate)
        {
            _efwFile = new EfwFile(firmwareUpdateFile);
            // These setters repeat the field defaults. The timer interval below copies
            // TimeConnectionLost only at this point.
            TimeConnectionLost = 10000;
            RequestTimeout = 2000;
            MinPercentBattery = 50;
            MinPercentRSSI = 50;
            MessageRetries = 10;


            _deprecatedTimer = new System.Timers.Timer()
            {
                AutoReset = false,
                Interval = TimeConnectionLost
            };
            // With no synchronizing object, Elapsed runs on a thread-pool thread, so
            // ConnectionLost can run at the same time as the programming thread.
            _deprecatedTimer.Elapsed += (o, e) => ConnectionLost();
        }


        private void ConnectionLost()
        {
            // Disposed first, as on going to sleep, so the timer that responses restarted cannot
            // fire ConnectionLost a second time after the update has ended.
            _deprecatedTimer.Dispose();

            // Set before the state check, so a waiting ProgramFirmware is woken even when the
            // update has already ended.
            _programmingOnGoing.Set();

            // Going to sleep, or an earlier connection lost, has already ended the update and
            // swapped the state; that is not done or raised a second time.
            if (_module.State != this) { return; }

            // The module moves to the deprecated state before OnConnectionLost is raised, so
            // handlers already see it out of firmware update.
            _module.State = _module.StateFactory.CreateDeprecatedState(_module);
            WirelessLogger.LogMessage(string.Format("{0}({1}) -> State changed to {2}.", GetType().Name, _module.MAC, _module.State.GetType().Name));
            _module.OnConnectionLost();
        }

        /// <summary>
        /// The synchronous request used by every step. It takes a fresh sequence number, sends
        /// through the driver and blocks until the matching response arrives.
        /// </summary>
        public override bool HandleRequest(WirelessCommand command)
        {
            // Once the update has ended (the state was swapped), the programming thread stops at
            // its next request instead of running out its retries.
            if (_module.State != this) { throw new WirelessDriverException("The firmware update has ended"); }
            _command = command;
            // RoundTripTimer starts here and stops in HandleResponseCommand, which gives the
            // round-trip time that is logged.
            _command.RoundTripTimer.Start();
            _command.CreateRequestSequenceNumber(_module.SequenceGenerator.Generate());

            WirelessLogger.LogMessage(string.Format("{0}({1}) -> Handle {2}({3} = {4}) request.",
                typeof(WirelessDriver).Name, _module.MAC, _command.GetType().Name, (byte)_command.Request.CommandCode, BitConverter.ToString(_command.Request.Data)));

            // The handle is created before the driver call, so a response that arrives at once
            // still finds it and is signalled.
            _waitHandle = new AutoResetEvent(false);
            // The command's own NumberOfRetries goes to the driver; this is separate from the
            // MessageRetries applied to each step.
            _module.Driver.HandleRequest(_module.MAC, (byte)_command.Request.CommandCode, _command.DataToSend, _command.NumberOfRetries);
            // True only if a response with a matching code and sequence number arrived within
            // RequestTimeout. False sends RetryStrategy round for another attempt.
            bool value = _waitHandle.WaitOne(RequestTimeout);

            // The same lock is taken by HandleResponse, so a response being matched cannot see
            // _command cleared halfway through.
            lock (command)
            {
                _command = null;
            }
            _waitHandle = null;

            return value;
        }

        public override void HandleResponse(Response response)
        {
            // Any response, spontaneous or not, counts as a sign of life and restarts the
            // connection-lost countdown.
            ResetTimer();

            SpontaneousCommand spontaneousCommand = SpontaneousCommand.GetSpontaneousCommand((SpontaneousCommandCode)response.CommandCode);
            if (spontaneousCommand != null)
            {
                spontaneousCommand.ReceivedData = response.Data;
                if (spontaneousCommand.CommandCode == CommandCode.Status)
                {
                    // Only status commands affect the update; other spontaneous commands are only
                    // logged.
                    HandleStatusCommand(Rssi.ConvertToPercentage(response.Rssi), ((StatusCommand)spontaneousCommand).Parse());
                }
                WirelessLogger.LogMessage(string.Format("{0}({1}) -> Handle {2}({3} = {4}).",
                    typeof(WirelessDriver).Name, _module.MAC, spontaneousCommand.GetType().Name, (byte)spontaneousCommand.CommandCode, BitConverter.ToString(spontaneousCommand.Data)));
                return;
            }

            // A non-spontaneous response counts only while a request is pending and its code
            // equals that request's expected response code. Otherwise it is logged or dropped.
            if (_command != null)
            {
                lock (_command)
                {
                    if ((byte)_command.Response.CommandCode == response.CommandCode)
                    {
                        HandleResponseCommand(response.Data);
                    }
                    else
                    {
                        WirelessLogger.LogMessage(string.Format("{0}({1}) -> Expected {2} as response code but received {3} instead.",
                         typeof(WirelessDriver).Name, _module.MAC, _command.Response.CommandCode, response.CommandCode));
                    }
                }
            }
        }

        private void HandleStatusCommand(double percentRssi, Status status)
        {

            _module.BatteryCharge = status.BatteryCharge;
            // A sleeping module ends the update. The timer is disposed, the module moves to its
            // deprecated state, and the programming thread's next HandleRequest throws.
            if (status.RunMode == RunMode.Sleep)
            {
                _deprecatedTimer.Dispose();

                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
                WirelessLogger.LogMessage(string.Format("{0}({1}) -> State changed to {2}.", GetType().Name, _module.MAC, _module.State.GetType().Name));
                _module.OnGoingToSleep();
            }
            else if (status.RunMode == RunMode.FirmwareUpdate)
            {
                // Releases the wait in ProgramStart. Outside a programming run nothing is waiting,
                // and the status changes nothing.
                if (_startProgramming != null)
                {
                    _startProgramming.Set();
                }
            }
            else
            {
                WirelessLogger.LogMessage(string.Format("{0}({1}) -> Ignored status", GetType().Name, _module.MAC));
            }
        }



        /// <summary>
        /// Blocks the caller for the whole update. Failures from ProgramFirmwareOnModule propagate
        /// directly. On success the wait returns at once, because that method's finally block has
        /// already set the event through ConnectionLost.
        /// </summary>
        public void ProgramFirmware()
        {
            _firmwareUpdateSuccessful = false;

            ProgramFirmwareOnModule();
            _programmingOnGoing.WaitOne();

            if (!_firmwareUpdateSuccessful)
            {
                throw new WirelessDriverException("Firmware update failed");
            }
        }


        private void ProgramFirmwareOnModule()
        {

            if (_efwFile == null) { throw new WirelessDriverException("Missing firmware"); }

            if (_startProgramming != null) { throw new WirelessDriverException("Already programming firmware"); }
            try
            {
                // One strategy serves all steps, so each step, and each block, gets its own
                // MessageRetries attempts. For example, with 10 retries a block can be sent up to
                // 10 times.
                RetryStrategy<bool> strategy = new RetryStrategy<bool>(MessageRetries);

                // step 0: wait for module and set run mode
                _startProgramming = new AutoResetEvent(false);
                // Only the result of ProgramStart decides the retry; the outcome of HandleRequest
                // for the run-mode command is not checked.
                strategy.Until(true, () => ProgramStart());

                byte[] headerData;
                _efwFile.ParseStart(out headerData);

                // step 1: program header
                strategy.Until(true, () => ProgramHeader());


                // The module chooses the block numbers: each accepted block returns the number it
                // wants next, and the loop ends when ParseBlock returns false for that number. For
                // example, starting at 0, a reply of 1 asks for block 1, while a reply of 0 sends
                // block 0 again.
                byte reqBlockNum = 0;
                bool finishedBlocks = true;

                while (finishedBlocks)
                {
                    byte[] blockData;
                    finishedBlocks = _efwFile.ParseBlock(reqBlockNum, out blockData);
                    if (finishedBlocks == true)
                    {
                        byte nextBlockNum = reqBlockNum;
                        // The lambda writes to the captured nextBlockNum, which ProgramBlock
                        // resets to reqBlockNum on each attempt, so only a validated response
                        // moves the loop forward.
                        strategy.Until(true, () => ProgramBlock(reqBlockNum, blockData, out nextBlockNum));
                        reqBlockNum = nextBlockNum;
                    }
                }

                strategy.Until(true, () => ProgramGetResult());
                strategy.Until(true, () => ProgramFirst());
                strategy.Until(true, () => ProgramGetSanity());
                strategy.Until(true, () => ProgramEnd());

                _firmwareUpdateSuccessful = true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and failure alike. It clears the programming marker and calls
                // ConnectionLost, which moves the module to its deprecated state, raises
                // OnConnectionLost and releases ProgramFirmware.
                if (_startProgramming != null) { _startProgramming.Set(); }
                _startProgramming = null;
                this.ConnectionLost();
            }
        }


        /// <summary>
        /// One attempt waits first for the run-mode response inside HandleRequest and then for the
        /// firmware-update status, up to twice RequestTimeout (4000 ms with the defaults). A status
        /// that arrived earlier stays set in the AutoResetEvent and is consumed at once.
        /// </summary>
        private bool ProgramStart()
        {
            SetRunModeCommand setRunModeCommand = _module.FirmwareUpdateFactory.GetSetRunModeCommand(RunMode.FirmwareUpdate);
            HandleRequest(setRunModeCommand);
            return _startProgramming.WaitOne(RequestTimeout);
        }

        /// <summary>
        /// A step passes only if a matching response arrives and its Validate call does not throw.
        /// A rejection is logged and returns false for another attempt. Exceptions thrown by
        /// HandleRequest itself are not caught and end the update.
        /// </summary>
        private bool ProgramHeader()
        {
            ProgramHeaderCommand programHeaderCommand = _module.FirmwareUpdateFactory.GetProgramHeaderCommand(_efwFile.StartAddress, _efwFile.EndAddress, _efwFile.ExpectedChecksum);
            if (HandleRequest(programHeaderCommand) == true)
            {
                try
                {
                    programHeaderCommand.Response.Validate();
                    return true;
                }
                catch (Exception e)
                {
                    WirelessLogger.LogMessage(string.Format("{0}({1}) -> {2} was rejected; {3}",
                       typeof(WirelessDriver).Name, _module.MAC, programHeaderCommand.GetType().Name, e.Message));
                }
            }
            return false;
        }

        /// <summary>
        /// nextBlockNum starts equal to blockNum, so a failed attempt leaves the block number
        /// unchanged. On success it is the number parsed from the module's response.
        /// </summary>
        private bool ProgramBlock(byte blockNum, byte[] data, out byte nextBlockNum)
        {
            nextBlockNum = blockNum;
            ProgramCommand programCommand = _module.FirmwareUpdateFactory.GetProgramCommand(blockNum, data);
            if (HandleRequest(programCommand) == true)
            {
                try
                {
                    programCommand.Response.Validate();
                    nextBlockNum = programCommand.Parse();
                    return true;
                }
                catch (Exception e)
                {
                    WirelessLogger.LogMessage(string.Format("{0}({1}) -> {2} was rejected; {3}",
                        typeof(WirelessDriver).Name, _module.MAC, programCommand.GetType().Name, e.Message));
                }
            }
            return false;
        }

        private bool ProgramGetResult()
        {
            // Same pass-or-retry rule as ProgramHeader.
            ProgramGetResultCommand programGetResultCommand = _module.FirmwareUpdateFactory.GetProgramGetResultCommand();
            if (HandleRequest(programGetResultCommand) == true)
            {
                try
                {
                    programGetResultCommand.Response.Validate();
                    return true;
                }
                catch (Exception e)
                {
                    WirelessLogger.LogMessage(string.Format("{0}({1}) -> {2} was rejected; {3}",
                     typeof(WirelessDriver).Name, _module.MAC, programGetResultCommand.GetType().Name, e.Message));
                }
            }
            return false;
        }

        private bool ProgramFirst()
        {

            // Same pass-or-retry rule as ProgramHeader.
            ProgramFirstCommand programFirstCommand = _module.FirmwareUpdateFactory.GetProgramFirstCommand();
            if (HandleRequest(programFirstCommand) == true)
            {
                try
                {
                    programFirstCommand.Response.Validate();
                    return true;
                }
                catch (Exception e)
                {
                    WirelessLogger.LogMessage(string.Format("{0}({1}) -> {2} was rejected; {3}",
                     typeof(WirelessDriver).Name, _module.MAC, programFirstCommand.GetType().Name, e.Message));
                }
            }
            return false;
        }

        private bool ProgramGetSanity()
        {
            // Same pass-or-retry rule as ProgramHeader.
            ProgramGetSanityCommand programGetSanityCommand = _module.FirmwareUpdateFactory.GetProgramGetSanityCommand();
            if (HandleRequest(programGetSanityCommand) == true)
            {
                try
                {
                    programGetSanityCommand.Response.Validate();
                    return true;
                }
                catch (Exception e)
                {
                    WirelessLogger.LogMessage(string.Format("{0}({1}) -> {2} was rejected; {3}",
                       typeof(WirelessDriver).Name, _module.MAC, programGetSanityCommand.GetType().Name, e.Message));
                }
            }
            return false;
        }

        /// <summary>
        /// Succeeds even when no response arrives. Only an exception, such as the one HandleRequest
        /// throws once the state has been swapped, returns false.
        /// </summary>
        private bool ProgramEnd()
        {
            ResetCommand resetCommand = _module.FirmwareUpdateFactory.GetResetCommand(ResetCommon.ColdReset);
            try
            {
                HandleRequest(resetCommand);
                return true;
            }
            catch (Exception e)
            {
                WirelessLogger.LogMessage(string.Format("{0}({1}) -> {2} was rejected; {3}",
                   typeof(WirelessDriver).Name, _module.MAC, resetCommand.GetType().Name, e.Message));
            }
            return false;
        }

        /// <summary>
        /// Compares the request and response sequence numbers after ReceivedData is assigned. A
        /// mismatch is logged and the waiter is not signalled, so HandleRequest times out and the
        /// step is retried.
        /// </summary>
        private void HandleResponseCommand(byte[] responseBytes)
        {

            _command.RoundTripTimer.Stop();
            _command.ReceivedData = responseBytes;

            if (_command.SequenceNumber.Request == _command.SequenceNumber.Response)
            {
                string data = string.Empty;
                if (_command.Response.Data != null)
                {
                    data = BitConverter.ToString(_command.Response.Data);
                }

                WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> Handle {2} response (Sequence={3}|RoundTrip={4}ms|Data={5})",
                    typeof(WirelessDriver).Name, _module.MAC, _command.GetType().Name, _command.SequenceNumber?.Request, _command.RoundTripTimer.ElapsedMilliseconds, data));
                if (_waitHandle != null)
                {
                    _waitHandle.Set();
                }
            }
            else
            {
                WirelessLogger.LogMessage(String.Format("{0}({1:X}) -> Handle {2} expected sequence number {3} but was {4} instead. ({5})",
                    typeof(WirelessDriver).Name, _module.MAC, _command.GetType().Name, _command.SequenceNumber.Request, _command.SequenceNumber.Response, CommandFailure.InvalidSequenceNumber.GetDisplayName()));
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the full TimeConnectionLost interval. With the defaults,
        /// 10 s without any response triggers ConnectionLost.
        /// </summary>
        private void ResetTimer()
        {
            _deprecatedTimer.Stop();
            _deprecatedTimer.Start();
        }



        private class RetryStrategy<T>
        {
            private int _attempts;

            public RetryStrategy(int attempts)
            {
                // At least one attempt is required; zero or a negative count throws
                // ArgumentException.
                if (attempts <= 0)
                {
                    throw new ArgumentException();
                }
                _attempts = attempts;
            }

            /// <summary>
            /// Runs the step up to the given number of attempts until it returns the expected value;
            /// throws when no attempt does.
            /// </summary>
            public void Until(T expected, Func<T> step)
            {
                // For example, with 10 attempts and a step that returns true on its third call,
                // the step runs 3 times. An exception from the step is not caught and ends the
                // loop at once.
                for (int attempt = 0; attempt < _attempts; attempt++)
                {
                    if (Equals(step(), expected))
                    {
                        return;
                    }
                }
                throw new WirelessDriverException(string.Format("Firmware update step failed after {0} attempts", _attempts));
            }

        }


    }
}
