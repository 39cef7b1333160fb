using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The temperature/oxygen (Celox) configuration being edited and the configurations of the
    /// presets of its application (built from the edited one, so settings the presets do not hold
    /// are kept). Changing the configuration changes it in the edited set.
    /// </summary>
    public class ModelTempOxygenConfiguration : ModelBase
    {
        private readonly ModelSettingsOverview _ownerModel;
        private CeloxOxygenConfiguration _configuration;

        public ModelTempOxygenConfiguration(CeloxOxygenConfiguration configuration, object ownerModel, Places place)
        {
            // The owner arrives as object and is cast here, so an owner of any other type fails at
            // construction with InvalidCastException, not later on first use.
            _ownerModel = (ModelSettingsOverview)ownerModel;
            _configuration = configuration;
            Place = place;
        }

        public Places Place { get; private set; }

        public CeloxOxygenConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                _configuration = value;
                // The owning set is updated before the change is raised, so anything reacting to
                // the notification already sees the new configuration in the set.
                _ownerModel.CeloxOxgenConfiguration = value;
                OnPropertyChanged("Configuration");
            }
        }

        public IEnumerable<CeloxOxygenConfiguration> Configurations
        {
            get
            {
                // This is rebuilt on every read. Each preset is merged with the current
                // _configuration, so edits made since the last read appear. The objects are new on
                // each enumeration, so they never compare by reference with earlier ones.
                return Presets.ForApplication(_ownerModel, AppType.TempCelox)
                              .Select(p => new CeloxOxygenConfiguration(p, _configuration));
            }
        }
    }

    /// <summary>The TapTip temperature/carbon configuration being edited and those of its presets.</summary>
    public class ModelTempCarbonConfiguration : ModelBase
    {
        private readonly ModelSettingsOverview _ownerModel;
        private TempCarbonConfiguration _configuration;

        public ModelTempCarbonConfiguration(object ownerModel, TempCarbonConfiguration configuration)
        {
            _ownerModel = (ModelSettingsOverview)ownerModel;
            _configuration = configuration;
        }

        public TempCarbonConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                _configuration = value;
                _ownerModel.TempCarbonConfiguration = value;
                OnPropertyChanged("Configuration");
            }
        }

        public IEnumerable<TempCarbonConfiguration> Configurations
        {
            get
            {
                return Presets.ForApplication(_ownerModel, AppType.TapTip)
                              .Select(p => new TempCarbonConfiguration(p, _configuration));
            }
        }
    }

    internal static class Presets
    {
        /// <summary>The service's parameter presets of the set's temperature mode for one application.</summary>
        internal static IEnumerable<ParameterPreset> ForApplication(ModelSettingsOverview set, AppType application)
        {
            List<ParameterPreset> presets;
            // A missing cache, or a temperature mode with no presets, gives an empty sequence
            // rather than an exception.
            if (ServiceCache.ParameterPresets == null ||
                !ServiceCache.ParameterPresets.TryGetValue(set.SettingsDetails.BasicInstrumentSetup.TemperatureMode, out presets))
                return Enumerable.Empty<ParameterPreset>();
            // The filter is deferred, so it runs against the cached list as it is when the result
            // is enumerated.
            return presets.Where(p => p.ApplicationTypeId == (int)application);
        }
    }
}
