using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// Choice of protocol and device for a new communication (ModelAddCommunicationDevice). OK
    /// needs a name and a device; both buttons close the window through Closed.
    /// </summary>
    public class ViewModelAddCommunicationDevice : ViewModelBase
    {
        private ICommand _okCommand;
        private ICommand _cancelCommand;

        public ViewModelAddCommunicationDevice()
        {
            Model = new ModelAddCommunicationDevice();
        }

        public ModelAddCommunicationDevice Model { get; private set; }

        public ICommand OkCommand
        {
            get
            {
                // Created on first use. OK needs a non-empty device and a name with more than
                // white space; a name of blanks only keeps it disabled.
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>(o => OnClosed(true),
                        o => !string.IsNullOrEmpty(Model.SelectedDevice) && !string.IsNullOrWhiteSpace(Model.CommunicationName));
                return _okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(o => OnClosed(false));
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Without a subscriber the result is dropped.
        /// </summary>
        private void OnClosed(bool result)
        {
            if (Closed != null)
                Closed(result);
        }
    }
}
