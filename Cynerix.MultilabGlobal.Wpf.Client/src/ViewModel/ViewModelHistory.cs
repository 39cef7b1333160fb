/*
 * Backs the measurement history page by wrapping a ModelHistory, which holds the measurement rows,
 * the selected measurement and the search settings (ModelSearch); InitializeViewModel creates
 * both, and every command and property below reads them. Each row's IsCheckedForExport flag is
 * shared state: it decides what is exported, whether the simulation page may open, and what the
 * select-all toggle overwrites. Commands are built on first access and receive the page as their
 * parameter, which is cast to PageHistory or Page. The export status and the what-if view model
 * live in App.Current.Properties, so other screens can reach the same instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.View;
using System.Windows;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Pages;
using System.Windows.Interop;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelHistory : Base.ViewModelBase
    {
        #region Fields

        /// <summary>
        /// If true, sets all loaded MeasurementInfoView objects to "checked for export"
        /// </summary>
        bool _allItemsInDataGridHistoryChecked = false;

        /// <summary>
        /// Contains useful information about the currently evaluated measurement
        /// </summary>
        private ModelEvaluatedResult _modelEvaluatedResult = new ModelEvaluatedResult();

        #endregion

        #region Properties and setters/getters

        /// <summary>
        /// Starts as a fresh instance, so bindings have a chart model before anything is assigned.
        /// </summary>
        private ViewModelChart _viewModelChart = new ViewModelChart();

        /// <summary>
        /// View Model used to show the chart
        /// </summary>
        public ViewModelChart ViewModelChart
        {
            get { return _viewModelChart; }
            set
            {
                // Notifies only on a real change, so assigning the same instance raises no
                // PropertyChanged.
                if (_viewModelChart != value)
                {
                    _viewModelChart = value;
                    OnPropertyChanged(() => ViewModelChart);
                }
            }
        }

        /// <summary>
        /// Used to reference the ViewModel of the measurement details
        /// </summary>
        private ViewModelMeasurement _viewModelMeasurement = new ViewModelMeasurement();
        public ViewModelMeasurement ViewModelMeasurement
        {
            get { return _viewModelMeasurement; }
            set
            {
                if (_viewModelMeasurement != value)
                {
                    _viewModelMeasurement = value;
                    OnPropertyChanged(() => ViewModelMeasurement);
                }
            }
        }

        /// <summary>
        /// Used to lock the controls while loading measurements
        /// </summary>
        private bool _freezeControls = false;
        public bool AreControlsFrozenWhileLoading
        {
            get { return _freezeControls; }
            set
            {
                // Unlike the other setters, this raises PropertyChanged on every assignment, even
                // when the value is unchanged.
                _freezeControls = value;
                OnPropertyChanged(() => AreControlsFrozenWhileLoading);
            }
        }

        /// <summary>
        /// Used to set the visibility of the "No measurements found with current settings" overlay message
        /// </summary>
        private Visibility _ShowNoMeasurementsWarning = Visibility.Collapsed;
        public Visibility ShowNoMeasurementsWarning
        {
            get { return _ShowNoMeasurementsWarning; }
            set
            {
                if (_ShowNoMeasurementsWarning != value)
                {
                    _ShowNoMeasurementsWarning = value;
                    OnPropertyChanged(() => ShowNoMeasurementsWarning);
                }
            }
        }

        public void ClearEventHandlers()
        {
            // Forwards to the model, which owns the handlers being cleared.
            ModelHistory.ClearEventHandlers();
        }

        /// <summary>
        /// Useful information about the recently loaded measurement
        /// </summary>
        public ModelEvaluatedResult ModelEvaluatedResult
        {
            get
            {
                return _modelEvaluatedResult;
            }
            set
            {
                _modelEvaluatedResult = value;
                OnPropertyChanged(() => ModelEvaluatedResult);
            }
        }

        /// <summary>
        /// Current export status
        /// </summary>
        public ViewModelExport ExportStatus
        {
            get
            {
                // Read from the application-wide dictionary on every access, so it reflects
                // whatever instance was last stored under that key rather than a copy held here.
                return (ViewModelExport)App.Current.Properties["ViewModelExport"];
            }
        }

        /// <summary>
        /// If this is set to true, we ignore all items that are checked and export the selected item only
        /// </summary>
        public bool UseSelectedOverSelection { get; set; }

        /// <summary>
        /// Currently selected MeasurementInfoView
        /// </summary>
        public MeasurementInfoView SelectedMeasurementInfoView
        {
            get
            {
                return ModelHistory.SelectedMeasurementInfoView;
            }
            set
            {
                // A null selection is ignored, but PropertyChanged is still raised below, so the
                // binding is told to re-read the unchanged selection.
                if (value != null)
                {
                    // A new Measurement is built from the row's MeasurementId and stored before
                    // the row itself, so both model properties describe the same measurement.
                    ModelHistory.SelectedMeasurement = new Measurement(value.MeasurementId);
                    ModelHistory.SelectedMeasurementInfoView = value;

                }


                OnPropertyChanged(() => SelectedMeasurementInfoView);
            }
        }

        public bool AllItemsCheckedState
        {
            get
            {
                return _allItemsInDataGridHistoryChecked;
            }
            set
            {
                _allItemsInDataGridHistoryChecked = value;
                OnPropertyChanged(() => AllItemsCheckedState);
            }
        }

        ICommand _measurementDetailCommand;
        public ICommand MeasurementDetailCommand
        {
            get
            {
                // Created once and reused; the can-execute predicate always returns true, so the
                // command is never disabled.
                if (_measurementDetailCommand == null)
                    _measurementDetailCommand = new RelayCommand<object>((o) => { MeasurementDetail(o); },
                                    (o) => { return true; });
                return _measurementDetailCommand;
            }
        }

        #region TEST SIMULATION

        ICommand _Simulations;
        public ICommand Simulations
        {
            get
            {
                if (_Simulations == null)
                    _Simulations = new RelayCommand<object>((o) => { OpenSimulationsPage(o); },
                                    (o) =>
                                    {
                                        // Enabled only when between 1 and 29 rows are checked: 0
                                        // or 30 checked rows both give false. The result is pushed
                                        // to SimulationIsEnabled every time WPF re-evaluates
                                        // CanExecute, not only when it changes.
                                        int itemsCheckedCount = ModelHistory.MeasurementInfoViews.Where(x => x.IsCheckedForExport == true).Count();
                                        bool enabled = itemsCheckedCount > 0 && itemsCheckedCount < 30;
                                        if (SimulationIsEnabled != null)
                                            SimulationIsEnabled(enabled);
                                        return enabled;
                                    });
                return _Simulations;
            }
        }

        /// <summary>
        /// Raised from the Simulations can-execute predicate with the same enabled value that the
        /// predicate returns.
        /// </summary>
        public event Action<bool> SimulationIsEnabled;

        private void OpenSimulationsPage(object o)
        {
            bool removed = false;
            // Rows whose ProbeTypeId is Ddl are unchecked before opening the page, and one message
            // is shown if at least one was removed, however many there were.
            foreach (var mesInfoView in this.ModelHistory.MeasurementInfoViews)
            {
                if (mesInfoView.ProbeTypeId == ProbeType.Ddl && mesInfoView.IsCheckedForExport == true)
                {
                    removed = true;
                    mesInfoView.IsCheckedForExport = false;
                }
            }
            if (removed)
                WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("DDLMeasurementRemoved"));

            // Checked again after the Ddl removal; for example, if both checked rows were Ddl,
            // both messages appear and navigation stops here.
            if(this.ModelHistory.MeasurementInfoViews.Where(x => x.IsCheckedForExport == true).Count() < 1)
            {
                WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("SimulationEmptySelection"));
                return;
            }

            // A single what-if view model is kept for the whole application and created only the
            // first time; ReinitializeOwnerModel then points it at this instance on every open.
            if (App.Current.Properties["ViewModelWhatIf"] == null)
                App.Current.Properties["ViewModelWhatIf"] = new ViewModelWhatIfAnalysis(this);
            ((ViewModelWhatIfAnalysis)App.Current.Properties["ViewModelWhatIf"]).ReinitializeOwnerModel(this);
            ((PageHistory)o).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageWhatIfAnalysis.xaml"));
        }
        #endregion

        /// <summary>
        /// Properties and methods that access the data from the history
        /// </summary>
        public ModelHistory ModelHistory { get; set; }

        ICommand _exportCommand;
        public ICommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                    _exportCommand = new RelayCommand<object>((o) => { Export(o); },
                                    (o) => { return true; });
                return _exportCommand;
            }
        }

        ICommand _SearchFilterCommand;
        public ICommand SearchCommand
        {
            get
            {
                if (_SearchFilterCommand == null)
                    _SearchFilterCommand = new RelayCommand<object>((o) => { EditSearchFilterWindow(o); });
                return _SearchFilterCommand;
            }
        }

        ICommand _SettingsChangedCommand;
        public ICommand SettingsChangedCommand
        {
            get
            {
                if (_SettingsChangedCommand == null)
                    _SettingsChangedCommand = new RelayCommand<object>((o) => { CompareSettings(o); });
                return _SettingsChangedCommand;
            }
        }

        void CompareSettings(object o)
        {
        }

        ICommand _SearchParametersChangedCommand;
        public ICommand SearchParametersChangedCommand
        {
            get
            {
                if (_SearchParametersChangedCommand == null)
                    _SearchParametersChangedCommand = new RelayCommand<object>((o) => { SearchParametersChanged(); });
                return _SearchParametersChangedCommand;
            }
        }

        ICommand _ToggleSelectAllItemsInGridCommand;
        public ICommand ToggleSelectAllItemsInGridCommand
        {
            get
            {
                if (_ToggleSelectAllItemsInGridCommand == null)
                    _ToggleSelectAllItemsInGridCommand = new RelayCommand<object>((o) => { CheckAllGridHistoryItems(); });
                return _ToggleSelectAllItemsInGridCommand;
            }
        }

        ICommand _ColumnCollapse;
        public ICommand ColumnCollapse
        {
            get
            {
                if (_ColumnCollapse == null)
                    _ColumnCollapse = new RelayCommand<object>((o) => { RecalculateColumnsSizeOnColumnAdd(o); });
                return _ColumnCollapse;
            }
        }

        /// <summary>
        /// Expects the command parameter to be the PageHistory whose column widths are
        /// recalculated.
        /// </summary>
        void RecalculateColumnsSizeOnColumnAdd(object o)
        {
            ((PageHistory)o).RecalculateColumnSizesOnColumnAdd();
        }

        void CheckAllGridHistoryItems()
        {
            // Every row takes the current AllItemsCheckedState, so that property must already hold
            // the new toggle value when the command runs. ToList works on a snapshot of the rows.
            ModelHistory.MeasurementInfoViews.ToList().ForEach(x => x.IsCheckedForExport = AllItemsCheckedState);
        }

        ICommand _SingleItemCheckedCommand;
        public ICommand SingleItemCheckedCommand
        {
            get
            {
                if (_SingleItemCheckedCommand == null)
                    _SingleItemCheckedCommand = new RelayCommand<object>((o) => { SingleMeasurementChecked(o); });
                return _SingleItemCheckedCommand;
            }
        }

        void SingleMeasurementChecked(object o)
        {
            ((MeasurementInfoView)o).IsCheckedForExport = !((MeasurementInfoView)o).IsCheckedForExport;
            // Any single toggle clears the select-all flag, even if every row ends up checked
            // afterwards.
            this.AllItemsCheckedState = false;
        }

        ICommand _disableSearchParameters;
        public ICommand DisableSearchParameters
        {
            get
            {
                if (_disableSearchParameters == null)
                    _disableSearchParameters = new RelayCommand<object>((o) => { DisableSearchParametersCommand(o); });
                return _disableSearchParameters;
            }
        }

        void DisableSearchParametersCommand(object o)
        {
            // When a filter is active, it is switched off, a reset is requested and the change
            // event is raised, so listeners reload with default parameters. Otherwise the page
            // reloads its measurements directly and hides the detail panel.
            if (ModelHistory.ModelSearch.IsSearchParametersApplied)
            {
                ModelHistory.ModelSearch.IsSearchParametersApplied = false;
                ModelHistory.ModelSearch.ResetSearchParams = true;
                ModelHistory.ModelSearch.RaiseSearchParametersChangedEvent();
            }
            else
            {
                ((PageHistory)o).RefreshMeasurements();
                ((PageHistory)o).ToggleMeasurementDetail(false);
            }
        }

        void EditSearchFilterWindow(object o)
        {
            // The Selected flags of the place list are captured only the first time the dialog
            // opens, so later openings keep the original baseline.
            if(ModelHistory.ModelSearch.InitialPlaceInformationSelectionList == null)
                ModelHistory.ModelSearch.InitialPlaceInformationSelectionList = ModelHistory.ModelSearch.PlaceInformationViewList.Select(x => x.Selected).ToList();
            
            WindowSearch win = new WindowSearch(ModelHistory.ModelSearch);
            // DialogResult is read after ShowFixedSizeWindow returns; only true marks the
            // parameters as applied, while false or null leaves the flag as it was.
            LightBoxUtils.ShowFixedSizeWindow(win, (Page)o);
            if (win.DialogResult == true)
            {
                ModelHistory.ModelSearch.IsSearchParametersApplied = true;
            }
        }

        void SearchParametersChanged()
        {
            // Forwards to ModelSearch, which notifies its listeners that the search parameters
            // changed.
            ModelHistory.ModelSearch.RaiseSearchParametersChangedEvent();
        }

        #region Measurement Actions

        ICommand _exportMeasurementsToCsvCommand;
        public ICommand ExportMeasurementsToCsvCommand
        {
            get
            {
                if (_exportMeasurementsToCsvCommand == null)
                    _exportMeasurementsToCsvCommand = new RelayCommand<object>((o) => { ExportMeasurementsToCsv(o); },
                                    (o) => { return ModelHistory.Measurements.Count > 0; });
                return _exportMeasurementsToCsvCommand;
            }
        }

        ICommand _exportMeasurementsToXmlCommand;
        public ICommand ExportMeasurementsToXmlCommand
        {
            get
            {
                if (_exportMeasurementsToXmlCommand == null)
                    _exportMeasurementsToXmlCommand = new RelayCommand<object>((o) => { ExportMeasurementsToXml(o); },
                                    (o) => { return ModelHistory.Measurements.Count > 0; });
                return _exportMeasurementsToXmlCommand;
            }
        }
        #endregion
        #endregion

        #region Methodes & Functions

        protected override void InitializeViewModel()
        {
            base.InitializeViewModel();

            // ModelHistory is created here together with its ModelSearch; the commands and
            // properties above dereference both, so they rely on this having run first.
            ModelHistory = new Model.ModelHistory();
            ModelHistory.ModelSearch = new Model.ModelSearch();
        }
        
        private void MeasurementDetail(object o)
        {
            // Only a Page parameter opens the detail view, and it is then cast to PageHistory, so
            // any other Page subtype would fail the cast.
            if (o != null && o is Page)
                ((PageHistory)o).ToggleMeasurementDetail(true);
        }

        /// <summary>
        /// Export selected measurements in csv format
        /// </summary>
        /// <param name="param"></param>
        private void ExportMeasurementsToCsv(object param)
        {
            // The parameter must be a List<Measurement>; null is ignored, and the two remaining
            // export arguments are passed as null.
            if (param != null)
                ExportUtils.ExportMeasurementToCsv((List<Measurement>)param, null, null);
        }

        /// <summary>
        /// Export selected measurements in xml format
        /// </summary>
        /// <param name="param"></param>
        private void ExportMeasurementsToXml(object param)
        {
            // Same contract as the CSV export: a null parameter does nothing, and any other value
            // must be a List<Measurement>.
            if (param != null)
                ExportUtils.ExportMeasurementToXml((List<Measurement>)param);
        }

        #endregion



        private void Export(object param)
        {
            // The checked rows are copied into a new list, and the first row with IsSelected (or
            // null if none) is taken separately. Both are passed with UseSelectedOverSelection so
            // the export window can choose between the checked set and the single selection.
            List<MeasurementInfoView> measurementInfoViews = new List<MeasurementInfoView>(ModelHistory.MeasurementInfoViews.Where(x => x.IsCheckedForExport == true));
            MeasurementInfoView MeasurementSelected = ModelHistory.MeasurementInfoViews.FirstOrDefault(x => x.IsSelected == true);

            // The parameter must be the owning Page, which hosts the fixed-size export window.
            LightBoxUtils.ShowFixedSizeWindow(new WindowExport(measurementInfoViews, MeasurementSelected, UseSelectedOverSelection), (Page)param);
        }
    }
}
