using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// Chooses the instrument a remote client works with: Save points the service endpoints at the
    /// chosen host and starts the client again on it.
    /// </summary>
    public class ViewModelRemoteInstrumentConnection : ViewModelBase
    {
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        private ICommand _addCommand;
        private ICommand _removeCommand;

        public ViewModelRemoteInstrumentConnection()
        {
            Model = new ModelRemoteInstrumentConnection();
        }

        public ModelRemoteInstrumentConnection Model { get; private set; }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand<object>(o =>
                {
                    ProxyEndpointsConfiguration.RegisterAddressesForTarget(Model.SelectedInstrument.Address);
                    Closed?.Invoke(true);
                    ProxyEndpointsConfiguration.RestartApplicationWithCurrentConfiguration();
                }, o => Model.SelectedInstrument != null));
            }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => Closed?.Invoke(false))); }
        }

        public ICommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new RelayCommand<object>(o => LightBoxUtils.ShowWindow(new WindowAddInstrument(Model), null))); }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand<object>(o => Model.Remove(Model.SelectedInstrument), o => Model.SelectedInstrument != null)); }
        }
    }
}
