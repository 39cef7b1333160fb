/*
 * Drives the bath level options dialog. It wraps the given configuration and settings details in a
 * ModelBathLevelOptions and ends the dialog through the Closed event, passing true for OK and
 * false for Close. OK is enabled only when the configuration or any communication setting has
 * changes, the configuration is valid and no validation error is flagged.
 */
using System.Linq;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelBathLevelOptions : ViewModelBase
    {
        private ICommand _closeCommand;
        private ICommand _okCommand;
        private ModelBathLevelOptions _model;

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null) _okCommand = new RelayCommand<object>(o =>
                {
                    OnClosed(o, true);
                }, o =>
                {
                    bool hasChanged = Model.BathLevelConfig.HasChanges ||
                    Model.Details.CommunicationSettings.Any(c => c.HasChanges);
                    bool isValid = Model.BathLevelConfig.IsValid() && !HasValidationErrors;

                    // Both flags are recomputed on every query; for example, a valid but unchanged
                    // configuration keeps OK disabled.
                    return hasChanged & isValid;
                });
                return _okCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null) _closeCommand = new RelayCommand<object>(o =>
                {
                    OnClosed(o, false);
                }, o => true);
                return _closeCommand;
            }
        }



        public ModelBathLevelOptions Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged(() => Model);
            }
        }

        public ViewModelBathLevelOptions(BathlevelConfiguration config, SettingsDetails details)
        {
            Model = new ModelBathLevelOptions(config, details);
        }

        private void OnClosed(object o, bool dialogResult)
        {
            // Closed is copied to a local before the null check, so the invoke uses the same
            // delegate that was checked.
            var closed = Closed;
            closed?.Invoke(dialogResult);
        }

    }
}
