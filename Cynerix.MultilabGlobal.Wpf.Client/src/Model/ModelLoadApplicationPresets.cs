/*
 * Holds a list of application configurations with presets and the configuration currently
 * selected. Assigning a non-empty list selects its first entry, so a selection exists as soon as
 * the list appears.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    class ModelLoadApplicationPresets : ModelBase
    {
        List<IApplicationConfigurationWithPreset> _configurations;
        public List<IApplicationConfigurationWithPreset> Configurations
        {
            get { return _configurations; }
            set
            {
                _configurations = value;
                // A null or empty list leaves SelectedConfiguration unchanged. When a list is
                // non-empty, the selection is announced before Configurations.
                if (_configurations != null && _configurations.Count > 0)
                    SelectedConfiguration = _configurations[0];
                OnPropertyChanged("Configurations");
            }
        }

        IApplicationConfigurationWithPreset _selectedConfiguration;
        public IApplicationConfigurationWithPreset SelectedConfiguration
        {
            get { return _selectedConfiguration; }
            set { _selectedConfiguration = value; OnPropertyChanged("SelectedConfiguration"); }
        }
    }
}
