using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>The slag oxygen configuration being edited.</summary>
    public class ModelSlagOxygenConfiguration : ModelBase
    {
        private SlagOxygenConfiguration _configuration;

        public ModelSlagOxygenConfiguration(object ownerModel, SlagOxygenConfiguration configuration)
        {
            _configuration = configuration;
        }

        public SlagOxygenConfiguration Configuration
        {
            get { return _configuration; }
            // Setting replaces the configuration held by this model and notifies the Configuration
            // binding.
            set
            {
                _configuration = value;
                OnPropertyChanged("Configuration");
            }
        }
    }
}
