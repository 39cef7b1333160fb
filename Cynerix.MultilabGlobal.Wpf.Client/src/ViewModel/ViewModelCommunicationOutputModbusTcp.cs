/*
 * Lets the user edit a Modbus TCP output communication. This covers the telegram lists and also a
 * register-based layout through a child ViewModelRegisterTelegram. The main constructor builds the
 * model from the owning settings overview and publishes both telegram lists and the available
 * telegrams into App.Current.Properties. It then creates the register view model from the
 * communication's register, falling back to the set's standard register. The save check accepts
 * either a register-based communication or a non-empty telegram list that matches
 * UseSingleTelegram. Delete commands act on the row held in the shared
 * "CurrentEditedApplicationTelegram" entry.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Enums;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    class ViewModelCommunicationOutputModbusTcp : ViewModelCommunicationBase
    {
        /// <summary>
        /// Set only by the parameterized constructor. Its change flag takes part in the save check,
        /// and it is null after the parameterless constructor.
        /// </summary>
        public ViewModelRegisterTelegram ViewModelRegisterTelegram
        {
            get;
            private set;
        }

        #region Norm Properties

        public String BreadCrumbHeader
        {
            get
            {
                // Name and translated text are joined with one space, for example "Tcp 1 "
                // followed by the translated text.
                return string.Format("{0} {1}", Model.SelectedCommunication.Name, LocalizationManager.GetTranslatedText("communication"));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Save Command for CommunicationOutputModbusTcp
        /// </summary>
        ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Enabled when the model, the register telegram, the detail settings or the
                    // communication has changes, and the content is usable. Usable means the
                    // communication uses registers, or the list selected by UseSingleTelegram is
                    // non-empty. Example: UsesRegisters false, UseSingleTelegram false and 0
                    // normal telegrams disables saving. Because of short-circuiting, the casts to
                    // ModbusTcpSetting run only when UsesRegisters is false. Unlike the RTU
                    // screen, this check does not look at validation errors.
                    _saveCommand = new RelayCommand<object>(
                        o =>
                        {
                        },
                        o =>
                            (Model.HasChanges || ViewModelRegisterTelegram.RegisterTelegramHasChanges || Model.SelectedCommunication.DetailSettings.HasChanges || Model.SelectedCommunication.HasChanges) &&
                            (
                                Model.SelectedCommunication.UsesRegisters() ||
                                ((((ModbusTcpSetting)Model.SelectedCommunication.DetailSettings).TelegramSettings.Count > 0 && !((ModbusTcpSetting)Model.SelectedCommunication.DetailSettings).UseSingleTelegram)
                                  || (((ModbusTcpSetting)Model.SelectedCommunication.DetailSettings).UseSingleTelegram && ((ModbusTcpSetting)Model.SelectedCommunication.DetailSettings).SingleTelegramSettings.Count > 0)))
                            );
                }
                return _saveCommand;
            }
        }

        #endregion

        /// <summary>
        /// Returns the ModelCommunicatonOutputModbusTcp associated with this viewmodel.
        /// </summary>
         ModelCommunicatonOutputModbusTcp _model;
        /// <summary>
        /// No change notification on set; bindings only see the value present when they first read
        /// it.
        /// </summary>
        public ModelCommunicatonOutputModbusTcp Model
        {
            get { return this._model; }
            set
            { this._model = value; }
        }

        /// <summary>
        /// Leaves Model and ViewModelRegisterTelegram null, so BreadCrumbHeader and the save check
        /// cannot be evaluated until both are assigned.
        /// </summary>
        public ViewModelCommunicationOutputModbusTcp()
        {
        }

        public ViewModelCommunicationOutputModbusTcp(object ownerModel, List<Telegram> telegrams)
        {
            this.OwnerModel = ownerModel;
            // Throws InvalidCastException unless ownerModel is a ModelSettingsOverview.
            ModelSettingsOverview ownerModelSettingsOverview = (ModelSettingsOverview)this.OwnerModel;
            this.Model = new ModelCommunicatonOutputModbusTcp(ownerModelSettingsOverview.SelectedCommunication, telegrams, ownerModelSettingsOverview.SettingsDetails.BasicInstrumentSetup.StationMode);

            // These keys are shared with the other communication view models, so this constructor
            // replaces whatever entries an earlier one stored.
            App.Current.Properties["CurrentTelegramSettings"] = Model.CommunicationSettings.TelegramSettings;
            App.Current.Properties["CurrentSingleTelegramSettings"] = Model.CommunicationSettings.SingleTelegramSettings;
            App.Current.Properties["AvailableTelegrams"] = Model.Telegrams;

            // The lookup runs even when the communication already has a register. It throws
            // InvalidOperationException unless the edited set holds exactly one register with this
            // name.
            Register standardRegister = Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Registers.Single(s => s.Name == "Standard_128_2Places");
            // The communication's own register wins, and the standard one is used only when
            // Register is null. Byte order and result data type are shown for this protocol.
            ViewModelRegisterTelegram = new ViewModelRegisterTelegram(ownerModelSettingsOverview.SelectedCommunication.Register ?? standardRegister) { ShowByteOrder = true, ShowResultDataType = true };
        }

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
        /// Expects o to be the DataGrid; the target row comes from the shared
        /// "CurrentEditedApplicationTelegram" entry, not from o.
        /// </summary>
        private void DeleteApplicationTelegramCommandLogic(object o)
        {
            ApplicationTelegram applicationTelegram = App.Current.Properties["CurrentEditedApplicationTelegram"] as ApplicationTelegram;
            DataGrid dataGrid = o as DataGrid;

            // Removes the row only if it has a telegram id, a known place and a known application
            // type. Otherwise, including a missing entry, it cancels the grid's pending edit so an
            // incomplete row is dropped.
            if ((applicationTelegram != null) && (applicationTelegram.TelegramId.HasValue) && (applicationTelegram.Place != CommunicationPlace.UnknownCommunicationPlace) && (applicationTelegram.ApplicationType != TelegramApplicationType.UnknownApplicationType))
                Model.CommunicationSettings.TelegramSettings.Remove(applicationTelegram);
            else
                DataGrid.CancelEditCommand.Execute(null, dataGrid);
        }
        #endregion

        #region DeleteSingleApplicationTelegramCommand
        ICommand _DeleteSingleApplicationTelegramCommand;

        /// <summary>
        /// Delete SingleApplicationTelegram
        /// </summary>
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
        /// Mirrors the normal delete against the single-telegram list. Both read the same shared
        /// entry, so the invoked command picks the list.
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
