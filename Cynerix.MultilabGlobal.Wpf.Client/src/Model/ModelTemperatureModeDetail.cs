using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>The temperature modes the service offers, the one in use, and the one chosen.</summary>
    public class ModelTemperatureModeDetail : ModelBase
    {
        private TemperatureMode _temperatureModeSelected;

        protected override void InitializeModel()
        {
            // Mode names are always requested in English.
            TemperatureModes = Utils.GetTemperatureModes(LanguageEnum.ENG);
            TemperatureModeCurrentlyStored = Utils.GetCurrentTemperatureMode();
            // The field is set directly, so no change is raised for the initial selection. It
            // stays null when the stored mode is not among the offered ones.
            _temperatureModeSelected = TemperatureModes.Find(m => m.TemperatureModeId == TemperatureModeCurrentlyStored.TemperatureModeId);
        }

        public List<TemperatureMode> TemperatureModes { get; private set; }

        public TemperatureMode TemperatureModeCurrentlyStored { get; private set; }

        public TemperatureMode TemperatureModeSelected
        {
            get { return _temperatureModeSelected; }
            set
            {
                _temperatureModeSelected = value;
                OnPropertyChanged("TemperatureModeSelected");
            }
        }
    }
}
