/*
 * Holds one message text for binding and raises a change notification only when the new text
 * differs; it starts as an empty string rather than null.
 */
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelInstrumentMessage : ViewModelBase
    {
        #region Fields

        private string _msg = "";

        #endregion

        #region Properties

        public string Message
        {
            get { return _msg; }
            set
            {
                if (_msg != value)
                {
                    _msg = value;
                    OnPropertyChanged(() => Message);
                }
            }
        }

        #endregion

        protected override void InitializeViewModel()
        {
            base.InitializeViewModel();
        }
    }
}
