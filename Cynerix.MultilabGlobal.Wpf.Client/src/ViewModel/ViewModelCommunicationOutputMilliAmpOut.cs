/*
 * Lets the user edit a milliamp output communication. The constructor casts the owner to the
 * settings overview and wraps its selected communication in a new model. It then loads the
 * display-name list and a two-entry place-name map, which the view binds to. The save command's
 * can-execute check combines the change flags, threshold completeness, validity of the
 * communication, its detail settings and every mapping, and a UI input-error flag. Display names
 * and places are filled only from the constructor, so they are a snapshot taken when the instance
 * is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCommunicationOutputMilliAmpOut : ViewModelBase
    {
        private ModelCommunicationOutputMilliAmpOut _model;
        private List<string> _displayNames;

        /// <summary>
        /// Read by the save can-execute check. While it is true, saving stays disabled no matter
        /// what the other conditions say. This class never sets it itself.
        /// </summary>
        public Boolean UserInterfaceInputError { set; get; }

        /// <summary>
        /// Joins the communication name and the translated text with one space. For example, a
        /// communication named "Out A" gives "Out A " followed by the translation of
        /// "communication".
        /// </summary>
        public String BreadCrumbHeader { get { return string.Format("{0} {1}", Model.Communication.Name, LocalizationManager.GetTranslatedText("communication")); } }

        public ModelCommunicationOutputMilliAmpOut Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged(() => Model);
            }
        }

        public ViewModelCommunicationOutputMilliAmpOut(object ownerModel)
        {
            OwnerModel = ownerModel;
            // Throws InvalidCastException unless ownerModel is a ModelSettingsOverview.
            ModelSettingsOverview ownerModelSettingsOverview = (ModelSettingsOverview)OwnerModel;
            Model = new ModelCommunicationOutputMilliAmpOut(ownerModelSettingsOverview.SelectedCommunication);
            // Must follow the OwnerModel assignment, because it casts OwnerModel again to reach
            // the settings details.
            PopulateDisplayNames();
        }

        private void PopulateDisplayNames()
        {
            DisplayNames = DisplayNames = Utils.GetAvailableDisplayNames(((ModelSettingsOverview)OwnerModel).SettingsDetails);
            // Always exactly two entries, Place1 and Place2. The names come from the set being
            // edited through CurrentEditedSetViewModel, not from OwnerModel.
            Places = new Dictionary<Places, string>
            {
                { Cynerix.MultilabGlobal.Service.General.Place.Places.Place1, CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Cynerix.MultilabGlobal.Service.General.Place.Places.Place1].Name},
                { Cynerix.MultilabGlobal.Service.General.Place.Places.Place2, CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Cynerix.MultilabGlobal.Service.General.Place.Places.Place2].Name }
            };
        }

        public List<String> DisplayNames
        {
            get { return _displayNames; }
            set
            {
                _displayNames = value;
                OnPropertyChanged(() => DisplayNames);
            }
        }

        Dictionary<Places, string> _places;
        public Dictionary<Places, string> Places
        {
            get { return _places; }
            set
            {
                _places = value;
                OnPropertyChanged(() => Places);
            }
        }

        ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Enabled only when something changed and every mapping with a display name
                    // has both thresholds. The communication, its detail settings and each mapping
                    // must also be valid, with no UI input error. Example: a mapping named "Flow"
                    // with MinThreshold 4 and no MaxThreshold disables saving, while an unnamed
                    // mapping without thresholds passes this part. The as-cast needs
                    // DetailSettings to be a MilliAmpOutSetting, otherwise Mappings is read on
                    // null.
                    _saveCommand = new RelayCommand<object>(
                        o =>
                        {
                        },
                        o =>
                            (Model.HasChanges || Model.Communication.HasChanges || Model.Communication.DetailSettings.HasChanges) &&
                            !(Model.Communication.DetailSettings as MilliAmpOutSetting).Mappings.Where(s => !string.IsNullOrEmpty(s.DisplayName) && (!s.MinThreshold.HasValue || !s.MaxThreshold.HasValue)).Any() &&
                            (Model.Communication.IsValid() && Model.Communication.DetailSettings.IsValid() && (!(Model.Communication.DetailSettings as MilliAmpOutSetting).Mappings.Where(s => !s.IsValid()).Any()))
                            && !UserInterfaceInputError
                            );
                }
                return _saveCommand;
            }
        }
    }
}
