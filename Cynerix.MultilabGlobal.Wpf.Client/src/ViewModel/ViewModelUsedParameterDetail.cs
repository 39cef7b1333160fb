/*
 * Serves the single-parameter edit dialog. It holds a ModelUsedParameterDetail whose list the
 * opener fills, and a SaveCommand whose action does nothing. Only the command's CanExecute
 * matters: it enables saving when no validation errors are flagged and the first listed parameter
 * reports IsValid.
 */
#region Imports

using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    internal class ViewModelUsedParameterDetail : ViewModelBase
    {
        #region Properties

        public ModelUsedParameterDetail ModelUsedParameterDetail { get; set; }

        #region SaveCommand

        private ICommand _saveCommand;

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand<object>(
                        o => { },
                        o =>
                        {
                            bool returnValue = false;
                            // Only index 0 is validated, and an empty list throws here. The opener
                            // must add a parameter before the command is queried.
                            if (!HasValidationErrors && ModelUsedParameterDetail.UsedParameterList[0].IsValid())
                            {
                                returnValue = true;
                            }
                            return returnValue;
                        });
                }
                return _saveCommand;
            }
        }

        #endregion

        #region HasValidationErrors

        private bool _hasValidationErrors;

        /// <summary>
        /// The setter notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public override bool HasValidationErrors
        {
            get { return _hasValidationErrors; }
            set
            {
                _hasValidationErrors = value;
                OnPropertyChanged(() => HasValidationErrors);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Assigns a fresh model whose list the dialog's opener replaces afterwards.
        /// </summary>
        protected override void InitializeViewModel()
        {
            ModelUsedParameterDetail = new ModelUsedParameterDetail();
        }
    }
}
