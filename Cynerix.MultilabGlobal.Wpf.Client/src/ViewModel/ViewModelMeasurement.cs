/*
 * Holds the state of one measurement place. It keeps the place's child view models, two flags
 * (historical and expanded), a trending toggle and a splitter position. DisplayMeasurementInterval
 * is computed from the application-wide interval flag and this instance's two flags, so each
 * setter that feeds it also raises a change for it. InitializeViewModel must run before
 * ModelMeasurement is used, because it creates that model around the shared troubleshoot model
 * when the application has one registered. Besides the splitter position, the commands only change
 * local state.
 */
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// View model for one measurement place. It owns that place's chart, trending and traffic light
    /// view models and decides whether the measurement interval is shown.
    /// </summary>
    public class ViewModelMeasurement : ViewModelBase
    {
        /// <summary>
        /// This default instance is used only when the application has no shared troubleshoot
        /// model. It must exist before InitializeViewModel builds ModelMeasurement from it.
        /// </summary>
        Model.ModelTroubleShoot modelTroubleShoot = new Model.ModelTroubleShoot();

        #region CurrentMeasurementId
        /// <summary>
        /// Starts at int.MaxValue until a caller assigns an id.
        /// </summary>
        private int _currentMeasurementId = int.MaxValue;
        public int CurrentMeasurementId
        {
            get { return _currentMeasurementId; }
            // This setter has no equality check, so assigning the same id again still raises a
            // change.
            set
            {
                _currentMeasurementId = value;
                OnPropertyChanged(() => CurrentMeasurementId);
            }
        }
        #endregion CurrentMeasurementId

        #region MeasurementIsExpanded
        /// <summary>
        /// This backing store is a private auto-property. DisplayMeasurementInterval reads it
        /// directly.
        /// </summary>
        private bool _measurementIsExpanded { get; set; }
        public bool MeasurementIsExpanded
        {
            get { return _measurementIsExpanded; }
            set
            {
                if (_measurementIsExpanded != value)
                {
                    _measurementIsExpanded = value;
                    OnPropertyChanged(() => MeasurementIsExpanded);
                    // DisplayMeasurementInterval depends on this flag, so bound views are told to
                    // read it again.
                    OnPropertyChanged(() => DisplayMeasurementInterval);
                }
            }
        }
        #endregion MeasurementIsExpanded
        
        #region ViewModelChart
        /// <summary>
        /// Each place creates its own chart, trending and traffic light view models when it is
        /// constructed, so the two places never share these instances.
        /// </summary>
        private ViewModelChart _ViewModelChart = new ViewModelChart();
        public ViewModelChart ViewModelChart
        {
            get { return _ViewModelChart; }
            set
            {
                if (_ViewModelChart != value)
                {
                    _ViewModelChart = value;
                    OnPropertyChanged(() => ViewModelChart);
                }
            }
        }

        #endregion ViewModelChart

        #region ViewModelTrending
        private ViewModelTrending _ViewModelTrending = new ViewModelTrending();
        public ViewModelTrending ViewModelTrending
        {
            get { return _ViewModelTrending; }
            set
            {
                if (_ViewModelTrending != value)
                {
                    _ViewModelTrending = value;
                    OnPropertyChanged(() => ViewModelTrending);
                }
            }
        }

        #endregion ViewModelTrending

        #region ViewModelTrafficLight
        private ViewModelTrafficLight _ViewModelTrafficLight = new ViewModelTrafficLight();
        public ViewModelTrafficLight ViewModelTrafficLight
        {
            get { return _ViewModelTrafficLight; }
            set
            {
                if (_ViewModelTrafficLight != value)
                {
                    _ViewModelTrafficLight = value;
                    OnPropertyChanged(() => ViewModelTrafficLight);
                }
            }
        }

        #endregion ViewModelTrafficLight

        #region ModelMeasurementResult
        /// <summary>
        /// This is a plain auto-property, so replacing it does not notify bindings.
        /// </summary>
        public Model.ModelMeasurementResult ModelMeasurementResult { get; set; }
        #endregion ModelMeasurementResult

        /// <summary>
        /// This starting position is used until the main view model pushes the saved position.
        /// </summary>
        private double _gridSplitterPosition = 500;

        /// <summary>
        /// Trending starts visible. The first Insulation call hides it.
        /// </summary>
        private bool _trendingVisibility = true;

        #region HistoricalMeasurement
        private bool _historicalMeasurement;
        public bool HistoricalMeasurement
        {
            get { return _historicalMeasurement; }
            set
            {
                if (_historicalMeasurement != value)
                {
                    _historicalMeasurement = value;
                    OnPropertyChanged(() => HistoricalMeasurement);
                    // DisplayMeasurementInterval depends on this flag too, so it is raised here as
                    // well.
                    OnPropertyChanged(() => DisplayMeasurementInterval);
                }
            }
        }
        #endregion HistoricalMeasurement

        #region GoBackCommand
        private ICommand _goBackCommand;
        public ICommand GoBackCommand
        {
            get
            {
                if (_goBackCommand == null) _goBackCommand = new RelayCommand<object>(o => { GoBack(o); });
                return _goBackCommand;
            }
        }
        #endregion GoBackCommand

        #region ModelMeasurement
        public ModelMeasurement ModelMeasurement { get; set; }
        #endregion

        #region InsulationCommand
        private ICommand _insulationCommand;
        public ICommand InsulationCommand
        {
            get
            {
                if (_insulationCommand == null)
                {
                    // The can-execute delegate always returns true, so the command is never
                    // disabled.
                    _insulationCommand = new RelayCommand<object>(o => { Insulation(o); }, o => { return true; });
                }
                return _insulationCommand;
            }
        }
        #endregion InsulationCommand


        #region SettingsCommand
        private ICommand _settingsCommand;
        public ICommand SettingsCommand
        {
            get
            {
                if (_settingsCommand == null) _settingsCommand = new RelayCommand<object>(o => { Settings(o); });
                return _settingsCommand;
            }
        }
        #endregion SettingsCommand

        #region CloseUserWarningsCommand
        private ICommand _CloseUserWarningsCommand;
        public ICommand CloseUserWarningsCommand
        {
            get
            {
                if (_CloseUserWarningsCommand == null)
                {
                    // Always enabled. Running it hides the warnings on the current
                    // ModelMeasurement.
                    _CloseUserWarningsCommand = new RelayCommand<object>(o => { CloseUserWarningsCommandLogic(o); }, o => { return true; });
                }
                return _CloseUserWarningsCommand;
            }
        }

        #endregion CloseUserWarningsCommand

        #region CloseUserWarningsCommandLogic
        void CloseUserWarningsCommandLogic(object o)
        {
            // ModelMeasurement is set in InitializeViewModel, so this needs initialization to have
            // run first. Otherwise the property access throws.
            ModelMeasurement.UserWarningsVisibility = false;
        }
        #endregion CloseUserWarningsCommandLogic

        #region InitializeViewModel
        protected override void InitializeViewModel()
        {
            // Uses the shared troubleshoot model when the application has one registered.
            // Otherwise this place keeps its own new instance.
            if ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]!=null)
                modelTroubleShoot = ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot;

            // This line must come after the troubleshoot selection above, so that the measurement
            // model gets the shared instance when one exists.
            ModelMeasurement = new Model.ModelMeasurement(modelTroubleShoot);
            // This replaces the result without raising a change, because ModelMeasurementResult
            // has no notifying setter.
            ModelMeasurementResult = new ModelMeasurementResult();

        }
        #endregion InitializeViewModel

        #region GoBack
        void GoBack(object a)
        {
        }
        #endregion GoBack

        #region Insulation
        /// <summary>
        /// Each call switches trending between shown and hidden.
        /// </summary>
        private void Insulation(object a)
        {
            // The toggle goes through the property setter, so the change event fires for each
            // call.
            TrendingVisibility = !TrendingVisibility;
        }
        #endregion Insulation

        #region Settings
        private void Settings(object a)
        {
            MessageBox.Show("ViewModelMeasurement settings ToDo");
        }
        #endregion Settings
        
        /// <summary>
        /// Call this after the application-wide interval flag changes, because no property setter
        /// here raises that change.
        /// </summary>
        public void RefreshViewModel()
        {
            // This only raises the change. The getter then reads the current application flag
            // again.
            OnPropertyChanged(() => DisplayMeasurementInterval);
        }
        #region Properties
        
        public bool TrendingVisibility
        {
            get { return _trendingVisibility; }
            set
            {
                if (_trendingVisibility != value)
                {
                    _trendingVisibility = value;
                    OnPropertyChanged(() => TrendingVisibility);
                }
            }
        }

        #region GridSplitterPosition

        /// <summary>
        /// Changes are picked up by ViewModelMain, which copies them to the other place. The
        /// equality check is what ends that copy loop.
        /// </summary>
        public double GridSplitterPosition
        {
            get { return _gridSplitterPosition; }
            set
            {
                // The check is an exact double comparison. For example, when ViewModelMain copies
                // 420.0 back to a place that already holds 420.0, nothing is raised and the
                // copying stops.
                if (_gridSplitterPosition != value)
                {
                    _gridSplitterPosition = value;
                    OnPropertyChanged(() => GridSplitterPosition);
                }
            }
        }

        #endregion GridSplitterPosition

        #region DisplayMeasurementInterval
        /// <summary>
        /// Shown only when the application-wide flag is on, the measurement is live rather than
        /// historical, and the measurement is not expanded. All three must hold.
        /// </summary>
        public bool DisplayMeasurementInterval
        {
            get
            {
                // The flag is read from App.Current on each get, so App.Current must exist
                // whenever a binding reads this.
                if (!App.Current.DisplayMeasurementInterval)
                {
                    return false;
                }
                else if (HistoricalMeasurement)
                {
                    return false;
                }
                else if (_measurementIsExpanded)
                {
                    // For example, with the application flag on, HistoricalMeasurement false and
                    // the measurement expanded, this branch returns false. Collapsing the
                    // measurement makes the getter return true.
                    return false;
                }
                else
                    return true;
            }
        }
        #endregion DisplayMeasurementInterval

        #endregion Properties
    }
}
