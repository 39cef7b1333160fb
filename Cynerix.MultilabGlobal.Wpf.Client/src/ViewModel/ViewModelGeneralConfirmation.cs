/*
 * Carries the text, title, button set and icon for a confirmation dialog as bindable properties,
 * and derives a localized state string from the icon once, at construction. Every setter raises a
 * change notification, and StateString is the only value that is computed rather than stored as
 * passed in.
 */
using System.Windows;
using System.Windows.Forms;

using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Resources = Cynerix.MultilabGlobal.Wpf.Client.Properties.Resources;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    internal class ViewModelGeneralConfirmation : ViewModelBase
    {
        #region embedded members

        private string _message;
        private string _title;
        private MessageBoxButtons _buttons;
        private MessageBoxIcon _icon;
        /// <summary>
        /// Localized severity label for the dialog; it is set from the icon argument in the
        /// constructor and is not refreshed when Icon changes later.
        /// </summary>
        private string _state;

        public string StateString 
        {
            get
            {
                return this._state;
            }
            set
            {
                // Writes the field, then notifies, so bindings re-read the new label; the
                // constructor writes the field directly, before anything can be bound to it.
                this._state = value;
                this.OnPropertyChanged(() => StateString);
            }
        }

        #endregion

        #region constructors

        public ViewModelGeneralConfirmation(string message, string title = "", MessageBoxButtons buttons = MessageBoxButtons.OKCancel,
                                            MessageBoxIcon icon = MessageBoxIcon.None)
        {
            Message = message;
            Title = title;
            Buttons = buttons;
            // The Windows Forms icon names share values (Information equals Asterisk, Error equals
            // Hand and Stop, Warning equals Exclamation), so passing MessageBoxIcon.Error lands in
            // the Hand case and yields Resources.Error; None and Question both fall back to the
            // information label.
            switch (icon)
            {
                case MessageBoxIcon.Asterisk:
                    this._state = Resources.Information;
                    break;

                case MessageBoxIcon.Hand:
                    this._state  = Resources.Error;
                    break;

                case MessageBoxIcon.Exclamation:
                    this._state = Resources.Warning;
                    break;

                case MessageBoxIcon.None:
                    this._state = Resources.Information;
                    break;

                case MessageBoxIcon.Question:
                    this._state = Resources.Information;
                    break;

                default:
                    break;
            }
        }

        #endregion

        #region properties

        public MessageBoxIcon Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                OnPropertyChanged(() => Icon);
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged(() => Title);
            }
        }

        public MessageBoxButtons Buttons
        {
            get
            {
                return _buttons;
            }
            set
            {
                _buttons = value;
                OnPropertyChanged(() => Buttons);
            }
        }

        #endregion
    }
}
