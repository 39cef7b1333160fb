/*
 * Extends ModelLogin with two new PIN entries. Both start as the inherited EMPTYPIN value, and
 * each raises a change notification only when its text actually differs.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    [System.CLSCompliant(false)]
    public class ModelChangePin : ModelLogin
    {
        /// <summary>
        /// Starts from EMPTYPIN rather than null, so bindings see the same initial value as the
        /// login PIN.
        /// </summary>
        private string _newPin1 = EMPTYPIN;
        public string NewPin1
        {
            get
            {
                return _newPin1;
            }

            set
            {
                // String != compares values, so retyping identical text raises no notification.
                if (_newPin1 != value)
                {
                    _newPin1 = value;
                    OnPropertyChanged("NewPin1");
                }
            }
        }

        private string _newPin2 = EMPTYPIN;
        public string NewPin2
        {
            get
            {
                return _newPin2;
            }

            set
            {
                if (_newPin2 != value)
                {
                    _newPin2 = value;
                    OnPropertyChanged("NewPin2");
                }
            }
        }
    }
}
