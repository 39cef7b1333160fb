/*
 * Edits a milliamp-input communication taken from the owning settings overview and maps its
 * lance-input station onto two flags, one per place. The constructor reads UseForLanceInput and
 * LanceInputStation into the flags, then accepts changes. The save command writes the flags back
 * into the communication. Its enabled state combines change tracking on the model, the
 * communication, its detail settings and this view model with validation results and a UI
 * input-error flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCommunicationInputMiliAmpIn : ViewModelBase
    {
        private ModelCommunicationInputMiliAmpIn _model;
        /// <summary>
        /// Every communication place except the unknown value.
        /// </summary>
        List<TranslatedItem<CommunicationPlace>> _availableCommunicationPlace =
            LocalizationUtils.GetTranslatableEnum<CommunicationPlace>().Where(x => x.Key != CommunicationPlace.UnknownCommunicationPlace).ToList();

        #region Constructor
        public ViewModelCommunicationInputMiliAmpIn(object ownerModel)
        {
            OwnerModel = ownerModel;
            // The owner must be a ModelSettingsOverview; any other type makes this cast throw
            // InvalidCastException.
            ModelSettingsOverview modelSettingsOverview = (ModelSettingsOverview)OwnerModel;
            Model = new ModelCommunicationInputMiliAmpIn(modelSettingsOverview.SelectedCommunication, modelSettingsOverview.SettingsDetails);

            // Place A or AB turns on the first flag, and place B or AB the second; when
            // UseForLanceInput is false both stay off whatever the station is.
            if (Model.Communication.UseForLanceInput && (Model.Communication.LanceInputStation == CommunicationPlace.CommunicationPlaceA || Model.Communication.LanceInputStation == CommunicationPlace.CommunicationPlaceAB))
                UseForLanceInputPlace1 = true;
            else
                UseForLanceInputPlace1 = false;

            if (Model.Communication.UseForLanceInput && (Model.Communication.LanceInputStation == CommunicationPlace.CommunicationPlaceB || Model.Communication.LanceInputStation == CommunicationPlace.CommunicationPlaceAB))
                UseForLanceInputPlace2 = true;
            else
                UseForLanceInputPlace2 = false;

            //we listen for changes on the model in order to decide if the "Save" button is enabled or not.
            //you must mark the changes as accepted if there are loaded from db,or the "Save" button will be enebled from the start.
            AcceptChanges();
            
        }
        #endregion

        /// <summary>
        /// While true, Save stays disabled; setting it raises no change notification.
        /// </summary>
        public bool UserInterfaceInputError { get; set; }

        public String BreadCrumbHeader
        {
            get
            {
                return this.Model.Communication.Name + " " + LocalizationManager.GetTranslatedText("communication");
            }
        }
        public ModelCommunicationInputMiliAmpIn Model
        {
            get { return _model; }
            set
            {
                // Notifies on every assignment without comparing to the old model.
                _model = value;
                OnPropertyChanged(() => Model);
            }
        }


        bool _useForLanceInputPlace1;

        /// <summary>
        /// Both flag setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        public bool UseForLanceInputPlace1
        {
            get { return _useForLanceInputPlace1; }
            set { _useForLanceInputPlace1 = value; OnPropertyChanged(() => UseForLanceInputPlace1); }
        }

        bool _useForLanceInputPlace2;

        public bool UseForLanceInputPlace2
        {
            get { return _useForLanceInputPlace2; }
            set { _useForLanceInputPlace2 = value; OnPropertyChanged(() => UseForLanceInputPlace2); }
        }

        public List<TranslatedItem<CommunicationPlace>> AvailableCommunicationPlace
        {
            get { return _availableCommunicationPlace; }
            set
            {
                if (_availableCommunicationPlace != value)
                {
                    this._availableCommunicationPlace = value;
                    OnPropertyChanged(() => AvailableCommunicationPlace);
                }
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
                    // Reverses the constructor mapping: both flags give AB, only the first gives
                    // A, only the second gives B. For example, first checked and second cleared
                    // sets UseForLanceInput true and the station to A.
                    if ((UseForLanceInputPlace1 == true) || (UseForLanceInputPlace2 == true))
                    {
                        Model.Communication.UseForLanceInput = true;
                        if ((UseForLanceInputPlace1 == true) && (UseForLanceInputPlace2 == true))
                            Model.Communication.LanceInputStation = MultilabGlobal.Service.General.Place.CommunicationPlace.CommunicationPlaceAB;
                        else if (UseForLanceInputPlace1 == true) 
                            Model.Communication.LanceInputStation = MultilabGlobal.Service.General.Place.CommunicationPlace.CommunicationPlaceA;
                        else if (UseForLanceInputPlace2 == true) 
                            Model.Communication.LanceInputStation = MultilabGlobal.Service.General.Place.CommunicationPlace.CommunicationPlaceB;

                    }
                    else
                    {
                         // With neither flag set, only UseForLanceInput is cleared;
                         // LanceInputStation keeps its previous value.
                         Model.Communication.UseForLanceInput = false;
                    }
                },
                (o) =>
                {
                    // Unprefixed HasChanges belongs to this view model, the same state the
                    // constructor's AcceptChanges call marks as accepted.
                    return (Model.HasChanges || Model.Communication.HasChanges || Model.Communication.DetailSettings.HasChanges ||
                        HasChanges) &&              //detect changes from UI
                        (Model.Communication.IsValid() && Model.Communication.DetailSettings.IsValid() && !UserInterfaceInputError); //Error check from validation Rules
                });

                return _saveCommand;
            }
        }
        #endregion
    }
}
