/*
 * Turns ADS device notifications from a wireless measuring module into InstrumentSample values for
 * one place, and reports that module's online, offline and battery state to the client manager.
 * InitializeSource registers four notifications on the configured port and installs one handler
 * that routes each notification by its handle. Status changes drive the life cycle: Normal mode
 * checks the firmware version and queues ConfigureWirelessModule on a worker, which sets
 * _sourceIsReady once every setup request succeeds. Timestamp notifications deliver samples, mark
 * the unit online or offline from the gap between samples, and start a checker thread. That thread
 * watches the same stopwatch and sends periodic CJC, ping and RSSI requests while the unit is
 * online.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using TransferMode = Cynerix.MultilabGlobal.Ads.Enums.TransferMode;

namespace Cynerix.MultilabGlobal.Service.Instrument.DataInputSource
{
    public class DriverDataInputSource : IDataInputSource<InstrumentSample>
    {
        /// <summary>
        /// Notification handles returned by AdsManager.AddDeviceNotification; they stay -1 until
        /// CreateEventHandler registers them, and the handler compares each incoming
        /// NotificationHandle against them to choose a branch.
        /// </summary>
        private int _timestampBeckhoffIdentifier = -1;
        private int _statusBeckhoffIdentifier = -1;
        private int _moduleIdIdentifier = -1;
        private int _statusTimeStampIdentifier = -1;

        /// <summary>
        /// Battery percentage below which KeepAliveTimestampReceived takes the unit offline. It
        /// stays -1 until ConfigureWirelessModule succeeds, and a ushort reading can never be below
        /// -1, so that check cannot fire before then.
        /// </summary>
        private int _minValidBatteryLevel = -1;

        private int _portNumber;

        private Action<InstrumentSample> _destinationAction;

        private Service.General.Place.Places _currentPlace;

        /// <summary>
        /// Last run mode decoded by StatusChanged; KeepAliveTimestampReceived applies the battery
        /// limit only while this is Normal.
        /// </summary>
        private WirelessRunMode _currentRunMode = WirelessRunMode.Sleep;
        private ulong _currentModuleId;

        /// <summary>
        /// Set only after a successful ConfigureWirelessModule and cleared on any status change
        /// that takes the unit offline or fails the firmware check; samples arriving while it is
        /// false are forwarded with every value marked invalid.
        /// </summary>
        private volatile bool _sourceIsReady;
        /// <summary>
        /// Warm-up count of samples received after _sourceIsReady became true. int.MaxValue marks
        /// that the warm-up is over and the new-module callback has already run;
        /// MobileUnitStartsSending sets it back to 0.
        /// </summary>
        private volatile int _sourceIsReadyCounter;
        private volatile bool _isAutomLance;
        /// <summary>
        /// Measures the time since the last timestamp sample. Both the notification handler and
        /// CheckMobileUnit treat more than 2000 ms as the unit going offline.
        /// </summary>
        private Stopwatch _sampleIntervalWatch = new Stopwatch();


        private volatile WirelessPlaceState _currentPlaceState = WirelessPlaceState.Offline;
        private Action<ulong> _newModuleConnectedAction;

        private LockingObject _lock = new LockingObject();

        /// <summary>
        /// Iteration counters of the checker loop, one for CJC requests and one for ping and RSSI
        /// requests. _onlineMessengerCounter instead counts samples between repeated Online
        /// reports.
        /// </summary>
        private int _cjcRequestCounter = 0;

        private int _counter = 0;
        private int _onlineMessengerCounter = 0;

        /// <summary>
        /// True while a checker thread is meant to run; StartChecking starts a thread only when it
        /// is false.
        /// </summary>
        private volatile bool _check = false;

        /// <summary>
        /// Only incremented, to give each checker thread a distinct name.
        /// </summary>
        private long _mobileCheckThreadIndex;

        /// <summary>
        /// The thread currently allowed to run CheckMobileUnit. An older thread sees that it has
        /// been replaced and leaves its loop.
        /// </summary>
        private volatile Thread _checkerThread;


        /// <summary>
        /// Reports the place as Offline, stores the callback that receives the module id once a
        /// newly configured module has finished warming up, then runs the common initialization.
        /// </summary>
        public void InitializeSource(DataSourceConfiguration configuration, Action<InstrumentSample> destinationAction, Action<ulong> newModuleConnectedAction)
        {
            MlgOperationArgumentWirelessModuleState state = new MlgOperationArgumentWirelessModuleState
            {
                Place = this._currentPlace,
                State = WirelessPlaceState.Offline
            };

            MlgClientManager.Instance.Execute(state);

            _newModuleConnectedAction = newModuleConnectedAction;
            InitializeSource(configuration, destinationAction);
        }

        /// <summary>
        /// The port and place are stored before the notifications are registered, because
        /// CreateEventHandler and the handler use them. Each entry in DetailConfiguration is cast
        /// to DriverChannelConfig, so an entry of any other type throws InvalidCastException. The
        /// place is reported Offline at the end; it is reported Online only after the module has
        /// been configured and samples arrive.
        /// </summary>
        public void InitializeSource(DataSourceConfiguration configuration, Action<InstrumentSample> destinationAction)
        {
            _sampleIntervalWatch.Start();
            _destinationAction = destinationAction;

            _portNumber = configuration.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber;
            this._currentPlace = configuration.PlaceConfiguration.PlaceEnumValue;

            foreach (var detailConfig in configuration.DetailConfiguration)
            {
                var config = (DriverChannelConfig) detailConfig;
                 CreateEventHandler(config);
 
            }

            AddAdsNotification();

            MlgOperationArgumentWirelessModuleState state = new MlgOperationArgumentWirelessModuleState
            {
                Place = this._currentPlace,
                State = WirelessPlaceState.Offline
            };

            MlgClientManager.Instance.Execute(state);
        }

        /// <summary>
        /// Setting _check to false ends the checker loop on its next pass. The ADS client for the
        /// port is closed, and the firmware and ADS warnings raised for this place are removed.
        /// </summary>
        public void CleanUpSource()
        {
            _sampleIntervalWatch.Stop();
            this._check = false;
            AdsManager.CloseClientConnection(_portNumber);
           
            UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareOutdated, _currentPlace);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareNotSupported, _currentPlace);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.AdsRuntimeError, _currentPlace);
        }

       

        /// <summary>
        /// Registers four change notifications in the channel's index group. The sample data uses
        /// the channel offset, 60 bytes and the configured sample speed. Status (4 bytes), module
        /// id (8 bytes) and status timestamp (4 bytes) use fixed offsets, and those lengths match
        /// the ReadUInt32 and ReadUInt64 calls in the handler. Each call overwrites the handle
        /// fields, so with several channel configs the handler matches the handles that were
        /// registered last.
        /// </summary>
        private void CreateEventHandler(DriverChannelConfig config)
        {
            _timestampBeckhoffIdentifier = AdsManager.AddDeviceNotification(this._portNumber, config.ChannelBeckhoffIndexGroup,
                                          config.ChannelBeckhoffIndexOffset, 60, TransferMode.OnChange,
                                          config.SampleSpeed, config.SampleSpeed);

            _statusBeckhoffIdentifier = AdsManager.AddDeviceNotification(this._portNumber, config.ChannelBeckhoffIndexGroup,
                                          (long) BeckhoffOffset.Status, 4, TransferMode.OnChange, config.SampleSpeed,
                                          config.SampleSpeed);

            _moduleIdIdentifier = AdsManager.AddDeviceNotification(this._portNumber, config.ChannelBeckhoffIndexGroup,
                                          (long) BeckhoffOffset.ModuleId, 8, TransferMode.OnChange, 100, 100);


            _statusTimeStampIdentifier = AdsManager.AddDeviceNotification(this._portNumber, config.ChannelBeckhoffIndexGroup,
                                          (long) BeckhoffOffset.StausTimestamp, 4, TransferMode.OnChange, 1, 1);
        }

        private void AddAdsNotification()
        {
            // One handler serves every notification on the port, and the branch is chosen by
            // comparing e.NotificationHandle with the stored handles. A handle that matches none
            // of them is ignored.
            AdsManager.NotificationHandler notificationHandler = (sender, e) =>
            {
                if (this._timestampBeckhoffIdentifier == e.NotificationHandle)
                {
                    using (new ExecutionLogger("Wireless Timestamp change",CategorySource.Instrument))
                    {
                        using (new ExecutionLogger("Time between samples test", CategorySource.Instrument))
                        {
                            var elapsed = _sampleIntervalWatch.ElapsedMilliseconds;
                            // A gap of more than 2000 ms since the previous sample reports the
                            // unit offline. The stopwatch is restarted afterwards, so the next
                            // sample arriving on time reports it online again.
                            if (elapsed > 2000)
                            {
                                using (new ExecutionLogger("Unit goes offline due to " + elapsed, CategorySource.Instrument))
                                {
                                    MobileUnitGoesOffline();
                                }
                            }
                            else if (this._currentPlaceState != WirelessPlaceState.Online || _onlineMessengerCounter >= 10)
                            {
                                SendMobileUnitOnlineState();
                                _onlineMessengerCounter = 0;
                            }

                            _onlineMessengerCounter++;
                            _sampleIntervalWatch.Restart();
                        }
                        
                        InstrumentSample sample;
                        using (new ExecutionLogger("Parse sample", CategorySource.Instrument))
                        {
                            sample = AdsManager.GetWirelessInstrumentSample(e);
                            int counter = 0;
                            // counter is the value's index within the sample. Values the parser
                            // already marked invalid stay invalid; the rest are checked against
                            // the sample settings for this place and index.
                            foreach (var value in sample.Values)
                            {
                                if (value.IsValid)
                                {
                                    value.IsValid = SampleSettingsManager.IsSampleValid(this._currentPlace, counter,
                                       value.Settings);
                                }
                                
                                counter++;
                            }
                        }
                       
                        using (new ExecutionLogger("Destination Action", CategorySource.Instrument))
                        {
                            
                            // Warm-up trace: once the source is ready and the counter is 0,
                            // samples one to four raise it to 1–4 and are forwarded all invalid.
                            // The fifth sample raises it to 5, passes through unchanged, and
                            // triggers the new-module callback once before the counter is set to
                            // int.MaxValue.
                            if (_sourceIsReady && _sourceIsReadyCounter < 5)
                                _sourceIsReadyCounter++;

                            if (!_sourceIsReady || _sourceIsReadyCounter < 5)
                            {
                                foreach (var value in sample.Values)
                                {
                                    value.IsValid = false;
                                }
                            }
                            else
                            {
                                if (_sourceIsReadyCounter != int.MaxValue)
                                {
                                    if(_newModuleConnectedAction != null)
                                        _newModuleConnectedAction(_currentModuleId);
                                    _sourceIsReadyCounter = int.MaxValue;
                                }      
                            }
                            // Every sample is forwarded, including those whose values were all
                            // marked invalid.
                            _destinationAction(sample);
                        }

                        using (new ExecutionLogger("Wireless Timestamp change: StartChecking execution",
                            CategorySource.Instrument))
                        {
                            // Called on every sample; it starts a checker thread only when none is
                            // flagged as running, for example after the loop stopped on a timeout
                            // or after configuration cleared _check.
                            StartChecking();
                        }
                    }
                }
                else if (this._statusBeckhoffIdentifier == e.NotificationHandle)
                {
                    StatusChanged(AdsManager.ReadUInt32(e));
                }
                else if (this._moduleIdIdentifier == e.NotificationHandle)
                {
                    this._currentModuleId = AdsManager.ReadUInt64(e);
                }
                else if (this._statusTimeStampIdentifier == e.NotificationHandle)
                {
                    KeepAliveTimestampReceived(AdsManager.ReadUInt32(e));
                }
            };

            AdsManager.AdsNotification(_portNumber, notificationHandler);
        }

        /// <summary>
        /// The status word is split with BitVector32 sections: the low three bits hold the run mode
        /// (0–7), the next bit is the wasRunning section and the bit after that is the lanceMode
        /// section. For example, status 0x11 gives run mode 1, wasRunning 0 and lanceMode 1.
        /// </summary>
        private void StatusChanged(uint status)
        {
            var val = new BitVector32((int) status);

            var currentRunMode = BitVector32.CreateSection(7);
            var wasRunning = BitVector32.CreateSection(1, currentRunMode);
            var lanceMode = BitVector32.CreateSection(1, wasRunning);

            var runMode = (WirelessRunMode) val[currentRunMode];

            _currentRunMode = runMode;
            MlgLogger.Instance.WriteLogEntryAssync(
                    string.Format("Wireless module ({0}) of place {1} runmode changed to {2}", this._currentModuleId,
                        this._currentPlace, runMode), CategorySource.Instrument, TraceEventType.Information,
                    PriorityFilter.Wireless);

            // This reads the lanceMode section, not the wasRunning section.
            var wasRunningBeforeDetectionDone = Convert.ToBoolean(val[lanceMode]);
            
            switch (runMode)
            {
                case WirelessRunMode.AssociationMode:
                    // When the flag is set, association mode leaves the state unchanged. Otherwise
                    // the unit is taken offline and a zero module id is written back to the
                    // device, with the place value cast to int used as the index group.
                    if (wasRunningBeforeDetectionDone)
                        break;

                    _sourceIsReady = false;

                    MobileUnitGoesOffline();
                    //clear module id, unit goes offline
                    byte[] reset = BitConverter.GetBytes((ulong)0);
                    AdsManager.WriteAny(this._portNumber,(int) _currentPlace, (long)BeckhoffOffset.ModuleId, reset);
                    break;

                case WirelessRunMode.Normal:
                    
                    // The stopwatch is restarted so that the time spent reaching Normal mode does
                    // not count as a gap between samples.
                    _sampleIntervalWatch.Restart();
                    MobileUnitStartsSending();
                    break;

               case WirelessRunMode.DegradedMode:
               case WirelessRunMode.CalibrationMode:
                    break;

               case WirelessRunMode.Sleep:

                    _sourceIsReady = false;
                    MobileUnitGoesOffline();
                    //clear module id, unit goes offline
                    byte[] resetModuleId = BitConverter.GetBytes((ulong)0);
                    AdsManager.WriteAny(this._portNumber, (int)_currentPlace, (long)BeckhoffOffset.ModuleId, resetModuleId);
                    break;
            }
        }

        /// <summary>
        /// Every status-timestamp notification reads the battery percentage from the device and
        /// forwards it as a battery status operation; the timestamp value itself is not used.
        /// </summary>
        private void KeepAliveTimestampReceived(uint timeStamp)
        {
            var batteryPercentage =
                (ushort) AdsManager.ReadAny(this._portNumber, (int) _currentPlace, 
                            (long)BeckhoffOffset.BatteryPercentage, typeof(ushort));

            MlgOperationArgumentBatteryStatus batteryStatus = new MlgOperationArgumentBatteryStatus
            {
                Place = _currentPlace,
                StateOfCharge = batteryPercentage
            };
            MlgClientManager.Instance.Execute(batteryStatus);

            // When keep-alive is enabled, the unit is taken offline if it is sending in Normal
            // mode with less charge than the configured minimum.
            if (_isAutomLance && _currentRunMode == WirelessRunMode.Normal && batteryPercentage < _minValidBatteryLevel)
                MobileUnitGoesOffline();
        }

        /// <summary>
        /// Runs on the WlConfiguratorWorker queue. It sends the ADC setup for channels 0 and 1,
        /// which differ only in ChannelId, then requests battery and RSSI status and applies the
        /// power-management settings.
        /// </summary>
        private void ConfigureWirelessModule()
        {
            bool batteryRequestSuccess = true, rssiRequestSuccess = true, powerRequestSucces = true;

            var adcArg = new MlgOperationArgumentConfigADC
            {
                Place = this._currentPlace,
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>() 
                {
                    new MlgOperationArgumentConfigADC.AdcConfiguration
                    {
                        ChannelId = 0,
                        tcType = ThermoCoupleType.K,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(_currentPlace, ParameterName.Burnout),
                        adcType = AdcType.ADC_TYPE_Thermocouple_K,
                        TempMode =
                            (TemperatureModeEnum)
                                SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                        CJCEnabled =
                            SystemConfigurator.Instance.GetParameterValue<bool>(this._currentPlace,
                                ParameterName.ColdjunctionCompensationEnabled)
                    },

                    new MlgOperationArgumentConfigADC.AdcConfiguration
                    {
                        ChannelId = 1,
                        tcType = ThermoCoupleType.K,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(_currentPlace, ParameterName.Burnout),
                        adcType = AdcType.ADC_TYPE_Thermocouple_K,
                        TempMode =
                            (TemperatureModeEnum)
                                SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                        CJCEnabled =
                            SystemConfigurator.Instance.GetParameterValue<bool>(this._currentPlace,
                                ParameterName.ColdjunctionCompensationEnabled)
                    }
                }
            };

            MlgLogger.Instance.WriteLogEntryAssync("Sending ADC Request", CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Wireless);
            var res = MlgClientManager.Instance.Execute(adcArg);
    
            // The flags start at true, so each && simply takes the result of its request.
            batteryRequestSuccess = batteryRequestSuccess && MlgClientManager.Instance.Execute(new MlgOperationArgumentBatteryStatusRequested
            {
                Place = _currentPlace
            });

            rssiRequestSuccess = rssiRequestSuccess && MlgClientManager.Instance.Execute(new MlgOperationArgumentRSSIRequested()
            {
                Place = _currentPlace
            });

            // Resets the CJC counter so that the checker loop waits a full interval before its
            // next CJC request.
            _cjcRequestCounter = 0;

            powerRequestSucces = powerRequestSucces &&
                                 Instrument.Instrument.Instance.Factory.SetWirelessPowerMngtSettings(_currentPlace);

            // The source becomes ready only if all four requests succeeded. Clearing _check makes
            // any running checker loop exit, and the next sample starts a new one with the
            // keep-alive setting just read. Any failure reports the unit offline and leaves
            // _sourceIsReady false.
            if ( res & batteryRequestSuccess &
                 rssiRequestSuccess & powerRequestSucces)
            {
                _minValidBatteryLevel = SystemConfigurator.Instance.GetCurrentSettings().MinAllowedBatteryPercentage;
                _isAutomLance = SystemConfigurator.Instance.GetCurrentSettings().KeepAliveTime > 0;
                _check = false;
                _sourceIsReady = true;
                SendMobileUnitOnlineState();
            }
            else
            {
                MobileUnitGoesOffline();
            }
        }

        /// <summary>
        /// The module is accepted only when its firmware version equals 0x19B exactly. An older
        /// version sends an invalid-firmware operation and raises the outdated warning; a newer
        /// version raises the not-supported warning. In both cases the method returns without
        /// configuring the module.
        /// </summary>
        private void MobileUnitStartsSending()
        {
            var fwVersion = (ushort)AdsManager.ReadAny(this._portNumber, (int)_currentPlace, (long)BeckhoffOffset.FwVersion, typeof(ushort));
            if (fwVersion < 0x19B)
            {
                this._sourceIsReady = false;

                MlgOperationArgumentInvalidFirmware invalidFirmware =
                    new MlgOperationArgumentInvalidFirmware
                    {
                        CurrentFirmwareVersion = fwVersion,
                        Place = this._currentPlace,
                        PlaceType = PlaceType.Wireless,
                        RequiredFirmwareVersion = 0x19B
                    };
                MlgClientManager.Instance.Execute(invalidFirmware);

                UserWarningManager.Instance.LogWarning(UserWarningType.WirelessFirmwareOutdated, this._currentPlace);
                return;

            }
            
            if (fwVersion > 0x19B)
            {
                this._sourceIsReady = false;
                UserWarningManager.Instance.LogWarning(UserWarningType.WirelessFirmwareNotSupported, this._currentPlace);
                return;
            }
            
            
            // Readiness and the warm-up count are reset before configuration is queued, so samples
            // that arrive meanwhile are forwarded as invalid.
            this._sourceIsReady = false;
            this._sourceIsReadyCounter = 0;

            WorkerThreadCatalog.WlConfiguratorWorker.QueueUserWorkItem((c) =>
            {
                ConfigureWirelessModule();
            });
            
            // These warnings are cleared as soon as configuration is queued, before its requests
            // complete.
            UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareOutdated, this._currentPlace);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareNotSupported, this._currentPlace);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.AdsRuntimeError, this._currentPlace);
        }

        /// <summary>
        /// Sets the state before reporting it; the handler reads the state to decide whether
        /// another Online report is needed.
        /// </summary>
        private void SendMobileUnitOnlineState()
        {
            _currentPlaceState = WirelessPlaceState.Online;
            
            MlgOperationArgumentWirelessModuleState state = new MlgOperationArgumentWirelessModuleState
            {
                Place = this._currentPlace,
                State = WirelessPlaceState.Online
            };
            
            MlgClientManager.Instance.Execute(state);

            MlgLogger.Instance.WriteLogEntryAssync(
                   string.Format("Wireless module ({0}) on place {1} goes to state {2}", this._currentModuleId,
                       this._currentPlace, WirelessPlaceState.Online), CategorySource.Instrument, TraceEventType.Information, 
                       PriorityFilter.Wireless);
        }

        /// <summary>
        /// Besides the Offline state, this also sends an application-initialize-failure operation
        /// with an empty message for the place.
        /// </summary>
        private void MobileUnitGoesOffline()
        {
            _currentPlaceState = WirelessPlaceState.Offline;
            MlgLogger.Instance.WriteLogEntryAssync(
                string.Format("Wireless module ({0}) on place {1} goes to state {2}", this._currentModuleId,
                    this._currentPlace, WirelessPlaceState.Offline), CategorySource.Instrument, TraceEventType.Information,
                PriorityFilter.Wireless);

            MlgOperationArgumentWirelessModuleState state = new MlgOperationArgumentWirelessModuleState
            {
                Place = this._currentPlace,
                State = WirelessPlaceState.Offline
            };
            MlgClientManager.Instance.Execute(state);

            MlgClientManager.Instance.Execute(new MlgOperationArgumentApplicationInitializeFailure
            {
                Place = this._currentPlace,
                Message = string.Empty
            });
        }

        /// <summary>
        /// The thread name is assigned inside try/catch; if naming throws, the error is logged and
        /// the thread is still stored and started. _checkerThread is assigned before Start so that
        /// the new thread passes the identity check in CheckMobileUnit.
        /// </summary>
        private void StartChecking()
        {
            if (this._check == false)
            {
                this._check = true;

                ThreadStart start = new ThreadStart(CheckMobileUnit);
                Thread thread = new Thread(start);
                try
                {
                    long newCount = Interlocked.Increment(ref _mobileCheckThreadIndex);
                    thread.Name = "Driver MobileUnit Checker Thread " + newCount;
                }
                catch (InvalidOperationException invalidOperation)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(invalidOperation, " StartChecking() ",
                        TraceEventType.Error, PriorityFilter.Wireless);
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, " StartChecking() ",
                        TraceEventType.Error, PriorityFilter.Wireless);
                }

                this._checkerThread = thread;
                thread.Start();
                MlgLogger.Instance.WriteLogEntryAssync("Driver mobileunit checker thread started", 
                    CategorySource.Watchdog, System.Diagnostics.TraceEventType.Information, PriorityFilter.Watchdog);
            }
        }

        private void CheckMobileUnit()
        {
            // While _isAutomLance is set, the loop body never runs and _check stays true, so
            // StartChecking starts no further threads until ConfigureWirelessModule or
            // CleanUpSource clears it.
            while (this._check == true && !this._isAutomLance && this._checkerThread == Thread.CurrentThread)
            {
                try
                {

                    // A 2000 ms gap without samples reports the unit offline and ends this loop.
                    // Because that call also sets the state to Offline, the online block below is
                    // skipped on this pass.
                    if (_sampleIntervalWatch.ElapsedMilliseconds > 2000)
                    {
                        MobileUnitGoesOffline();
                        this._check = false;
                    }


                    if (this._currentPlaceState == WirelessPlaceState.Online)
                    {
                        // Each pass sleeps about 100 ms. A counter that starts at 0 reaches 10 on
                        // the eleventh online pass, so CJC requests, and likewise pings followed
                        // by RSSI requests, are sent roughly every 1.1 s while the unit is online.
                        if (this._cjcRequestCounter >= 10)
                        {
                            using (new ExecutionLogger("CJ Request", CategorySource.Instrument))
                            {
                                MlgOperationArgumentCjcTemp arg = new MlgOperationArgumentCjcTemp
                                {
                                    Place = this._currentPlace,
                                    UpdateInApplication = false
                                };
                                MlgClientManager.Instance.Execute(arg);
                                this._cjcRequestCounter = 0;
                            }
                        }
                        else
                        {
                            this._cjcRequestCounter++;
                        }

                        if (this._counter >= 10)
                        {
                            using (new ExecutionLogger("Send the P I N G", CategorySource.Instrument))
                            {
                                MlgLogger.Instance.WriteLogEntryAssync(string.Format("Start PING to module on place {0}", this._currentPlace.ToString()),
                                    CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Wireless);
                                // The ping payload is the current local time formatted as text.
                                MlgOperationArgumentPing pingArgs = new MlgOperationArgumentPing
                                {
                                    Place = this._currentPlace,
                                    PingData = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:ffff")
                                };
                                MlgClientManager.Instance.Execute(pingArgs);
                                MlgLogger.Instance.WriteLogEntryAssync(string.Format("Finished PING to module on place {0}", this._currentPlace.ToString()),
                                    CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Wireless);
                            }
                            _counter = 0;

                            using (new ExecutionLogger("R s s I resquest", CategorySource.Instrument))
                            {
                                
                                MlgClientManager.Instance.Execute(new MlgOperationArgumentRSSIRequested(){Place = _currentPlace});
                            }
                        }
                        else
                        {
                            this._counter++;
                        }
                    }

                    Thread.Sleep(100);
                }
                catch (Exception ext)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ext, "Error " + Thread.CurrentThread.Name + ":", System.Diagnostics.TraceEventType.Warning, PriorityFilter.Watchdog);
                }
            }
        
        }
    }
}
