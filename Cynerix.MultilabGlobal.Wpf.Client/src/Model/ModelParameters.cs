using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// Container class for session specific parameters used for parameter presets.
    /// </summary>
    public class ModelParameters : ModelBase
    {
        /// <summary>
        /// Initializes the model by reading the current parameters.
        /// </summary>
        protected override void InitializeModel()
        {
            RefreshParameters();
        }

        /// <summary>
        /// Refreshs the parameters (Re-reads the current parameter values).
        /// </summary>
        public void RefreshParameters()
        {
            // The field is written directly because Parameters has no setter. Without the
            // notification below, bindings would keep showing the old dictionary.
            _parameters = Utils.GetCurrentParameterValues();
            this.OnPropertyChanged("Parameters");
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Stays null until RefreshParameters has run at least once.
        /// </summary>
        private SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> _parameters = null;
    }
}
