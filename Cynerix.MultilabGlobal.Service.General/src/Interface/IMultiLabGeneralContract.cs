#region Using

using System;
using System.Collections.Generic;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Cloud;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Licensing.Contracts;

#endregion

namespace Cynerix.MultilabGlobal.Service.General.Interface
{
    /// <summary>
    /// IMultiLabGeneralContract
    /// </summary>
    [ServiceContract(Namespace = "urn:cynerix:draritor:multilab-global:contract")]
    [CLSCompliant(false)]
    public interface IMultiLabGeneralContract
    {
        /// <summary>
        /// Gets the settings names.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetAvailableDisplayNames(SettingsDetails settings);

        /// <summary>
        /// Sets the name of the instrument.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool SetInstrumentName(string instrumentName);

        /// <summary>
        /// Gets the customer informations.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        CustomerInfo GetCustomerInfo();

        /// <summary>
        /// Updates the customer informations.
        /// </summary>
        /// <param name="customerInfo"></param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateCustomerInfo(CustomerInfo customerInfo);

        /// <summary>
        /// Operation names form the wire contract, so every method here needs a distinct name; WCF
        /// rejects overloads that share a name unless each has its own Name. This one returns a
        /// string rather than a bool, so callers read the outcome from text.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string UpdateWirelessModule(WirelessModule module);

        /// <summary>
        /// Takes no argument, so the caller cannot choose which module is recovered through this
        /// call.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string RecoverModule();

        /// <summary>
        /// Gets the latest hardware test results.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        HardwareTestResults GetLatestHardwareTestResults();

        /// <summary>
        /// Verifies the settings against hardware.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        HardwareTestResults VerifySettingsAndHardware(int versionSetId);

        /// <summary>
        /// Executes the hardware test.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        HardwareTestResults ExecuteHardwareTest();

        /// <summary>
        /// The dictionary is serialized as a list of key/value entries, so clients built from the
        /// contract receive each key together with its list of values.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Dictionary<int, List<TrendingValue>> GetTrendingValues(TrendingRequest request);

        /// <summary>
        /// Gets the latest measurements.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Measurement> GetLatestMeasurements();

        /// <summary>
        /// Gets the latest measurements without BLOB.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Measurement> GetLatestMeasurementsInfo();

        /// <summary>
        /// Gets the full fidelity measurement.
        /// </summary>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Measurement GetFullMeasurementById(int measurementId);

        /// <summary>
        /// Gets the full fidelity measurements.
        /// </summary>
        /// <param name="measurementIds">The measurement ids.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Measurement> GetFullMeasurementsById(List<int> measurementIds);

        /// <summary>
        /// Gets the settings id and unit id by measurement id.
        /// </summary>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ApplicationInfo GetApplicationInfoByMeasurementId(int measurementId);

        /// <summary>
        /// Gets the current parameter values.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> GetCurrentParameterValues();

        /// <summary>
        /// Saves the parameter.
        /// </summary>
        /// <param name="p">The p.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveParameter(UsedParameter p);

        /// <summary>
        /// Saves the parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveParameters(SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> parameters);

        /// <summary>
        /// Gets all thermo couple types.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<ThermoCoupleTypeEntity> GetThermoCoupleTypeEntities();

        /// <summary>
        /// Gets all temperature scales.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<TemperatureScaleEntity> GetTemperatureScaleEntities();

        /// <summary>
        /// Gets all burnouts.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<BurnoutEntity> GetBurnoutEntities();

        /// <summary>
        /// Gets the error descriptions.
        /// </summary>
        /// <param name="language">language</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerializableDictionary<ErrorCode, ErrorDescription> GetErrorDescriptions(LanguageEnum language);

        /// <summary>
        /// Gets the current system.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SystemManagement.ActualComponents.System GetSystem();

        /// <summary>
        /// Determines whether the specified place is wireless.
        /// </summary>
        /// <param name="place">The place.</param>
        /// <returns>
        ///   <c>true</c> if the specified place is wireless; otherwise, <c>false</c>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsWirelessPlace(Places place);

        /// <summary>
        /// Gets the temperature modes.
        /// </summary>
        /// <param name="language">The Language.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<TemperatureMode> GetTemperatureModes(LanguageEnum language);

        /// <summary>
        /// Gets the current temperature mode.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        TemperatureMode GetCurrentTemperatureMode();

        /// <summary>
        /// Sets the temperature mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SetTemperatureMode(TemperatureMode mode);

        /// <summary>
        /// Configures a place to be manual taken over.
        /// </summary>
        /// <param name="place">The place.</param>
        [OperationContract]
        bool ManualTakeOverPlace(Places place);

        /// <summary>
        /// Releases a manually taken over place.
        /// </summary>
        /// <param name="place">The place.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool ReleaseManualTakeOverPlace(Places place);

        /// <summary>
        /// Gets the log data.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        System.IO.Stream GetLog();

        /// <summary>
        /// Gets the database.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        System.IO.Stream GetDatabase();

        /// <summary>
        /// Gets the powermanagement settings.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        WirelessPowerManagement GetCurrentPowermanagementSettings();

        /// <summary>
        /// Saves the current powermanagement settings.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveCurrentPowermanagementSettings(WirelessPowerManagement settings);

        /// <summary>
        /// Determines whether the place is manually overtaken.
        /// </summary>
        /// <param name="place">The place.</param>
        /// <returns>
        /// True, or false.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsPlaceManuallyOvertaken(Places place);
        /// <summary>
        /// Gets the evaluation types.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<EvaluationTypeEntity> GetEvaluationTypes();

        /// <summary>
        /// Gets the available units.
        /// </summary>
        /// <param name="language">The Language.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Unit> GetAvailableUnits(LanguageEnum language);

        /// <summary>
        /// Gets the serial baud rates.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SerialBaudRate> GetSerialBaudRates();

        /// <summary>
        /// Gets the serial parities.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SerialParity> GetSerialParities();

        /// <summary>
        /// Gets the serial handshakes.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SerialHandshake> GetSerialHandshakes();

        /// <summary>
        /// Gets the serial stop bits.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SerialStopBit> GetSerialStopBits();

        /// <summary>
        /// Gets the serial modes.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SerialMode> GetSerialModes();

        /// <summary>
        /// Gets the telegrams.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Telegram> GetAvailableTelegrams();

        /// <summary>
        /// Gets the communication settings.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Communication> GetCommunicationSettings();

        /// <summary>
        /// Gets the serial setting by communication identifier.
        /// </summary>
        /// <param name="communicationId">The communication identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerialSetting GetSerialSettingByCommunicationId(int communicationId);

        /// <summary>
        /// Saves the serial settings.
        /// </summary>
        /// <param name="serialSetting">The serial setting.</param>
        /// <param name="telegramString">The telegram string.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveSerialSetting(SerialSetting serialSetting, string telegramString);

        /// <summary>
        /// ResetDataAquisition, used after IOSetup Backup!
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void ResetDataAquisition(List<DataSourceConfiguration> configuration);

        /// <summary>
        /// Gets the positions that are reachable and active.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        PlaceInformation[] GetActivePlaceInformation();

        /// <summary>
        /// Gets the place information.
        /// </summary>
        /// <param name="place">The position.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        PlaceInformation GetPlaceInformation(Places place);

        /// <summary>
        /// Gets all application types.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<ApplicationType> GetApplicationTypes();

        /// <summary>
        /// Gets the ethernet setting by communication id.
        /// </summary>
        /// <param name="communicationId">The communication id.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        EthernetSetting GetEthernetSettingByCommunicationId(int communicationId);

        /// <summary>
        /// Saves the Ethernet setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="telegramString">The telegram string.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveEthernetSetting(EthernetSetting setting, string telegramString);

        /// <summary>
        /// Gets the profibus setting by communication identifier.
        /// </summary>
        /// <param name="communicationId">The communication identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ProfibusSetting GetProfibusSettingByCommunicationId(int communicationId);

        /// <summary>
        /// Saves the Profibus setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="telegramString">The telegram string.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveProfibusSetting(ProfibusSetting setting, string telegramString);

        /// <summary>
        /// Gets the instrument information.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        InstrumentInformation GetInstrumentInformation();

        /// <summary>
        /// Gets all system settings.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SettingsVersion> GetSettings();

        /// <summary>
        /// Gets the current system settings version.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetCurrentVersionId();

        /// <summary>
        /// Gets the settings details by version identifier
        /// </summary>
        /// <param name="versionId"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SettingsDetails GetSettingsDetailsByVersionId(int versionId);

        /// <summary>
        /// Saves the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="configSettings">The configuration settings.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int SaveSettings(SettingsDetails settings, SettingsVersion configSettings, bool copyPresetNameToNewVersion);

        /// <summary>
        /// Gets the security levels.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SecurityLevel> GetSecurityLevels();

        /// <summary>
        /// Changes the pin code.
        /// </summary>
        /// <param name="levelCode">The level code.</param>
        /// <param name="oldPinHash">The old pin.</param>
        /// <param name="newPinHash">The new pin.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool ChangePinCode(LevelCodes levelCode, string oldPinHash, string newPinHash);

        /// <summary>
        /// Resets the pin code.
        /// </summary>
        /// <param name="levelCode">The level code.</param>
        /// <param name="resetPinHash">The Reset Pin (hash).</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool ResetPinCode(LevelCodes levelCode, string resetPinHash);
        /// <summary>
        /// Gets the parameter presets by temperature mode identifier.
        /// </summary>
        /// <param name="tempModeId">The temp mode identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<ParameterPreset> GetParameterPresets(int tempModeId);

        /// <summary>
        /// This is a request/reply operation, not one-way, so the client waits for a reply. A reply
        /// that never arrives shows up on the client as a timeout or communication error, not as a
        /// ServiceFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void RebootMachine();

        /// <summary>
        /// Gets all possible languages.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<Language> GetAllLanguages();

        /// <summary>
        /// Gets all possible keyboard layouts.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<KeyboardLayout> GetAllKeyboardLayouts();

        /// <summary>
        /// Gets all possible date formats.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<DateFormat> GetAllDateFormats();

        /// <summary>
        /// Gets all possible place input preset formats.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<PlaceInputPreset> GetPlaceInputPresets();

        /// <summary>
        /// Starts the configuration set.
        /// </summary>
        /// <param name="versionId"></param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void ActivateSet(int versionId);

        /// <summary>
        /// Returns the display setting for the instrument as a whole; it takes no version or
        /// settings argument.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        InstrumentDisplaySettings GetCurrentDisplaySetting();

        /// <summary>
        /// Keyed by temperature mode, so the client gets the defaults for every mode in one call
        /// rather than one call per mode.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> GetDefaultParameters();

        /// <summary>
        /// Keyed by temperature mode in the same way as the default parameters, so both results can
        /// be looked up with the same mode value.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> GetDefaultFormulaStrings();

        /// <summary>
        /// Takes no settings argument, unlike the lookups below that narrow results to one settings
        /// object.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<ApplicationFormulaType> GetAllApplicationFormulaTypes();

        /// <summary>
        /// Parameter names are part of the message format. Renaming Name or Description changes the
        /// element names on the wire and breaks clients built against this contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetEvaluationTypeId(string Name, string Description);

        /// <summary>
        /// Parameter names are part of the message format, so ApplicationTypeId must keep its exact
        /// spelling and casing for existing clients.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<DisplayVariableType> GetAvailableDisplayValuesByApplicationTypeId(SettingsDetails settings, int ApplicationTypeId);

        /// <summary>
        /// Returns plain strings with no type information; use the variant that returns key/value
        /// pairs when a type is needed.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetAllDisplayValues();

        /// <summary>
        /// The filter is an application formula type id here, not an application type id as in the
        /// similar lookups around it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<DisplayVariableType> GetAvailableValuesByApplicationFormulaTypeId(SettingsDetails settings, int ApplicationFormulaTypeId);

        /// <summary>
        /// Returned as key/value pairs rather than a dictionary, so the list can hold more than one
        /// entry per name and keeps its order.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<KeyValuePair<string, int>> GetAllDisplayValuesMeasurementsWithType();

        /// <summary>
        /// Same signature as GetAvailableDisplayValuesByApplicationTypeId, but WCF treats the two
        /// as separate operations because their names differ.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<DisplayVariableType> GetAvailableDisplayValues(SettingsDetails settings, int ApplicationTypeId);

        /// <summary>
        /// Takes a whole Telegram object rather than a name, so the full object is serialized into
        /// every request.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetTelegramId(Telegram telegram);

        /// <summary>
        /// The params keyword only affects C# callers of this interface. Over the wire, and in
        /// generated client proxies, the argument is an ordinary array.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<VersionComparePropertyItem> GetSettingsVersionDifferencesById(params int[] versionsId);

        /// <summary>
        /// Takes an array of ids and returns a list, so several versions can be fetched in one
        /// round trip.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SettingsVersion> GetSettingsVersionByVersionId(int[] versionId);

        /// <summary>
        /// Returns one flag per key as a dictionary. The flag for each version has to be read
        /// separately, because a call can succeed overall while some entries are false.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerializableDictionary<int, bool> MarkSettingsVersionsForRemoval(List<int> versionsId, bool deleteMeasurementClearance);

        /// <summary>
        /// The comment text comes before the version id, unlike most other operations here, where
        /// the id comes first.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateSettingsVersionComment(string newComment, int versionId);

        /// <summary>
        /// Returns an array rather than a List, so clients receive a fixed-size result.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ClientConnectionInfo[] GetRemoteClientConnections();

        /// <summary>
        /// Setting presets are addressed by version id in the save, delete and activate operations
        /// that follow.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<SettingPreset> GetAllSettingPresets();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveSettingPreset(SettingPreset settingPreset);

        /// <summary>
        /// Takes a version id rather than a SettingPreset object, so the caller only needs the id
        /// to delete.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void DeleteSettingPreset(int versionId);

        /// <summary>
        /// Takes a version id, matching DeleteSettingPreset.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void ActivateSettingPreset(int versionId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<WirelessModule> GetConnectedModules();

        /// <summary>
        /// Takes a list of places and returns a list of results, so several lance checks run in a
        /// single call.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<LanceCheck> PerformLanceCheck(List<Places> places);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<EvaluationTypeEntity> GetAllEvaluationTypes();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Places GetMeasurementPlace(int measurementId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<LanceCheck> GetLanceCheckInitalData(Places place);

        /// <summary>
        /// Every listed measurement is simulated against the single version id passed in.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<MeasurementSimulation> SimulateMeasurements(List<int> measurementIds, int versionId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<int> GetUnavailableServerSetupPorts();

        /// <summary>
        /// Takes the MlgOperationArgumentSimulateOutput wrapper type rather than separate
        /// arguments, so fields can be added to it without changing the operation signature.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool TestOutputCommunication(MlgOperationArgumentSimulateOutput argument);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string GetInstrumentName();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        LANSettings GetLANSettings();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool SetLANSettings(LANSettings settings);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<HeatNumberInfo> GetAllHeatNumbers();

        /// <summary>
        /// The heat number is passed as a string, so its format is not checked by the contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SetNextHeatNumber(Places place, string nextHeatNumber);

        /// <summary>
        /// Has the same argument shape as SaveSettings but no copy flag, and returns nothing.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void ImportSettings(SettingsDetails settings, SettingsVersion configSettings);

        /// <summary>
        /// The parameter is named versionsId, but the operation marks measurements. The name is
        /// part of the wire format, so it has to stay as it is.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        SerializableDictionary<int, bool> MarkMeasurementsForRemoval(List<int> versionsId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void PerformDatabaseMaintenance();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        InstrumentEntity GetCurrentInstrumentEntity();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateWirelessSafetyModeAndPairings(InstrumentEntity instrumentEntity);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        InstrumentType GetInstrumentType();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        LicenseReport RetrieveLicenseReport();

        /// <summary>
        /// The whole file is sent as one byte array inside the message, so its size is bounded by
        /// the binding's message size and array length quotas.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateLicense(byte[] fileContent);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string RetrieveHardwareId();

        /// <summary>
        /// Only a file name is sent, so the file must already be reachable by the service under
        /// that name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ImportDatabaseResult RestoreDatabase(string filename);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string RetrieveSerialNumber();

        /// <summary>
        /// Returns an array rather than a List, so clients receive a fixed-size result.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        PreviewFeature[] GetAllPreviewFeatures();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SavePreviewFeature(Features feature, bool enabled);

        /// <summary>
        /// No fault contract is declared, so a client receives any server error here only as a
        /// general, untyped fault.
        /// </summary>
        [OperationContract]
        bool IsPreviewFeatureEnabled(Features feature);

        /// <summary>
        /// No fault contract is declared, so errors reach the client as general faults, not as a
        /// ServiceFault.
        /// </summary>
        [OperationContract]
        AutomaticXmlExportSettings GetAutomaticXmlExportSettings();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveAutomaticXmlExportSettings(AutomaticXmlExportSettings settings);

        /// <summary>
        /// Returns a string array rather than a List like GetAvailableDisplayNames.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string[] GetApplicationDisplayNames();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        CloudCommunicationSettings RetrieveCloudCommunicationSettings();

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveCloudCommunicationSettings(CloudCommunicationSettings settings);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        CloudDeviceInfo RetrieveCloudDeviceInfo();

        /// <summary>
        /// Only the measurement id is sent; the client never passes measurement data in this call.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SendMeasurementToCloud(int measurementId);
    }
}
