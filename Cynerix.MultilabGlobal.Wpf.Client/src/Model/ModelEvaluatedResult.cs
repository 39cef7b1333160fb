/*
 * Collects evaluated results pushed by a place's measurement callback handler.
 * InitializeEventHandlers subscribes to that handler's evaluated-result and application-info
 * events, and UnInitializeEventHandlers removes the same two handlers for the given place. Each
 * incoming result is appended to EvaluatedResults. An application-info event clears the collection
 * through InitializeModel.
 */
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Result;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelEvaluatedResult : Base.ModelBaseMeasurement
    {
		#region Fields
       
        /// <summary>
        /// Created once and then cleared rather than replaced, so bindings keep the same instance;
        /// the setter can still swap it and notifies.
        /// </summary>
        private ObservableCollection<EvaluatedResult> _evaluatedResults = new ObservableCollection<EvaluatedResult>();
		#endregion Fields

		#region Properties
        public ObservableCollection<EvaluatedResult> EvaluatedResults
        {
            get { return _evaluatedResults; }
            set 
            { 
                _evaluatedResults = value;
                OnPropertyChanged("EvaluatedResults");
            }
        }

		#endregion Properties

		#region Services
        protected override void InitializeModel()
        {
            EvaluatedResults.Clear();
        }

        protected override void InitializeEventHandlers(Cynerix.MultilabGlobal.Service.General.Place.Places place)
        {
            Service.MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).EvaluatedResultEventHandler += EvaluatedResultsModel_EvaluatedResultEventHandler;
            Service.MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).ApplicationInfoEventHandler += ModelEvaluatedResult_ApplicationInfoEventHandler;
        }

        protected override void UnInitializeEventHandlers(Cynerix.MultilabGlobal.Service.General.Place.Places place)
        {
            Service.MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).EvaluatedResultEventHandler -= EvaluatedResultsModel_EvaluatedResultEventHandler;
            Service.MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).ApplicationInfoEventHandler -= ModelEvaluatedResult_ApplicationInfoEventHandler;
        }

        /// <summary>
        /// Appends in arrival order; there is no deduplication or size limit.
        /// </summary>
        private void EvaluatedResultsModel_EvaluatedResultEventHandler(EvaluatedResult evaluatedResult)
        {
            EvaluatedResults.Add(evaluatedResult);
        }

		private void ModelEvaluatedResult_ApplicationInfoEventHandler(ApplicationInfo info)
		{
			// New application info drops every result received so far.
			InitializeModel();
		}

		#endregion Services

    }
}
