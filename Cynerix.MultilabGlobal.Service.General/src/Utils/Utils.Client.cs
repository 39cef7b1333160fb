using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Service.General.Adapters;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Wpf.Client.Proxies;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The clients' way to the service: each call opens the general (or revision / multi-threaded)
    /// service proxy from the client configuration, makes the one operation and closes it. A few
    /// members run on the client machine itself (keyboard, time).
    /// </summary>
    public static partial class Utils
    {
        #region Service calls

        /// <summary>
        /// A new proxy is made for each call and disposed when the call returns or throws.
        /// Consecutive calls share no connection, so several of them are not one unit.
        /// </summary>
        private static T General<T>(Func<MultiLabGeneralServiceAdapter, T> call)
        {
            using (var service = new MultiLabGeneralServiceAdapter(new MultiLabGeneralServiceProxy()))
                return call(service);
        }

        /// <summary>
        /// Wraps the void operation in the generic form; the true it returns is discarded.
        /// </summary>
        private static void General(Action<MultiLabGeneralServiceAdapter> call)
        {
            General(s => { call(s); return true; });
        }

        /// <summary>
        /// Version and DAQ state go through the revision service proxy, not the general one.
        /// </summary>
        private static T Revision<T>(Func<MlgRevisionServiceAdapter, T> call)
        {
            using (var service = new MlgRevisionServiceAdapter(new MlgRevisionServiceProxy()))
                return call(service);
        }

        /// <summary>
        /// User warnings, measurement intervals, server time and filtered measurement lists go
        /// through this proxy.
        /// </summary>
        private static T MultiThreaded<T>(Func<MlgMultiThreadedServiceAdapter, T> call)
        {
            using (var service = new MlgMultiThreadedServiceAdapter(new MlgMultiThreadedServiceProxy()))
                return call(service);
        }

        /// <summary>
        /// Each member below is one service operation. Some client names differ from the operation
        /// they call, for example ActivateParameterSet calls ActivateSet and GetUnits calls
        /// GetAvailableUnits.
        /// </summary>
        public static PlaceInformation GetPlaceInformation(Places place) => General(s => s.GetPlaceInformation(place));
        public static int GetCurrentVersionId() => General(s => s.GetCurrentVersionId());
        public static List<SettingsVersion> GetSettings() => General(s => s.GetSettings());
        public static int SaveSettings(SettingsDetails settings, SettingsVersion configSettings, bool copyPresetNameToNewVersion) => General(s => s.SaveSettings(settings, configSettings, copyPresetNameToNewVersion));
        public static CustomerInfo GetCustomerInfo() => General(s => s.GetCustomerInfo());
        public static void UpdateCustomerInfo(CustomerInfo customerInfo) => General(s => s.UpdateCustomerInfo(customerInfo));
        public static void ImportSettings(SettingsDetails settings, SettingsVersion configSettings) => General(s => s.ImportSettings(settings, configSettings));
        public static InstrumentInformation GetInstrumentInformation() => General(s => s.GetInstrumentInformation());
        public static SettingsDetails GetSettingsDetailsByVersionId(int versionId) => General(s => s.GetSettingsDetailsByVersionId(versionId));
        public static List<SettingsVersion> GetSettingsVersionByVersionId(int[] versionId) => General(s => s.GetSettingsVersionByVersionId(versionId));
        public static List<VersionComparePropertyItem> GetSettingsVersionDifferencesById(params int[] versionsId) => General(s => s.GetSettingsVersionDifferencesById(versionsId));
        public static void ActivateParameterSet(int versionId) => General(s => s.ActivateSet(versionId));
        public static void ActivateSettingPreset(int versionId) => General(s => s.ActivateSettingPreset(versionId));
        public static List<SettingPreset> GetAllSettingPresets() => General(s => s.GetAllSettingPresets());
        public static void SaveSettingPreset(SettingPreset settingPreset) => General(s => s.SaveSettingPreset(settingPreset));
        public static LANSettings GetLANSettings() => General(s => s.GetLANSettings());
        public static HardwareTestResults GetLatestHardwareTestResults() => General(s => s.GetLatestHardwareTestResults());
        public static HardwareTestResults ExecuteHardwareTest() => General(s => s.ExecuteHardwareTest());
        public static HardwareTestResults VerifySettingsAndHardware(int versionSetId) => General(s => s.VerifySettingsAndHardware(versionSetId));
        public static List<ApplicationFormulaType> GetAllApplicationFormulaTypes() => General(s => s.GetAllApplicationFormulaTypes());
        public static List<string> GetAllDisplayValues() => General(s => s.GetAllDisplayValues());
        public static List<KeyValuePair<string, int>> GetAllDisplayValuesMeasurementsWithType() => General(s => s.GetAllDisplayValuesMeasurementsWithType());
        public static string[] GetApplicationDisplayNames() => General(s => s.GetApplicationDisplayNames());
        public static List<string> GetAvailableDisplayNames(SettingsDetails settings) => General(s => s.GetAvailableDisplayNames(settings));
        public static List<DisplayVariableType> GetAvailableDisplayValuesByApplicationTypeId(SettingsDetails settings, int applicationTypeId) => General(s => s.GetAvailableDisplayValuesByApplicationTypeId(settings, applicationTypeId));
        public static List<DisplayVariableType> GetAvailableValuesByApplicationFormulaTypeId(SettingsDetails settings, int applicationFormulaTypeId) => General(s => s.GetAvailableValuesByApplicationFormulaTypeId(settings, applicationFormulaTypeId));
        public static int GetEvaluationTypeId(string name, string description) => General(s => s.GetEvaluationTypeId(name, description));
        public static PreviewFeature[] GetAllPreviewFeatures() => General(s => s.GetAllPreviewFeatures());
        public static void SavePreviewFeature(Features feature, bool enabled) => General(s => s.SavePreviewFeature(feature, enabled));
        public static ApplicationInfo GetApplicationInfoByMeasurementId(int measurementId) => General(s => s.GetApplicationInfoByMeasurementId(measurementId));
        public static Measurement GetFullMeasurementById(int measurementId) => General(s => s.GetFullMeasurementById(measurementId));
        public static List<Measurement> GetFullMeasurementsById(List<int> measurementIds) => General(s => s.GetFullMeasurementsById(measurementIds));
        public static void SetNextHeatNumber(Places place, string nextHeatNumber) => General(s => s.SetNextHeatNumber(place, nextHeatNumber));
        public static Places GetMeasurementPlace(int measurementId) => General(s => s.GetMeasurementPlace(measurementId));
        public static Dictionary<int, List<TrendingValue>> GetTrendingValues(TrendingRequest request) => General(s => s.GetTrendingValues(request));
        public static List<MeasurementSimulation> SimulateMeasurements(List<int> measurementIds, int versionId) => General(s => s.SimulateMeasurements(measurementIds, versionId));
        public static List<Telegram> GetAvailableTelegrams() => General(s => s.GetAvailableTelegrams());
        public static int GetTelegramId(Telegram telegram) => General(s => s.GetTelegramId(telegram));
        public static List<Communication> GetCommunicationSettings() => General(s => s.GetCommunicationSettings());
        public static bool TestOutputCommunication(MlgOperationArgumentSimulateOutput argument) => General(s => s.TestOutputCommunication(argument));
        public static List<int> GetUnavailableServerSetupPorts() => General(s => s.GetUnavailableServerSetupPorts());
        public static List<SerialBaudRate> GetSerialBaudRates() => General(s => s.GetSerialBaudRates());
        public static List<SerialHandshake> GetSerialHandshakes() => General(s => s.GetSerialHandshakes());
        public static List<SerialMode> GetSerialModes() => General(s => s.GetSerialModes());
        public static List<SerialParity> GetSerialParities() => General(s => s.GetSerialParities());
        public static List<SerialStopBit> GetSerialStopBits() => General(s => s.GetSerialStopBits());
        public static List<PlaceInputPreset> GetPlaceInputPresets() => General(s => s.GetPlaceInputPresets());
        /// <summary>
        /// The enum goes over the wire as its int value.
        /// </summary>
        public static List<ParameterPreset> GetParameterPresets(TemperatureModeEnum temperatureMode) => General(s => s.GetParameterPresets((int)temperatureMode));
        public static SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> GetCurrentParameterValues() => General(s => s.GetCurrentParameterValues());
        public static SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> GetDefaultParameters() => General(s => s.GetDefaultParameters());
        public static SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> GetDefaultFormulaStrings() => General(s => s.GetDefaultFormulaStrings());
        public static List<TemperatureMode> GetTemperatureModes(LanguageEnum language) => General(s => s.GetTemperatureModes(language));
        public static TemperatureMode GetCurrentTemperatureMode() => General(s => s.GetCurrentTemperatureMode());
        public static void SetTemperatureMode(TemperatureMode mode) => General(s => s.SetTemperatureMode(mode));
        public static List<ThermoCoupleTypeEntity> GetThermoCoupleTypeEntities() => General(s => s.GetThermoCoupleTypeEntities());
        public static List<TemperatureScaleEntity> GetTemperatureScaleEntities() => General(s => s.GetTemperatureScaleEntities());
        public static List<BurnoutEntity> GetBurnoutEntities() => General(s => s.GetBurnoutEntities());
        public static List<EvaluationTypeEntity> GetEvaluationTypes() => General(s => s.GetEvaluationTypes());
        public static List<Unit> GetUnits(LanguageEnum language) => General(s => s.GetAvailableUnits(language));
        public static List<DateFormat> GetDateFormats() => General(s => s.GetAllDateFormats());
        public static List<KeyboardLayout> GetKeyboardLayouts() => General(s => s.GetAllKeyboardLayouts());
        /// <summary>
        /// Only fetches the descriptions; any caching is up to the caller.
        /// </summary>
        public static SerializableDictionary<ErrorCode, ErrorDescription> CacheErrorDescriptions(LanguageEnum language) => General(s => s.GetErrorDescriptions(language));
        public static InstrumentDisplaySettings GetCurrentDisplaySetting() => General(s => s.GetCurrentDisplaySetting());
        public static InstrumentEntity GetCurrentInstrumentEntity() => General(s => s.GetCurrentInstrumentEntity());
        public static void UpdateWirelessSafetyModeAndPairings(InstrumentEntity instrumentEntity) => General(s => s.UpdateWirelessSafetyModeAndPairings(instrumentEntity));
        public static WirelessPowerManagement GetCurrentPowermanagementSettings() => General(s => s.GetCurrentPowermanagementSettings());
        public static void SaveCurrentPowermanagementSettings(WirelessPowerManagement settings) => General(s => s.SaveCurrentPowermanagementSettings(settings));
        public static List<WirelessModule> GetConnectedWirelessModules() => General(s => s.GetConnectedModules());
        public static string UpdateWirelessModule(WirelessModule module) => General(s => s.UpdateWirelessModule(module));
        public static string RecoverWirelessModule() => General(s => s.RecoverModule());
        public static List<LanceCheck> PerformLanceCheck(List<Places> places) => General(s => s.PerformLanceCheck(places));
        public static List<LanceCheck> GetLanceCheckInitalData(Places place) => General(s => s.GetLanceCheckInitalData(place));
        public static ClientConnectionInfo[] GetRemoteClientConnections() => General(s => s.GetRemoteClientConnections());
        public static bool ResetPinCode(LevelCodes levelCode, string resetPinHash) => General(s => s.ResetPinCode(levelCode, resetPinHash));
        public static LicenseReport RetrieveLicenseReport() => General(s => s.RetrieveLicenseReport());
        public static void UpdateLicense(byte[] fileContent) => General(s => s.UpdateLicense(fileContent));
        public static string RetrieveHardwareId() => General(s => s.RetrieveHardwareId());
        public static ImportDatabaseResult RestoreDatabase(string filename) => General(s => s.RestoreDatabase(filename));
        public static void PerformDatabaseMainenance() => General(s => s.PerformDatabaseMaintenance());
        public static void RebootMachine() => General(s => s.RebootMachine());

        /// <summary>Copies the service's database backup into the file.</summary>
        public static void DownloadAndSaveDatabase(string path) => General(s => SaveStream(s.GetDatabase(), path));

        /// <summary>Copies the service's log files (one archive) into the file.</summary>
        public static void DownloadAndSaveLogfiles(string path) => General(s => SaveStream(s.GetLog(), path));

        /// <summary>
        /// This is called inside the General lambda, so the whole stream is copied while the proxy
        /// is still open. The source is disposed after copying. An existing file at path is
        /// overwritten.
        /// </summary>
        private static void SaveStream(Stream source, string path)
        {
            using (source)
            using (FileStream target = File.Create(path))
                source.CopyTo(target);
        }

        /// <summary>
        /// Version and DAQ queries use the revision proxy.
        /// </summary>
        public static Version GetServerVersion() => Revision(s => s.GetServerVersion());
        public static string GetServerDisplayVersion() => Revision(s => s.GetServerDisplayVersion());
        public static bool IsServiceConnectedToDAQ() => Revision(s => s.IsServiceConnectedToDAQ());
        /// <summary>
        /// These three use the multi-threaded proxy.
        /// </summary>
        public static List<UserWarning> GetAllUserWarnings() => MultiThreaded(s => s.GetAllUserWarnings());
        public static TimeSpan GetCurrentMeasurementInterval(Places place) => MultiThreaded(s => s.GetCurrentMeasurementInterval(place));
        public static DateTime GetServerDateTime() => MultiThreaded(s => s.GetServerDateTime());

        public static List<MeasurementInfoView> GetMeasurementInfoViewsFiltered(int step, int from, List<MeasurementType> measurementTypes,
            List<string> applicationDisplayNames, DateTime dateFrom, DateTime dateTill, string heatNumber, List<Places> places, bool errorsOnly)
        {
            // All filter values are passed unchanged; the filtering itself is done by the service.
            return MultiThreaded(s => s.GetMeasurementInfoViewsFiltered(step, from, measurementTypes, applicationDisplayNames,
                                                                        dateFrom, dateTill, heatNumber, places, errorsOnly));
        }

        #endregion

        #region On the client machine

        /// <summary>
        /// The service has no operation for the clock: the HMI runs on the service's machine and sets
        /// its clock and time zone itself.
        /// </summary>
        public static void SetServerDateAndTime(DateTime localTime, string timeZoneId)
        {
            // The zone changes only when a non-empty id differs from the current one. It is set
            // before the clock, so the given local time is applied in the new zone.
            if (!string.IsNullOrEmpty(timeZoneId) && timeZoneId != TimeZoneInfo.Local.Id)
                TimeZoneControl.SetTimeZone(timeZoneId);
            SetSystemTime(localTime);
        }

        public static string GetServerTimeZoneInfo()
        {
            // This is the client machine's zone, which the class comment says is the service's
            // machine.
            return TimeZoneInfo.Local.Id;
        }

        /// <summary>
        /// Starts the client again (same target) after delayMs, which reconnects it to the service.
        /// </summary>
        public static void RestartClient(int delayMs)
        {
            // Blocks the calling thread for the whole delay. -1 waits forever, and any other
            // negative value throws ArgumentOutOfRangeException.
            Thread.Sleep(delayMs);
            ProxyEndpointsConfiguration.RestartApplicationWithCurrentConfiguration();
        }

        /// <summary>The formula test values by parameter name.</summary>
        public static Dictionary<string, double> ConvertTestParameterListToDictionary(List<ApplicationFormula.TestParameter> parameters)
        {
            // Throws on a null list, a null key or two parameters with the same key.
            return parameters.ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// Filled on first read and kept for the life of the process, so a device plugged in later
        /// is not seen.
        /// </summary>
        private static bool? _hasKeyboard;
        private static bool? _hasUsbInputDevice;

        /// <summary>True when a keyboard is attached; without one the client opens its on-screen entry.</summary>
        public static bool HasKeyboardAvailable
        {
            // The assignment's value is used directly, so the WMI query runs only while the cache
            // is still null.
            get { return (_hasKeyboard ?? (_hasKeyboard = CountDevices("SELECT * FROM Win32_Keyboard") > 0)).Value; }
        }

        /// <summary>True when a USB mouse or other pointing device is attached (the touch screen is not USB).</summary>
        public static bool HasUSBInputDevice
        {
            get
            {
                // Only devices whose PNP id starts with USB count.
                return (_hasUsbInputDevice ??
                        (_hasUsbInputDevice = CountDevices("SELECT * FROM Win32_PointingDevice WHERE PNPDeviceID LIKE 'USB%'") > 0)).Value;
            }
        }

        /// <summary>
        /// Any WMI failure counts as zero devices. The property then reports false and caches that.
        /// </summary>
        private static int CountDevices(string query)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                using (ManagementObjectCollection devices = searcher.Get())
                    return devices.Count;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        #endregion
    }
}
