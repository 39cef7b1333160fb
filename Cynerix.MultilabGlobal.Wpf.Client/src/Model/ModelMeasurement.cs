using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The live measurement screen of one place: its heat number (the one measured and the next
    /// one entered), the place's user warnings, and the troubleshooting values of the place.
    /// </summary>
    public class ModelMeasurement : ModelBaseMeasurement
    {
        private string _heatNumber;
        private string _nextHeatNumber;
        private ObservableCollection<UserWarning> _userWarnings = new ObservableCollection<UserWarning>();
        private bool _userWarningsVisibility;

        public ModelMeasurement(ModelTroubleShoot modelTroubleShoot)
        {
            ModelTroubleShoot = modelTroubleShoot;
        }

        public ModelTroubleShoot ModelTroubleShoot { get; private set; }

        public Places CurrentPlace
        {
            // This is the base class's Place under the name the views bind to.
            get { return Place; }
        }

        public string HeatNumber
        {
            get { return _heatNumber; }
            set { _heatNumber = value; OnPropertyChanged("HeatNumber"); }
        }

        /// <summary>The heat number for the next measurement; it is handed to the service at once.</summary>
        public string NextHeatNumber
        {
            get { return _nextHeatNumber; }
            set
            {
                // The service is told first. If that call throws, the field and the bindings keep
                // the old value.
                Utils.SetNextHeatNumber(Place, value);
                _nextHeatNumber = value;
                OnPropertyChanged("NextHeatNumber");
                // HeatNumberWillChange depends on both heat numbers, so its change must be raised
                // by hand whenever either of them changes.
                OnPropertyChanged("HeatNumberWillChange");
            }
        }

        /// <summary>True while a next heat number waits for the next measurement.</summary>
        public bool HeatNumberWillChange
        {
            // For example, next "H12" with current "H11" gives true. Once a measurement reports
            // "H12", it gives false. A null or empty next number always gives false.
            get { return !string.IsNullOrEmpty(_nextHeatNumber) && _nextHeatNumber != _heatNumber; }
        }

        public ObservableCollection<UserWarning> UserWarnings
        {
            get { return _userWarnings; }
            set
            {
                _userWarnings = value;
                OnPropertyChanged("UserWarnings");
                // The visibility follows the collection passed in. A null or empty one hides the
                // warnings.
                UserWarningsVisibility = value != null && value.Count > 0;
            }
        }

        public bool UserWarningsVisibility
        {
            get { return _userWarningsVisibility; }
            set { _userWarningsVisibility = value; OnPropertyChanged("UserWarningsVisibility"); }
        }

        protected override void InitializeEventHandlers(Places place)
        {
            MlgClientMultiLabGlobal handler = MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true);
            handler.ApplicationInfoEventHandler += ApplicationInfoReceived;
            handler.UserWarningsChangedEventHandler += UserWarningsChanged;
        }

        protected override void UnInitializeEventHandlers(Places place)
        {
            // This must mirror InitializeEventHandlers: same place, same handlers.
            MlgClientMultiLabGlobal handler = MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true);
            handler.ApplicationInfoEventHandler -= ApplicationInfoReceived;
            handler.UserWarningsChangedEventHandler -= UserWarningsChanged;
        }

        private void ApplicationInfoReceived(ApplicationInfo info)
        {
            HeatNumber = info.HeatNumber;
            // This is raised again because the new heat number may now equal the waiting one,
            // which ends HeatNumberWillChange.
            OnPropertyChanged("HeatNumberWillChange");
        }

        private void UserWarningsChanged(List<UserWarning> warnings)
        {
            // The callback carries the warnings of every place, and only this place's are kept. A
            // null list throws.
            UserWarnings = new ObservableCollection<UserWarning>(warnings.Where(w => w.Place == Place));
        }
    }
}
