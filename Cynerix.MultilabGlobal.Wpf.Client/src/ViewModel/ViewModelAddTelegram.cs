/*
 * View model for naming a new telegram before it is composed. It keeps the existing telegrams and
 * the settings in a ModelAddTelegram. When given an original telegram, it copies that telegram's
 * name and telegram string into the telegram being added. The commit command is enabled only for a
 * unique name of valid length. When run, it raises Closed with true and then opens the telegram
 * composer as a modal window owned by the main window. Close and cancel raise Closed with false.
 */
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// <see cref="!:MultilabGlobal.Wpf.Client.View.Windows.WindowTelegramSimpleComposer" />
    /// </summary>
    public class ViewModelAddTelegram : ViewModelBase
    {
        private const int _MINLENGTH = 0;
        /// <summary>
        /// Upper bound on the untrimmed name length, also exposed through MaxLenght for binding.
        /// </summary>
        private const int _MAXLENGTH = 30;

        #region Fields

        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _commitCommand;
        private String _validationMessage;
        private Telegram _originalTelegram;
        #endregion Fields

        #region Properties
        public String ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                if (_validationMessage != value)
                {
                    _validationMessage = value;
                    OnPropertyChanged(() => ValidationMessage);
                }
            }
        }

        public int MaxLenght { get { return _MAXLENGTH; } }

        public ViewModelAddTelegram(ObservableCollection<Telegram> telegrams, SettingsDetails details, Telegram originalTelegram)
        {
            this.Model = new ModelAddTelegram();
            this.Model.Telegrams = telegrams;
            this.Model.SettingsDetails = details;
            _originalTelegram = originalTelegram;
            if (_originalTelegram != null)
            {
                this.Model.TelegramToAdd.Name = _originalTelegram.Name;
                this.Model.TelegramToAdd.TelegramString = _originalTelegram.TelegramString;
                // A copied non-empty telegram string marks the new telegram as changed from the
                // start.
                if (!String.IsNullOrEmpty(this.Model.TelegramToAdd.TelegramString))
                    this.Model.TelegramToAdd.HasChanges = true;
            }
        }
        public ModelAddTelegram Model { get; set; }

        #endregion Properties

        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                // Each command is built on first access and cached, so every binding shares one
                // instance.
                if (_closeCommand == null)
                    _closeCommand = new Assets.Commands.RelayCommand<object>((o) => { this.OnClosed(o, false); }, (o) => { return true; });
                return _closeCommand;
            }
        }

        public ICommand CommitCommand
        {
            get
            {
                if (_commitCommand == null)
                    _commitCommand = new Assets.Commands.RelayCommand<object>((o) =>
                        {
                            // Closed listeners run before the composer opens; ShowDialog then
                            // blocks until the composer is closed.
                            this.OnClosed(o, true);
                            Cynerix.MultilabGlobal.Wpf.Client.View.Windows.WindowTelegramComposer telegramComposer = new WindowTelegramComposer(this.Model.TelegramToAdd, this.Model.SettingsDetails, false);
                            telegramComposer.Owner = App.Current.MainWindow;
                            telegramComposer.ShowDialog();
                        },
                        (o) =>
                        {
                            // Runs on every requery and, as a side effect, sets ValidationMessage.
                            bool result = false;
                            // Names compare ignoring case and surrounding spaces, so " abc"
                            // matches "ABC"; nameIsUnique is true when nothing matches.
                            bool nameIsUnique = false;
                            bool lengthIsValid = false;
                            //Check to see if the name does already exist
                            nameIsUnique = this.Model.Telegrams.Where<MultilabGlobal.Service.General.DataEntities.Telegram>(w => w.Name.ToUpper().Trim() == this.Model.TelegramToAdd.Name.ToUpper().Trim()).Count() == 0;
                            // The trimmed length must exceed zero, but the cap applies to the
                            // untrimmed length. For example, "  ab  " passes, while 29 letters
                            // followed by two spaces (31 characters) fails.
                            lengthIsValid = this.Model.TelegramToAdd.Name.Trim().Length > 0 && this.Model.TelegramToAdd.Name.Length <= _MAXLENGTH;
                            result = nameIsUnique && lengthIsValid ;
                            // Only a duplicate name produces a message; a name that fails just the
                            // length check disables the command with an empty message.
                            if (!nameIsUnique)
                                this.ValidationMessage = LocalizationManager.GetTranslatedText("TelegramDefinitionAlreadyExists");
                            else this.ValidationMessage = string.Empty;
                            return result;
                        });
                return _commitCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new Assets.Commands.RelayCommand<object>((o) => { this.OnClosed(o, false); }, (o) => { return true; });
                return _cancelCommand;
            }
        }
        #endregion Commands

        #region Private Helper Methods
        private void OnClosed(object o, bool dialogResult)
        {
            // With no listener attached the result is dropped, and the command parameter is not
            // passed on.
            if (Closed != null)
                Closed(dialogResult);
        }
        #endregion Private Helper Methods

    }
}
