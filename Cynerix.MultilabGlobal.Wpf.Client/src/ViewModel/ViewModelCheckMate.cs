using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The check mate configuration page (the page itself stores or undoes the edit).
    /// </summary>
    public class ViewModelCheckMate : ViewModelBase
    {
        private ICommand _saveCommand;

        public ViewModelCheckMate(object ownerModel, CheckmateConfiguration configuration)
        {
            Model = new ModelCheckMate(ownerModel, configuration);
            OwnerModel = ownerModel;
        }

        public ModelCheckMate Model { get; set; }

        public ICommand SaveCommand
        {
            get
            {
                // Execute does nothing. The command only tells whether the configuration is valid
                // and free of validation errors; the page stores the edit.
                return _saveCommand ?? (_saveCommand = new RelayCommand<object>(o => { }, o => Model.Configuration.IsValid() && !HasValidationErrors));
            }
        }
    }
}
