using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The history list: the measurements (info views) the service finds for the search filter,
    /// reloaded whenever the filter changes, and the measurement selected for details.
    /// </summary>
    public class ModelHistory : ModelBase
    {
        /// <summary>How many measurements one load asks for.</summary>
        private const int PageSize = 500;

        private ModelSearch _modelSearch;
        private ObservableCollection<MeasurementInfoView> _measurementInfoViews = new ObservableCollection<MeasurementInfoView>();
        private Measurement _selectedMeasurement;
        private MeasurementInfoView _selectedMeasurementInfoView;

        public ModelSearch ModelSearch
        {
            get { return _modelSearch; }
            set
            {
                // The old search is detached before it is replaced, so its filter changes no
                // longer trigger reloads. Setting null only detaches.
                ClearEventHandlers();
                _modelSearch = value;
                if (_modelSearch != null)
                    _modelSearch.SearchParametersChanged += ModelSearch_SearchParametersChanged;
                OnPropertyChanged("ModelSearch");
            }
        }

        public ObservableCollection<MeasurementInfoView> MeasurementInfoViews
        {
            get { return _measurementInfoViews; }
            private set
            {
                _measurementInfoViews = value;
                OnPropertyChanged("MeasurementInfoViews");
            }
        }

        /// <summary>The full measurements at hand for export (the selected one).</summary>
        public List<Measurement> Measurements { get; private set; } = new List<Measurement>();

        public Measurement SelectedMeasurement
        {
            get { return _selectedMeasurement; }
            set
            {
                _selectedMeasurement = value;
                // Measurements always becomes a new list holding zero or one measurement, kept in
                // step with the selection.
                Measurements = value == null ? new List<Measurement>() : new List<Measurement> { value };
                OnPropertyChanged("SelectedMeasurement");
            }
        }

        public MeasurementInfoView SelectedMeasurementInfoView
        {
            get { return _selectedMeasurementInfoView; }
            set
            {
                _selectedMeasurementInfoView = value;
                OnPropertyChanged("SelectedMeasurementInfoView");
            }
        }

        /// <summary>Loads the measurements matching the search filter from the service.</summary>
        public void Reload()
        {
            // This needs ModelSearch to be set, since a null search throws here. Only the places
            // ticked in the filter are searched.
            List<Places> places = _modelSearch.PlaceInformationViewList.Where(p => p.Selected).Select(p => p.PlaceInformation.Place).ToList();
            // Each load asks for at most PageSize (500) measurements and replaces the collection
            // rather than filling it, so the views rebind and the old rows go.
            MeasurementInfoViews = new ObservableCollection<MeasurementInfoView>(Utils.GetMeasurementInfoViewsFiltered(
                PageSize, 0,
                _modelSearch.MeasurementTypeList.Where(t => t.IsSelected).Select(t => t.MeasurementType).ToList(),
                _modelSearch.ApplicationTypeList.Where(t => t.IsChecked).Select(t => t.ApplicationType).ToList(),
                _modelSearch.DateFrom, _modelSearch.DateTill, _modelSearch.HeatNumber, places, _modelSearch.ErrorsOnly));
        }

        public void ClearEventHandlers()
        {
            if (_modelSearch != null)
                _modelSearch.SearchParametersChanged -= ModelSearch_SearchParametersChanged;
        }

        private void ModelSearch_SearchParametersChanged(object sender, EventArgs e)
        {
            // Every filter change reloads at once, on the thread that raised the event.
            Reload();
        }
    }
}
