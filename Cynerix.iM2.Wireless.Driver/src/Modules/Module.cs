/*
 * Represents one wireless module, identified by its MAC, and turns each public operation into a
 * command passed through HandleRequest to the current BaseState. HandleRequest lets only one
 * request run at a time and turns a missing reply into a TimeoutException. Replies arrive through
 * HandleResponse, wait on a response WorkerQueue, and go to whatever State is current when the
 * queue raises WorkItemReceived. Outgoing notifications are wrapped as EventAction items on a
 * second WorkerQueue, so subscribers are called by that queue and not by the code that detected
 * the change. A TimeSyncDriver collects time probes that TranslateTimeStamp, SetDLL and
 * SetSamplingMode rely on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Cynerix.iM2.Wireless.CommandParser;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Driver.Modules.State;
using Command = Cynerix.iM2.Wireless.CommandParser.Command;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
   internal class Module : IModule
   {
      /// helper class for eventing thread
      internal class EventAction
      {
         public Action<object> Action { get; set; }
         /// <summary>
         /// Typed as object so one queue item type can carry the value of any event; each event
         /// lambda casts it back to its own type.
         /// </summary>
         public object Parameter { get; set; }

         public EventAction(Action<object> action, object parameter)
         {
            this.Action = action;
            this.Parameter = parameter;
         }
      }

      /// <summary>
      /// -1 means no version has been received yet. An int is used so that every ushort value plus
      /// this marker fits.
      /// </summary>
      private int _firmwareAppVersion = -1;
      private ushort _bootloaderAppVersion = 0;
      private ushort _batteryCharge = 0;
      private WorkerQueue<Response> _responseQueue;
      private bool _disposed = false;
      private WorkerQueue<EventAction> _eventingQueue = new WorkerQueue<EventAction>("Module Queue Thread");

      /// <summary>
      /// Taken with Monitor.TryEnter in HandleRequest, so a second concurrent request is rejected
      /// rather than made to wait.
      /// </summary>
      private object _requestLock;
      internal RunMode CurrentRunMode { get; set; }

      private Common.TimeSyncDriver _timeSyncDriver = null;

      /// <summary>
      /// Derived modules use that constructor to specify their own factory
      /// which can create their specialized states
      /// </summary>
      /// <param name="mac">module mac address</param>
      /// <param name="driver">instance of WirelessDriver</param>
      /// <param name="stateFactory">instance of ModuleStateFactory</param>
      protected Module(uint mac, WirelessDriver driver, ModuleStateFactory stateFactory, IFirmwareUpdateCommandFactory firmwareUpdateFactory)
      {
         this.SequenceGenerator = new CommandParser.SequenceGenerator();

         this.StateFactory = stateFactory;
         this.FirmwareUpdateFactory = firmwareUpdateFactory;
         // The lambda reads StateFactory, so StateFactory has to be assigned before Initialize
         // runs, as it is on the line above.
         Initialize(mac, driver, (module) =>
         {
            // here we use injected factory to create the state
            // which was defined in derived classes
            return this.StateFactory.CreateNewState(module);
         });
      }

      public Module(uint mac, WirelessDriver driver)
      {
         Initialize(mac, driver, (module) =>
         {
            // here we use instantiate Unknown state manually
            // since there is no injected state factory here
            return new UnknownState(module);
         });
      }


      private void Initialize(uint mac, WirelessDriver driver, Func<Module, BaseState> getInitialState)
      {
         this.MAC = mac;
         this.Driver = driver;
         _timeSyncDriver = new TimeSyncDriver();

         // here the state or the derived object is being chosen
         this.State = getInitialState(this);

         _eventingQueue.WorkItemReceived += this.ExecuteQueuedEvent;

         // The response queue is created only after State has been assigned, so the first response
         // handled already finds a state to receive it.
         _responseQueue = new WorkerQueue<Response>("Module Queue Thread");
         _responseQueue.WorkItemReceived += responseQueue_WorkItemReceived;

         _firmwareAppVersion = -1;

         _requestLock = new object();

         WirelessLogger.LogMessage(String.Format("{0} {1:X} object created.", this.GetType().Name, mac));
      }

      /// <summary>
      /// Called for each response the response queue delivers. The response goes to the state
      /// current at that moment, so a state change between enqueue and delivery sends the reply to
      /// the new state.
      /// </summary>
      private void responseQueue_WorkItemReceived(Response response)
      {
         this.State.HandleResponse(response);
      }

      public virtual ProductIdentifier ProductId
      {
         get { return ProductIdentifier.Unknown; }
      }

      public virtual int NumberOfSupportedChannels
      {
         get { return 2; }
      }

      public WirelessDriver Driver { get; private set; }

      public uint MAC { get; private set; }

      public BaseState State { get; set; }

      public ushort FirmwareAppVersion
      {
         get
         {
            // Reading before a version is stored throws instead of returning the -1 marker cast to
            // a ushort.
            if (_firmwareAppVersion == -1)
               throw new WirelessDriverException("The wireless driver didn't receive the firmware application version of the module yet.");
            return (ushort)_firmwareAppVersion;
         }
         set
         {
            _firmwareAppVersion = value;
         }
      }

      public ushort BootloaderAppVersion
      {
         get
         {
            return _bootloaderAppVersion;
         }
         set
         {
            _bootloaderAppVersion = value;
         }
      }

      public ushort BatteryCharge
      {
         get { return _batteryCharge; }
         set
         {
            // Only a real change raises BatteryChargeUpdate; setting the same charge twice raises
            // the event once.
            if (_batteryCharge != value)
            {
               _batteryCharge = value;
               OnBatteryStateUpdate(value);
            }
         }
      }

      /// <summary>
      /// Module has a booked place in a charger. Used internally by driver.
      /// </summary>
      public byte RequestedPlace { get; set; }

      public CommandParser.SequenceGenerator SequenceGenerator { get; }

      public ModuleStateFactory StateFactory { get; private set; }

      public ModuleState ModuleState { get; internal set; }

      public IFirmwareUpdateCommandFactory FirmwareUpdateFactory { get; private set; }

      public ushort GetBootloaderAppVersion()
      {
         return this.BootloaderAppVersion;
      }

      public ushort GetFirmwareAppVersion()
      {
         return this.FirmwareAppVersion;
      }

      internal virtual void HandleResponse(Response response)
      {
         // Only enqueues the response, so the caller returns before the state has processed it.
         _responseQueue.Enqueue(response, false);
      }

      internal void ResetTimesyncDriver()
      {
         if(_timeSyncDriver != null)
            _timeSyncDriver.Reset();
      }

      /// <summary>
      /// Converts a module timestamp into R-Net time stamp. The Module timestamp is Calculated from to (time of request) and 
      /// tr (time of response).
      /// </summary>
      /// <param name="timeStamp">module time stamp</param>
      /// <returns>converted R-Net timestamp</returns>
      public DateTime TranslateTimeStamp(int timeStamp)
      {
         DateTime returnValue = new DateTime();
         // A negative result from the time sync driver means the timestamp could not be
         // translated. The caller then gets DateTime.MinValue instead of whatever returnValue
         // holds.
         int result = _timeSyncDriver.TranslateTimestamp(timeStamp, out returnValue);
         WirelessLogger.LogWirelessTimeSyncInfo(String.Format("TranslateTimestamp {0} Result: {1} ReturnValue: {2:HH:mm:ss.fffffff}", timeStamp, result, returnValue));
         return result < 0 ? DateTime.MinValue : returnValue; 
      }

      public virtual void HandleRequest(Command.Base.WirelessCommand command)
      {
         // TryEnter does not wait. If another thread is inside this block, the caller gets an
         // InvalidOperationException at once. Monitor is re-entrant, so the same thread can still
         // enter again.
         if (Monitor.TryEnter(_requestLock))
         {
            try
            {
               // The state sends the command and reports whether it got an answer. A false result
               // becomes the TimeoutException below.
               bool responded = this.State.HandleRequest(command);
               if (responded)
               {
                  // One-way commands expect no reply, so there is no response to validate.
                  if (!command.OneWay)
                  {
                     command.Response.Validate();
                  }
               }
               else
               {
                  throw new TimeoutException(String.Format("Module {2:X}: the time to process the {0} (Sequence={1}) has expired.", command.GetType().Name, command.SequenceNumber.Request, this.MAC));
               }
            }
            finally
            {
               // Released in finally so a failed validation or a timeout does not leave the module
               // locked for every later request.
               Monitor.Exit(_requestLock);
            }
         }
         else
         {
            throw new InvalidOperationException(String.Format("The {0} is being executed.", command.GetType().Name));
         }
      }

      public virtual void SetGain(params Gain[] gains)
      {
         this.HandleRequest(new Command.SetGainCommand(gains));
      }

      public virtual void ConfigureProductIdentifier(ProductIdentifier identifier)
      {
         // Switches to debug mode, writes the identifier byte with debug command 24, waits one
         // second, then cold-resets the module.
         this.HandleRequest(new Command.SetRunModeCommand(RunMode.Debug));
         this.HandleRequest(new Command.DebugCommand(24, new byte[] { (byte)identifier }));
         Thread.Sleep(1000);
         this.HandleRequest(new Command.ResetCommand(ResetCommon.ColdReset));
      }

      public virtual void SetDLL(Boolean enable, Int32 thresholdCh0, Int32 thresholdCh1)
      {
         if (enable)
         {
            // Enabling needs at least two probes in the time sync driver, which TimeProbe supplies
            // through AddTimeProbe. Disabling skips this check.
            if (_timeSyncDriver.currentTimeProbeCount < 2)
               throw new WirelessDriverException("Not enough samples in time sync buffer");
         }
         this.HandleRequest(new Command.SetDDLCommand(enable, thresholdCh0, thresholdCh1));
      }

      public virtual void SetBathLevel(BathLevelSetting setting)
      {
         this.HandleRequest(new Command.SetBathLevelCommand(setting));
      }

      public void SetSamplingMode(SamplingModeSetting setting)
      {
         // Unlike SetDLL, this check applies to every setting, so TimeProbe must have fed at least
         // two probes first.
         if (_timeSyncDriver.currentTimeProbeCount < 2)
            throw new WirelessDriverException("Not enough samples in time sync buffer");
         this.HandleRequest(new Command.SetSamplingModeCommand(setting)); 
      }

      public virtual void SetVolatileParameter(VolatileParameter parameter)
      {
         this.HandleRequest(new Command.SetVolatileParameterCommand(parameter));
      }

      public void Ping()
      {
         // The module is expected to echo the payload. Any other reply, including an empty one,
         // raises InvalidDataException.
         String sentPayload = "1";
         CommandParser.Command.PingCommand pingCommand = new CommandParser.Command.PingCommand(sentPayload);
         HandleRequest(pingCommand);
         String receivedPayload = pingCommand.Parse();
         if (receivedPayload != sentPayload)
            throw new InvalidDataException(String.Format("The reply is not the same as the data that has been sent. (Sent: {0}; Received: {1};)", sentPayload, receivedPayload));
      }

      public TimeSpan TimeProbe()
      {
         CommandParser.Command.GetTimeProbeCommand command = new CommandParser.Command.GetTimeProbeCommand();
         // From: Sends request
         HandleRequest(command);
         // To: Receives response
         CommandParser.Argument.TimeProbe result = command.Parse();
         // Both times arrive as DateTime binary values. For example, To = 10:00:00.000 and Tr =
         // 10:00:00.020 give a skew of 20 ms.
         DateTime to = DateTime.FromBinary(result.To);
         TimeSpan timeskew = DateTime.FromBinary(result.Tr) - to;

         // Each probe is kept by the time sync driver and feeds TranslateTimeStamp and the
         // two-probe minimum checked in SetDLL and SetSamplingMode.
         _timeSyncDriver.AddTimeProbe(result);

         return timeskew;
      }

      public void ProgramFirmware(String firmwareFile)
      {
         try
         {
            using (FileStream fs = File.OpenRead(firmwareFile))
            {
               // The old state is disposed before the firmware update state replaces it. The new
               // state is built from the stream while the stream is still open in the using block.
               // The call that follows casts State to BaseFirmwareUpdateState, so the factory has
               // to return that type.
               this.State.Dispose();
               this.State = StateFactory.CreateFirmwareUpdateState(this, fs);
            }
            ((BaseFirmwareUpdateState)this.State).ProgramFirmware();
         }
         catch (Exception ex)
         {
            WirelessLogger.LogException(ex);
            // Any failure, including a missing file, leaves the module in the deprecated state
            // before the exception is passed on.
            this.State = StateFactory.CreateDeprecatedState(this);
            throw;
         }
      }

      public event EventHandler<WirelessEventArgs<UInt16>> BatteryChargeUpdate;
      public event EventHandler ConnectionLost;
      public event EventHandler GoingToSleep;
      public event EventHandler<WirelessEventArgs<Sample>> NewSample;
      public event EventHandler<WirelessEventArgs<Samples>> NewSamplesV2;
      public event EventHandler<WirelessEventArgs<Double>> RssiUpdate;
      public event EventHandler<WirelessEventArgs<OccurredEventExtended>> NewEvent;
      public event EventHandler<WirelessEventArgs<byte[]>> VariableDataReceived;

      private void OnBatteryStateUpdate(UInt16 value)
      {
         // The new charge travels as the queued parameter and is cast back inside the lambda, so
         // the handler sees the value from the moment of the change.
         this.EnqueueEvent((arg) =>
         {
            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null invocation. The other raisers below follow the same
            // pattern.
            var temp = BatteryChargeUpdate;
            if (temp != null)
            {
               temp(this, new WirelessEventArgs<UInt16>((UInt16)arg));
            }
         }, value);
      }

      internal void OnConnectionLost()
      {
         this.EnqueueEvent((o) =>
         {
            EventHandler temp = ConnectionLost;
            int count = 0;
            if (temp != null)
            {
               // The count is zero when nobody subscribes, and it is logged either way.
               count = temp.GetInvocationList().Length;
               temp(this, EventArgs.Empty);
            }
            WirelessLogger.LogMessage(String.Format("{0} listeners listening to the OnConnectionLost event", count));
         }, null);
      }

      internal void OnGoingToSleep()
      {
         this.EnqueueEvent((o) =>
         {
            EventHandler temp = GoingToSleep;
            if (temp != null)
            {
               temp(this, EventArgs.Empty);
            }
         }, null);
      }

      internal void OnNewSamples(Samples sample)
      {
         this.EnqueueEvent((o) =>
         {
            var temp = NewSample;
            if (temp != null)
            {
               // Both event flavours are raised from the same queued item: NewSample gets only the
               // Sample part, and NewSamplesV2 gets the whole Samples object.
               temp(this, new WirelessEventArgs<Sample>(((Samples)o).Sample));
            }
            var tempV2 = NewSamplesV2;
            if (tempV2 != null)
            {
               tempV2(this, new WirelessEventArgs<Samples>((Samples)o));
            }
         }, sample);
      }


      internal void OnVariableDataReceived(byte[] payload)
      {
         this.EnqueueEvent((o) =>
         {
            var temp = VariableDataReceived;
            if (temp != null)
               temp(this, new WirelessEventArgs<byte[]>((byte[])o));
         }, payload);
      }

      internal void OnNewEvent(OccurredEventExtended eventInfo)
      {
         // Unlike the other raisers, this one runs on a separate Task and not on the eventing
         // queue, so it has no fixed order relative to the other notifications.
         Task.Factory.StartNew(() =>
         {
            var temp = NewEvent;
            if (temp != null)
            {
               temp(this, new WirelessEventArgs<OccurredEventExtended>(eventInfo));
            }            
         });
      }


      internal void OnRssiUpdate(Double value)
      {
         this.EnqueueEvent((o) =>
         {
            var temp = RssiUpdate;
            if (temp != null)
               temp(this, new WirelessEventArgs<double>((double)o));
         }, value);
      }

      public virtual void SetRunMode(RunMode mode)
      {
         this.HandleRequest(new Command.SetRunModeCommand(mode));
      }

      public virtual void SetBurnout(params Burnout[] burnouts)
      {
         this.HandleRequest(new Command.SetBurnoutCommand(burnouts));
      }

      public virtual void SetOutput(Output output)
      {
         this.HandleRequest(new Command.SetOutputCommand(output));
      }

      public virtual Output GetOutput()
      {
         Command.GetOutputCommand command = new Command.GetOutputCommand();
         this.HandleRequest(command);
         return command.Parse();
      }

      public virtual void ProbeRemovalAck()
      {
         this.HandleRequest(new Command.ProbeRemovalAckCommand());
      }

      public virtual void MeasurementStatus(MeasurementStatus status)
      {
         this.HandleRequest(new Command.MeasurementStatusCommand(status));
      }

      public virtual void SetPanId(PanCoordinator coordinator, byte panId)
      {
         Command.SetPanIdCommand command = new Command.SetPanIdCommand(coordinator, panId);
         this.HandleRequest(command);
      }

      public virtual void SetOffSetAdjust(List<Offset> offsets)
      {
         Command.SetOffSetAdjustCommand command = new Command.SetOffSetAdjustCommand(offsets);
         this.HandleRequest(command);
      }

      public virtual List<Offset> GetOffSetAdjust(params byte[] channels)
      {
         Command.GetOffSetAdjustCommand command = new Command.GetOffSetAdjustCommand(channels);
         this.HandleRequest(command);
         return command.Parse();
      }

      public virtual ushort GetBatteryStatus(BatteryInformation requestBatteryInformation)
      {
         Command.GetBatteryStatusCommand command = new Command.GetBatteryStatusCommand(requestBatteryInformation);
         this.HandleRequest(command);
         return command.Parse();
      }

      public virtual void SetPowerManagement(PowerSetting ps)
      {
         this.HandleRequest(new Command.SetPowerManagementCommand(ps));
      }

      public virtual void SetUserId(UInt16 id)
      {
         this.HandleRequest(new Command.SetUserIdCommand(id));
      }

      public void SetNonVolatileParameter(NonVolatileParameter nvp)
      {
         this.HandleRequest(new Command.SetNonVolatileParameterCommand(nvp));
      }

      public virtual CalibrationData GetCalibrationData(byte channel, GainValue gain)
      {
         Command.GetCalibrationCommand command = new Command.GetCalibrationCommand(channel, gain);
         this.HandleRequest(command);
         return command.Parse();
      }

      public virtual LanceQuality PerformLanceCheck(byte primaryChannelNumber, TimeSpan timeout)
      {
         // First starts the check with one request, then polls the quality with a second command
         // until it reports success or the timeout passes.
         Command.PerformLanceCheckCommand performLanceCheck = new Command.PerformLanceCheckCommand(primaryChannelNumber, true);
         this.HandleRequest(performLanceCheck);

         Command.GetLanceQualityCommand getLanceQuality = new Command.GetLanceQualityCommand(primaryChannelNumber);
         LanceQuality lanceQuality = new LanceQuality();
         // The calling thread blocks on this handle until the timer callback decides polling is
         // over.
         ManualResetEvent waitHandle = new ManualResetEvent(false);
         Stopwatch stopWatch = new Stopwatch();
         stopWatch.Start();
         // AutoReset is false, so each poll runs once, 100 ms after a start. The next poll is
         // started only at the end of the previous one, which keeps polls from overlapping.
         System.Timers.Timer checkTimer = new System.Timers.Timer(100);
         checkTimer.AutoReset = false;
         // Runs on a System.Timers thread pool thread. The caller is blocked in WaitOne and does
         // not hold _requestLock, so HandleRequest can succeed here.
         checkTimer.Elapsed += (o, e) =>
         {
            try
            {
               this.HandleRequest(getLanceQuality);
               lanceQuality = getLanceQuality.Parse();
            }
            catch (InvalidOperationException ex)
            {
               // An InvalidOperationException, such as another request already running, ends
               // polling at once and returns the last quality read.
               WirelessLogger.LogException(ex);
               waitHandle.Set();
               return;
            }
            catch (Exception ex)
            {
               // Any other failure, such as a timeout or a parse error, is only logged, and
               // polling continues until the time limit.
               WirelessLogger.LogException(ex);
            }
            // For example, with a 1 s timeout and no success, polls keep running about every 100
            // ms plus request time until the stopwatch reaches 1000 ms. A zero timeout ends after
            // the first poll.
            if ((lanceQuality != null && lanceQuality.Status == true) || stopWatch.ElapsedMilliseconds >= timeout.TotalMilliseconds)
            {
               waitHandle.Set();
            }
            else
            {
               checkTimer.Start();
            }
         };
         checkTimer.Start();
         // If no poll succeeds, the method returns the initial, empty LanceQuality.
         waitHandle.WaitOne();
         checkTimer.Stop();
         checkTimer.Dispose();
         checkTimer = null;
         stopWatch.Stop();
         stopWatch = null;
         return lanceQuality;
      }

      public virtual void SetTransmissionPower(TransmissionPower transmissionPower)
      {
         // Same debug sequence as ConfigureProductIdentifier but with debug command 22, and with a
         // one-second pause after each of the first two steps.
         this.HandleRequest(new Command.SetRunModeCommand(RunMode.Debug));
         Thread.Sleep(1000);
         this.HandleRequest(new Command.DebugCommand(22, new byte[] { (byte)transmissionPower }));
         Thread.Sleep(1000);
         try
         {
            this.HandleRequest(new Command.ResetCommand(ResetCommon.ColdReset));
         }
         catch
         {
            //intentionally left empty
            //reset module will cause the application module loose the connect result in an exception
         }
      }

      public virtual UInt32 GetSensorStatus(SensorStatusSubcommand subcommand)
      {
         Command.GetSensorStatusCommand command = new Command.GetSensorStatusCommand(subcommand);
         this.HandleRequest(command);
         return command.Parse();
      }

      public virtual void SetRunModeToDebug()
      {
         // Relies on CurrentRunMode being up to date. When it already says Debug, no command is
         // sent and there is no one-second wait.
         if (this.CurrentRunMode == RunMode.Debug)
            return;
         this.HandleRequest(new Command.SetRunModeCommand(RunMode.Debug));
         Thread.Sleep(1000);
      }

      public virtual void SetUsGain(Memory memory, UsGain gain, Boolean shortPole)
      {
         this.HandleRequest(new Command.SetUltrasonicGainCommand(memory, gain, shortPole));
      }

      public virtual UltrasonicGains GetUsGain()
      {
         Command.GetUltrasonicGainCommand command = new Command.GetUltrasonicGainCommand();
         this.HandleRequest(command);
         return command.Parse();
      }

      public void Dispose()
      {
         CleanUp(true);
      }

      ~Module()
      {
         CleanUp(false);
      }

      protected virtual void CleanUp(Boolean dispose)
      {
         // A repeated call does nothing. When called from Dispose, SuppressFinalize stops the
         // finalizer from running CleanUp again.
         if (!_disposed)
         {
            // Handlers are detached before the queues are disposed, so items still delivered
            // afterwards no longer reach this module.
            _eventingQueue.WorkItemReceived -= this.ExecuteQueuedEvent;
            _responseQueue.WorkItemReceived -= this.responseQueue_WorkItemReceived;
            if (_responseQueue != null)
               _responseQueue.Dispose();
            if (_eventingQueue != null)
               _eventingQueue.Dispose();
            if (dispose)
               GC.SuppressFinalize(this);
            _disposed = true;

            WirelessLogger.LogMessage(String.Format("Module {0:X} disposed by {1}", this.MAC, dispose ? "user" : "GC"));
         }
      }

      public override bool Equals(object obj)
      {
         // Equality depends on MAC alone, so two instances with the same MAC count as one module
         // in collections. GetHashCode below matches this.
         return (obj != null) && (obj is Module) && ((obj as Module).MAC == MAC);
      }

      public override int GetHashCode()
      {
         return MAC.GetHashCode();
      }

      /// <summary>
      /// Public, so any caller can post an action that runs on the same queue as the module's own
      /// notifications.
      /// </summary>
      public void EnqueueEvent(Action<object> action, object parameter)
      {
         _eventingQueue.Enqueue(new EventAction(action, parameter), false);
      }

      private void ExecuteQueuedEvent(EventAction eventAction)
      {
         // The stored parameter is passed back to its own action, which does the cast and the
         // event raise.
         eventAction.Action(eventAction.Parameter);
      }
   }
}
