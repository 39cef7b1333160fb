/*
 * Lets the user edit a Profinet output communication, with the same structure as the Modbus TCP
 * screen. The main constructor builds the model from the owning settings overview and its station
 * mode. It stores the telegram lists and available telegrams in App.Current.Properties under keys
 * the other communication view models also use. It then creates a register telegram view model
 * from the communication's register or the standard register of the edited set. Saving needs a
 * change somewhere, including in the register telegram, plus either register use or a non-empty
 * telegram list for the current UseSingleTelegram mode. The delete commands remove the shared
 * edited row only when it is complete, and otherwise cancel the grid edit.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Enums;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;
using System.Windows.Controls;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCommunicationOutputProfinet : ViewModelCommunicationBase
    {
        #region Norm Properties

        /// <summary>
        /// Returns a String value that represents the text to display in the breadcrumb header.
        /// </summary>
        public String BreadCrumbHeader
        {
            // Example: a communication named "PN 2" gives "PN 2 " followed by the translated text;
            // this throws if Model or SelectedCommunication is null.
            get
            {
                return string.Format("{0} {1}", Model.SelectedCommunication.Name, LocalizationManager.GetTranslatedText("communication"));
            }
        }

        #endregion

        /// <summary>
        /// Returns or sets the ViewModelRegisterTelegram associated with this viewmodel.
        /// </summary>
        public ViewModelRegisterTelegram ViewModelRegisterTelegram { get; set; }

        #region SaveCommand

        ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Enabled when the model, the register telegram, the detail settings or the
                    // communication has changes and the content is usable. Usable means the
                    // communication uses registers, or the list chosen by UseSingleTelegram holds
                    // at least one entry. Example: UsesRegisters false, UseSingleTelegram true, 2
                    // normal and 0 single telegrams keeps saving disabled. The ProfinetSetting
                    // casts run only when UsesRegisters is false, and throw if DetailSettings is
                    // another type. No validation-error check is made here.
                    _saveCommand = new RelayCommand<object>(
                        o =>
                        {
                        },
                        o =>
                            (Model.HasChanges || ViewModelRegisterTelegram.RegisterTelegramHasChanges || Model.SelectedCommunication.DetailSettings.HasChanges || Model.SelectedCommunication.HasChanges) &&
                            (
                                Model.SelectedCommunication.UsesRegisters() ||
                                ((((ProfinetSetting)Model.SelectedCommunication.DetailSettings).TelegramSettings.Count > 0 && !((ProfinetSetting)Model.SelectedCommunication.DetailSettings).UseSingleTelegram)
                                 || (((ProfinetSetting)Model.SelectedCommunication.DetailSettings).UseSingleTelegram && ((ProfinetSetting)Model.SelectedCommunication.DetailSettings).SingleTelegramSettings.Count > 0)))

                            );
                }
                return _saveCommand;
            }
        }
        #endregion

        /// <summary>
        /// Returns or sets the ModelCommunicationOutputProfinet associated with this viewmodel.
        /// </summary>
        public ModelCommunicationOutputProfinet Model { get; set; }

        /// <summary>
        /// Leaves Model and ViewModelRegisterTelegram null, so the header and the save check throw
        /// until both are set.
        /// </summary>
        public ViewModelCommunicationOutputProfinet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ViewModelCommunicationOutputProfinet class with the specified owner model.
        /// </summary>
        /// <param name="ownerModel">The owner model.</param>
        public ViewModelCommunicationOutputProfinet(object ownerModel, List<Telegram> telegrams)
        {
            this.OwnerModel = ownerModel;
            // Throws InvalidCastException unless ownerModel is a ModelSettingsOverview.
            ModelSettingsOverview ownerModelSettingsOverview = (ModelSettingsOverview)this.OwnerModel;
            this.Model = new ModelCommunicationOutputProfinet(ownerModelSettingsOverview.SelectedCommunication, telegrams, ownerModelSettingsOverview.SettingsDetails.BasicInstrumentSetup.StationMode);

            // References to the model's lists are stored, not copies. These keys are also written
            // by the Modbus view models, so the last one constructed wins.
            App.Current.Properties["CurrentTelegramSettings"] = Model.CommunicationSettings.TelegramSettings;
            App.Current.Properties["CurrentSingleTelegramSettings"] = Model.CommunicationSettings.SingleTelegramSettings;
            App.Current.Properties["AvailableTelegrams"] = Model.Telegrams;

            // This runs even if the communication has its own register. It needs exactly one
            // register named "Standard_128_2Places" in the edited set, or Single throws
            // InvalidOperationException.
            Register standardRegister = CurrentEditedSetViewModel.Model.SettingsDetails.Registers.Single(s => s.Name == "Standard_128_2Places");
            // The communication's register is preferred, and the standard register is only the
            // fallback for a null Register.
            ViewModelRegisterTelegram = new ViewModelRegisterTelegram(ownerModelSettingsOverview.SelectedCommunication.Register ?? standardRegister) { ShowByteOrder = true, ShowResultDataType = true };
        }

        /// <summary>
        /// Initializes the viewmodel.
        /// </summary>
        protected override void InitializeViewModel()
        {
        }

        #region DeleteApplicationTelegramCommand
        ICommand _DeleteApplicationTelegramCommand;

        public ICommand DeleteApplicationTelegramCommand
        {
            get
            {
                if (_DeleteApplicationTelegramCommand == null)
                {
                    _DeleteApplicationTelegramCommand = new RelayCommand<object>(
                        o =>
                        {
                            DeleteApplicationTelegramCommandLogic(o);
                        },
                        o => true
                        );
                }
                return _DeleteApplicationTelegramCommand;
            }
        }
        /// <summary>
        /// Expects o to be the DataGrid; the row itself comes from the shared
        /// "CurrentEditedApplicationTelegram" entry.
        /// </summary>
        private void DeleteApplicationTelegramCommandLogic(object o)
        {
            ApplicationTelegram applicationTelegram = App.Current.Properties["CurrentEditedApplicationTelegram"] as ApplicationTelegram;
            DataGrid dataGrid = o as DataGrid;

            // A row qualifies for removal only with a telegram id, a known place and a known
            // application type. Anything else, such as an unfinished new row or no entry at all,
            // cancels the grid's pending edit instead.
            if ((applicationTelegram != null) && (applicationTelegram.TelegramId.HasValue) && (applicationTelegram.Place != CommunicationPlace.UnknownCommunicationPlace) && (applicationTelegram.ApplicationType != TelegramApplicationType.UnknownApplicationType))
                Model.CommunicationSettings.TelegramSettings.Remove(applicationTelegram);
            else
                DataGrid.CancelEditCommand.Execute(null, dataGrid);
        }
        #endregion

        #region DeleteSingleApplicationTelegramCommand
        ICommand _DeleteSingleApplicationTelegramCommand;

        public ICommand DeleteSingleApplicationTelegramCommand
        {
            get
            {
                if (_DeleteSingleApplicationTelegramCommand == null)
                {
                    _DeleteSingleApplicationTelegramCommand = new RelayCommand<object>(
                        o =>
                        {
                            DeleteSingleApplicationTelegramCommandLogic(o);
                        },
                        o => true
                        );
                }
                return _DeleteSingleApplicationTelegramCommand;
            }
        }
        /// <summary>
        /// Same rules as the normal delete, applied to the single-telegram list. Both commands read
        /// the same shared entry, so the command invoked decides the list.
        /// </summary>
        private void DeleteSingleApplicationTelegramCommandLogic(object o)
        {
            ApplicationTelegram applicationTelegram = App.Current.Properties["CurrentEditedApplicationTelegram"] as ApplicationTelegram;
            DataGrid dataGrid = o as DataGrid;

            if ((applicationTelegram != null) && (applicationTelegram.TelegramId.HasValue) && (applicationTelegram.Place != CommunicationPlace.UnknownCommunicationPlace) && (applicationTelegram.ApplicationType != TelegramApplicationType.UnknownApplicationType))
                Model.CommunicationSettings.SingleTelegramSettings.Remove(applicationTelegram);
            else
                DataGrid.CancelEditCommand.Execute(null, dataGrid);
        }
        #endregion

    }
}
