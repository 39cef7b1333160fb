/*
 * Lets a setting preset be named and saved. Name reads and writes ModelSettingPreset.PresetName,
 * so ModelSettingPreset must first be created by InitializeViewModel. SaveCommand copies the
 * preset name and version set id into a new SettingPreset and passes it to
 * Utils.SaveSettingPreset, and it can run only while HasValidationErrors is false.
 */
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    internal class ViewModelSettingPreset : ViewModelBase 
    {
        public ModelSettingPreset ModelSettingPreset
        {
            get;
            set;
        }
        public string Name
        {
            get { return ModelSettingPreset.PresetName; }
            set { ModelSettingPreset.PresetName = value; }
        }

        private ICommand _saveCommand;

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand<object>(o =>
                {
                   // A new entity is built on each execution from the current model values.
                   var settingPreset = new SettingPreset()
                    {
                        Name = ModelSettingPreset.PresetName,
                        VersionSetId = ModelSettingPreset.VersionSetid
                    };

                   Utils.SaveSettingPreset(settingPreset);              

                }, o =>
                {
                    bool ret = false;
                    // The command is enabled exactly when no validation errors are flagged.
                    if (!HasValidationErrors)
                        ret = true;
                    return ret;
                }));
                
                
            }
        }

        private bool _hasValidationErrors;
        public override bool HasValidationErrors
        {
            get
            {
                return _hasValidationErrors;
            }
            set
            {
                // Notifies on every assignment, which lets bound commands re-check whether saving
                // is allowed.
                _hasValidationErrors = value;
                OnPropertyChanged(() => HasValidationErrors);
            }
        }
        protected override void InitializeViewModel()
        {
            ModelSettingPreset = new ModelSettingPreset();
        }
    }
}
