/*
 * Wraps the selected communication of a settings overview in a digital-input model built from that
 * communication and the instrument's station mode, and exposes a breadcrumb title and a save
 * command.
 */
using System;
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
    public class ViewModelCommunicationDigitalIn : ViewModelBase
    {

        #region Constructor
        public ViewModelCommunicationDigitalIn(ModelSettingsOverview modelSettingsOverview)
        {
            Model = new ModelCommunicationOutputDigitalIn(modelSettingsOverview.SelectedCommunication,modelSettingsOverview.SettingsDetails.BasicInstrumentSetup.StationMode);
        }
        #endregion

        public String BreadCrumbHeader
        {
            get
            {
                // The communication's name, a space, then the translation of the key
                // communication.
                return Model.SelectedCommunication.Name + " " + LocalizationManager.GetTranslatedText("communication");
            }
        }
        public ModelCommunicationOutputDigitalIn Model { get; set; }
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
                    // Enabled when the model, the communication or its detail settings report
                    // changes and both the communication and its detail settings pass IsValid; an
                    // unchanged but valid setup therefore leaves Save disabled.
                    return (Model.HasChanges || Model.SelectedCommunication.DetailSettings.HasChanges ||
                        Model.SelectedCommunication.HasChanges) &&
                        (Model.SelectedCommunication.IsValid() && Model.SelectedCommunication.DetailSettings.IsValid());
                });

                return _saveCommand;
            }
        }
        #endregion
    }
}
