/*
 * Wraps an object implementing IMultiLabGeneralContract and offers the same contract by forwarding
 * every call to it, returning its result unchanged. The wrapped object is passed to the
 * ServiceAdapter base through the constructors. It is read back through the Service property,
 * which each method calls anew. Many methods carry RequiresInterception with DEFAULT_OPTIONS so
 * that the machinery reading that attribute can wrap them; the others forward with no such
 * marking. No method adds checks, caching or conversion, so arguments, nulls and exceptions pass
 * straight between caller and wrapped service.
 */
namespace Cynerix.MultilabGlobal.Service.General.Adapters
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;
    using Cynerix.MultilabGlobal.Service.General.Interface;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.Application;
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.Client;
    using Cynerix.MultilabGlobal.Service.General.Cloud;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
    using Cynerix.MultilabGlobal.Service.General.HeatNumber;
    using Cynerix.MultilabGlobal.Service.General.Hardware;
    using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
    using Cynerix.MultilabGlobal.Service.General.LAN;
    using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
    using Cynerix.MultilabGlobal.Licensing.Contracts;

    /// <summary>
    /// Implements the contract itself, so it can stand wherever IMultiLabGeneralContract is
    /// expected. Because the constructor accepts any implementation, it can even sit in front of
    /// another adapter.
    /// </summary>
    public class MultiLabGeneralServiceAdapter : ServiceAdapter, IMultiLabGeneralContract
    {
        /// <summary>
        /// The flags are combined with OR so one attribute argument asks for both the
        /// exception-logging and the duration-logging options. It must be a const because attribute
        /// arguments have to be compile-time constants. Editing it changes every attributed member
        /// at once.
        /// </summary>
        const InterceptionOptions DEFAULT_OPTIONS = InterceptionOptions.WcfExceptionLogging | InterceptionOptions.WcfOperationDurationLogging;

        /// <summary>
        /// The one-argument form passes true as controlServiceLifetime to the two-argument
        /// constructor. What that flag governs is decided inside ServiceAdapter.
        /// </summary>
        [System.CLSCompliant(false)]
        public MultiLabGeneralServiceAdapter(IMultiLabGeneralContract service)
            : this(service, true)
        {
        }

        /// <summary>
        /// Hands the wrapped service and the lifetime flag to ServiceAdapter unchanged. This
        /// constructor does no null check of its own.
        /// </summary>
        [System.CLSCompliant(false)]
        public MultiLabGeneralServiceAdapter(IMultiLabGeneralContract service, bool controlServiceLifetime)
            : base(service, controlServiceLifetime)
        {
        }

        /// <summary>
        /// Recasts the base-held _service on every access. Because it uses as, an object that does
        /// not implement IMultiLabGeneralContract yields null, and the forwarded call then throws
        /// NullReferenceException rather than InvalidCastException.
        /// </summary>
        [System.CLSCompliant(false)]
        public IMultiLabGeneralContract Service
        {
            // DebuggerStepThrough makes the debugger skip this getter, so stepping into any
            // forwarded call lands directly in the wrapped service's method.
            [DebuggerStepThrough]
            get { return _service as IMultiLabGeneralContract; }
        }

        #region IMultiLabGeneralContract Members

        #region WirelessRequest

        /// <summary>
        /// The settings object is forwarded as given. The returned list is the one the wrapped
        /// service produced; it is neither copied nor filtered here.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<string> GetAvailableDisplayNames (SettingsDetails settings)
        {
            return Service.GetAvailableDisplayNames (settings);
        }

        /// <summary>
        /// The returned string comes straight from the wrapped service and is not interpreted here.
        /// Callers must rely on the service's own convention for what the text means.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string UpdateWirelessModule(WirelessModule module)
        {
            return Service.UpdateWirelessModule(module);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public string RecoverModule()
        {
            return Service.RecoverModule();
        }

        /// <summary>
        /// This method and GetLatestMeasurementsInfo forward to two distinct service methods.
        /// Nothing is shared or cached between them in this adapter.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<Measurement> GetLatestMeasurements()
        {
            return Service.GetLatestMeasurements();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<Measurement> GetLatestMeasurementsInfo()
        {
            return Service.GetLatestMeasurementsInfo();
        }

        /// <summary>
        /// measurementId is passed without a range check. Zero or negative ids reach the service as
        /// they are, and the service decides how a missing id is reported.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public Measurement GetFullMeasurementById(int measurementId)
        {
            return Service.GetFullMeasurementById(measurementId);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public ApplicationInfo GetApplicationInfoByMeasurementId(int measurementId)
        {
            return Service.GetApplicationInfoByMeasurementId(measurementId);
        }

        /// <summary>
        /// Returns a structure keyed first by Places and then by int, the same shape SaveParameters
        /// accepts. A caller can therefore read it, edit entries and send the whole structure back.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> GetCurrentParameterValues()
        {
            return Service.GetCurrentParameterValues();
        }

        /// <summary>
        /// The single-parameter save is its own service call. The adapter does not route it through
        /// SaveParameters or wrap it in a dictionary.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public void SaveParameter(UsedParameter p)
        {
            Service.SaveParameter(p);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public void SaveParameters(SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> parameters)
        {
            Service.SaveParameters(parameters);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<ThermoCoupleTypeEntity> GetThermoCoupleTypeEntities()
        {
            return Service.GetThermoCoupleTypeEntities();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<TemperatureScaleEntity> GetTemperatureScaleEntities()
        {
            return Service.GetTemperatureScaleEntities();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<BurnoutEntity> GetBurnoutEntities()
        {
            return Service.GetBurnoutEntities();
        }

        /// <summary>
        /// The language value is passed through untouched, so the wrapped service alone decides
        /// which descriptions come back for a given LanguageEnum.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public SerializableDictionary<ErrorCode, ErrorDescription> GetErrorDescriptions(LanguageEnum language)
        {
            return Service.GetErrorDescriptions(language);
        }

        /// <summary>
        /// The return type is fully qualified because the simple name System would bind to the
        /// System namespace, not to this type.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents.System GetSystem()
        {
            return Service.GetSystem();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool IsWirelessPlace(Places place)
        {
            return Service.IsWirelessPlace(place);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<TemperatureMode> GetTemperatureModes(LanguageEnum language)
        {
            return Service.GetTemperatureModes(language);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public TemperatureMode GetCurrentTemperatureMode()
        {
            return Service.GetCurrentTemperatureMode();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public void SetTemperatureMode(TemperatureMode mode)
        {
            Service.SetTemperatureMode(mode);
        }

        /// <summary>
        /// Take-over and release are separate intercepted calls, while the status query
        /// IsPlaceManuallyOvertaken further down is not intercepted. No take-over state is kept in
        /// this adapter.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool ManualTakeOverPlace(Places place)
        {
            return Service.ManualTakeOverPlace(place);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool ReleaseManualTakeOverPlace(Places place)
        {
            return Service.ReleaseManualTakeOverPlace(place);
        }

        /// <summary>
        /// The Stream is returned untouched, and the same holds for GetDatabase below. The adapter
        /// neither reads, rewinds nor disposes it, so closing it falls to the caller.
        /// </summary>
        [RequiresInterception (DEFAULT_OPTIONS)]
        public Stream GetLog ()
        {
            return Service.GetLog();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public Stream GetDatabase()
        {
            return Service.GetDatabase();
        }

        /// <summary>
        /// Marked not CLS-compliant, like its save counterpart. The WirelessPowerManagement value
        /// goes through with no conversion.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        [System.CLSCompliant(false)]
		public WirelessPowerManagement GetCurrentPowermanagementSettings()
		{
			return Service.GetCurrentPowermanagementSettings();
		}

        [RequiresInterception(DEFAULT_OPTIONS)]
        [System.CLSCompliant(false)]
		public void SaveCurrentPowermanagementSettings(WirelessPowerManagement settings)
		{
			Service.SaveCurrentPowermanagementSettings(settings);
		}
        #endregion

        #region methods without interception

        /// <summary>
        /// From here to GetConnectedModules no method carries RequiresInterception. These calls are
        /// forwarded without the exception and duration options that DEFAULT_OPTIONS requests.
        /// </summary>
        public bool IsPlaceManuallyOvertaken(Places place)
        {
            return Service.IsPlaceManuallyOvertaken(place);
        }

        public List<EvaluationTypeEntity> GetEvaluationTypes()
        {
            return Service.GetEvaluationTypes();
        }

        public List<Unit> GetAvailableUnits(LanguageEnum language)
        {
            return Service.GetAvailableUnits(language);
        }

        public List<SerialBaudRate> GetSerialBaudRates()
        {
            return Service.GetSerialBaudRates();
        }

        public List<SerialParity> GetSerialParities()
        {
            return Service.GetSerialParities();
        }

        public List<SerialHandshake> GetSerialHandshakes()
        {
            return Service.GetSerialHandshakes();
        }

        public List<SerialStopBit> GetSerialStopBits()
        {
            return Service.GetSerialStopBits();
        }

        public List<SerialMode> GetSerialModes()
        {
            return Service.GetSerialModes();
        }

        public List<Telegram> GetAvailableTelegrams()
        {
            return Service.GetAvailableTelegrams();
        }

        public List<Communication> GetCommunicationSettings()
        {
            return Service.GetCommunicationSettings();
        }

        public SerialSetting GetSerialSettingByCommunicationId(int communicationId)
        {
            return Service.GetSerialSettingByCommunicationId(communicationId);
        }

        /// <summary>
        /// The telegram string travels beside the setting object and is not parsed here.
        /// SaveEthernetSetting and SaveProfibusSetting follow the same pattern.
        /// </summary>
        public void SaveSerialSetting(SerialSetting serialSetting, string telegramString)
        {
            Service.SaveSerialSetting(serialSetting, telegramString);
        }

        /// <summary>
        /// The configuration list is forwarded whole. An empty or null list reaches the service
        /// unchanged.
        /// </summary>
        public void ResetDataAquisition(List<DataSourceConfiguration> configuration)
        {
            Service.ResetDataAquisition(configuration);
        }

        public PlaceInformation[] GetActivePlaceInformation()
        {
            return Service.GetActivePlaceInformation();
        }

        public PlaceInformation GetPlaceInformation(Places place)
        {
            return Service.GetPlaceInformation(place);
        }

        public List<ApplicationType> GetApplicationTypes()
        {
            return Service.GetApplicationTypes();
        }

        public EthernetSetting GetEthernetSettingByCommunicationId(int communicationId)
        {
            return Service.GetEthernetSettingByCommunicationId(communicationId);
        }

        public void SaveEthernetSetting(EthernetSetting setting, string telegramString)
        {
            Service.SaveEthernetSetting(setting, telegramString);
        }

        public ProfibusSetting GetProfibusSettingByCommunicationId(int communicationId)
        {
            return Service.GetProfibusSettingByCommunicationId(communicationId);
        }

        public void SaveProfibusSetting(ProfibusSetting setting, string telegramString)
        {
            Service.SaveProfibusSetting(setting, telegramString);
        }

        public InstrumentInformation GetInstrumentInformation()
        {
            return Service.GetInstrumentInformation();
        }

        public List<SettingsVersion> GetSettings()
        {
            return Service.GetSettings();
        }

        public int GetCurrentVersionId()
        {
            return Service.GetCurrentVersionId();
        }

        public SettingsDetails GetSettingsDetailsByVersionId(int versionId)
        {
            return Service.GetSettingsDetailsByVersionId(versionId);
        }

        public List<SecurityLevel> GetSecurityLevels()
        {
            return Service.GetSecurityLevels();
        }

        /// <summary>
        /// Takes hash strings rather than PINs, so any hashing happens before this call. The
        /// adapter compares nothing and returns the service's bool exactly as received.
        /// </summary>
        public bool ChangePinCode(LevelCodes levelCode, string oldPinHash, string newPinHash)
        {
            return Service.ChangePinCode(levelCode, oldPinHash, newPinHash);
        }

        public bool ResetPinCode(LevelCodes levelCode, string resetPinHash)
        {
            return Service.ResetPinCode(levelCode, resetPinHash);
        }

        /// <summary>
        /// copyPresetNameToNewVersion is forwarded without the adapter acting on it. The int result
        /// is returned just as the service produced it.
        /// </summary>
        public int SaveSettings(SettingsDetails settings, SettingsVersion configSettings, bool copyPresetNameToNewVersion)
        {
            return Service.SaveSettings(settings, configSettings, copyPresetNameToNewVersion);
        }

        public List<ParameterPreset> GetParameterPresets(int tempModeId)
        {
            return Service.GetParameterPresets(tempModeId);
        }

        /// <summary>
        /// Not intercepted, so it runs without the attribute's logging options. Any exception from
        /// the wrapped service propagates directly to the caller.
        /// </summary>
        public void RebootMachine()
        {
            Service.RebootMachine();
        }

        public List<Language> GetAllLanguages()
        {
            return Service.GetAllLanguages();
        }

        public List<KeyboardLayout> GetAllKeyboardLayouts()
        {
            return Service.GetAllKeyboardLayouts();
        }

        public List<DateFormat> GetAllDateFormats()
        {
            return Service.GetAllDateFormats();
        }

        public List<PlaceInputPreset> GetPlaceInputPresets()
        {
            return Service.GetPlaceInputPresets();
        }

        public void ActivateSet(int versionId)
        {
            Service.ActivateSet(versionId);
        }

        public InstrumentDisplaySettings GetCurrentDisplaySetting()
        {
            return Service.GetCurrentDisplaySetting();
        }

        public SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> GetDefaultParameters()
        {
            return Service.GetDefaultParameters();
        }

        public SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> GetDefaultFormulaStrings()
        {
            return Service.GetDefaultFormulaStrings();
        }

        /// <summary>
        /// The id list is passed by reference. Duplicates or an empty list are not filtered out
        /// here.
        /// </summary>
        public List<Measurement> GetFullMeasurementsById(List<int> measurementIds)
        {
            return Service.GetFullMeasurementsById(measurementIds);
        }

        public List<ApplicationFormulaType> GetAllApplicationFormulaTypes()
        {
            return Service.GetAllApplicationFormulaTypes();
        }

        public int GetEvaluationTypeId(string Name, string Description)
        {
            return Service.GetEvaluationTypeId (Name, Description);
        }

        /// <summary>
        /// This method and GetAvailableDisplayValues have identical parameter lists but forward to
        /// two different service methods. The adapter does not treat one as an alias of the other.
        /// </summary>
        public List<DisplayVariableType> GetAvailableDisplayValuesByApplicationTypeId(SettingsDetails settings, int ApplicationTypeId)
        {
            return Service.GetAvailableDisplayValuesByApplicationTypeId(settings, ApplicationTypeId);
        }

        public List<DisplayVariableType> GetAvailableDisplayValues(SettingsDetails settings, int ApplicationTypeId)
        {
            return Service.GetAvailableDisplayValues(settings, ApplicationTypeId);
        }

        public List<string> GetAllDisplayValues()
        {
            return Service.GetAllDisplayValues();
        }

        public List<KeyValuePair<string, int>> GetAllDisplayValuesMeasurementsWithType()
        {
            return Service.GetAllDisplayValuesMeasurementsWithType();
        }

        public List<DisplayVariableType> GetAvailableValuesByApplicationFormulaTypeId(SettingsDetails settings, int ApplicationFormulaTypeId)
        {
            return Service.GetAvailableValuesByApplicationFormulaTypeId(settings, ApplicationFormulaTypeId);
        }

        public int GetTelegramId(Telegram telegram)
        {
            return Service.GetTelegramId(telegram);
        }

        /// <summary>
        /// params lets callers write GetSettingsVersionDifferencesById(3, 7), and the compiler
        /// builds a two-element int array that is forwarded as one array. With no arguments, an
        /// empty array is forwarded, not null.
        /// </summary>
        public List<VersionComparePropertyItem> GetSettingsVersionDifferencesById(params int[] versionsId)
        {
            return Service.GetSettingsVersionDifferencesById(versionsId);
        }

        public List<SettingsVersion> GetSettingsVersionByVersionId(int[] versionId)
        {
            return Service.GetSettingsVersionByVersionId(versionId);
        }

        /// <summary>
        /// The service returns a dictionary mapping each id to a bool, and it is passed back
        /// unchanged. The adapter does not check that every requested id appears in it.
        /// </summary>
        public SerializableDictionary<int, bool> MarkSettingsVersionsForRemoval(List<int> versionsId, bool deleteMeasurementClearance)
        {
            return Service.MarkSettingsVersionsForRemoval(versionsId, deleteMeasurementClearance);
        }

        public void UpdateSettingsVersionComment(string newComment, int versionId)
        {
            Service.UpdateSettingsVersionComment(newComment, versionId);
        }

        public ClientConnectionInfo[] GetRemoteClientConnections()
        {
            return Service.GetRemoteClientConnections();
        }

        public List<SettingPreset> GetAllSettingPresets()
        {
            return Service.GetAllSettingPresets();
        }

        public void SaveSettingPreset(SettingPreset settingPreset)
        {
            Service.SaveSettingPreset(settingPreset);
        }

        public void DeleteSettingPreset(int versionId)
        {
            Service.DeleteSettingPreset(versionId);
        }

        public void ActivateSettingPreset(int versionId)
        {
            Service.ActivateSettingPreset(versionId);
        }

        public List<WirelessModule> GetConnectedModules()
        {
            return Service.GetConnectedModules();
        }

        /// <summary>
        /// Although these sit in the same region as the plain forwarders above, each method from
        /// here to MarkMeasurementsForRemoval carries RequiresInterception and so receives
        /// DEFAULT_OPTIONS.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public Dictionary<int, List<TrendingValue>> GetTrendingValues(TrendingRequest request)
        {
            return Service.GetTrendingValues(request);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<LanceCheck> PerformLanceCheck(List<Places> places)
        {
            return Service.PerformLanceCheck(places);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<EvaluationTypeEntity> GetAllEvaluationTypes()
        {
            return Service.GetAllEvaluationTypes();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public Places GetMeasurementPlace(int measurementId)
        {
            return Service.GetMeasurementPlace(measurementId);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<LanceCheck> GetLanceCheckInitalData(Places place)
        {
            return Service.GetLanceCheckInitalData(place);
        }

        /// <summary>
        /// The id list and the version id are both passed unchanged, with no check that the version
        /// exists.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<MeasurementSimulation> SimulateMeasurements(List<int> measurementIds, int versionId)
        {
            return Service.SimulateMeasurements(measurementIds, versionId);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public HardwareTestResults GetLatestHardwareTestResults()
        {
            return Service.GetLatestHardwareTestResults();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public HardwareTestResults ExecuteHardwareTest()
        {
            return Service.ExecuteHardwareTest();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public HardwareTestResults VerifySettingsAndHardware(int versionSetId)
        {
            return Service.VerifySettingsAndHardware(versionSetId);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List <int> GetUnavailableServerSetupPorts()
        {
            return Service.GetUnavailableServerSetupPorts();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool TestOutputCommunication (MlgOperationArgumentSimulateOutput argument)
        {
            return Service.TestOutputCommunication (argument);
        }

        [RequiresInterception (DEFAULT_OPTIONS)]
        public string GetInstrumentName ()
        {
            return Service.GetInstrumentName();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public LANSettings GetLANSettings()
        {
            return Service.GetLANSettings();
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool SetLANSettings(LANSettings settings)
        {
            return Service.SetLANSettings(settings);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<HeatNumberInfo> GetAllHeatNumbers()
        {
            return Service.GetAllHeatNumbers();
        }

        /// <summary>
        /// The heat number string is forwarded without validation, so an empty or null string
        /// reaches the service.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public void SetNextHeatNumber(Places place, string nextHeatNumber)
        {
            Service.SetNextHeatNumber(place, nextHeatNumber);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public void ImportSettings(SettingsDetails settings, SettingsVersion configSettings)
        {
            Service.ImportSettings(settings, configSettings);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public SerializableDictionary<int, bool> MarkMeasurementsForRemoval(List<int> versionsId)
        {
            return Service.MarkMeasurementsForRemoval(versionsId);
        }

        #endregion

        #region service member

        /// <summary>
        /// Within this region only this method and PerformDatabaseMaintenance carry the attribute.
        /// The remaining members forward without it.
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool SetInstrumentName(string instrumentName)
        {
            return Service.SetInstrumentName(instrumentName);
        }

        [RequiresInterception(DEFAULT_OPTIONS)]
        public void PerformDatabaseMaintenance()
        {
            Service.PerformDatabaseMaintenance();
        }

        /// <summary>
        /// The entity returned here has the same type that UpdateWirelessSafetyModeAndPairings
        /// accepts. A caller can fetch it, change it and pass it back.
        /// </summary>
        public InstrumentEntity GetCurrentInstrumentEntity()
        {
            return Service.GetCurrentInstrumentEntity();
        }

        public void UpdateWirelessSafetyModeAndPairings(InstrumentEntity instrumentEntity)
        {
            Service.UpdateWirelessSafetyModeAndPairings(instrumentEntity);
        }

        public CustomerInfo GetCustomerInfo()
        {
            return Service.GetCustomerInfo();
        }

        public void UpdateCustomerInfo(CustomerInfo customerInfo)
        {
            Service.UpdateCustomerInfo(customerInfo);
        }

        public InstrumentType GetInstrumentType()
        {
            return Service.GetInstrumentType();
        }


        public LicenseReport RetrieveLicenseReport()
        {
            return Service.RetrieveLicenseReport();
        }

        /// <summary>
        /// The byte array reference is handed on as is. The adapter neither copies nor inspects the
        /// file content, so an empty or null array reaches the service.
        /// </summary>
        public void UpdateLicense(byte[] fileContent)
        {
            Service.UpdateLicense(fileContent);
        }

        public string RetrieveHardwareId()
        {
            return Service.RetrieveHardwareId();
        }

        /// <summary>
        /// The filename is passed unchecked. No path resolution or existence test happens in this
        /// adapter.
        /// </summary>
        public ImportDatabaseResult RestoreDatabase(string filename)
        {
            return Service.RestoreDatabase(filename);
        }

        public string RetrieveSerialNumber()
        {
            return Service.RetrieveSerialNumber();
        }

        public PreviewFeature[] GetAllPreviewFeatures()
        {
            return Service.GetAllPreviewFeatures();
        }

        /// <summary>
        /// Saving and querying a preview feature are separate calls and nothing is cached here. A
        /// later IsPreviewFeatureEnabled reflects whatever the service stored.
        /// </summary>
        public void SavePreviewFeature(Features feature, bool enabled)
        {
            Service.SavePreviewFeature(feature, enabled);
        }

        public bool IsPreviewFeatureEnabled(Features feature)
        {
            return Service.IsPreviewFeatureEnabled(feature);
        }

        public AutomaticXmlExportSettings GetAutomaticXmlExportSettings()
        {
            return Service.GetAutomaticXmlExportSettings();
        }

        public void SaveAutomaticXmlExportSettings(AutomaticXmlExportSettings settings)
        {
            Service.SaveAutomaticXmlExportSettings(settings);
        }

        public string[] GetApplicationDisplayNames()
        {
            return Service.GetApplicationDisplayNames();
        }

        public CloudCommunicationSettings RetrieveCloudCommunicationSettings()
        {
            return Service.RetrieveCloudCommunicationSettings();
        }

        public void SaveCloudCommunicationSettings(CloudCommunicationSettings settings)
        {
            Service.SaveCloudCommunicationSettings(settings);
        }

        public CloudDeviceInfo RetrieveCloudDeviceInfo()
        {
            return Service.RetrieveCloudDeviceInfo();
        }

        /// <summary>
        /// Returns nothing, so a failed send reaches the caller only as an exception thrown by the
        /// wrapped service. With no interception attribute, that exception is not passed through
        /// the DEFAULT_OPTIONS logging.
        /// </summary>
        public void SendMeasurementToCloud(int measurementId)
        {
            Service.SendMeasurementToCloud(measurementId);
        }

        #endregion
        #endregion
    }
}
