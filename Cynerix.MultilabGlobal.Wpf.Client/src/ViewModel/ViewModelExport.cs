using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The CSV export of measurements (one for the whole client, so the main window can show a
    /// running export). It exports the measurements handed over by the history, or else those the
    /// service finds for the export window's filter, into the chosen file in the background.
    /// </summary>
    public class ViewModelExport : ViewModelBase
    {
        private bool _isExporting;
        private List<MeasurementInfoView> _exportElements;
        private ICommand _exportCommand;
        private ICommand _closeCommand;
        private ICommand _browseCommand;

        public ViewModelExport()
        {
            Model = new ModelExport();
            ViewModelSearch = new ViewModelSearch(new ModelSearch());
        }

        public ModelExport Model { get; private set; }

        public ViewModelSearch ViewModelSearch { get; private set; }

        public List<TreeViewItemWrapper> ExportedValues { get; set; }

        public bool IncludeSamples { get; set; } = true;

        public bool ExportHeadersFooters { get; set; }

        public bool ExportIndividualBarcodes { get; set; }

        public ObservableCollection<string> Outputpaths
        {
            get { return Model.Destinations; }
        }

        public bool IsExporting
        {
            get { return _isExporting; }
            set { _isExporting = value; OnPropertyChanged(() => IsExporting); }
        }

        /// <summary>The measurements to export (none: the filter decides); with useSelectedOverSelection only the selected one.</summary>
        public void Reinitialize(List<MeasurementInfoView> exportElements, MeasurementInfoView selectedElement, bool useSelectedOverSelection)
        {
            // With the flag set and a selected element, only that measurement is exported.
            // Otherwise the list is used, which may be null or empty and then leaves the choice to
            // the filter.
            _exportElements = useSelectedOverSelection && selectedElement != null
                                  ? new List<MeasurementInfoView> { selectedElement }
                                  : exportElements;
        }

        public ICommand BrowseCommand
        {
            get
            {
                return _browseCommand ?? (_browseCommand = new RelayCommand<object>(o =>
                {
                    var dialog = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "csv", LocalizationManager.GetTranslatedText("csvFiles") } },
                                                        new FileNameBuilder(FileNameBuilder.Default, "csv"));
                    dialog.Owner = App.Current.MainWindow;
                    dialog.ShowDialog();
                    if (dialog.DialogResult == true)
                        Model.SelectedDestination = dialog.SelectedPath;
                }));
            }
        }

        public ICommand ExportCommand
        {
            get { return _exportCommand ?? (_exportCommand = new RelayCommand<object>(o => Export(), o => !IsExporting && !string.IsNullOrEmpty(Model.SelectedDestination))); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand<object>(o => Closed?.Invoke(false))); }
        }

        private void Export()
        {
            // Destination and elements are read before Closed and before the worker starts, so a
            // later Reinitialize or a new destination does not change this export.
            string path = Model.SelectedDestination;
            ModelSearch filter = ViewModelSearch.Model;
            List<MeasurementInfoView> chosen = _exportElements;
            // IsExporting is raised first so ExportCommand stays disabled while the export runs.
            IsExporting = true;
            Closed?.Invoke(true);

            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += (s, e) =>
            {
                // An empty or missing list falls back to the service query. The query uses the
                // filter's selected measurement types, applications and places, the date range,
                // the heat number and the error flag.
                List<MeasurementInfoView> infoViews = chosen != null && chosen.Count > 0
                    ? chosen
                    : Utils.GetMeasurementInfoViewsFiltered(int.MaxValue, 0,
                          filter.MeasurementTypeList.Where(t => t.IsSelected).Select(t => t.MeasurementType).ToList(),
                          filter.ApplicationTypeList.Where(t => t.IsChecked).Select(t => t.ApplicationType).ToList(),
                          filter.DateFrom, filter.DateTill, filter.HeatNumber,
                          filter.PlaceInformationViewList.Where(p => p.Selected).Select(p => p.PlaceInformation.Place).ToList(),
                          filter.ErrorsOnly);
                List<Measurement> measurements = Utils.GetFullMeasurementsById(infoViews.Select(m => m.MeasurementId).ToList());
                // IncludeSamples is read on the worker thread; clearing the channel samples leaves
                // them out of the export.
                if (!IncludeSamples)
                    measurements.ForEach(m => m.Channels.ForEach(c => c.Samples.Clear()));
                ExportUtils.ExportMeasurementToCsv(path, measurements, (BackgroundWorker)s, e);
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                // Started from the UI thread, RunWorkerCompleted runs there too. IsExporting is
                // reset whether the export failed or not, and an exception from DoWork arrives as
                // e.Error.
                IsExporting = false;
                if (e.Error != null)
                    PromptHelper.PromptFileSaveException();
            };
            worker.RunWorkerAsync();
        }
    }
}
