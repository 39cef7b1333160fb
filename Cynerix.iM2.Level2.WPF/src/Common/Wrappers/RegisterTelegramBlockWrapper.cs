/*
 * Pairs a RegisterTelegramBlock with an IsSelected flag for binding, so lists can track selection
 * without changing the block itself. Both properties raise change notification only when the value
 * actually changes.
 */
using System;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;

namespace Cynerix.iM2.Level2.WPF.Common.Wrappers
{
    public class RegisterTelegramBlockWrapper : NotificationObject
    {
        private Boolean _isSelected;
        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private RegisterTelegramBlock _value;
        public RegisterTelegramBlock Value
        {
            get { return _value; }
            set
            {
                // Compared by reference, so assigning an equal but distinct block still raises the
                // notification.
                if (!ReferenceEquals(_value, value))
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
    }

    
   
}
