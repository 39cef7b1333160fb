/*
 * Drives the error byte editor for a test telegram. Ok takes the first byte of
 * Model.StatusVector.Data, stores it in TelegramData.ErrorByte, and then raises Closed with true.
 * Cancel and Close raise Closed with false without writing anything.
 */
using System;
using System.Text;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramEditErrorByte: ViewModelBase
    {
        #region Variables

        private ModelTelegramEditErrorByte _model;
        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;

        #endregion

        #region Constructors

        public ViewModelTelegramEditErrorByte()
        {

        }

        /// <summary>
        /// Model must already exist because EditModel is set on it; InitializeViewModel supplies it
        /// when it is null.
        /// </summary>
        public ViewModelTelegramEditErrorByte(ModelTelegramEditTestData model)
        {
            Model.EditModel = model;
        }

        #endregion

        #region Properties

        public ModelTelegramEditErrorByte Model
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
                // Stores the byte before closing, so Closed handlers see the new value. The
                // command is always enabled.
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

        /// <summary>
        /// Creates a fresh model only when none is set, keeping any model assigned earlier.
        /// </summary>
        protected override void InitializeViewModel()
        {
            if(Model == null)
                Model = new ModelTelegramEditErrorByte();
        }

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        private void Ok(object o)
        {
            // BitConverter.GetBytes uses the machine's byte order. On little-endian systems index
            // 0 is the least significant byte, so a Data of 0x0102 stores 0x02 and the higher
            // bytes are dropped.
            Model.EditModel.TelegramData.ErrorByte = BitConverter.GetBytes(Model.StatusVector.Data)[0];
        }
    }
}
