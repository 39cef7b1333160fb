/*
 * Holds one slag thickness configuration for binding. The constructor stores it directly without a
 * notification, while every assignment through Configuration notifies, even for the same object.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelSlagThickness : ModelBase
    {
        private SlagThicknessConfiguration _configuration;
        public SlagThicknessConfiguration Configuration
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


        public ModelSlagThickness(object ownerModel, SlagThicknessConfiguration configuration)
        {
            _configuration = configuration;
        }
    }
}
