/*
 * Holds the trending settings for one view and turns them into a service request. The settings are
 * the entity, sample count, update mode, place and trended evaluation. TrendingRequest is rebuilt
 * from the current state on every read. Setting TrendedEvalID, Interval or TrendingUpdateMode
 * raises ParametersChanged with a null sender, so a subscriber can fetch new data. TrendingValues
 * carries the results back for display.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelTrending : ModelBase
    {

        #region Constructors

        public ModelTrending()
        {

        }

        #endregion Constructors

        #region Fields
		/// <summary>
		/// Used as the request's measurement id only when the entity is Insulation. Its setter
		/// raises no notification.
		/// </summary>
		int _currentInsulationMeasurementId;
        private Cynerix.MultilabGlobal.Service.General.DataEntities.MeasurementResult _SenderDataContext;
        
        /// <summary>
        /// Defaults are Measurement trending, five samples and on-demand updates.
        /// </summary>
        private TrendingEntity _measurementTrending = TrendingEntity.Measurement;
        private TrendingInterval _interval = TrendingInterval.Samples5;
        private TrendingUpdateMode _ondemandUpdate = TrendingUpdateMode.OnDemand;
       
        /// <summary>
        /// The setter notifies only when a different dictionary is assigned.
        /// </summary>
        private Dictionary<int, List<TrendingValue>> _trendingValues;
		
		private Cynerix.MultilabGlobal.Service.General.Place.Places _TrendedPlace;
		#endregion Fields

		#region members for AssociateVerification V2
		public int CurrentInsulationMeasurementId
		{
			get { return _currentInsulationMeasurementId; }
			set { _currentInsulationMeasurementId = value; }
		}
		#endregion

        #region Properties

        public MeasurementResult SenderDataContext
        {
            get 
			{ 
				return _SenderDataContext;
			}
            set 
            { 
				_SenderDataContext = value;

				// Clearing the context switches trending to Insulation without raising a
				// TrendingEntity notification. A non-null context does not switch it back to
				// Measurement.
				if(_SenderDataContext == null)
				{
					_measurementTrending = TrendingEntity.Insulation;
				}

				// TrendedEvalID is derived from the context, so it is announced along with it.
				OnPropertyChanged("TrendedEvalID");
                OnPropertyChanged("SenderDataContext"); 
            }
        }

        public TrendingEntity TrendingEntity
        {
            get
            {
                return _measurementTrending;
            }

            set
            {
                _measurementTrending = value;
                OnPropertyChanged("TrendingEntity");
            }
        }

        public int TrendedEvalID
        {
            get
            {
                // Returns -1 when there is no context.
                if (SenderDataContext != null)
                    return SenderDataContext.ID;
                else
                    return -1; 
            }
            set
            {
                // Without a context, the assignment is ignored. Otherwise a new MeasurementResult
                // carrying only the old MeasurementID and the new ID replaces the context, so
                // other fields of the previous result are not kept.
                if (SenderDataContext != null)
                {
					MeasurementResult evaluation = new MeasurementResult();
					evaluation.MeasurementID = SenderDataContext.MeasurementID;

                    evaluation.ID = value;
                    SenderDataContext = evaluation;
					OnPropertyChanged("TrendedEvalID");
					if(ParametersChanged != null)
						ParametersChanged(null, new EventArgs());
				}
            }
        }

        public TrendingInterval Interval
        {
            get
            {
                return _interval;
            }

            set 
            {
                _interval = value;
                OnPropertyChanged("Interval");
				if(ParametersChanged != null)
					ParametersChanged(null, new EventArgs());
			}
                
        }

        public TrendingUpdateMode TrendingUpdateMode
        {
            get 
            {
                return _ondemandUpdate;
            }

            set 
            { 
                _ondemandUpdate = value;
                OnPropertyChanged("TrendingUpdateMode");
				if(ParametersChanged != null)
					ParametersChanged(null, new EventArgs());
			}
                
        }

        public Dictionary<int, List<TrendingValue>> TrendingValues
        {
            get 
            {
                return _trendingValues;
            }
            set
            {
                if (_trendingValues != value)
                {
                    _trendingValues = value;
                    OnPropertyChanged("TrendingValues");
                }
            }

        }

		public Cynerix.MultilabGlobal.Service.General.DataEntities.TrendingRequest TrendingRequest
		{
			get
			{
				Cynerix.MultilabGlobal.Service.General.DataEntities.TrendingRequest trendingRequest;
				// Insulation uses a plain TrendingRequest keyed by CurrentInsulationMeasurementId.
				// Every other entity uses a MeasurementTrendingRequest that reads
				// SenderDataContext, which must then be non-null.
				if (TrendingEntity == Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums.TrendingEntity.Insulation)
				{
					trendingRequest = new Cynerix.MultilabGlobal.Service.General.DataEntities.TrendingRequest();
					trendingRequest.MeasurementId = int.MaxValue;
					trendingRequest.MeasurementId = CurrentInsulationMeasurementId;
				}
				else
				{
					trendingRequest = new Cynerix.MultilabGlobal.Service.General.DataEntities.MeasurementTrendingRequest();
					var measurementTrendingRequest = trendingRequest as Cynerix.MultilabGlobal.Service.General.DataEntities.MeasurementTrendingRequest;
					measurementTrendingRequest.EvaluationTypeId = TrendedEvalID;
					// A MeasurementID of 0 is sent as int.MaxValue, while any other value is sent
					// as is; for example, 42 stays 42.
					measurementTrendingRequest.MeasurementId = SenderDataContext.MeasurementID == 0 ? int.MaxValue : SenderDataContext.MeasurementID;
				}
				// Samples5 requests 5 values, and any other interval requests 30.
				trendingRequest.NumberOfData = Interval == TrendingInterval.Samples5 ? 5 : 30;
				trendingRequest.Place = TrendedPlace;
				return trendingRequest;
			}
		}

		public Cynerix.MultilabGlobal.Service.General.Place.Places TrendedPlace
		{
			get { return _TrendedPlace; }
			set 
			{ 
				_TrendedPlace = value;
				OnPropertyChanged("TrendedPlace");
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Raised by the Interval and TrendingUpdateMode setters on every assignment, even of an
		/// unchanged value. Also raised by TrendedEvalID, but only when a context exists.
		/// </summary>
		public event EventHandler ParametersChanged;

		#endregion Events

		internal void Refresh()
		{
			// Re-announces place, update mode and interval without changing them, so bound views
			// read them again.
			OnPropertyChanged("TrendedPlace");
			OnPropertyChanged("TrendingUpdateMode");
			OnPropertyChanged("Interval");
		}
	}
}
