/*
 * Backs the telegram block property dialog. It wraps a ModelTelegramBlockProperty and shows each
 * char-valued format setting as a string through a StringToCharacterConverter. It also opens modal
 * editors for a single character or a date/time format string. The parameterized constructor fills
 * Model's TelegramBlock and SettingsDetails, so Model must exist before that body runs;
 * InitializeViewModel creates it when it is null. Ok, Cancel and Close all end in OnClosed, which
 * raises the base Closed event with true only for Ok. Ok can run only while HasValidationErrors is
 * false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Wpf.Client.Assets;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramBlockProperty : ViewModelBase
    {
        #region Variables

        private ICommand _closeCommand;
        private ICommand _okCommand;
        private ICommand _cancelCommand;
        private ICommand _editCharacterCommand;
        private ICommand _editDateTimeFormatStringCommand;
        /// <summary>
        /// Used by every Format... property in both directions. Convert turns the bound string into
        /// the char stored on the model, and ConvertBack turns the model's char into the string the
        /// view shows. Only the parameterized constructor assigns it.
        /// </summary>
        private IValueConverter _charConverter;
        /// <summary>
        /// Backing field for Model, which carries the telegram block and settings that all
        /// Format... properties read and write.
        /// </summary>
        private ModelTelegramBlockProperty _model;

        #endregion

        #region Properties

        /// <summary>
        /// Shows the model's char as a string for binding. The getter asks the converter for the
        /// string form. The setter converts the incoming string to a char and writes the model only
        /// when that char differs, so entering the same character again raises no notification.
        /// Every Format... property below repeats this pattern for its own model field.
        /// </summary>
        public string FormatAsciiPreCharacter
        {
            get
            {
                // ConvertBack is the char-to-string direction because the converter's forward
                // direction is string to char. The invariant culture is passed so the converter
                // gets the same culture whatever the user's locale.
                return (string) _charConverter.ConvertBack(Model.FormatAsciiPreCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                // The (char) cast unboxes the converter's result, so a result that is not a boxed
                // char throws InvalidCastException here.
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if(Model.FormatAsciiPreCharacter !=  newValue)
                {
                    Model.FormatAsciiPreCharacter = newValue;
                    // The notification names this string wrapper rather than the model field, so
                    // bindings on the string text refresh.
                    OnPropertyChanged(() => FormatAsciiPreCharacter);
                }
            }
        }

        public string FormatAsciiUnknownCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatAsciiUnknownCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatAsciiUnknownCharacter != newValue)
                {
                    Model.FormatAsciiUnknownCharacter = newValue;
                    OnPropertyChanged(() => FormatAsciiUnknownCharacter);
                }
            }
        }

        /// <summary>
        /// Same mapping for the ASCII error character; each setter writes only its own model field
        /// and notifies only its own property.
        /// </summary>
        public string FormatAsciiErrorCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatAsciiErrorCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatAsciiErrorCharacter != newValue)
                {
                    Model.FormatAsciiErrorCharacter = newValue;
                    OnPropertyChanged(() => FormatAsciiErrorCharacter);
                }
            }
        }

        /// <summary>
        /// This property and the five after it map the double-text post, pre, negative sign,
        /// unknown, positive sign and error characters with the same convert, compare and notify
        /// steps.
        /// </summary>
        public string FormatDoubleTextPostCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDoubleTextPostCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDoubleTextPostCharacter != newValue)
                {
                    Model.FormatDoubleTextPostCharacter = newValue;
                    OnPropertyChanged(() => FormatDoubleTextPostCharacter);
                }
            }
        }

        public string FormatDoubleTextPreCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDoubleTextPreCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDoubleTextPreCharacter !=  newValue)
                {
                    Model.FormatDoubleTextPreCharacter = newValue;
                    OnPropertyChanged(() => FormatDoubleTextPreCharacter);
                }
            }
        }

        public string FormatDoubleTextNegativeSignCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDoubleTextNegativeSignCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDoubleTextNegativeSignCharacter != newValue)
                {
                    Model.FormatDoubleTextNegativeSignCharacter = newValue;
                    OnPropertyChanged(() => FormatDoubleTextNegativeSignCharacter);
                }
            }
        }

        public string FormatDoubleTextUnknownCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDoubleTextUnknownCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDoubleTextUnknownCharacter != newValue)
                {
                    Model.FormatDoubleTextUnknownCharacter = newValue;
                    OnPropertyChanged(() => FormatDoubleTextUnknownCharacter);
                }
            }
        }

        public string FormatDoubleTextPositiveSignCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDoubleTextPositiveSignCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDoubleTextPositiveSignCharacter != newValue)
                {
                    Model.FormatDoubleTextPositiveSignCharacter = newValue;
                    OnPropertyChanged(() => FormatDoubleTextPositiveSignCharacter);
                }
            }
        }

        public string FormatDoubleTextErrorCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDoubleTextErrorCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDoubleTextErrorCharacter !=  newValue)
                {
                    Model.FormatDoubleTextErrorCharacter = newValue;
                    OnPropertyChanged(() => FormatDoubleTextErrorCharacter);
                }
            }
        }

        /// <summary>
        /// The only date/time character setting handled this way, with the same string/char round
        /// trip as the ASCII and double-text ones.
        /// </summary>
        public string FormatDateTimeUnknownCharacter
        {
            get
            {
                return (string) _charConverter.ConvertBack(Model.FormatDateTimeUnknownCharacter, typeof (string), null,
                                                   System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newValue =
                    (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (Model.FormatDateTimeUnknownCharacter != newValue)
                {
                    Model.FormatDateTimeUnknownCharacter = newValue;
                    OnPropertyChanged(() => FormatDateTimeUnknownCharacter);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates no converter and assigns no telegram data; any Model comes from
        /// InitializeViewModel.
        /// </summary>
        public ViewModelTelegramBlockProperty()
        {

        }

        /// <summary>
        /// The attribute excludes this constructor from CLS-compliance checking.
        /// </summary>
        [CLSCompliant(false)]
        public ViewModelTelegramBlockProperty(TelegramBlockBase telegramBlock, SettingsDetails settingsDetails)
        {
            // Created first because every Format... getter and setter calls it.
            _charConverter = new StringToCharacterConverter();
            
            // Model is dereferenced here, so it must already be non-null; InitializeViewModel
            // creates it when it is missing.
            Model.TelegramBlock = telegramBlock;
            Model.SettingsDetails = settingsDetails;
        }

        #endregion


        #region Public Methods + Functions

        /// <summary>
        /// True when SupportedFormats yields at least one item. Enumerable.Count walks the sequence
        /// unless it is a collection with a stored count, only to compare the result with zero.
        /// </summary>
        public bool FormatsSupported
        {
            get { return Model.SupportedFormats.Count() > 0; }

        }

        #endregion

        #region Initialize
        #endregion

        #region Events

        #endregion

        #region ViewModel Boilerplate Code

        /// <summary>
        /// Replacing the model raises PropertyChanged only for Model. The Format... string
        /// properties are not notified, so their bound text updates only when they are read again.
        /// </summary>
        public ModelTelegramBlockProperty Model
        {
            get { return _model; }
            set
            {
                if(_model == value)
                    return;
                _model = value;
                OnPropertyChanged(() => Model);
            }
        }

        #region Relay-Commands

        /// <summary>
        /// Each command is built on its first read and cached in its field, so every binding gets
        /// the same instance. The command parameter is expected to be the TextBox to edit;
        /// EditCharacter ignores anything else.
        /// </summary>
        public ICommand EditCharacterCommand
        {
            get { return _editCharacterCommand ?? (_editCharacterCommand = new RelayCommand<object>(o => EditCharacter(o), o => true)); }
        }

        public ICommand EditDateTimeFormatStringCommand
        {
            get { return _editDateTimeFormatStringCommand ?? (_editDateTimeFormatStringCommand = new RelayCommand<object>(o => EditDateTimeFormatString(o), o => true)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        /// <summary>
        /// The only guarded command here. It is disabled while HasValidationErrors is true, so an
        /// invalid entry cannot confirm the dialog, while Cancel and Close always report false.
        /// </summary>
        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand<object>(o => OnClosed(o, true), o => !HasValidationErrors)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        #endregion

        /// <summary>
        /// Creates an empty model only when none is set, so a model assigned earlier is kept.
        /// </summary>
        protected override void InitializeViewModel()
        {
            if(Model == null)
            {
                Model = new ModelTelegramBlockProperty();
            }
        }

        /// <summary>
        /// Raises Closed with the dialog result and ignores the command parameter. With no
        /// subscriber the call does nothing.
        /// </summary>
        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        #endregion

        #region RelayCommand Methods

        /// <summary>
        /// Opens the format-string editor for a TextBox passed as the command parameter; any other
        /// parameter, null included, does nothing. The window gets the TextBox itself rather than a
        /// copy of its text, and its title is the localized text for the "Formatstring" key.
        /// </summary>
        private void EditDateTimeFormatString(object o)
        {
            if(o != null && o is TextBox)
            {
                var textBox = (TextBox) o;
                var title = LocalizationManager.GetTranslatedText("Formatstring");

                var windowEditDateTimeFormatString = new WindowTelegramEditDateTimeFormatString(title, textBox);
                // The window is borderless, centred on screen and owned by the main window, so it
                // stays above that window. ShowDialog blocks until it closes.
                windowEditDateTimeFormatString.WindowStyle = WindowStyle.None;
                windowEditDateTimeFormatString.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                windowEditDateTimeFormatString.Owner = App.Current.MainWindow;
                windowEditDateTimeFormatString.ShowDialog();
            }
        }

        /// <summary>
        /// Works out the character the TextBox currently shows and opens the single-character
        /// editor with it. The title comes from the TextBox's Tag, which must be a string or null
        /// for the cast to succeed.
        /// </summary>
        private void EditCharacter(object o)
        {
            if(o != null && o is TextBox)
            {
                var textBox = (TextBox) o;
                var title = (string) textBox.Tag;
                var text = textBox.Text;
                char charToEdit;

                try
                {
                    // Text of exactly one character is taken as it is, so "A" gives 'A'. Any other
                    // length is looked up as a ControlChar identifier, and that entry's Char is
                    // used.
                    if(text.Length == 1)
                        charToEdit = text[0];
                    else
                        charToEdit = ControlChar.FromIdentifier(text).Char;
                }
                catch
                {
                    // Any exception from that lookup falls back to '?', so the editor still opens.
                    charToEdit = '?';
                }
                
                // The window receives the starting character, the Tag title and the TextBox
                // itself, and gets the same modal, centred, main-window-owned setup as the
                // format-string editor.
                var windowEditCharacter = new WindowTelegramEditCharacter(charToEdit, title, textBox);
                windowEditCharacter.WindowStyle = WindowStyle.None;
                windowEditCharacter.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                windowEditCharacter.Owner = App.Current.MainWindow;
                windowEditCharacter.ShowDialog();
            }
        }

        #endregion
    }
}
