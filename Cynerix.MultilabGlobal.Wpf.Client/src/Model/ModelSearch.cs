using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>A place offered in the history search.</summary>
    public class PlaceInformationView
    {
        public PlaceInformation PlaceInformation { get; set; }

        public bool Selected { get; set; }
    }

    /// <summary>A measurement type offered in the history search.</summary>
    public class MeasurementTypeSelection
    {
        public MeasurementType MeasurementType { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>The translated name (resource Enum_MeasurementType_{Member}, else the member name).</summary>
        public string TypeName
        {
            get
            {
                string key = "Enum_MeasurementType_" + MeasurementType;
                string text = Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText(key);
                return text == key ? MeasurementType.ToString() : text;
            }
        }
    }

    /// <summary>An application (by display name) offered in the history search.</summary>
    public class ApplicationTypeSelection
    {
        public string ApplicationType { get; set; }

        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// The filter of the history list: places, measurement types, applications, time span, heat
    /// number and errors only. Listeners reload when RaiseSearchParametersChangedEvent is called.
    /// </summary>
    public class ModelSearch : ModelBase
    {
        public ModelSearch()
        {
            MeasurementTypeList = Enum.GetValues(typeof(MeasurementType)).Cast<MeasurementType>()
                                      .Select(t => new MeasurementTypeSelection { MeasurementType = t, IsSelected = true }).ToList();
            ApplicationTypeList = new List<ApplicationTypeSelection>();
            PlaceInformationViewList = new ObservableCollection<PlaceInformationView>();
            DateFrom = DateTime.Today.AddDays(-7);
            DateTill = DateTime.Today.AddDays(1);
        }

        public event EventHandler SearchParametersChanged;

        public ObservableCollection<PlaceInformationView> PlaceInformationViewList { get; private set; }

        public List<MeasurementTypeSelection> MeasurementTypeList { get; private set; }

        public List<ApplicationTypeSelection> ApplicationTypeList { get; private set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTill { get; set; }

        public string HeatNumber { get; set; }

        public bool ErrorsOnly { get; set; }

        /// <summary>True while the list shows a search result instead of the latest measurements.</summary>
        public bool IsSearchParametersApplied { get; set; }

        /// <summary>Set when the search is dropped: the next load goes back to the default filter.</summary>
        public bool ResetSearchParams { get; set; }

        /// <summary>The place selection before the search window changed it.</summary>
        public List<bool> InitialPlaceInformationSelectionList { get; set; }

        /// <summary>Reads the places (names may have changed) and the application names from the service.</summary>
        public void RefreshStationNames()
        {
            List<Places> selected = PlaceInformationViewList.Where(p => p.Selected).Select(p => p.PlaceInformation.Place).ToList();
            PlaceInformationViewList.Clear();
            foreach (Places place in new[] { Places.Place1, Places.Place2 })
            {
                PlaceInformation information = Utils.GetPlaceInformation(place);
                if (information != null)
                    PlaceInformationViewList.Add(new PlaceInformationView { PlaceInformation = information, Selected = selected.Count == 0 || selected.Contains(place) });
            }

            if (ApplicationTypeList.Count == 0)
                ApplicationTypeList.AddRange(Utils.GetApplicationDisplayNames().Select(n => new ApplicationTypeSelection { ApplicationType = n, IsChecked = true }));
        }

        public void RaiseSearchParametersChangedEvent()
        {
            if (ResetSearchParams)
            {
                ResetSearchParams = false;
                HeatNumber = null;
                ErrorsOnly = false;
                MeasurementTypeList.ForEach(t => t.IsSelected = true);
                ApplicationTypeList.ForEach(t => t.IsChecked = true);
                if (InitialPlaceInformationSelectionList != null)
                    for (int i = 0; i < PlaceInformationViewList.Count && i < InitialPlaceInformationSelectionList.Count; i++)
                        PlaceInformationViewList[i].Selected = InitialPlaceInformationSelectionList[i];
            }
            SearchParametersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
