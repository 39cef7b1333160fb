using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The calculated results of a place's running measurement (from the service's callbacks), or
    /// of a history measurement when the page sets them. A new application start clears them.
    /// </summary>
    public class ModelCalculatedResult : Base.ModelBaseMeasurement
    {
        private ObservableCollection<CalculatedResult> _calculatedResults = new ObservableCollection<CalculatedResult>();

        public ObservableCollection<CalculatedResult> CalculatedResults
        {
            get { return _calculatedResults; }
            set
            {
                _calculatedResults = value;
                OnPropertyChanged("CalculatedResults");
            }
        }

        protected override void InitializeModel()
        {
            // This empties the current collection in place, so a collection the page set for a
            // history measurement is emptied as well.
            CalculatedResults.Clear();
        }

        protected override void InitializeEventHandlers(Places place)
        {
            // Both handlers are added to the place's handler. UnInitializeEventHandlers must
            // remove the same two from the same place, or callbacks keep reaching this model.
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).CalculatedResultEventHandler += CalculatedResultReceived;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).ApplicationInfoEventHandler += ApplicationInfoReceived;
        }

        protected override void UnInitializeEventHandlers(Places place)
        {
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).CalculatedResultEventHandler -= CalculatedResultReceived;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).ApplicationInfoEventHandler -= ApplicationInfoReceived;
        }

        private void CalculatedResultReceived(List<CalculatedResult> calculatedResults)
        {
            // The whole collection is replaced, not appended to, so only the latest set of results
            // shows, and the setter raises the change.
            CalculatedResults = new ObservableCollection<CalculatedResult>(calculatedResults);
        }

        private void ApplicationInfoReceived(ApplicationInfo info)
        {
            // Any application info, which marks a new start, empties the results of the previous
            // run.
            InitializeModel();
        }
    }
}
