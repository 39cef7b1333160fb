/*
 * Model that lists every measurement place with its information and holds the setting presets
 * shown in the client. Its InitializeModel, run from the base constructor, builds the place list,
 * loads the presets and marks the active ones, loads one information entry per place and
 * subscribes to each place's callback handler for config, pin and preset events. Every assignment
 * of SettingPresets recomputes the preset button and label through UpdatePresetsLayout. An
 * exception during initialization is logged and leaves the model only partly filled.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using ServiceModel = Cynerix.MultilabGlobal.Service.General.State;
using ServiceGeneral = Cynerix.MultilabGlobal.Service.General.Place;


namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelPlace : ModelBase
    {
        /// <summary>
        /// Field initializers run before the base constructor calls InitializeModel, so both lists
        /// already exist when it adds to them.
        /// </summary>
        private List<ServiceGeneral.Places> _places = new List<ServiceGeneral.Places>();
        private List<ServiceGeneral.PlaceInformation> _placesInformation = new List<ServiceGeneral.PlaceInformation>();

        public List<ServiceGeneral.Places> Places
        {
            get { return _places; }
            set
            {
                _places = value;
                OnPropertyChanged("Places");
            }
        }

        public List<ServiceGeneral.PlaceInformation> PlacesInformation
        {
            get { return _placesInformation; }
            set
            {
                _placesInformation = value;
                OnPropertyChanged("PlacesInformation");
            }
        }

        /// <summary>
        /// Fixed to Place1 regardless of which places exist.
        /// </summary>
        public ServiceGeneral.Places DefaultPlace
        {
            get { return ServiceGeneral.Places.Place1; }
        }

        public ModelSearch ModelSearch { get; set; }

        /// <summary>
        /// Null until InitializeModel assigns presets; UpdatePresetsLayout reads it directly.
        /// </summary>
        List<SettingPreset> _settingPresets;

        private string _buttonContent = string.Empty;
        public string ButtonContent
        {
            get { return _buttonContent; }
            set
            {
                if (_buttonContent != value)
                {
                    _buttonContent = value;
                    OnPropertyChanged("ButtonContent");
                }
            }
        }

        private string _labelContent = string.Empty;
        public string LabelContent
        {
            get { return _labelContent; }
            set
            {
                if (_labelContent != value)
                {
                    _labelContent = value;
                    OnPropertyChanged("LabelContent");
                }
            }
        }

        private Visibility _buttonVisibility = Visibility.Hidden;
        public Visibility ButtonVisibility
        {
            get { return _buttonVisibility; }
            set
            {
                if (_buttonVisibility != value)
                {
                    _buttonVisibility = value;
                    OnPropertyChanged("ButtonVisibility");
                }
            }
        }

        
        
        /// <summary>
        /// Each assignment raises the change notification and recomputes the button layout, even
        /// when the same list is assigned again.
        /// </summary>
        public List<SettingPreset> SettingPresets
        {
            get { return _settingPresets; }
            set
            {
                _settingPresets = value;
                OnPropertyChanged("SettingPresets");
                UpdatePresetsLayout();
            }
        }
        protected override void InitializeModel()
        {
            try
            {
                ModelSearch = new ModelSearch();

                Places = GetPlaces();
                SettingPresets = Utils.GetAllSettingPresets();

                int currentVersionId = Utils.GetCurrentVersionId();
                // Every preset whose VersionSetId equals the current version is marked active, so
                // more than one can be active.
                foreach (SettingPreset sp in SettingPresets)
                {
                    if(sp.VersionSetId == currentVersionId)
                    sp.IsActive = true;
                }

                // Self-assignment reruns the notification and layout after the IsActive flags
                // changed; the earlier assignment ran the layout before any preset was marked.
                SettingPresets = SettingPresets;

                foreach (ServiceGeneral.Places p in Places)
                {
                    // Entries are appended in the same order as Places; the list is not cleared
                    // first.
                    PlacesInformation.Add(Utils.GetPlaceInformation(p));

                    // The handler is fetched once per event subscription, three times for each
                    // place.
                    MeasurementCallbackHandlerFactory.Instance.GetHandler(p, true).PlaceConfigChangedEventHandler += ModelPlace_PlaceConfigChangedEventHandler;
                    MeasurementCallbackHandlerFactory.Instance.GetHandler(p, true).PinChangedReceivedEventHandler += ModelPlace_PinChangedEventHandler;
                    MeasurementCallbackHandlerFactory.Instance.GetHandler(p, true).SettingPresetReceivedEventHandler += ModelSettingPreset_SettingPresetReceivedEventHandler;
                }
            }
            catch (Exception ex)
            {
                // Logged instead of rethrown, so the constructor still completes after a failure.
                MlgLogger.Instance.WriteLogEntryAssync(ex, " InitializeModel() ", TraceEventType.Error, PriorityFilter.LargeDb);
            }
        }

        void ModelPlace_PinChangedEventHandler(MultilabGlobal.Service.General.Enums.LevelCodes levelCode, string pinHash)
        {
            // With no security manager available the received pin hash is dropped.
            SecurityManager x = SecurityInstance.Instance.SecurityManager;
            if (x != null)
            {
                x.UpdatePin(levelCode, pinHash);
            }
        }

        void ModelSettingPreset_SettingPresetReceivedEventHandler(List<SettingPreset> settingpreset)
        {
            // Same sequence as in InitializeModel: lay out, mark presets matching the current
            // version active, then assign again to refresh the layout.
            SettingPresets = settingpreset;
            int currentVersionId = Utils.GetCurrentVersionId();
            foreach (SettingPreset sp in SettingPresets)
            {
                if (sp.VersionSetId == currentVersionId)
                    sp.IsActive = true;
            }
            SettingPresets = SettingPresets;
        }

        private void ModelPlace_PlaceConfigChangedEventHandler(ServiceGeneral.PlaceInformation information)
        {
            // The existing entry is updated field by field rather than replaced, so references to
            // that object stay valid.
            ServiceGeneral.PlaceInformation info = PlacesInformation.Find(p => p.Place == information.Place);
            info.PlaceName = information.PlaceName;
            info.PlaceType = information.PlaceType;
            info.WirelessCode = information.WirelessCode;
        }

        /// <summary>
        /// Derives the preset button text, label and button visibility from the current preset
        /// list.
        /// </summary>
        private void UpdatePresetsLayout()
        {
            ButtonContent = null;
            LabelContent = null;
            ButtonVisibility = Visibility.Hidden;

            // If several presets are active, the label shows the name of the last one in the list.
            foreach (SettingPreset x in _settingPresets)
            {
                if (x.IsActive)
                    LabelContent = x.Name;
            }

            // The reset above always leaves the field null, so the button text is always
            // "Presets".
            if (_buttonContent == null)
                ButtonContent = "Presets";

            // Example: three presets with the second active give its name as the label and a
            // visible button, while two presets keep the button hidden.
            ButtonVisibility = _settingPresets.Count > 2 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Returns every Places value in enum order except Undefined, Simulation and All (the
        /// request for every place). These are the places that get a handler and an information
        /// entry.
        /// </summary>
        public static List<ServiceGeneral.Places> GetPlaces()
        {
            List<ServiceGeneral.Places> places = Enum.GetValues(typeof(ServiceGeneral.Places)).Cast<ServiceGeneral.Places>().ToList();
            places.RemoveAll(r => r == ServiceGeneral.Places.Undefined || r == ServiceGeneral.Places.Simulation || r == ServiceGeneral.Places.All);

            return places;
        }
    }
}
