/*
 * Lets the user edit a Modbus RTU output communication. It covers two telegram lists, the normal
 * one and the single-telegram one, and which one applies is chosen by the UseSingleTelegram flag.
 * The constructor builds the model from the owning settings overview, including its station mode.
 * It then publishes both telegram lists and the available telegrams into App.Current.Properties,
 * so other UI code can reach them by key. The delete commands read the row being edited from the
 * same shared property bag. They remove that row only when it is fully defined; otherwise they
 * cancel the grid's pending edit. The Modbus TCP and Profinet view models write the same keys, so
 * the view model constructed last owns those entries.
 */
using System;
using System.Collections.Generic;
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
using System.Windows.Controls;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCommunicationOutputModbusRtu : ViewModelCommunicationBase
    {
        public String BreadCrumbHeader
        {
            get
            {
                // Name and translated text are joined with one space. This throws if Model or its
                // SelectedCommunication is null.
                return string.Format("{0} {1}", Model.SelectedCommunication.Name, LocalizationManager.GetTranslatedText("communication"));
            }
        }

        ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Enabled when the model, the detail settings or the communication has changes
                    // and there are no validation errors. The list that matches UseSingleTelegram
                    // must also be non-empty. Example: UseSingleTelegram true, 3 normal telegrams
                    // and 0 single telegrams leaves saving disabled; setting it to false enables
                    // it. The direct casts throw InvalidCastException if DetailSettings is not a
                    // ModbusRtuSetting.
                    _saveCommand = new RelayCommand<object>(
                        o =>
                        {
                        },
                        o =>
                            (Model.HasChanges || Model.SelectedCommunication.DetailSettings.HasChanges || Model.SelectedCommunication.HasChanges) &&
                            !HasValidationErrors &&
                            ((((ModbusRtuSetting)Model.SelectedCommunication.DetailSettings).TelegramSettings.Count > 0 && !((ModbusRtuSetting)Model.SelectedCommunication.DetailSettings).UseSingleTelegram)
                             || (((ModbusRtuSetting)Model.SelectedCommunication.DetailSettings).UseSingleTelegram && ((ModbusRtuSetting)Model.SelectedCommunication.DetailSettings).SingleTelegramSettings.Count > 0))
                            );
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// A plain auto-property, so replacing the model raises no change notification for
        /// bindings.
        /// </summary>
        public ModelCommunicationOutputModbusRtu Model { get; set; }

        protected override void InitializeViewModel()
        {
        }

        public ViewModelCommunicationOutputModbusRtu(object ownerModel, List<Telegram> telegrams)
        {
            this.OwnerModel = ownerModel;
            // Throws InvalidCastException unless ownerModel is a ModelSettingsOverview.
            ModelSettingsOverview ownerModelSettingsOverview = (ModelSettingsOverview)this.OwnerModel;
            this.Model = new ModelCommunicationOutputModbusRtu(ownerModelSettingsOverview.SelectedCommunication, telegrams, ownerModelSettingsOverview.SettingsDetails.BasicInstrumentSetup.StationMode);

            // These entries hold references to the model's own lists rather than copies. Anything
            // that reads them through App.Current.Properties therefore works on the same
            // collections this view model edits.
            App.Current.Properties["CurrentTelegramSettings"] = Model.CommunicationSettings.TelegramSettings;
            App.Current.Properties["CurrentSingleTelegramSettings"] = Model.CommunicationSettings.SingleTelegramSettings;
            App.Current.Properties["AvailableTelegrams"] = Model.Telegrams;
        }

        #region TestApplicationTelegramCommand
        ICommand _TestApplicationTelegramCommand;

        public ICommand TestApplicationTelegramCommand
        {
            get
            {
                if (_TestApplicationTelegramCommand == null)
                {
                    _TestApplicationTelegramCommand = new RelayCommand<object>(
                        o =>
                        {
                            TestApplicationTelegramCommandLogic(o);
                        },
                        o => true
                        );
                }
                return _TestApplicationTelegramCommand;
            }
        }
        private void TestApplicationTelegramCommandLogic(object o)
        {
        }
        #endregion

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
        /// Expects o to be the DataGrid hosting the rows. The row to delete is not taken from o,
        /// but from the shared "CurrentEditedApplicationTelegram" entry.
        /// </summary>
        private void DeleteApplicationTelegramCommandLogic(object o)
        {
            ApplicationTelegram applicationTelegram = App.Current.Properties["CurrentEditedApplicationTelegram"] as ApplicationTelegram;
            DataGrid dataGrid = o as DataGrid;

            // A row counts as complete only with a telegram id, a known place and a known
            // application type. Only then is it removed from the normal list. Any other case,
            // including a missing or non-ApplicationTelegram entry, cancels the grid's current
            // edit instead, so a half-filled new row is discarded rather than deleted.
            if((applicationTelegram != null) && (applicationTelegram.TelegramId.HasValue) && (applicationTelegram.Place != CommunicationPlace.UnknownCommunicationPlace) && (applicationTelegram.ApplicationType != TelegramApplicationType.UnknownApplicationType))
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
        /// Same rules as the normal delete, but it removes from the single-telegram list. Both
        /// commands read the same shared entry, so the command invoked decides the target list.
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
