/*
 * Wraps a CheckmateConfiguration so it can be bound, and raises a change notification whenever the
 * configuration is replaced through the property.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelCheckMate : ModelBase
    {
        CheckmateConfiguration _configuration;

        /// <summary>
        /// Stores the configuration in the field, so no notification is raised for the initial
        /// value.
        /// </summary>
        public ModelCheckMate(object ownerModel, CheckmateConfiguration configuration)
        {
            _configuration = configuration;
        }

        public CheckmateConfiguration Configuration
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

    }
}
