/*
 * Edits how a communication receives telegram input: the input type, the register byte order and,
 * when present, the lance input settings. The constructor records the original byte order, starts
 * an edit on the lance settings, sets the initial input type and builds the list of choices.
 * Change tracking is switched on last, so the initial assignment is not counted as a change. Each
 * input type assignment rebuilds the nested register telegram view model, and for Register its
 * byte-order changes go straight to the communication. ApplyUserReply then either commits the
 * input type or rolls back the byte order and the lance edit.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Extensions;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Linq;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    internal class ViewModelPageLevel2InputOptions : ViewModelBase
    {
        /// <summary>
        /// The communication being edited. Byte order is written to it as soon as it changes, while
        /// the input type is written only on acceptance.
        /// </summary>
        private readonly Communication _communication;

        private TelegramInputType _inputType;

        private bool _lanceInputPossible;
        /// <summary>
        /// Stays false during construction, so the InputType assignment made there does not set
        /// SomethingChanged.
        /// </summary>
        private bool _trackChanges;

        /// <summary>
        /// Byte order captured at construction and restored when the user declines.
        /// </summary>
        private readonly iM2.Level2.Utils.ByteOrder _originalByteOrder;

        private RelayCommand<object> _saveCommand;

        public Assets.Commands.RelayCommand<object> SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    // Execute does nothing. CanExecute needs no validation errors, valid lance
                    // settings if any exist, and either SomethingChanged or HasChanges.
                    this._saveCommand = new RelayCommand<object>(
                        o => { },
                        o => !this.HasValidationErrors && (this.ModelLanceInputSettings == null || this.ModelLanceInputSettings.IsValid()) && (this.SomethingChanged || this.HasChanges)
                    );
                }

                return this._saveCommand;
            }
        }

        public string BreadcrumbTitle { get; set; }
        public KeyValuePair<TelegramInputType, string>[] AvailableTelegramInputTypes { get; set; }

        public double[] MultiplierOptions
        {
            // Returns a new array on every get: nine values from 10000 down to 0.0001, each a
            // tenth of the one before.
            get =>  new double[] { 10000, 1000, 100, 10, 1, 0.1, 0.01, 0.001, 0.0001 };
        }

        public TelegramInputType InputType
        {
            get => this._inputType;
            set
            {
                this._inputType = value;
                this.OnPropertyChanged(() => this.InputType);
                // LanceInputPossible is derived from InputType, so it is notified together with
                // it.
                this.OnPropertyChanged(() => this.LanceInputPossible);
                // Runs on every assignment, including one with an unchanged value, and replaces
                // the nested view model each time.
                this.InitializeDisplayRegisterTelegram();
                if (this._trackChanges)
                {
                    this.SomethingChanged = true;
                }
            }
        }

        /// <summary>
        /// Set to true only by InputType assignments after construction, and never reset to false
        /// in this class.
        /// </summary>
        public bool SomethingChanged { get; set; }

        public bool LanceInputPossible
        {
            get => this.InputType == TelegramInputType.Register;
        }

        private ViewModelRegisterTelegram _viewModelRegisterTelegram;

        public ViewModelRegisterTelegram ViewModelRegisterTelegram
        {
            get => this._viewModelRegisterTelegram;
            set
            {
                this._viewModelRegisterTelegram = value;
                this.OnPropertyChanged(() => this.ViewModelRegisterTelegram);
            }
        }


        public LanceInputSettings ModelLanceInputSettings { get; set; }

        /// <summary>
        /// Register appears among the available input types only when this is true.
        /// </summary>
        public bool SupportsRegisterInput { get; }

        public ViewModelPageLevel2InputOptions(Communication communication, bool supportsRegisterInput)
        {
            this.SupportsRegisterInput = supportsRegisterInput;

            this._communication = communication;
            this._originalByteOrder = communication.InputRegisterByteOrder;
            if (communication.LanceInputSettings != null)
            {
                this.ModelLanceInputSettings = communication.LanceInputSettings;
                // Started before InputType is set. EndEdit or CancelEdit in ApplyUserReply closes
                // this edit.
                this.ModelLanceInputSettings.BeginEdit();
            }
            // Must follow the ModelLanceInputSettings assignment, because the Register branch of
            // InitializeDisplayRegisterTelegram reads it.
            this.InputType = communication.InputType;

            List<KeyValuePair<TelegramInputType, string>> availableTelegramInputTypes = new List<KeyValuePair<TelegramInputType, string>>();
            availableTelegramInputTypes.Add(new KeyValuePair<TelegramInputType, string>(TelegramInputType.None, iM2.Localization.LocalizationManager.GetTranslatedText("None")));
            availableTelegramInputTypes.Add(new KeyValuePair<TelegramInputType, string>(TelegramInputType.AsciiTelegram, iM2.Localization.LocalizationManager.GetTranslatedText("AsciiTelegram")));
            if (this.SupportsRegisterInput)
            {
                availableTelegramInputTypes.Add(new KeyValuePair<TelegramInputType, string>(TelegramInputType.Register, iM2.Localization.LocalizationManager.GetTranslatedText("Register")));
            }
            this.AvailableTelegramInputTypes = availableTelegramInputTypes.ToArray();
            // From here on, input type changes count as user edits.
            this._trackChanges = true;

        }

        /// <summary>
        /// Accepts or decline changes done in the page and exports them to the settingseditor
        /// </summary>
        /// <param name="userReply">if changes should be aplied</param>
        public void ApplyUserReply(bool userReply)
        {
            if (userReply)
            {
                this.ModelLanceInputSettings?.EndEdit();
                // The static delegate runs only if something has assigned it.
                TelegramInputOptionsConfiguration.ReplaceRegisterTelegramResultBlocks?.Invoke();
                this._communication.InputType = this.InputType;
            }
            else
            {
                // Byte order is written to the communication as soon as it changes in the register
                // telegram view, so the value from construction is restored here.
                this._communication.InputRegisterByteOrder = this._originalByteOrder;
                // Null-conditional, because lance settings exist only if the communication had
                // them at construction.
                this.ModelLanceInputSettings?.CancelEdit();
            }
        }

        private void InitializeDisplayRegisterTelegram()
        {
            switch (this.InputType)
            {
                case TelegramInputType.None:
                    // With no input type, no telegram layout is shown.
                    this.ViewModelRegisterTelegram = null;
                    break;
                case TelegramInputType.AsciiTelegram:

                    // The fixed ASCII telegram layout has no byte order to choose, so that option
                    // is hidden.
                    this.ViewModelRegisterTelegram = new ViewModelRegisterTelegram(RegisterTelegramExtensions.CreateFixedTelegramInput(), true)
                    {
                        ShowByteOrder = false,
                    };
                    break;
                case TelegramInputType.Register:
                    
                    // Uses the byte order currently on the communication. The flag passed to
                    // CreateFixedRegisterInput is true exactly when lance input settings exist.
                    this.ViewModelRegisterTelegram = new ViewModelRegisterTelegram(
                        this.ModelLanceInputSettings == null ?
                        RegisterTelegramExtensions.CreateFixedRegisterInput(this._communication.InputRegisterByteOrder, false)
                        : RegisterTelegramExtensions.CreateFixedRegisterInput(this._communication.InputRegisterByteOrder, true),
                        // The input layout is fixed; only its byte order can be chosen.
                        true)
                    {
                        ShowByteOrder = true
                    };
                        // Each ByteOrder change is written to the communication at once, which is
                        // why declining restores _originalByteOrder.
                        this.ViewModelRegisterTelegram.PropertyChanged += (s, e) =>
                        {
                            if (e.PropertyName == nameof(ViewModelRegisterTelegram.ByteOrder))
                            {
                                this._communication.InputRegisterByteOrder = ViewModelRegisterTelegram.ByteOrder;
                            }
                    };

                    break;
                default:
                    // Any other enum value throws, also when it comes from the communication
                    // during construction.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
