/*
 * Builds and tears down the data-acquisition chain for each measuring place of the instrument.
 * InitializeDAQ first sets up wireless scoreboard clients from the system's data sources. It then
 * walks the place configuration and builds either a wired PLC flow or a wireless driver flow for
 * every place that is enabled and available. Each flow shares one client per port, registered with
 * MlgClientManager, and wires a data input source into a place initiator whose TransmitSample
 * event feeds a ResistanceBuffer and a ProbeDetector, whose probe events reach the caller's
 * actions. The per-place objects live in this class's collections, which the lookups, parameter
 * refreshes and CleanUpDataAquisitions later read and empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.DataInputSource;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;
using Cynerix.MultilabGlobal.Service.Instrument.PlaceInitiator;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.Simulation;
using Cynerix.MultilabGlobal.Service.Instrument.Component;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    /// <summary>
    /// Owns every acquisition object it creates, so the same instance must be used for later
    /// lookups and for CleanUpDataAquisitions; objects created elsewhere are never tracked here.
    /// </summary>
    public class DataAquisitionFactory
    {
        #region Fields

        /// <summary>
        /// One detector per configured place, appended at the end of each flow; searched by Place
        /// in the lookup methods.
        /// </summary>
        private List<ProbeDetector> _detectors = new List<ProbeDetector>();
        /// <summary>
        /// Keyed by place and filled together with _detectors at the end of each flow, so a place
        /// with a detector also has an initiator here.
        /// </summary>
        public SerializableDictionary<Places, PlaceInitiatorBase> PlaceInitiators = new SerializableDictionary<Places, PlaceInitiatorBase>();
        /// <summary>
        /// Holds PlcDataInputSource and SteelDataInputSource instances as plain objects; cleanup
        /// and PlaceIsActive reach their members through reflection.
        /// </summary>
        private List<object> _sources = new List<object>();
        /// <summary>
        /// One steel client per receiver, keyed by the text "COM" plus the port number, for example
        /// "COM4", so several places on one port share a client.
        /// </summary>
        private SerializableDictionary<string, MlgClientWirelessSteel> _wirelessClients = new SerializableDictionary<string, MlgClientWirelessSteel>();
        /// <summary>
        /// One wired client per PLC port number; the first place on a port creates it and later
        /// places on that port are added to it.
        /// </summary>
        private SerializableDictionary<int, MlgClientWired> _wiredClients = new SerializableDictionary<int, MlgClientWired>();

        private readonly Action<Places, double, Double[]> _registerInsulationDataAfterProbeReleaseAction;
        private readonly ResistanceBuffer _resistanceBufferPlace2;
        /// <summary>
        /// Must exist before InitializeDAQ runs, because both the scoreboard setup and the wireless
        /// flows ask it for drivers.
        /// </summary>
        private readonly WirelessDriverManager _wirelessDriverManager;    // PC wireless receiver drivers
        /// <summary>
        /// Filled only for wireless data sources that are available and enabled; disposed and
        /// unregistered in CleanUpDataAquisitions.
        /// </summary>
        private readonly List<MlgClientWirelessScoreboard> _wirelessScoreboardClients = new List<MlgClientWirelessScoreboard>(); //Wireless station 
	
        /// <summary>
        /// False after a complete InitializeDAQ run, true when any step of it threw; callers read
        /// it to learn whether acquisition is running.
        /// </summary>
        public bool DaqFailed;
        #endregion

        #region Constructors

        /// <summary>
        /// The constructor does not throw on configuration problems: InitializeDAQ catches
        /// everything and reports failure only through DaqFailed.
        /// </summary>
        public DataAquisitionFactory(MlgClientRemoteViewerSender remoteViewerSender, Collection<DataSourceConfiguration> configuration, Action<Places, ProbeDetector, ProbeType, double, List<double>, bool> probeDetectionAction, Action<Places, ProbeDetector> probeReleasedAction, Action<Places, double, Double[]> registerInsulationDataAfterProbeReleaseAction)
        {
            // The driver manager is created after this assignment and before InitializeDAQ, which
            // calls GetDriver on it.
            _registerInsulationDataAfterProbeReleaseAction = registerInsulationDataAfterProbeReleaseAction;

            _wirelessDriverManager = new WirelessDriverManager();

            //Initialize DAQ: no exceptions thrown if configuration is already checked
            InitializeDAQ(remoteViewerSender, configuration, probeDetectionAction, probeReleasedAction, registerInsulationDataAfterProbeReleaseAction);
        }

        #endregion

        /// <summary>
        /// Runs in three stages: optional bath-level setup, wireless scoreboard clients, then one
        /// flow per place. Any exception, from any stage, ends the run early and leaves DaqFailed
        /// true, so places after a failing one are not built.
        /// </summary>
        public void InitializeDAQ(MlgClientRemoteViewerSender remoteViewerSender, Collection<DataSourceConfiguration> configuration, Action<Places, ProbeDetector, ProbeType, double, List<double>, bool> probeDetectionAction, Action<Places, ProbeDetector> probeReleasedAction, Action<Places, double, Double[]> registerResistanceValuesAfterProbeRelease)
        {
            // The outer catch turns every failure into a log entry plus DaqFailed = true instead
            // of an exception.
            try
            {
                // Configure Batch level measuring with PLC when available
                int numberOfNotConfiguredWirelessProbes = configuration.Where(c => c.PlaceConfiguration.DataSource.PlaceInputPreset.WiredWireless == PlaceType.Wired).Count();
                // Counts all Wired entries, enabled or not; with one or more the bath-level
                // configuration is initialized once before any place is built.
                bool wiredProbesInConfiguration = numberOfNotConfiguredWirelessProbes > 0 ? true : false; 
                // Runs before CreatePlcFlow, which later calls
                // BathLevelConfigurator.SetBathLevelParameters for each wired place.
                if (wiredProbesInConfiguration) BathLevelConfigurator.InitializePlaceConfig();

                // Configure the wireless scoreboard if enabled, even before going thru configuration of places
                foreach (DataSource ds in SystemConfigurator.Instance.BasicInstrumentSetup.DataSources)
                {
                    // Only wireless data sources get a scoreboard client; wired sources are
                    // skipped here.
                    if (ds.PlaceInputPreset.WiredWireless == PlaceType.Wireless)
                    {
                        // The port number becomes a port name, for example 3 gives "COM3", the
                        // same form used as the key in CreateDriverFlow.
                        string comPort = string.Format("COM{0}", ds.PlaceInputPreset.PortNumber);
                        // A receiver that is not available on the system or is disabled is powered
                        // off instead of being given a client.
                        if (ds.AvailableOnSystem && ds.Enabled)
                        {
                            // PanId is narrowed to a byte for the scoreboard client, while
                            // GetDriver receives it unchanged.
                            MlgClientWirelessScoreboard client = new MlgClientWirelessScoreboard(_wirelessDriverManager.GetDriver(comPort, ds.PanId), remoteViewerSender, (byte) ds.PanId, ds.OutputStationsPlaceCharC, ds.OutputStationsPlaceCharD);

                            // Registered by its Id, the same key used to unregister it in
                            // CleanUpDataAquisitions.
                            MlgClientManager.Instance.RegisterClient(client, client.Id, client.ClientInterests, "Not defined.");
                            // Tracked so cleanup can dispose and unregister it later.
                            _wirelessScoreboardClients.Add(client);
                        }
                        else
                        {
                            // Uses the same COM name form as the driver lookup, so it targets the
                            // receiver of this data source.
                            _wirelessDriverManager.PowerOffReceiverBox(comPort);  // switch off the power of the unused receivers
                        }
                    }
                }

                #region Detectors, data capture and MlgClient environment

                //Make all instances of PlaceInitiator and wireless module or wired connector clients
                foreach (var dataSourceConfiguration in configuration)
                {
                    // Logs which place and which input kind failed, then rethrows so the outer
                    // catch stops the whole run and sets DaqFailed.
                    try
                    {
                        // Disabled places and places whose data source is not available on the
                        // system are skipped without error.
                        if (dataSourceConfiguration.PlaceConfiguration.IsEnabled && dataSourceConfiguration.PlaceConfiguration.DataSource.AvailableOnSystem)
                        {
                            // Only Wired and Wireless have a flow; any other value builds nothing
                            // for the place.
                            switch (dataSourceConfiguration.PlaceConfiguration.DataSource.PlaceInputPreset.WiredWireless)
                            {
                                // Wired places go through the PLC module, with one MlgClientWired
                                // per port number.
                                case PlaceType.Wired:
                                    // Builds the client, ADC setup and capture chain for this
                                    // place; may throw, for example when the detector fails to
                                    // initialize.
                                    CreatePlcFlow(dataSourceConfiguration, probeDetectionAction, probeReleasedAction, registerResistanceValuesAfterProbeRelease);
                                    break;
                                // Wireless places share one driver and one steel client per COM
                                // port.
                                case PlaceType.Wireless:
                                    // for wireless modules: map places to modules or create a new module
                                    string comPort = string.Format("COM{0}", dataSourceConfiguration.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber);
                                    // The PAN id is passed with the port name to select the
                                    // driver.
                                    int panId = dataSourceConfiguration.PlaceConfiguration.DataSource.PanId;
                                    // The driver comes from the same manager used for the
                                    // scoreboard clients above, and is disposed with the others in
                                    // cleanup.
                                    IWirelessDriver wirelessDriver = _wirelessDriverManager.GetDriver(comPort, panId);
                                    // Builds the steel client (if new for this port) and the
                                    // capture chain for this place.
                                    CreateDriverFlow(wirelessDriver, dataSourceConfiguration, probeDetectionAction, probeReleasedAction, registerResistanceValuesAfterProbeRelease);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message names the place and its input kind; the exception itself is
                        // logged together with it.
                        MlgLogger.Instance.WriteLogEntryAssync(ex, string.Format("Configuring place {0} for {1} failed", dataSourceConfiguration.PlaceConfiguration.PlaceEnumValue.ToString(), dataSourceConfiguration.PlaceConfiguration.DataSource.PlaceInputPreset.WiredWireless.ToString()), TraceEventType.Error, PriorityFilter.Data);
                        // Rethrowing keeps the first failing place from being silently skipped;
                        // the outer handler sets DaqFailed.
                        throw;
                    }
                }

                #endregion

                //Reset DaqFailed flag
                DaqFailed = false;
            }
            catch (Exception ex)
            {
                //Log failure and set DaqFailed flag
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Init DAQ", TraceEventType.Error, PriorityFilter.Data);
                // Set only here; a failed run leaves whatever objects were built before the
                // failure in the collections, to be removed by CleanUpDataAquisitions.
                DaqFailed = true;
            }
        }

        /// <summary>
        /// Sets up one wired place: ensures a wired client exists for the port, adds the place's
        /// channels to it, sends the DDL-disable and ADC-configuration operations, then builds the
        /// buffer, detector, initiator and data source chain and records them in this object's
        /// collections.
        /// </summary>
        private void CreatePlcFlow(DataSourceConfiguration config, Action<Places, ProbeDetector, ProbeType, double, List<double>, bool> probeDetectionAction, Action<Places, ProbeDetector> probeReleasedAction, Action<Places, double, Double[]> registerResistanceValuesAfterProbeRelease)
        {
            #region When PLC port is known then a wired module is running; make sure the module is found and started first

            //Actions like communication with PLC module also needs a SampleCollector, ConvertedSampleEventArgs, SamplingDataReceiver
            if (!_wiredClients.ContainsKey(config.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber))
            {
                // Created only for the first place on this port number; later places on the same
                // port reuse it from _wiredClients.
                MlgClientWired mlgClientWired = new MlgClientWired(ref Instrument.Instrument.Instance.Applications, true);
                //A wired module is running and can talk with the instrument by wire. 

                List<int> channelNumbers = new List<int>();
                // Every DetailConfiguration entry is cast to PlcChannelConfig; an entry of another
                // type throws InvalidCastException, which aborts InitializeDAQ.
                config.DetailConfiguration.ForEach(x => channelNumbers.Add(((PlcChannelConfig)x).ChannelNumber));
                // Add modules a client wants to receive data from
                mlgClientWired.AddWiredPlace(config.PlaceConfiguration.PlaceEnumValue, channelNumbers);
                // Registered under UniqueClientGuid, the key used by CleanUpDataAquisitions to
                // unregister it.
                MlgClientManager.Instance.RegisterClient(mlgClientWired, mlgClientWired.UniqueClientGuid,
                    mlgClientWired.ClientInterests, "Not defined.");
                // Stored by port number so the next place on this port takes the else branch.
                _wiredClients.Add(config.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber,
                    mlgClientWired);

                // Disable DDL because it will heat up the module otherwise
                MlgOperationArgumentDisableDDL operationArgumentDisableDDL =
                    new MlgOperationArgumentDisableDDL { Place = config.PlaceConfiguration.PlaceEnumValue };
                // Sent through the client manager with the place set, so it reaches the module
                // serving this place.
                MlgClientManager.Instance.Execute(operationArgumentDisableDDL);

                // Configure ADCs (used for temperature measurement and time tagging)
                MlgOperationArgumentConfigADC operationArgumentConfigAdc = new MlgOperationArgumentConfigADC
                {
                    Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration> 
                    { 
                        new MlgOperationArgumentConfigADC.AdcConfiguration
                        { 
                            // ADC channels 0 and 1 get the same type K thermocouple setup;
                            // burnout, temperature mode and cold-junction compensation are read
                            // per place from the system configuration.
                            ChannelId = 0, 
                            tcType = ThermoCoupleType.K, 
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.ColdjunctionCompensationEnabled)

                        },
                        new MlgOperationArgumentConfigADC.AdcConfiguration
                        {
                            ChannelId = 1,
                            tcType = ThermoCoupleType.K,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.ColdjunctionCompensationEnabled)
                        },
                    },
                    Place = config.PlaceConfiguration.PlaceEnumValue,
                    EnableSuppressionFilter = true
                };
                // Executed only after the client is registered, since the client manager routes
                // the operation to a registered client.
                MlgClientManager.Instance.Execute(operationArgumentConfigAdc);
            }
            else
            {
                // The module for a given COM port is already added to DAQ - so only add the additional places managed by the module to the module itself
                List<int> channelNumbers = new List<int>();
                // Same channel collection as in the first branch; the channels are added to the
                // existing client of this port.
                config.DetailConfiguration.ForEach(x => channelNumbers.Add(((PlcChannelConfig)x).ChannelNumber));
                // Indexing by port number is sound here because the ContainsKey check above found
                // the key.
                _wiredClients[config.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber].AddWiredPlace(
                    config.PlaceConfiguration.PlaceEnumValue, channelNumbers);

                // Disable DDL because it will heat up the module otherwise
                MlgOperationArgumentDisableDDL operationArgumentDisableDDL = new MlgOperationArgumentDisableDDL { Place = config.PlaceConfiguration.PlaceEnumValue };
                // Each place on a shared module gets its own DDL-disable operation.
                MlgClientManager.Instance.Execute(operationArgumentDisableDDL);

                // Configure ADCs (used for temperature measurement)
                MlgOperationArgumentConfigADC operationArgumentConfigAdc = new MlgOperationArgumentConfigADC
                {
                    Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration> 
                    { 
                        new MlgOperationArgumentConfigADC.AdcConfiguration
                        { 
                            // The same two-channel ADC setup as for a new module, sent again for
                            // this place.
                            ChannelId = 0, 
                            tcType = ThermoCoupleType.K, 
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.ColdjunctionCompensationEnabled)

                        },
                        new MlgOperationArgumentConfigADC.AdcConfiguration
                        {
                            ChannelId = 1,
                            tcType = ThermoCoupleType.K,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.ColdjunctionCompensationEnabled)
                        },
                    },
                    Place = config.PlaceConfiguration.PlaceEnumValue,
                    EnableSuppressionFilter = true
                };
                // Configuration is sent per place, so a module serving two places receives it
                // twice.
                MlgClientManager.Instance.Execute(operationArgumentConfigAdc);
            }

            #endregion

            // Connect objects for data capture (get data via buffer and process data via detector)

            ResistanceBuffer myResistanceBuffer = new ResistanceBuffer();
            // Wired places may use QuikTap detection when the place configuration asks for it;
            // otherwise the detector runs in Normal mode. The detector reads the buffer it is
            // given, so both must be the same instance wired below.
            ProbeDetector myProbeDetector = new ProbeDetector(config.PlaceConfiguration.IsQuikTapMode ? ProbeDetector.ProbeDetectionModes.QuikTapMode : ProbeDetector.ProbeDetectionModes.Normal, myResistanceBuffer)
            {
                Place = config.PlaceConfiguration.PlaceEnumValue,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.ProbeDetectDebounce),
                SlacEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.SlacEnabled),
                R50KidLL = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.R50KidLl),
                R50KidUL = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.R50KidUl),
                VOpenThreshold = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.VOpenThr),
                VShortThreshold = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.VShortThr),
                TChrHoldoff = SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.TChrHoldoff),
                InsulationResistorZero = SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.InsulationResistorZero),
                InsulationResistorFullSpan = SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.InsulationResistorFullSpan),
                DiscardEMFForTemp = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.DiscardEmfForTempProbes),
                EnabledApplications = SystemConfigurator.Instance.GetEnabledApplications(config.PlaceConfiguration.PlaceEnumValue)
            };

            //Initialize may throw exception -> check detector is OPERATIONAL!!!
            myProbeDetector.InitializeComponent();
            //Make PlaceInitiators (collect samples with the configured sample rate for every operational channel)
            PlcPlaceInitiator plcPlaceInitiator = new PlcPlaceInitiator
            {
                Place = config.PlaceConfiguration.PlaceEnumValue
            };
            // Subscribed before the detector, so each sample reaches the buffer first, as
            // multicast delegates run in subscription order.
            plcPlaceInitiator.TransmitSample += myResistanceBuffer.DoInternalWork;
            // The detector then processes the same sample after the buffer has it.
            plcPlaceInitiator.TransmitSample += myProbeDetector.DoInternalWork;
            //Collect data using PLC
            PlcDataInputSource plcDataInputSource = new PlcDataInputSource();
            // The data source pushes incoming samples into the initiator queue, which passes them
            // on via TransmitSample.
            plcDataInputSource.InitializeSource(config, plcPlaceInitiator.AddSampleToQueue);
            // Configure Batch level measuring with PLC when available
            BathLevelConfigurator.SetBathLevelParameters();
            // The EMF variant is set right after, with the same per-place timing.
            BathLevelEmfConfigurator.SetBathLevelParameters();
            //Start PlaceInitiator
            plcPlaceInitiator.Start();
            //Connect probe detectors to clients
            myProbeDetector.ProbeDetected += new ProbeDetector.ProbeIsDetectedEventHandler(probeDetectionAction);
            // The caller's actions are wrapped in the detector's delegate types; each place's
            // detector raises them with its own place.
            myProbeDetector.ProbeReleased += new ProbeDetector.ProbeIsReleasedEventHandler(probeReleasedAction);
            // Forwards to the caller's action by its Invoke method.
            myProbeDetector.ResistanceValuesRegisteredAfterProbeRelease += registerResistanceValuesAfterProbeRelease.Invoke;
            // The four collection updates come last, so a failure earlier in this method leaves no
            // entry for the place.
            _detectors.Add(myProbeDetector);
            // Keyed by place; SetComponentParams and GetPlcPlaceInitiator read it back by this
            // key.
            PlaceInitiators.Add(config.PlaceConfiguration.PlaceEnumValue, plcPlaceInitiator);
            // Stored as object; cleanup calls its CleanUpSource by reflection.
            _sources.Add(plcDataInputSource);
        }

        /// <summary>
        /// Sets up one wireless place: ensures a steel client exists for the COM port, adds the
        /// place to it, then builds the same buffer and detector chain as the wired flow, fed by a
        /// DriverPlaceInitiator and a SteelDataInputSource.
        /// </summary>
        private void CreateDriverFlow(IWirelessDriver wirelessDriver, DataSourceConfiguration config, Action<Places, ProbeDetector, ProbeType, double, List<double>, bool> probeDetectionAction, Action<Places, ProbeDetector> probeReleasedAction, Action<Places, double, Double[]> registerResistanceValuesAfterProbeRelease)
        {
            #region When new wireless module: start it and add it to new client

            // Records version 0.0 with the label "Wireless" for this place.
            PlaceFirmwareVersions.setVersion(config.PlaceConfiguration.PlaceEnumValue, new PlaceFirmwareVersions.VersionNumber(config.PlaceConfiguration.PlaceEnumValue, 0, 0), "Wireless");
            // Built as "COM" plus the port number, for example port 5 gives "COM5", the same form
            // as the driver lookup in InitializeDAQ.
            var skeyid = "COM" + config.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber;
            // Only the first place on a COM port creates and registers the steel client; later
            // places reuse it.
            if (!_wirelessClients.ContainsKey(skeyid))
            {

                // A local copy is needed because the steel client constructor takes the instrument
                // by ref.
                InstrumentBase _myinstrument = Instrument.Instrument.Instance;
                // The driver passed in was fetched for this COM port and PAN id, so one client per
                // port is tied to one driver.
                MlgClientWirelessSteel mlgClientWirelessSteel = new MlgClientWirelessSteel(wirelessDriver, skeyid, config.PlaceConfiguration.DataSource.PanId, ref Instrument.Instrument.Instance.Applications, ref _myinstrument);
                // Registered under its ID, which cleanup uses to unregister it.
                MlgClientManager.Instance.RegisterClient(mlgClientWirelessSteel, mlgClientWirelessSteel.ID, mlgClientWirelessSteel.ClientInterests, "Not defined.");
                _wirelessClients.Add(skeyid, mlgClientWirelessSteel);
            }
            // Every wireless place, first or not, is added to the port's client.
            _wirelessClients[skeyid].AddPlace(config.PlaceConfiguration.PlaceEnumValue);

            #endregion



            // Connect objects for data capture (get data via buffer and process data via detector)

            ResistanceBuffer myResistanceBuffer = new ResistanceBuffer();
            // Wireless places always detect in Normal mode, unlike wired places, which can use
            // QuikTap.
            ProbeDetector myProbeDetector = new ProbeDetector(ProbeDetector.ProbeDetectionModes.Normal, myResistanceBuffer)
            {
                Place = config.PlaceConfiguration.PlaceEnumValue,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.ProbeDetectDebounce),
                SlacEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.SlacEnabled),
                R50KidLL = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.R50KidLl),
                R50KidUL = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.R50KidUl),
                VOpenThreshold = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.VOpenThr),
                VShortThreshold = SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.VShortThr),
                TChrHoldoff = SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.TChrHoldoff),
                InsulationResistorZero = SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.InsulationResistorZero),
                InsulationResistorFullSpan = SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.InsulationResistorFullSpan),
                DiscardEMFForTemp = SystemConfigurator.Instance.GetParameterValue<bool>(config.PlaceConfiguration.PlaceEnumValue, ParameterName.DiscardEmfForTempProbes),
                EnabledApplications = SystemConfigurator.Instance.GetEnabledApplications(config.PlaceConfiguration.PlaceEnumValue)
            };

            //Initialize may throw exception -> check detector is OPERATIONAL!!!
            myProbeDetector.InitializeComponent();
            //Make PlaceInitiators (dummy samples for place without a wireless module)
            DriverPlaceInitiator driverPlaceInitiator = new DriverPlaceInitiator(SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue,
                    ParameterName.SampleInterval), SystemConfigurator.Instance.GetParameterValue<double>(config.PlaceConfiguration.PlaceEnumValue,
                    ParameterName.MaxNumberOfLostSamples), SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue,
                    ParameterName.MaxNumberOfLostSamplesInBuffer), SystemConfigurator.Instance.GetParameterValue<int>(config.PlaceConfiguration.PlaceEnumValue,
                    ParameterName.MaxSizeLostSamplesBuffer))
            {
                Place = config.PlaceConfiguration.PlaceEnumValue
            };
            // As in the wired flow, the buffer is subscribed before the detector so it holds each
            // sample before the detector sees it.
            driverPlaceInitiator.TransmitSample += myResistanceBuffer.DoInternalWork;
            // Same sample, delivered to the detector second.
            driverPlaceInitiator.TransmitSample += myProbeDetector.DoInternalWork;
            //Collect data using the wireless module
            SteelDataInputSource steelDataInputSource = new SteelDataInputSource();
            // Besides the sample queue, the source gets the detector's module-id callback, the
            // port's steel client and the initiator's Reset, so it can report a connected module
            // and reset the initiator.
            steelDataInputSource.InitializeSource(config, driverPlaceInitiator.AddSampleToQueue, myProbeDetector.ModuleIdConnected, _wirelessClients[skeyid], driverPlaceInitiator.Reset);
            //Start PlaceInitiator
            driverPlaceInitiator.Start();
            //Connect probe detectors to clients
            myProbeDetector.ProbeDetected += new ProbeDetector.ProbeIsDetectedEventHandler(probeDetectionAction);
            // Same hookup of the caller's actions as in the wired flow.
            myProbeDetector.ProbeReleased += new ProbeDetector.ProbeIsReleasedEventHandler(probeReleasedAction);
            // Forwards to the caller's action by its Invoke method.
            myProbeDetector.ResistanceValuesRegisteredAfterProbeRelease += registerResistanceValuesAfterProbeRelease.Invoke;
            // Recorded last, as in the wired flow, so earlier failures leave no entry for the
            // place.
            _detectors.Add(myProbeDetector);
            // The stored DriverPlaceInitiator is what SetComponentParams reinitializes with the
            // lost-sample parameters.
            PlaceInitiators.Add(config.PlaceConfiguration.PlaceEnumValue, driverPlaceInitiator);
            // Cleanup and PlaceIsActive use it through reflection.
            _sources.Add(steelDataInputSource);


        }

        /// <summary>
        /// Re-reads the detection parameters of one place from the system configuration into its
        /// running detector, without rebuilding the chain.
        /// </summary>
        public void SetComponentParams(Places place)
        {
            // The detector is found by its place, as the detector list holds only the places that
            // were configured; without a detector for the place, nothing at all is refreshed.
            ProbeDetector detector = GetDetector(place);
            if (detector != null)
            {
                // Detection mode and sample interval are fixed at creation and are not refreshed
                // here.
                detector.DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.ProbeDetectDebounce);
                detector.R50KidLL = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.R50KidLl);
                detector.R50KidUL = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.R50KidUl);
                detector.VOpenThreshold = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.VOpenThr);
                detector.VShortThreshold = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.VShortThr);
                detector.TChrHoldoff = SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.TChrHoldoff);
                detector.InsulationResistorZero = SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.InsulationResistorZero);
                detector.InsulationResistorFullSpan = SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.InsulationResistorFullSpan);
                detector.SlacEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.SlacEnabled);
                detector.DiscardEMFForTemp = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.DiscardEmfForTempProbes);
                // EnabledApplications is set before the restart call below, which checks parameter
                // changes for disabled applications.
                detector.EnabledApplications = SystemConfigurator.Instance.GetEnabledApplications(place);
                //Check parameter change for disabled applications
                detector.ReStartEvaluationForDisabledApplications();

                // A place with a detector was also added to PlaceInitiators in the same flow, so
                // this lookup finds it.
                PlaceInitiatorBase baseInitiator = PlaceInitiators[place];
                // Only wireless initiators take the lost-sample limits; PLC initiators keep their
                // settings.
                if (baseInitiator is DriverPlaceInitiator)
                {
                    (baseInitiator as DriverPlaceInitiator).ReInitializeMissingSamplesParameters(SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.MaxNumberOfLostSamples), SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.MaxNumberOfLostSamplesInBuffer), SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.MaxSizeLostSamplesBuffer));
                }
            }
        }

        /// <summary>
        /// Sends the current power-management settings to the wireless module of one place through
        /// the client manager and returns that call's result.
        /// </summary>
        public bool SetWirelessPowerMngtSettings(Places place)
        {
            //find some connection with wireless module for the given place
            
            var client = MlgClientManager.Instance;
            // The Place set here routes the operation to the module serving that place.
            var operationArgumentConfigWirelessPowerManagement_ProcessorIdle = new MlgOperationArgumentPowerManagement { Place = place };


            // Each setting is narrowed to a byte before it goes into the operation argument.
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.ActivityThresholdMotionDetection = (byte)SystemConfigurator.Instance.GetCurrentSettings().ActivityThresholdMotionDetection;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.ActivityThresholdNormal = (byte)SystemConfigurator.Instance.GetCurrentSettings().ActivityThresholdNormal;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.ActivityThresholdStandby = (byte)SystemConfigurator.Instance.GetCurrentSettings().ActivityThresholdStandby;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.DisplayBrightnessTimeout = (byte)SystemConfigurator.Instance.GetCurrentSettings().DisplayBrightness;
            // a place used for auto lance gets no sleep timeout: the module always stays active
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.ModuleSleepTimeout = (SystemConfigurator.Instance.GetCurrentPlaceChannelConfig().Find(p => p.PlaceConfiguration.PlaceEnumValue == place).PlaceConfiguration.UseForAutoLance) ? (byte)0 : (byte)SystemConfigurator.Instance.GetCurrentSettings().ModuleSleepTimeout;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.MotionDetectionSamples = (byte)SystemConfigurator.Instance.GetCurrentSettings().MotionDetectionSamples;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.MotionDetectionTime = (byte)SystemConfigurator.Instance.GetCurrentSettings().MotionDetectionTime;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.ThresholdWidth = (byte)SystemConfigurator.Instance.GetCurrentSettings().ThresholdWidth;
            // Passed as read, without a byte conversion.
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.EnableFakeSleep = SystemConfigurator.Instance.GetCurrentSettings().EnableFakeSleep;


            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.DisplaySaverTime = (byte)SystemConfigurator.Instance.GetCurrentSettings().DisplaySaverTime;
            operationArgumentConfigWirelessPowerManagement_ProcessorIdle.KeepAliveTime = (byte)SystemConfigurator.Instance.GetCurrentSettings().KeepAliveTime;

            // The operation is sent through the client manager, which delivers it to the
            // registered client for the place.
            return client.Execute(operationArgumentConfigWirelessPowerManagement_ProcessorIdle);
        }

        /// <summary>
        /// Tears down everything InitializeDAQ built, in this order: stop initiators, release and
        /// deactivate detectors, clean up sources, dispose clients, dispose drivers, unregister
        /// wired clients, then clear the data sources in the system configuration.
        /// </summary>
        public void CleanUpDataAquisitions()
        {
            //Clean up all known PlaceInitiators
            foreach(var placeInitiator in PlaceInitiators.Values)
                placeInitiator.Stop();

            //Clean up all known probe detectors
            foreach(var probeDetector in _detectors)
            {
                // Each detector is released before it is deactivated.
                probeDetector.ProbeReleasedByExternalApplication();
                probeDetector.SetProbeDetectorDeActive();
            }

            //Clear collections
            _detectors.Clear();
            // Cleared after the stop loop above, so every initiator has been stopped first.
            PlaceInitiators.Clear();
            foreach (var source in _sources)
            {
                // GetMethod without binding flags finds only a public method; a source without
                // CleanUpSource is skipped.
                MethodInfo mi = source.GetType().GetMethod("CleanUpSource");
                if (mi != null) 
                    mi.Invoke(source, null);
            }
            // After this, PlaceIsActive returns false for every place.
            _sources.Clear();

            //Dispose all wireless testmodule clients
            foreach (var client in _wirelessClients.Values)
            {
                // A failing Dispose is logged and does not stop the unregistration or the other
                // clients.
                try { client.Dispose(); }
                catch (Exception ex) { MlgLogger.Instance.WriteLogEntryAssync(ex, ex.Message, TraceEventType.Error, PriorityFilter.Clients); }
                // Unregistered by the same ID used when it was registered in CreateDriverFlow.
                MlgClientManager.Instance.UnregisterClient(client.ID);
            }
            _wirelessClients.Clear();

            // Scoreboard clients follow the same dispose, log and unregister pattern.
            foreach (var client in _wirelessScoreboardClients)
            {
                try { client.Dispose(); }
                catch (Exception ex) { MlgLogger.Instance.WriteLogEntryAssync(ex, ex.Message, TraceEventType.Error, PriorityFilter.Clients); }
                // Uses Id, the key used when the scoreboard client was registered in
                // InitializeDAQ.
                MlgClientManager.Instance.UnregisterClient(client.Id);
            }
            // Clients are emptied before the drivers they were built on are disposed.
            _wirelessScoreboardClients.Clear();

            // Dispose all hardware drivers
            _wirelessDriverManager.DisposeDrivers();

            //Dispose all wired testmodule clients
            foreach (var client in _wiredClients.Values)
            {
                // Wired clients are only unregistered, not disposed.
                MlgClientManager.Instance.UnregisterClient(client.UniqueClientGuid);
            }
            _wiredClients.Clear();

            //Clear collection
            SystemConfigurator.Instance.ClearDataSources();
        }

        /// <summary>
        /// Does nothing when the place has no detector.
        /// </summary>
        public void ProbeReleasedByExternalApplication(Places place)
        {
            // Finds the first detector whose Place matches; there is one per configured place.
            ProbeDetector foundDetector = _detectors.Find(delegate(ProbeDetector d) { return d.Place == place; });
            if (foundDetector != null)
            {
                foundDetector.ProbeReleasedByExternalApplication();
            }
        }

        public void ActivateProbeDetector(Places place)
        {
            // Same place lookup as above; an unknown place is ignored.
            ProbeDetector foundDetector = _detectors.Find(delegate(ProbeDetector d) { return d.Place == place; });
            if (foundDetector != null)
            {
                // Passes false to SetProbeDetectorActive.
                foundDetector.SetProbeDetectorActive(false);
            }
        }

        public void DeactivateProbeDetector(Places place)
        {
            // Same place lookup; an unknown place is ignored.
            ProbeDetector foundDetector = _detectors.Find(delegate(ProbeDetector d) { return d.Place == place; });
            if (foundDetector != null)
            {
                foundDetector.SetProbeDetectorDeActive();
            }
        }

        /// <summary>
        /// Returns the IsActive value of the first source whose CurrentPlace equals the place, and
        /// false when no source matches, for example after cleanup.
        /// </summary>
        public bool PlaceIsActive(Places place)
        {
            foreach (var source in _sources)
            {
                // Each source must expose public CurrentPlace and IsActive properties, read here
                // by reflection.
                if ((Places)source.GetType().GetProperty("CurrentPlace").GetValue(source, null) == place)
                    return (bool)source.GetType().GetProperty("IsActive").GetValue(source, null);
            }
            return false;
        }

        /// <summary>
        /// Returns the single detector built for the place, or null for an unknown place.
        /// </summary>
        public ProbeDetector GetDetector(Places place)
        {
            // Searches by Place, as the list holds only the configured places. An unknown place
            // gives null.
            return _detectors.Find(delegate(ProbeDetector d) { return d.Place == place; });
        }

        /// <summary>
        /// Returns null when the place is served by a DriverPlaceInitiator.
        /// </summary>
        public PlcPlaceInitiator GetPlcPlaceInitiator(Places place)
        {
            PlaceInitiatorBase baseInitiator = PlaceInitiators[place];
            if (baseInitiator is PlcPlaceInitiator)
            {
                return (PlcPlaceInitiator)baseInitiator;
            }
            return null;
        }

        /// <summary>
        /// Returns the key of one wireless client, for example "COM4", or an empty string when none
        /// is registered.
        /// </summary>
        public string GetWirelessComPort()
        {
            if (_wirelessClients != null && _wirelessClients.Count > 0)
            {
                return _wirelessClients.First().Key;
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up the client by PLC port number, the key set in CreatePlcFlow.
        /// </summary>
        public MlgClientWired GetWiredClient(int portId)
        {
            return _wiredClients[portId];
        }
        /// <summary>
        /// Maps a probe type letter to a ProbeType and asks the Place1 detector to switch to it;
        /// this only applies when that detector is not in Normal mode.
        /// </summary>
        public void TriggerProbeTypeChange(ProbeTypeChar probeTypeChar)
        {
            // Reads the detector of Places.Place1; without one, the call does nothing.
            ProbeDetector placeAHolder = _detectors.FirstOrDefault(d => d.Place == Places.Place1);
            if (placeAHolder == null) return;

            // Normal mode only logs a warning and returns, so a probe type change reaches only a
            // detector in QuikTap mode.
            if (placeAHolder.ProbeDetectionMode == ProbeDetector.ProbeDetectionModes.Normal)
            {
                MlgLogger.Instance.WriteLogEntryAssync(string.Format("ProbeDetector configured as Mode={0}", placeAHolder.ProbeDetectionMode), CategorySource.CoreFunctions, TraceEventType.Warning, PriorityFilter.Data);
                return;
            }

            ProbeType newProbeType;
            // T, S, E and N map to Temperature, CeloxSlac, EconOCarb and NoProbe; any other letter
            // throws ArgumentOutOfRangeException.
            switch (probeTypeChar)
            {
                case ProbeTypeChar.T:
                    newProbeType = ProbeType.Temperature;
                    break;
                case ProbeTypeChar.S:
                    newProbeType = ProbeType.CeloxSlac;
                    break;
                case ProbeTypeChar.E:
                    newProbeType = ProbeType.EconOCarb;
                    break;
                case ProbeTypeChar.N:
                    // Maps to NoProbe so the switch completes, but the check below sends no change
                    // for it.
                    newProbeType = ProbeType.NoProbe;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("probeTypeChar", probeTypeChar, null);
            }


            //Trigger detection of the new probe type
            if (newProbeType != ProbeType.NoProbe)
                placeAHolder.TriggerProbeTypeChange(newProbeType);

        }

        /// <summary>
        /// Returns DetectedProbeType of the Places.Place1 detector, or NoProbe when none is
        /// configured.
        /// </summary>
        public ProbeType CurrentProbe(Places place)
        {
            ProbeDetector placeAHolder = _detectors.FirstOrDefault(d => d.Place == Places.Place1);
            if (placeAHolder == null) return ProbeType.NoProbe;

            return placeAHolder.DetectedProbeType;
        }
    }
}
