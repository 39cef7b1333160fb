using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Argument;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.Cloud;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;

namespace Cynerix.MultilabGlobal.Wpf.Client.Proxies
{
    /// <summary>
    /// Proxy over the general service contract. Each member forwards one call to the channel, and a
    /// few first raise the send timeout for operations that run long.
    /// </summary>
    [CLSCompliant(false)]
    public class MultiLabGeneralServiceProxy : ClientBase<IMultiLabGeneralContract>, IMultiLabGeneralContract
    {
        /// <summary>
        /// initialize endpoint for use over TCP or named pipe
        /// </summary>
        private static System.ServiceModel.EndpointAddress EndPointAddress;

        /// <summary>
        /// constructor
        /// </summary>
        public MultiLabGeneralServiceProxy()
        {
            //determine the moding type from config
            var mlgClientType = Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetMlgClientTypeFromConfiguration();

            // The client type read from configuration decides whether the endpoint address comes
            // from the configuration file or from ProxyEndpointsConfiguration.
            switch (mlgClientType)
            {
                // Local and Viewer clients keep the address of the default endpoint in the
                // application configuration file.
                case MlgClientType.Local:
                case MlgClientType.Viewer:
                    //do not set an endpoint address but rely on the default endpoint from the application configuration file
                    break;
                // Every other client type, including values added to MlgClientType later, gets the
                // address from ProxyEndpointsConfiguration.
                default:
                    // Filled inside the lock and assigned outside it, so the endpoint is touched
                    // only after the shared address is settled.
                    System.ServiceModel.EndpointAddress address = null;

                    // Ensure that the object itself is thread-safe when using singleton pattern.
                    lock (typeof(MeasurementServiceProxy))
                    {
                        // The address is built once per process and reused by every later
                        // instance, so changes to the configured general-service address are not
                        // picked up until restart.
                        if (EndPointAddress == null)
                        {
                            // A null or malformed address string makes the EndpointAddress
                            // constructor throw. The static field then stays null, and the next
                            // instance tries again.
                            EndPointAddress = new EndpointAddress(ProxyEndpointsConfiguration.GetEndpointAddress(ProxyEndpointsConfiguration.ServiceName.GeneralService));
                        }

                        // Every instance shares this one EndpointAddress object.
                        address = EndPointAddress;
                    }

                    // Must be set before the channel is first used. Once it is opened, the address
                    // of this proxy is fixed.
                    this.Endpoint.Address = address;

                    // The address is set only on this path. Local and Viewer keep whatever the
                    // configuration file declares.
                    break;
            }
        }

        /// <summary>
        /// ctor - using endpointConfigurationName and remoteAddress
        /// </summary>
        /// <param name="endpointConfigurationName">endpointConfigurationName</param>
        /// <param name="remoteAddress">remoteAddress</param>
        public MultiLabGeneralServiceProxy(
  string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

		/// <summary>
		/// Update the firmware of a wireless module
		/// </summary>
		/// <param name="module">a wireless module with the new firmware</param>
		/// <returns>The result of the operation. MlgConstants.String_Success for success, otherwise the error</returns>
		public string UpdateWirelessModule(WirelessModule module)
        {
            // Firmware transfer takes far longer than an ordinary call, so the send timeout is
            // raised first. It is never reset, so every later call on this instance keeps the
            // longer timeout.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationWirelessFirmwareUpdate;
            // The result is a string, not an exception: MlgConstants.String_Success means success,
            // and any other text is the error to show.
            return this.Channel.UpdateWirelessModule(module);
        }        
        
		/// <summary>
		/// Recover a wireless module
		/// </summary>
		/// <returns>The result of the operation. MlgConstants.String_Success for success, otherwise the error</returns>
		public string RecoverModule()
        {
            // Recovery uses the same long timeout as a firmware update. As with every timeout
            // change here, it stays in effect for later calls on this instance.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationWirelessFirmwareUpdate;
            return this.Channel.RecoverModule();
        }

        /// <summary>
        /// Get the latest measurements from all places
        /// Returns nice object
        /// </summary>
        /// <returns></returns>
        public List<Measurement> GetLatestMeasurements()
        {
            // Uses the binding's current send timeout, which an earlier long-running call on this
            // instance may have raised.
            return this.Channel.GetLatestMeasurements();
        }


        /// <summary>
        /// Gets the available display names for the given settings
        /// </summary>
        /// <param name="settings">The settings</param>
        /// <returns>All available displayvalues</returns>
        public List<string> GetAvailableDisplayNames(SettingsDetails settings)
        {
            return this.Channel.GetAvailableDisplayNames(settings);
        }

        /// <summary>
        /// Get information about the latest measurements from all places
        /// </summary>
        /// <returns></returns>
        public List<Measurement> GetLatestMeasurementsInfo()
        {
            return this.Channel.GetLatestMeasurementsInfo();
        }

        /// <summary>
        /// Get a full measurement from the DataEngine
        /// </summary>
        /// <returns></returns>
        public Measurement GetFullMeasurementById(int measurementId)
        {
            // measurementId is passed as is. What an unknown id returns is decided by the service.
            return this.Channel.GetFullMeasurementById(measurementId);
        }

        /// <summary>
        /// Get the application info by a measurement id
        /// </summary>
        /// <param name="measurementId">the measurement id</param>
        /// <returns>the application info</returns>
        public ApplicationInfo GetApplicationInfoByMeasurementId(int measurementId)
        {
            return this.Channel.GetApplicationInfoByMeasurementId(measurementId);
        }
        /// <summary>
        /// Get all places with the current parameter values.
        /// </summary>
        /// <returns></returns>
        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> GetCurrentParameterValues()
        {
            // Keyed first by place, then by parameter id.
            return this.Channel.GetCurrentParameterValues();
        }

        /// <summary>
        /// Save a new parameter value. Parameter Id, Place and value must be set
        /// </summary>
        /// <param name="parameters">The new parameter value</param>
        public void SaveParameter(UsedParameter parameters)
        {
            // Parameter id, place and value must all be set on the argument, as the service
            // identifies the stored value by them.
            this.Channel.SaveParameter(parameters);
        }

        /// <summary>
        /// Save new parameter value. Parameter Id, Place and value must be set
        /// </summary>
        /// <param name="parameters">The dictionary with new set values</param>
        public void SaveParameters(SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> parameters)
        {
            // Same shape as the result of GetCurrentParameterValues: place, then parameter id.
            this.Channel.SaveParameters(parameters);
        }

        /// <summary>
        /// Returns a list with all ThermoCoupleTypes.
        /// </summary>
        /// <returns></returns>
        public List<ThermoCoupleTypeEntity> GetThermoCoupleTypeEntities()
        {
            return Channel.GetThermoCoupleTypeEntities();
        }

        /// <summary>
        /// Returns a list with all Temperature scals.
        /// </summary>
        /// <returns></returns>
        public List<TemperatureScaleEntity> GetTemperatureScaleEntities()
        {
            return Channel.GetTemperatureScaleEntities();
        }

        /// <summary>
        /// Returns a list with all available burn out settings
        /// </summary>
        /// <returns></returns>
        public List<BurnoutEntity> GetBurnoutEntities()
        {
            return Channel.GetBurnoutEntities();
        }

        /// <summary>
        /// Gets all error definitions
        /// </summary>
        /// <returns>Array of error descriptions</returns>
        public SerializableDictionary<ErrorCode, ErrorDescription> GetErrorDescriptions(LanguageEnum language)
        {
            // The descriptions come back in the requested language, keyed by error code.
            return Channel.GetErrorDescriptions(language);
        }

        /// <summary>
        /// Returns the system description from the SystemManagement namespace, not System from the
        /// framework.
        /// </summary>
        public Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents.System GetSystem()
        {
            return Channel.GetSystem();
        }

        /// <summary>
        /// Checks if its a wireless place.
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public bool IsWirelessPlace(Places place)
        {
            return Channel.IsWirelessPlace(place);
        }

        /// <summary>
        /// Mode names are localised by the language argument.
        /// </summary>
        public List<TemperatureMode> GetTemperatureModes(LanguageEnum language)
        {
            return this.Channel.GetTemperatureModes(language);
        }

        /// <summary>
        /// Sets the active temperature mode on the instrument for all clients, not just this proxy.
        /// </summary>
        public void SetTemperatureMode(TemperatureMode mode)
        {
            this.Channel.SetTemperatureMode(mode);
        }

        /// <summary>
        /// Reads the mode that SetTemperatureMode last stored.
        /// </summary>
        public TemperatureMode GetCurrentTemperatureMode()
        {
            return this.Channel.GetCurrentTemperatureMode();
        }

        /// <summary>
        /// Set the specified place to manual takeover.
        /// </summary>
        /// <param name="place">the place to take over</param>
        /// <returns>true if operation succeeds, false otherwise</returns>
        public bool ManualTakeOverPlace(Places place)
        {
            // A false result means the takeover did not happen, and the place stays in its
            // previous mode.
            return this.Channel.ManualTakeOverPlace(place);
        }

        /// <summary>
        /// Release the specified place from manual takeover (back to automatic).
        /// </summary>
        /// <param name="place">the place to release</param>
        /// <returns>true if operation succeeds, false otherwise</returns>        
        public bool ReleaseManualTakeOverPlace(Places place)
        {
            // The counterpart of ManualTakeOverPlace. A false result leaves the place in manual
            // takeover.
            return this.Channel.ReleaseManualTakeOverPlace(place);
        }

        /// <summary>
        /// The log is streamed, and the download can outlast the default timeout, so the longer
        /// log-download timeout is set before the call.
        /// </summary>
        public Stream GetLog()
        {
            // Stays in effect for later calls on this instance.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationTimeoutDownloadLogFiles;
            return this.Channel.GetLog();
        }

		/// <summary>
		/// The database file is streamed and reuses the log-download timeout.
		/// </summary>
		public Stream GetDatabase()
		{
			// Must be set before the call, because the timeout applies when the request is sent.
			this.Endpoint.Binding.SendTimeout = WcfConstants.OperationTimeoutDownloadLogFiles;
			return this.Channel.GetDatabase();
		}

        /// <summary>
        /// Wireless power management settings, read as currently stored.
        /// </summary>
        public WirelessPowerManagement GetCurrentPowermanagementSettings()
        {
            return this.Channel.GetCurrentPowermanagementSettings();
        }

        /// <summary>
        /// Overwrites the stored power management settings with the given object.
        /// </summary>
        public void SaveCurrentPowermanagementSettings(WirelessPowerManagement settings)
        {
            this.Channel.SaveCurrentPowermanagementSettings(settings);
        }
        /// <summary>
        /// Checks if a place has been taken over by the manually
        /// </summary>
        /// <param name="place">the place to check</param>
        /// <returns>true if place is in manual takeover</returns>
        public bool IsPlaceManuallyOvertaken(Places place)
        {
            // Mirrors ManualTakeOverPlace and ReleaseManualTakeOverPlace: true while the place is
            // held manually.
            return this.Channel.IsPlaceManuallyOvertaken(place);
        }

        /// <summary>
        /// Returns all evaluation types.
        /// </summary>
        /// <returns>evaluation types</returns>
        public List<EvaluationTypeEntity> GetEvaluationTypes()
        {
            // Compare GetAllEvaluationTypes below, which is a separate service operation.
            return this.Channel.GetEvaluationTypes();
        }

        /// <summary>
        /// Returns all available units from the given languag
        /// </summary>
        /// <param name="language">the language</param>
        /// <returns>all available unit objects</returns>
        public List<Unit> GetAvailableUnits(LanguageEnum language)
        {
            // Unit names are returned in the given language.
            return this.Channel.GetAvailableUnits(language);
        }

        /// <summary>
        /// Gets all possible serial baud rates.
        /// </summary>
        /// <returns></returns>
        public List<SerialBaudRate> GetSerialBaudRates()
        {
            // The serial lookups below return the allowed choices for a SerialSetting.
            return this.Channel.GetSerialBaudRates();
        }

        /// <summary>
        /// Gets all possible serial parities.
        /// </summary>
        /// <returns></returns>
        public List<SerialParity> GetSerialParities()
        {
            return this.Channel.GetSerialParities();
        }

        /// <summary>
        /// Gets all possible serial handshakes.
        /// </summary>
        /// <returns></returns>
        public List<SerialHandshake> GetSerialHandshakes()
        {
            return this.Channel.GetSerialHandshakes();
        }

        /// <summary>
        /// Gets all possible serial stop bits.
        /// </summary>
        /// <returns></returns>
        public List<SerialStopBit> GetSerialStopBits()
        {
            return this.Channel.GetSerialStopBits();
        }

        /// <summary>
        /// Gets all possible serial modes.
        /// </summary>
        /// <returns></returns>
        public List<SerialMode> GetSerialModes()
        {
            return this.Channel.GetSerialModes();
        }

        /// <summary>
        /// Gets a list of all available telegrams (objects).
        /// </summary>
        /// <returns></returns>
        public List<Telegram> GetAvailableTelegrams()
        {
            return this.Channel.GetAvailableTelegrams();
        }

        /// <summary>
        /// Gets a list of all Communication objects, i.e.
        /// the interfaces for the outputs, with associated parameters.
        /// </summary>
        /// <returns></returns>
        public List<Communication> GetCommunicationSettings()
        {
            return this.Channel.GetCommunicationSettings();
        }

        /// <summary>
        /// Gets a SerialSetting object associated with the specified communication id.
        /// </summary>
        /// <param name="communicationId"></param>
        /// <returns></returns>
        public SerialSetting GetSerialSettingByCommunicationId(int communicationId)
        {
            // communicationId is an id from GetCommunicationSettings.
            return this.Channel.GetSerialSettingByCommunicationId(communicationId);
        }

        /// <summary>
        /// Saves a SerialSetting object.
        /// </summary>
        /// <param name="serialSetting"></param>
        /// <param name="telegramString"></param>
        public void SaveSerialSetting(SerialSetting serialSetting, string telegramString)
        {
            // The telegram is sent as a string beside the setting and stored with it.
            this.Channel.SaveSerialSetting(serialSetting, telegramString);
        }

		/// <summary>
		/// Resets the aquisition units to given configurtaion
		/// </summary>
		/// <param name="configuration">the configuration to use</param>
		public void ResetDataAquisition(List<DataSourceConfiguration> configuration)
		{
            // Replaces the acquisition setup with the given configuration list. How an empty list
            // is handled is up to the service.
            Channel.ResetDataAquisition(configuration);
        }

        /// <summary>
        /// Returns the Place Information for all active places.
        /// </summary>
        /// <returns></returns>
        public PlaceInformation[] GetActivePlaceInformation()
        {
	        // Only active places are returned. Use GetPlaceInformation for one place whatever its
	        // state.
	        return Channel.GetActivePlaceInformation();
        }

        /// <summary>
        /// Returns the place information of the given place.
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public PlaceInformation GetPlaceInformation(Places place)
        {
            return this.Channel.GetPlaceInformation(place);
        }

        /// <summary>
        /// Gets all available application types.
        /// </summary>
        /// <returns>List of application types.</returns>
        public List<ApplicationType> GetApplicationTypes()
        {
            return this.Channel.GetApplicationTypes();
        }

        /// <summary>
        /// Gets EthernetSetting for the given communicationId.
        /// </summary>
        /// <param name="communicationId">Id of the communication</param>
        /// <returns>EhternetSetting object.</returns>
        public EthernetSetting GetEthernetSettingByCommunicationId(int communicationId)
        {
            // communicationId is an id from GetCommunicationSettings, as for the serial and
            // profibus lookups.
            return this.Channel.GetEthernetSettingByCommunicationId(communicationId);
        }

        /// <summary>
        /// Save ethernet setting (server or client).
        /// </summary>
        /// <param name="setting">An EthernetSetting object</param>
        /// <param name="telegramString">A telegram as string</param>
        public void SaveEthernetSetting(EthernetSetting setting, string telegramString)
        {
            // The setting and its telegram are saved together in one call.
            this.Channel.SaveEthernetSetting(setting, telegramString);
        }

        /// <summary>
        /// Gets ProfibusSetting for the given communicationId.
        /// </summary>
        /// <param name="communicationId">Id of the communication</param>
        /// <returns>ProfibusStetting object.</returns>
        public ProfibusSetting GetProfibusSettingByCommunicationId(int communicationId)
        {
            return this.Channel.GetProfibusSettingByCommunicationId(communicationId);
        }

        /// <summary>
        /// Save profibus setting including telegram.
        /// </summary>
        /// <param name="setting">ProfibusSetting object</param>
        /// <param name="telegramString">A telegram as string</param>
        public void SaveProfibusSetting(ProfibusSetting setting, string telegramString)
        {
            // The setting and its telegram are saved together in one call.
            this.Channel.SaveProfibusSetting(setting, telegramString);
        }
    
	    /// <summary>
        /// Returns the instrument information entity
        /// </summary>
        /// <returns></returns>
        public InstrumentInformation GetInstrumentInformation()
        {
            return this.Channel.GetInstrumentInformation();
        }

        /// <summary>
        /// Returns ComfigSetting Objects which are the informations without the settings
        /// </summary>
        /// <returns></returns>
        public List<SettingsVersion> GetSettings()
        {
            // These carry version information only. Use GetSettingsDetailsByVersionId for the
            // contents.
            return this.Channel.GetSettings();
        }

        /// <summary>
        /// Returns the current settings version id
        /// </summary>
        /// <returns></returns>
        public int GetCurrentVersionId()
        {
            // The id of the active settings version, usable with GetSettingsDetailsByVersionId.
            return this.Channel.GetCurrentVersionId();
        }

        /// <summary>
        /// Returns the settings by the given version id
        /// </summary>
        /// <param name="versionId">the version id</param>
        /// <returns></returns>
        public SettingsDetails GetSettingsDetailsByVersionId(int versionId)
        {
            return this.Channel.GetSettingsDetailsByVersionId(versionId);
        }

        /// <summary>
        /// Returns all available security levels
        /// </summary>
        /// <returns></returns>
        public List<SecurityLevel> GetSecurityLevels()
        {
            return this.Channel.GetSecurityLevels();
        }

        /// <summary>
        /// Change pincode of the level
        /// </summary>
        /// <param name="levelCode">the level</param>
        /// <param name="oldPinHash">the old pin</param>
        /// <param name="newPinHash">the new pin</param>
        /// <returns></returns>
        public bool ChangePinCode(LevelCodes levelCode, string oldPinHash, string newPinHash)
        {
            // The pins travel as hashes, so callers hash them before the call. A false result
            // leaves the old pin in place.
            return this.Channel.ChangePinCode(levelCode, oldPinHash, newPinHash);
        }

        /// <summary>
        /// Reset the pincode by the reset code!
        /// </summary>
        /// <param name="levelCode">the level</param>
        /// <param name="resetPinHash">the reset code</param>
        /// <returns></returns>
        public bool ResetPinCode(LevelCodes levelCode, string resetPinHash)
        {
            // The reset code also travels as a hash.
            return this.Channel.ResetPinCode(levelCode, resetPinHash);
        }

        /// <summary>
        /// saves the given configuration
        /// </summary>
        /// <param name="settings">the settings</param>
        /// <param name="configSettings">the version</param>
        public int SaveSettings(SettingsDetails settings, SettingsVersion configSettings, bool copyPresetNameToNewVersion)
        {
            // Returns an int from the service. copyPresetNameToNewVersion is passed through
            // unchanged.
            return this.Channel.SaveSettings(settings, configSettings, copyPresetNameToNewVersion);
        }

        /// <summary>
        /// gets all temperature presets for the given temperature mode
        /// </summary>
        /// <param name="tempModeId">the temperature mode id</param>
        /// <returns></returns>
        public List<ParameterPreset> GetParameterPresets(int tempModeId)
        {
            return this.Channel.GetParameterPresets(tempModeId);
        }

        /// <summary>
        /// Reboot the machine
        /// </summary>
        public void RebootMachine()
        {
            // The connection drops once the machine restarts, so callers should expect later calls
            // on this proxy to fail.
            this.Channel.RebootMachine();
        }

        /// <summary>
        /// Get all languages available
        /// </summary>
        /// <returns></returns>
        public List<Language> GetAllLanguages()
        {
            return this.Channel.GetAllLanguages();
        }

        /// <summary>
        /// Get all keyboardlayouts available
        /// </summary>
        /// <returns></returns>
        public List<KeyboardLayout> GetAllKeyboardLayouts()
        {
            return this.Channel.GetAllKeyboardLayouts();
        }

        /// <summary>
        /// Get all dateformats available
        /// </summary>
        /// <returns></returns>
        public List<DateFormat> GetAllDateFormats()
        {
            return this.Channel.GetAllDateFormats();
        }

        /// <summary>
        /// Returns the stored place input presets.
        /// </summary>
        public List<PlaceInputPreset> GetPlaceInputPresets()
        {
            return this.Channel.GetPlaceInputPresets();
        }

        /// <summary>
        /// Activating a settings set takes longer than an ordinary call, so its own timeout is set
        /// first.
        /// </summary>
        public void ActivateSet(int versionId)
        {
            // Stays in effect for later calls on this instance.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationActivateSet;

            // versionId identifies the settings version to activate, as returned by GetSettings.
            this.Channel.ActivateSet(versionId);
        }
        /// <summary>
        /// Gets the current display setting
        /// </summary>
        /// <returns>an instrument dispaly setting</returns>
        public InstrumentDisplaySettings GetCurrentDisplaySetting()
        {
            return this.Channel.GetCurrentDisplaySetting();
        }

        /// <summary>
        /// Returns default parameters according to inital data.
        /// </summary>
        /// <returns></returns>
        public SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> GetDefaultParameters()
        {
            return this.Channel.GetDefaultParameters();
        }

        /// <summary>
        /// Returns default formula strings according to inital data.
        /// </summary>
        /// <returns></returns>
        public SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> GetDefaultFormulaStrings()
        {
            return this.Channel.GetDefaultFormulaStrings();
        }

        /// <summary>
        /// Get a full measurement from the DataEngine
        /// </summary>
        /// <returns></returns>
        public List<Measurement> GetFullMeasurementsById(List<int> measurementIds)
        {
            // Fetching many full measurements can be large, so the log-download timeout is reused
            // here.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationTimeoutDownloadLogFiles;

            // The list of ids is sent as is. Duplicates and empty lists are handled by the
            // service.
            return this.Channel.GetFullMeasurementsById(measurementIds);
        }

        /// <summary>
        /// Returns all available tyoes.
        /// </summary>
        /// <returns></returns>
        public List<ApplicationFormulaType> GetAllApplicationFormulaTypes()
        {
            return this.Channel.GetAllApplicationFormulaTypes();
        }

        /// <summary>
        /// Returns the evaluationtypeId regarding the name and description.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Description"></param>
        /// <returns></returns>
        public int GetEvaluationTypeId(string Name, string Description)
        {
            // Finds the id by both name and description together.
            return this.Channel.GetEvaluationTypeId(Name, Description);
        }

        /// <summary>
        /// Takes unsaved settings, so values can be listed for settings not yet stored.
        /// </summary>
        public List<DisplayVariableType> GetAvailableDisplayValuesByApplicationTypeId(SettingsDetails settings, int ApplicationTypeId)
        {
            return this.Channel.GetAvailableDisplayValuesByApplicationTypeId(settings, ApplicationTypeId);
        }

        /// <summary>
        /// Gets the available values by the application formula type id
        /// </summary>
        /// <param name="settings">The settings</param>
        /// <param name="ApplicationFormulaTypeId">The application formula type id</param>
        /// <returns>All available displayvalues</returns>
        public List<DisplayVariableType> GetAvailableValuesByApplicationFormulaTypeId(SettingsDetails settings, int ApplicationFormulaTypeId)
        {
            return this.Channel.GetAvailableValuesByApplicationFormulaTypeId(settings, ApplicationFormulaTypeId);
        }

        /// <summary>
        /// Gets all possible display values
        /// </summary>
        /// <returns>All available displayvalues</returns>
        public List<string> GetAllDisplayValues()
        {
            return this.Channel.GetAllDisplayValues();
        }
        /// <summary>
        /// Pairs each display value name with an int taken from the service.
        /// </summary>
        public List<KeyValuePair<string, int>> GetAllDisplayValuesMeasurementsWithType()
        {
            return this.Channel.GetAllDisplayValuesMeasurementsWithType();
        }

        /// <summary>
        /// Looks up the stored id of the given telegram object.
        /// </summary>
        public int GetTelegramId(Telegram telegram)
        {
            return this.Channel.GetTelegramId(telegram);
        }

        /// <summary>
        /// The params array lets callers pass any number of version ids, e.g.
        /// GetSettingsVersionDifferencesById(3, 5).
        /// </summary>
        public List<VersionComparePropertyItem> GetSettingsVersionDifferencesById(params int[] versionsId)
        {
            return this.Channel.GetSettingsVersionDifferencesById(versionsId);
        }

        /// <summary>
        /// Returns the settings versions for the given version ids.
        /// </summary>
        /// <param name="versionId"></param>
        /// <returns></returns>
        public List<SettingsVersion> GetSettingsVersionByVersionId(int[] versionId)
        {
            // Takes the ids as an array, one result per found version.
            return this.Channel.GetSettingsVersionByVersionId(versionId);
        }

        /// <summary>
        /// Deleting settings can also clear measurements, so its own timeout is set first. The
        /// result maps each version id to whether it was marked.
        /// </summary>
        public SerializableDictionary<int, bool> MarkSettingsVersionsForRemoval(List<int> versionsId, bool deleteMeasurementClearance)
        {
            // Stays in effect for later calls on this instance.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationDeleteSettings;
            return this.Channel.MarkSettingsVersionsForRemoval(versionsId, deleteMeasurementClearance);
        }
        /// <summary>
        /// Updates the comment.
        /// </summary>
        /// <param name="newComment"></param>
        /// <param name="versionId"></param>
        public void UpdateSettingsVersionComment(string newComment, int versionId)
        {
            // Only the comment of the given version changes.
            this.Channel.UpdateSettingsVersionComment(newComment, versionId);
        }

        /// <summary>
        /// Lists the clients currently connected to the service.
        /// </summary>
        public ClientConnectionInfo[] GetRemoteClientConnections()
        {
            return this.Channel.GetRemoteClientConnections();
        }

        /// <summary>
        /// Gets all settingPresets are saved in the database.
        /// </summary>
        /// <returns></returns>
        public List<SettingPreset> GetAllSettingPresets()
        {
            return this.Channel.GetAllSettingPresets();
        }
        /// <summary>
        /// Saves one setting preset.
        /// </summary>
        public void SaveSettingPreset(SettingPreset settingPreset)
        {
            this.Channel.SaveSettingPreset(settingPreset);
        }
        /// <summary>
        /// The preset is identified by its version id.
        /// </summary>
        public void DeleteSettingPreset(int versionId)
        {
            this.Channel.DeleteSettingPreset(versionId);
        }
        /// <summary>
        /// Activates through the preset path, unlike ActivateSet, and keeps the binding's current
        /// timeout.
        /// </summary>
        public void ActivateSettingPreset(int versionId)
        {
            this.Channel.ActivateSettingPreset(versionId);
        }
        /// <summary>
        /// Returns the wireless modules connected right now.
        /// </summary>
        public List<WirelessModule> GetConnectedModules()
        {
            return this.Channel.GetConnectedModules();
        }

        /// <summary>
        /// The result is keyed by int, with a list of trending values per key.
        /// </summary>
        public Dictionary<int, List<TrendingValue>> GetTrendingValues(TrendingRequest request)
        {
            return this.Channel.GetTrendingValues(request);
        }

        /// <summary>
        /// Performs a lance check and returns the results including trend data if the application type is advanced lance check
        /// </summary>
        /// <param name="places">places to perform the check on</param>
        /// <returns>result list</returns>
        public List<LanceCheck> PerformLanceCheck(List<Places> places)
        {
            // An advanced lance check collects trend data and takes longer, so its own timeout is
            // set first.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationAdvancedLanceCheck;
            // One result per checked place is expected, as the summary says.
            return this.Channel.PerformLanceCheck(places);
        }

        /// <summary>
        /// A separate service operation from GetEvaluationTypes above.
        /// </summary>
        public List<EvaluationTypeEntity> GetAllEvaluationTypes()
        {
            return Channel.GetAllEvaluationTypes();
        }

        /// <summary>
        /// Finds the place where the given measurement was taken.
        /// </summary>
        public Places GetMeasurementPlace(int measurementId)
        {
            return Channel.GetMeasurementPlace(measurementId);
        }

        /// <summary>
        /// Gets all constant lance check settings
        /// </summary>
        /// <param name="place">the place</param>
        /// <returns>a list of constant lance settings</returns>
        public List<LanceCheck> GetLanceCheckInitalData(Places place)
        {
            return this.Channel.GetLanceCheckInitalData(place);
        }

        /// <summary>
        /// Same arguments as GetAvailableDisplayValuesByApplicationTypeId, but a separate service
        /// operation.
        /// </summary>
        public List<DisplayVariableType> GetAvailableDisplayValues(SettingsDetails settings, int ApplicationTypeId)
        {
            return this.Channel.GetAvailableDisplayValues(settings, ApplicationTypeId);
        }

        /// <summary>
        /// Gets the simulated measurements regarding the given measurementids and settings version.
        /// </summary>
        /// <param name="measurementIds">The measurements ids</param>
        /// <param name="versionId">The settings version used to simulate</param>
        /// <returns>List of measurement simulation contains measurement, message and successful.</returns>
        public List<MeasurementSimulation> SimulateMeasurements(List<int> measurementIds, int versionId)
        {
            // Recomputes stored measurements with another settings version. Each result says
            // whether it succeeded and carries a message.
            return this.Channel.SimulateMeasurements(measurementIds, versionId);
        }

        /// <summary>
        /// Gets the latest hardware test results.
        /// </summary>
        /// <returns></returns>
        public HardwareTestResults GetLatestHardwareTestResults()
        {
            // Reads stored results without running a new test.
            return this.Channel.GetLatestHardwareTestResults();
        }

        /// <summary>
        /// Executes a new hardware test and returns the results.
        /// </summary>
        /// <returns></returns>
        public HardwareTestResults ExecuteHardwareTest()
        {
            // Running a hardware test takes longer than an ordinary call, so its own timeout is
            // set first.
            this.Endpoint.Binding.SendTimeout = WcfConstants.OperationHardwareTest;

            // Returns the new results. This call does not refresh what
            // GetLatestHardwareTestResults returned earlier.
            return this.Channel.ExecuteHardwareTest();
        }

        /// <summary>
        /// Verifies if the settings regarding the given set id are fitting to the current hardware. 
        /// </summary>
        /// <param name="versionSetId">the version set id</param>
        /// <returns></returns>
        public HardwareTestResults VerifySettingsAndHardware(int versionSetId)
        {
            // Checks a settings set against the hardware without activating it.
            return this.Channel.VerifySettingsAndHardware(versionSetId);
        }

        /// <summary>
        /// Ports that cannot be used for a server setup.
        /// </summary>
        public List<int> GetUnavailableServerSetupPorts()
        {
            return this.Channel.GetUnavailableServerSetupPorts();
        }
        
        /// <summary>
        /// A true result means the simulated output was sent.
        /// </summary>
        public bool TestOutputCommunication(MlgOperationArgumentSimulateOutput argument)
        {
            return this.Channel.TestOutputCommunication(argument);
        }

        public string GetInstrumentName()
        {
            return this.Channel.GetInstrumentName();
        }

        /// <summary>
        /// Gets the current LAN Settings
        /// </summary>
        /// <returns>The current LAN Settings</returns>
        public LANSettings GetLANSettings()
        {
            return this.Channel.GetLANSettings();
        }

        /// <summary>
        /// Sets the current LAN Settings
        /// </summary>
        /// <param name="settings">The new LAN Settings</param>
        /// <returns></returns>
        public bool SetLANSettings(LANSettings settings)
        {
            // A false result means the LAN settings were not applied.
            return this.Channel.SetLANSettings(settings);
        }

        /// <summary>
        /// Gets all heat numbers of every place.
        /// </summary>
        /// <returns>all heat numbers</returns>
        public List<HeatNumberInfo> GetAllHeatNumbers()
        {
            return this.Channel.GetAllHeatNumbers();
        }

        /// <summary>
        /// Sets a new heat number for the specified place.
        /// </summary>
        /// <param name="place">the place the heat number is saved for</param>
        /// <param name="nextHeatNumber">a string with the new heat number</param>
        public void SetNextHeatNumber(Places place, string nextHeatNumber)
        {
            // The heat number is a free string stored for the given place.
            this.Channel.SetNextHeatNumber(place, nextHeatNumber);
        }
        /// <summary>
        /// Import passes no flag for the preset name, unlike SaveSettings.
        /// </summary>
        public void ImportSettings(SettingsDetails settings, SettingsVersion configSettings)
        {
            this.Channel.ImportSettings(settings, configSettings);
        }
        /// <summary>
        /// The argument holds measurement ids despite its name. The result maps each id to whether
        /// it was marked.
        /// </summary>
        public SerializableDictionary<int, bool> MarkMeasurementsForRemoval(List<int> versionsId)
        {
            return this.Channel.MarkMeasurementsForRemoval(versionsId);
        }

        /// <summary>
        /// A false result means the name was not stored.
        /// </summary>
        public bool SetInstrumentName(string instrumentName)
        {
            return this.Channel.SetInstrumentName(instrumentName);
        }

	/// <summary>
	/// Runs with the binding's current timeout, which no step here raises.
	/// </summary>
	public void PerformDatabaseMaintenance()
	{
	    this.Channel.PerformDatabaseMaintenance();
	}

        public InstrumentEntity GetCurrentInstrumentEntity()
        {
            return this.Channel.GetCurrentInstrumentEntity();
        }

        /// <summary>
        /// Sends the whole instrument entity. The operation name says the safety mode and pairings
        /// are updated from it.
        /// </summary>
        public void UpdateWirelessSafetyModeAndPairings(InstrumentEntity instrumentEntity)
        {
            this.Channel.UpdateWirelessSafetyModeAndPairings(instrumentEntity);
        }

        public CustomerInfo GetCustomerInfo()
        {
            return this.Channel.GetCustomerInfo();
        }

        public void UpdateCustomerInfo(CustomerInfo customerInfo)
        {
            this.Channel.UpdateCustomerInfo(customerInfo);
        }

        public InstrumentType GetInstrumentType()
        {
            return this.Channel.GetInstrumentType();
        }

        public LicenseReport RetrieveLicenseReport()
        {
            return this.Channel.RetrieveLicenseReport();
        }

        /// <summary>
        /// The raw bytes of the licence file are sent unchanged.
        /// </summary>
        public void UpdateLicense(byte[] fileContent)
        {
            this.Channel.UpdateLicense(fileContent);
        }

        public string RetrieveHardwareId()
        {
            return this.Channel.RetrieveHardwareId();
        }

        /// <summary>
        /// Restoring stops background services, so a fixed ten-minute timeout is used instead of a
        /// WcfConstants value.
        /// </summary>
        public ImportDatabaseResult RestoreDatabase(string filename)
        {
            // Stays in effect for later calls on this instance.
            this.Endpoint.Binding.SendTimeout = TimeSpan.FromMinutes(10); // generous time-out when stopping background services to be safe

            // filename is sent as a string, so it names a file as the service side sees it.
            return this.Channel.RestoreDatabase(filename);
        }

        public string RetrieveSerialNumber()
        {
            return this.Channel.RetrieveSerialNumber();
        }

        public PreviewFeature[] GetAllPreviewFeatures()
        {
            return this.Channel.GetAllPreviewFeatures();
        }

        /// <summary>
        /// Stores whether one preview feature is switched on.
        /// </summary>
        public void SavePreviewFeature(Features feature, bool enabled)
        {
            this.Channel.SavePreviewFeature(feature, enabled);
        }

        public bool IsPreviewFeatureEnabled(Features feature)
        {
            return this.Channel.IsPreviewFeatureEnabled(feature);
        }

        public AutomaticXmlExportSettings GetAutomaticXmlExportSettings()
        {
            return this.Channel.GetAutomaticXmlExportSettings();
        }

        public void SaveAutomaticXmlExportSettings(AutomaticXmlExportSettings settings)
        {
            this.Channel.SaveAutomaticXmlExportSettings(settings);
        }

        public string[] GetApplicationDisplayNames()
        {
            return this.Channel.GetApplicationDisplayNames();
        }

        /// <summary>
        /// Reads the stored cloud settings. SaveCloudCommunicationSettings overwrites them.
        /// </summary>
        public CloudCommunicationSettings RetrieveCloudCommunicationSettings()
        {
            return this.Channel.RetrieveCloudCommunicationSettings();
        }

        public void SaveCloudCommunicationSettings(CloudCommunicationSettings settings)
        {
            this.Channel.SaveCloudCommunicationSettings(settings);
        }

        public CloudDeviceInfo RetrieveCloudDeviceInfo()
        {
            return this.Channel.RetrieveCloudDeviceInfo();
        }

        public void SendMeasurementToCloud(int measurementId)
        {
            // Sends one stored measurement by id. Nothing comes back to show whether it arrived.
            this.Channel.SendMeasurementToCloud(measurementId);
        }
}
}
