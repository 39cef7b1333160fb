/*
 * Keeps six display slots of measurement results for one place and refreshes them from measurement
 * callbacks. Initialise stores the place and subscribes three handlers on that place's callback
 * handler. Application info rebuilds the whole collection from the available results, while
 * calculated and evaluated results replace single slots by DisplayPosition. Slot updates index
 * into whichever collection is current, so a DisplayPosition other than -1 must lie between 0 and
 * 5.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelMeasurementResult : ModelBase
    {
        #region PlacesHandling
        /// <summary>
        /// Must be called before results are expected. Until then no handler is attached and the
        /// slots stay at their constructor placeholders.
        /// </summary>
        public void Initialise(Places place)
        {
            Place = place;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).CalculatedResultEventHandler += CalculatedResultsModel_CalculatedResultEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).ApplicationInfoEventHandler += ModelCalculatedResult_ApplicationInfoEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).EvaluatedResultEventHandler += ModelMeasurementResult_EvaluatedResultEventHandler;
           
        }

        /// <summary>
        /// A DisplayPosition of -1 means the result is not shown. Otherwise the slot gets a new
        /// MeasurementResult; for example, position 2 replaces the third slot.
        /// </summary>
        public void ModelMeasurementResult_EvaluatedResultEventHandler(EvaluatedResult evaluatedResult)
        {
            if (evaluatedResult.DisplayPosition != -1)
            {
                DisplayedResults[evaluatedResult.DisplayPosition] = new MeasurementResult(evaluatedResult);
            }
        }
        #endregion //PLACEHANDLING
      
        #region Ctor
        public Places Place { get; set; }

        /// <summary>
        /// Six placeholders with State "Unknown", so indexes 0 to 5 are valid before any
        /// application info arrives.
        /// </summary>
        public ModelMeasurementResult()
        {
            // model has to have atleast 6 MeasuremenmtResults
            _displayedResults = new ObservableCollection<MeasurementResult>();
            for (int i = 0; i < 6; i++)
            {
                _displayedResults.Add(new MeasurementResult { State = "Unknown" });
            }
        }
        #endregion // Ctor

        private ObservableCollection<MeasurementResult> _displayedResults = null;
        public ObservableCollection<MeasurementResult> DisplayedResults
        {
            get
            {
                return _displayedResults;
            }
            set
            {
                _displayedResults = value;
                OnPropertyChanged("DisplayedResults");
            }
        }
        #region ClientMeasurementMessageEvent
        /// <summary>
        /// Each result is handled independently in list order, so a later result with the same
        /// DisplayPosition overwrites an earlier one.
        /// </summary>
        public void CalculatedResultsModel_CalculatedResultEventHandler(List<CalculatedResult> calculatedResultList)
        {
            calculatedResultList.ForEach(
                      r =>
                      {
                            if (r.DisplayPosition != -1)
                            {
                                DisplayedResults[r.DisplayPosition] = new MeasurementResult(r);
                            }
                      }
              );
        }
        #endregion //ClientMeasurementMessageEvent

        #region ApplicationCreateInfoHandling
        /// <summary>
        /// Builds exactly six entries: slot i comes from info.AvailableResults when the list has
        /// more than i items and that item is not null, otherwise it is an Unknown placeholder. For
        /// example, four available results with index 1 null give data in slots 0, 2 and 3 and
        /// placeholders in 1, 4 and 5. Entries beyond the sixth are ignored.
        /// </summary>
        private void ModelCalculatedResult_ApplicationInfoEventHandler(ApplicationInfo info)
        {
            MlgLogger.Instance.WriteLogEntryAssync("Start init the model measurement display results", CategorySource.Client, TraceEventType.Information, PriorityFilter.MEASUREMENT);
            using (new ExecutionLogger("Init the model measurement display results", CategorySource.Client))
            {
                var availableResults = new List<MeasurementResult>();

                for (int i = 0; i < 6; i++)
                {
                    if((info.AvailableResults.Count > i) && (info.AvailableResults[i] != null))
                        availableResults.Add(new MeasurementResult(info.AvailableResults[i]));
                    else
                    {
                        availableResults.Add(new MeasurementResult { State = "Unknown" });
                    }
                }

                MlgLogger.Instance.WriteLogEntryAssync("Start updating the bind variable", CategorySource.Client, TraceEventType.Information, PriorityFilter.MEASUREMENT);
                // Assigns a new collection through the setter, so bindings switch to it. Later
                // slot updates write into this new collection.
                DisplayedResults = new ObservableCollection<MeasurementResult>(availableResults);
            }
            MlgLogger.Instance.WriteLogEntryAssync("Stop init the model measurement display results", CategorySource.Client, TraceEventType.Information, PriorityFilter.MEASUREMENT);
        }
        #endregion //ApplicationCreateInfoHandling
    }
}
