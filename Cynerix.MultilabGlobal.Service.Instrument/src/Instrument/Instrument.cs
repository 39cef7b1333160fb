/*
 * Keeps one shared Instrument, reached through Instance, that starts the internal message clients
 * and the data acquisition factory and then reacts to probe events for each measuring place.
 * InitializeInstrument registers the clients and builds either the factory or a file-feed
 * simulation. It then finishes setup on a thread-pool work item, which arms the probe detectors
 * once the hardware check and first-boot activation are done. When a detector reports a probe,
 * probeDetector_ProbeDetected chooses and configures an application from the probe type and
 * per-place parameters, wires its events and stores it in Applications. Later done, wire-break and
 * release callbacks detach that application and either re-arm or release the detector. The
 * Applications map, the ManualDisabledPlaces bag and the latest measurement ids are the state
 * these callbacks share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Cynerix.iM2.General.Utils;
using Cynerix.iM2.Level2;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Clients.InternalClients.Cloud;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.Hardware.Components;
using Cynerix.MultilabGlobal.Licensing;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application;
using Cynerix.MultilabGlobal.Service.DdlApplication;
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.Component;
using Cynerix.MultilabGlobal.Service.Instrument.PlaceInitiator;
using Cynerix.MultilabGlobal.Service.Simulation.Feeder;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using Cynerix.MultilabGlobal.Service.UserWarnings;

using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Service.Instrument.Instrument
{
    /// <summary>
    ///     provides access to all used hardware components of the sensorlab instrument
    /// </summary>
    public class Instrument : InstrumentBase
    {
        /// <summary>
        /// Created by InitializeInstrument or by ResetDaq, and stays null when the instrument
        /// starts without data acquisition. That is why most methods below test it before use.
        /// </summary>
        public DataAquisitionFactory Factory;

        /// <summary>
        ///     Firmware policy during sensorlab start procedure when no Beckhoff PC is connected:
        ///     For test purpose a simulation of level2 and data aquisition system is started
        /// </summary>
        public bool IsConnectedToDAQ;

        /// <summary>List of done measurement process/ not done measurement processes</summary>
        public ConcurrentDictionary<Places, ApplicationBase> Applications = new ConcurrentDictionary<Places, ApplicationBase>();

        /// <summary>List of places that are disabled because they were manually taken over</summary>
        public ConcurrentBag<Places> ManualDisabledPlaces = new ConcurrentBag<Places>();

        /// <summary>Configurable hardware that has to be checked first</summary>
        public HardwareManager HardwareManagerInstance;

        /// <summary>
        ///     List of internal MLG clients are constantly existing for service lifetime controlling the sensorlab
        ///     firmware state machine and control the external communications.
        /// </summary>
        private List<MlgClientInternal> _internalClients = new List<MlgClientInternal>();

        public TwincatHeartbeatChecker TwincatChecker = new TwincatHeartbeatChecker();

        /// <summary>
        /// Assigned only on the simulation path of InitializeInstrument; otherwise it stays null.
        /// </summary>
        public SimulatorFileFeed fileFeedSimulation;

        private InstrumentType _instrumentType;
        /// <summary>
        /// Maps each place to the measurement id taken from its application at probe release. The
        /// insulation data that arrives after the release reads this id and clears it, so each id
        /// is used at most once.
        /// </summary>
        private Dictionary<Places, int?> _latestMeasurementIds;
        /// <summary>
        /// Kept so that ResetDaq and StartDAQ can hand the same sender to a new or re-initialized
        /// factory.
        /// </summary>
        private MlgClientRemoteViewerSender _mlgClientRemoteViewerSender;
        /// <summary>
        /// Probe type chosen through TriggerProbeTypeChange. TriggerQuikTapStart uses it when
        /// Place1 has no real probe.
        /// </summary>
        private ProbeTypeChar _probeTypeChar;
        /// <summary>
        /// Set to true only while TriggerQuikTapCalibration waits for the forced probe change. A
        /// Celox application created in that window starts in calibration mode.
        /// </summary>
        private bool _quikTapCalibration;

        /// <summary>
        /// The instrument type has to be cached before the hardware manager is created, because
        /// HardwareManager.Create reads InstrumentType.
        /// </summary>
        public Instrument()
        {
            // This throws if the registry read fails, which makes the constructor, and so the
            // first use of Instance, fail as well.
            CacheInstrumentType();
            HardwareManagerInstance = HardwareManager.Create(InstrumentType);
            // Only Place1 and Place2 are preloaded with null, so the release and insulation
            // handlers can read those keys without a check.
            _latestMeasurementIds = new Dictionary<Places, int?>
            {
                { Places.Place1, null },
                { Places.Place2, null }
            };
        }

        /// <summary>
        /// Nested.factory is a static readonly field, so the runtime creates the single Instrument
        /// during type initialization of Nested. That happens before the first read of Instance.
        /// </summary>
        public static Instrument Instance => Nested.factory;

        public QuikTapHeartBeat QuikTapHeartBeat { get; } = new QuikTapHeartBeat();

        /// <summary>
        /// Filled on the start-up background work item, so it is null until that item has read the
        /// adapter settings.
        /// </summary>
        public LANSettings LANSettings { get; internal set; }

        /// <summary>
        /// The call returns as soon as the clients and the factory or simulation exist. The
        /// hardware test, state changes, detector arming and monitoring start continue later on a
        /// thread-pool thread.
        /// </summary>
        public override void InitializeInstrument(Collection<DataSourceConfiguration> config, bool startBeckhoffCommunication = false,
                                                  bool simulateMeasurements = false)
        {
            ThreadPool.SetMaxThreads(50, 50); // legacy setting.

            // Simulation takes precedence. With simulateMeasurements true, IsConnectedToDAQ is
            // false even when startBeckhoffCommunication is also true.
            if (simulateMeasurements)
            {
                IsConnectedToDAQ = false;
            }
            else
            {
                IsConnectedToDAQ = startBeckhoffCommunication;
            }

            // These clients are registered on every start, whatever the DAQ mode. Clients that
            // talk to the control hardware are added only further down.
            NewInternalClient(new MlgClientLevel2StatusByteLogger());
            NewInternalClient(new MlgClientLevel2());
            NewInternalClient(new MlgClientCloudCommunication());
            NewInternalClient(new MlgClientLevel2SetActivator());
            // The remote viewer sender is kept in a field as well as registered, because every
            // factory created later receives this same instance.
            _mlgClientRemoteViewerSender = new MlgClientRemoteViewerSender();
            NewInternalClient(_mlgClientRemoteViewerSender);

            if (startBeckhoffCommunication)
            {
                NewInternalClient(new MlgClientSystemManager());
                NewInternalClient(new MlgClientStatusAndDigitalIO());
            }

            // A factory is also built without hardware communication when the
            // OveruleConnectDAQWireless setting is true and every place is configured as wireless.
            // Because All returns true on an empty sequence, an empty config with the setting on
            // also takes this branch.
            if (startBeckhoffCommunication || (ConfigurationFile.readBool("OveruleConnectDAQWireless", false) && config.All(c => c.PlaceConfiguration.DataSource.PlaceInputPreset.WiredWireless == PlaceType.Wireless)))
            {
                // The cold junction of the wireless modules is judged by the system manager too; a
                // wireless-only instrument (no Beckhoff communication) registers it here.
                if (!startBeckhoffCommunication)
                {
                    NewInternalClient(new MlgClientSystemManager());
                }

                // The factory receives the three probe callbacks of this class. These callbacks
                // are the only route by which detections and releases reach the application logic.
                Factory = new DataAquisitionFactory(_mlgClientRemoteViewerSender, new Collection<DataSourceConfiguration>(config),
                                                                      probeDetector_ProbeDetected, probeDetector_ProbeReleased, probeDetector_RegisterInsulationDataAfterProbeRelease);

                if (startBeckhoffCommunication)
                {
                    // Lance input limits are configured only with hardware communication. The
                    // detection handler later reads LanceInputManager's per-place min and max
                    // positions.
                    LanceInputManager.Configure();
                }
            }
            else if (simulateMeasurements)
            {
                // The simulation reads its directory on a separate thread. An empty or missing
                // SimulationDirectory setting leaves the thread with nothing to do.
                fileFeedSimulation = new SimulatorFileFeed();
                var thread = new Thread(() =>
                    {
                        var directory = ConfigurationFile.readString("SimulationDirectory", string.Empty);
                        if (!string.IsNullOrEmpty(directory))
                        {
                            fileFeedSimulation.SimulateDirectory(directory, true);
                        }
                    });
                thread.Start();
            }

            // Later start-up steps run off the caller's thread. The finally block makes sure the
            // state returns to Normal and the detectors are armed even when the LAN read or the
            // hardware test throws.
            ThreadPool.QueueUserWorkItem(_unused =>
                {
                    try
                    {
                        LANSettings = LanNetworkAdapterManager.GetLANSettings();

                        // The instrument is held in ManualControl while the hardware test runs.
                        // The finally block below switches it back to Normal.
                        InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "hardwaretestaction");
                        var performHardwareCheck = ConfigurationFile.readBool("PerformHardwareCheck", true);
                        // The hardware test needs both hardware communication and the
                        // PerformHardwareCheck setting, which defaults to true. A
                        // non-short-circuit & is used here, so both operands are always evaluated.
                        if (startBeckhoffCommunication & performHardwareCheck)
                        {
                            var settings = SettingsDetails.GetSettingsByVersionId(SettingsVersion.GetCurrentVersionId());
                            Instance.HardwareManagerInstance.ExecuteTest(settings);

                            // The MAC addresses are read only after the hardware test, and only on
                            // this same hardware path.
                            MlgClientProfinet.ReadMacAddresses();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Hardware Test", TraceEventType.Error, PriorityFilter.Service);
                    }
                    finally
                    {
                        // Normal is set here before any detector is armed, so detections only
                        // start once the manual-control phase is over.
                        InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal, string.Empty);

                        // With no factory, as in simulation or without DAQ, no detector is armed
                        // and no database maintenance warning is checked.
                        if (Factory != null)
                        {
                            Factory.ActivateProbeDetector(Places.Place1);
                            Factory.ActivateProbeDetector(Places.Place2);

                            // A maintenance need is reported once for each of the two places, so
                            // both places show the warning.
                            if (Measurement.DatabaseMaintenanceRequired())
                            {
                                UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired,
                                                                       Places.Place1);
                                UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired,
                                                                       Places.Place2);
                            }
                        }

                        // The first-boot check runs only with hardware communication. The mere
                        // presence of the SENSORLAB_FIRST_BOOT value under HKLM\SOFTWARE triggers
                        // activation of the current settings version; its content is not read.
                        if (startBeckhoffCommunication)
                        {
                            LanMonitor.Instance.StartMonitoringEthernetSwitches();

                            try
                            {
                                // The registry view matches the operating system's bitness, so a
                                // 32-bit process on a 64-bit system still reads the 64-bit
                                // SOFTWARE hive.
                                var platformFlag = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                                var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, platformFlag);
                                var root = baseKey.OpenSubKey("SOFTWARE");
                                var value = root?.GetValue("SENSORLAB_FIRST_BOOT");

                                if (root != null && value != null)
                                {
                                    MlgLogger.Instance.WriteLogEntryAssync("activating the current set", CategorySource.General,
                                                                           TraceEventType.Information, PriorityFilter.Service);
                                    // Activation uses the current version id. Any failure is
                                    // logged by the catch below and does not stop the remaining
                                    // start-up steps.
                                    VersionSetActivator.Activate(SettingsVersion.GetCurrentVersionId(), true);
                                    MlgLogger.Instance.WriteLogEntryAssync("current set activated", CategorySource.General,
                                                                           TraceEventType.Information, PriorityFilter.Service);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                MlgLogger.Instance.WriteLogEntryAssync(ex, "Activation current version", TraceEventType.Error, PriorityFilter.Service);
                            }
                            finally
                            {
                                // The marker value is removed in finally, whether or not the
                                // activation succeeded, so activation is attempted only on the
                                // first start that sees it.
                                try
                                {
                                    var platformFlag = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                                    var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, platformFlag);
                                    // The key is opened writable here, because the read above used
                                    // a read-only handle that cannot delete values.
                                    var root = baseKey.OpenSubKey("SOFTWARE", true);

                                    root?.DeleteValue("SENSORLAB_FIRST_BOOT");
                                }
                                catch (System.Exception ex)
                                {
                                    MlgLogger.Instance.WriteLogEntryAssync(ex, "Remove reg key after activation current version", TraceEventType.Error, PriorityFilter.Service);
                                }
                            }
                        }

                        // These steps run on every start, after the detectors are armed and after
                        // any first-boot activation, so the settings that are dispatched include
                        // an activated set.
                        LevelTwoManager.DispatchSettings();
                        LanMonitor.Instance.StartMonitoringAdapters();
                        InstrumentStateManager.Instance.StartMeasurementIntervalTimers();

                        // Tells the registered clients that the cloud settings changed, so they
                        // pick up the current cloud configuration once start-up finishes.
                        Clients.Classes.MlgClientManager.Instance.Execute(new MlgOperationArgumentCloudSettingsChanged());
                    }
                });
        }

        /// <summary>
        /// Runs when the factory reports a probe on a place. It builds at most one application from
        /// the probe type and the per-place parameters, wires it to the detector and the place
        /// initiator, and starts it. If a step fails, the same handler takes the subscriptions back
        /// apart. Returning without an application means the detector was re-armed, turned off or
        /// left as it was.
        /// </summary>
        private void probeDetector_ProbeDetected(Places place, ProbeDetector detector, ProbeType type, double lanceInsulationValue,
                                                 List<double> resistanceValues, bool forcedByLevel2)
        {
            // A manually taken-over place never starts an application. The detector is told the
            // probe was released externally, so it does not keep reporting the probe.
            if (ManualDisabledPlaces.Contains(place))
            {
                //This might happen when a sensor is still attached but has not been registered for release yet but the application moved to low power mode. And the manual control tampers with extended DAQ
                //ticks and trigger a application
                MlgLogger.Instance.WriteLogEntryAssync(@"Instrument.probeDetector_ProbeDetected->ProbeDetected but Place is disabled", CategorySource.Process,
                                                       TraceEventType.Information, PriorityFilter.Developer);
                // The probe is marked released rather than the detector being deactivated, which
                // leaves the place ready once manual control ends.
                detector.ProbeReleasedByExternalApplication();

                return;
            }

            // Most probe types need an operational cold junction. CeloxSlac and EconOCarb are
            // exempt. For example, a Celox probe on a place whose cold junction is in any other
            // state turns the detector off and returns before any application is built.
            if (SystemComponentStateManager.Current.GetCjState(place) != SystemComponentState.Operational && type != ProbeType.CeloxSlac && type != ProbeType.EconOCarb)
            {
                MlgLogger.Instance.WriteLogEntryAssync($@"{nameof(Instrument)}.{nameof(probeDetector_ProbeDetected)}->{type} detected but CJC is not operational and ProbeType requires CJC", CategorySource.Process,
                                                       TraceEventType.Information, PriorityFilter.Developer);
                detector.SetProbeDetectorActive(false);
                return;
            }

            // initializeSucceeded is set to true only in branches that built and configured an
            // application. The wiring block below relies on app being non-null whenever this flag
            // is true.
            var initializeSucceeded = false;
            ApplicationBase app = null;

            switch (type)
            {
                //for the time being: if a thermocouple wire is connected, we assume that there is a Celox probe connected
                case ProbeType.Temperature:
                // A Temperature probe falls through to this label, so a thermocouple signal is
                // handled exactly like a Celox probe.
                case ProbeType.Celox:
                {
                    // When Celox is disabled for the place, the else branch re-arms the detector
                    // so that a later probe can still be detected.
                    if (SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.EnableCelox))
                    {
                        //Mode 2 application
                        //if a signal is found on the power channel, the celox process will start up
                        app = new CeloxApplication.Application.CeloxApplication(place,
                                                           HeatNumberServerManager.Instance[place].NextHeatNumber);

                        // The cast gives typed access to the Celox-only settings. All of them are
                        // copied from the place's parameters before the application is wired up.
                        var celox = (CeloxApplication.Application.CeloxApplication) app;
                        celox.MaxCeloxMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.MaxCeloxMeasurementTime);
                        celox.MaxTemperatureMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.MaxTemperatureMeasurementTime);
                        celox.SecondaryChannelTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.SecondaryChannelTime);
                        celox.ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ShowGreenLightDuringMeasurement);
                        celox.FixedMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.FixedMeasurementTime);
                        celox.BathLevelEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEnabled);
                        // The lance limits come from LanceInputManager's per-place tables, which
                        // the hardware path of InitializeInstrument configured.
                        celox.MinValidLancePosition = LanceInputManager.MinValidLancePosition[place];
                        celox.MaxValidLancePosition = LanceInputManager.MaxValidLancePosition[place];

                        // Bath level EMF settings are copied only when three things hold: the
                        // preset maps to the steel slag level application type, the license status
                        // is Ok or Warning, and the data-source check below passes. In any other
                        // case a warning is logged and the four EMF settings are not set.
                        if (SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEmf_Enabled))
                        {
                            // Determine applicationType to figure out whether a DDL or an Supertemp-Metrolab BathHeight Measurement should happen
                            var applicationType = CeloxApplicationTypeHelper.ConvertToTelegramApplicationType(
                                SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.CeloxParameterPresetMode));

                            var isLWIMeasurementEnabled_ForDdl = applicationType == TelegramApplicationType.ApplicationTypeSteelSlagLevel ||
                                                                 applicationType == TelegramApplicationType.ApplicationTypeSteelSlagLevel;

                            // Determine licenseStatus
                            var licenseManager = new SensorlabLicenseManager();
                            licenseManager.Initialize();
                            var status = licenseManager.Report.Status;

                            // Warning counts as licensed here, so a license in its warning period
                            // still enables the EMF evaluation.
                            var hasDdlLicense = status == LicenseStatus.Ok ||
                                                status == LicenseStatus.Warning;

                            var hasBathLevelEmfCapabilities = isLWIMeasurementEnabled_ForDdl && hasDdlLicense;
                            // Besides deciding capability, the license status also updates the
                            // place's license warnings each time a Celox probe is detected with
                            // EMF enabled.
                            switch (status)
                            {
                                case LicenseStatus.InvalidFile:
                                case LicenseStatus.Expired:
                                case LicenseStatus.DifferentHardwareId:
                                // (an invalid format is InvalidFile too, the first label above)
                                case LicenseStatus.NotAvailable:
                                    UserWarningManager.Instance.LogWarning(UserWarningType.LicenseInvalid, place);
                                    UserWarningManager.Instance.RemoveWarning(UserWarningType.LicenseStatusWarning, place);
                                    break;
                                case LicenseStatus.Ok:
                                    UserWarningManager.Instance.RemoveWarning(UserWarningType.LicenseInvalid, place);
                                    UserWarningManager.Instance.RemoveWarning(UserWarningType.LicenseStatusWarning, place);
                                    break;
                                case LicenseStatus.Warning:
                                    UserWarningManager.Instance.LogWarning(UserWarningType.LicenseStatusWarning, place);
                                    break;
                                default:
                                    // Any status without a label throws here, before the try block
                                    // further down, so the exception leaves this callback and no
                                    // application is stored.
                                    throw new ArgumentOutOfRangeException();
                            }

                            //Determine DataSourceType
                            var connectedToWirelessModule = false;
                            // These two values only feed the capability check and the skip log
                            // message; they are not passed to the application.
                            var usedDataSourceType = DataSourceType.Unknown;
                            var placeType = SystemConfigurator.Instance.GetCurrentPlaceInformation(place).PlaceType;
                            // A Wired place sets the flag too, so for wired places only the
                            // application type and the license decide EMF capability.
                            if (placeType == PlaceType.Wired)
                            {
                                usedDataSourceType = DataSourceType.Wired;
                                connectedToWirelessModule = true;
                            }

                            // A wireless place asks the client manager for its connected module.
                            // Only a WirelessSteel module makes the place qualify.
                            if (placeType == PlaceType.Wireless)
                            {
                                // Retrieve wireless modukle info
                                var message = new MlgOperationArgumentGetWirelessModules { Place = place };
                                Clients.Classes.MlgClientManager.Instance.Execute(message);

                                if (message.ConnectedModule != null && message.ConnectedModule.ModuleType == DataSourceType.WirelessSteel)
                                {
                                    connectedToWirelessModule = true;
                                }

                                // With no connected module, the data source is logged as Unknown.
                                usedDataSourceType = message.ConnectedModule?.ModuleType ?? DataSourceType.Unknown;
                            }

                            // Example: a wireless place with a WirelessSteel module, Warning
                            // license status and a slag-level preset copies all four EMF settings.
                            // The same place with an Expired license logs the skip message,
                            // including the status.
                            if (hasBathLevelEmfCapabilities && connectedToWirelessModule)
                            {
                                celox.BathLevelEmfQualityOneEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEmfQualityOneEnabled);
                                celox.BathLevelEmfQualityTwoEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEmfQualityTwoEnabled);
                                celox.BathLevelEmf_EmfEvalWindowOffsetEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEmf_EmfEvalWindowOffsetEnabled);
                                celox.BathLevelEmf_EmfEvalWindowOffset = SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.BathLevelEmf_EmfEvalWindowOffset);
                            }
                            else
                            {
                                MlgLogger.Instance.WriteLogEntryAssync($@"Skipping BathLevelEmf detection: PlaceType={placeType}|ApplicationType={applicationType}|LicenseStatus={status}|DataSource={usedDataSourceType}", CategorySource.Process, TraceEventType.Warning, PriorityFilter.Developer);
                            }
                        }

                        // During a calibration trigger, the Celox run switches to calibration mode
                        // and FixedMeasurement is cleared, overriding the value just read from the
                        // parameters.
                        if (_quikTapCalibration)
                        {
                            celox.QuikTapCalibrationMode = true;
                            celox.FixedMeasurement = false;
                        }

                        initializeSucceeded = true;
                    }
                    else
                    {
                        detector.SetProbeDetectorActive(true);
                    }
                }

                    break;

                case ProbeType.Ddl:
                {
                    // Single throws unless exactly one channel configuration exists for this
                    // place.
                    var dataSourcePlaceConfig = SystemConfigurator.Instance.GetCurrentPlaceChannelConfig().Single(x => x.PlaceConfiguration.PlaceEnumValue == place);
                    var currentPlaceInformation = dataSourcePlaceConfig.PlaceConfiguration;


                    var wiredWireless = currentPlaceInformation.DataSource.PlaceInputPreset.WiredWireless;
                    var useForAutoLance = dataSourcePlaceConfig.PlaceConfiguration.UseForAutoLance;

                    // With DDL disabled, the detector is re-armed and no application starts.
                    if (SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.EnableDDL))
                    {
                        //Mode 1 application
                        //if a signal is found on the power channel, the celox process will start up

                        if (wiredWireless == PlaceType.Wireless && !useForAutoLance)
                        {
                            // A wireless place that is not used for the automatic lance gets no
                            // DDL application. The detector is re-armed and a DdlPluginIpConflict
                            // warning is raised for the place.
                            detector.SetProbeDetectorActive(true);

                            UserWarningManager.Instance.LogWarning(UserWarningType.DdlPluginIpConflict, place);
                        }
                        else
                        {
                            // The DDL application receives the place's next heat number and the
                            // lance position limits, the same way as the Celox and TapTip
                            // applications.
                            app = new DdlApplication.DdlApplication(place,
                                                               HeatNumberServerManager.Instance[place].NextHeatNumber);
                            ((DdlApplication.DdlApplication) app).MinValidLancePosition = LanceInputManager.MinValidLancePosition[place];
                            ((DdlApplication.DdlApplication) app).MaxValidLancePosition = LanceInputManager.MaxValidLancePosition[place];

                            initializeSucceeded = true;
                        }
                    }
                    else
                    {
                        detector.SetProbeDetectorActive(true);
                    }
                }

                    break;

                case ProbeType.CeloxSlac:
                {
                    // SlacMode is stored as an int parameter and cast to the enum. EnableFiltering
                    // and EnableAverageFiltering come from two separate parameters.
                    if (SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.SlacEnabled))
                    {
                        app = new SlacApplication(place,
                                                  HeatNumberServerManager.Instance[place].NextHeatNumber);
                        ((SlacApplication) app).EnableFiltering = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.SlacFilteringEnabled);
                        ((SlacApplication) app).EnableAverageFiltering = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.SlacAverageFilteringEnabled);
                        ((SlacApplication) app).MaxSlacMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.SlacMaximumMeasurementTime);
                        ((SlacApplication) app).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ShowGreenLightDuringMeasurement);
                        ((SlacApplication) app).SlacMode = (SlacMode) SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.SlacMode);

                        initializeSucceeded = true;
                    }
                    else
                    {
                        detector.SetProbeDetectorActive(true);
                    }
                }

                    break;

                case ProbeType.Taptip:
                {
                    // The TapTip application uses fixed-dip and maximum times from its own
                    // parameters, but shares ShowGreenLightDuringMeasurement and BathLevelEnabled
                    // with Celox.
                    if (SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.EnableTapTip))
                    {
                        app = new TapTipApplication.Application.TapTipApplication(place, HeatNumberServerManager.Instance[place].NextHeatNumber);
                        ((TapTipApplication.Application.TapTipApplication) app).FixedDipTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.TapTipFixedDipTime);
                        ((TapTipApplication.Application.TapTipApplication) app).MaxMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.TapTipMaximumMeasurementTime);
                        ((TapTipApplication.Application.TapTipApplication) app).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ShowGreenLightDuringMeasurement);
                        ((TapTipApplication.Application.TapTipApplication) app).FixedMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.TapTipFixedMeasurement);
                        ((TapTipApplication.Application.TapTipApplication) app).BathLevelEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEnabled);
                        ((TapTipApplication.Application.TapTipApplication) app).MinValidLancePosition = LanceInputManager.MinValidLancePosition[place];
                        ((TapTipApplication.Application.TapTipApplication) app).MaxValidLancePosition = LanceInputManager.MaxValidLancePosition[place];

                        initializeSucceeded = true;
                    }
                    else
                    {
                        detector.SetProbeDetectorActive(true);
                    }
                }

                    break;

                case ProbeType.EconOCarb:
                {
                    // EconoCarb skips the cold-junction check above.
                    if (SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.EnableEconoCarb))
                    {
                        app = new EconoCarbApplication.Application.EconoCarbApplication(place, HeatNumberServerManager.Instance[place].NextHeatNumber);
                        ((EconoCarbApplication.Application.EconoCarbApplication) app).FixedDipTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.EconoCarbFixedDipTime);
                        ((EconoCarbApplication.Application.EconoCarbApplication) app).MaxMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(place, ParameterName.EconoCarbMaximumMeasurementTime);
                        ((EconoCarbApplication.Application.EconoCarbApplication) app).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ShowGreenLightDuringMeasurement);
                        ((EconoCarbApplication.Application.EconoCarbApplication) app).FixedMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.EconoCarbFixedMeasurement);

                        initializeSucceeded = true;
                    }
                    else
                    {
                        // When EconoCarb is disabled, the detector also restarts its evaluation
                        // after being re-armed, which the other disabled branches do not do.
                        detector.SetProbeDetectorActive(true);
                        detector.ReStartEvaluationForDisabledApplications();
                    }
                }

                break;

                // An unsupported probe type is only logged. No application is built and the
                // detector is left as it is.
                default:
                    MlgLogger.Instance.WriteLogEntryAssync($@"ProbeType {type} detected. This probetype is not supported.", CategorySource.Unknown, TraceEventType.Error, PriorityFilter.Developer);
                    break;
            }

            // This flag lets app_ApplicationDone tell a run started by Level 2 from one started by
            // a physical probe when QuikTap mode is on.
            if (app != null)
            {
                app.ProbeTypeFromLevel2 = forcedByLevel2;
            }

            // All event subscriptions are made before the application is stored and started. That
            // way the catch block can take back each subscription if ADC setup or initialization
            // throws.
            if (initializeSucceeded)
            {
                try
                {
                    // The application receives live samples straight from the detector. The
                    // probe-detection buffer goes through the one-shot handler below, which
                    // forwards it.
                    detector.TransmitSample += app.SampleArrived;
                    detector.TransmitProbeDetectorBuffer += detector_TransmitProbeDetectorBuffer;

                    // Link problems on the place abort the running application. These
                    // subscriptions are removed again on probe release or start failure.
                    Factory.PlaceInitiators[place].BadReceptionSignal += Instrument_BadReceptionSignal;
                    Factory.PlaceInitiators[place].SamplesLost += Instrument_SamplesLost;
                    app.WireBreak += app_WireBreak;
                    app.ApplicationDone += app_ApplicationDone;

                    app.Probe = type;

                    // Insulation values taken at detection time are attached only when resistance
                    // values exist. Two channels are read from the list.
                    if (resistanceValues != null && resistanceValues.Count > 0)
                    {
                        app.SetInsulationCheck(new MeasurementInsulationCheck
                        {
                            MeasuredTime = DateTime.Now,
                            InsulationValue = lanceInsulationValue,
                            ResistanceChannel0 = resistanceValues[0],
                            ResistanceChannel1 = resistanceValues[1]
                        });
                    }

                    // The data source is linked to the measurement before the application is
                    // stored in Applications and before its ADC is configured.
                    app.LinkDataSourceToMeasurement();

                    // An application still stored for this place is detached from the detector and
                    // its events, then stopped, so that it cannot keep receiving samples beside
                    // the new one.
                    if (Applications.TryRemove(place, out var oldApplication))
                    {
                        if (oldApplication != null)
                        {
                            try
                            {
                                detector.TransmitSample -= oldApplication.SampleArrived;
                                oldApplication.WireBreak -= app_WireBreak;
                                oldApplication.ApplicationDone -= app_ApplicationDone;

                                oldApplication.StopProcessingSamples();

                                MlgLogger.Instance.WriteLogEntryAssync("*** Probe detected, but a phantom application was still in memory. This application is now decoupled from memory. ***",
                                                                       CategorySource.Process, TraceEventType.Warning, PriorityFilter.Developer);
                            }
                            catch (System.Exception ex)
                            {
                                MlgLogger.Instance.WriteLogEntryAssync(ex, $@"Failure releasing phantom application from memory:", TraceEventType.Error, PriorityFilter.Developer);
                            }
                        }
                    }

                    // TryAdd succeeds here because any earlier entry for the place was removed
                    // just above.
                    Applications.TryAdd(place, app);

                    using (new ExecutionLogger($@"Initialing Application for probe {type} (configuring ADC, init components, show green lamp at the end)", CategorySource.Process))
                    {
                        // A false result from the ADC setup is turned into an exception, so it
                        // goes through the same rollback as any other initialization failure.
                        if (!app.SetApplicationAdc())
                        {
                            throw new System.Exception(@"ADC settings failed");
                        }

                        app.InitializeApplication();
                    }


                    MlgLogger.Instance.WriteLogEntryAssync($@"*** {type} probe detected and {type} application started ***", CategorySource.Process,
                                                           TraceEventType.Information, PriorityFilter.Operator);
                }
                catch (System.Exception ex)
                {
                    // The rollback undoes the wiring above, drops the stored application, stops
                    // it, resets its ADC and turns the detector off. An ApplicationStartFailure
                    // warning is then raised for the place.
                    detector.TransmitSample -= app.SampleArrived;

                    Factory.PlaceInitiators[place].BadReceptionSignal -= Instrument_BadReceptionSignal;
                    Factory.PlaceInitiators[place].SamplesLost -= Instrument_SamplesLost;

                    app.WireBreak -= app_WireBreak;
                    app.ApplicationDone -= app_ApplicationDone;

                    if (Applications.ContainsKey(place))
                    {
                        Applications.TryRemove(place, out var _);
                    }

                    app.StopProcessingSamples();
                    app.ResetAdc();
                    // The detector is switched off rather than re-armed, so the place stays idle
                    // until the probe is released.
                    detector.SetProbeDetectorActive(false);

                    // Activate probe removal
                    UserWarningManager.Instance.LogWarning(UserWarningType.ApplicationStartFailure, place);

                    MlgLogger.Instance.WriteLogEntryAssync(ex, $@"Initializing application with probe {type} failed. Probe removal enabled.", TraceEventType.Error, PriorityFilter.Service);
                }
            }
        }

        /// <summary>
        /// Any reported sample loss aborts the place's running application with LINK_BROKEN. With
        /// no application on the place, nothing happens.
        /// </summary>
        private void Instrument_SamplesLost(int numberOfLostSamples, Places place)
        {
            if (Applications.ContainsKey(place))
            {
                Applications[place].AbortApplication(ErrorCode.LINK_BROKEN);
            }
        }

        /// <summary>
        /// A bad reception signal aborts the place's running application with LINK_BAD. It is
        /// ignored when no application runs there.
        /// </summary>
        private void Instrument_BadReceptionSignal(Places place)
        {
            if (Applications.ContainsKey(place))
            {
                Applications[place].AbortApplication(ErrorCode.LINK_BAD);
            }
        }

        /// <summary>
        /// QuikTap mode is read from Place1's configuration only, and First throws if no
        /// configuration exists for Place1.
        /// </summary>
        internal bool IsQuikTapModeActive => SystemConfigurator.Instance.GetCurrentPlaceChannelConfig().First(c => c.PlaceConfiguration.PlaceEnumValue == Places.Place1).PlaceConfiguration.IsQuikTapMode;

        /// <summary>
        /// Runs when an application finishes. In QuikTap mode, a run forced by Level 2 is ended by
        /// an external release, because no physical probe has to be pulled. Every other run re-arms
        /// the detector so it waits for the probe to be removed.
        /// </summary>
        private void app_ApplicationDone(Places place, ApplicationBase application)
        {
            if (IsQuikTapModeActive && application.ProbeTypeFromLevel2)
            {

                Factory.ProbeReleasedByExternalApplication(place);
            }
            else
            {
                Factory.ActivateProbeDetector(place);
            }

            // The handler unsubscribes itself, so each application reports completion at most
            // once. The place's measurement interval timer then restarts.
            application.ApplicationDone -= app_ApplicationDone;

            InstrumentStateManager.Instance.ResetMeasurementIntervalTimer(place);
        }

        /// <summary>
        /// On a wire break, the caller decides whether the place waits for the probe to be removed,
        /// by re-arming the detector, or is released at once.
        /// </summary>
        private void app_WireBreak(Places place, ApplicationBase application, int channelNumber, bool waitForProbeRemoval)
        {
            if (waitForProbeRemoval)
            {
                Factory.ActivateProbeDetector(place);
            }
            else
            {
                Factory.ProbeReleasedByExternalApplication(place);
            }

            // Like the done handler, this runs once per application because it unsubscribes
            // itself.
            application.WireBreak -= app_WireBreak;
        }

        /// <summary>
        /// Forwards the samples captured around the moment of detection to the place's application,
        /// then unsubscribes. On a manually disabled place the handler stays attached and nothing
        /// is forwarded.
        /// </summary>
        private void detector_TransmitProbeDetectorBuffer(ProbeDetector sender,
                                                          List<InstrumentSample> samplesBeforeDetection,
                                                          List<InstrumentSample> samplesAfterDetection)
        {
            if (!ManualDisabledPlaces.Contains(sender.Place))
            {
                if (Applications.ContainsKey(sender.Place))
                {
                    Applications[sender.Place].ProbeDetectionBufferArrived(samplesBeforeDetection, samplesAfterDetection);
                }

                sender.TransmitProbeDetectorBuffer -= detector_TransmitProbeDetectorBuffer;
            }
        }

        /// <summary>
        /// Runs when the factory reports that the probe was released. The finally block detaches
        /// the application from the detector and the place initiator and removes it from
        /// Applications, even if reading its measurement data throws.
        /// </summary>
        private void probeDetector_ProbeReleased(Places place, ProbeDetector detector)
        {
            if (!ManualDisabledPlaces.Contains(place))
            {
                if (Applications.ContainsKey(place))
                {
                    try
                    {
                        // Only a positive measurement id is kept for the insulation data that
                        // arrives after the release. Any other value, or missing measurement data,
                        // stores null.
                        if (Applications[place].MeasurementData != null && Applications[place].MeasurementData.MeasurementId > 0)
                        {
                            _latestMeasurementIds[place] = Applications[place].MeasurementData.MeasurementId;
                        }
                        else
                        {
                            _latestMeasurementIds[place] = null;
                        }
                    }
                    finally
                    {
                        detector.TransmitSample -= Applications[place].SampleArrived;

                        Factory.PlaceInitiators[place].BadReceptionSignal -= Instrument_BadReceptionSignal;
                        Factory.PlaceInitiators[place].SamplesLost -= Instrument_SamplesLost;

                        Applications.TryRemove(place, out var _);

                        MlgLogger.Instance.WriteLogEntryAssync("*** Probe released, application stopped ***", CategorySource.Process,
                                                               TraceEventType.Information, PriorityFilter.Operator);
                    }
                }

                // Client notification happens on every release of a place that is not manually
                // disabled, whether or not an application was stored.
                Clients.Classes.MlgClientManager.Instance.Execute(
                                                                  new MlgOperationArgumentApplicationInitializeFailure
                                                                  {
                                                                      Place = place,
                                                                      Message = ""
                                                                  });
            }
        }

        /// <summary>
        /// Runs after a release, when the detector delivers insulation values. These values are
        /// written to the measurement id saved by the release handler.
        /// </summary>
        private void probeDetector_RegisterInsulationDataAfterProbeRelease(Places place, double lanceInsulationValue, double[] resistanceValues)
        {
            // The id is read and cleared in one step, so a second call for the same release
            // returns early. Example: release with MeasurementId 42, then a call with insulation
            // 3.5 and resistances {1.2, 0.9}, stores one check on measurement 42.
            var measurementId = _latestMeasurementIds[place];
            _latestMeasurementIds[place] = null;

            if (measurementId == null) //The Publish failure has not been executed
            {
                return;
            }

            // A NaN insulation value, or fewer than two resistance values, stores nothing. The
            // saved id has already been cleared by this point.
            if (double.IsNaN(lanceInsulationValue) || resistanceValues == null || resistanceValues.Length < 2)
            {
                return;
            }

            var insulationCheck = new MeasurementInsulationCheck
            {
                MeasuredTime = DateTime.Now,
                InsulationValue = lanceInsulationValue,
                ResistanceChannel0 = resistanceValues[0],
                ResistanceChannel1 = resistanceValues[1]
            };

            MlgLogger.Instance.WriteLogEntryAssync($@"Add insulation data (Place={place}|Time={insulationCheck.MeasuredTime:T}|ResistanceCH0={insulationCheck.ResistanceChannel0}|ResistanceCH1={insulationCheck.ResistanceChannel1}|Insulation={insulationCheck.InsulationValue}",
                                                   CategorySource.Process, TraceEventType.Information, PriorityFilter.Operator);
            Measurement.AddInsulationValue(measurementId.Value, insulationCheck);
        }

        /// <summary>
        /// Shuts the instrument down in a fixed order. Clients are unregistered and disposed, then
        /// the factory's acquisitions are cleaned up, then LAN monitoring and the interval timers
        /// are stopped.
        /// </summary>
        public override void DestroyInstrument()
        {
            foreach (var client in _internalClients)
            {
                // Each client is handled in its own Utils.TryAction call, so every client in the
                // list gets its own attempt at unregistering and disposing.
                Utils.TryAction(() =>
                    {
                        Clients.Classes.MlgClientManager.Instance.UnregisterClient(client.UniqueClientGuid);
                        client.Dispose();
                    });
            }

            // The list is cleared after the loop, so a later InitializeInstrument does not
            // register the same clients twice.
            _internalClients.Clear();

            if (Factory != null)
            {
                Utils.TryAction(() =>
                    {
                        Factory.CleanUpDataAquisitions();
                    });
            }

            // LAN monitoring is stopped here by clearing its IsMonitoring flag, unlike
            // StopInstrument, which calls StopMonitoring.
            LanMonitor.Instance.IsMonitoring = false;

            InstrumentStateManager.Instance.StopMeasurementIntervalTimers();
        }

        /// <summary>
        /// A client is registered under its own GUID and interests. It is also added to
        /// _internalClients, which is the list DestroyInstrument walks.
        /// </summary>
        private void NewInternalClient(MlgClientInternal client)
        {
            _internalClients.Add(client);
            Clients.Classes.MlgClientManager.Instance.RegisterClient(client, client.UniqueClientGuid,
                                                               client.ClientInterests, "Not defined.");
        }

        /// <summary>
        /// Takes a place over for manual control only when it is not already disabled and no
        /// application runs there. The clients are then told the place is manually overtaken.
        /// Otherwise the method returns false and changes nothing.
        /// </summary>
        public bool ManualTakeOverPlace(Places place)
        {
            if (!ManualDisabledPlaces.Contains(place) && !Applications.ContainsKey(place))
            {
                ManualDisabledPlaces.Add(place);

                var message = new MlgOperationArgumentPlaceStatusChanged
                {
                    Place = place,
                    IsManuallyOvertaken = true
                };
                Clients.Classes.MlgClientManager.Instance.Execute(message);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes one entry for the place from the bag and puts every other place back. When no
        /// entry remains, it resets the ADC (unless resetADC is false), switches all lamps and the
        /// horn off, and tells the clients the place is no longer manually overtaken.
        /// </summary>
        public bool ReleaseManualTakeOverPlace(Places place, bool resetADC = true)
        {
            var otherPlaces = new List<Places>();
            // ConcurrentBag cannot remove a chosen item, so items are taken until the wanted place
            // appears. That match is dropped, and all items taken before it are added back.
            while (ManualDisabledPlaces.TryTake(out var takenPlace) && takenPlace != place)
            {
                otherPlaces.Add(takenPlace);
            }

            foreach (var otherPlace in otherPlaces)
            {
                ManualDisabledPlaces.Add(otherPlace);
            }

            // If the place was listed twice, only one copy was taken, so this check sees the other
            // copy and the method returns false.
            if (!ManualDisabledPlaces.Contains(place))
            {
                // Both channels go back to type K thermocouple settings. Burnout and cold-junction
                // compensation come from the place's parameters and the temperature mode from the
                // current global mode, with the suppression filter enabled.
                if (resetADC)
                {
                    var configureAdcResetMessage = new MlgOperationArgumentConfigADC
                    {
                        Place = place,
                        Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>
                        {
                            new MlgOperationArgumentConfigADC.AdcConfiguration
                        {
                            ChannelId = 0,
                            tcType = ThermoCoupleType.K,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                        },
                            new MlgOperationArgumentConfigADC.AdcConfiguration
                            {
                            ChannelId = 1,
                            tcType = ThermoCoupleType.K,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                        }
                        },
                        EnableSuppressionFilter = true
                    };

                    Clients.Classes.MlgClientManager.Instance.Execute(configureAdcResetMessage);
                }

                // All signal outputs of the place are switched off after manual control ends.
                var message = new MlgOperationArgumentAutomationData
                {
                    Place = place,
                    Red = OnOffState.Off,
                    Yellow = OnOffState.Off,
                    Green = OnOffState.Off,
                    Blue = OnOffState.Off,
                    Horn = OnOffState.Off
                };
                Clients.Classes.MlgClientManager.Instance.Execute(message);

                var placeMessage = new MlgOperationArgumentPlaceStatusChanged
                {
                    Place = place,
                    IsManuallyOvertaken = false
                };
                Clients.Classes.MlgClientManager.Instance.Execute(placeMessage);

                return true;
            }

            return false;
        }

        /// <summary>
        /// With an existing factory, the acquisitions are stopped and started again with the new
        /// configuration. Otherwise a new factory is built with the same three probe callbacks as
        /// in InitializeInstrument.
        /// </summary>
        public void ResetDaq(Collection<DataSourceConfiguration> config)
        {
            if (Factory != null)
            {
                StopDAQ();
                StartDAQ(config);
            }
            else
            {
                Factory = new DataAquisitionFactory(_mlgClientRemoteViewerSender, config,
                                                              probeDetector_ProbeDetected, probeDetector_ProbeReleased, probeDetector_RegisterInsulationDataAfterProbeRelease);
            }
        }

        /// <summary>
        /// Does nothing without a factory. After cleanup, an ApplicationInitializeFailure with an
        /// empty message is sent for both places, the same message the release handler sends.
        /// </summary>
        public void StopDAQ()
        {
            if (Factory != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Stopping old DAQ", CategorySource.General, TraceEventType.Information,
                                                       PriorityFilter.Service);

                Factory.CleanUpDataAquisitions();

                Clients.Classes.MlgClientManager.Instance.Execute(new MlgOperationArgumentApplicationInitializeFailure
                {
                    Place = Places.Place1,
                    Message = ""
                });
                Clients.Classes.MlgClientManager.Instance.Execute(new MlgOperationArgumentApplicationInitializeFailure
                {
                    Place = Places.Place2,
                    Message = ""
                });
            }
        }

        /// <summary>
        /// Re-initializes the existing factory with the same sender and callbacks, then arms both
        /// detectors. Without a factory, nothing happens.
        /// </summary>
        public void StartDAQ(Collection<DataSourceConfiguration> config)
        {
            if (Factory != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Init new DAQ", CategorySource.General, TraceEventType.Information, PriorityFilter.Service);

                Factory.InitializeDAQ(_mlgClientRemoteViewerSender, config, probeDetector_ProbeDetected,
                                      probeDetector_ProbeReleased, probeDetector_RegisterInsulationDataAfterProbeRelease);

                Factory.ActivateProbeDetector(Places.Place1);
                Factory.ActivateProbeDetector(Places.Place2);
            }
        }

        /// <summary>
        /// Forwards an external event to the place's running application. A missing or null entry
        /// is only logged.
        /// </summary>
        public override void ExternalEventOccured(Places place, ExternalEvent occuredEvent)
        {
            if (Applications.ContainsKey(place))
            {
                var app = Applications[place];
                if (app != null)
                {
                    app.ExternalEventOccured(occuredEvent);
                }
                else
                {
                    MlgLogger.Instance.WriteLogEntryAssync(@"No application is running on place " + place, CategorySource.General, TraceEventType.Information, PriorityFilter.Service);
                }
            }
            else
            {
                    MlgLogger.Instance.WriteLogEntryAssync(@"No application is running on place " + place, CategorySource.General, TraceEventType.Information, PriorityFilter.Service);
            }
        }

        /// <summary>
        /// Requires Factory to have been created; the call is passed straight to it.
        /// </summary>
        public override void ProbeRemovalByExternalApplication(Places place)
        {
            Factory.ProbeReleasedByExternalApplication(place);
        }

        /// <summary>
        /// Reads the hardware type once from the registry value InstrumentHardwareType. A missing
        /// key or value means Sensorlab. If the registry read or the conversion throws, the error
        /// is logged and rethrown.
        /// </summary>
        private void CacheInstrumentType()
        {
            // Returns at once when a type other than Unknown is already cached.
            if (_instrumentType != InstrumentType.Unknown)
            {
                return;
            }

            try
            {
                var platformFlag = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, platformFlag);
                var root = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN");

                var readKey = root?.GetValue("InstrumentHardwareType");
                if (readKey == null)
                {
                    _instrumentType = InstrumentType.Sensorlab;
                    return;
                }

                // The stored value is converted to int and cast to the enum without any range
                // check.
                _instrumentType = (InstrumentType) Convert.ToInt32(readKey);
            }
            catch (System.Exception)
            {
                MlgLogger.Instance.WriteLogEntryAssync(@"Unable to define the hardware of the instrument based on RegistryKey. Assuming it is a regular Sensorlab", CategorySource.General,
                                                       TraceEventType.Warning, PriorityFilter.Developer);
                throw;
            }
        }

        public InstrumentType InstrumentType
        {
            get
            {
                return _instrumentType;
            }
        }

        /// <summary>
        /// Stops LAN monitoring and turns off both detectors. Unlike DestroyInstrument, the clients
        /// and the factory stay in place.
        /// </summary>
        public void StopInstrument()
        {
            LanMonitor.Instance.StopMonitoring();

            if (Factory != null)
            {
                Factory?.DeactivateProbeDetector(Places.Place1);
                Factory?.DeactivateProbeDetector(Places.Place2);
            }
        }

        /// <summary>
        /// Ensures a probe type has been previously set, otherwise triggering a <see cref="ProbeType.SoftwareTrigger"/>
        /// of the applicable based on the <see cref="ProbeTypeChar"/> stored.
        /// The triggers QuikTaps start on the current loaded application, if any are available.
        /// </summary>
        public void TriggerQuikTapStart()
        {
            // Only Place1 is considered. SoftwareTrigger and NoProbe both count as having no real
            // probe, so the stored probe type is forced first.
            var currentProbeType = Factory.CurrentProbe(Places.Place1);
            if (currentProbeType == ProbeType.SoftwareTrigger || currentProbeType == ProbeType.NoProbe)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"No probe connected, forcing probe {_probeTypeChar}", CategorySource.Process, TraceEventType.Information, PriorityFilter.Developer);

                // Triggers DAQ to set SoftwareTrigger probe type
                Factory.TriggerProbeTypeChange(_probeTypeChar);

                // wait for trigger to manifest
                Task.Delay(TimeSpan.FromMilliseconds(300)).Wait();
            }

            // Check with apps
            MlgLogger.Instance.WriteLogEntryAssync($"Triggering start on application", CategorySource.Process, TraceEventType.Information, PriorityFilter.Developer);
            // Without an application on Place1, the start request is only logged, even after a
            // forced probe change.
            if (Applications.TryGetValue(Places.Place1, out var app))
            {
                app.TriggerQuikTapStart();
            }
            else
            {
                MlgLogger.Instance.WriteLogEntryAssync($"No application loaded, not possible to trigger start", CategorySource.Process, TraceEventType.Information, PriorityFilter.Developer);
            }
        }

        /// <summary>
        /// Stores the <see cref="ProbeTypeChar"/> set by the user. This is used on the QuikTap start procedure <see cref="TriggerQuikTapStart"/>,
        /// since the hardware matching is not performed at the initial point of probe trigger for the target platform.
        /// <see cref="InstrumentState.DetectedProbe"/> is responsible for performing the hardware to application matching.
        /// </summary>
        /// <param name="probeTypeChar">The requested application type</param>
        /// <seealso cref="TriggerQuikTapStart()"/>
        public void TriggerProbeTypeChange(ProbeTypeChar probeTypeChar)
        {
            // Stores the type only. It takes effect the next time TriggerQuikTapStart finds no
            // real probe on Place1.
            _probeTypeChar = probeTypeChar;
        }

        /// <summary>
        /// Forces probe type T and blocks the calling thread for 300 ms while the calibration flag
        /// is set. The flag is cleared in finally, and then the start is triggered on Place1's
        /// application if one exists.
        /// </summary>
        public void TriggerQuikTapCalibration()
        {
            try
            {
                // A Celox application created by the detection callback during this window sees
                // the flag and starts in calibration mode.
                _quikTapCalibration = true;
                Factory.TriggerProbeTypeChange(ProbeTypeChar.T);

                // wait for trigger to manifest
                Task.Delay(TimeSpan.FromMilliseconds(300)).Wait();
            }
            finally
            {
                _quikTapCalibration = false;
            }

            // Check with apps
            if (Applications.TryGetValue(Places.Place1, out var app))
            {
                app.TriggerQuikTapStart();
            }
        }

        /// <summary>
        /// Holds the single instance. Instrument has a public constructor, so code elsewhere can
        /// still create further objects that do not share this one's state.
        /// </summary>
        private class Nested
        {
            internal static readonly Instrument factory = new Instrument();
        }
    }
}
