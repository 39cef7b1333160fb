/*
 * Backs the date/time format string editor, which edits a TextBox's text in place. The constructor
 * remembers the text at the start. Closing with false, through Cancel or Close, puts that text
 * back, while Ok keeps whatever the TextBox holds. DateTimeFormats offers one
 * DateTimeFormatWrapper per EnumDateTimeFormats value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramEditDateTimeFormatString: ViewModelBase
    {
        #region Variables

        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;
        private TextBox _textBox;
        /// <summary>
        /// Snapshot of the TextBox text at construction; it stays empty when the parameterless
        /// constructor is used.
        /// </summary>
        private string _tempTextBoxText = string.Empty;

        #endregion

        #region Constructors

        public ViewModelTelegramEditDateTimeFormatString()
        {

        }

        public ViewModelTelegramEditDateTimeFormatString(TextBox textBox)
        {
            TextBox = textBox;
            // Taken after TextBox is assigned, so it captures the text the dialog started with.
            _tempTextBoxText = TextBox.Text;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Built anew on every read, in the order Enum.GetValues returns, which is sorted by
        /// underlying value. Repeated reads give equal lists made of distinct wrapper objects.
        /// </summary>
        public List<DateTimeFormatWrapper> DateTimeFormats
        {
            get
            {
                var list = Enum.GetValues(typeof(EnumDateTimeFormats)).Cast<EnumDateTimeFormats>().ToList();
                var _out = new List<DateTimeFormatWrapper>();
                list.ForEach(s => _out.Add(new DateTimeFormatWrapper(s)));
                return _out;
            }
        }

        public TextBox TextBox
        {
            get { return _textBox; }
            set
            {
                _textBox = value;
                OnPropertyChanged(() => TextBox);
            }
        }

        #endregion

        #region Relay-Commands

        public ICommand OkCommand
        {
            get
            {
                // Only closes: the text is already in the TextBox, so nothing needs copying.
                // Disabled while HasValidationErrors is true.
                return _okCommand ?? (_okCommand =
                                      new RelayCommand<object>(o => OnClosed(o, true)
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
            // The text is restored before Closed is raised, so handlers see the original. For
            // example, "dd.MM.yyyy" edited to "yyyy" and then cancelled reads "dd.MM.yyyy" again.
            if(!dialogResult)
                TextBox.Text = _tempTextBoxText;

            if (Closed != null)
                Closed(dialogResult);
        }

        #endregion
    }
}
