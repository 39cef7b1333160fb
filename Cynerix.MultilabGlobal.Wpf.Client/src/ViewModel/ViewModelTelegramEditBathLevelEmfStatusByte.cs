/*
 * Drives the editor for a test telegram's bath level EMF status byte. Ok copies the model's Vector
 * value into TelegramData.BathLevelEmfInfo of the wrapped ModelTelegramEditTestData, then raises
 * Closed with true. Cancel and Close raise Closed with false and write nothing, so the telegram
 * keeps its earlier value.
 */
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramEditBathLevelEmfStatusByte: ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Holds the edit model that the constructor fills and Ok reads from; InitializeViewModel
        /// creates it when it is null.
        /// </summary>
        private ModelTelegramEditBathLevelEmfStatusByte _model;
        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;

        #endregion

        #region Constructors

        public ViewModelTelegramEditBathLevelEmfStatusByte()
        {

        }

        /// <summary>
        /// Sets EditModel on the existing Model, so Model must already be non-null. The test data
        /// passed here is the object that Ok later writes into.
        /// </summary>
        public ViewModelTelegramEditBathLevelEmfStatusByte(ModelTelegramEditTestData model)
        {
            Model.EditModel = model;
        }

        #endregion

        protected override void InitializeViewModel()
        {
            if(Model == null)
                Model = new ModelTelegramEditBathLevelEmfStatusByte();
        }

        #region Properties

        public ModelTelegramEditBathLevelEmfStatusByte Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                    return;
                _model = value;
                OnPropertyChanged(() => Model);
            }
        }

        #endregion

        #region Relay-Commands

        public ICommand OkCommand
        {
            get
            {
                // Ok runs before OnClosed, so the byte is already stored when Closed is raised.
                // Unlike the character and format-string editors, this command has no validation
                // guard.
                return _okCommand ?? (_okCommand =
                                      new RelayCommand<object>(o =>
                                                                   {
                                                                       Ok(o);
                                                                       OnClosed(o, true);
                                                                   }
                                          , o => true));
            }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        #endregion

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        /// <summary>
        /// The explicit cast narrows Vector.Data to the single byte that BathLevelEmfInfo holds.
        /// </summary>
        private void Ok(object o)
        {
            Model.EditModel.TelegramData.BathLevelEmfInfo = (byte) Model.Vector.Data;
        }
    }
}
