/*
 * View model for wireless options. It keeps the owner object passed to its constructor, wraps a
 * ModelWirelessOptions built from that owner, and offers a save command whose availability follows
 * the state of the settings.
 */
using System;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelWirelessOptions : ViewModelBase
    {
        private ICommand _saveCommand;

        public ViewModelWirelessOptions(object ownerModel)
        {
            OwnerModel = ownerModel;
            Model = new ModelWirelessOptions(ownerModel);
        }

        [CLSCompliant(false)]
        public ModelWirelessOptions Model { get; set; }

        #region SaveCommand
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(o => { }, o =>
                         {
                             // The command can execute only when the settings are valid, have
                             // changes and the view model reports no validation errors; all three
                             // conditions must hold.
                             return Model.Settings.IsValid() && Model.Settings.HasChanges && !HasValidationErrors;
                         });
                return _saveCommand;
            }
        }
        #endregion SaveCommand
    }
}
