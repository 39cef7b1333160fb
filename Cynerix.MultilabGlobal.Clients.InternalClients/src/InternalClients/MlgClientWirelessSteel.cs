/*
 * Manages the wireless modules of one receiver, one per measuring place. The driver's new-module
 * events decide whether a module is accepted for the place it requests. An accepted module's
 * events then feed samples, RSSI, battery readings and detection events into the rest of the
 * system. Per-place state lives in the Places dictionary of WirelessPlace records, each holding at
 * most one module plus cached conversions, offsets and counters; ClearPlace resets a record to a
 * fresh Empty one and unsubscribes the module. Operations arrive through HandleArgument, which
 * dispatches at run time to a typed overload only while the place holds a module. ConfigureModule
 * must run after acceptance because the ADC setup and offsets it sends fill the converters and
 * offsets that sample conversion reads.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Application;
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Wireless.Common;
using Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.IO;
using System.Reflection;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.iM2.Wireless.Common.Parameters;
using DataSourceInfo = Cynerix.MultilabGlobal.Service.General.Module.DataSourceInfo;
using Burnout = Cynerix.MultilabGlobal.Service.General.Enums.Burnout;
using Gain = Cynerix.MultilabGlobal.Service.General.Enums.Gain;
using Cynerix.iM2.Utils.TempConversion;
using Cynerix.iM2.Utils.ResistanceCalculation;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Microsoft.CSharp.RuntimeBinder;
using RuntimeBinderException = Microsoft.CSharp.RuntimeBinder.RuntimeBinderException;
using Cynerix.MultilabGlobal.Clients.Classes;
using Place = Cynerix.MultilabGlobal.Service.General.Place;
using Sample = Cynerix.iM2.Wireless.CommandParser.Argument.Sample;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Client for the modules reported by one driver, tagged in log lines with _panId. It
    /// subscribes to the driver in the constructor and keeps one WirelessPlace per place added
    /// through AddPlace. States and data go out through MlgClientManager.Instance.Execute. Dispose
    /// unsubscribes from the driver and clears every place still holding a DIP module.
    /// </summary>
    public class MlgClientWirelessSteel: MlgClientInternal
    {
        /// <summary>
        /// Per-place record: one module object behind several typed views, plus RSSI averaging,
        /// battery, ping and sample-validity counters, and the per-channel converters and offsets
        /// used to turn raw samples into values.
        /// </summary>
        public class WirelessPlace
        {
            /// <summary>
            /// The single module held by the place. Each typed property below is an `as` view of
            /// it, so a property returns null when the module does not implement that interface.
            /// Assigning through any setter replaces the module for all views.
            /// </summary>
            private object _module;
            public Sample PreviousSample { get; set; }
            public IModule BaseModule { get { return _module as IModule; } }
            public IColorModule ColorModule { get { return _module as IColorModule; } set { _module = value; } }
            public IWirelessSteelModule WSteelModule { get { return _module as IWirelessSteelModule; } set { _module = value; } }
            public IDipModule DipModule { get { return _module as IDipModule; } set { _module = value; } }
            /// <summary>
            /// Last RSSI percentage published. It is NaN until the first reading, which UpdateRssi
            /// publishes at once, and is then replaced by the average of each batch.
            /// </summary>
            public double RssiCache { get; set; }
            /// <summary>
            /// Together with RssAverageTotal, this counts and sums readings since the last
            /// published average; UpdateRssi resets both after every 11 readings.
            /// </summary>
            public int RssiAverageCounter { get; set; }
            public double RssAverageTotal { get; set; }
            /// <summary>
            /// State of charge from the module's battery event or from TryGetBatteryStatus. It is
            /// NaN until known, which also holds back the first connected info message in NotifyUi.
            /// </summary>
            public double BatteryPercentage { get; set; }
            /// <summary>
            /// Samples since the last keep-alive in VerifyToPing. Starting at 10 in Empty makes the
            /// first sample batch send a keep-alive at once.
            /// </summary>
            public int PingCounter { get; set; }
            /// <summary>
            /// One entry per channel, set by the ConfigADC handler: whether temperature conversion
            /// applies, the converter, and the burnout polarity that picks the overflow value in
            /// CreateInstrumentSample.
            /// </summary>
            public List<Tuple<bool, TempConverter, Burnout>> TempConverters { get; set; }
            public List<ResistanceCalculator> ResistanceCalculators { get; set; }
            /// <summary>
            /// Two ExpandoObjects with TempOffset and VoltOffset, rebuilt by StoreOffset.
            /// CreateInstrumentSample indexes them by channel and gives the value an int.MaxValue
            /// temperature when an entry or property is missing.
            /// </summary>
            public List<System.Dynamic.ExpandoObject> Offsets { get; set; }
            /// <summary>
            /// Cold-junction temperature in the current display unit, written by NotifyUpdateCjt.
            /// The bath level setup converts it back to Celsius in Fahrenheit mode.
            /// </summary>
            public double LastKnownCj { get; set; }
            /// <summary>
            /// Increased by VerifyToPing, capped at 11, and reset to zero after a successful ADC or
            /// DDL configuration.
            /// </summary>
            public int InvalidSampleCounter { get; set; }
            /// <summary>
            /// Consecutive batches whose main sample has an invalid value. MonitorSampleState
            /// restarts the module when this reaches 30 and resets it on any fully valid sample.
            /// </summary>
            public int ValidFalseSampleCounter { get; set; }
            /// <summary>
            /// Set only while a lance check runs, so that samples received during the check do not
            /// count toward the restart threshold in MonitorSampleState.
            /// </summary>
            public bool DoNotPerformValidSampleTest { get; set; }
            /// <summary>
            /// True for every module that is not grey, and also for an empty place, because a null
            /// module is not an IGreyModule. It selects TimeProbe versus Ping, the firmware image,
            /// the reported firmware limits and the burnout voltage set.
            /// </summary>
            public bool IsTier
            {
                get
                {
                    return !(_module is IGreyModule);
                }
            }
            /// <summary>
            /// Builds a new record on every get, so each place gets its own lists. NaN marks RSSI,
            /// battery and voltage as unknown, and the ping counter starts due.
            /// </summary>
            public static WirelessPlace Empty
            {
                get
                {
                    return new WirelessPlace()
                    {
                        ColorModule = null,
                        RssiCache = double.NaN,
                        RssAverageTotal = 0,
                        RssiAverageCounter = 0,
                        BatteryPercentage = double.NaN,
                        TempConverters = new List<Tuple<bool, TempConverter, Burnout>>(),
                        ResistanceCalculators = new List<ResistanceCalculator>(),
                        PingCounter = 10,
                        ValidFalseSampleCounter = 0,
                        UiUpdateCounter = 0,
                        BatteryVoltage = double.NaN,
                        InitialConnectionStateSent = false
                    };
                }
            }
            /// <summary>
            /// Refreshed by UpdateBatteryInformation; TryGetBatteryStatus stores 0 when the query
            /// cannot be made.
            /// </summary>
            public double BatteryVoltage { get; set; }
            /// <summary>
            /// Counts calls to NotifyUi; its remainders by 10, 50 and 600 pace the CJ, info and
            /// battery updates. Being a uint, it wraps to 0 after 4294967295 instead of throwing.
            /// </summary>
            public uint UiUpdateCounter { get; set; }
            /// <summary>
            /// Makes NotifyUi send the first connected info message once, as soon as both RSSI and
            /// battery are known.
            /// </summary>
            public bool InitialConnectionStateSent { get; set; }
        }
        

		/// <summary>
		/// Prefixed to the place letter in log lines and in the Location text of info messages.
		/// </summary>
		private readonly int _panId;

        /// <summary>
        /// Port passed when Dispose switches the box power off.
        /// </summary>
        private int _serialPortId = -1;

        /// <summary>
        /// Receives external events and probe-removal notices from the detection and restart paths.
        /// </summary>
        private InstrumentBase _currentInstrument;

        private IWirelessDriver _driver;

        private bool _monitorPanId = true;

        /// <summary>
        /// The constructor stores the dictionary instance passed in, so entries the caller adds
        /// later are visible here. The ref parameter gives no link to the caller's variable after
        /// construction.
        /// </summary>
        private ConcurrentDictionary<Place.Places, ApplicationBase> _applications;

        /// <summary>
        /// Serialises acceptance, ClearPlace and the wireless-safety scan. Monitor locks are
        /// reentrant, so ClearPlace can run from a handler that already holds the lock on the same
        /// thread.
        /// </summary>
        private object _lockObject;

        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check. ConfigureModule
        /// raises it with the place and the module MAC.
        /// </summary>
        public event Action<Place.Places, long> ModuleConnected =
            delegate(Place.Places c, long d)
                {
                };

        /// <summary>
        /// Raised by ClearPlace after the place record has been reset.
        /// </summary>
        public event Action<Place.Places> ModuleDisconnected =
            delegate(Place.Places c)
                {
                };

        /// <summary>
        /// Raised for every sample batch before the UI path. Unlike the two events above it starts
        /// null, so it is invoked with ?.
        /// </summary>
        public event Action<Place.Places, InstrumentSample> NewSampleReceived;

        /// <summary>
        /// Only places added through AddPlace exist. The connection handlers ignore modules that
        /// request any other place, and several typed handlers index this directly, relying on the
        /// ContainsKey check in the base dispatcher.
        /// </summary>
        private ConcurrentDictionary<Place.Places, WirelessPlace> Places = new ConcurrentDictionary<Place.Places, WirelessPlace>();

        /// <summary>
        /// Subscribes to all five driver module events. The four colour module kinds share
        /// NewModuleConnected; the wireless steel kind goes to the outdated-module path.
        /// </summary>
        public MlgClientWirelessSteel(IWirelessDriver driver, string portName, int panId, ref ConcurrentDictionary<Place.Places, ApplicationBase> applications, ref InstrumentBase currentInstrument)
        {
            _driver = driver;
            _panId = panId;
            // The instrument object is captured here; a later change of the caller's variable is
            // not seen by this client.
            _currentInstrument = currentInstrument;
            _applications = applications;
            _lockObject = new object();
            _driver.NewBlueModule += NewModuleConnected;
            _driver.NewGreyModule += NewModuleConnected;
            _driver.NewOrangeModule += NewModuleConnected;
            _driver.NewRedModule += NewModuleConnected;
            _driver.NewWirelessSteelModule += NewOutdatedWirelessSteelModuleConnected;
        }

        /// <summary>
        /// Fixed at construction and exposed through ID.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        public Guid ID
        {
            get
            {
                return _id;
            }
        }
        
		/// <summary>
		/// Called once per sample batch from module_NewSamples. A keep-alive goes out when the
		/// counter has reached 10, so after the first one there is one every 11 batches: the
		/// counter is 0 after a keep-alive, runs 1 to 10 over the next ten batches, and the
		/// eleventh batch sends again. Tier modules get TimeProbe and grey modules get Ping.
		/// </summary>
		private void VerifyToPing(Place.Places place)
        {
            if (Places[place].PingCounter >= 10)
            {
                try
                {
                    if (Places[place].IsTier)
                    {
                        Places[place].DipModule.TimeProbe();
                    }
                    else
                    {
                        Places[place].DipModule.Ping();
                    }
                    // Online is reported after each successful keep-alive, refreshing the state
                    // shown elsewhere.
                    NotifyUpdateModuleState(place, WirelessPlaceState.Online);
                }
                catch (Exception)
                {
                    // A failed keep-alive is only logged; disconnection is left to the module's
                    // ConnectionLost and GoingToSleep events.
                    IDipModule module = Places[place].DipModule;
                    WirelessConnectionLogger.LogQubePingFailed(_panId, module.RequestedPlace, Places[place].DipModule.MAC);
                }

                // The counter resets whether or not the keep-alive succeeded, so a failure is
                // retried on the normal schedule and not on every batch.
                Places[place].PingCounter = 0;
            }
            else
            {
                Places[place].PingCounter++;
                // InvalidSampleCounter stops at 11: a value of 10 passes this check and becomes
                // 11, and from then on stays there.
                if (Places[place].InvalidSampleCounter <= 10)
                {
                    Places[place].InvalidSampleCounter++;
                }
            }

        }
        
		/// <summary>
		/// Disconnect path shared by the lifecycle event handler, failed acceptance, the
		/// invalid-sample restart and failed critical commands. Under the lock it tells the
		/// configurator the data source is gone and unhooks the module's handlers so no late sample
		/// reaches the reset record. It then replaces the record, reports Offline and the
		/// disconnection, clears the place's warnings and stops any running application with
		/// LINK_BROKEN.
		/// </summary>
		private void ClearPlace(IModule module, Place.Places place)
        {
            lock (_lockObject)
            {
                char placeLetter = PanIdSubIdentifierHelper.ToCharacter(place);
                WirelessConnectionLogger.LogMessage($"{_panId}{placeLetter} Qube '{module.MAC:X2}' disconnected", TraceEventType.Information);
                SystemConfigurator.Instance.DataSourceDisconnected(place);
                module.ConnectionLost -= ClearPlace;
                module.GoingToSleep -= ClearPlace;
                module.RssiUpdate -= UpdateRssi;
                module.BatteryChargeUpdate -= module_UpdateBattery;
                module.NewSamplesV2 -= module_NewSamples;
                module.NewEvent -= Module_NewEvent;

                // The record is replaced rather than edited, so caches, converters, offsets and
                // counters all return to their initial values for the next module; IsTier then
                // reads true because the module is null.
                Places[place] = WirelessPlace.Empty;
                

				NotifyUpdateModuleState(place, WirelessPlaceState.Offline);


				ModuleDisconnected(place);

                if (Places[place] != null)
                {
                    // Listeners are told the place is disconnected, with NaN for battery and RSSI.
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentQubeInfo() { Place = place, Connected = false, BatteryPercentage = double.NaN, RssiPercentage = double.NaN, Location = $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(place)}" });
                }

                // The connection, battery, signal, firmware, bath level and DDL warnings for the
                // place are removed, so a replacement module starts without them.
                // UnpairedModuleConnected is not among them; it is cleared when the next module is
                // taken by NewModuleConnected.
                UserWarningManager.Instance.RemoveWarning(UserWarningType.LanceWrnLoss, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.LowBattery, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.LanceWrnWLanRSSI, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareOutdated, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.ModuleDoesNotSupportBathLevel, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.ModuleDoesNotSupportBathLevelEmf, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.ModuleFirmwareDoesNotSupportBathLevelEmf, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.ModuleDoesNotSupportDDL, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.LanceWrnOrangeAgeing, place);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.WirelessFirmwareNotSupported, place);
                #region stop application and error measurement
                try
                {
                    // The application is first told that acquisition stopped and is then aborted
                    // with LINK_BROKEN. The entry is looked up again before the abort, so a
                    // removed or null entry in between skips it.
                    if (_applications.ContainsKey(place) && _applications[place] != null)
                    {
                        // Stop automation if wireless module disconnects
                        _applications[place].DataAcquisitionStopped();

                        if (_applications.ContainsKey(place) && _applications[place] != null)
                        {
                            _applications[place].AbortApplication(ErrorCode.LINK_BROKEN);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Failures here are logged, so the wireless safety update below still runs.
                    MlgLogger.Instance.WriteLogEntryAssync(ex, "Stop application when module goes offline", TraceEventType.Error, PriorityFilter.Wireless);
                }
                #endregion

            }
			
				
			// Runs after this method has released the lock. It re-evaluates pairing for the
			// modules still connected; its handler takes the same lock.
			MlgClientManager.Instance.Execute(new MlgOperationArgumentWirelessSafety() { InstrumentEntity = InstrumentEntity.GetCurrentInstrument() });
		}

        /// <summary>
        /// Sends what a newly accepted module needs before its samples can be converted: the
        /// default ADC setup, power management from the current settings, DDL off for orange
        /// modules, and the stored offsets. ModuleConnected is raised only after all of these. Each
        /// argument goes through HandleArgument, which forwards it because the place already holds
        /// this module.
        /// </summary>
        private void ConfigureModule(IDipModule module)
        {
            var place = (Place.Places)module.RequestedPlace;

            ConfigureDefaultAdc(place);

            var arg = new MlgOperationArgumentPowerManagement();
            arg.Place = place;
            // Each setting is narrowed with an unchecked byte cast, so a value above 255 wraps;
            // for example, 300 becomes 44.
            arg.ActivityThresholdMotionDetection = (byte)SystemConfigurator.Instance.GetCurrentSettings().ActivityThresholdMotionDetection;
            arg.ActivityThresholdNormal = (byte)SystemConfigurator.Instance.GetCurrentSettings().ActivityThresholdNormal;
            arg.ActivityThresholdStandby = (byte)SystemConfigurator.Instance.GetCurrentSettings().ActivityThresholdStandby;
            arg.DisplayBrightnessTimeout = (byte)SystemConfigurator.Instance.GetCurrentSettings().DisplayBrightness; // SetPowerMode
            // Places used for automatic lance get a sleep timeout of 0 instead of the configured
            // one. Find must return an entry for the place; otherwise reading PlaceConfiguration
            // throws, and the acceptance catch block restarts the module and clears the place.
            arg.ModuleSleepTimeout = SystemConfigurator.Instance.GetCurrentPlaceChannelConfig().Find(p=> p.PlaceConfiguration.PlaceEnumValue ==  place).PlaceConfiguration.UseForAutoLance ? (byte)0 : (byte)SystemConfigurator.Instance.GetCurrentSettings().ModuleSleepTimeout; // SetPowerMode
            arg.MotionDetectionSamples = (byte)SystemConfigurator.Instance.GetCurrentSettings().MotionDetectionSamples;
            arg.MotionDetectionTime = (byte)SystemConfigurator.Instance.GetCurrentSettings().MotionDetectionTime;
            arg.ThresholdWidth = (byte)SystemConfigurator.Instance.GetCurrentSettings().ThresholdWidth;
            arg.EnableFakeSleep = SystemConfigurator.Instance.GetCurrentSettings().EnableFakeSleep;
            arg.DisplaySaverTime = (byte)SystemConfigurator.Instance.GetCurrentSettings().DisplaySaverTime;
            arg.KeepAliveTime = (byte)SystemConfigurator.Instance.GetCurrentSettings().KeepAliveTime;
            HandleArgument(arg);


            //Disable DDL on orange modules after init
            if (module is IOrangeModule)
            {
                MlgOperationArgumentDisableDDL ddlDisable = new MlgOperationArgumentDisableDDL();
                ddlDisable.Place = place;
                HandleArgument(ddlDisable);
            }

            // StoreOffset reads the module's offsets. CreateInstrumentSample needs the two
            // resulting entries for every channel conversion.
            StoreOffset(place);

            ModuleConnected(place, module.MAC);
        }

        /// <summary>
        /// Sends a two-channel type K setup on ITS-90, with burnout and cold-junction compensation
        /// taken from the place's parameters and the current temperature mode. The ConfigADC
        /// handler drops the second channel on single-channel modules. The lance check reuses this
        /// to restore the channel settings afterwards.
        /// </summary>
        private void ConfigureDefaultAdc(Place.Places place)
        {
            var setup = new MlgOperationArgumentConfigADC()
            {
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                 {
                     new MlgOperationArgumentConfigADC.AdcConfiguration()
                     {
                         // Both channels use the same parameters and differ only in ChannelId. The
                         // handler indexes its burnout list by ChannelId, so the ids follow list
                         // order from 0.
                         ChannelId = 0,
                         tcType = ThermoCoupleType.K,
                         scale = TemperatureScale.GS_ITS_90,
                         ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.Burnout),
                         adcType = AdcType.ADC_TYPE_Thermocouple_K,
                         TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                         CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                     },
                     new MlgOperationArgumentConfigADC.AdcConfiguration()
                     {
                         ChannelId = 1,
                         tcType = ThermoCoupleType.K,
                         scale = TemperatureScale.GS_ITS_90,
                         ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.Burnout),
                         adcType = AdcType.ADC_TYPE_Thermocouple_K,
                         TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                         CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                     },
                 }
            };
            setup.Place = place;
            HandleArgument(setup);
        }

        /// <summary>
        /// Registers a place slot, without which the connection handlers ignore a module requesting
        /// that place. Adding an existing place leaves its current record, and any module in it,
        /// untouched.
        /// </summary>
        public void AddPlace(Place.Places place)
        {
            if(!Places.ContainsKey(place))
                Places.TryAdd(place, WirelessPlace.Empty);
        }

        private bool _disposed = false;

        /// <summary>
        /// _disposing turns later Dispose calls into no-ops while the first one runs; _disposed
        /// marks completion.
        /// </summary>
        private bool _disposing;

        /// <summary>
        /// Unsubscribes from the driver first, so no new module can be accepted while places are
        /// cleared, then clears every place that still holds a DIP module. Errors are logged, and
        /// the box power-off in finally runs in every case.
        /// </summary>
        public override void Dispose()
        {
            if (_disposed || _disposing)
            {
                return;
            }
            _disposing = true;

            try
            {
                _monitorPanId = false;

                if (_driver != null)
                {
                    _driver.NewBlueModule -= NewModuleConnected;
                    _driver.NewGreyModule -= NewModuleConnected;
                    _driver.NewOrangeModule -= NewModuleConnected;
                    _driver.NewRedModule -= NewModuleConnected;
                    _driver.NewWirelessSteelModule -= NewOutdatedWirelessSteelModuleConnected;
                }

                // Every enum value is tried, but only registered places holding a DIP module are
                // cleared; ClearPlace raises the disconnection events for each of them.
                foreach (Place.Places place in Enum.GetValues(typeof(Place.Places)))
                {
                    if (Places.ContainsKey(place) && Places[place].DipModule != null)
                    {
                        ClearPlace(Places[place].DipModule, place);
                    }
                }
            }
            catch (Exception ex)
            {
                SyncLogger.LogException(ex, "Error while disposing MlgClientWirelessSteel", true);
            }
            finally
            {
                WlSteelDriverManager.SetPowerWirelessBox(new MlgOperationArgumentEnableSerialPower() { Port = _serialPortId, State = false });
            }

            // Also reached after a logged exception, since the catch block does not rethrow.
            _disposed = true;
        }

        /// <summary>
        /// Takes a wireless steel module into an empty registered place only to report it. The
        /// module is hooked solely to ConnectionLost and GoingToSleep, with no sample, RSSI or
        /// battery handlers, and the firmware-outdated warning is always logged. Nothing happens
        /// while the hardware is under external control or when the place is already occupied.
        /// </summary>
        private void NewOutdatedWirelessSteelModuleConnected(IWirelessSteelModule module)
        {
            WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' tries to connect", TraceEventType.Verbose);

            Place.Places place = (Place.Places)module.RequestedPlace;
            if (Places.ContainsKey(place) && !AdsCommandWriter.HardwareInExternalControl)
            {
                lock (_lockObject)
                {
                    if (Places[place].BaseModule == null)
                    {
                        Places[place].WSteelModule = module;

                        try
                        {
                            module.ConnectionLost += ClearPlace;
                            module.GoingToSleep += ClearPlace;
                            
                            module.Accept();

                            NotifyUpdateModuleState((Place.Places)module.RequestedPlace, WirelessPlaceState.Online);


                            WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' accepted", TraceEventType.Verbose);

                            UserWarningManager.Instance.LogWarning(UserWarningType.WirelessFirmwareOutdated, (Place.Places)module.RequestedPlace);

                            NotifyUpdateModuleState((Place.Places)module.RequestedPlace, WirelessPlaceState.Online);

                            // The versions are stored for the place; the TryGet helpers give 0
                            // when the module is not accepted or the query fails.
                            PlaceFirmwareVersions.VersionNumber versionNumber = new PlaceFirmwareVersions.VersionNumber((Place.Places)module.RequestedPlace, Convert.ToUInt16(TryGetFirmwareAppVersion(module)), Convert.ToUInt16(TryGetBootloaderAppVersion(module)));
                            PlaceFirmwareVersions.setVersion((Place.Places)module.RequestedPlace, versionNumber, "Wireless");
                        }
                        catch (Exception ex)
                        {
                            WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' could not be accepted");
                            // With null as its second argument, this call binds to the
                            // ClearPlace(object, EventArgs) overload, because null does not
                            // convert to the place enum; that overload reads the place from the
                            // module itself.
                            ClearPlace(module, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the module may connect to this instrument.
        /// If wireless lock is disabled or no module is stored for the place, any module is permitted;
        /// otherwise the module's MAC must match the stored module identifier of the place.
        /// </summary>        
        private bool IsModulePaired(InstrumentEntity currentInstrument, IModule module, Place.Places place)
        {
            // Only Place1 and Place2 have stored identifiers, so any other place is refused while
            // the lock is on. A null stored identifier lets any module pass, after which the
            // caller stores that module's MAC.
            if (currentInstrument.UseWirelessLock)
            {
                if (place == Place.Places.Place1)
                {
                    return currentInstrument.CurrentModuleIdentifierPlace1 == null || currentInstrument.CurrentModuleIdentifierPlace1 == module.MAC;
                }
                else if (place == Place.Places.Place2)
                {
                    return currentInstrument.CurrentModuleIdentifierPlace2 == null || currentInstrument.CurrentModuleIdentifierPlace2 == module.MAC;
                }
                else
                {
                    return false;
                }
            }
            return true; // wireless pairing is disabled -> permit connection to any module
        }

        /// <summary>
        /// Handles a blue, grey, orange or red module asking for a place. Under the lock, an empty
        /// registered place takes the module, subscribes its lifecycle, RSSI, battery and event
        /// handlers, and accepts it with the sampling interval. Pairing and firmware are then
        /// checked before the module is configured. A different module asking for an occupied place
        /// is rejected, while the same module asking again is ignored. Any exception soft-restarts
        /// the module and clears the place.
        /// </summary>
        private void NewModuleConnected(IColorModule module)
        {
            WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' tries to connect", TraceEventType.Verbose);

            Place.Places place = (Place.Places)module.RequestedPlace;
            if (Places.ContainsKey(place) && !AdsCommandWriter.HardwareInExternalControl)
            {
                // Set inside the lock but acted on after it, so the wireless safety update is not
                // run from inside this method's lock.
                bool updateModuleIdentifier = false;

                lock (_lockObject)
                {
                    if (Places[place].BaseModule == null)
                    {
                        var currentInstrument = SystemConfigurator.Instance.GetCurrentInstrument();
                        // The module is stored before any call that can fail, so the catch block's
                        // ClearPlace finds and resets this place.
                        Places[place].ColorModule = module;

                        // The sample validity settings of both channels go back to their defaults
                        // before the new module's first sample.
                        SampleSettingsManager.ResetSettings(place, 0);
                        SampleSettingsManager.ResetSettings(place, 1);

                        UserWarningManager.Instance.RemoveWarning(UserWarningType.UnpairedModuleConnected, place);
                        try
                        {
                            module.ConnectionLost += ClearPlace;
                            module.GoingToSleep += ClearPlace;
                            module.RssiUpdate += UpdateRssi;
                            module.BatteryChargeUpdate += module_UpdateBattery;
                            module.NewEvent += Module_NewEvent;

                            // The first parameter is the SampleInterval parameter times 10, cast
                            // to a byte: 0.1 gives 1 and 2.5 gives 25. A product above 255 wraps
                            // under the unchecked cast.
                            module.Accept(new ColorModuleParameters((byte)(SystemConfigurator.Instance.GetParameterValue<double>((Place.Places)module.RequestedPlace, ParameterName.SampleInterval) * 10), 5000, 2000));

                            // Only place value 0 is logged as A; every other value is logged as B.
                            string placeIdentifier = module.RequestedPlace == 0 ? "A" : "B";
                            WirelessConnectionLogger.LogMessage($"{_panId}{placeIdentifier} Qube '{module.MAC:X2}' connected", TraceEventType.Information);

                            // The charge reported at acceptance is published at once, so the
                            // battery display does not wait for the first battery event.
                            Places[place].BatteryPercentage = module.BatteryCharge;
                            RaiseBatteryInformationEvent(place, Places[place]);

                            // Read before the pairing check because both the outdated test and the
                            // stored version use it. A failed read gives 0, which counts as
                            // outdated.
                            var versionNumber = TryGetFirmwareAppVersion(module);
                            if (IsModulePaired(currentInstrument, module, place))
                            {
                                // With the lock on, a paired module writes its MAC as the stored
                                // identifier, which also claims a place whose identifier was null.
                                if (currentInstrument.UseWirelessLock)
                                {                                    
                                    InstrumentEntity.UpdateWirelessModuleIdentifier(module.MAC, place);
                                    updateModuleIdentifier = true;
                                }

                                // Grey modules need firmware 411 and all others need 528. An
                                // outdated module stays connected with a warning but never gets
                                // the NewSamplesV2 handler, so it produces no samples here.
                                if ((module is IGreyModule && versionNumber < 411) ||
                                    (!(module is IGreyModule) && versionNumber < 528))
                                {
                                    UserWarningManager.Instance.LogWarning(UserWarningType.WirelessFirmwareOutdated, (Place.Places)module.RequestedPlace);
                                }
                                else
                                {
                                    module.NewSamplesV2 += module_NewSamples;
                                }

                                // The configurator learns of the data source only for paired
                                // modules.
                                DataSourceInfo dataSourceInfo = new DataSourceInfo((Place.Places)module.RequestedPlace, DetermineModuleType(module), GetModuleIdentifier(module));
                                SystemConfigurator.Instance.DataSourceConnected(dataSourceInfo);
                            }
                            else
                            {
                                // An unpaired module is cleared at once; its warning remains until
                                // another module is taken for this place.
                                UserWarningManager.Instance.LogWarning(UserWarningType.UnpairedModuleConnected, place);
                                ClearPlace(module, place);
                            }

                            NotifyUpdateModuleState((Place.Places)module.RequestedPlace, WirelessPlaceState.Online);
                            ConfigureModule(module);

                            WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' accepted", TraceEventType.Verbose);


                            PlaceFirmwareVersions.VersionNumber firmwareVersion = new PlaceFirmwareVersions.VersionNumber((Place.Places)module.RequestedPlace, Convert.ToUInt16(versionNumber), Convert.ToUInt16(TryGetBootloaderAppVersion(module)));
                            // Checked before the version is stored; the check reads only the
                            // version passed in.
                            VerifyQubeBathlevelSupport(module, place, firmwareVersion);
                            PlaceFirmwareVersions.setVersion((Place.Places)module.RequestedPlace, firmwareVersion, "Wireless");
                        }
                        catch (Exception ex)
                        {
							WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' could not be accepted, soft restart executed");

                            // The soft restart is best effort. If it throws, the acceptance
                            // exception is logged again with the restart message, and the place is
                            // still cleared.
                            try
                            {
                                module.SoftRestart();
                            }
                            catch (Exception)
                            {
                                WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' SoftRestart failed");
                            }
                            ClearPlace(module, (Place.Places)module.RequestedPlace);
                        }
                    }
                    else if (Places[place].ColorModule != module)
                    {
                        // Reject goes only to a different module; a repeated announcement from the
                        // stored module changes nothing.
                        module.Reject();
                        WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' rejected", TraceEventType.Verbose);
                    }
                }

                if (updateModuleIdentifier)
                {
					MlgClientManager.Instance.Execute(new MlgOperationArgumentWirelessSafety() { InstrumentEntity = InstrumentEntity.GetCurrentInstrument() });
				}
            }
        }

        /// <summary>
        /// Warnings are given only when bath level automation is enabled. EMF bath-level detection needs an
        /// orange module with firmware 590 or later.
        /// </summary>
        private static void VerifyQubeBathlevelSupport(IColorModule module, Place.Places place, PlaceFirmwareVersions.VersionNumber versionNumber)
        {
            if (!SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEnabled))
            {
                return;
            }

            bool bathLevelDetection = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEnabled);
            bool bathLevelEmfDetection = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEmf_Enabled);

            // Plain bath level detection needs an orange module; any other kind only gets a
            // warning and stays connected.
            if (bathLevelDetection && !(module is IOrangeModule))
            {
                UserWarningManager.Instance.LogWarning(UserWarningType.ModuleDoesNotSupportBathLevel, place);
            }

            if (bathLevelEmfDetection)
            {
                if (module is IOrangeModule)
                {
                    if (versionNumber.FirmwareVersion < 590)
                    {
                        // The warning text carries the required version, 590.
                        UserWarningManager.Instance.LogWarning(UserWarningType.ModuleFirmwareDoesNotSupportBathLevelEmf, place, 590.ToString());
                        return;
                    }
                }
                else
                {
                    UserWarningManager.Instance.LogWarning(UserWarningType.ModuleDoesNotSupportBathLevelEmf, place);
                }
            }
        }

        /// <summary>
        /// Turns module detection events into ExternalEvents for the current instrument. For bath
        /// level, slag and steel detections, it first asks the client manager to set the digital
        /// outputs and blocks on the argument's wait handle until the output timestamp is known.
        /// The event then carries both the translated module time and the time the outputs changed.
        /// WaitOne is called without a timeout, so this handler waits for as long as the output is
        /// not written.
        /// </summary>
        private void Module_NewEvent(object sender, WirelessEventArgs<OccurredEventExtended> e)
        {           
            IColorModule module = sender as IColorModule;
            // module is null when the sender is not an IColorModule; this handler is subscribed
            // only on colour modules, in NewModuleConnected.
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Event of type {0} in module on place {1}", e.Value.Event.OccurredEventType.ToString(), ((Place.Places)module.RequestedPlace).ToString()), CategorySource.Clients, TraceEventType.Information, PriorityFilter.Wireless);

            switch (e.Value.Event.OccurredEventType)
            {
                case EventType.BathLevelDetection:
                    {
                        WirelessLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' BathLevel event received, start setting DIO");
						
                        // The output timestamp on this argument becomes readable only after its
                        // TimestampSetOnDio handle is signalled, which is awaited below.
                        MlgOperationArgumentBathLevelDetected bathlevelDetected = new MlgOperationArgumentBathLevelDetected() { Place = (Place.Places)module.RequestedPlace, Detected = true, Temperature = int.MaxValue, TemperatureMode = SystemConfigurator.Instance.GetCurrentTemperatureMode().Unit.Abbreviation };
                        MlgClientManager.Instance.Execute(bathlevelDetected);

                        // wait until detection timestamp has been written on DDL
                        bathlevelDetected.TimestampSetOnDio.WaitOne();
                        // Timestamp is the module event time translated to local time; SampleTime
                        // keeps the module's own timestamp alongside the output time.
                        ExternalEvent bathlevelEvent = new ExternalEvent() { EventType = ExternalEventType.BathLevel, Timestamp = e.Value.TranslatedLocalTime };                        
                        bathlevelEvent.CustomInformation = new System.Dynamic.ExpandoObject();
                        ((dynamic)bathlevelEvent.CustomInformation).TimeStampDIO = bathlevelDetected.TimestampDataWrittenOnDIO;
                        ((dynamic)bathlevelEvent.CustomInformation).SampleTime = e.Value.Event.TimeStamp;
                        WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' BathLevel found (LocalMachineTime={e.Value.TranslatedLocalTime:HH:mm:ss:fff}|IoSetAtLocalMachineTime={bathlevelDetected.TimestampDataWrittenOnDIO:HH:mm:ss:fff}", TraceEventType.Verbose);
                        _currentInstrument.ExternalEventOccured((Place.Places)module.RequestedPlace, bathlevelEvent);
                        break;
                    }
                case EventType.DDLSlagSensorDetection:
                    {
                        WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' Slag event received, start setting DIO", TraceEventType.Verbose);

                        // A slag detection sets the bath level output and also the yellow lamp
                        // with DIO mode; only the automation argument's handle is awaited.
                        MlgOperationArgumentBathLevelDetected bathlevelDetected = new MlgOperationArgumentBathLevelDetected() { Place = (Place.Places)module.RequestedPlace, Detected = true, Temperature = int.MaxValue, TemperatureMode = SystemConfigurator.Instance.GetCurrentTemperatureMode().Unit.Abbreviation };
                        MlgClientManager.Instance.Execute(bathlevelDetected);
                        MlgOperationArgumentAutomationData automationData = new MlgOperationArgumentAutomationData() { Place = (Place.Places)module.RequestedPlace, Green = OnOffState.Off, Yellow = OnOffState.On, Blue = OnOffState.Off, Horn = OnOffState.Off, Red = OnOffState.Off, Mode = AutomationDataMode.None.SetDio(true), BlueLampOnAcOutActive = false };
                        MlgClientManager.Instance.Execute(automationData);

                        // wait until detection timestamp has been written on DDL
                        automationData.TimestampSetOnDio.WaitOne();
                        ExternalEvent removalEvent = new ExternalEvent() { EventType = ExternalEventType.DDL_Slag, Timestamp = e.Value.TranslatedLocalTime };
                        removalEvent.CustomInformation = new System.Dynamic.ExpandoObject();
                        ((dynamic)removalEvent.CustomInformation).TimeStampDIO = automationData.TimestampDataWrittenOnDIO;
                        WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' Slag found (LocalMachineTime={e.Value.TranslatedLocalTime:HH:mm:ss:fff}|IoSetAtLocalMachineTime={bathlevelDetected.TimestampDataWrittenOnDIO:HH:mm:ss:fff}", TraceEventType.Verbose);
                        _currentInstrument.ExternalEventOccured((Place.Places)module.RequestedPlace, removalEvent);
                        break;
                    }
                case EventType.DDLSteelSensorDetection:
                    {

                        WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' Steel event received, start setting DIO", TraceEventType.Verbose);

                        // - reset all outputs to avoid wrong signals 
                        // - e.g. when there is a high-low changing between signal for Rejected sample and End of Application Sequence for Approved sample
                        MlgOperationArgumentAutomationData automationData = new MlgOperationArgumentAutomationData() { Place = (Place.Places)module.RequestedPlace, Green = OnOffState.Off, Yellow = OnOffState.Off, Blue = OnOffState.Off, Horn = OnOffState.Off, Red = OnOffState.On, Mode = AutomationDataMode.None.SetDio(true), BlueLampOnAcOutActive = false };
                        // Only red is on, with DIO mode; the wait below uses this argument's
                        // timestamp.
                        MlgClientManager.Instance.Execute(automationData);

                        // wait until detection timestamp has been written on DDL
                        automationData.TimestampSetOnDio.WaitOne();
                        ExternalEvent steelEvent = new ExternalEvent() { EventType = ExternalEventType.DDL_Steel, Timestamp = e.Value.TranslatedLocalTime };
                        steelEvent.CustomInformation = new System.Dynamic.ExpandoObject();
                        ((dynamic)steelEvent.CustomInformation).TimeStampDIO = automationData.TimestampDataWrittenOnDIO;
                        WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' Steel found (LocalMachineTime={e.Value.TranslatedLocalTime:HH:mm:ss:fff}|IoSetAtLocalMachineTime={automationData.TimestampDataWrittenOnDIO:HH:mm:ss:fff}", TraceEventType.Verbose);
                        _currentInstrument.ExternalEventOccured((Place.Places)module.RequestedPlace, steelEvent);
                        break;
                    }
                case EventType.BathLevelPostCalculationDetection:
                    {
                        WirelessLogger.LogMessage("BathlevelPostCalculation event received on Sensorlab side");                        
                        // No outputs are set for the post-calculation result; the event only
                        // forwards the translated time, and only when one was found.
                        ExternalEvent bathlevelPostCalcEvent = new ExternalEvent() { EventType = ExternalEventType.BathLevelEmfPostCalc, Timestamp = e.Value.TranslatedLocalTime };
                        bathlevelPostCalcEvent.CustomInformation = new System.Dynamic.ExpandoObject();
                        ((dynamic)bathlevelPostCalcEvent.CustomInformation).SampleTime = e.Value.Event.TimeStamp;

                        if (bathlevelPostCalcEvent.Timestamp == DateTime.MinValue)
                        {
                            // no timestamp found within search time => nothing to report
                            WirelessLogger.LogMessage("BathlevelPostCalculation NOT found within search time");
                            return;
                        }

                        WirelessLogger.LogMessage($"BathlevelPostCalculation found on local machine time {e.Value.TranslatedLocalTime:HH:mm:ss:fff}");
                        _currentInstrument.ExternalEventOccured((Place.Places)module.RequestedPlace, bathlevelPostCalcEvent);
                        break;
                    }
                // Other event types are only logged at the top of the handler.
                default:
                    break;
            }

        }

        /// <summary>
        /// Sample handler, subscribed only for paired modules with current firmware. Each batch
        /// holds one main sample plus its high-frequency samples, all converted with the same place
        /// state. Validity is checked before data acquisition is told. The UI update, the stored
        /// previous sample and the keep-alive follow only if the place is still occupied after that
        /// check.
        /// </summary>
        private void module_NewSamples(object sender, WirelessEventArgs<Samples> e)
        {
            IDipModule module = sender as IDipModule;
            if (module == null)
            {
                return;
            }
            Place.Places place = (Place.Places)module.RequestedPlace;

            var highFrequencySamples = e.Value.SamplesHighFrequency;

            Sample sample = e.Value.Sample;
            // The main sample and each high-frequency sample go through CreateInstrumentSample, so
            // each one also writes a verbose log line per channel.
            var iSample = CreateInstrumentSample(sample, place, module);
            iSample.Samples = highFrequencySamples.Select(s => CreateInstrumentSample(s, place, module)).ToArray();
            MonitorSampleState(place, iSample);

            // Inform data acquisition process
            NewSampleReceived?.Invoke(place, iSample);

            // The place may have been cleared by MonitorSampleState above.
            if (Places[place].DipModule == null)
            {
                return;
            }

            // Inform Main UI
            NotifyUi(place, Places[place], sample);

            // The previous sample is kept in the record, so ClearPlace drops it along with the
            // rest.
            Places[place].PreviousSample = sample;

            VerifyToPing(place);
        }

        /// <summary>
        /// Converts one raw sample into per-channel values using the place's ResistanceCalculators,
        /// TempConverters and Offsets at index cc, then pads the result to two values. Raw voltage
        /// is divided by 1e8, so a raw 250000000 gives 2.5. Current divides that voltage by 110 for
        /// grey modules and by 56 otherwise, times 1000, so 2.5 gives about 22.7 or 44.6.
        /// </summary>
        private InstrumentSample CreateInstrumentSample(Sample sample, Place.Places place, IDipModule module)
        {
            InstrumentSample instSample = new InstrumentSample { Timestamp = sample.Timestamp };
            TemperatureMode mode = SystemConfigurator.Instance.GetCurrentTemperatureMode();

            int cc = 0;
            foreach (var channel in sample.Channels)
            {
                // Resistance is int.MaxValue when the scaled voltage exceeds the burnout voltage
                // in magnitude; otherwise it comes from the calculator, capped at int.MaxValue.
                // The calculator is read outside the try below, so a missing entry for the channel
                // throws out of this method.
                InstrumentSampleValue instSampleValue = new InstrumentSampleValue
                {
                    TemperatureMode = mode,
                    Resistance = Math.Min(int.MaxValue, Math.Abs(channel.Voltage / Math.Pow(10, 8)) > Math.Abs(Places[place].ResistanceCalculators[cc].BurnoutVoltage) ? int.MaxValue : Places[place].ResistanceCalculators[cc].CalculateResistance(channel.Voltage / Math.Pow(10, 8))),
                    Voltage = channel.Voltage / Math.Pow(10, 8),
                    Current = (channel.Voltage / Math.Pow(10, 8)) / (module is IGreyModule ? 110 : 56) * 1000,
                    Settings = channel.Settings,
                    IsValid = SampleSettingsManager.IsSampleValid(place, cc, channel.Settings),
                };

                // Logged before the temperature is set, so T shows whatever the value held before
                // conversion.
                MlgLogger.Instance.WriteLogEntryAssync(string.Format("TS={0}|IsValid={1}|V={2}|T={3}|CJ={4}", instSample.Timestamp, instSampleValue.IsValid, instSampleValue.Voltage, instSampleValue.Temperature, sample.CjTemp), CategorySource.DataAcquisition, TraceEventType.Verbose, PriorityFilter.All);

                instSample.Values.Add(instSampleValue);

                // A cold-junction reading within 0.01 of -327.68 marks the value as
                // TemperatureNoCJC, which the branches below keep.
                if (Math.Abs(sample.CjTemp - (-327.68)) < 0.01)
                {
                    instSampleValue.Temperature = DataAquisitionConstants.TemperatureNoCJC;
                }
                try
                {
                    // Offsets is read through dynamic, so a missing entry or property surfaces as
                    // an exception caught below, giving an int.MaxValue temperature.
                    dynamic offset = Places[place].Offsets[cc];
                    // Conversion applies only with cold-junction data, an enabled converter and a
                    // valid channel. A converted magnitude above 1000000 becomes int.MinValue for
                    // negative burnout and int.MaxValue otherwise; any other result gets the
                    // temperature offset added.
                    if (instSampleValue.Temperature != DataAquisitionConstants.TemperatureNoCJC && Places[place].TempConverters[cc].Item1 == true && instSampleValue.IsValid)
                    {
                        // The converter receives the raw voltage divided by 100, a different scale
                        // from the Voltage field's division by 1e8.
                        instSampleValue.Temperature = Places[place].TempConverters[cc].Item2.ConvertToTemp(channel.Voltage / 100, Convert.ToDouble(sample.CjTemp));
                        if (Math.Abs(instSampleValue.Temperature) > 1000000)
                        {
                            instSampleValue.Temperature = Places[place].TempConverters[cc].Item3 == Burnout.BO_Enabled_Negative ? int.MinValue : int.MaxValue;
                        }
                        else
                        {
                            instSampleValue.Temperature += (double)offset.TempOffset;
                        }
                    }
                    else
                    {
                        // Without conversion, the temperature keeps its value. A magnitude above
                        // 1000000 is still mapped to the burnout extreme unless it is the no-CJC
                        // marker, and the voltage offset is applied to the voltage instead.
                        if (Math.Abs(instSampleValue.Temperature) > 1000000)
                        {
                            if (instSampleValue.Temperature != DataAquisitionConstants.TemperatureNoCJC)
                            {
                                instSampleValue.Temperature = Places[place].TempConverters[cc].Item3 == Burnout.BO_Enabled_Negative ? int.MinValue : int.MaxValue;
                            }
                        }
                        instSampleValue.Voltage += (double)offset.VoltOffset;
                    }
                }
                catch
                {
                    // Any failure in this block, including a binder error from the dynamic offset,
                    // sets the temperature to int.MaxValue; the other fields keep their values.
                    instSampleValue.Temperature = int.MaxValue;
                }

                cc++;
            }
            // A single-channel sample gets a second placeholder value, so consumers always see at
            // least two values. The placeholder counts as valid, with a NaN temperature and
            // int.MaxValue electrical readings.
            while (instSample.Values.Count() < 2)
            {
                // Add dummy samples for missing channels
                instSample.Values.Add(new InstrumentSampleValue
                {
                    Current = int.MaxValue,
                    IsValid = true,
                    Resistance = int.MaxValue,
                    Temperature = double.NaN,
                    Voltage = int.MaxValue
                });
            }
            return instSample;
        }

        /// <summary>
        /// Counts consecutive batches whose main sample has any invalid value; the high-frequency
        /// samples in Samples are not inspected. On the 30th such batch the module is restarted,
        /// its place cleared and probe removal reported. A null sample counts as invalid even while
        /// the test is suppressed.
        /// </summary>
        private void MonitorSampleState(Place.Places place, InstrumentSample instSample)
        {
			// The client monitors the sample state to take appropriate error action:
			// if the samples stay invalid (out of range) for 3 seconds,
			// the module is soft restarted.
			int outOfRangeThreshold = 30;


			if (instSample == null || (instSample.Values.Any(s => !s.IsValid) && !Places[place].DoNotPerformValidSampleTest))
            {
                Places[place].ValidFalseSampleCounter++;                    
                if (Places[place].ValidFalseSampleCounter >= outOfRangeThreshold && Places[place].DipModule != null)
                {
                    IDipModule module = Places[place].DipModule;
                    WirelessConnectionLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' More than 3 seconds of invalid samples received, module will be restarted.", TraceEventType.Information);
                    // SoftRestart and ClearPlace both read the module from the record that
                    // ClearPlace replaces, so the restart has to come first.
                    Places[place].ValidFalseSampleCounter = 0;                        
                    Places[place].DipModule.SoftRestart();
                    ClearPlace(Places[place].DipModule, place);                        
                    _currentInstrument.ProbeRemovalByExternalApplication(place);
                }
            }
            else
            {
                Places[place].ValidFalseSampleCounter = 0;
            }
        }

        /// <summary>
        /// Handler for ConnectionLost and GoingToSleep, also reached through ClearPlace(module,
        /// null). The place comes from the sender's RequestedPlace. A sender that is neither a DIP
        /// nor a wireless steel module is only logged. The DIP test comes first, so a module
        /// implementing both interfaces takes that branch.
        /// </summary>
        private void ClearPlace(object sender, EventArgs e)
        {
			WirelessConnectionLogger.LogMessage("Module lost event received", TraceEventType.Verbose);

			lock (_lockObject)
            {
                var dipModule = sender as IDipModule;
                if (dipModule != null)
                {
                    Place.Places place = (Place.Places)dipModule.RequestedPlace;

					ClearPlace(dipModule, place);

                    NotifyUpdateModuleState((Place.Places)dipModule.RequestedPlace, WirelessPlaceState.Offline);

                    
                    return;
                }

                var wsteelModule = sender as IWirelessSteelModule;
                if (wsteelModule != null)
                {
                    Place.Places place = (Place.Places)wsteelModule.RequestedPlace;

                    ClearPlace(wsteelModule, place);
                    NotifyUpdateModuleState(place, WirelessPlaceState.Offline);
                }
            }
        }       

        /// <summary>
        /// Maps the driver's RSSI reading to a percentage and publishes the average of every 11
        /// readings.
        /// </summary>
        private void UpdateRssi(object sender, WirelessEventArgs<double> e)
        {
            var module = sender as IDipModule;
            if (module != null)
            {
                // Readings above 80 give 100, and others give (v − 40) / 40 × 100: 60 gives 50, 70
                // gives 75, exactly 80 gives 100 by the formula, and a reading below 40 gives a
                // negative value.
                Place.Places place = (Place.Places)module.RequestedPlace;
                
                //
                // RSSI values from driver are between 40 and 80
                // Convert to percentage values
                //

                var strengthAsPercentage = e.Value > 80 ? 100 : (e.Value - 40) / 40 * 100;

                // The first reading after a reset is published at once, so the display need not
                // wait for a full batch; it is still added to that batch's total.
                if(double.IsNaN(Places[place].RssiCache) && Places[place].RssiAverageCounter == 0)
                {
                    Places[place].RssiCache = strengthAsPercentage;
                    NotifyUpdateRssi(place, strengthAsPercentage);
                }

                Places[place].RssAverageTotal += strengthAsPercentage;
                Places[place].RssiAverageCounter++;

                // The average is taken on the 11th reading, when the counter has gone from 0 to
                // 11, and the batch then restarts from zero. The logged value is the raw reading,
                // not the average.
                if (Places[place].RssiAverageCounter > 10)
                {
					var avg = Places[place].RssAverageTotal / Places[place].RssiAverageCounter;

					Places[place].RssiCache = avg;                    
                    Places[place].RssAverageTotal = 0;
                    Places[place].RssiAverageCounter = 0;
                    NotifyUpdateRssi(place, Places[place].RssiCache);

                    
                    MlgLogger.Instance.WriteLogEntryAssync(string.Format("{2}: Module ({0:X}) -> RSSI {1}", module.MAC, (int)e.Value, place.ToString()), CategorySource.Wireless, TraceEventType.Information, PriorityFilter.Wireless);
                }
            }
        }

        /// <summary>
        /// The ushort from the event is stored as the percentage and published together with the
        /// last known voltage.
        /// </summary>
        private void module_UpdateBattery(object sender, WirelessEventArgs<ushort> e)
        {
            IDipModule module = sender as IDipModule;
            if (module != null)
            {
                Place.Places place = (Place.Places)module.RequestedPlace;

                WirelessPlace wirelessPlace = Places[place];
                wirelessPlace.BatteryPercentage = e.Value;

                RaiseBatteryInformationEvent(place, wirelessPlace);

                MlgLogger.Instance.WriteLogEntryAssync(string.Format("Module ({0:X}) on {1} battery update: {2}%", module.MAC, place, e.Value), CategorySource.Clients, TraceEventType.Information, PriorityFilter.Wireless);
            }
        }


        /// <summary>
        /// Runs the base setup first, routes every operation to
        /// HandleArgument(MlgOperationArgumentBase), and registers the argument types this client
        /// wants delivered.
        /// </summary>
        protected override void FillDelegate()
        {
            base.FillDelegate();

            MlgClientOperationsAll += HandleArgument;

            RegisterInterest(typeof(MlgOperationArgumentPing));
            RegisterInterest(typeof(MlgOperationArgumentBatteryStatusRequested));
            RegisterInterest(typeof(MlgOperationArgumentGetOffsetAdjust));
            RegisterInterest(typeof(MlgOperationArgumentSetOffsetAdjust));
            RegisterInterest(typeof(MlgOperationArgumentCjcTemp));
            RegisterInterest(typeof(MlgOperationArgumentRSSIRequested));
            RegisterInterest(typeof(MlgOperationArgumentMeasurement));
            RegisterInterest(typeof(MlgOperationArgumentPowerManagement));
            RegisterInterest(typeof(MlgOperationArgumentAutomationData));
            RegisterInterest(typeof(MlgOperationArgumentConfigADC));
            RegisterInterest(typeof(MlgOperationArgumentEnableDDL));
            RegisterInterest(typeof(MlgOperationArgumentDisableDDL));
            RegisterInterest(typeof(MlgOperationArgumentWirelessLanceCheck));
            RegisterInterest(typeof(MlgOperationArgumentWirelessFirmwareUpdate));
            RegisterInterest(typeof(MlgOperationArgumentGetWirelessModules));
            RegisterInterest(typeof(MlgOperationArgumentWirelessSafety));
            RegisterInterest(typeof(MlgOperationArgumentProbeDetected));
            RegisterInterest(typeof(MlgOperationArgumentPlaceConfigChanged));
            RegisterInterest(typeof(MlgOperationArgumentStartBathLevelEmfDetectionWireless));
            RegisterInterest(typeof(MlgOperationArgumentStopBathLevelEmfDetection));
            RegisterInterest(typeof(MlgOperationArgumentRequestBathLevelEmfWirelessCorrectedTimestamp));


        }

        /// <summary>
        /// Single entry point for all operations. Place-bound arguments other than the two error
        /// kinds are forwarded only when the place is registered and holds a module; otherwise they
        /// are dropped without notice. The dynamic call picks the most specific private overload at
        /// run time from the argument's actual type. WirelessSafety goes to its own overload
        /// whatever the place state.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentBase arg)
        {
            if (arg != null)
            {
                if (arg is MlgOperationArgumentPlaceBase && !(arg is MlgOperationArgumentApplicationError) && !(arg is MlgOperationArgumentError))
                {
                    var parg = arg as MlgOperationArgumentPlaceBase;
                    if (Places.ContainsKey(parg.Place) && Places[parg.Place].BaseModule != null)
                    {
                        // Without a typed overload, the dynamic call would bind back to this base
                        // overload and recurse, so a RuntimeBinderException naming the type is
                        // thrown instead.
                        if (!HasTypedOverload(parg.GetType()))
                        {
                            throw new RuntimeBinderException($"No HandleArgument overload for {parg.GetType().Name}");
                        }
                        HandleArgument((dynamic)parg);
                    }
                }
                else if (arg is MlgOperationArgumentWirelessSafety)
                {
                    HandleArgument((MlgOperationArgumentWirelessSafety)arg);
                }
            }
        }       

        // The argument types of the typed HandleArgument overloads, read once.
        private static readonly Type[] TypedArgumentTypes = typeof(MlgClientWirelessSteel).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
            .Where(m => m.Name == nameof(HandleArgument) && m.GetParameters().Length == 1)
            .Select(m => m.GetParameters()[0].ParameterType)
            .Where(parameterType => parameterType != typeof(MlgOperationArgumentBase))
            .ToArray();

        /// <summary>
        /// Looks the type up in TypedArgumentTypes, built once by reflection from the one-parameter
        /// HandleArgument overloads other than the base one. IsAssignableFrom also accepts
        /// subclasses of a handled type, which dynamic binding would accept too.
        /// </summary>
        private bool HasTypedOverload(Type argType)
        {
            return TypedArgumentTypes.Any(parameterType => parameterType.IsAssignableFrom(argType));
        }

        /// <summary>
        /// When the lock is in use, every connected module that passes IsModulePaired has its MAC
        /// stored for its place, so a place whose stored identifier was null becomes bound to the
        /// module connected now. Without the lock, or without an instrument, nothing happens.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentWirelessSafety arg)
        {
            if (arg != null && arg.InstrumentEntity != null)
            {
                if (arg.InstrumentEntity.UseWirelessLock) // Make sure the correct modules are connected if wireless lock is used
                {
                    lock (_lockObject)
                    {
                        var currentInstrument = arg.InstrumentEntity;
                        foreach (var place in Places)
                        {
                            var module = place.Value.BaseModule;
                            if (module != null && IsModulePaired(currentInstrument, module, place.Key))
                            {
                                InstrumentEntity.UpdateWirelessModuleIdentifier(module.MAC, place.Key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills ConnectedModule only for the requested place when it holds a module, and leaves it
        /// null otherwise. The location letter is A for Place1 and B for any other place. Tier
        /// modules report required 528 and latest 590, while grey ones report 411 for both,
        /// matching the acceptance firmware test.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentGetWirelessModules arg)
        {
            if (arg != null)
            {
                WirelessModule connectedModule = null;
                foreach (var module in Places)
                {
                    if (module.Value.BaseModule != null)
                    {
                        if (module.Key == arg.Place)
                        {
                            DataSourceType moduleType = DetermineModuleType(module.Value.BaseModule);
                            connectedModule = new WirelessModule() { FirmwareVersion = TryGetFirmwareAppVersion(module.Value.BaseModule), BootLoaderVersion = TryGetBootloaderAppVersion(module.Value.BaseModule), ID = (int)module.Key, Location = module.Key == Place.Places.Place1 ? "A" : "B", ModuleType = moduleType, ModuleID = string.Format("{0:X}", module.Value.BaseModule.MAC) + " (" + moduleType.ToString() + ")", RequiredFirmwareVersion = module.Value.IsTier ? 528 : 411, LatestFirmwareVersion = module.Value.IsTier ? 590 : 411 };
                        }
                    }
                }
                arg.ConnectedModule = connectedModule;
            }
        }

        /// <summary>
        /// Unknown is treated as a red module, and any product id not listed maps to wireless
        /// steel.
        /// </summary>
        private static DataSourceType DetermineModuleType(IModule module)
        {
            switch (module.ProductId)
            {
                case ProductIdentifier.BlueModule:
                    return DataSourceType.QubeT;
                case ProductIdentifier.RedModule:
                case ProductIdentifier.Unknown:
                    return DataSourceType.RedModule;
                case ProductIdentifier.GreyModule:
                    return DataSourceType.GreyModule;
                case ProductIdentifier.OrangeModule:
                    return DataSourceType.QubeO;
                case ProductIdentifier.SuperheatLt:
                    return DataSourceType.AmbientQube;
                default:
                    return DataSourceType.WirelessSteel;
            }
        }

        /// <summary>
        /// Hexadecimal MAC without padding, the same form used as the ModuleID prefix in
        /// GetWirelessModules.
        /// </summary>
        private static string GetModuleIdentifier(IModule module)
        {
            return string.Format("{0:X}", module.MAC);
        }

        /// <summary>
        /// Flashes a firmware file from the Firmware folder under the executing assembly's
        /// directory: grey modules get the minimum required image and tier modules the latest one.
        /// State reports success, and any exception gives false. A missing place or module leaves
        /// State unset.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentWirelessFirmwareUpdate arg)
        {
            if (arg != null)
            {
                if (Places.ContainsKey(arg.Place))
                {
                    var module = Places[arg.Place].BaseModule;
                    if (module != null)
                    {
                        string path = string.Empty;
                        if (!Places[arg.Place].IsTier)
                        {
                            path = @"\Firmware\Wireless\Gray\MinimumRequiredVersion.efw";
                        }
                        else
                        {
                            path = @"\Firmware\Wireless\Tier\LatestVersion.efw";
                        }

                        try
                        {
                            module.ProgramFirmware(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).ToString() + path);
                            arg.State = true;
                        }
                        catch (Exception)
                        {
                            arg.State = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only tier colour modules are supported. During the check the invalid-sample restart is
        /// suppressed. Afterwards, on success or failure, the default ADC setup is sent again and
        /// the suppression is lifted. A failure is logged and the method returns without a status;
        /// an unsupported module gets UnsuportedModule set and an exception.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentWirelessLanceCheck arg)
        {
            if (arg != null && Places.ContainsKey(arg.Place))
            {
                var module = Places[arg.Place].ColorModule;
                if (module != null && Places[arg.Place].IsTier)
                {
                    try
                    {
                        Places[arg.Place].DoNotPerformValidSampleTest = true;
                        // The check is given a 30 second limit.
                        var result = module.PerformLanceCheck(arg.PrimaryChannelNumber, TimeSpan.FromSeconds(30));
                        arg.Status = result.Status;
                        arg.Result = result.Resistance;
                        return;
                    }
                    catch (Exception ex)
                    {
                        WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' PerformLanceCheck FAILED");
                        return;
                    }
                    finally
                    {
                        // Runs even after the return statements above, because finally executes on
                        // return.
                        ConfigureDefaultAdc(arg.Place);
                        Places[arg.Place].DoNotPerformValidSampleTest = false;
                    }
                }
                arg.UnsuportedModule = true;
                throw new Exception("Advanced lance check is not supported for this module.");
            }
        }

        /// <summary>
        /// Passes the last known cold-junction temperature, in the current display unit, to the
        /// place's application, with -1 for the other three values. _applications must hold an
        /// entry for the place.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentCjcTemp arg)
        {
            if (arg != null && Places.ContainsKey(arg.Place))
            {
                _applications[arg.Place].ModuleAndCjcTempReceived(Places[arg.Place].LastKnownCj, -1, -1, -1);
            }
        }
		
        /// <summary>
        /// Manual ping. A failure is only logged, and the "sent" message is logged in either case.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentPing arg)
        {
            try
            {
                Places[arg.Place].DipModule.Ping();
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Ping module", TraceEventType.Error, PriorityFilter.Wireless);
            }

            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Ping send to module on place {0}", arg.Place), CategorySource.Clients, TraceEventType.Information, PriorityFilter.All);
        }

        /// <summary>
        /// Orange modules only. The threshold parameter is multiplied by 5,600,000 and the minimum
        /// time by 100,000,000, both truncated to int: a threshold of 0.5 gives 2800000 and a time
        /// of 0.2 gives 20000000. The stored DDLEnabled settings of both channels then follow the
        /// module. A failure restarts the module, clears the place, reports probe removal and
        /// rethrows; a non-orange module gets a warning and an exception.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentEnableDDL arg)
        {
            if (Places.ContainsKey(arg.Place))
            {
                var module = Places[arg.Place].ColorModule as IOrangeModule;
                if (module != null)
                {
                    try
                    {
                        module.SetDLL(true, (int)(SystemConfigurator.Instance.GetParameterValue<double>(arg.Place, ParameterName.DLLThreshold) * 1e3 * 56e2), (int)(SystemConfigurator.Instance.GetParameterValue<double>(arg.Place, ParameterName.DLLMinTime) * (1e6 * 100)));

                        // Reset settings to default values(set by DDL/DDL+Timeout)                        
                        SampleSettingsManager.StoreNewSettings(arg.Place, 0, new KeyValuePair<SettingVariableName, object>(SettingVariableName.DDLEnabled, (byte)1));
                        // Channel 1's setting is stored even on a single-channel module, keeping
                        // both channel slots consistent.
                        SampleSettingsManager.StoreNewSettings(arg.Place, 1, new KeyValuePair<SettingVariableName, object>(SettingVariableName.DDLEnabled, (byte)1));
                        Places[arg.Place].InvalidSampleCounter = 0;
                    }
                    catch (Exception ex)
                    {
                        WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' {"SetDLL"} is a workflow critical command. SoftRreset the module");
                        Places[arg.Place].ColorModule.SoftRestart();
                        ClearPlace(Places[arg.Place].ColorModule, arg.Place);                        
                        _currentInstrument.ProbeRemovalByExternalApplication(arg.Place);
                        throw ex;
                    }                    
                }
                else
                {
                    UserWarningManager.Instance.LogWarning(UserWarningType.ModuleDoesNotSupportDDL, arg.Place);
                    throw new Exception("DDL is only supported on the orangemodule");
                }
            }
        }

        /// <summary>
        /// Mirrors the enable handler with zero threshold and time. ConfigureModule calls it for
        /// every orange module, so each one starts with DDL off.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentDisableDDL arg)
        {
            if (Places.ContainsKey(arg.Place))
            {
                var module = Places[arg.Place].ColorModule as IOrangeModule;
                if (module != null)
                {
                    try
                    {
                        module.SetDLL(false, 0, 0);

                        SampleSettingsManager.StoreNewSettings(arg.Place, 0, new KeyValuePair<SettingVariableName, object>(SettingVariableName.DDLEnabled, (byte)0));
                        SampleSettingsManager.StoreNewSettings(arg.Place, 1, new KeyValuePair<SettingVariableName, object>(SettingVariableName.DDLEnabled, (byte)0));
                        Places[arg.Place].InvalidSampleCounter = 0;
                    }
                    catch (Exception ex)
                    {
                        WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace)} Qube '{module.MAC:X2}' {"SetDLL"} is a workflow critical command. SoftRreset the module");
                        Places[arg.Place].ColorModule.SoftRestart();
                        ClearPlace(Places[arg.Place].ColorModule, arg.Place);                        
                        _currentInstrument.ProbeRemovalByExternalApplication(arg.Place);
                        throw ex;
                    }
                }
                else
                {
                    UserWarningManager.Instance.LogWarning(UserWarningType.ModuleDoesNotSupportDDL, arg.Place);
                    throw new Exception("DDL is only supported on the orangemodule");
                }

            }
        }


        /// <summary>
        /// Refreshes the voltage and, if still unknown, the charge, then publishes them. An error
        /// is logged, and then no battery message is sent.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentBatteryStatusRequested arg)
        {
            try
            {

                UpdateBatteryInformation(arg.Place, Places[arg.Place]);
            }
            catch (Exception ex)
            {
                WirelessConnectionLogger.LogException(ex, "Error while retrieving battery status");
            }
        }

        /// <summary>
        /// Reads offsets from the module and answers with a separate OffsetAdjustReceived
        /// operation. Temperature offsets go out multiplied by 1000 and truncated, so 1.2345
        /// becomes 1234.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentGetOffsetAdjust arg)
        {
            MlgOperationArgumentOffsetAdjustReceived offsetToReturn = new MlgOperationArgumentOffsetAdjustReceived() { ClientRequestor = arg.ClientRequester, Place = arg.Place, ReturnedOffsets = new List<MlgOperationArgumentOffsetAdjustReceived.Offset>() };
            var requestedChannels = arg.RequestedChannels.Select(value => (byte)value).ToArray();

            // new byte[1] is a one-element array holding channel 0.
            if (Places[arg.Place].DipModule is IBlueModule) // Hack: Request only for first channel if module is single channel
                requestedChannels = new byte[1];

            var offsets = Places[arg.Place].DipModule.GetOffSetAdjust(requestedChannels);
            foreach (var offset in offsets)
            {
                offsetToReturn.ReturnedOffsets.Add(new MlgOperationArgumentOffsetAdjustReceived.Offset() { ChannelNumber = offset.ChannelNumber, VoltageOffset = offset.VoltageOffset, TempOffset = (int)(offset.TemperatureOffset * 1000) });
            }
            MlgClientManager.Instance.Execute(offsetToReturn);
        }

        /// <summary>
        /// Writes the offsets to the module, with temperature offsets divided by 1000. It then
        /// reloads them with StoreOffset, so sample conversion uses what the module now returns.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentSetOffsetAdjust arg)
        {
            List<Offset> offsetList = new List<Offset>();
            foreach (MlgOperationArgumentSetOffsetAdjust.Offset offset in arg.OffsetsToWrite)
            {
                offsetList.Add(new Offset((byte)offset.ChannelNumber, offset.VoltageOffset, (float)(offset.TempOffset / 1000)));
            }
            Places[arg.Place].DipModule.SetOffSetAdjust(offsetList);
            StoreOffset(arg.Place);
        }

        /// <summary>
        /// Republishes the cached percentage; nothing is sent until a first reading has arrived.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentRSSIRequested arg)
        {
            double rssi = Places[arg.Place].RssiCache;

            if (!double.IsNaN(rssi))
            {
                MlgLogger.Instance.WriteLogEntryAssync(string.Format("Module at place {0} RSSI:{1}%", arg.Place, rssi), CategorySource.Clients, TraceEventType.Information, PriorityFilter.All);
                NotifyUpdateRssi(arg.Place, Places[arg.Place].RssiCache);
            }
        }



        /// <summary>
        /// Maps measurement states to module statuses. Ready and started are sent on the calling
        /// thread. For waiting-probe-removal, aborted and then finished go out on a thread-pool
        /// thread, except when the measurement ended with LINK_BROKEN, the code ClearPlace uses
        /// when aborting applications. Exceptions on the calling thread are only logged.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentMeasurement arg)
        {
            try
            {
                switch (arg.State)
                {
                    case MeasurementState.ReadyToMeasure:
                        Places[arg.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Ready);
                        break;
                    case MeasurementState.StartMeasuring:
						Places[arg.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Started);
                        break;
                    case MeasurementState.WaitingProbeRemoval:
                        if (arg.MeasurementFinallyErrorCode != ErrorCode.LINK_BROKEN)
                        {
                            // The argument is passed as the work-item state, and the place is
                            // looked up again on the pool thread; if the place was cleared by
                            // then, the inner catch logs the failure.
                            ThreadPool.QueueUserWorkItem(state =>
                            {
                                var argState = (MlgOperationArgumentMeasurement)state;

                                try
                                {
                                    Places[argState.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Aborted);
                                    Places[argState.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Finished);
                                }
                                catch (Exception ex)
                                {
                                    MlgLogger.Instance.WriteLogEntryAssync(ex, "Failure setting status on WaitingProbeRemoval", TraceEventType.Error, PriorityFilter.All);
                                }
                            }, arg);
                        }                        
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                WirelessConnectionLogger.LogException(ex, "Error while handling MlgOperationArgumentMeasurement ");
            }
        }

        /// <summary>
        /// The module receives the sleep timeout, motion detection, threshold width and the
        /// activity thresholds, the last in the order motion detection, standby, normal.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentPowerManagement arg)
        {
            // The motion detection setting takes the sample count and the detection time.
            Places[arg.Place].DipModule.SetPowerManagement(new PowerSetting(arg.ModuleSleepTimeout,
                                                                            new PowerSetting.MotionDetectionSetting(arg.MotionDetectionSamples, arg.MotionDetectionTime),
                                                                            arg.ThresholdWidth,
                                                                            new PowerSetting.ActivityThresholdSetting(arg.ActivityThresholdMotionDetection,
                                                                                                                        arg.ActivityThresholdStandby,
                                                                                                                        arg.ActivityThresholdNormal)));
        }

        /// <summary>
        /// Translates lamp states into module statuses. When green, yellow and red are all off, the
        /// status is Finished. Otherwise green sends Ready, yellow sends Started and red sends
        /// Aborted, in that order, so two lamps on send two statuses. Blue and horn play no part
        /// here.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentAutomationData arg)
        {
            if (arg.Green == OnOffState.Off && arg.Yellow == OnOffState.Off && arg.Red == OnOffState.Off)
            {
                Places[arg.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Finished);
            }
            else
            {
                if (arg.Green == OnOffState.On)
                {
                    Places[arg.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Ready);
                }
                if (arg.Yellow == OnOffState.On)
                {
                    Places[arg.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Started);
                }
                if (arg.Red == OnOffState.On)
                {
                    Places[arg.Place].DipModule.MeasurementStatus(Cynerix.iM2.Wireless.CommandParser.Enum.MeasurementStatus.Aborted);
                }
            }
        }

        /// <summary>
        /// Builds burnout and gain commands per channel, up to the module's channel count, and
        /// rebuilds the place's TempConverters and ResistanceCalculators that
        /// CreateInstrumentSample reads. Channels whose ADC type has no definition are left out of
        /// every list, though channelCounter still advances. The commands are then sent, with bath
        /// level thresholds for orange modules when requested, and per-channel sample settings are
        /// stored. Any failure restarts the module, clears the place, reports probe removal and
        /// rethrows.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentConfigADC arg)
        {
            var isTier = Places[arg.Place].IsTier;

            List<Cynerix.iM2.Wireless.CommandParser.Argument.Burnout> burnoutConfigs = new List<Cynerix.iM2.Wireless.CommandParser.Argument.Burnout>();

            List<Cynerix.iM2.Wireless.CommandParser.Argument.Gain> gainConfigs = new List<Cynerix.iM2.Wireless.CommandParser.Argument.Gain>();

            int channelCounter = 1;
            foreach (var arg_config in arg.Configurations)
            {
                // Configurations beyond NumberOfSupportedChannels are ignored; a single-channel
                // module uses only the first entry.
                if (channelCounter > Places[arg.Place].DipModule.NumberOfSupportedChannels)
                {
                    break;
                }
                var adcDefinition = SystemConfigurator.Instance.GetAdcGainBurnoutConfigByType(arg_config.adcType);
                if (adcDefinition != null)
                {
                    bool enabled = arg_config.ChannelBurnout != Burnout.BO_Disabled;
                    // The burnout voltage is chosen by polarity (negative only for
                    // BO_Enabled_Negative) and by tier set, then multiplied by 1000 and truncated
                    // to a short: 0.25 becomes 250.
                    burnoutConfigs.Add(new Cynerix.iM2.Wireless.CommandParser.Argument.Burnout((byte)arg_config.ChannelId, enabled, (short)(((arg_config.ChannelBurnout == Burnout.BO_Enabled_Negative ? (isTier ? adcDefinition.NegativeVoltageTier123 : adcDefinition.NegativeVoltage) : (isTier ? adcDefinition.PositiveVoltageTier123 : adcDefinition.PositiveVoltage)) * 1000))));
                    // An ADC gain not covered by the switch leaves default(GainValue).
                    GainValue gain = default(GainValue);
                    switch (adcDefinition.Gain)
                    {
                        case Gain.GAIN_1:
                            gain = GainValue.x1;
                            break;
                        case Gain.GAIN_128:
                            gain = GainValue.x128;
                            break;
                        case Gain.GAIN_16:
                            gain = GainValue.x16;
                            break;
                        case Gain.GAIN_32:
                            gain = GainValue.x32;
                            break;
                        case Gain.GAIN_64:
                            gain = GainValue.x64;
                            break;
                        case Gain.GAIN_8:
                            gain = GainValue.x8;
                            break;
                        default:
                            break;
                    }
                    gainConfigs.Add(new Cynerix.iM2.Wireless.CommandParser.Argument.Gain((byte)arg_config.ChannelId, gain));

                    TempConverter tconv = new TempConverter();
                    
					bool useTempConversion = false;
                    // Only thermocouple types S, R, B and K get conversion enabled; other types
                    // store a converter with conversion off, so their samples take the
                    // voltage-only branch.
                    if (arg_config.adcType == AdcType.ADC_TYPE_Thermocouple_S || arg_config.adcType == AdcType.ADC_TYPE_Thermocouple_R || arg_config.adcType == AdcType.ADC_TYPE_Thermocouple_B || arg_config.adcType == AdcType.ADC_TYPE_Thermocouple_K)
                    {
                        tconv.CjCompensation = arg_config.CJCEnabled;
                        tconv.TempUnit = ((arg_config.TempMode == TemperatureModeEnum.Celsius) ? TempUnit.Celsius : TempUnit.Fahrenheit);
                        tconv.ThermoType = TemperatureScaleConverter.ConvertToThermoType(arg_config.tcType, arg_config.scale);                        
                        useTempConversion = true;
                    }

                    // Resistance calc
                    ResistanceCalculator resCalc = new ResistanceCalculator();
                    // The calculator's burnout voltage feeds the resistance cutoff in
                    // CreateInstrumentSample.
                    resCalc.BurnoutEnabled = enabled;
                    // The burnout list is indexed by ChannelId, so channel ids must equal their
                    // list positions for the right voltage to be read. Dividing by 1000 undoes the
                    // scaling applied for the command.
                    resCalc.BurnoutVoltage = burnoutConfigs[arg_config.ChannelId].Voltage / 1000d;
                    resCalc.InternalResistance = Places[arg.Place].DipModule.InternalResistance;

                    // Entries at channelCounter − 1 are replaced when present and appended
                    // otherwise, keeping one converter and one calculator per channel position
                    // across repeated configurations.
                    if (Places[arg.Place].TempConverters.Count >= channelCounter)
                    {
                        Places[arg.Place].TempConverters[channelCounter - 1] = new Tuple<bool, TempConverter, Burnout>(useTempConversion, tconv, arg_config.ChannelBurnout);    
                    }
                    else
                    {
                        Places[arg.Place].TempConverters.Add(new Tuple<bool, TempConverter, Burnout>(useTempConversion, tconv, arg_config.ChannelBurnout));    
                    }

                    if (Places[arg.Place].ResistanceCalculators.Count >= channelCounter)
                    {
                        Places[arg.Place].ResistanceCalculators[channelCounter - 1] = resCalc;
                    }
                    else
                    {
                        Places[arg.Place].ResistanceCalculators.Add(resCalc);
                    }
                }
                channelCounter++;
            }

            try
            {
                // A place whose module is not a colour module skips the commands but still gets
                // new converters and a reset InvalidSampleCounter.
                if (Places[arg.Place].ColorModule != null)
                {
                    Places[arg.Place].ColorModule.SetBurnout(burnoutConfigs.ToArray());
                    Places[arg.Place].ColorModule.SetGain(gainConfigs.ToArray());

                    var bathLevelcapableModule = Places[arg.Place].ColorModule as IOrangeModule;
                    if (arg.EnableBathLevel && bathLevelcapableModule != null)
                    {                        

                        // Configure BathLevel properties

                        TempConverter tConv = Places[arg.Place].TempConverters[0].Item2;
                        // In Fahrenheit mode (id 2), the limits and LastKnownCj, which
                        // NotifyUpdateCjt stores in the display unit, are converted to Celsius
                        // before becoming thermocouple voltages.
                        var FahrenheitModeEnabled = SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId == 2;
                        var minimumThreshold = SystemConfigurator.Instance.GetParameterValue<double>(arg.Place, ParameterName.Bath_Level_Temperature_Min);
                        var maximumThreshold = SystemConfigurator.Instance.GetParameterValue<double>(arg.Place, ParameterName.Bath_Level_Temperature_Max);
                        var minimumTemperatureRise = SystemConfigurator.Instance.GetParameterValue<double>(arg.Place, ParameterName.Bath_Level_Temperature_Rise);
                        var emfSearchTimeMs = SystemConfigurator.Instance.GetParameterValue<int>(arg.Place, ParameterName.Bath_Level_Temperature_Window);
                        var coldJunctionTemp = Places[arg.Place].LastKnownCj;

                        if(FahrenheitModeEnabled)
                        {
                            minimumThreshold = Utils.ConvertFahrenheitToCelsius(minimumThreshold);
                            maximumThreshold = Utils.ConvertFahrenheitToCelsius(maximumThreshold);
                            coldJunctionTemp = Utils.ConvertFahrenheitToCelsius(coldJunctionTemp);
                            // The rise is a temperature difference, so only the scale of the
                            // Fahrenheit to Celsius conversion is applied, without its offset.
                            minimumTemperatureRise = Utils.ConvertFahrenheitToCelsius(minimumTemperatureRise) - Utils.ConvertFahrenheitToCelsius(0);
                        }

                        // Each limit becomes the thermocouple microvolt value for that temperature
                        // at the cold-junction temperature, using channel 0's converter.
                        var minimumTcVoltage = tConv.ConvertToMicroVolt(minimumThreshold, coldJunctionTemp);
                        var maximumTcVoltage = tConv.ConvertToMicroVolt(maximumThreshold, coldJunctionTemp);
                        var risingTcVoltage = tConv.ConvertToMicroVolt(minimumTemperatureRise, coldJunctionTemp);

                        // A zero result means the converter could not map the rise, so the value
                        // is taken from the straight line through the voltages at 1000 and 1300
                        // degrees.
                        if(risingTcVoltage == 0)
                        {
                            // risingTcVoltage could not be converted -> try extrapolation 
                            risingTcVoltage = ExtraPolateTemperatureRise(tConv, minimumTemperatureRise, coldJunctionTemp);
                        }

                        // Voltages are multiplied by 100 and truncated to int, and the window
                        // parameter is cast to a byte, so a value above 255 wraps.
                        BathLevelSetting bathlevelThreshold = new BathLevelSetting(true, (int)(minimumTcVoltage * 100), (int)(maximumTcVoltage * 100), (int)(risingTcVoltage * 100), (byte)emfSearchTimeMs);
                        var logMessage = $"Min({minimumThreshold}°C|{bathlevelThreshold.MinimumThreshold}) Max({maximumThreshold}°C|{bathlevelThreshold.MaximumThreshold})  Rise({minimumTemperatureRise}°C|{bathlevelThreshold.RiseThreshold})";
                        WirelessLogger.LogMessage($"{_panId}{PanIdSubIdentifierHelper.ToCharacter(bathLevelcapableModule.RequestedPlace)} Qube '{bathLevelcapableModule.MAC:X2}' Sending BathLevel settings: {logMessage}");
                        bathLevelcapableModule.SetBathLevel(bathlevelThreshold);
                    }

                    // Settings are stored for every supported channel from burnoutConfigs and
                    // gainConfigs by index, so both lists need one entry per channel; this holds
                    // when every configured ADC type has a definition.
                    for (int j = 0; j < Places[arg.Place].ColorModule.NumberOfSupportedChannels; j++)
                    {
                        // GainSet stores 2 raised to the GainValue ordinal. For example, an
                        // ordinal of 7 gives 128, which assumes the enum ordinals follow powers of
                        // two.
                        // Tier modules' settings are packed in the Tier123 layout with the signed
                        // burnout voltage, the others' with the unsigned one: both hold the voltage sent.
                        SampleSettingsManager.StoreNewSettings(arg.Place, j, new KeyValuePair<SettingVariableName, object>(SettingVariableName.BurnoutEnabled, (byte)(burnoutConfigs[j].Enabled ? 1 : 0)), new KeyValuePair<SettingVariableName, object>(SettingVariableName.BurnoutVoltageSinged, burnoutConfigs[j].Voltage), new KeyValuePair<SettingVariableName, object>(SettingVariableName.BurnoutVoltage, (ushort)burnoutConfigs[j].Voltage), new KeyValuePair<SettingVariableName, object>(SettingVariableName.Gain, (byte)Math.Pow(2, ((int)gainConfigs[j].GainValue))), new KeyValuePair<SettingVariableName, object>(SettingVariableName.ChEnableChangeSet, (byte)0), new KeyValuePair<SettingVariableName, object>(SettingVariableName.ChEnableSet, true), new KeyValuePair<SettingVariableName, object>(SettingVariableName.IsTier123, isTier));
                    }
                }
                // Reset only after all commands have succeeded.
                Places[arg.Place].InvalidSampleCounter = 0;
            }
            catch (Exception ex)
            {
                WirelessConnectionLogger.LogException(ex, $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(arg.Place)} Error while handling {"MlgOperationArgumentConfigADC"}. {"SetBurnout"}/{"SetGain"} are critical commands, SoftReset module");
                Places[arg.Place].ColorModule.SoftRestart();
                ClearPlace(Places[arg.Place].ColorModule, arg.Place);                
                _currentInstrument.ProbeRemovalByExternalApplication(arg.Place);
                throw ex;
            }
        }

        /// <summary>
        /// Returns orange modules to the default sampling mode when PlaceFirmwareVersions, filled
        /// at connection, shows firmware 590 or later; older firmware is only logged. A failure
        /// restarts the module, clears the place and rethrows the original exception.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentStopBathLevelEmfDetection arg)
        {
            var module = Places[arg.Place].ColorModule as IOrangeModule;
            if(module == null)
            {
                return;
            }
            
            int firmwareVersion = PlaceFirmwareVersions.VersionNumbers()[arg.Place].FirmwareVersion;
            if (firmwareVersion < 590)
            {
                WirelessLogger.LogMessage(string.Format("Qube BathLevelEMF detection requires minimum firmware version '{0}' but was '{1}'", 590, firmwareVersion));
                return;
            }

            try
            {
                module.SetSamplingMode(SamplingModeSetting.CreateDefaultSamplingMode());
            }
            catch (Exception)
            {                
                WirelessLogger.LogMessage("Gain, Burnout, DDL and bathlevel are workflow critical commands. One of them failed, softreset the module.");
                Places[arg.Place].ColorModule.SoftRestart();
                ClearPlace(Places[arg.Place].ColorModule, arg.Place);                
                _currentInstrument.ProbeRemovalByExternalApplication(arg.Place);
                throw;
            }
        }

        /// <summary>
        /// Switches an orange module with firmware 590 or later to 50 Hz sampling. Older firmware
        /// returns without a log line, unlike the stop handler. Failure handling matches the stop
        /// handler.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentStartBathLevelEmfDetectionWireless arg)
        {
            var module = Places[arg.Place].ColorModule as IOrangeModule;
            if (module == null)
            {
                return;
            }

            int firmwareVersion = PlaceFirmwareVersions.VersionNumbers()[arg.Place].FirmwareVersion;
            if (firmwareVersion < 590)
            {                
                return;
            }

            try
            {
                module.SetSamplingMode(SamplingModeSetting.Create50HzSamplingMode());
            }
            catch (Exception)
            {                
                WirelessLogger.LogMessage("Gain, Burnout, DDL and bathlevel are workflow critical commands. One of them failed, softreset the module.");
                Places[arg.Place].ColorModule.SoftRestart();
                ClearPlace(Places[arg.Place].ColorModule, arg.Place);                
                _currentInstrument.ProbeRemovalByExternalApplication(arg.Place);
                throw;
            }
        }

        /// <summary>
        /// Linear extrapolation through the converter's voltages at 1000 and 1300 degrees. For
        /// example, if those were 40000 and 52000, the slope is 40 per degree, and a rise of 50
        /// gives 40 × (50 − 1000) + 40000 = 2000. If either reference converts to 0, the method
        /// returns 0.
        /// </summary>
        private double ExtraPolateTemperatureRise(TempConverter tempConverter, double temperatureRise, double coldJunctionTemp)
        {
            double voltsForTemp1;
            double voltsForTemp2;
            int temp1 = 1000;
            int temp2 = 1300;

            voltsForTemp1 = tempConverter.ConvertToMicroVolt(temp1, coldJunctionTemp);
            voltsForTemp2 = tempConverter.ConvertToMicroVolt(temp2, coldJunctionTemp);

            if(voltsForTemp1 == 0 || voltsForTemp2 == 0)
            {
                WirelessLogger.LogMessage("Extrapolated BathLevel.TemperatureRise 0mV");
                return 0;
            }

            var extrapolatedBasis = ((voltsForTemp2 - voltsForTemp1) / (temp2 - temp1) * (temperatureRise - temp1) + voltsForTemp1);

            WirelessLogger.LogMessage($"Extrapolated BathLevel.TemperatureRise {extrapolatedBasis}mV");

            return extrapolatedBasis;
        }

        /// <summary>
        /// A recognised probe switches bath level detection off on orange modules by sending a
        /// disabled setting with zero thresholds; no probe or an unknown probe leaves it unchanged.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentProbeDetected arg)
        {
            if(arg.ProbeType != ProbeType.NoProbe && arg.ProbeType != ProbeType.Unknown)
            {
                IOrangeModule onList = Places[arg.Place].ColorModule as IOrangeModule;
                if(onList != null)
                    onList.SetBathLevel(new BathLevelSetting(false,0,0,0,0));
            }
        }

        /// <summary>
        /// Translates a module-side post-calculation timestamp into local time with the module's
        /// own translation and forwards it as an ExternalEvent carrying the request's Identifier.
        /// The timestamp is cast to int first. Unregistered places and non-orange modules are
        /// ignored.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentRequestBathLevelEmfWirelessCorrectedTimestamp argument)
        {
            MlgLogger.Instance.WriteLogEntryAssync("BathLevelEMF detected", CategorySource.DataAcquisition, TraceEventType.Information, PriorityFilter.Wireless);
            if (!Places.ContainsKey(argument.Place))
            {
                return;
            }

            MlgLogger.Instance.WriteLogEntryAssync($"Argument {typeof(MlgOperationArgumentRequestBathLevelEmfWirelessCorrectedTimestamp)} received", CategorySource.DataAcquisition, TraceEventType.Information, PriorityFilter.Wireless);
            IOrangeModule module = Places[argument.Place].BaseModule as IOrangeModule;
            if (module == null)
            {
                return;
            }

            int qubeBathlevelTimestampForDio = (int)argument.PostCalcSampleTimestamp;
            DateTime translatedDioTimestamp = module.TranslateTimeStamp(qubeBathlevelTimestampForDio);
            MlgLogger.Instance.WriteLogEntryAssync($"Translated Qube timestamp '{qubeBathlevelTimestampForDio}' to SensorLab timestamp {translatedDioTimestamp}", CategorySource.DataAcquisition, TraceEventType.Information, PriorityFilter.Wireless);
            ExternalEvent bathlevelEvent = new ExternalEvent() { EventType = ExternalEventType.BathLevelEmfWirelessTranslatedTimestamp, Timestamp = translatedDioTimestamp, CustomInformation = new System.Dynamic.ExpandoObject() };
            ((dynamic)bathlevelEvent.CustomInformation).Identifier = argument.Identifier;
            _currentInstrument.ExternalEventOccured((Place.Places)module.RequestedPlace, bathlevelEvent);
        }

        private void NotifyUpdateRssi(Place.Places place, double rssi)
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentRSSIReceived() { Place = place, StrenghtPercentage = rssi });
        }

        private void NotifyUpdateModuleState(Place.Places place, WirelessPlaceState state)
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentWirelessModuleState() { Place = place, State = state });
        }

        /// <summary>
        /// Publishes the cold-junction temperature both raw and in the display unit, where mode id
        /// 1 means Celsius and anything else Fahrenheit, and stores the display-unit value as
        /// LastKnownCj. A sample timestamp of −1 or lower marks the reading invalid.
        /// </summary>
        private void NotifyUpdateCjt(Place.Places place, Sample sample)
        {
            bool celsius = SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId == 1;
            MlgOperationArgumentCjcReceived cjc = new MlgOperationArgumentCjcReceived() { Place = place, CjcTemp = Convert.ToDouble(sample.CjTemp), CjcUnitDescription = celsius ? "°C" : "°F", CjcTempInSpecificUnit = celsius ? Convert.ToDouble(sample.CjTemp) : Utils.ConvertCelsiusToFahrenheit(Convert.ToDouble(sample.CjTemp)), IsValid = sample.Timestamp > -1 };
            MlgClientManager.Instance.Execute(cjc);
            Places[place].LastKnownCj = cjc.CjcTempInSpecificUnit;
        }

        /// <summary>
        /// Reads offsets for channels 0 up to the supported count and always stores exactly two
        /// entries, with zeros for any channel the module did not return. Voltage offsets are
        /// divided by 1e8 to match sample voltages, so a raw 5000000 becomes 0.05; temperature
        /// offsets are stored unchanged. Entries are taken by position in the returned list, not by
        /// ChannelNumber.
        /// </summary>
        private void StoreOffset(Place.Places place)
        {
            List<byte> requestedChannels = new List<byte>();
            for (int i = 0; i < Places[place].DipModule.NumberOfSupportedChannels; i++)
            {
                requestedChannels.Add((byte)i);
            }
            var offsets = Places[place].DipModule.GetOffSetAdjust(requestedChannels.ToArray());

            Places[place].Offsets = new List<System.Dynamic.ExpandoObject>();

            dynamic channelOffset = new System.Dynamic.ExpandoObject();
            if (offsets.Count >= 1)
            {
                channelOffset.TempOffset = offsets[0].TemperatureOffset;
                channelOffset.VoltOffset = offsets[0].VoltageOffset / Math.Pow(10, 8);
            }
            else
            {
                channelOffset.TempOffset = 0;
                channelOffset.VoltOffset = 0;
            }

            dynamic channelOffset1 = new System.Dynamic.ExpandoObject();
            if (offsets.Count >= 2)
            {
                channelOffset1.TempOffset = offsets[1].TemperatureOffset;
                channelOffset1.VoltOffset = offsets[1].VoltageOffset / Math.Pow(10, 8);
            }
            else
            {
                channelOffset1.TempOffset = 0;
                channelOffset1.VoltOffset = 0;
            }

            Places[place].Offsets.Add(channelOffset);
            Places[place].Offsets.Add(channelOffset1);
        }

        /// <summary>
        /// The voltage is queried every time, the charge only while still NaN, since battery events
        /// keep it current afterwards. A failed or premature query stores 0.
        /// </summary>
        private void UpdateBatteryInformation(Place.Places place, WirelessPlace wirelessPlace)
        {
            wirelessPlace.BatteryVoltage = TryGetBatteryStatus(wirelessPlace.DipModule, BatteryInformation.Voltage);
            if (double.IsNaN(wirelessPlace.BatteryPercentage))
            {
                wirelessPlace.BatteryPercentage = TryGetBatteryStatus(wirelessPlace.DipModule, BatteryInformation.StateOfCharge);
            }
            RaiseBatteryInformationEvent(place, wirelessPlace);
        }

        /// <summary>
        /// Static, so it publishes only what the record passed in holds; callers pass the current
        /// record for the place.
        /// </summary>
        private static void RaiseBatteryInformationEvent(Place.Places place, WirelessPlace wirelessPlace)
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentBatteryStatus() { Place = place, StateOfCharge = wirelessPlace.BatteryPercentage, Voltage = wirelessPlace.BatteryVoltage });
        }

        /// <summary>
        /// Paced by UiUpdateCounter, which counts calls: CJ every 10, info every 50 and a battery
        /// query every 600, all firing on the first call while the counter is 0. At the stated 50
        /// samples per 5 seconds, these come every 1, 5 and 60 seconds. Nothing is done until the
        /// module is Accepted, and the counter does not advance meanwhile.
        /// </summary>
        private void NotifyUi(Place.Places place, WirelessPlace wirelessPlace, Sample sample)
        {
            
            if (wirelessPlace.DipModule.ModuleState != ModuleState.Accepted)
                return;

            if (wirelessPlace.UiUpdateCounter % 10 == 0)
            {
                NotifyUpdateCjt(place, sample);
            }
            if (wirelessPlace.UiUpdateCounter % 600 == 0)
            {
                // Places[place] is the same record as wirelessPlace here, looked up again.
                UpdateBatteryInformation(place, Places[place]);
            }

            if (!wirelessPlace.InitialConnectionStateSent && !double.IsNaN(wirelessPlace.RssiCache) && !double.IsNaN(wirelessPlace.BatteryPercentage))
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentQubeInfo() { Place = place, Connected = true, BatteryPercentage = wirelessPlace.BatteryPercentage, RssiPercentage = wirelessPlace.RssiCache, Location = $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(place)}" });
                wirelessPlace.InitialConnectionStateSent = true;
            }

            // Synchronize with ApplicationBase statistics, update for every 5 seconds
            if (wirelessPlace.UiUpdateCounter % 50 == 0)
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentQubeInfo() { Place = place, Connected = true, BatteryPercentage = wirelessPlace.BatteryPercentage, RssiPercentage = wirelessPlace.RssiCache, Location = $"{_panId}{PanIdSubIdentifierHelper.ToCharacter(place)}" });
            }

            wirelessPlace.UiUpdateCounter++;
        }

        /// <summary>
        /// Returns 0 instead of throwing when the module is not accepted or the query fails, so 0
        /// also stands for unknown.
        /// </summary>
        private ushort TryGetBatteryStatus(IDipModule module, BatteryInformation batteryInformation)
        {
            if (module.ModuleState != ModuleState.Accepted)
            {
                return 0;
            }
            try
            {
                return module.GetBatteryStatus(batteryInformation);
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "TryGetBatteryStatus", TraceEventType.Error, PriorityFilter.All);
                return 0;
            }
        }

        /// <summary>
        /// Same contract as TryGetBatteryStatus. A 0 version is below both firmware limits, so an
        /// unreadable version makes the module count as outdated at acceptance.
        /// </summary>
        private ushort TryGetFirmwareAppVersion(IModule module)
        {
            if (module.ModuleState != ModuleState.Accepted)
            {
                return 0;
            }
            try
            {
                return module.GetFirmwareAppVersion();
            }
            catch (Exception ex)
            {
                WirelessConnectionLogger.LogException(ex, $"Error while retrieving FirmwareAppVersion");
                return 0;
            }
        }

        /// <summary>
        /// Same contract for the bootloader version, which is only stored and reported.
        /// </summary>
        private ushort TryGetBootloaderAppVersion(IModule module)
        {
            if (module.ModuleState != ModuleState.Accepted)
            {
                return 0;
            }
            try
            {
                return module.GetBootloaderAppVersion();
            }
            catch (Exception ex)
            {
                WirelessConnectionLogger.LogException(ex, $"Error while retrieving BootLoaderAppVersion");
                return 0;
            }
        }
    }
}
