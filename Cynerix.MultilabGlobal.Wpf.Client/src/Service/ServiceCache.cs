/*
 * Holds static copies of lookup and configuration data that the client loads through Utils, so
 * other code can read them from properties instead of calling the service layer again. The static
 * constructor gives CurrentDisplaySetting a default value. Cache then fills the properties one
 * after another, and each load goes through Execute. Execute retries a load only when a
 * FileNotFoundException is raised during CompileAssemblyFromSource, and it rethrows any other
 * failure. Until Cache runs, every cached property except CurrentDisplaySetting is null, while
 * UserSettings is read live from the application properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System.Windows;
using System.Threading;
using System.IO;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Wpf.Client.Service
{
    public class ServiceCache
    {
        /// <summary>
        /// Gives CurrentDisplaySetting a value before any member is used, with both places in
        /// automatic heat number mode. Cache replaces it when GetCurrentDisplaySetting succeeds. If
        /// that load throws, this default remains.
        /// </summary>
        static ServiceCache()
        {
            InstrumentDisplaySettings xyz = new InstrumentDisplaySettings();
            xyz.PlaceSettings = new SerializableDictionary<Places,InstrumentDisplaySettings.PlaceSpecificSettings>()
            {
                {Places.Place1, new InstrumentDisplaySettings.PlaceSpecificSettings() {HeatNumberMode=HeatNumberMode.Automatic}},
                {Places.Place2, new InstrumentDisplaySettings.PlaceSpecificSettings() {HeatNumberMode=HeatNumberMode.Automatic}}
            };
            ServiceCache.CurrentDisplaySetting = xyz;
        }

        /// <summary>
        /// This value is not cached: each read looks up the "UserSettings" entry in the current WPF
        /// application's Properties. The as cast yields null when the entry is missing or is of
        /// another type.
        /// </summary>
        public static ViewModelUserSettings UserSettings
        {
            get
            {
                return App.Current.Properties["UserSettings"] as ViewModelUserSettings;
            }
        }

        public static List<BurnoutEntity> BurnoutEntities { get; set; }

        public static List<ThermoCoupleTypeEntity> ThermoCoupleTypeEntities { get; set; }

        public static List<TemperatureScaleEntity> TemperatureScaleEntities { get; set; }

        public static SerializableDictionary<ErrorCode, ErrorDescription> ErrorDescriptions { get; set; }

        public static List<TemperatureMode> TemperatureModes { get; set; }

        public static List<Unit> Units { get; set; }

        public static List<EvaluationTypeEntity> EvaluationTypes { get; set; }

        public static List<SerialBaudRate> SerialBaudRates { get; set; }

        public static List<SerialParity> SerialParities { get; set; }

        public static List<SerialHandshake> SerialHandshakes { get; set; }

        public static List<SerialStopBit> SerialStopBits { get; set; }

        public static List<SerialMode> SerialModes { get; set; }

        public static List<Language> Languages { get; set; }

        public static List<KeyboardLayout> KeyboardLayouts { get; set; }

        public static List<DateFormat> DateFormats { get; set; }

        public static SerializableDictionary<TemperatureModeEnum, List<ParameterPreset>> ParameterPresets { get; set; }

        public static List<PlaceInputPreset> ChannelInputPresets { get; set; }

        public static InstrumentDisplaySettings CurrentDisplaySetting { get; set; }

        public static SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> DefaultParams { get; set; }

        public static SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> DefaultFormulaStrings { get; set; }

        public static List<ApplicationFormulaType> CurrentApplicationFormulaTypes { get; set; }

        public static Dictionary<Places, PlaceInformation> PlaceInformation { get; set; }

        /// <summary>
        /// The loads run in sequence. A failure that escapes Execute stops the method, so earlier
        /// properties stay filled and later ones keep their previous values, which are null on the
        /// first run.
        /// </summary>
        public static void Cache()
        {
            Execute(delegate { BurnoutEntities = Utils.GetBurnoutEntities(); });
            Execute(delegate { ThermoCoupleTypeEntities = Utils.GetThermoCoupleTypeEntities(); });
            Execute(delegate { TemperatureScaleEntities = Utils.GetTemperatureScaleEntities(); });
            // Error descriptions, temperature modes and units are loaded with the language fixed
            // to ENG here.
            Execute(delegate { ErrorDescriptions = Utils.CacheErrorDescriptions(LanguageEnum.ENG); });
            Execute(delegate { TemperatureModes = Utils.GetTemperatureModes(LanguageEnum.ENG); });
            Execute(delegate { Units = Utils.GetUnits(LanguageEnum.ENG); });
            Execute(delegate { EvaluationTypes = Utils.GetEvaluationTypes(); });
            Execute(delegate { SerialBaudRates = Utils.GetSerialBaudRates(); });
            Execute(delegate { SerialParities = Utils.GetSerialParities(); });
            Execute(delegate { SerialHandshakes = Utils.GetSerialHandshakes(); });
            Execute(delegate { SerialStopBits = Utils.GetSerialStopBits(); });
            Execute(delegate { SerialModes = Utils.GetSerialModes(); });
            Execute(delegate { Languages = Utils.GetLanguages(); });
            Execute(delegate { KeyboardLayouts = Utils.GetKeyboardLayouts(); });
            Execute(delegate { DateFormats = Utils.GetDateFormats(); });
            Execute(delegate { ChannelInputPresets = Utils.GetPlaceInputPresets(); });
            Execute(delegate {
                // Only the APPLICATION and CUSTOM modes get entries in ParameterPresets.
                ParameterPresets = new SerializableDictionary<TemperatureModeEnum, List<ParameterPreset>>()
                {
                    {TemperatureModeEnum.APPLICATION, Utils.GetParameterPresets(TemperatureModeEnum.APPLICATION)},
                    {TemperatureModeEnum.CUSTOM, Utils.GetParameterPresets(TemperatureModeEnum.CUSTOM)}
                };
            });
            Execute(delegate { CurrentDisplaySetting = Utils.GetCurrentDisplaySetting(); });            
            Execute(delegate { DefaultParams = Utils.GetDefaultParameters(); });
            Execute(delegate { DefaultFormulaStrings = Utils.GetDefaultFormulaStrings(); });
            Execute(delegate { CurrentApplicationFormulaTypes = Utils.GetAllApplicationFormulaTypes(); });
            // Information is fetched for Place1 and Place2 only, the same two places the static
            // constructor configures.
            Execute(delegate { PlaceInformation = new Dictionary<Places, Cynerix.MultilabGlobal.Service.General.Place.PlaceInformation>() 
            {
                { Places.Place1, Utils.GetPlaceInformation(Places.Place1) },
                { Places.Place2, Utils.GetPlaceInformation(Places.Place2) }
            }; });
        }

        /// <summary>
        /// Runs action for at most tries attempts, so the default of 2 allows one retry.
        /// </summary>
        private static void Execute(Action action, int tries = 2)
        {
            Action kindOfRetry = delegate {
                try
                {
                    action();
                }
                catch(System.Exception ex)
                {
                    // On the last attempt, the exception is rethrown with its original stack
                    // trace.
                    if (tries <= 1)
                        throw;

                    // A retry happens only when the exception type is exactly
                    // FileNotFoundException, so subclasses don't match, and its stack trace passes
                    // through CompileAssemblyFromSource. Every other exception is rethrown at
                    // once.
                    if (ex.GetType() == typeof(FileNotFoundException) && ex.StackTrace.Contains("CompileAssemblyFromSource"))
                    {
                        // With the default tries = 2, the first matching failure sleeps 500 ms and
                        // then calls Execute with tries = 1. If that attempt also fails, the tries
                        // <= 1 check rethrows, and the exception propagates out of this catch
                        // block to the caller of Cache.
                        Thread.Sleep(500);
                        Execute(action, tries - 1);
                    } 
                    else
                        throw;
                }
            };

            kindOfRetry();
        }
    }
}
