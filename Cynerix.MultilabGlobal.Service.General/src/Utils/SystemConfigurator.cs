/*
 * Keeps an in-memory copy of the instrument configuration read from the database, so other code
 * can query parameters, place and channel setup, formulas, telegrams, probe types and connected
 * data sources without going back to it. A shared instance is reached through Instance, which
 * returns a value set once beforehand or else builds one with caching turned on. CacheAll fills
 * most fields, and its order matters: application details are built from the cached formulas, and
 * enabled probe types are queried with parameter set ids taken from the cached parameters. Most
 * reads and replacements happen under _configurationLock, which can be re-entered, so CacheAll can
 * call helpers that lock again. A separate simulation slot holds parameters, formulas and
 * application details loaded for a chosen version set.
 */
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Module;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Class for configurate the system. It sets the singleton instance of the "SystemConfigurator" and load the current configurations from database
    /// </summary>
    [CLSCompliant(false)]
    public sealed class SystemConfigurator
    {
        #region Singleton

        /// <summary>
        /// Check if the singleton instance has been set  
        /// </summary>
        public static bool InstanceIsSet
        {
            // Lets callers check whether an instance exists without the side effect of the
            // Instance getter, which would build and store one.
            get
            {
                lock (_instanceLock)
                {
                    return _instance != null;
                }
            }
        }

        /// <summary>
        /// The singleton's static instance
        /// </summary>
        public static SystemConfigurator Instance
        {
            get
            {
                lock (_instanceLock)
                {
                    // On the first read with nothing set, reading Nested.Configurator yields a
                    // configurator built with caching on, so the whole configuration is loaded
                    // from the database; later reads return the same object.
                    if (_instance == null)
                    {
                        _instance = Nested.Configurator;
                    }
                    return _instance;
                }
            }

            // Works only before anything has been stored: once a value was set, or the getter has
            // lazily created an instance, this throws. A caller wanting its own configurator must
            // assign it before the first Instance read.
            set
            {
                lock (_instanceLock)
                {
                    if (_instance != null)
                    {
                        throw new InvalidOperationException("the instance has already been set");
                    }
                    _instance = value;
                }
            }
        }


        /// <summary>
        /// Guards the cached configuration below. Several cache methods lock it again while
        /// CacheAll already holds it; this works because a C# lock is re-entrant on the same
        /// thread.
        /// </summary>
        private LockingObject _configurationLock = new LockingObject();

        /// <summary>
        /// Used parameters per place, keyed by parameter name id, the int value of ParameterName.
        /// CacheAll fills Place1 and Place2; CacheSimulationParameterSet adds Places.Simulation.
        /// </summary>
        private SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> _parameterSet = new SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>>();
        public List<DateFormat> DateFormats;
        /// <summary>
        /// Within this class these two lists are filled only by the caching constructor through
        /// CacheFixedDataInitialy, not by CacheAll.
        /// </summary>
        public List<AdcGainBurnoutConfig> AdcGainBurnoutConfigs;
        public List<AdcTemperatureScaleConfig> AdcTemperatureScaleConfigs;
        /// <summary>
        /// Channel configuration per place, in the order the database returns it;
        /// ConfiguredPlaceChar and ConfiguredPlacePanId index it by the numeric value of Places.
        /// </summary>
        private List<DataSourceConfiguration> _currentPlaceChannelConfig = new List<DataSourceConfiguration>();
        /// <summary>
        /// PlaceConfigSetId by place, rebuilt from _currentPlaceChannelConfig on each cache run.
        /// </summary>
        private SerializableDictionary<Places, int> _currentPlaceConfigId = new SerializableDictionary<Places, int>();
        private SerializableDictionary<ErrorCode, Cynerix.MultilabGlobal.Service.General.DataEntities.ErrorInformation> _errorInformation;
        private List<Communication> _currentCommunicationSettings = new List<Communication>();
        /// <summary>
        /// Data sources currently connected, one per place; filled and emptied by the DataSource
        /// methods, not by CacheAll.
        /// </summary>
        private Dictionary<Places, Cynerix.MultilabGlobal.Service.General.Module.DataSourceInfo> _moduleInformation = new Dictionary<Places, DataSourceInfo>();
        public BasicSetup BasicInstrumentSetup;
        private TemperatureMode _currentTempMode;
        private WirelessPowerManagement _currentSettings;
        /// <summary>
        /// Application details by place; the Simulation entry is added by
        /// CacheSimulationParameterSet.
        /// </summary>
        private SerializableDictionary<Places, List<ApplicationDetails>> _currentApplicationDetails;
        private Dictionary<Places, List<ProbeType>> _enabledProbeTypes;
        private Dictionary<Places, ScoreboardMetadata[]> _scoreboardMetadata;
        public List<Telegram> _telegrams;
        /// <summary>
        /// Active formulas keyed by ApplicationFormulaTypeId; CacheApplicationDetails flattens
        /// these, so they must be cached first.
        /// </summary>
        private SerializableDictionary<int, List<Formula>> _formulas;
        /// <summary>
        /// Same grouping for the version set loaded for simulation; stays null until
        /// CacheSimulationParameterSet runs, which GetFormulas handles by returning an empty list.
        /// </summary>
        private SerializableDictionary<int, List<Formula>> _formulasForSimulation;

        #region Constructor

        /// <summary>
        /// Creates the configurator and optionally caches the current configuration from the database
        /// </summary>
        /// <param name="CacheParameterSet">true to cache all configuration data on creation</param>
        public SystemConfigurator(bool CacheParameterSet = false)
        {
            // With false nothing is loaded and the fields without initializers stay null, so
            // members that dereference them fail until CacheAll runs; the ADC lists are loaded
            // only on this path.
            if (CacheParameterSet)
            {
                CacheAll();
                CacheFixedDataInitialy();
            }
        }

        #endregion




        /// <summary>
        /// Cache and store all parameters for including currently in Db.
        /// This method use methods of others classes in database. Therefore call this method in order to use other method of this class
        /// </summary>
        public void CacheAll()
        {
            // The order follows data dependencies: CacheCurrentParameterSet runs first because
            // CacheEnabledProbeTypes reads each place's parameter set id from it, and
            // CacheFormulas must come before CacheApplicationDetails, which builds on _formulas.
            // Holding the lock for the whole refresh keeps locked readers from seeing a mix of old
            // and new data. The refresh removes any simulation parameter set, so
            // CacheSimulationParameterSet must be called again afterwards.
            lock (_configurationLock)
            {
                CacheCurrentParameterSet();
                CacheCurrentPlaceChannelConfig();
                CacheCurrentTempMode();
                CacheFormulas();
                CacheTelegrams();
                CacheCurrentCommunicationSettings();
                CacheBasicSetup();
                DateFormats = DateFormat.SelectAll();
                CacheCurrentPowerManagementSettins();
                CacheApplicationDetails();
                CacheEnabledProbeTypes();
                CacheScoreboardMetadata();
            }
        }
        /// <summary>
        /// Loads the ADC reference tables over one DataManager, disposed once both are read. Called
        /// only from the constructor, so CacheAll does not refresh these lists.
        /// </summary>
        private void CacheFixedDataInitialy()
        {
            using (DataManager dm = new DataManager())
            {
                AdcGainBurnoutConfigs = AdcGainBurnoutConfig.SelectAll(dm);
                AdcTemperatureScaleConfigs = AdcTemperatureScaleConfig.SelectAll(dm);
            }
        }

        /// <summary>
        /// Method for get ADC gain and burnout configuration by adc type
        /// </summary>
        /// <param name="adcType"></param>
        /// <returns></returns>
        public AdcGainBurnoutConfig GetAdcGainBurnoutConfigByType(AdcType adcType)
        {
            // Returns the first config with that AdcType, or null when none matches; needs the
            // caching constructor to have filled the list.
            return AdcGainBurnoutConfigs.Find(b => b.AdcType == adcType);
        }

        /// <summary>
        /// Method for get ADC temperature scale configuration by temperature scale and thermocouple type
        /// </summary>
        /// <param name="scale"> </param>
        /// <param name="tcType"></param>
        /// <returns></returns>
        public AdcTemperatureScaleConfig GetAdcTemperatureScaleConfig(TemperatureScale scale, ThermoCoupleType tcType)
        {
            // Matches on the scale and on the thermocouple type's numeric value, since the config
            // stores ThermoCoupleTypeId as an int; null when no entry matches.
            return AdcTemperatureScaleConfigs.Find(s => s.TemperatureScale == scale && s.ThermoCoupleTypeId == (int)tcType);
        }

        #region Parameter

        /// <summary>
        /// Get all current parameter values currently inserted into Database table InstrumentParamUsedValue with respect paraset id. 
        /// </summary>
        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> GetCurrentParameterValues
        {
            get
            {
                // Returns the cached dictionary itself, so the lock covers only reading the
                // reference, not the caller's later use of it.
                lock (_configurationLock)
                {
                    return _parameterSet;
                }
            }
        }

        /// <summary>
        /// Get current enabled application as list of AppType
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public List<AppType> GetEnabledApplications(Places place)
        {
            lock (_configurationLock)
            {
                // Each application is on when its bit parameter is true: 225 gives TempCelox, 113
                // DDL, 86 Slac, 140 TapTip and 190 Carbon, added in that order. The place and all
                // five parameter ids must be present in the cache for the lookups to succeed.
                var list = new List<AppType>();
                if (_parameterSet[place][225].ParamBitValue.Value)
                    list.Add(AppType.TempCelox);
                if (_parameterSet[place][113].ParamBitValue.Value)
                    list.Add(AppType.DDL);
                if (_parameterSet[place][86].ParamBitValue.Value)
                    list.Add(AppType.Slac);
                if (_parameterSet[place][140].ParamBitValue.Value)
                    list.Add(AppType.TapTip);
                if (_parameterSet[place][190].ParamBitValue.Value)
                    list.Add(AppType.Carbon);
                return list;
            }
        }

        /// <summary>
        /// Get the value of the selected parameter of the given place
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="place"></param>        
        /// <param name="paramName"></param>
        /// <returns></returns>
        public T GetParameterValue<T>(Places place, ParameterName paramName)
        {
            lock (_configurationLock)
            {
                // Both the place and the parameter id must be cached; otherwise the method ends in
                // ParameterNotFoundException rather than a dictionary lookup failure.
                if (_parameterSet.ContainsKey(place) && _parameterSet[place].ContainsKey((int)paramName))
                {
                    UsedParameter param = _parameterSet[place][(int)paramName];
                    T result = default(T);
                    // Only the first character of ParamValueType picks the field: "I", or any text
                    // starting with I, reads ParamIntegerValue; A and C read
                    // ParamAlphanumericValue; the letters E through U listed below also read the
                    // integer field. An empty type string makes the [0] index throw
                    // IndexOutOfRangeException, and an unlisted letter leaves result at
                    // default(T).
                    switch ((param.ParamValueType.ToCharArray()[0]))
                    {
                        case 'B':
                            // The (T)(object) cast converts nothing, so T must be the type of the
                            // chosen field or one it can be unboxed or cast to directly;
                            // requesting any other type fails with InvalidCastException when the
                            // field holds a value.
                            result = (T)(object)param.ParamBitValue;
                            break;
                        case 'D':
                            result = (T)(object)param.ParamDecimalValue;
                            break;
                        case 'I':
                            result = (T)(object)param.ParamIntegerValue;
                            break;
                        case 'A':
                            result = (T)(object)param.ParamAlphanumericValue;
                            break;
                        case 'C':
                            result = (T)(object)param.ParamAlphanumericValue;
                            break;
                        case 'E':
                        case 'G':
                        case 'L':
                        case 'M':
                        case 'O':
                        case 'P':
                        case 'S':
                        case 'T':
                        case 'U':
                            result = (T)(object)param.ParamIntegerValue;
                            break;
                    }
                    return result;
                }
                // The message carries the enum name of the requested parameter.
                throw new ParameterNotFoundException(string.Format("Parameter {0} could not be found in the current set", paramName.ToString()));
            }
        }
        /// <summary>
        /// Load the parameters, formulas and application details of the given version set for simulation
        /// </summary>
        /// <param name="originalPlace"></param>
        /// <param name="versionSetId"></param>
        public void CacheSimulationParameterSet(Places originalPlace, int versionSetId)
        {
            lock (_configurationLock)
            {
            // Runs under _configurationLock, so concurrent readers of _parameterSet or
            // _currentApplicationDetails never see the simulation entry missing or half built.
            // Remove before Add keeps Add from throwing on a second load.
            _parameterSet.Remove(Places.Simulation);
            // The empty dictionary is only a placeholder; the next line replaces it with the
            // parameters read for originalPlace and versionSetId in English.
            _parameterSet.Add(Places.Simulation, new SerializableDictionary<int, UsedParameter>());
            _parameterSet[Places.Simulation] = UsedParameter.GetCurrentParameterValues(originalPlace, LanguageEnum.ENG, versionSetId);

            // Regrouped by ApplicationFormulaTypeId into a new dictionary, the same shape as
            // _formulas, so GetFormulas can serve Places.Simulation the same way; formulas from an
            // earlier simulation load are dropped. Group keys are distinct, so the Add calls
            // cannot collide.
            var allFormulas = Formula.GetFormulasByVersionId(versionSetId);
            _formulasForSimulation = new SerializableDictionary<int, List<Formula>>();
            foreach (var kvp in allFormulas.GroupBy(f => f.ApplicationFormulaTypeId))
            {
                _formulasForSimulation.Add(kvp.Key, kvp.ToList());
            }

            // Application settings are built from the version set's formulas and only their Place1
            // entry is kept, stored under Places.Simulation. This needs the result to contain
            // Place1 and _currentApplicationDetails to exist, which CacheAll provides.
            var simulationAppSettings = ApplicationDetails.GetCurrentApplicationSettings(allFormulas);
            _currentApplicationDetails.Remove(Places.Simulation);
            _currentApplicationDetails.Add(Places.Simulation, simulationAppSettings[Places.Place1]);
            }
        }

        /// <summary>
        /// Called inside CacheAll's lock. Clear drops every place, Simulation included, and only
        /// Place1 and Place2 are reloaded, in English; the placeholder dictionaries added first are
        /// replaced by the loaded ones.
        /// </summary>
        private void CacheCurrentParameterSet()
        {
            _parameterSet.Clear();
            _parameterSet.Add(Places.Place1, new SerializableDictionary<int, UsedParameter>());
            _parameterSet.Add(Places.Place2, new SerializableDictionary<int, UsedParameter>());
            _parameterSet[Places.Place1] = UsedParameter.GetCurrentParameterValues(Places.Place1, LanguageEnum.ENG);
            _parameterSet[Places.Place2] = UsedParameter.GetCurrentParameterValues(Places.Place2, LanguageEnum.ENG);
        }

        /// <summary>
        /// Get Current Parameter Set Id
        /// </summary>
        /// <returns></returns>
        public int GetCurrentParamSetId(Places place)
        {
            lock (_configurationLock)
            {
                // Returns the ParamSetId of whichever entry enumerates first, which is correct
                // only if all parameters of a place share one set id. An empty place yields -1,
                // and a place with no entry at all, such as Simulation before it is loaded, fails
                // at the lookup.
                foreach (KeyValuePair<int, UsedParameter> kvp in _parameterSet[place])
                {
                    return kvp.Value.ParamSetId;
                }

                return -1;
            }
        }

        #endregion

        #region Configuration

        private void CacheCurrentPlaceChannelConfig()
        {
            // Both caches are replaced rather than edited, so a place missing from the new
            // configuration also loses its set id entry.
            _currentPlaceConfigId = new SerializableDictionary<Places, int>();
            _currentPlaceChannelConfig = DataSourceConfiguration.GetCurrentPlaceChannelConfiguration();
            _currentPlaceChannelConfig.ForEach(delegate (DataSourceConfiguration c)
            {
                // Maps each configured place to its data source's PlaceConfigSetId for
                // GetCurrentPlaceConfigSetId.
                _currentPlaceConfigId.Add(c.PlaceConfiguration.PlaceEnumValue, c.PlaceConfiguration.DataSource.PlaceConfigSetId);
            });
        }

        /// <summary>
        /// Access to the current place channel configuration
        /// </summary>
        public List<DataSourceConfiguration> GetCurrentPlaceChannelConfig()
        {
            lock (_configurationLock)
            {
                return _currentPlaceChannelConfig;
            }
        }

        /// <summary>
        /// Get the place config set id of the selected place
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public int GetCurrentPlaceConfigSetId(Places place)
        {
            lock (_configurationLock)
            {
                return _currentPlaceConfigId[place];
        }
        }

        /// <summary>
        /// Access to the configured place char from configuration
        /// </summary>
        /// <param name="place"></param>
        public int ConfiguredPlaceChar(Places place)
        {
            lock (_configurationLock)
            {
                // Indexes the list by the numeric value of place, so the entry at that position
                // must be that place's configuration; an index past the end throws
                // ArgumentOutOfRangeException. The result is PlaceCharacter cast to int, the same
                // value PlaceByChar matches against.
                return (int)_currentPlaceChannelConfig[(int)place].PlaceConfiguration.PlaceCharacter;
    }
        }

        /// <summary>
        /// Access to the configured place by specified place character from configuration.
        /// </summary>
        /// <param name="charId"></param>
        public Places PlaceByChar(int charId)
        {
            lock (_configurationLock)
            {
                // Inverse of ConfiguredPlaceChar: searches by the character's int value and
                // returns the first match, or Places.Undefined when no place uses it.
                DataSourceConfiguration c = _currentPlaceChannelConfig.Find(x => (int)x.PlaceConfiguration.PlaceCharacter == charId);
                if (c != null)
                {
                    return c.PlaceConfiguration.PlaceEnumValue;
                }
                return Places.Undefined;
            }
        }

        /// <summary>
        /// Access to the configured pan id of the place from configuration
        /// </summary>
        /// <param name="place"></param>
        public int ConfiguredPlacePanId(Places place)
        {
            lock (_configurationLock)
            {
                // Same positional lookup as ConfiguredPlaceChar, so it relies on the same list
                // ordering.
                return _currentPlaceChannelConfig[(int)place].PlaceConfiguration.DataSource.PanId;
            }
        }

        /// <summary>
        /// Get PlaceInformation by Place
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public PlaceInformation GetCurrentPlaceInformation(Places place)
        {
            lock (_configurationLock)
            {
                // Searches by PlaceEnumValue rather than by position; if no configuration matches,
                // Find returns null and reading PlaceConfiguration throws NullReferenceException.
                PlaceConfig config = _currentPlaceChannelConfig.Find(x => x.PlaceConfiguration.PlaceEnumValue == place).PlaceConfiguration;
                PlaceInformation info = new PlaceInformation
                {
                    PlaceName = config.PlaceName,
                    PlaceType = config.DataSource.PlaceInputPreset.WiredWireless
                };
                // Joins the PanId text and the PlaceCharacter text with no separator: a PanId of
                // 12 and a character that prints as A give 12A.
                info.WirelessCode = config.DataSource.PanId.ToString() + config.PlaceCharacter.ToString();
                info.Place = place;

                return info;
            }
        }

        /// <summary>
        /// Get the PlaceInformation of all enabled places
        /// </summary>
        /// <returns></returns>
        public PlaceInformation[] GetActivePlaceInformation()
        {
            lock (_configurationLock)
            {
                // Only places marked IsEnabled are included, in channel configuration order.
                // ToArray runs the deferred query while the lock is still held.
                return _currentPlaceChannelConfig
                    .Where(x => x.PlaceConfiguration.IsEnabled)
                    .Select(x => x.PlaceConfiguration)
                    .Select(c =>
                    {
                        PlaceInformation info = new PlaceInformation
                        {
                            PlaceName = c.PlaceName,
                            PlaceType = c.DataSource.PlaceInputPreset.WiredWireless
                        };
                        // Adding an int to a string concatenates in C#, so this gives the same
                        // code as GetCurrentPlaceInformation, not a sum.
                        info.WirelessCode = c.DataSource.PanId + c.PlaceCharacter.ToString();
                        info.Place = c.PlaceEnumValue;
                        return info;
                    }).ToArray();
            }
        }

        #endregion

        #region Error Informations

        /// <summary>
        /// Get the cached error informations
        /// </summary>
        public SerializableDictionary<ErrorCode, ErrorInformation> ErrorInformations
        {
            get
            {
                lock (_configurationLock)
                {
                    // Hands back the dictionary reference as stored; the lock covers only this
                    // read.
                    return _errorInformation;
                }
            }
        }

        #endregion

        #region Basic Instrument Parameter

        private void CacheBasicSetup()
        {
            // BasicInstrumentSetup is a public field, read by GetCurrentDisplaySettings for
            // StationMode.
            BasicInstrumentSetup = BasicSetup.GetCurrentSetup();
        }

        /// <summary>
        /// Access the current Instrument configuration
        /// </summary>
        public InstrumentEntity GetCurrentInstrument()
        {

            // Not cached: each call reads through InstrumentEntity.GetCurrentInstrument and takes
            // no lock.
            return InstrumentEntity.GetCurrentInstrument();
        }


        #endregion

        #region Temperature Mode       

        /// <summary>
        /// Cache current temperature mode
        /// </summary>
        private void CacheCurrentTempMode()
        {
            // The mode is loaded with English texts.
            _currentTempMode = TemperatureMode.GetCurrentMode(LanguageEnum.ENG);
        }

        /// <summary>
        /// Access the current temperature mode
        /// </summary>
        public TemperatureMode GetCurrentTemperatureMode()
        {
            lock (_configurationLock)
            {
                return _currentTempMode;
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Access the current settings
        /// </summary>
        public WirelessPowerManagement GetCurrentSettings()
        {
            lock (_configurationLock)
            {
                return _currentSettings;
            }
        }

        /// <summary>
        /// Cache Current Power Management Settins
        /// </summary>
        private void CacheCurrentPowerManagementSettins()
        {
            // Takes the lock itself, so it can be called outside CacheAll; inside CacheAll the
            // lock is simply re-entered.
            lock (_configurationLock)
            {
                _currentSettings = WirelessPowerManagement.GetCurrentSettings();
            }
        }

        #endregion

        #region ApplicationDetails

        /// <summary>
        /// Get the current application details
        /// </summary>
        /// <returns>application details for two places including places's power management</returns>
        public SerializableDictionary<Places, List<ApplicationDetails>> GetCurrentApplicationDetails()
        {
            lock (_configurationLock)
            {
                return _currentApplicationDetails;
            }
        }

        /// <summary>
        /// Cache current application settings like power management, reagents, hardware, etc.
        /// </summary>
        private void CacheApplicationDetails()
        {
            lock (_configurationLock)
            {
                // Flattens the cached formula groups into one list, so _formulas must already be
                // loaded. The previous dictionary, with any Simulation entry added to it, is
                // replaced by the newly built one.
                List<Formula> formulas = new List<Formula>();
                _formulas.Values.ToList().ForEach(f => formulas.AddRange(f));
                _currentApplicationDetails = ApplicationDetails.GetCurrentApplicationSettings(formulas);
            }
        }
        #endregion

        #region Enabled Probes

        /// <summary>
        /// Public so the probe list can be refreshed alone, but it reads each place's parameter set
        /// id from _parameterSet, so the parameter set must be cached first. The nested
        /// GetCurrentParamSetId calls re-enter the lock already held.
        /// </summary>
        public void CacheEnabledProbeTypes()
        {
            lock (_configurationLock)
            {
                using (DataManager dm = new DataManager())
                {
                    // Each inner SELECT pairs one parameter's ParamValueDefaultBit, read from the
                    // table rather than from the cache, with a fixed probe type number: 225 gives
                    // 1 and 2, 86 gives 3, 113 gives 4, 140 gives 5 and 190 gives 7. The outer
                    // filter keeps only enabled rows, so if 225 and 140 are on and the rest off
                    // for the set, the result is 1, 2 and 5.
                    string sql = @"SELECT ProbeType
                                        FROM
                                        (
                                        SELECT ParamValueDefaultBit IsEnabled, 1 ProbeType	
                                        FROM InstrumentParamUsedValue 
                                        WHERE ParamSetId = @setId
                                        AND ParamNameId = 225
                                        UNION
                                        SELECT ParamValueDefaultBit IsEnabled, 2 ProbeType
                                        FROM InstrumentParamUsedValue 
                                        WHERE ParamSetId = @setId
                                        AND ParamNameId = 225
                                        UNION
                                        SELECT ParamValueDefaultBit IsEnabled, 3 ProbeType
                                        FROM InstrumentParamUsedValue 
                                        WHERE ParamSetId = @setId
                                        AND ParamNameId = 86
                                        UNION
                                        SELECT ParamValueDefaultBit IsEnabled, 4 ProbeType
                                        FROM InstrumentParamUsedValue 
                                        WHERE ParamSetId = @setId
                                        AND ParamNameId = 113
                                        UNION
                                        SELECT ParamValueDefaultBit IsEnabled, 5 ProbeType
                                        FROM InstrumentParamUsedValue 
                                        WHERE ParamSetId = @setId
                                        AND ParamNameId = 140
                                        UNION
                                        SELECT ParamValueDefaultBit IsEnabled, 7 ProbeType
                                        FROM InstrumentParamUsedValue 
                                        WHERE ParamSetId = @setId
                                        AND ParamNameId = 190
                                        )ProbeStates
                                        WHERE ProbeStates.IsEnabled = 1";

                    // The same query runs once per place with that place's set id; only Place1 and
                    // Place2 get a list.
                    DataTable place1ProbeStates = dm.ExecuteSelect(sql,
                        new SerializableDictionary<string, object>() { { "@setId", GetCurrentParamSetId(Places.Place1) } });

                    DataTable place2ProbeStates = dm.ExecuteSelect(sql,
                        new SerializableDictionary<string, object>() { { "@setId", GetCurrentParamSetId(Places.Place2) } });

                    _enabledProbeTypes = new Dictionary<Places, List<ProbeType>>();
                    // The (int) unboxing cast expects the column to arrive as Int32 before it
                    // becomes a ProbeType.
                    _enabledProbeTypes.Add(Places.Place1,
                        place1ProbeStates.AsEnumerable().Select(r => (ProbeType)(int)r["ProbeType"]).ToList());
                    _enabledProbeTypes.Add(Places.Place2,
                        place2ProbeStates.AsEnumerable().Select(r => (ProbeType)(int)r["ProbeType"]).ToList());
                    // NoProbe and Unknown are added to both lists whatever the parameters say, so
                    // those states always count as enabled.
                    _enabledProbeTypes[Places.Place1].Add(ProbeType.NoProbe);
                    _enabledProbeTypes[Places.Place1].Add(ProbeType.Unknown);
                    _enabledProbeTypes[Places.Place2].Add(ProbeType.NoProbe);
                    _enabledProbeTypes[Places.Place2].Add(ProbeType.Unknown);
                }
            }
        }

        /// <summary>
        /// Get the Probe types that are enabled for the selected Place
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public List<ProbeType> GetEnabledProbeTypes(Places place)
        {
            lock (_configurationLock)
            {
                // Returns the cached list itself; a place other than Place1 or Place2, Simulation
                // included, throws KeyNotFoundException.
                return _enabledProbeTypes[place];
            }
        }

        #endregion

        #region Scoreboard metadata

        public ScoreboardMetadata[] GetScoreboardMetadata(Places place)
        {
            lock (_configurationLock)
            {
                // Throws KeyNotFoundException for a place that GetActiveMetadata returned no entry
                // for.
                return _scoreboardMetadata[place];
            }
        }

        public void CacheScoreboardMetadata()
        {
            lock (_configurationLock)
            {
                // Public so metadata can be reloaded without a full CacheAll.
                _scoreboardMetadata = ScoreboardMetadata.GetActiveMetadata();
            }
        }

        #endregion

        #region Telegrams

        /// <summary>
        /// Cache all telegrams
        /// </summary>
        private void CacheTelegrams()
        {
            // Replaces the whole telegram list; called within CacheAll's lock.
            _telegrams = Telegram.GetCurrentSet();
        }

        /// <summary>
        /// Get telegram by telegram id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Telegram GetTelegramById(int id)
        {
            Telegram telegram = null;
            lock (_configurationLock)
            {
                // Returns the first telegram with the id, or null when none matches.
                telegram = _telegrams.Find(t => t.TelegramId == id);
            }
            return telegram;
        }

        #endregion

        #region Formulas

        /// <summary>
        /// Cache all formulas
        /// </summary>
        private void CacheFormulas()
        {
            // Keyed by ApplicationFormulaTypeId; feeds both GetFormulas and
            // CacheApplicationDetails.
            _formulas = Formula.GetCurrentActiveFormulas();
        }

        /// <summary>
        /// Get Formulas by ApplicationFormulaTypeId
        /// </summary>
        public List<Formula> GetFormulas(int applicationFormulaTypeId, Places place)
        {
            lock (_configurationLock)
            {
                // Simulation reads the formulas loaded by CacheSimulationParameterSet and gets an
                // empty list before that. Every other place uses the same active set, so place
                // matters only for Simulation.
                if (place == Places.Simulation)
                {
                    if (_formulasForSimulation != null && _formulasForSimulation.ContainsKey(applicationFormulaTypeId))
                    {
                        return _formulasForSimulation[applicationFormulaTypeId];
                    }
                    return new List<Formula>();
                }

                // A hit returns the cached list itself, so changes the caller makes to it alter
                // the cache; a miss returns a new empty list.
                if (_formulas.ContainsKey(applicationFormulaTypeId))
                {
                    return _formulas[applicationFormulaTypeId];
                }
                return new List<Formula>();
            }
        }

        /// <summary>
        /// Get All Formulas
        /// </summary>
        /// <returns></returns>
        public List<Formula> GetFormulas()
        {
            // Collects every active formula into a new list, group by group in the order the
            // groups enumerate; simulation formulas are not included.
            List<Formula> formulas = new List<Formula>();
            lock (_configurationLock)
            {
                foreach (var key in _formulas.Keys)
                {
                    formulas.AddRange(_formulas[key]);
                }
            }
            return formulas;
        }

        #endregion

        #region Communication

        /// <summary>
        /// Set or Get the current Communicationsettings
        /// </summary>
        public List<Communication> CurrentCommunicationSettings
        {
            get
            {
                lock (_configurationLock)
                {
                    return _currentCommunicationSettings;
                }
            }
            set
            {
                lock (_configurationLock)
                {
                    _currentCommunicationSettings = value;
                }
            }
        }

        /// <summary>
        /// Cache the current communication settings
        /// </summary>
        private void CacheCurrentCommunicationSettings()
        {
            // Assigns through the property so the setter takes the lock, which is re-entered when
            // called from CacheAll.
            CurrentCommunicationSettings = Communication.SelectCurrent();
        }

        #endregion

        #region Display settings

        /// <summary>
        /// Return the current Display Settings
        /// </summary>
        /// <returns></returns>
        public InstrumentDisplaySettings GetCurrentDisplaySettings()
        {
            lock (_configurationLock)
            {
                // StationMode comes from the cached basic setup and each place's HeatNumberMode
                // from integer parameter 72, cast to the enum: a stored 1 becomes
                // (HeatNumberMode)1. Both Place1 and Place2 must be cached, so this needs CacheAll
                // to have run.
                return new InstrumentDisplaySettings()
                {
                    StationMode = BasicInstrumentSetup.StationMode,
                    PlaceSettings = new SerializableDictionary<Places, InstrumentDisplaySettings.PlaceSpecificSettings>() {
                    {
                        Places.Place1, new InstrumentDisplaySettings.PlaceSpecificSettings(){
                           HeatNumberMode = (HeatNumberMode)_parameterSet[Places.Place1][72].ParamIntegerValue.Value
                        }
                    },
                    {
                        Places.Place2, new InstrumentDisplaySettings.PlaceSpecificSettings(){
                           HeatNumberMode = (HeatNumberMode)_parameterSet[Places.Place2][72].ParamIntegerValue.Value
                        }
                    }
                    }
                };

            }

        }

        #endregion

        #region DataSource info

        /// <summary>
        /// Adds new DataSource
        /// </summary>
        /// <param name="dataSourceInfo"></param>
        public void DataSourceConnected(DataSourceInfo dataSourceInfo)
        {
            lock (_configurationLock)
            {
                // Dictionary.Add throws ArgumentException when the place is already connected, so
                // DataSourceDisconnected must come before reconnecting the same place.
                _moduleInformation.Add(dataSourceInfo.Place, dataSourceInfo);
            }
        }

        /// <summary>
        /// Removes DataSource from list
        /// </summary>
        /// <param name="place"></param>
        public void DataSourceDisconnected(Places place)
        {
            lock (_configurationLock)
            {
                // An unknown place is ignored.
                if (_moduleInformation.ContainsKey(place))
                {
                    _moduleInformation.Remove(place);
                }
            }
        }

        /// <summary>
        /// Clear all DataSourceInfos
        /// </summary>
        public void ClearDataSources()
        {
            // Removes every connected source, so GetDataSourceInfo returns null for all places
            // until they connect again.
            _moduleInformation.Clear();
        }

        /// <summary>
        /// Get DataSourceInformations for selected Place
        /// </summary>
        /// <param name="place"></param>
        /// <returns>
        /// If DataSource for given place exists object is returned, otherwise null reference is returned
        /// </returns>
        public DataSourceInfo GetDataSourceInfo(Places place)
        {
            lock (_configurationLock)
            {
                if (!_moduleInformation.ContainsKey(place))
                {
                    return null;
                }
                return _moduleInformation[place];
            }
        }
        #endregion
        #region Nested Types

        /// <summary>
        /// Guards only _instance, separate from the per-instance _configurationLock.
        /// </summary>
        private static object _instanceLock = new object();
        private static SystemConfigurator _instance = null;

        /// <summary>
        /// Holds the default instance in a static readonly field, built by Nested's type
        /// initializer no later than the first read of Configurator, which happens only through the
        /// Instance getter when nothing has been set. An exception during that build surfaces as
        /// TypeInitializationException, and later reads throw it again.
        /// </summary>
        private class Nested
        {
            internal static readonly SystemConfigurator Configurator = new SystemConfigurator(true);
        }

        #endregion
    }

    #endregion
}
