/*
 * Backs a dialog for loading application presets. It creates its ModelLoadApplicationPresets
 * during initialization and exposes a previous configuration and a changed flag for callers to
 * set. The dialog closes through OK or Close, which raise Closed with true or false.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows.Input;


namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    internal class ViewModelLoadApplicationPresets : ViewModelBase
    {       
        #region ICommand

        private ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Both commands can always execute; the only difference between them is the result
                // passed to Closed.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>(
                        o => { OnClosed(o, false); }, //Execute
                        o => true);
                return _closeCommand;
            }
        }
        #endregion

        private bool _configurationChanged;

        public IApplicationConfigurationWithPreset PreviousConfiguration
        {
            get { return _previousConfiguration; }
            set
            {
                // The interface type has no overloaded operators, so this is a reference
                // comparison, and assigning a different object with equal content still notifies.
                if(_previousConfiguration != value)
                {
                    _previousConfiguration = value;
                    OnPropertyChanged(() => PreviousConfiguration);
                }
            }
        }
        private IApplicationConfigurationWithPreset _previousConfiguration;

        public bool ConfigurationChanged
        {
            get { return _configurationChanged; }
            set
            {
                // Notifies only on a real change, so assigning the same flag again raises nothing.
                if(_configurationChanged != value)
                {
                    _configurationChanged = value;
                    OnPropertyChanged(() => ConfigurationChanged);
                }
            }
        }

        public ModelLoadApplicationPresets Model {get;set;}

        protected override void InitializeViewModel()
        {
            // Replaces any existing model each time it runs.
            Model = new ModelLoadApplicationPresets();
        }

        private void OnClosed(object o, bool dialogResult)
        {
            // With no subscriber nothing happens, so the commands cannot throw here.
            if (Closed != null)
            {
                Closed(dialogResult);
            }
        }

        private ICommand _okCommand;

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>(
                        o => { OnClosed(o, true); }, //Execute
                        o => true);
                return _okCommand;
            }
        }
    }
}
