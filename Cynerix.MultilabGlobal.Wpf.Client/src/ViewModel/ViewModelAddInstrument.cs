using System.Net;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>Adds an instrument (name and IP address or DNS name) to the remote client's list.</summary>
    public class ViewModelAddInstrument : ViewModelBase
    {
        private readonly ModelRemoteInstrumentConnection _ownerModel;
        private ICommand _okCommand;
        private ICommand _cancelCommand;
        private ICommand _testCommand;
        private string _testResult;

        public ViewModelAddInstrument(ModelRemoteInstrumentConnection ownerModel)
        {
            _ownerModel = ownerModel;
            OwnerModel = ownerModel;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>The address the name resolves to, or the error, after Test.</summary>
        public string TestResult
        {
            get { return _testResult; }
            private set { _testResult = value; OnPropertyChanged(() => TestResult); }
        }

        public ICommand TestCommand
        {
            get
            {
                return _testCommand ?? (_testCommand = new RelayCommand<object>(o =>
                {
                    try
                    {
                        TestResult = string.Join(", ", (object[])Dns.GetHostAddresses(Address));
                    }
                    catch (System.Exception ex)
                    {
                        // Resolution errors are shown as text, not thrown.
                        TestResult = ex.Message;
                    }
                }, o => !string.IsNullOrWhiteSpace(Address)));
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand<object>(o =>
                {
                    // Only the address is trimmed; the name is stored as typed. OK does not
                    // require a successful test first.
                    _ownerModel.Add(new RemoteInstrument { Name = Name, Address = Address.Trim() });
                    Closed?.Invoke(true);
                }, o => !HasValidationErrors && !string.IsNullOrWhiteSpace(Address)));
            }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => Closed?.Invoke(false))); }
        }
    }
}
