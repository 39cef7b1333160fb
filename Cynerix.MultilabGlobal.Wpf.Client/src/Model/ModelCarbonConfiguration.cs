/*
 * Wraps a CarbonConfiguration for editing, together with the lookup lists a view needs. The
 * thermocouple, temperature scale and burnout lists are read from ServiceCache on every get. The
 * evaluation types come from EvaluationTypeDisplay.SelectAll. The temperature mode display text is
 * taken once from the owning settings overview. The constructor's owner must be a
 * ModelSettingsOverview whose SettingsDetails and BasicInstrumentSetup are set.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// Model for Carbon Configuration Controls
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposable", Justification = "Nothing to dispose for now...")]
    public class ModelCarbonConfiguration : ModelBase
    {
        private CarbonConfiguration _configuration;
        private string _temperatureMode;
        private List<EvaluationTypeDisplay> _evaluationTypes;

        /// <summary>
        /// ownerModel is typed as object but cast to ModelSettingsOverview, so any other type
        /// throws InvalidCastException.
        /// </summary>
        public ModelCarbonConfiguration(object ownerModel, CarbonConfiguration configuration)
        {
            _configuration = configuration;
            // Copied once at construction. Later changes to the owner's temperature mode do not
            // reach TemperatureMode, which has no setter and raises no notification.
            _temperatureMode = ((ModelSettingsOverview) ownerModel).SettingsDetails.BasicInstrumentSetup.TemperatureModeDisplay;
            EvaluationTypes = EvaluationTypeDisplay.SelectAll();
        }

        /// <summary>
        /// There is no backing field: each get returns whatever ServiceCache holds at that moment.
        /// </summary>
        public List<ThermoCoupleTypeEntity> ThermoCouples
        {
            get
            {
                return ServiceCache.ThermoCoupleTypeEntities;
            }
        }

        public List<EvaluationTypeDisplay> EvaluationTypes
        {
            get
            {
                return _evaluationTypes;
            }

            set
            {
                _evaluationTypes = value;
                OnPropertyChanged("EvaluationTypes");
            }
        }

        public List<TemperatureScaleEntity> TemperatureScales
        {
            get
            {
                return ServiceCache.TemperatureScaleEntities;
            }
        }

        public List<BurnoutEntity> Burnouts
        {
            get
            {
                return ServiceCache.BurnoutEntities;
            }
        }

        /// <summary>
        /// Raises a change on every assignment, even when the same configuration is set again.
        /// </summary>
        public CarbonConfiguration Configuration
        {
            get
            {
                return _configuration;
            }

            set
            {
                _configuration = value;
                OnPropertyChanged("Configuration");
            }
        }

        public string TemperatureMode
        {
            get
            {
                return _temperatureMode;
            }
        }
    }
}
