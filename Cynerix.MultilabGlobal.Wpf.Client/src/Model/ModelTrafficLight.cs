/*
 * Tracks the red, green, yellow and blue lamp states of one measuring place and turns each state
 * into the name of a view visual state. Lamp messages arrive through the place's measurement
 * callback handler, which is attached in InitializeEventHandlers and detached in
 * UnInitializeEventHandlers. Each message updates the lamps it mentions, and then all four visual
 * state names are rebuilt. Blue lamp visibility is read from the place's parameter dictionary and
 * read again whenever App.Current.ModelParameters raises PropertyChanged. Any App.Current property
 * change also rebuilds the visual state names, and the finalizer detaches from both application
 * events.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using System;
using System.ComponentModel;
using ServiceGeneral = Cynerix.MultilabGlobal.Service.General.Lamp;
using ServiceModel = Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// Lamp states for one place, each mapped to a visual state name. Blue lamp visibility comes
    /// from the place's BlueLampVisible parameter.
    /// </summary>
    public class ModelTrafficLight : ModelBaseMeasurement
    {
        #region consts
        /// <summary>
        /// The view's visual states must use these exact names.
        /// </summary>
        private const string LightOnState = "LightOn";
        /// <summary>
        /// SetVisualStates uses this name for every state other than On, UnChanged included.
        /// </summary>
        private const string LightOffState = "LightOff";
        #endregion

        /// <summary>
        /// These fields are changed only through the State properties, so setting a lamp to the
        /// state it already has raises no notification.
        /// </summary>
        private ServiceModel.OnOffState _stateRed;
        private ServiceModel.OnOffState _stateGreen;
        private ServiceModel.OnOffState _stateYellow;
        private ServiceModel.OnOffState _stateBlue;

        /// <summary>
        /// These fields stay null until the first SetVisualStates call in InitializeModel.
        /// </summary>
        private string _visualStateNameRed;
        private string _visualStateNameGreen;
        private string _visualStateNameYellow;
        private string _visualStateNameBlue;

        /// <summary>
        /// This field stays false until UpdateBlueLampVisible reads a value for a real place.
        /// </summary>
        private bool _blueLampVisible;

        /// <summary>
        /// Unlike the other properties, every assignment raises PropertyChanged, even when the
        /// value is the same. This happens on each parameter change.
        /// </summary>
        public bool BlueLampVisible
        {
            get { return _blueLampVisible; }
            set
            {
                _blueLampVisible = value;
                OnPropertyChanged("BlueLampVisible");
            }
        }

        /// <summary>
        /// The State setters do not touch the visual state names, so every caller has to follow a
        /// state change with SetVisualStates.
        /// </summary>
        public ServiceModel.OnOffState StateBlue
        {
            get { return _stateBlue; }
            set
            {
                if (_stateBlue != value)
                {
                    _stateBlue = value;
                    OnPropertyChanged("StateBlue");
                }
            }
        }

        public ServiceModel.OnOffState StateRed
        {
            get { return _stateRed; }
            set
            {
                if (_stateRed != value)
                {
                    _stateRed = value;
                    OnPropertyChanged("StateRed");
                }
            }
        }

        public ServiceModel.OnOffState StateGreen
        {
            get { return _stateGreen; }
            set
            {
                if (_stateGreen != value)
                {
                    _stateGreen = value;
                    OnPropertyChanged("StateGreen");
                }
            }
        }

        public ServiceModel.OnOffState StateYellow
        {
            get { return _stateYellow; }
            set
            {
                if (_stateYellow != value)
                {
                    _stateYellow = value;
                    OnPropertyChanged("StateYellow");
                }
            }
        }

        /// <summary>
        /// The name setters notify only when the name really changes, so rebuilding the names from
        /// unchanged states raises no events.
        /// </summary>
        public String VisualStateNameRed
        {
            get { return _visualStateNameRed; }
            set
            {
                if (_visualStateNameRed != value)
                {
                    _visualStateNameRed = value;
                    OnPropertyChanged("VisualStateNameRed");
                }
            }
        }

        public String VisualStateNameGreen
        {
            get { return _visualStateNameGreen; }
            set
            {
                if (_visualStateNameGreen != value)
                {
                    _visualStateNameGreen = value;
                    OnPropertyChanged("VisualStateNameGreen");
                }
            }
        }

        public String VisualStateNameYellow
        {
            get { return _visualStateNameYellow; }
            set
            {
                if (_visualStateNameYellow != value)
                {
                    _visualStateNameYellow = value;
                    OnPropertyChanged("VisualStateNameYellow");
                }
            }
        }

        public String VisualStateNameBlue
        {
            get { return _visualStateNameBlue; }
            set
            {
                if (_visualStateNameBlue != value)
                {
                    _visualStateNameBlue = value;
                    OnPropertyChanged("VisualStateNameBlue");
                }
            }
        }

        /// <summary>
        /// Runs once from the base constructor while Place is still Undefined, then again on every
        /// InitializePlace. Each run resets all lamps to Off.
        /// </summary>
        protected override void InitializeModel()
        {
            // The order of these four assignments does not matter, because nothing reads the
            // states until SetVisualStates runs.
            StateGreen = ServiceModel.OnOffState.Off;
            StateRed = ServiceModel.OnOffState.Off;
            StateYellow = ServiceModel.OnOffState.Off;
            StateBlue = ServiceModel.OnOffState.Off;

            // Visual state names come only from the four State properties, so this must follow
            // every state change.
            SetVisualStates();
            
            //Update BlueLampVisible if the parameters change and populate it initially.
            if (App.Current != null)
            {
                // Removing the handler before adding it keeps exactly one subscription, even
                // though InitializeModel runs more than once. Removing a handler that was never
                // attached does nothing.
                App.Current.ModelParameters.PropertyChanged -= ModelParameters_PropertyChanged;
                App.Current.ModelParameters.PropertyChanged += ModelParameters_PropertyChanged;
            }

            // While Place is Undefined this only sets BlueLampVisible to false.
            UpdateBlueLampVisible();

            // The same remove-then-add pattern keeps a single subscription to App.Current.
            if (App.Current != null)
            {
                App.Current.PropertyChanged -= Current_PropertyChanged;
                App.Current.PropertyChanged += Current_PropertyChanged;
            }
        }

        /// <summary>
        /// Any App.Current property, whatever its name, triggers this rebuild. With unchanged
        /// states the names stay the same and no events are raised.
        /// </summary>
        void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetVisualStates();
        }

        /// <summary>
        /// Undefined and ServicePlacePos3 have no parameter set and hide the blue lamp. A null bit
        /// value leaves the current visibility unchanged.
        /// </summary>
        protected virtual void UpdateBlueLampVisible()
        {
            // Both Undefined and Simulation skip the lookup and hide the blue lamp. For any other
            // place, App.Current is dereferenced here without the null check that InitializeModel
            // makes.
            if (Place != MultilabGlobal.Service.General.Place.Places.Undefined && Place != MultilabGlobal.Service.General.Place.Places.Simulation)
            {
                MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter> sd = App.Current.ModelParameters.Parameters[Place];
                // The entry is indexed by the integer value of ParameterName.BlueLampVisible. For
                // example, a bit value of true shows the blue lamp.
                bool? blueLampVisible = sd[(int)MultilabGlobal.Service.General.Utils.ParameterName.BlueLampVisible].ParamBitValue;  //blue light param                             
                if (blueLampVisible.HasValue)
                    BlueLampVisible = blueLampVisible.Value;
            }
            else
                BlueLampVisible = false;
        }
        /// <summary>
        /// The finalizer detaches both application event handlers, so this instance stops receiving
        /// those events once it is collected.
        /// </summary>
        ~ModelTrafficLight()
        {
            if (App.Current != null && App.Current.ModelParameters != null)
                App.Current.ModelParameters.PropertyChanged -= ModelParameters_PropertyChanged;

            if (App.Current != null && App.Current.CurrentSettingsDetails != null)
                App.Current.PropertyChanged -= Current_PropertyChanged;
        }

        /// <summary>
        /// Every ModelParameters change, whichever property it names, rereads the blue lamp
        /// parameter for the current place.
        /// </summary>
        void ModelParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateBlueLampVisible();
        }

        /// <summary>
        /// Each call attaches a new delegate to the lamp event of this place's handler.
        /// </summary>
        protected override void InitializeEventHandlers(MultilabGlobal.Service.General.Place.Places place)
        {
            // The -= in UnInitializeEventHandlers builds an equal delegate, same target and
            // method, so it removes this subscription.
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).LampsStateEventHandler += new Service.MlgClientMultiLabGlobal.MeasurementLampsState(ModelTrafficLight_LampsStateEventHandler);
            // Visibility is read again here so that it matches the place that was just attached.
            UpdateBlueLampVisible();
        }

        protected override void UnInitializeEventHandlers(MultilabGlobal.Service.General.Place.Places place)
        {
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place, true).LampsStateEventHandler -= new Service.MlgClientMultiLabGlobal.MeasurementLampsState(ModelTrafficLight_LampsStateEventHandler);
        }

        /// <summary>
        /// For example, a message with Green On and Red, Yellow and Blue UnChanged changes only the
        /// green lamp. All four names are still rebuilt after it.
        /// </summary>
        private void ModelTrafficLight_LampsStateEventHandler(ServiceGeneral.Lamps lamp)
        {
            // NotAvailable means the message says nothing about that lamp, so the previous state
            // is kept.
            if (lamp.Green != ServiceModel.OnOffState.UnChanged)
                StateGreen = lamp.Green;

            if (lamp.Red != ServiceModel.OnOffState.UnChanged)
                StateRed = lamp.Red;

            if (lamp.Yellow != ServiceModel.OnOffState.UnChanged)
                StateYellow = lamp.Yellow;

            if (lamp.Blue != ServiceModel.OnOffState.UnChanged)
                StateBlue = lamp.Blue;

            SetVisualStates();
        }

        /// <summary>
        /// For example, StateRed On gives "LightOn", while Off or UnChanged gives "LightOff".
        /// </summary>
        private void SetVisualStates()
        {
            VisualStateNameGreen = StateGreen == ServiceModel.OnOffState.On ? LightOnState : LightOffState;
            VisualStateNameRed = StateRed == ServiceModel.OnOffState.On ? LightOnState : LightOffState;
            VisualStateNameYellow = StateYellow == ServiceModel.OnOffState.On ? LightOnState : LightOffState;
            VisualStateNameBlue = StateBlue == ServiceModel.OnOffState.On ? LightOnState : LightOffState;
        } 
    }
}
