using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Licensing;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Cloud;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling;
using ErrorLogger = Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling.ErrorLogger;
using Cynerix.MultilabGlobal.Service.Simulation.Feeder;
using Ionic.Zip;
using Microsoft.Win32;
using HeatNumberInfo = Cynerix.MultilabGlobal.Service.General.HeatNumber.HeatNumberInfo;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     Implements the general contract <see cref="IMultiLabGeneralContract" /> (settings,
	///     parameters, measurements, hardware test, LAN, time, database backup and restore,
	///     licences, wireless) by handing each operation to the entity or manager that does the work.
	///     The operations that act on the instrument are in GeneralService.Instrument.cs.
	///     <para> Client->Server Communication </para>
	/// </summary>
	[ServiceBehavior(Namespace = "urn:cynerix:measuring-systems:multilab-global:schemas",
		ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
	[ErrorHandlerBehaviour(ExceptionToFaultConverter = typeof(ServiceFaultConverter),
		ErrorObserver = typeof(ErrorLogger))]
	public partial class GeneralService : WcfServiceBase, IMultiLabGeneralContract
	{
		/// <summary>Number of measurements the "latest measurements" operations return.</summary>
		private const int LatestMeasurementsCount = 10;

		#region Instrument, customer, licences

		/// <summary>
		/// Only customer, city and location are copied from the current instrument row. The other
		/// instrument fields stay on the server.
		/// </summary>
		public CustomerInfo GetCustomerInfo()
		{
			InstrumentEntity instrument = InstrumentEntity.GetCurrentInstrument();
			return new CustomerInfo { Customer = instrument.Customer, City = instrument.City, Location = instrument.Location };
		}

		public void UpdateCustomerInfo(CustomerInfo customerInfo)
		{
			InstrumentEntity.UpdateCustomerInfo(customerInfo);
		}

		public string GetInstrumentName()
		{
			// The instrument name is the Windows machine name of the server. It is not stored
			// anywhere.
			return Environment.MachineName;
		}

		public InstrumentInformation GetInstrumentInformation()
		{
			return InstrumentInformation.GetInstrumentInformation();
		}

		public InstrumentEntity GetCurrentInstrumentEntity()
		{
			return InstrumentEntity.GetCurrentInstrument();
		}

		public void UpdateWirelessSafetyModeAndPairings(InstrumentEntity instrumentEntity)
		{
			// The settings are stored before the clients are told, so the new pairings are already
			// in the database when the operation reaches them.
			InstrumentEntity.UpdateWirelessSettings(instrumentEntity);
			MlgClientManager.Instance.Execute(new MlgOperationArgumentWirelessSafety { InstrumentEntity = instrumentEntity });
		}

		public LicenseReport RetrieveLicenseReport()
		{
			// Report and HardwareId are read only after Initialize. Updating a licence works on a
			// manager that was not initialized.
			return InitializedLicenseManager().Report;
		}

		public void UpdateLicense(byte[] fileContent)
		{
			new SensorlabLicenseManager().Update(fileContent);
		}

		public string RetrieveHardwareId()
		{
			return InitializedLicenseManager().HardwareId;
		}

		/// <summary>
		/// The instrument's serial number, kept beside its hardware type in the HEN registry key; empty
		/// where the key or value is missing.
		/// </summary>
		public string RetrieveSerialNumber()
		{
			// HKLM is read through the registry view that matches the process bitness. A missing
			// key or value gives an empty string, never null.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN"))
			{
				return key?.GetValue("SerialNumber")?.ToString() ?? string.Empty;
			}
		}

		/// <summary>
		/// Every call builds and initializes its own manager. This single service instance runs
		/// calls concurrently (ConcurrencyMode.Multiple), so no manager state is shared between
		/// calls.
		/// </summary>
		private static SensorlabLicenseManager InitializedLicenseManager()
		{
			var licenseManager = new SensorlabLicenseManager();
			licenseManager.Initialize();
			return licenseManager;
		}

		public void RebootMachine()
		{
			// Process.Start does not wait. The call returns while the restart begins, and clients
			// lose the connection soon after.
			System.Diagnostics.Process.Start("ShutDown", "/r /t 0");
		}

		#endregion

		#region Settings versions and presets

		public List<SettingsVersion> GetSettings()
		{
			return SettingsVersion.SelectAll();
		}

		public int GetCurrentVersionId()
		{
			return SettingsVersion.GetCurrentVersionId();
		}

		public SettingsDetails GetSettingsDetailsByVersionId(int versionId)
		{
			return SettingsDetails.GetSettingsByVersionId(versionId);
		}

		public List<SettingsVersion> GetSettingsVersionByVersionId(int[] versionId)
		{
			return SettingsVersion.GetSettingsVersionByVersionId(versionId);
		}

		public SerializableDictionary<int, bool> MarkSettingsVersionsForRemoval(List<int> versionsId, bool deleteMeasurementClearance)
		{
			return SettingsVersion.MarkSettingsVersionsForRemoval(versionsId, deleteMeasurementClearance);
		}

		public void UpdateSettingsVersionComment(string newComment, int versionId)
		{
			SettingsVersion.UpdateSettingsVersionComment(newComment, versionId);
		}

		public List<SettingPreset> GetAllSettingPresets()
		{
			return SettingPreset.SelectAll();
		}

		/// <summary>
		/// Presets are known by name: a preset of that name is pointed at the given version, or added.
		/// </summary>
		public void SaveSettingPreset(SettingPreset settingPreset)
		{
			// A preset is found by its name. If several rows share that name, the UPDATE moves all
			// of them to the new version.
			var parameters = new SerializableDictionary<string, object> { { "@name", settingPreset.Name }, { "@versionId", settingPreset.VersionSetId } };
			using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
			{
				// No row changed means the name is new, so it is inserted. Update and insert
				// commit together in one transaction.
				if (executer.ExecuteNonQuery("UPDATE SettingPreset SET VersionSetId = @versionId WHERE Name = @name", parameters) == 0)
				{
					executer.ExecuteSave("INSERT INTO SettingPreset (Name, VersionSetId) VALUES (@name, @versionId)", parameters);
				}
				executer.Commit();
			}
		}

		public void DeleteSettingPreset(int versionId)
		{
			using (var dataManager = new DataManager())
			{
				// This removes every preset that points at the version, whatever its name.
				dataManager.ExecuteSaveCommand("DELETE FROM SettingPreset WHERE VersionSetId = @versionId",
					new SerializableDictionary<string, object> { { "@versionId", versionId } });
			}
		}

		public List<ParameterPreset> GetParameterPresets(int tempModeId)
		{
			return ParameterPreset.SelectAll(tempModeId);
		}

		public List<PlaceInputPreset> GetPlaceInputPresets()
		{
			return PlaceInputPreset.SelectAll();
		}

		#endregion

		#region Parameters

		public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> GetCurrentParameterValues()
		{
			// These are the cached values from SystemConfigurator, not a fresh read of the
			// database.
			return SystemConfigurator.Instance.GetCurrentParameterValues;
		}

		/// <summary>
		/// Writes the value into the parameter set it belongs to and reloads the configuration cache,
		/// so the instrument works with it from the next measurement on.
		/// </summary>
		public void SaveParameter(UsedParameter p)
		{
			SaveParameters(new[] { p });
		}

		public void SaveParameters(SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> parameters)
		{
			// The parameters of all places are saved in one transaction.
			SaveParameters(parameters.Values.SelectMany(place => place.Values));
		}

		private static void SaveParameters(IEnumerable<UsedParameter> parameters)
		{
			// All parameters commit together. If one Save throws, Commit and the cache reload are
			// both skipped.
			using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
			{
				foreach (UsedParameter parameter in parameters)
				{
					parameter.Save(executer);
				}
				executer.Commit();
			}
			// The cache is reloaded only after the commit, so it never holds values that were not
			// committed.
			SystemConfigurator.Instance.CacheAll();
		}

		public SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> GetDefaultParameters()
		{
			return InstrumentParamDefault.GetDefaults();
		}

		public SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> GetDefaultFormulaStrings()
		{
			return FormulaDefaultString.GetDefaults();
		}

		public List<TemperatureMode> GetTemperatureModes(LanguageEnum language)
		{
			return TemperatureMode.SelectAll(language);
		}

		public TemperatureMode GetCurrentTemperatureMode()
		{
			return SystemConfigurator.Instance.GetCurrentTemperatureMode();
		}

		public void SetTemperatureMode(TemperatureMode mode)
		{
			using (var dataManager = new DataManager())
			{
				// Only the active Config row changes. The cache reload below makes the new mode
				// visible.
				dataManager.ExecuteSaveCommand("UPDATE Config SET TemperatureModeId = @modeId WHERE IsCurrentlyActive = 1",
					new SerializableDictionary<string, object> { { "@modeId", mode.TemperatureModeId } });
			}
			SystemConfigurator.Instance.CacheAll();
		}

		public InstrumentDisplaySettings GetCurrentDisplaySetting()
		{
			return SystemConfigurator.Instance.GetCurrentDisplaySettings();
		}

		#endregion

		#region Lookup tables

		public List<ThermoCoupleTypeEntity> GetThermoCoupleTypeEntities() => ThermoCoupleTypeEntity.SelectAll();

		public List<TemperatureScaleEntity> GetTemperatureScaleEntities() => TemperatureScaleEntity.SelectAll();

		public List<BurnoutEntity> GetBurnoutEntities() => BurnoutEntity.SelectAll();

		public SerializableDictionary<ErrorCode, ErrorDescription> GetErrorDescriptions(LanguageEnum language) => ErrorDescription.SelectAllInLanguage(language);

		public List<EvaluationTypeEntity> GetEvaluationTypes() => EvaluationTypeEntity.SelectAll();

		public List<EvaluationTypeEntity> GetAllEvaluationTypes() => EvaluationTypeEntity.SelectAll();

		public List<Unit> GetAvailableUnits(LanguageEnum language) => Unit.SelectAll(language);

		public List<SerialBaudRate> GetSerialBaudRates() => SerialBaudRate.SelectAll();

		public List<SerialParity> GetSerialParities() => SerialParity.SelectAll();

		public List<SerialHandshake> GetSerialHandshakes() => SerialHandshake.SelectAll();

		public List<SerialStopBit> GetSerialStopBits() => SerialStopBit.SelectAll();

		public List<SerialMode> GetSerialModes() => SerialMode.SelectAll();

		public List<Language> GetAllLanguages() => Language.SelectAll();

		public List<KeyboardLayout> GetAllKeyboardLayouts() => KeyboardLayout.SelectAll();

		public List<DateFormat> GetAllDateFormats() => DateFormat.SelectAll();

		public List<ApplicationType> GetApplicationTypes() => ApplicationType.SelectAll();

		public string[] GetApplicationDisplayNames() => ApplicationType.GetApplicationDisplayNames();

		public List<ApplicationFormulaType> GetAllApplicationFormulaTypes() => ApplicationFormulaType.SelectAll();

		public List<SecurityLevel> GetSecurityLevels() => SecurityLevel.SelectAll();

		/// <summary>
		/// An evaluation type known by that name, or a new one of the calculated family (a formula
		/// result) under the next free id.
		/// </summary>
		public int GetEvaluationTypeId(string Name, string Description)
		{
			// An existing name returns its id whatever its family. Only new names become the
			// Calculated family.
			EvaluationTypeEntity existing = EvaluationTypeEntity.SelectByName(Name);
			if (existing != null)
			{
				return existing.EvaluationTypeId;
			}

			// Serializable holds the range read by MAX until commit. Two concurrent calls then
			// cannot take the same id; one of them may fail as a deadlock victim instead.
			using (var executer = new TransactionalExecuter(IsolationLevel.Serializable))
			{
				// ISNULL starts an empty table at 1. With ids 1..12 present, the new id is 13.
				int id = Convert.ToInt32(executer.ExecuteScalar("SELECT ISNULL(MAX(EvaluationTypeId), 0) + 1 FROM EvaluationType"));
				// A null description falls back to the name.
				executer.ExecuteSave("INSERT INTO EvaluationType (EvaluationTypeId, Name, Description, FamilyId) VALUES (@id, @name, @description, @family)",
					new SerializableDictionary<string, object> { { "@id", id }, { "@name", Name }, { "@description", Description ?? Name }, { "@family", (int)EvaluationFamily.Calculated } });
				executer.Commit();
				return id;
			}
		}

		#endregion

		#region Security

		/// <summary>
		/// The client sends the hash it holds for the level; the pin changes only when that is still
		/// the stored one.
		/// </summary>
		public bool ChangePinCode(LevelCodes levelCode, string oldPinHash, string newPinHash)
		{
			SecurityLevel level = SecurityLevel.SelectByLevelCode(levelCode);
			// An unknown level returns false. The hashes are compared as exact, case-sensitive
			// strings.
			if (level == null || level.PinHash != oldPinHash)
			{
				return false;
			}

			SecurityLevel.ChangePin(levelCode, newPinHash);
			// Clients are told only when the pin really changed.
			MlgClientManager.Instance.Execute(new MlgOperationArgumentPinChanged { SecurityLevelCode = levelCode, PinCodeHash = newPinHash });
			return true;
		}

		/// <summary>
		/// The client has checked the reset pin against the level's reset hash; the level gets its
		/// default pin back.
		/// </summary>
		public bool ResetPinCode(LevelCodes levelCode, string resetPinHash)
		{
			// After the reset, the level is read back so the clients receive the hash of the
			// default pin. If the level is missing, they receive null.
			SecurityLevel.ResetPin(levelCode);
			SecurityLevel level = SecurityLevel.SelectByLevelCode(levelCode);
			MlgClientManager.Instance.Execute(new MlgOperationArgumentPinChanged { SecurityLevelCode = levelCode, PinCodeHash = level?.PinHash });
			return true;
		}

		#endregion

		#region Display values

		public List<string> GetAvailableDisplayNames(SettingsDetails settings)
		{
			// This includes every link and every formula, with no application filter. Names are
			// made unique after mapping, so two types with the same display name appear once.
			return DisplayValues(settings, link => true, formula => true).Select(v => v.DisplayName).Distinct().ToList();
		}

		public List<DisplayVariableType> GetAvailableDisplayValuesByApplicationTypeId(SettingsDetails settings, int ApplicationTypeId)
		{
			return GetAvailableDisplayValues(settings, ApplicationTypeId);
		}

		/// <summary>
		/// The evaluated values linked to the application, and the formula results of the formula
		/// types the application has.
		/// </summary>
		public List<DisplayVariableType> GetAvailableDisplayValues(SettingsDetails settings, int ApplicationTypeId)
		{
			// These are the formula types of every application of that type, across all places.
			// Applications without a formula type list are skipped.
			List<int> formulaTypes = settings.Applications.Values.SelectMany(a => a)
				.Where(a => a.ApplicationTypeId == ApplicationTypeId && a.ApplicationFormulaTypeIdList != null)
				.SelectMany(a => a.ApplicationFormulaTypeIdList).ToList();
			return DisplayValues(settings, link => link.ApplicationTypeId == ApplicationTypeId, formula => formulaTypes.Contains(formula.ApplicationFormulaTypeId));
		}

		/// <summary>
		/// The values a formula of that type can use: those of the applications having the type, and
		/// the formulas of the type.
		/// </summary>
		public List<DisplayVariableType> GetAvailableValuesByApplicationFormulaTypeId(SettingsDetails settings, int ApplicationFormulaTypeId)
		{
			// These are the application types whose formula type list contains the requested type.
			// Applications without a list are skipped.
			List<int> applications = settings.Applications.Values.SelectMany(a => a)
				.Where(a => a.ApplicationFormulaTypeIdList != null && a.ApplicationFormulaTypeIdList.Contains(ApplicationFormulaTypeId))
				.Select(a => a.ApplicationTypeId).ToList();
			return DisplayValues(settings, link => applications.Contains(link.ApplicationTypeId), formula => formula.ApplicationFormulaTypeId == ApplicationFormulaTypeId);
		}

		public List<string> GetAllDisplayValues()
		{
			return Measurement.GetAllDisplayValuesMeasurements();
		}

		public List<KeyValuePair<string, int>> GetAllDisplayValuesMeasurementsWithType()
		{
			return Measurement.GetAllDisplayValuesMeasurementsWithType();
		}

		/// <summary>
		/// Evaluation types linked in the settings (evaluated family, shown by their description) and
		/// the settings' formulas (shown by their display name), each once.
		/// </summary>
		private static List<DisplayVariableType> DisplayValues(SettingsDetails settings, Func<EvaluationLink, bool> linkFilter, Func<Formula, bool> formulaFilter)
		{
			// The types are loaded once per call. A link to an id missing from that table is
			// dropped, not thrown.
			Dictionary<int, EvaluationTypeEntity> types = EvaluationTypeEntity.SelectAll().ToDictionary(t => t.EvaluationTypeId);
			IEnumerable<DisplayVariableType> evaluated = settings.EvalutionLinks.Values.SelectMany(l => l).Where(linkFilter)
				.Where(l => types.ContainsKey(l.EvaluationTypeId) && types[l.EvaluationTypeId].Family == EvaluationFamily.Evaluated)
				.Select(l => types[l.EvaluationTypeId])
				.Select(t => new DisplayVariableType(t.Description, t.Name, t.EvaluationTypeId, false));
			// Null Formulas is treated as an empty list.
			IEnumerable<DisplayVariableType> calculated = (settings.Formulas ?? new List<Formula>()).Where(formulaFilter)
				.Select(f => new DisplayVariableType(f.DisplayName, f.Name, f.EvaluationTypeId, true));
			// Duplicates are removed by (ID, IsFormulaType), keeping the first. An evaluated type
			// and a formula with the same id both stay. Example: links to 4, 4 and a formula with
			// id 4 give two entries.
			return evaluated.Concat(calculated).GroupBy(v => new { v.ID, v.IsFormulaType }).Select(g => g.First()).ToList();
		}

		#endregion

		#region Communication settings

		public List<Telegram> GetAvailableTelegrams() => Telegram.GetCurrentSet();

		public int GetTelegramId(Telegram telegram) => Telegram.GetTelegramId(telegram);

		public List<Communication> GetCommunicationSettings() => Communication.SelectCurrent();

		public SerialSetting GetSerialSettingByCommunicationId(int communicationId) => SerialSetting.SelectById(communicationId);

		public EthernetSetting GetEthernetSettingByCommunicationId(int communicationId) => EthernetSetting.SelectByCommunicationId(communicationId);

		public ProfibusSetting GetProfibusSettingByCommunicationId(int communicationId) => ProfibusSetting.SelectByCommunicationId(communicationId);

		// The telegram string is not stored with the detail setting: telegrams are saved with the
		// settings version (SaveSettings).
		public void SaveSerialSetting(SerialSetting serialSetting, string telegramString) => SaveDetailSetting(serialSetting);

		public void SaveEthernetSetting(EthernetSetting setting, string telegramString) => SaveDetailSetting(setting);

		public void SaveProfibusSetting(ProfibusSetting setting, string telegramString) => SaveDetailSetting(setting);

		private static void SaveDetailSetting(DataEntityBase setting)
		{
			using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
			{
				setting.Save(executer);
				executer.Commit();
			}
		}

		/// <summary>
		/// Sends a test telegram through the output the argument names; true when a client took it.
		/// </summary>
		public bool TestOutputCommunication(MlgOperationArgumentSimulateOutput argument)
		{
			// This returns the result of Execute: true only if a client handled the argument.
			return MlgClientManager.Instance.Execute(argument);
		}

		/// <summary>
		/// Ports a server output cannot listen on, because something on this machine already does.
		/// </summary>
		public List<int> GetUnavailableServerSetupPorts()
		{
			// This covers listeners on every address, IPv4 and IPv6, so one port can show up more
			// than once. Distinct and sort turn [80, 443, 80] into [80, 443].
			return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(endpoint => endpoint.Port).Distinct().OrderBy(port => port).ToList();
		}

		public AutomaticXmlExportSettings GetAutomaticXmlExportSettings() => AutomaticXmlExportSettings.GetSettings();

		public void SaveAutomaticXmlExportSettings(AutomaticXmlExportSettings settings) => SaveDetailSetting(settings);

		public CloudCommunicationSettings RetrieveCloudCommunicationSettings() => CloudCommunicationSettings.RetrieveSettings();

		public void SaveCloudCommunicationSettings(CloudCommunicationSettings settings)
		{
			// The settings are stored before the clients are told to reload them.
			settings.SaveSettings();
			MlgClientManager.Instance.Execute(new MlgOperationArgumentCloudSettingsChanged());
		}

		public CloudDeviceInfo RetrieveCloudDeviceInfo()
		{
			// The device type is this fixed string. The id comes from the registry helper.
			return new CloudDeviceInfo { DeviceType = "IM2 SensorLab", DeviceId = new CloudRegistryHelper().GetCloudDeviceId() };
		}

		public void SendMeasurementToCloud(int measurementId)
		{
			MlgClientManager.Instance.Execute(new MlgOperationArgumentSendCloudMeasurement { MeasurementId = measurementId });
		}

		#endregion

		#region Places, wireless

		public PlaceInformation[] GetActivePlaceInformation() => SystemConfigurator.Instance.GetActivePlaceInformation();

		public PlaceInformation GetPlaceInformation(Places place) => SystemConfigurator.Instance.GetCurrentPlaceInformation(place);

		public bool IsWirelessPlace(Places place) => SystemConfigurator.Instance.GetCurrentPlaceInformation(place).PlaceType == PlaceType.Wireless;

		public ClientConnectionInfo[] GetRemoteClientConnections() => MlgClientManager.Instance.GetRemoteClientConnections();

		public WirelessPowerManagement GetCurrentPowermanagementSettings() => WirelessPowerManagement.GetCurrentSettings();

		/// <summary>
		/// Stores the settings as a new row for the active settings version and reloads the cache.
		/// </summary>
		public void SaveCurrentPowermanagementSettings(WirelessPowerManagement settings)
		{
			// A new power management row is inserted, and the active version set is pointed at it
			// in the same transaction. Earlier rows stay with the version sets that use them.
			using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
			{
				int id = settings.InsertNewVersion(executer);
				executer.ExecuteSave("UPDATE InstrumentParamNamedSetVerion SET PowerManagementId = @id " +
					"WHERE VersionSetId = (SELECT CurrentParamVersionId FROM Config WHERE IsCurrentlyActive = 1)",
					new SerializableDictionary<string, object> { { "@id", id } });
				executer.Commit();
			}
			// The cache reload comes after the commit, so it reads the new power management id.
			SystemConfigurator.Instance.CacheAll();
		}

		/// <summary>
		/// The modules the wireless places are paired with, as their client reports them.
		/// </summary>
		public List<WirelessModule> GetConnectedModules()
		{
			var modules = new List<WirelessModule>();
			// The places are asked one after another, so the total time grows with the number of
			// wireless places.
			foreach (PlaceInformation place in SystemConfigurator.Instance.GetActivePlaceInformation().Where(p => p.PlaceType == PlaceType.Wireless))
			{
				var request = new MlgOperationArgumentGetWirelessModules { Place = place.Place };
				MlgClientManager.Instance.Execute(request);
				// A place whose client reports no module is left out, so the list can be shorter
				// than the number of wireless places.
				if (request.ConnectedModule != null)
				{
					modules.Add(request.ConnectedModule);
				}
			}
			return modules;
		}

		public List<HeatNumberInfo> GetAllHeatNumbers() => HeatNumberServerManager.Instance.GetAllHeatNumbers();

		public void SetNextHeatNumber(Places place, string nextHeatNumber) => HeatNumberServerManager.Instance.UpdateNextHeatNumber(place, nextHeatNumber);

		public List<LanceCheck> GetLanceCheckInitalData(Places place) => LanceCheck.GetByPlace(place);

		public HardwareTestResults GetLatestHardwareTestResults() => HardwareTestResults.GetLatestTestResults();

		#endregion

		#region Measurements

		public List<Measurement> GetLatestMeasurements() => Measurement.GetLatestMeasurements(LatestMeasurementsCount);

		public List<Measurement> GetLatestMeasurementsInfo() => Measurement.GetLatestMeasurementsInfo(LatestMeasurementsCount);

		public Measurement GetFullMeasurementById(int measurementId) => Measurement.GetFullMeasurementById(measurementId);

		public List<Measurement> GetFullMeasurementsById(List<int> measurementIds) => Measurement.GetFullMeasurementsById(measurementIds);

		public ApplicationInfo GetApplicationInfoByMeasurementId(int measurementId) => Measurement.GetApplicationInfoByMeasurementId(measurementId);

		public Places GetMeasurementPlace(int measurementId) => Measurement.GetMeasurementPlace(measurementId);

		public SerializableDictionary<int, bool> MarkMeasurementsForRemoval(List<int> versionsId) => SettingsVersion.MarkMeasurementsForRemoval(versionsId);

		/// <summary>
		/// Replays each stored measurement with the settings of the version (what-if) without storing
		/// the result.
		/// </summary>
		public List<MeasurementSimulation> SimulateMeasurements(List<int> measurementIds, int versionId)
		{
			// The channel timeout is raised to the export timeout, because replaying many
			// measurements can outlast the default.
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationExport;
			// The display value list is read once and shared by every simulation.
			List<string> values = Measurement.GetAllDisplayValuesMeasurements();
			// Each measurement gets its own feed. Results keep the order of measurementIds.
			return measurementIds.Select(id => new MeasurementSimulation(new SimulatorDatabaseFeed().Simulate(id, versionId), values)).ToList();
		}

		/// <summary>
		/// For each evaluation type, the results of the place's last measurements up to the requested
		/// one, oldest first (only the requested type for a <see cref="MeasurementTrendingRequest" />).
		/// </summary>
		public Dictionary<int, List<TrendingValue>> GetTrendingValues(TrendingRequest request)
		{
			// Calculated results and the evaluated results of the measurement's channels are
			// merged. Measurements marked for removal and those after the requested id are
			// skipped.
			const string query =
				"SELECT m.MeasurementId, r.EvaluationTypeId, r.Value, r.StateId FROM Measurement m JOIN (" +
				"SELECT MeasurementId, EvaluationTypeId, Value, StateId FROM CalculatedResult UNION ALL " +
				"SELECT c.MeasurementId, e.EvaluationTypeId, e.Value, e.StateId FROM Channel c JOIN EvaluatedResult e ON e.ChannelId = c.ChannelId" +
				") r ON r.MeasurementId = m.MeasurementId " +
				"WHERE m.PlaceSequenceId = @place AND m.MeasurementId <= @measurementId AND m.MarkedForRemoval = 0";
			// Only a MeasurementTrendingRequest narrows the result to one evaluation type. Any
			// other request returns all types.
			int? evaluationTypeId = (request as MeasurementTrendingRequest)?.EvaluationTypeId;
			using (var dataManager = new DataManager())
			{
				List<TrendingRow> rows = dataManager.ExecuteSelect<TrendingRow>(query, new SerializableDictionary<string, object>
				{
					{ "@place", (int)request.Place }, { "@measurementId", request.MeasurementId }
				});
				// This keeps the NumberOfData highest measurement ids. Example: ids 5, 7, 9, 12
				// with NumberOfData 3 keep 7, 9, 12. A count of 0 gives an empty dictionary.
				HashSet<int> measurements = new HashSet<int>(rows.Select(r => r.MeasurementId).Distinct().OrderByDescending(id => id).Take(request.NumberOfData));
				// The type filter runs after the measurements are picked. A picked measurement
				// without that type therefore adds no value, and the list can be shorter than
				// NumberOfData.
				return rows.Where(r => measurements.Contains(r.MeasurementId) && (evaluationTypeId == null || r.EvaluationTypeId == evaluationTypeId))
					.OrderBy(r => r.MeasurementId)
					.GroupBy(r => r.EvaluationTypeId)
					.ToDictionary(g => g.Key, g => g.Select(r => new TrendingValue { Value = r.Value, ResultState = (ResultState)r.StateId }).ToList());
			}
		}

		/// <summary>
		/// The property names match the column names the trending query selects.
		/// </summary>
		private sealed class TrendingRow
		{
			public int MeasurementId { get; set; }
			public int EvaluationTypeId { get; set; }
			public double Value { get; set; }
			public int StateId { get; set; }
		}

		#endregion

		#region Preview features

		public PreviewFeature[] GetAllPreviewFeatures() => PreviewFeatureManager.GetAllFeatures();

		public void SavePreviewFeature(Features feature, bool enabled) => PreviewFeatureManager.Save(feature, enabled);

		public bool IsPreviewFeatureEnabled(Features feature) => PreviewFeatureManager.IsFeatureEnabled(feature);

		#endregion

		#region Log and database export

		/// <summary>
		/// The service's log folder (app setting LogDir, relative to the program's folder) as one zip.
		/// </summary>
		public Stream GetLog()
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationTimeoutDownloadLogFiles;
			// Path.Combine returns LogDir unchanged when it is absolute, which is how the
			// installer writes it. A missing setting falls back to Log under the program's folder.
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogDir"] ?? "Log");
			var archive = new MemoryStream();
			using (var zip = new ZipFile())
			{
				if (Directory.Exists(folder))
				{
					// A missing log folder gives an empty zip, not an error.
					zip.AddDirectory(folder);
				}
				zip.Save(archive);
			}
			// The stream is rewound so the reader gets the archive from its start. It is not
			// disposed here, because the caller reads it after return.
			archive.Position = 0;
			return archive;
		}

		/// <summary>
		/// A backup of the database as the restore takes it: a zip holding MLGDB.bak and
		/// Metadata.json with the database version.
		/// </summary>
		public Stream GetDatabase()
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationExport;
			// Each call gets its own temporary folder, so concurrent exports do not overwrite each
			// other's files.
			string folder = Path.Combine(Path.GetTempPath(), "MLGDB-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string bak = Path.Combine(folder, "MLGDB.bak");
				// BACKUP is not allowed inside a transaction, which DataManager's commands open.
				using (var connection = new SqlConnection(DataManager.GetConnectionString()))
				using (var backup = new SqlCommand("BACKUP DATABASE @database TO DISK = @file WITH INIT", connection))
				{
					backup.Parameters.AddWithValue("@database", DataManager.DatabaseCatalog);
					backup.Parameters.AddWithValue("@file", bak);
					connection.Open();
					backup.ExecuteNonQuery();
				}
				string metadata = Path.Combine(folder, "Metadata.json");
				new DatabaseExportMetadata { DatabaseVersion = EngineHelper.GetDbVersion(DataManager.GetConnectionString()), CreatedOn = DateTime.Now }.Serialize(metadata);

				var archive = new MemoryStream();
				using (var zip = new ZipFile())
				{
					// The empty directory name puts both files at the root of the zip.
					zip.AddFile(bak, string.Empty);
					zip.AddFile(metadata, string.Empty);
					zip.Save(archive);
				}
				// The archive lives in memory, so deleting the folder in finally does not affect
				// the returned stream.
				archive.Position = 0;
				return archive;
			}
			finally
			{
				// The folder is removed whether or not the backup succeeded.
				Directory.Delete(folder, true);
			}
		}

		#endregion
	}
}
