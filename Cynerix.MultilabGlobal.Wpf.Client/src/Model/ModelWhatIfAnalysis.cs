using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// What-if analysis: the measurements chosen in the history, the settings versions to evaluate
    /// them with, and the results the service simulated with the chosen version.
    /// </summary>
    public class ModelWhatIfAnalysis : ModelBase
    {
        private List<SettingsVersion> _settings = new List<SettingsVersion>();
        private SettingsVersion _selectedVersion;
        private ObservableCollection<MeasurementInfoView> _simulatedValues = new ObservableCollection<MeasurementInfoView>();
        private MeasurementInfoView _selectedMeasurementInfoView;

        public ModelWhatIfAnalysis(List<MeasurementInfoView> actualValues)
        {
            ActualValues = new ObservableCollection<MeasurementInfoView>(actualValues);
        }

        public ObservableCollection<MeasurementInfoView> ActualValues { get; private set; }

        public List<SettingsVersion> Settings
        {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged("Settings"); }
        }

        public SettingsVersion SelectedVersion
        {
            get { return _selectedVersion; }
            set { _selectedVersion = value; OnPropertyChanged("SelectedVersion"); }
        }

        public ObservableCollection<MeasurementInfoView> SimulatedValues
        {
            get { return _simulatedValues; }
            set { _simulatedValues = value; OnPropertyChanged("SimulatedValues"); }
        }

        /// <summary>The measurement chosen in the grid of actual values (the one simulated and compared).</summary>
        public MeasurementInfoView SelectedMeasurementInfoView
        {
            get { return _selectedMeasurementInfoView; }
            set { _selectedMeasurementInfoView = value; OnPropertyChanged("SelectedMeasurementInfoView"); }
        }
    }
}
