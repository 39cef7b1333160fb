/*
 * Edits a communication through a ModelCommunicationOutputBcd built from the owning settings
 * overview's selected communication. It prepares two lookup sources for the view: a list of
 * display names led by an empty entry, and a dictionary of names for Place1 and Place2. The save
 * command is enabled only by change tracking and validation, and it stays disabled while
 * UserInterfaceInputError is true.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCommunicationOutputBcd : ViewModelBase
    {
        private ModelCommunicationOutputBcd _model;
        List<String> _displayNames;

            private Dictionary<Places, string> _places;

        #region Constructor
        public ViewModelCommunicationOutputBcd(object ownerModel)
        {
            OwnerModel = ownerModel;
            // The owner must be a ModelSettingsOverview, or this cast throws.
            ModelSettingsOverview modelSettingsOverview = (ModelSettingsOverview)OwnerModel;
            Model = new ModelCommunicationOutputBcd(modelSettingsOverview.SelectedCommunication);

            // Runs after OwnerModel and Model are set, since it reads the owner's settings
            // details.
            PopulateDisplayNames();
        }

        private void PopulateDisplayNames()
        {
            DisplayNames = MultilabGlobal.Service.General.Utils.Utils.GetAvailableDisplayNames(((ModelSettingsOverview)OwnerModel).SettingsDetails);

            // Inserted into the same list after the DisplayNames setter has already notified, so
            // index 0 is blank; for example, names A and B become an empty entry, A, B.
            DisplayNames.Insert(0, string.Empty);
            // Place names come from CurrentEditedSetViewModel's settings, not from the owner
            // passed to the constructor, and only Place1 and Place2 are listed.
            Places = new Dictionary<Places, string>
                     { 
                         { MultilabGlobal.Service.General.Place.Places.Place1, CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[MultilabGlobal.Service.General.Place.Places.Place1].Name }, 
                         { MultilabGlobal.Service.General.Place.Places.Place2, CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[MultilabGlobal.Service.General.Place.Places.Place2].Name }
                     };
        }

        #endregion

        public bool UserInterfaceInputError { get; set; }

                public String BreadCrumbHeader
        {
            get
            {
                return string.Format("{0} {1}", Model.Communication.Name, LocalizationManager.GetTranslatedText("communication"));
            }
        }
        public ModelCommunicationOutputBcd Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged(() => Model);
            }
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
                        public Dictionary<Places, string> Places
            {
                get { return _places; }
                set
                {
                    _places = value;
                    OnPropertyChanged(() => Places);
                }
            }
        private ICommand _saveCommand;

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                _saveCommand = _saveCommand ?? new RelayCommand<Object>((o) =>
                {
                },
                (o) =>
                {
                    // Enabled on any change in the model, the communication or its detail
                    // settings, provided both IsValid checks pass and no UI input error is
                    // flagged.
                    return (Model.HasChanges || Model.Communication.HasChanges || Model.Communication.DetailSettings.HasChanges) &&
                        (Model.Communication.IsValid() && Model.Communication.DetailSettings.IsValid() && !UserInterfaceInputError);
                });

                return _saveCommand;
            }
        }
        #endregion
    }
}
