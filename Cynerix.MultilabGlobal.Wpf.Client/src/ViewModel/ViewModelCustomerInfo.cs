/*
 * Backs a dialog that edits a CustomerInfo in place and opens an edit session on it in the
 * constructor. Close and Cancel both end that session with CancelEdit and report false, while OK
 * reports true once the model is valid and changed and has no validation errors.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCustomerInfo : ViewModelBase
    {
        public CustomerInfo Model { get; private set; }

        public ViewModelCustomerInfo(CustomerInfo customerInfo)
        {
            this.Model = customerInfo;
            // Starts the edit session that CloseCommand and CancelCommand later end with
            // CancelEdit.
            this.Model.BeginEdit();
        }

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>((object o) =>
                    {
                        // CancelEdit runs before Closed is raised, so listeners see the model
                        // after the edit is cancelled.
                        this.Model.CancelEdit();
                        OnClosed(o, false);
                    },
                        (object o) => true);
                return _closeCommand;
            }
        }

        private ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>((object o) =>
                    {
                        if (Confirm())
                        {
                            OnClosed(o, true);
                        }
                    },
                        (object o) => this.Model.IsValid() && this.Model.HasChanges && !this.HasValidationErrors);
                return _okCommand;
            }
        }

        /// <summary>
        /// Always returns true, so OkCommand closes with true whenever it is enabled.
        /// </summary>
        private bool Confirm()
        {
            return true;
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(Cancel, (object o) => true);
                return _cancelCommand;
            }
        }

        private void Cancel(object a)
        {
            this.Model.CancelEdit();
            this.OnClosed(a, false);
        }

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }
    }
}
