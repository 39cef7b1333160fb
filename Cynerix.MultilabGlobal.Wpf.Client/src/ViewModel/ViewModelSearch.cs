using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The search window of the history: it edits the history's filter; Search applies it (the
    /// history reloads), Cancel puts back the values the window opened with.
    /// </summary>
    public class ViewModelSearch : ViewModelBase
    {
        private ICommand _searchCommand;
        private ICommand _cancelCommand;
        private Action _undo;

        public ViewModelSearch(ModelSearch model)
        {
            Model = model;
        }

        public ViewModelSearch(ModelSearch model, NavigationService navService) : this(model)
        {
        }

        public ModelSearch Model { get; private set; }

        /// <summary>Samples are exported only for normal (not check mate) measurements.</summary>
        public bool CanExportSamples
        {
            get { return Model.MeasurementTypeList.Any(t => t.IsSelected && t.MeasurementType == MultilabGlobal.Service.General.Enums.MeasurementType.Normal); }
        }

        /// <summary>Remembers the filter so Cancel can put it back.</summary>
        public void SaveUndoInformation()
        {
            DateTime from = Model.DateFrom, till = Model.DateTill;
            string heatNumber = Model.HeatNumber;
            bool errorsOnly = Model.ErrorsOnly;
            List<bool> places = Model.PlaceInformationViewList.Select(p => p.Selected).ToList();
            List<bool> types = Model.MeasurementTypeList.Select(t => t.IsSelected).ToList();
            List<bool> applications = Model.ApplicationTypeList.Select(a => a.IsChecked).ToList();
            _undo = () =>
            {
                Model.DateFrom = from;
                Model.DateTill = till;
                Model.HeatNumber = heatNumber;
                Model.ErrorsOnly = errorsOnly;
                for (int i = 0; i < places.Count && i < Model.PlaceInformationViewList.Count; i++)
                    Model.PlaceInformationViewList[i].Selected = places[i];
                for (int i = 0; i < types.Count; i++)
                    Model.MeasurementTypeList[i].IsSelected = types[i];
                for (int i = 0; i < applications.Count && i < Model.ApplicationTypeList.Count; i++)
                    Model.ApplicationTypeList[i].IsChecked = applications[i];
            };
        }

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new RelayCommand<object>(o =>
                {
                    Model.RaiseSearchParametersChangedEvent();
                    Closed?.Invoke(true);
                }, o => Model.DateFrom <= Model.DateTill));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o =>
                {
                    _undo?.Invoke();
                    Closed?.Invoke(false);
                }));
            }
        }
    }
}
