using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The serial output of the edited set (the communication selected in the settings overview),
    /// with the telegrams it can send.
    /// </summary>
    public class ViewModelCommunicationOutputSerial : ViewModelCommunicationBase
    {
        public ViewModelCommunicationOutputSerial(object ownerModel, List<Telegram> telegrams)
        {
            OwnerModel = ownerModel;
            var ownerModelSettingsOverview = (ModelSettingsOverview)ownerModel;
            Model = new ModelCommunicationOutputSerial(ownerModelSettingsOverview.SelectedCommunication, telegrams,
                                                       ownerModelSettingsOverview.SettingsDetails.BasicInstrumentSetup.StationMode);
            App.Current.Properties["CurrentTelegramSettings"] = Model.CommunicationSettings.TelegramSettings;
            App.Current.Properties["CurrentSingleTelegramSettings"] = Model.CommunicationSettings.SingleTelegramSettings;
            App.Current.Properties["AvailableTelegrams"] = Model.Telegrams;
        }

        public ModelCommunicationOutputSerial Model { get; set; }

        /// <summary>Set by the page while one of its inputs fails its validation rule.</summary>
        public bool UserInterfaceInputError { get; set; }

        public string BreadCrumbHeader
        {
            get { return string.Format("{0} {1}", Model.SelectedCommunication.Name, LocalizationManager.GetTranslatedText("communication")); }
        }

        protected override void InitializeViewModel()
        {
        }
    }
}
