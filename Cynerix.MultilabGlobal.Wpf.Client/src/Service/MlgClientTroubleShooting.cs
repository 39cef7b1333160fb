/*
 * Takes in a fixed set of service operation arguments and applies each one to a shared
 * ModelTroubleShoot that the troubleshooting view reads. Each incoming argument first goes onto
 * this client's own worker thread. From there it is posted to App.Current.Context, and
 * base.InvokeOperations runs inside a try/catch that logs any failure. HandleAllArguments is
 * hooked to MlgClientOperationsAll in FillDelegate and uses dynamic dispatch to pick the
 * HandleArgument overload that matches the argument's runtime type. Most handlers look up the
 * per-place TroubleShoot entry and overwrite its fields. Others append serial text, store IO bits,
 * keep the scoreboard list, or thin out raw samples using the shared _counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Export;
using Cynerix.MultilabGlobal.Wpf.Client.Model;


namespace Cynerix.MultilabGlobal.Wpf.Client.Service
{
    /// <summary>
    /// Client for the troubleshooting screen: it turns the registered argument types into field
    /// updates on ModelTroubleShoot and holds no other state besides the worker and the sample
    /// counter.
    /// </summary>
    [CLSCompliant(false)]
    public class MlgClientTroubleShooting : MlgClientBase
    {
        /// <summary>
        /// Owned by this instance: created and started in the constructor, then disposed and set to
        /// null in UnRegisterOccured.
        /// </summary>
        private WorkerThread _worker;

        #region <---------------------------------------------------------------------------------- PROPERTIES ---------------------------------------------------------------------------------->

        /// <summary>
        /// The model is passed in by the caller and shared with the view; every handler below
        /// writes into it.
        /// </summary>
        public ModelTroubleShoot ModelTroubleShoot { get; set; }

        #endregion

        #region <---------------------------------------------------------------------------------- FIELDS     ---------------------------------------------------------------------------------->

        /// <summary>
        /// Starts at 3 so the first RawSamples argument passes the &gt;= 3 test straight away.
        /// Trace: 3 updates and resets to 0, then ++ gives 1; 1 skips and becomes 2; 2 skips and
        /// becomes 3; 3 updates again. Every third argument reaches the model, and one counter is
        /// shared by all places.
        /// </summary>
        private int _counter = 3;

        #endregion

        #region <---------------------------------------------------------------------------------- CTOR       ---------------------------------------------------------------------------------->

        public MlgClientTroubleShooting(ModelTroubleShoot model)
        {
            // The model must be set before any argument arrives, because every handler
            // dereferences it without a null check.
            this.ModelTroubleShoot = model;
            // This name shows up as WorkerName in the debug line that InvokeOperations writes.
            _worker = new WorkerThread("MlgClientTroubleShooting");
            _worker.Start();
        }

        #endregion

        #region <---------------------------------------------------------------------------------- OVERRIDES  ---------------------------------------------------------------------------------->

        /// <summary>
        /// Subscribes HandleAllArguments and registers interest in nineteen argument types, and
        /// each of them has its own HandleArgument overload below. base.FillDelegate is called
        /// after the registrations.
        /// </summary>
        protected override void FillDelegate()
        {
            this.MlgClientOperationsAll += new Operation(HandleAllArguments);
            this.RegisterInterest(typeof(MlgOperationArgumentPlaceStatusChanged));
            this.RegisterInterest(typeof (MlgOperationArgumentProbeDetected));
            this.RegisterInterest(typeof(MlgOperationArgumentAutomationData));
            this.RegisterInterest(typeof (MlgOperationArgumentRawSamples));
            this.RegisterInterest(typeof (MlgOperationArgumentMeasurement));
            this.RegisterInterest(typeof (MlgOperationArgumentCjcReceived));
            this.RegisterInterest(typeof (MlgOperationArgumentBatteryStatus));
            this.RegisterInterest(typeof (MlgOperationArgumentRSSIReceived));
            this.RegisterInterest(typeof (MlgOperationArgumentWirelessModuleState));
            this.RegisterInterest(typeof (MlgOperationArgumentTroubleshootIOResponse));
            this.RegisterInterest(typeof (MlgOperationArgumentTroubleshootSerialReceive));
            this.RegisterInterest(typeof(MlgOperationArgumentPlaceConfigChanged));
            this.RegisterInterest(typeof(MlgOperationArgumentLevel2ActionLog));
            this.RegisterInterest(typeof(MlgOperationArgumentMaInValueChanged));
            this.RegisterInterest(typeof(MlgOperationArgumentResendProbeAndLamps));
            this.RegisterInterest(typeof(MlgOperationArgumentWirelessScoreboardConnectionState));
            this.RegisterInterest(typeof(MlgOperationArgumentScoreboardDisconnected));
            this.RegisterInterest(typeof(MlgOperationArgumentWirelessScoreboardRssiUpdate));
            this.RegisterInterest(typeof(MlgOperationArgumentRawLancePositionChanged));

            // The base is called last, after this client's handler and interests are in place.
            base.FillDelegate();
        }

        /// <summary>
        /// Processing uses two hops: first the worker thread, then App.Current.Context. The caller
        /// returns as soon as the argument is queued, so it is never blocked by the handlers.
        /// </summary>
        protected override void InvokeOperations(MlgOperationArgumentBase operationArgument)
        {
            
                // QueueUserWorkItem returns a count, which is logged below as the queue count; the
                // argument travels as the work item's state.
                var insertedCount = _worker.QueueUserWorkItem((state) =>
                                                    {
                                                        // The state is cast back with as; anything that is
                                                        // not an MlgOperationArgumentBase is dropped without
                                                        // a message.
                                                        var operation = state as MlgOperationArgumentBase;
                                                        if (operation != null)
                                                        {
                                                            // Post is asynchronous and hands the argument over
                                                            // as its state, so base.InvokeOperations runs on
                                                            // that context instead of the worker thread.
                                                            App.Current.Context.Post((param) =>
                                                                                         {
                                                                                             try
                                                                                             {
                                                                                                  // param is the same operation object that was given
                                                                                                  // to Post; it is cast again because the callback
                                                                                                  // receives it as object.
                                                                                                  base.InvokeOperations(param as MlgOperationArgumentBase);
                                                                                             }
                                                                                             catch (Exception ex)
                                                                                             {
                                                                                                 // The exception is logged and swallowed, so one
                                                                                                 // failing argument does not prevent later posts from
                                                                                                 // running.
                                                                                                 MlgLogger.Instance.WriteLogEntryAssync(ex, "MlgClientOperationsAll failed!", TraceEventType.Error, PriorityFilter.ErrorLine);
                                                                                             }
                                                                                         }, operation);
                                                        }
                                                    }
                                                    , operationArgument);

                // Written once for every queued argument at DebugClient priority, including the
                // count that QueueUserWorkItem returned.
                MlgLogger.Instance.WriteLogEntryAssync(String.Format("Queue Count: {0}; WorkerName: {1};", insertedCount, _worker.Name), CategorySource.Client,
                                                     TraceEventType.Information, PriorityFilter.DebugClient);
        }

        /// <summary>
        /// Disposes the worker and clears the field. Because of the null check, a second call does
        /// nothing.
        /// </summary>
        protected override void UnRegisterOccured()
        {
            if (_worker != null)
            {
                _worker.Dispose();
                _worker = null;
            }
        }

        #endregion

        #region <---------------------------------------------------------------------------------- HANDLERS    --------------------------------------------------------------------------------->

        private void HandleArgument(MlgOperationArgumentMaInValueChanged operationArgument)
        {
            // Only Place1 and Place2 have mA fields in the model, so a value for any other place
            // is ignored.
            if (operationArgument.Place == Places.Place1)
            {
                ModelTroubleShoot.Place1MaValue = operationArgument.Value;
            }
            else if (operationArgument.Place == Places.Place2)
            {
                ModelTroubleShoot.Place2MaValue = operationArgument.Value;
            }
        }

        private void HandleArgument(MlgOperationArgumentLevel2ActionLog operationArgument)
        {
            ModelTroubleShoot.AddLevel2Log(operationArgument.Log);
        }

        private void HandleArgument(MlgOperationArgumentRawLancePositionChanged operationArgument)
        {
            // First throws InvalidOperationException when no entry matches the place, while the
            // Find calls elsewhere return null.
            var trouble = ModelTroubleShoot.TroubleShootList.First(m => m.Place == operationArgument.Place);

            // While a wireless place is offline, lance position updates are dropped, so the last
            // known position stays visible.
            if (trouble.IsWirelessPlace && trouble.WirelessPlaceState ==
                WirelessPlaceState.Offline) return;

            trouble.LancePosition = operationArgument.LancePosition;
        }

        private void HandleArgument(MlgOperationArgumentPlaceConfigChanged operationArgument)
        {
            // A single config argument updates both places. Wireless places get a space and their
            // wireless code appended: name "A" with code "7" becomes "A 7". Other place types keep
            // the plain name.
            var trouble1 =
                    ModelTroubleShoot.TroubleShootList.Find(x => x.Place == Places.Place1);
            trouble1.IsWirelessPlace = operationArgument.Place1.PlaceType == PlaceType.Wireless;
            // IsWirelessPlace is set here and also in the WirelessModuleState handler; the lance
            // position handler checks it.
            trouble1.PlaceName = operationArgument.Place1.PlaceName + (operationArgument.Place1.PlaceType == PlaceType.Wireless ?
                " " + operationArgument.Place1.WirelessCode  : "");

            var trouble2 =
                    ModelTroubleShoot.TroubleShootList.Find(x => x.Place == Places.Place2);
            trouble2.IsWirelessPlace = operationArgument.Place2.PlaceType == PlaceType.Wireless;
            trouble2.PlaceName = operationArgument.Place2.PlaceName + (operationArgument.Place2.PlaceType == PlaceType.Wireless ?
                " " + operationArgument.Place2.WirelessCode : "");
        }

        private void HandleArgument(MlgOperationArgumentTroubleshootSerialReceive operationArgument)
        {
            // Appends the message to every SerialData entry whose COMPort equals PortName. "Data"
            // is raised once for each match, and nothing changes when no port matches.
            foreach (SerialData port in ModelTroubleShoot.Data)
            {
                if (port.COMPort == operationArgument.PortName)
                {
                    port.Data = port.Data + operationArgument.Message;
                    ModelTroubleShoot.OnPropertyChanged("Data");
                }
            }
        }

        private void HandleArgument(MlgOperationArgumentTroubleshootIOResponse operationArgument)
        {
            // The 16-bit input and output words are unpacked into bool collections by
            // ByteConverter.GetBools.
            ModelTroubleShoot.IOResponseIn = ByteConverter.GetBools(operationArgument.In16);
            ModelTroubleShoot.IOResponseOut = ByteConverter.GetBools(operationArgument.Out16);
        }

        private void HandleArgument(MlgOperationArgumentPlaceStatusChanged operationArgument)
        {
            // While the place is in manual mode the flag is left as it is. Otherwise it is set to
            // the inverse of IsManuallyOvertaken.
            if (!ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).ManualMode)
            {
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).PlaceIsNotManuallyOvertaken = !operationArgument.IsManuallyOvertaken;
            }
        }

        private void HandleArgument(MlgOperationArgumentProbeDetected operationArgument)
        {
            // Arguments that have no defined place are ignored before the lookup.
            if (operationArgument.Place == Places.Undefined) return;
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).ProbeType = operationArgument.ProbeType;
        }

        private void HandleArgument(MlgOperationArgumentResendProbeAndLamps operationArgument)
        {
            if (operationArgument.Place == Places.Undefined) return;
            // A value of UnChanged in the incoming lamps means "keep the current lamp". Any other
            // value overwrites it.
            Lamps ls = operationArgument.Lamps;
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).ProbeType = operationArgument.ProbeType;
            // Builds a new Lamps object from the merge. Example: the current Green is On and the
            // argument has Green UnChanged and Red Off, so the result keeps Green On and sets Red
            // Off.
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState = new Lamps
                                                                                                          {
                                                                                                              Green = ls.Green == OnOffState.UnChanged ?
                                                                                                              ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Green : ls.Green,
                                                                                                              Red = ls.Red == OnOffState.UnChanged ?
                                                                                                              ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Red : ls.Red,
                                                                                                              Yellow = ls.Yellow == OnOffState.UnChanged ?
                                                                                                              ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Yellow : ls.Yellow,
                                                                                                              Blue = ls.Blue == OnOffState.UnChanged ?
                                                                                                              ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Blue : ls.Blue
                                                                                                          };
        }

        private void HandleArgument(MlgOperationArgumentAutomationData operationArgument)
        {
            // The same UnChanged merge as above, without the Undefined place check. The argument's
            // Horn value is merged into HornOrBlueLamp.
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState = new Lamps
            {
                Green = operationArgument.Green == OnOffState.UnChanged ?
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Green : operationArgument.Green,
                Red = operationArgument.Red == OnOffState.UnChanged ?
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Red : operationArgument.Red,
                Yellow = operationArgument.Yellow == OnOffState.UnChanged ?
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Yellow : operationArgument.Yellow,
                Blue = operationArgument.Blue == OnOffState.UnChanged ?
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.Blue : operationArgument.Blue,
                HornOrBlueLamp = operationArgument.Horn == OnOffState.UnChanged ?
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).LampState.HornOrBlueLamp : operationArgument.Horn,
            };
        }

        private void HandleArgument(MlgOperationArgumentRawSamples operationArgument)
        {
            // Only every third argument updates the displayed samples and lance position. The
            // logging below still runs for every argument.
            if (_counter >= 3)
            {
                var troubleShoot = ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place);
                // The sample list reference from the argument is stored as it is, together with
                // the lance position from the same argument.
                troubleShoot.InstrumentSampleList = operationArgument.InstrumentSampleValueList;
                troubleShoot.LancePosition = operationArgument.LancePosition;
                _counter = 0;
            }
            _counter++;

            #region Logger
            // SampleLog2 - Log aller Samples, vertikale Sicht (Alle 8 Kanäle)
            if (ModelTroubleShoot.LogMode)
            {
                // The channel number is the sample's 0-based position in
                // InstrumentSampleValueList, so the first sample is channel 0.
                int ChannelNumber = 0;
                foreach (InstrumentSampleValue ins in operationArgument.InstrumentSampleValueList)
                {
                    // Each log entry copies the argument's timestamp, so all channels from one
                    // argument share the same TimeStamp.
                    SampleLog s = new SampleLog()
                    {
                        TimeStamp = operationArgument.TimeStamp,
                        ChannelNumber = ChannelNumber,
                        IsValid = ins.IsValid,
                        Resistance = ins.Resistance,
                        Temperature = ins.Temperature,
                        Voltage = ins.Voltage
                    };
                    ChannelNumber++;
                    // The entry goes into the log list for the argument's place. LogCount goes up
                    // once per sample, so an argument with 8 samples adds 8.
                    ModelTroubleShoot.SampleLogDictionary[operationArgument.Place].Add(s);
                    ModelTroubleShoot.LogCount += 1;
                }
            }
            #endregion
        }

        /// <summary>
        /// Copies the argument's measurement state onto the place entry; the place is looked up
        /// with Find, as in most handlers.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentMeasurement operationArgument)
        {
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).MeasurementState = operationArgument.State;
        }

        private void HandleArgument(MlgOperationArgumentCjcReceived operationArgument)
        {
            // The temperature and its unit text are copied together, so the displayed value and
            // its unit come from the same argument.
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).CjcTemp = operationArgument.CjcTempInSpecificUnit;
            ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).CjcUnitDescription = operationArgument.CjcUnitDescription;
        }

        private void HandleArgument(MlgOperationArgumentBatteryStatus operationArgument)
        {
            TroubleShoot trouble = ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place);
            trouble.StateOfCharge = operationArgument.StateOfCharge;
            trouble.Voltage = operationArgument.Voltage;
        }

        private void HandleArgument(MlgOperationArgumentRSSIReceived operationArgument)
        {
                ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place).StrenghtPercentage = operationArgument.StrenghtPercentage;
        }

        private void HandleArgument(MlgOperationArgumentWirelessModuleState operationArgument)
        {
            TroubleShoot trouble = ModelTroubleShoot.TroubleShootList.Find(x => x.Place == operationArgument.Place);
            // The state is always stored first. The switch only adds side effects for two states,
            // and every other state updates nothing else.
            trouble.WirelessPlaceState = operationArgument.State;
            switch (operationArgument.State)
            {
                case WirelessPlaceState.Offline:
                    // Offline marks the place as wireless, and from then on
                    // RawLancePositionChanged arguments for it are dropped.
                    trouble.IsWirelessPlace = true;
                    break;
                case WirelessPlaceState.NoWirelessModule:
                    // When there is no wireless module, battery charge, sensor board charge,
                    // signal strength, voltage and CJC temperature are all reset to 0.
                    trouble.StateOfCharge = 0;
                    trouble.SensorBoardStateOfCharge = 0;
                    trouble.StrenghtPercentage = 0;
                    trouble.Voltage = 0;
                    trouble.CjcTemp = 0;
                    break;
            }
        }

        /// <summary>
        /// The dynamic cast makes overload resolution use the runtime type, so the most specific
        /// HandleArgument is chosen. Types without their own overload fall back to the empty base
        /// overload.
        /// </summary>
        private void HandleAllArguments(MlgOperationArgumentBase operationArgument)
        {
            // Runtime-Typ ausrechnen und danach den richtigen Handler aufrufen. Fallback: HandleArgument(Arg ist von Typ MlgOperationArgumentBase)
            HandleArgument((dynamic) operationArgument);
        }

        /// <summary>
        /// Catch-all for dynamic dispatch: types without a dedicated overload end up here and
        /// change nothing.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentBase operationArgument)
        {
            
        }

        private void HandleArgument(MlgOperationArgumentWirelessScoreboardConnectionState arg)
        {
            // Scoreboards are identified by ConnectionIdentifier. A known one gets its PanId and
            // ConnectedSince refreshed, and an unknown one is added.
            var scoreboardInfo = ModelTroubleShoot.Scoreboards.FirstOrDefault(d => d.ConnectionIdentifier == arg.ConnectionIdentifier);

            if (scoreboardInfo != null)
            {
                scoreboardInfo.PanId = arg.PanId;
                scoreboardInfo.ConnectedSince = arg.ConnectedSince;
            }
            else
            {
                var wirelessScoreboardInfo = new WirelessScoreboardInfo(arg.ConnectionIdentifier, arg.PanId, arg.ConnectedSince);
                ModelTroubleShoot.Scoreboards.Add(wirelessScoreboardInfo);
            }
        }

        private void HandleArgument(MlgOperationArgumentScoreboardDisconnected arg)
        {
            // Removes the scoreboard with this identifier; an unknown identifier is ignored.
            var scoreboardInfo = ModelTroubleShoot.Scoreboards.FirstOrDefault(d => d.ConnectionIdentifier == arg.ConnectionIdentifier);

            if (scoreboardInfo != null)
            {
                ModelTroubleShoot.Scoreboards.Remove(scoreboardInfo);
            }
        }

        private void HandleArgument(MlgOperationArgumentWirelessScoreboardRssiUpdate arg)
        {
            // An RSSI update is applied only to a scoreboard that is already listed. One that
            // arrives before its connection state is dropped.
            var scoreboardInfo = ModelTroubleShoot.Scoreboards.FirstOrDefault(d => d.ConnectionIdentifier == arg.ConnectionIdentifier);
            if (scoreboardInfo == null)
                return;

            scoreboardInfo.Rssi = arg.RssiPercentage;
        }
        #endregion
    }
}
