/*
 * Backs the single-character editor. It holds the edited char and shows it as a string through a
 * StringToCharacterConverter. On Ok it writes that string into its TextBox and then raises Closed
 * with true. Cancel and Close raise Closed with false and leave the TextBox as it was. Ok is
 * disabled while HasValidationErrors is true.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramEditCharacter: ViewModelBase
    {
        #region Variables

        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;
        /// <summary>
        /// Translates _char to and from its string form; only the char constructor creates it.
        /// </summary>
        private IValueConverter _charConverter;
        /// <summary>
        /// The value being edited, seeded by the constructor and replaced only when the Character
        /// setter yields a different char.
        /// </summary>
        private char _char;
        private TextBox _textBox;

        #endregion

        #region Constructors

        public ViewModelTelegramEditCharacter()
        {

        }

        public ViewModelTelegramEditCharacter(char charToEdit)
        {
            _char = charToEdit;
            _charConverter = new StringToCharacterConverter();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The TextBox that Ok writes into. Neither constructor sets it, so it must be assigned
        /// before Ok runs.
        /// </summary>
        public TextBox TextBox
        {
            get { return _textBox; }
            set
            {
                _textBox = value;
                OnPropertyChanged(() => TextBox);
            }
        }

        /// <summary>
        /// The getter renders _char through ConvertBack. The setter converts the string back to a
        /// char and raises PropertyChanged only when the result differs from _char.
        /// </summary>
        public string Character
        {
            get
            {
                return (string) _charConverter.ConvertBack(_char, typeof (string), null,
                                                           System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var newChar = (char) _charConverter.Convert(value, typeof (char), null, System.Globalization.CultureInfo.InvariantCulture);
                if (_char != newChar)
                {
                    _char = newChar;
                    OnPropertyChanged(() => Character);
                }
            }
        }

        #endregion

        #region Relay-Commands

        public ICommand OkCommand
        {
            get
            {
                // Writes first and closes second, so the TextBox already holds the new text when
                // Closed is raised.
                return _okCommand ?? (_okCommand =
                                      new RelayCommand<object>(o =>
                                                                   {
                                                                       Ok(o);
                                                                       OnClosed(o, true);
                                                                   }
                                          , o => !HasValidationErrors));
            }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        #endregion

        #region Other Methods

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        /// <summary>
        /// Writes the converter's string form of _char, the same text the Character getter returns,
        /// rather than the raw char.
        /// </summary>
        private void Ok(object o)
        {
            TextBox.Text = Character;
        }

        #endregion
    }
}
